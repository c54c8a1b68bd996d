using System;
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The source model of the active document: its file node, project and solution, the
	/// elements and regions at a place, the elements in the view, and the references of a scope.
	/// </summary>
	public sealed partial class SourceModelServices
	{
		/// <summary>
		/// The parsed file node of the document, or null.
		/// </summary>
		public LanguageElement GetFileNode(TextDocument document)
		{
			return document == null ? null : document.FileNode;
		}
		public LanguageElement ActiveFileNode
		{
			get { return GetFileNode(SolriNex.Documents.ActiveTextDocument); }
		}
		public SourceFile ActiveSourceFile
		{
			get { return ActiveFileNode as SourceFile; }
		}
		public ProjectElement ActiveProject
		{
			get
			{
				LanguageElement fileNode = ActiveFileNode;
				return fileNode == null ? null : fileNode.Project;
			}
		}
		public SolutionElement ActiveSolution
		{
			get
			{
				ProjectElement project = ActiveProject;
				return project == null || project.Solution == null ? _Solution : project.Solution;
			}
		}
		/// <summary>
		/// The deepest element of the active file at the place, or null.
		/// </summary>
		public LanguageElement GetNodeAt(int line, int offset)
		{
			return GetNodeAt(new SourcePoint(line, offset));
		}
		public LanguageElement GetNodeAt(EditPoint point)
		{
			return GetNodeAt(point.ToSourcePoint());
		}
		public LanguageElement GetNodeAt(SourcePoint point)
		{
			TextDocument document = SolriNex.Documents.ActiveTextDocument;
			return document == null ? null : document.GetNodeAt(point);
		}
		/// <summary>
		/// The element at the caret of the active document, or null.
		/// </summary>
		public LanguageElement Active
		{
			get { return GetNodeAt(SolriNex.Caret.SourcePoint); }
		}
		/// <summary>
		/// The declarations in scope at the caret; null when no element is there.
		/// </summary>
		public IdentifierList Identifiers
		{
			get
			{
				LanguageElement element = Active;
				return element == null ? null : new IdentifierList(element, SolriNex.Caret.Line, SolriNex.Caret.Offset);
			}
		}
		/// <summary>
		/// The code element (statement, member, type...) at the caret.
		/// </summary>
		public LanguageElement CodeActive
		{
			get { return GetCodeActive(Active, SolriNex.Caret.SourcePoint); }
		}
		/// <summary>
		/// The innermost code element (in markup, the tag, attribute or style sheet element), from the element up, whose range
		/// holds the point.
		/// </summary>
		public LanguageElement GetCodeActive(LanguageElement element, SourcePoint point)
		{
			for (; element != null; element = element.Parent)
				if ((element is CodeElement || element is XmlNode || element is BaseCssElement) && element.Range.Contains(point))
					return element;
			return null;
		}
		/// <summary>
		/// The variable declared where the caret is, or null.
		/// </summary>
		public BaseVariable ActiveDeclaration
		{
			get
			{
				for (LanguageElement element = Active; element != null && !(element is Statement && !(element is BaseVariable)); element = element.Parent)
					if (element is BaseVariable)
						return (BaseVariable)element;
				return null;
			}
		}
		/// <summary>
		/// The range of the word the element starts with, or Empty.
		/// </summary>
		public SourceRange GetStartWordRange(LanguageElement element)
		{
			TextDocument document = SolriNex.Documents.ActiveTextDocument;
			if (element == null || document == null)
				return SourceRange.Empty;
			SourcePoint start = element.Range.Start;
			string line = document.GetLine(start.Line);
			int end = start.Offset - 1;
			while (line != null && end < line.Length && (Char.IsLetterOrDigit(line[end]) || line[end] == '_'))
				end++;
			return new SourceRange(start, new SourcePoint(start.Line, end + 1));
		}
		public Method ActiveMethod
		{
			get { return GetActiveMethod(Active); }
		}
		public Method GetActiveMethod(LanguageElement element)
		{
			if (element == null)
				return null;
			return element as Method ?? element.GetParentMethod();
		}
		public StructuralParser.Property ActiveProperty
		{
			get
			{
				LanguageElement element = Active;
				if (element == null)
					return null;
				return element as StructuralParser.Property ?? element.GetParentProperty();
			}
		}
		/// <summary>
		/// The class the caret is in (a nested one before its outer one), or null.
		/// </summary>
		public Class ActiveClass
		{
			get
			{
				LanguageElement element = Active;
				return element == null ? null : element as Class ?? element.GetParent(LanguageElementType.Class) as Class;
			}
		}
		/// <summary>
		/// The name of the class the caret is in; empty outside one.
		/// </summary>
		public string ActiveClassName
		{
			get
			{
				Class activeClass = ActiveClass;
				return activeClass == null ? String.Empty : activeClass.Name;
			}
		}
		/// <summary>
		/// The type declaration the caret is in (class, struct, interface, module or enum;
		/// a nested one before its outer one), or null.
		/// </summary>
		public LanguageElement ActiveType
		{
			get
			{
				LanguageElement element = Active;
				return element == null ? null : element is TypeDeclaration ? element : element.GetParentTypeDeclaration();
			}
		}
		/// <summary>
		/// The anonymous method or lambda expression the caret is in (the innermost), or null.
		/// </summary>
		public LanguageElement ActiveAnonymousExpression
		{
			get
			{
				for (LanguageElement element = Active; element != null; element = element.Parent)
					if (element is AnonymousMethodExpression)
						return element;
				return null;
			}
		}
		public Event ActiveEvent
		{
			get
			{
				LanguageElement element = Active;
				return element == null ? null : element as Event ?? element.GetParent(LanguageElementType.Event) as Event;
			}
		}
		public LanguageElement ActiveMethodOrProperty
		{
			get { return GetActiveMethodOrProperty(Active); }
		}
		public LanguageElement GetActiveMethodOrProperty(LanguageElement element)
		{
			if (element == null)
				return null;
			return element is Method || element is StructuralParser.Property ? element : element.GetParentMethodOrProperty();
		}
		/// <summary>
		/// The method, property or event the caret is in, or null.
		/// </summary>
		public LanguageElement ActiveMethodPropertyOrEvent
		{
			get
			{
				for (LanguageElement element = Active; element != null; element = element.Parent)
					if (element is Method || element is StructuralParser.Property || element is Event)
						return element;
				return null;
			}
		}
		public LanguageElement GetActiveMethodOrPropertyAccessor(LanguageElement element)
		{
			if (element == null)
				return null;
			return element is Method || element is PropertyAccessor ? element : element.GetParentMethodOrPropertyAccessor();
		}
		public LanguageElement ActiveMethodOrPropertyAccessor
		{
			get { return GetActiveMethodOrPropertyAccessor(Active); }
		}
		/// <summary>
		/// The member of a type (method, property, event, field...) that the caret is in, or null.
		/// </summary>
		public LanguageElement ActiveMember
		{
			get
			{
				LanguageElement element = Active;
				while (element != null && !(element is Member && element.Parent is TypeDeclaration))
					element = element.Parent;
				return element;
			}
		}
		/// <summary>
		/// The deepest element of the active file at the character before the place, or null.
		/// </summary>
		public LanguageElement GetNodeBefore(SourcePoint point)
		{
			if (point.IsEmpty || point.Offset <= 1)
				return null;
			return GetNodeAt(point.Line, point.Offset - 1);
		}
		public bool InsideMethodOrPropertyAccessor
		{
			get { return GetActiveMethodOrPropertyAccessor(Active) != null; }
		}
		/// <summary>
		/// The class, struct or interface the element is, or is in (modules are passed over).
		/// </summary>
		public LanguageElement GetActiveClassInterfaceOrStruct(LanguageElement element)
		{
			LanguageElement type = element == null ? null : element.GetClass();
			if (type != null && type.ElementType == LanguageElementType.Module)
				type = type.GetParentClassInterfaceOrStruct();
			return type;
		}
		public bool InsideClassInterfaceOrStruct
		{
			get { return GetActiveClassInterfaceOrStruct(Active) != null; }
		}
		public LanguageElement ActiveClassInterfaceOrStruct
		{
			get { return GetActiveClassInterfaceOrStruct(Active); }
		}
		/// <summary>
		/// The interface the caret is in, or null.
		/// </summary>
		public Interface ActiveInterface
		{
			get
			{
				LanguageElement element = Active;
				return element == null ? null : element as Interface ?? element.GetParent(LanguageElementType.Interface) as Interface;
			}
		}
		/// <summary>
		/// Makes the type implement the interface in its document, as the active language's
		/// extension writes it.
		/// </summary>
		public void ImplementInteface(TypeDeclaration type, Interface newInterface)
		{
			LanguageExtensionBase extension = SolriNex.Language.ActiveExtension;
			if (extension != null)
				extension.OnImplementInterface(type, newInterface);
		}
		public TypeDeclaration ActiveClassInterfaceStructOrModule
		{
			get
			{
				LanguageElement element = Active;
				return element == null ? null : element.GetClass() as TypeDeclaration;
			}
		}
		/// <summary>
		/// The accessor (get, set, add, remove) the caret is in, or null.
		/// </summary>
		public PropertyAccessor ActivePropertyAccessor
		{
			get
			{
				for (LanguageElement element = Active; element != null; element = element.Parent)
					if (element is PropertyAccessor)
						return (PropertyAccessor)element;
				return null;
			}
		}
		/// <summary>
		/// The namespace the caret is in, or null outside any.
		/// </summary>
		public Namespace ActiveNamespace
		{
			get
			{
				LanguageElement element = Active;
				return element == null ? null : element as Namespace ?? element.GetParentNamespace();
			}
		}
		/// <summary>
		/// The declaration the identifier names where the caret is, or null.
		/// </summary>
		public IElement GetDeclarationAtCaret(string identifier)
		{
			return GetDeclaration(Active, identifier);
		}
		/// <summary>
		/// The full name of the namespace the caret is in; empty outside any.
		/// </summary>
		public string ActiveNamespaceName
		{
			get
			{
				LanguageElement element = Active;
				Namespace ns = element == null ? null : element as Namespace ?? element.GetParentNamespace();
				return ns == null ? String.Empty : ns.FullName;
			}
		}
		/// <summary>
		/// The declaration the element refers to, as the registered resolver finds it; null
		/// without one.
		/// </summary>
		public IElement GetDeclaration(IElement element)
		{
			if (element == null || !ParserServices.HasSourceTreeResolver)
				return null;
			return ParserServices.SourceTreeResolver.GetDeclaration(element);
		}
		/// <summary>
		/// Parses the active document again when its text changed since the last parse.
		/// </summary>
		public void ParseIfTextChanged()
		{
			ParseIfTextChanged(SolriNex.Documents.ActiveTextDocument);
		}
		public void ParseIfTextChanged(TextDocument document)
		{
			if (document != null)
				document.ParseIfTextChanged();
		}
		/// <summary>
		/// The compiler directives of the active file, or null without one.
		/// </summary>
		public CompilerDirectiveCollection CompilerDirectives
		{
			get
			{
				SourceFile file = ActiveSourceFile;
				return file == null ? null : file.CompilerDirectives;
			}
		}
		/// <summary>
		/// True when the type, an element type or a type argument of it is declared anonymous.
		/// </summary>
		public bool ContainsAnonymousType(TypeReferenceExpression type)
		{
			if (type == null)
				return false;
			if (type is IAnonymousTypeReferenceExpression || type.Name == StructuralParser.Query.AnonymousType.AnonymousTypeName || GetDeclaration(type) is IAnonymousTypeElement)
				return true;
			if (type.TypeArguments != null)
				foreach (TypeReferenceExpression argument in type.TypeArguments)
					if (ContainsAnonymousType(argument))
						return true;
			return ContainsAnonymousType(type.BaseType);
		}
		/// <summary>
		/// For a type, whether it is anonymous; for a member, whether its type or the type of one
		/// of its parameters holds an anonymous type.
		/// </summary>
		public bool ContainsAnonymousType(IElement element)
		{
			if (element is IAnonymousTypeElement)
				return true;
			Member member = element as Member;
			if (member == null)
				return false;
			if (ContainsAnonymousType(member.MemberTypeReference))
				return true;
			MemberWithParameters withParameters = member as MemberWithParameters;
			if (withParameters != null)
				foreach (Member parameter in withParameters.Parameters)
					if (ContainsAnonymousType(parameter.MemberTypeReference))
						return true;
			return false;
		}
		/// <summary>
		/// Whether the type of one of the parameters holds an anonymous type.
		/// </summary>
		public bool ContainsAnonymousType(LanguageElementCollection parameters)
		{
			if (parameters != null)
				foreach (LanguageElement parameter in parameters)
					if (parameter is Member && ContainsAnonymousType(((Member)parameter).MemberTypeReference))
						return true;
			return false;
		}
		/// <summary>
		/// The elements that the selection takes in whole, the outermost ones, in order; none
		/// when it takes in none.
		/// </summary>
		public LanguageElement[] GetSelectedNodes(TextDocument document, TextView view, SourceRange selection)
		{
			LanguageElement fileNode = document == null ? null : document.FileNode;
			System.Collections.Generic.List<LanguageElement> result = new System.Collections.Generic.List<LanguageElement>();
			if (fileNode != null && !selection.IsEmpty)
				CollectSelectedNodes(fileNode, selection, result);
			return result.ToArray();
		}
		/// <summary>
		/// The elements that the active selection takes in whole, or none.
		/// </summary>
		public LanguageElement[] GetSelectedNodes()
		{
			TextView view = SolriNex.TextViews.Active;
			if (view == null)
				return new LanguageElement[0];
			return GetSelectedNodes(SolriNex.Documents.ActiveTextDocument, view, view.Selection.Range);
		}
		/// <summary>
		/// Writes the visibility in the element's document: the language's keywords for it stand
		/// in place of the element's visibility keywords, or before the element when it has none.
		/// </summary>
		public void ChangeVisibility(AccessSpecifiedElement element, MemberVisibility visibility)
		{
			SourceFile file = element == null ? null : element.FileNode;
			TextDocument document = file == null ? null : SolriNex.Documents.GetTextDocument(file.FilePath);
			string keywords;
			if (document == null || !SolriNex.Language.GetVisibility(visibility, out keywords))
				return;
			if (element.VisibilityRange.IsEmpty)
				document.SetText(new SourceRange(element.Range.Start), keywords + " ");
			else
				document.SetText(element.VisibilityRange, keywords);
		}
		/// <summary>
		/// Changes the visibility of each element, the last in its document first so that the
		/// places of the others stay as they were.
		/// </summary>
		public void ChangeVisibility(AccessSpecifiedElement[] elements, MemberVisibility visibility)
		{
			if (elements == null)
				return;
			for (int i = elements.Length - 1; i >= 0; i--)
				ChangeVisibility(elements[i], visibility);
		}
		public LanguageElement FirstSelectedNode
		{
			get
			{
				LanguageElement[] nodes = GetSelectedNodes();
				return nodes.Length == 0 ? null : nodes[0];
			}
		}
		/// <summary>
		/// The expression that the active view's selection is, or null.
		/// </summary>
		public Expression SelectedExpression
		{
			get
			{
				TextView view = SolriNex.Documents.ActiveTextView;
				return view == null || view.Selection == null ? null : GetSelectedExpression(SolriNex.Documents.ActiveTextDocument, view, view.Selection.LogicalRange);
			}
		}
		/// <summary>
		/// How many statements the element holds as its own nodes.
		/// </summary>
		public int StatementCount(LanguageElement element)
		{
			int count = 0;
			if (element != null)
				for (int i = 0; i < element.NodeCount; i++)
					if (element.Nodes[i] is Statement)
						count++;
			return count;
		}
		void CollectSelectedNodes(LanguageElement parent, SourceRange selection, System.Collections.Generic.List<LanguageElement> result)
		{
			for (int i = 0; i < parent.NodeCount; i++)
			{
				LanguageElement node = parent.Nodes[i] as LanguageElement;
				if (node == null)
					continue;
				if (selection.Contains(node.Range))
					result.Add(node);
				else if (node.Range.Contains(selection.Start) || node.Range.Contains(selection.End))
					CollectSelectedNodes(node, selection, result);
			}
		}
		/// <summary>
		/// The expression whose range the selection is, or null.
		/// </summary>
		public Expression GetSelectedExpression(TextDocument document, TextView view, SourceRange selection)
		{
			LanguageElement fileNode = document == null ? null : document.FileNode;
			if (fileNode == null || selection.IsEmpty)
				return null;
			for (LanguageElement element = fileNode.GetNodeAt(selection.Start); element != null; element = element.Parent)
			{
				if (!element.Range.Contains(selection))
					continue;
				Expression expression = element as Expression;
				if (expression != null && expression.Range.Start == selection.Start && expression.Range.End == selection.End)
					return expression;
			}
			return null;
		}
		/// <summary>
		/// The statement that runs after the element's: its next sibling, or the one after the
		/// statement that holds it; null at the end of a member.
		/// </summary>
		public LanguageElement GetNextStatementToExecute(LanguageElement element)
		{
			for (; element != null && !(element is Member); element = element.Parent)
			{
				LanguageElement parent = element.Parent;
				if (parent == null)
					return null;
				int index = parent.Nodes.IndexOf(element);
				for (int i = index + 1; index >= 0 && i < parent.NodeCount; i++)
					if (parent.Nodes[i] is Statement)
						return (LanguageElement)parent.Nodes[i];
				if (parent is Member)
					return null;
			}
			return null;
		}
		int _UpdateCount;
		/// <summary>
		/// Opens a batch of changes: while one is open, IsUpdating is true and the incremental
		/// parser waits.
		/// </summary>
		public void BeginUpdate()
		{
			_UpdateCount++;
		}
		/// <summary>
		/// Closes a batch of changes; the last one parses the active document if its text changed.
		/// </summary>
		public void EndUpdate()
		{
			EndUpdate(true);
		}
		/// <summary>
		/// Closes a batch of changes; the last one parses the active document if its text changed
		/// and parse is true.
		/// </summary>
		public void EndUpdate(bool parse)
		{
			if (_UpdateCount == 0)
				return;
			_UpdateCount--;
			if (_UpdateCount > 0)
				return;
			TextDocument document = SolriNex.Documents.ActiveTextDocument;
			_ChangesMadeOnLastUpdate = document != null && document.SourceModelCache.TextChanged;
			if (parse)
				ParseIfTextChanged();
			EventNexus.OnParserResumed();
		}
		public bool IsUpdating
		{
			get { return _UpdateCount > 0; }
		}
		/// <summary>
		/// True when the text of the active document changed in the batch of changes that closed
		/// last.
		/// </summary>
		public bool _ChangesMadeOnLastUpdate;
		/// <summary>
		/// Closes every open batch of changes at once, raising nothing.
		/// </summary>
		public void ResetSourceUpdate()
		{
			_UpdateCount = 0;
		}
		bool _ParsingSuspended;
		/// <summary>
		/// True while the incremental parser engine (Interfaces.RegisterIncrementalParserEngine)
		/// parses the documents in place of the core: a document whose text changed is then parsed
		/// by the engine when its file node is read, and parsed whole only where the engine left
		/// it out of date.
		/// </summary>
		public bool ParsingSuspended
		{
			get { return _ParsingSuspended; }
			set { _ParsingSuspended = value; }
		}
		/// <summary>
		/// The innermost region of the active file that holds the place, or null.
		/// </summary>
		public RegionDirective GetRegionAt(int line, int offset)
		{
			SourceFile file = ActiveSourceFile;
			if (file == null)
				return null;
			SourcePoint point = new SourcePoint(line, offset);
			return file.RegionRootNode.FindInnermostRegion(new SourceRange(point, point));
		}
		public RegionDirective GetRegionAt(SourcePoint point)
		{
			return GetRegionAt(point.Line, point.Offset);
		}
		/// <summary>
		/// The innermost region that holds the caret, or null.
		/// </summary>
		public RegionDirective ActiveRegion
		{
			get { return GetRegionAt(SolriNex.Caret.SourcePoint); }
		}
		/// <summary>
		/// True for a region of a file; the file's root region, which stands for no directive,
		/// and anything else are not.
		/// </summary>
		public bool RegionNodeIsValid(LanguageElement element)
		{
			return element is RegionDirective && element.Parent is RegionDirective;
		}
		/// <summary>
		/// Hands the handler each element of the painted file that shows in the view, parents
		/// before their children, until it asks to stop.
		/// </summary>
		public void IterateNodesInView(BaseEditorPaintEventArgs e, NodeIterationEventHandler handler, NodeIterationEventArgs args)
		{
			if (e == null || handler == null || args == null || e.FileNode == null)
				return;
			IterateNodesInView(e.FileNode, e, handler, args);
		}
		bool IterateNodesInView(LanguageElement parent, BaseEditorPaintEventArgs e, NodeIterationEventHandler handler, NodeIterationEventArgs args)
		{
			for (int i = 0; i < parent.NodeCount; i++)
			{
				LanguageElement node = parent.Nodes[i] as LanguageElement;
				if (node == null || node.Range.End.Line < e.TopLine || node.Range.Start.Line > e.BottomLine)
					continue;
				if (e.ElementIsVisible(node))
				{
					args.SetLanguageElement(node);
					handler(args);
					if (args.StopIteration)
						return false;
				}
				if (!IterateNodesInView(node, e, handler, args))
					return false;
			}
			return true;
		}
		/// <summary>
		/// Hands the handler each element under the parent whose range meets the range, parents
		/// before their children, until it asks to stop. Without arguments it makes its own.
		/// </summary>
		public void IterateNodesInRange(LanguageElement parent, SourceRange range, NodeIterationEventHandler handler, NodeIterationEventArgs args)
		{
			if (parent == null || handler == null)
				return;
			IterateNodesInRangeOf(parent, range, handler, args ?? new NodeIterationEventArgs(null));
		}
		bool IterateNodesInRangeOf(LanguageElement parent, SourceRange range, NodeIterationEventHandler handler, NodeIterationEventArgs args)
		{
			for (int i = 0; i < parent.NodeCount; i++)
			{
				LanguageElement node = parent.Nodes[i] as LanguageElement;
				if (node == null || node.Range.End < range.Start || node.Range.Start > range.End)
					continue;
				args.SetLanguageElement(node);
				handler(args);
				if (args.StopIteration || !IterateNodesInRangeOf(node, range, handler, args))
					return false;
			}
			return true;
		}
		/// <summary>
		/// The references made inside the scope, resolved.
		/// </summary>
		public ScopeResolveResult ResolveScope(IElement scope)
		{
			return new ScopeReferencesResolver().Resolve(scope);
		}
		/// <summary>
		/// The type's name without its namespace: "System.Collections.Generic.List&lt;System.Int32&gt;"
		/// gives "List&lt;System.Int32&gt;".
		/// </summary>
		public string StripNamespace(string typeFullName)
		{
			if (String.IsNullOrEmpty(typeFullName))
				return typeFullName;
			int end = typeFullName.IndexOf('<');
			if (end < 0)
				end = typeFullName.Length;
			int dot = end == 0 ? -1 : typeFullName.LastIndexOf('.', end - 1);
			return dot < 0 ? typeFullName : typeFullName.Substring(dot + 1);
		}
		/// <summary>
		/// The type's name without its namespace; a built-in type gives the language's keyword
		/// (System.Int32 gives int in C#), as a simplified type reference does.
		/// </summary>
		public string StripNamespace(ITypeElement type)
		{
			if (type != null && ParserServices.HasLanguageService && ParserServices.LanguageService.IsBuiltInType(type.FullName))
				return ParserServices.LanguageService.GetSimpleTypeName(type.FullName);
			return type == null ? null : StripNamespace(type.FullName);
		}
		/// <summary>
		/// The type's name without its namespace (System.Int32 gives Int32, not the keyword). A type's
		/// full name holds no global alias qualifier, so with or without stripGlobal the name is the same.
		/// </summary>
		public string StripNamespace(ITypeElement type, bool stripGlobal)
		{
			return type == null ? null : StripNamespace(type.FullName);
		}
		/// <summary>
		/// Adds a reference to the namespace (a using or imports) to the active document unless it
		/// has one.
		/// </summary>
		public void DeclareNamespaceReference(string namespaceName)
		{
			NamespaceReferenceHelper.DeclareReference(namespaceName);
		}
	}
}
