using System;
using System.Collections;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// Helpers over the element tree: the nodes a range touches or holds, the declarations of a
	/// scope, and the namespaces and types that the metadata converter collects.
	/// </summary>
	public static partial class SourceModelUtils
	{
		#region Nodes and ranges
		/// <summary>
		/// Where the braces of a statement whose children stand without a block would go: the
		/// opening one after the statement's parenthesized head (else before its first child), the
		/// closing one after its last child. Empty for a statement with a block or no children.
		/// </summary>
		public static SourceRange GetBlockDelimitersRange(ParentingStatement statement)
		{
			if (statement == null || statement.HasBlock || statement.NodeCount == 0)
				return SourceRange.Empty;
			LanguageElement first = statement.Nodes[0] as LanguageElement;
			LanguageElement last = statement.LastChild;
			if (first == null || last == null || first.Range.IsEmpty || last.Range.IsEmpty)
				return SourceRange.Empty;
			SourcePoint start = statement.ParensRange.IsEmpty ? first.Range.Start : statement.ParensRange.End;
			return new SourceRange(start, last.Range.End);
		}
		/// <summary>
		/// The file's first macro whose name range equals or meets the range; null when none does.
		/// </summary>
		public static MacroInfo GetMacroInfo(SourceFile file, SourceRange range)
		{
			if (file == null || range.IsEmpty || file.MacroRanges == null)
				return null;
			foreach (MacroInfo info in file.MacroRanges.Values)
				if (info.MacroNameRange == range || info.MacroNameRange.Intersects(range))
					return info;
			return null;
		}
		static void CollectNodes(ArrayList result, LanguageElement element, SourceRange range, bool inside)
		{
			ArrayList children = new ArrayList(element.DetailNodes);
			children.AddRange(element.Nodes);
			foreach (object child in children)
			{
				LanguageElement node = child as LanguageElement;
				if (node == null)
					continue;
				SourceRange nodeRange = node.Range;
				if (!nodeRange.IsEmpty && (inside ? range.Contains(nodeRange) : nodeRange.Top < range.Bottom && range.Top < nodeRange.Bottom && (nodeRange == range || !nodeRange.Contains(range))))
					result.Add(node);
				CollectNodes(result, node, range, inside);
			}
		}
		static LanguageElement[] ToArray(ArrayList list)
		{
			return (LanguageElement[])list.ToArray(typeof(LanguageElement));
		}
		/// <summary>
		/// The nodes below root (detail nodes and nodes, parents before their children) whose
		/// range overlaps the range, but for those that hold it and more; never null.
		/// </summary>
		public static LanguageElement[] GetNodesAffectedByRange(LanguageElement root, SourceRange range)
		{
			ArrayList result = new ArrayList();
			if (root != null && !range.IsEmpty)
				CollectNodes(result, root, range, false);
			return ToArray(result);
		}
		/// <summary>
		/// The nodes below scope that lie wholly inside the range, parents before their children.
		/// </summary>
		public static LanguageElementCollection GetSelectedNodes(LanguageElement scope, SourceRange range)
		{
			ArrayList result = new ArrayList();
			if (scope != null && !range.IsEmpty)
				CollectNodes(result, scope, range, true);
			return LanguageElementCollection.FromArray(ToArray(result));
		}
		/// <summary>
		/// Of the given nodes, those wholly inside the range whose parent is not: the topmost
		/// nodes of a selection, in their order.
		/// </summary>
		public static LanguageElement[] GetRootNodesInsideRange(LanguageElement[] nodes, SourceRange range)
		{
			ArrayList result = new ArrayList();
			if (nodes != null)
				foreach (LanguageElement node in nodes)
					if (node != null && range.Contains(node.Range) && (node.Parent == null || !range.Contains(node.Parent.Range)))
						result.Add(node);
			return ToArray(result);
		}
		/// <summary>
		/// Of the given nodes, those that lie below none of the others, in their order.
		/// </summary>
		public static LanguageElement[] GetTopLevelNodes(LanguageElement[] nodes)
		{
			ArrayList result = new ArrayList();
			if (nodes != null)
				foreach (LanguageElement node in nodes)
				{
					bool nested = false;
					for (LanguageElement parent = node == null ? null : node.Parent; parent != null && !nested; parent = parent.Parent)
						nested = Array.IndexOf(nodes, parent) >= 0;
					if (node != null && !nested)
						result.Add(node);
				}
			return ToArray(result);
		}
		public static LanguageElement[] GetRootNodesInsideRange(LanguageElement scope, SourceRange range)
		{
			LanguageElementCollection nodes = GetSelectedNodes(scope, range);
			LanguageElement[] array = new LanguageElement[nodes.Count];
			nodes.CopyTo(array, 0);
			return GetRootNodesInsideRange(array, range);
		}
		/// <summary>
		/// The topmost nodes of a selection that stand as statements, in their order.
		/// </summary>
		public static LanguageElement[] GetRootStatementsInsideRange(LanguageElement scope, SourceRange range)
		{
			ArrayList result = new ArrayList();
			foreach (LanguageElement node in GetRootNodesInsideRange(scope, range))
				if (IsStatement(node))
					result.Add(node);
			return ToArray(result);
		}
		public static bool IsTypeDeclaration(LanguageElement element)
		{
			return LiteModelUtils.IsTypeDeclaration(element);
		}
		/// <summary>
		/// Whether the code of the range would run as well in a static member: it uses neither
		/// this nor base, nor, without a qualifier, an instance member of a type.
		/// </summary>
		public static bool CheckCanBeStatic(LanguageElement target, SourceRange range)
		{
			if (target == null)
				return false;
			foreach (LanguageElement element in new ElementEnumerable(target, true))
			{
				if (!range.Contains(element.Range))
					continue;
				if (element is ThisReferenceExpression || element is BaseReferenceExpression)
					return false;
				if (!(element is IReferenceExpression) || (element is IHasQualifier && ((IHasQualifier)element).Qualifier != null))
					continue;
				IElement declaration = element.GetDeclaration();
				Member member = declaration == null ? null : declaration.ToLanguageElement() as Member;
				if (member == null || member.IsStatic || member.GetParentClassInterfaceStructOrModule() == null)
					continue;
				BaseVariable variable = member as BaseVariable;
				if (variable == null || variable.IsField)
					return false;
			}
			return true;
		}
		/// <summary>
		/// Whether the point lies in an unsafe block of the element.
		/// </summary>
		public static bool IsInsideUnsafe(LanguageElement element, SourcePoint point)
		{
			if (element == null)
				return false;
			foreach (LanguageElement block in new ElementEnumerable(element, typeof(UnsafeStatement), true))
				if (block.Range.Contains(point))
					return true;
			return false;
		}
		/// <summary>
		/// The innermost element that holds both (or is one of them), or null.
		/// </summary>
		public static LanguageElement GetCommonParent(LanguageElement first, LanguageElement second)
		{
			for (LanguageElement parent = first; parent != null; parent = parent.Parent)
				for (LanguageElement element = second; element != null; element = element.Parent)
					if (element == parent)
						return parent;
			return null;
		}
		/// <summary>
		/// The nearest element that all the nodes lie below; null for no nodes.
		/// </summary>
		public static LanguageElement GetCommonParent(LanguageElementCollection nodes)
		{
			if (nodes == null || nodes.Count == 0)
				return null;
			LanguageElement result = nodes[0].Parent;
			for (int i = 1; i < nodes.Count && result != null; i++)
				while (result != null && !nodes[i].IsParentedBy(result))
					result = result.Parent;
			return result;
		}
		/// <summary>
		/// The element whose nodes hold the declaration, where it can be seen.
		/// </summary>
		public static IElement GetParent(IElement declaration)
		{
			return declaration == null ? null : declaration.Parent;
		}
		/// <summary>
		/// True for a node that stands as a statement: a statement, a local declaration, or an
		/// expression written as a statement.
		/// </summary>
		public static bool IsStatement(LanguageElement node)
		{
			if (node is Statement)
				return true;
			if (node is BaseVariable)
				return ((BaseVariable)node).IsLocal;
			Expression expression = node as Expression;
			return expression != null && expression.IsStatement;
		}
		/// <summary>
		/// True when an operand of the first operator may be grouped with one of the second: the
		/// same operator, and an associative one, so "b + c" of "a + b + c" keeps its meaning.
		/// </summary>
		public static bool IsCompatibleBinaryOperator(BinaryOperatorType first, BinaryOperatorType second)
		{
			if (first != second)
				return false;
			switch (first)
			{
				case BinaryOperatorType.Add:
				case BinaryOperatorType.Multiply:
				case BinaryOperatorType.Concat:
				case BinaryOperatorType.BitwiseAnd:
				case BinaryOperatorType.BitwiseOr:
				case BinaryOperatorType.BooleanAnd:
				case BinaryOperatorType.BooleanOr:
				case BinaryOperatorType.LogicalXOr:
					return true;
			}
			return false;
		}
		/// <summary>
		/// The comments of the element and of every element below it, in a new collection.
		/// </summary>
		public static CommentCollection GetComments(LanguageElement element)
		{
			CommentCollection result = new CommentCollection();
			if (element == null)
				return result;
			CodeElement codeElement = element as CodeElement;
			if (codeElement != null && codeElement.CommentCount > 0)
				result.AddRange(codeElement.Comments);
			foreach (LanguageElement child in new ElementEnumerable(element, typeof(CodeElement), true))
				if (((CodeElement)child).CommentCount > 0)
					result.AddRange(((CodeElement)child).Comments);
			return result;
		}
		#endregion

		#region Declarations
		/// <summary>
		/// The locals declared below target and target's own parameters, in the order they are
		/// declared.
		/// </summary>
		public static ArrayList CollectLocalDeclarations(LanguageElement target)
		{
			ArrayList result = new ArrayList();
			if (target == null)
				return result;
			foreach (BaseVariable variable in new ElementEnumerable(target, typeof(BaseVariable), true))
				if ((variable.IsLocal && !variable.IsParameter) || (variable.IsParameter && variable.Parent == target))
					result.Add(variable);
			return result;
		}
		/// <summary>
		/// The first element of the list named name; the element's language decides whether case
		/// counts.
		/// </summary>
		public static LanguageElement FindElement(LanguageElementCollection elements, string name)
		{
			if (elements == null)
				return null;
			foreach (LanguageElement element in elements)
				if (NamesMatch(element, name))
					return element;
			return null;
		}
		static LanguageElement FindNode(LanguageElement parent, string name)
		{
			foreach (object node in parent.Nodes)
				if (node is LanguageElement && NamesMatch((LanguageElement)node, name))
					return (LanguageElement)node;
			return null;
		}
		/// <summary>
		/// The element named by a dotted name, its first part among the elements and each next
		/// part among the nodes of the one before: "System.Collections.ArrayList".
		/// </summary>
		public static LanguageElement FindElementByFullName(LanguageElementCollection elements, string fullName)
		{
			if (String.IsNullOrEmpty(fullName))
				return null;
			string[] names = fullName.Split('.');
			LanguageElement result = FindElement(elements, names[0]);
			for (int i = 1; i < names.Length && result != null; i++)
				result = FindNode(result, names[i]);
			return result;
		}
		/// <summary>
		/// The field that a reference names, as the registered resolver finds it; null when it
		/// names none or no resolver is registered.
		/// </summary>
		public static LanguageElement FindFieldDeclaration(LanguageElement element)
		{
			if (element == null || !ParserServices.HasSourceTreeResolver)
				return null;
			IElement field = ParserServices.SourceTreeResolver.FindFieldDeclaration(element);
			return field == null ? null : field.ToLanguageElement();
		}
		/// <summary>
		/// The types and namespaces directly in the element (a file, a namespace or a type).
		/// </summary>
		public static LanguageElementCollection GetTypesOrNamespaces(LanguageElement element)
		{
			LanguageElementCollection result = new LanguageElementCollection();
			if (element == null)
				return result;
			foreach (object node in element.Nodes)
				if (node is LanguageElement && ElementFilters.IsTypeOrNamespace((LanguageElement)node))
					result.Add((LanguageElement)node);
			return result;
		}
		/// <summary>
		/// The type declarations in the element (a file, a namespace or a type), the element itself
		/// when it is one; deep takes the types nested in those too.
		/// </summary>
		public static LanguageElementCollection GetTypes(LanguageElement element, bool deep)
		{
			LanguageElementCollection result = new LanguageElementCollection();
			AddTypes(result, element, deep, true);
			return result;
		}
		static void AddTypes(LanguageElementCollection result, LanguageElement element, bool deep, bool top)
		{
			if (element == null)
				return;
			bool isType = element is TypeDeclaration;
			if (isType)
				result.Add(element);
			if (isType && !top && !deep)
				return;
			foreach (object node in element.Nodes)
				if (node is TypeDeclaration || node is Namespace)
					AddTypes(result, (LanguageElement)node, deep, false);
		}
		/// <summary>
		/// True for a C# global:: qualifier.
		/// </summary>
		public static bool IsGlobalReferenceExpression(IReferenceExpression expression)
		{
			IQualifiedAliasExpression alias = expression as IQualifiedAliasExpression;
			return alias != null && alias.IsGlobal;
		}
		/// <summary>
		/// A cache of resolved elements of its own, for one resolver.
		/// </summary>
		public static IResolvingCache CreateResolvingCache()
		{
			return new ResolvingCache();
		}
		/// <summary>
		/// The file that the project holds for the element's file: the one references are kept
		/// against, which a file parsed anew is not; the file itself when no project holds one.
		/// </summary>
		public static SourceFile GetSourceFileProxy(LanguageElement element)
		{
			SourceFile file = element == null ? null : element.FileNode;
			return file == null ? null : file.GetSourceFileProxy();
		}
		/// <summary>
		/// A copy of the node for another parent; null unless the node belongs to oldParent.
		/// </summary>
		public static LanguageElement GetCloneFromNodes(LanguageElement newParent, LanguageElement oldParent, LanguageElement node)
		{
			if (newParent == null || node == null || (node.Parent != null && node.Parent != oldParent))
				return null;
			LanguageElement clone = node.Clone() as LanguageElement;
			if (clone != null)
				clone.SetParent(newParent);
			return clone;
		}
		#endregion

		#region Collector of metadata elements
		/// <summary>
		/// The namespace of the dotted name in the collector, with each missing part made: "A.B"
		/// gives namespace B inside namespace A.
		/// </summary>
		public static Namespace RequestNamespace(LanguageElementCollection collector, string fullName)
		{
			if (collector == null || String.IsNullOrEmpty(fullName))
				return null;
			Namespace result = null;
			foreach (string name in fullName.Split('.'))
			{
				Namespace existing = (result == null ? FindElement(collector, name) : FindNode(result, name)) as Namespace;
				if (existing == null)
				{
					existing = new Namespace(name);
					if (result == null)
						collector.Add(existing);
					else
						result.AddNode(existing);
				}
				result = existing;
			}
			return result;
		}
		/// <summary>
		/// Puts the element into its namespace in the collector, or into the collector itself
		/// when the name gives none.
		/// </summary>
		public static LanguageElement PlaceElementToCollector(LanguageElementCollection collector, string namespaceFullName, LanguageElement element)
		{
			if (collector == null || namespaceFullName == null || element == null)
				return null;
			Namespace ns = RequestNamespace(collector, namespaceFullName);
			if (ns == null)
				collector.Add(element);
			else
				ns.AddNode(element);
			return element;
		}
		#endregion
	}
}
