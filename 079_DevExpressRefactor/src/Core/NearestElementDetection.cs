using System;
using System.Collections;
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.Refactor.Core
{
	/// <summary>
	/// What lies between a declaration (or an assignment) and the code that uses it: the statements
	/// in between, the elements an expression reads, whether the statements in between write or
	/// read those elements, and the statement nearest the uses of a declaration that still holds
	/// them all in its scope. Elements are matched by name.
	/// </summary>
	public class NearestElementDetection
	{
		private NearestElementDetection()
		{
		}

		static void CollectNodesBetween(LanguageElement parent, SourcePoint start, SourcePoint end, ArrayList result)
		{
			foreach (object item in parent.Nodes)
			{
				LanguageElement node = item as LanguageElement;
				if (node == null || node is Comment)
					continue;
				SourceRange range = node.Range;
				if (range.End <= start || range.Start >= end)
					continue;
				if (range.Start >= start && range.End <= end)
					result.Add(node);
				else
					CollectNodesBetween(node, start, end, result);
			}
		}
		static void CollectElements(LanguageElement element, ArrayList result)
		{
			if (element == null)
				return;
			result.Add(element);
			if (element.DetailNodes != null)
				foreach (object detail in element.DetailNodes)
					CollectElements(detail as LanguageElement, result);
			if (element.Nodes != null)
				foreach (object node in element.Nodes)
					CollectElements(node as LanguageElement, result);
		}
		/// <summary>
		/// The element that an assignment, an increment or decrement, or an out or ref argument
		/// writes, or null.
		/// </summary>
		static Expression GetAssignedElement(LanguageElement element)
		{
			if (element is Assignment)
				return ((Assignment)element).LeftSide;
			if (element is AssignmentExpression)
				return ((AssignmentExpression)element).LeftSide;
			if (element is UnaryIncrement || element is UnaryDecrement)
				return ((UnaryOperatorExpression)element).Expression;
			if (element is ArgumentDirectionExpression && (((ArgumentDirectionExpression)element).Direction == ArgumentDirection.Out || ((ArgumentDirectionExpression)element).Direction == ArgumentDirection.Ref))
				return ((ArgumentDirectionExpression)element).Expression;
			return null;
		}
		static bool HasName(ArrayList references, string name)
		{
			if (name == null || name.Length == 0)
				return false;
			foreach (object item in references)
			{
				LanguageElement reference = item as LanguageElement;
				if (reference != null && reference.Name == name)
					return true;
			}
			return false;
		}

		/// <summary>
		/// The statements of scope that lie wholly between the end of the first range and the start
		/// of the second, the outermost ones (a block that holds the second range is looked into).
		/// </summary>
		public static ArrayList GetNodesBetweenTarget(LanguageElement scope, SourceRange first, SourceRange second)
		{
			ArrayList result = new ArrayList();
			if (scope == null || first.IsEmpty || second.IsEmpty)
				return result;
			SourcePoint start = first.End;
			SourcePoint end = second.Start;
			if (end < start)
			{
				start = second.End;
				end = first.Start;
			}
			CollectNodesBetween(scope, start, end, result);
			return result;
		}
		/// <summary>
		/// The same between two elements; second may come straight from a node list.
		/// </summary>
		public static ArrayList GetNodesBetweenTarget(LanguageElement scope, LanguageElement first, object second)
		{
			LanguageElement last = second as LanguageElement;
			if (first == null || last == null)
				return new ArrayList();
			return GetNodesBetweenTarget(scope, first.Range, last.Range);
		}

		/// <summary>
		/// The element references the expression reads, the expression itself included.
		/// </summary>
		public static ArrayList GetExpressionReferences(Expression expression)
		{
			ArrayList elements = new ArrayList();
			CollectElements(expression, elements);
			ArrayList result = new ArrayList();
			foreach (LanguageElement element in elements)
				if (element is ElementReferenceExpression)
					result.Add(element);
			return result;
		}

		/// <summary>
		/// True when one of the nodes writes an element named as one of the references.
		/// </summary>
		public static bool AnalyzeElementReferencesAssign(ArrayList nodes, ArrayList references)
		{
			if (nodes == null || references == null || references.Count == 0)
				return false;
			foreach (object node in nodes)
			{
				ArrayList elements = new ArrayList();
				CollectElements(node as LanguageElement, elements);
				foreach (LanguageElement element in elements)
				{
					Expression assigned = GetAssignedElement(element);
					if (assigned != null && HasName(references, assigned.Name))
						return true;
				}
			}
			return false;
		}

		/// <summary>
		/// True when one of the nodes refers to an element named as one of the references.
		/// </summary>
		public static bool AnalyzeElementReferencesUse(ArrayList nodes, ArrayList references)
		{
			if (nodes == null || references == null || references.Count == 0)
				return false;
			foreach (object node in nodes)
			{
				ArrayList elements = new ArrayList();
				CollectElements(node as LanguageElement, elements);
				foreach (LanguageElement element in elements)
					if (element is ElementReferenceExpression && HasName(references, element.Name))
						return true;
			}
			return false;
		}

		/// <summary>
		/// True when one of the nodes refers to an element of the name.
		/// </summary>
		public static bool AnalyzeElementReferenceUse(ArrayList nodes, string name)
		{
			if (nodes == null || name == null || name.Length == 0)
				return false;
			foreach (object node in nodes)
			{
				ArrayList elements = new ArrayList();
				CollectElements(node as LanguageElement, elements);
				foreach (LanguageElement element in elements)
					if (element is ElementReferenceExpression && element.Name == name)
						return true;
			}
			return false;
		}

		/// <summary>
		/// The statement nearest the uses of the declaration that holds the first of them: a
		/// statement of the innermost block within the declaration's own block that holds every
		/// use, or null when the declaration is not used after it.
		/// </summary>
		public static LanguageElement GetTargetElement(LanguageElement declaration)
		{
			if (declaration == null)
				return null;
			LanguageElement scope = declaration.GetParentingStatementParent();
			if (scope == null)
				return null;
			return GetTargetElement(declaration, new ArrayList(new ReferenceSearcher().FindReferences(scope, declaration)));
		}
		public static LanguageElement GetTargetElement(LanguageElement declaration, ArrayList references)
		{
			if (declaration == null || references == null)
				return null;
			LanguageElement scope = declaration.GetParentingStatementParent();
			if (scope == null)
				return null;
			LanguageElement firstReference = null;
			LanguageElement block = null;
			foreach (object item in references)
			{
				LanguageElement reference = item as LanguageElement;
				if (reference == null || reference == declaration || reference.Range.Start < declaration.Range.End || !scope.Range.Contains(reference.Range))
					continue;
				if (firstReference == null || reference.Range.Start < firstReference.Range.Start)
					firstReference = reference;
				if (block == null)
					block = reference.GetParentingStatementParent();
				while (block != null && block != scope && !block.Range.Contains(reference.Range))
					block = block.GetParentingStatementParent();
			}
			if (firstReference == null || block == null)
				return null;
			LanguageElement target = firstReference;
			while (target != null && target.Parent != block)
				target = target.Parent;
			return target;
		}
	}
}
