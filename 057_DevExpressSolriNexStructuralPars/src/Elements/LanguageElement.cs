using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// A node of the parse tree. It holds child nodes (the body: members, statements) and detail
	/// nodes (the parts of its own declaration: parameters, conditions, initializers), the range it
	/// covers in its file and the range of its name. Ranges are 1-based lines and offsets.
	/// </summary>
	[Serializable]
	public abstract partial class LanguageElement : BaseElement, IElement, IElementModifier, IEnumerable
	{
		static readonly LanguageElementType[] _TypeKinds = new LanguageElementType[] {
			LanguageElementType.Class, LanguageElementType.Struct, LanguageElementType.Interface,
			LanguageElementType.Module, LanguageElementType.ManagedClass, LanguageElementType.ManagedStruct,
			LanguageElementType.ValueClass, LanguageElementType.ValueStruct, LanguageElementType.InterfaceClass,
			LanguageElementType.InterfaceStruct, LanguageElementType.Union };
		static readonly LanguageElementType[] _Accessors = new LanguageElementType[] {
			LanguageElementType.PropertyAccessorGet, LanguageElementType.PropertyAccessorSet,
			LanguageElementType.EventAdd, LanguageElementType.EventRemove, LanguageElementType.EventRaise };
		static readonly LanguageElementType[] _Loops = new LanguageElementType[] {
			LanguageElementType.For, LanguageElementType.ForEach, LanguageElementType.While, LanguageElementType.Do };

		LanguageElement _Parent;
		NodeList _Nodes;
		NodeList _DetailNodes;
		SourceRange _Range;
		bool _IsFakeNode;
		int _Index = -1;
		bool _Expanded = true;
		/// <summary>
		/// False while the element is collapsed in the editor.
		/// </summary>
		public virtual bool Expanded
		{
			get { return _Expanded; }
			set { _Expanded = value; }
		}
		/// <summary>
		/// True while the element is collapsed in the editor.
		/// </summary>
		public bool Collapsed
		{
			get { return !Expanded; }
		}
		/// <summary>
		/// The range the language folds when the element is collapsed; empty where it has none.
		/// </summary>
		public SourceRange CollapsibleRange
		{
			get { return ParserServices.LanguageService == null ? SourceRange.Empty : ParserServices.LanguageService.GetCollapsibleRange(this); }
		}
		/// <summary>
		/// The name as parsers set it; public for the parsers of the language plug-ins.
		/// </summary>
		public string _Name = String.Empty;
		protected SourceRange _NameRange;

		protected LanguageElement()
		{
		}

		#region Cloning
		/// <summary>
		/// Copies name, ranges and flags, clones the detail nodes and, as options say, the nodes.
		/// </summary>
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			LanguageElement element = source as LanguageElement;
			if (element == null)
				return;
			if (options == null)
				options = ElementCloneOptions.Default;
			_Name = element._Name;
			_Range = new SourceRange(element.FollowHistory(element._Range));
			_NameRange = new SourceRange(element.FollowHistory(element._NameRange));
			_IsFakeNode = element._IsFakeNode;
			for (int i = 0; i < element.DetailNodeCount; i++)
			{
				LanguageElement clone = NodeList.CloneItem(element.DetailNodes[i], options) as LanguageElement;
				if (clone != null)
					AddDetailNode(clone);
			}
			if (!options.CloneNodes || (options.CloneUpToMembers && element.IsMemberLevel))
				return;
			for (int i = 0; i < element.NodeCount; i++)
			{
				LanguageElement clone = NodeList.CloneItem(element.Nodes[i], options) as LanguageElement;
				if (clone != null)
					AddNode(clone);
			}
		}
		/// <summary>
		/// A member that is not a type: its body is left out when cloning up to members.
		/// </summary>
		bool IsMemberLevel
		{
			get { return this is IMemberElement && !(this is ITypeElement); }
		}
		#endregion

		#region Nodes
		static NodeList Add(ref NodeList list, LanguageElement parent, LanguageElement element)
		{
			if (list == null)
				list = new NodeList();
			element._Index = list.Add(element);
			element._Parent = parent;
			return list;
		}
		static void Insert(ref NodeList list, LanguageElement parent, int index, LanguageElement element)
		{
			if (list == null)
				list = new NodeList();
			list.Insert(index, element);
			element._Index = index;
			element._Parent = parent;
		}
		static bool Remove(NodeList list, LanguageElement element)
		{
			int index = IndexOfReference(list, element);
			if (index < 0)
				return false;
			list.RemoveAt(index);
			if (element._Parent != null && IndexOfReference(element._Parent._Nodes, element) < 0 && IndexOfReference(element._Parent._DetailNodes, element) < 0)
				element._Parent = null;
			return true;
		}
		static int IndexOfReference(NodeList list, object element)
		{
			if (list == null || element == null)
				return -1;
			for (int i = 0; i < list.Count; i++)
				if (ReferenceEquals(list[i], element))
					return i;
			return -1;
		}
		static void Replace(NodeList list, LanguageElement parent, LanguageElement oldElement, ICollection newElements)
		{
			int index = IndexOfReference(list, oldElement);
			if (index < 0)
				return;
			list.RemoveAt(index);
			if (ReferenceEquals(oldElement._Parent, parent))
				oldElement._Parent = null;
			foreach (object item in newElements)
			{
				LanguageElement element = item as LanguageElement;
				if (element == null)
					continue;
				list.Insert(index++, element);
				element._Parent = parent;
			}
		}

		public void AddNode(LanguageElement element)
		{
			if (element != null)
				Add(ref _Nodes, this, element);
		}
		/// <summary>
		/// Adds every element of the collection as a node.
		/// </summary>
		public void AddNodes(ICollection elements)
		{
			if (elements == null)
				return;
			foreach (object item in elements)
				AddNode(item as LanguageElement);
		}
		public void InsertNode(int index, LanguageElement element)
		{
			if (element != null)
				Insert(ref _Nodes, this, index, element);
		}
		public void RemoveNode(LanguageElement element)
		{
			Remove(_Nodes, element);
		}
		/// <summary>
		/// Removes the nodes from index on.
		/// </summary>
		public void RemoveNodesFromIndex(int index)
		{
			while (_Nodes != null && _Nodes.Count > index)
				RemoveNode(_Nodes[_Nodes.Count - 1] as LanguageElement);
		}
		public void RemoveAllNodes()
		{
			RemoveNodesFromIndex(0);
		}
		public void ReplaceNode(LanguageElement oldElement, LanguageElement newElement)
		{
			Replace(_Nodes, this, oldElement, new LanguageElement[] { newElement });
			ReplaceOwnedReference(oldElement, newElement);
		}
		/// <summary>
		/// Puts the elements of the collection where oldElement was.
		/// </summary>
		public void ReplaceNode(LanguageElement oldElement, ICollection newElements)
		{
			Replace(_Nodes, this, oldElement, newElements);
		}

		public void AddDetailNode(LanguageElement element)
		{
			if (element != null && IndexOfReference(_DetailNodes, element) < 0)
				Add(ref _DetailNodes, this, element);
		}
		public void AddDetailNodes(ICollection elements)
		{
			if (elements == null)
				return;
			foreach (object item in elements)
				AddDetailNode(item as LanguageElement);
		}
		public void InsertDetailNode(int index, LanguageElement element)
		{
			if (element != null)
				Insert(ref _DetailNodes, this, index, element);
		}
		public void RemoveDetailNode(LanguageElement element)
		{
			Remove(_DetailNodes, element);
		}
		public void ReplaceDetailNode(LanguageElement oldElement, LanguageElement newElement)
		{
			Replace(_DetailNodes, this, oldElement, new LanguageElement[] { newElement });
			ReplaceOwnedReference(oldElement, newElement);
		}
		/// <summary>
		/// Called when newElement has taken the place of oldElement among the nodes or detail
		/// nodes: an element that keeps its parts in fields (a condition, an operand) points them
		/// at the new one.
		/// </summary>
		protected virtual void ReplaceOwnedReference(LanguageElement oldElement, LanguageElement newElement)
		{
		}
		/// <summary>
		/// Called on an element that another took the place of, once its parts have been handed
		/// on: it lets go of its nodes and detail nodes, whose parent links stay with their new
		/// owner.
		/// </summary>
		public void OwnedReferencesTransfered()
		{
			_Nodes = null;
			_DetailNodes = null;
		}
		public void ReplaceDetailNode(LanguageElement oldElement, ICollection newElements)
		{
			Replace(_DetailNodes, this, oldElement, newElements);
		}
		/// <summary>
		/// Sets the parent link alone; the parent's lists are not changed.
		/// </summary>
		public void SetParent(LanguageElement parent)
		{
			_Parent = parent;
		}
		public void SetFakeFlag(bool isFakeNode)
		{
			_IsFakeNode = isFakeNode;
		}

		/// <summary>
		/// Makes sure the element has a node list of its own, so that Nodes can be added to.
		/// </summary>
		protected void PrepareNodeList()
		{
			if (_Nodes == null)
				_Nodes = new NodeList();
		}
		protected void PrepareDetailNodeList()
		{
			if (_DetailNodes == null)
				_DetailNodes = new NodeList();
		}
		/// <summary>
		/// The node list itself: NodeList.Empty until PrepareNodeList or AddNode made one.
		/// </summary>
		protected NodeList InnerNodes
		{
			get { return Nodes; }
		}
		public override NodeList Nodes
		{
			get { return _Nodes != null ? _Nodes : NodeList.Empty; }
		}
		public override NodeList DetailNodes
		{
			get { return _DetailNodes != null ? _DetailNodes : NodeList.Empty; }
		}
		/// <summary>
		/// Every element of the subtree below this one, parents before their children, detail
		/// nodes before nodes.
		/// </summary>
		public IEnumerator GetEnumerator()
		{
			return GetDescendants().GetEnumerator();
		}
		IEnumerable<LanguageElement> GetDescendants()
		{
			Stack<LanguageElement> pending = new Stack<LanguageElement>();
			PushChildren(pending, this);
			while (pending.Count > 0)
			{
				LanguageElement element = pending.Pop();
				yield return element;
				PushChildren(pending, element);
			}
		}
		static void PushChildren(Stack<LanguageElement> pending, LanguageElement element)
		{
			for (int i = element.NodeCount - 1; i >= 0; i--)
				PushIfElement(pending, element.Nodes[i]);
			for (int i = element.DetailNodeCount - 1; i >= 0; i--)
				PushIfElement(pending, element.DetailNodes[i]);
		}
		static void PushIfElement(Stack<LanguageElement> pending, object item)
		{
			LanguageElement element = item as LanguageElement;
			if (element != null)
				pending.Push(element);
		}
		#endregion

		#region Tree position
		public LanguageElement Parent
		{
			get { return _Parent; }
		}
		/// <summary>
		/// True when this element is one of its parent's detail nodes. An element with no parent
		/// (one built to be generated, or a comment that only points at its target) keeps the value
		/// it is given.
		/// </summary>
		public bool IsDetailNode
		{
			get { return _Parent != null ? IndexOfReference(_Parent._DetailNodes, this) >= 0 : _IsDetailNode; }
			set { _IsDetailNode = value; }
		}
		bool _IsDetailNode;
		NodeList SiblingList
		{
			get
			{
				if (_Parent == null)
					return null;
				return IsDetailNode ? _Parent._DetailNodes : _Parent._Nodes;
			}
		}
		/// <summary>
		/// The position of this element among its siblings (nodes or detail nodes), or -1. The
		/// position stored when it was added is checked, and looked up again when it is stale.
		/// </summary>
		public int Index
		{
			get
			{
				NodeList siblings = SiblingList;
				if (siblings != null && _Index >= 0 && _Index < siblings.Count && ReferenceEquals(siblings[_Index], this))
					return _Index;
				return IndexOfReference(siblings, this);
			}
		}
		public void SetIndex(int index)
		{
			_Index = index;
		}
		LanguageElement GetSibling(int step)
		{
			NodeList siblings = SiblingList;
			int index = IndexOfReference(siblings, this);
			if (index < 0)
				return null;
			index += step;
			if (index < 0 || index >= siblings.Count)
				return null;
			return siblings[index] as LanguageElement;
		}
		public LanguageElement NextSibling
		{
			get { return GetSibling(1); }
		}
		public LanguageElement PreviousSibling
		{
			get { return GetSibling(-1); }
		}
		public LanguageElement FirstSibling
		{
			get
			{
				NodeList siblings = SiblingList;
				return siblings == null || siblings.Count == 0 ? null : siblings[0] as LanguageElement;
			}
		}
		public LanguageElement LastSibling
		{
			get
			{
				NodeList siblings = SiblingList;
				return siblings == null || siblings.Count == 0 ? null : siblings[siblings.Count - 1] as LanguageElement;
			}
		}
		/// <summary>
		/// The next sibling, or else the next sibling of the nearest parent that has one.
		/// </summary>
		public LanguageElement NextNode
		{
			get
			{
				for (LanguageElement element = this; element != null; element = element._Parent)
				{
					LanguageElement next = element.NextSibling;
					if (next != null)
						return next;
				}
				return null;
			}
		}
		/// <summary>
		/// True for elements that are code: not comments and not preprocessor directives.
		/// </summary>
		static bool IsCode(LanguageElement element)
		{
			if (element == null)
				return false;
			switch (element.ElementType)
			{
				case LanguageElementType.Comment:
				case LanguageElementType.XmlDocComment:
				case LanguageElementType.Region:
				case LanguageElementType.EndRegionDirective:
				case LanguageElementType.PreprocessorDirective:
				case LanguageElementType.ErrorDirective:
				case LanguageElementType.ElifDirective:
				case LanguageElementType.IfDirective:
				case LanguageElementType.ElseDirective:
				case LanguageElementType.DefineDirective:
				case LanguageElementType.UndefineDirective:
				case LanguageElementType.EndifDirective:
				case LanguageElementType.WarningDirective:
				case LanguageElementType.LineDirective:
				case LanguageElementType.ConstDirective:
				case LanguageElementType.OptionDirective:
				case LanguageElementType.IfDefDirective:
				case LanguageElementType.IfnDefDirective:
				case LanguageElementType.IncludeDirective:
				case LanguageElementType.ImportDirective:
					return false;
			}
			return true;
		}
		LanguageElement GetCodeSibling(int step)
		{
			LanguageElement sibling = GetSibling(step);
			while (sibling != null && !IsCode(sibling))
				sibling = sibling.GetSibling(step);
			return sibling;
		}
		/// <summary>
		/// The next sibling that is code, passing comments and directives.
		/// </summary>
		public LanguageElement NextCodeSibling
		{
			get { return GetCodeSibling(1); }
		}
		public LanguageElement PreviousCodeSibling
		{
			get { return GetCodeSibling(-1); }
		}
		public LanguageElement FirstChild
		{
			get { return NodeCount == 0 ? null : Nodes[0] as LanguageElement; }
		}
		public LanguageElement FirstNode
		{
			get { return FirstChild; }
		}
		public LanguageElement LastChild
		{
			get { return NodeCount == 0 ? null : Nodes[NodeCount - 1] as LanguageElement; }
		}
		public LanguageElement FirstDetail
		{
			get { return DetailNodeCount == 0 ? null : DetailNodes[0] as LanguageElement; }
		}
		public LanguageElement LastDetail
		{
			get { return DetailNodeCount == 0 ? null : DetailNodes[DetailNodeCount - 1] as LanguageElement; }
		}
		public LanguageElement GetFirstCodeChild()
		{
			for (int i = 0; i < NodeCount; i++)
			{
				LanguageElement child = Nodes[i] as LanguageElement;
				if (IsCode(child))
					return child;
			}
			return null;
		}
		/// <summary>
		/// The number of parents above this element.
		/// </summary>
		public int LevelsDeep
		{
			get
			{
				int levels = 0;
				for (LanguageElement parent = _Parent; parent != null; parent = parent._Parent)
					levels++;
				return levels;
			}
		}
		public bool IsDeeperThan(LanguageElement element)
		{
			return element != null && LevelsDeep > element.LevelsDeep;
		}
		/// <summary>
		/// True when element is one of the parents of this one.
		/// </summary>
		public bool IsParentedBy(LanguageElement element)
		{
			if (element == null)
				return false;
			for (LanguageElement parent = _Parent; parent != null; parent = parent._Parent)
				if (parent == element)
					return true;
			return false;
		}
		/// <summary>
		/// True when this element is one of the parents of element.
		/// </summary>
		public bool Parents(LanguageElement element)
		{
			return element != null && element.IsParentedBy(this);
		}
		public bool IsSibling(LanguageElement element)
		{
			return element != null && element != this && _Parent != null && element._Parent == _Parent;
		}
		/// <summary>
		/// True when element sits in one of the detail nodes of this element, at any depth.
		/// </summary>
		public bool HasInDetails(LanguageElement element)
		{
			for (LanguageElement current = element; current != null; current = current._Parent)
				if (current._Parent == this)
					return current.IsDetailNode;
			return false;
		}
		/// <summary>
		/// True when element sits in one of the child nodes (not the details) of this element, at
		/// any depth.
		/// </summary>
		public bool HasInNodes(LanguageElement element)
		{
			for (LanguageElement current = element; current != null; current = current._Parent)
				if (current._Parent == this)
					return !current.IsDetailNode;
			return false;
		}
		#endregion

		#region Parents
		/// <summary>
		/// The nearest parent (this element not included) of one of the given types, or null.
		/// FieldOrProperty finds the field or property whose initializer holds the element.
		/// </summary>
		public LanguageElement GetParent(LanguageElementType type, params LanguageElementType[] types)
		{
			bool fieldOrProperty = type == LanguageElementType.FieldOrProperty || Array.IndexOf(types, LanguageElementType.FieldOrProperty) >= 0;
			for (LanguageElement parent = _Parent; parent != null; parent = parent._Parent)
			{
				LanguageElementType parentType = parent.ElementType;
				if (parentType == type || Array.IndexOf(types, parentType) >= 0)
					return parent;
				if (fieldOrProperty && (parent is Property || (parent is BaseVariable && ((BaseVariable)parent).IsField)))
					return parent;
				if (parent is Method || parent is Accessor)
					fieldOrProperty = false;
			}
			return null;
		}
		LanguageElement GetParentOf(LanguageElementType[] types)
		{
			for (LanguageElement parent = _Parent; parent != null; parent = parent._Parent)
				if (Array.IndexOf(types, parent.ElementType) >= 0)
					return parent;
			return null;
		}
		LanguageElement GetParentOf(LanguageElementType[] types, params LanguageElementType[] moreTypes)
		{
			for (LanguageElement parent = _Parent; parent != null; parent = parent._Parent)
			{
				LanguageElementType parentType = parent.ElementType;
				if (Array.IndexOf(types, parentType) >= 0 || Array.IndexOf(moreTypes, parentType) >= 0)
					return parent;
			}
			return null;
		}
		public LanguageElement GetParentClassInterfaceStructOrModule()
		{
			return GetParentOf(_TypeKinds);
		}
		public LanguageElement GetParentClassInterfaceOrStruct()
		{
			for (LanguageElement parent = GetParentOf(_TypeKinds); parent != null; parent = parent.GetParentOf(_TypeKinds))
				if (parent.ElementType != LanguageElementType.Module)
					return parent;
			return null;
		}
		public LanguageElement GetParentTypeDeclaration()
		{
			return GetParentOf(_TypeKinds, LanguageElementType.Enum, LanguageElementType.Delegate);
		}
		public LanguageElement GetParentInterface()
		{
			return GetParent(LanguageElementType.Interface, LanguageElementType.InterfaceClass, LanguageElementType.InterfaceStruct);
		}
		public LanguageElement GetParentMethodOrAccessor()
		{
			return GetParentOf(_Accessors, LanguageElementType.Method);
		}
		public LanguageElement GetParentMethodOrPropertyAccessor()
		{
			return GetParent(LanguageElementType.Method, LanguageElementType.PropertyAccessorGet, LanguageElementType.PropertyAccessorSet);
		}
		public LanguageElement GetParentMethodOrEventAccessor()
		{
			return GetParent(LanguageElementType.Method, LanguageElementType.EventAdd, LanguageElementType.EventRemove, LanguageElementType.EventRaise);
		}
		public LanguageElement GetParentMethodOrPropertyOrEvent()
		{
			return GetParent(LanguageElementType.Method, LanguageElementType.Property, LanguageElementType.Event);
		}
		public LanguageElement GetParentMethodOrProperty()
		{
			return GetParent(LanguageElementType.Method, LanguageElementType.Property);
		}
		public LanguageElement GetParentEvent()
		{
			return GetParent(LanguageElementType.Event);
		}
		public Method GetParentMethod()
		{
			return GetParent(LanguageElementType.Method) as Method;
		}
		public Property GetParentProperty()
		{
			return GetParent(LanguageElementType.Property) as Property;
		}
		public Namespace GetParentNamespace()
		{
			return GetParent(LanguageElementType.Namespace) as Namespace;
		}
		/// <summary>
		/// The add, remove or raise accessor of an event the element is in.
		/// </summary>
		public Accessor GetParentEventAccessor()
		{
			return GetParent(LanguageElementType.EventAdd, LanguageElementType.EventRemove, LanguageElementType.EventRaise) as Accessor;
		}
		/// <summary>
		/// The nearest parent that is a statement with a body (if, loop, try, block...).
		/// </summary>
		public ParentingStatement GetParentParentingStatement()
		{
			for (LanguageElement parent = _Parent; parent != null; parent = parent._Parent)
			{
				ParentingStatement statement = parent as ParentingStatement;
				if (statement != null)
					return statement;
			}
			return null;
		}
		/// <summary>
		/// The nearest parent that holds statements: a statement with a body, a method or
		/// accessor, an anonymous method.
		/// </summary>
		public LanguageElement GetParentCodeBlock()
		{
			for (LanguageElement parent = _Parent; parent != null; parent = parent._Parent)
				if (parent is ParentingStatement || parent is Method || parent is Accessor || parent is AnonymousMethodExpression)
					return parent;
			return null;
		}
		public LanguageElement GetParentingStatementParent()
		{
			return GetParentCodeBlock();
		}
		/// <summary>
		/// The innermost statement with a body within this element (itself included) that holds
		/// point.
		/// </summary>
		public ParentingStatement GetNearestParentingStatement(SourcePoint point)
		{
			for (LanguageElement element = GetNodeAt(point); element != null; element = element._Parent)
			{
				ParentingStatement statement = element as ParentingStatement;
				if (statement != null)
					return statement;
				if (element == this)
					break;
			}
			return null;
		}
		/// <summary>
		/// The type declaration the element is declared in.
		/// </summary>
		public LanguageElement GetDeclaringType()
		{
			return GetParentTypeDeclaration();
		}
		/// <summary>
		/// The method the element is, or is in.
		/// </summary>
		public LanguageElement GetMethod()
		{
			return ElementType == LanguageElementType.Method ? this : GetParent(LanguageElementType.Method);
		}
		public LanguageElement GetProperty()
		{
			return ElementType == LanguageElementType.Property ? this : GetParent(LanguageElementType.Property);
		}
		/// <summary>
		/// The class, struct, interface or module the element is, or is in.
		/// </summary>
		public LanguageElement GetClass()
		{
			return Array.IndexOf(_TypeKinds, ElementType) >= 0 ? this : GetParentClassInterfaceStructOrModule();
		}
		/// <summary>
		/// The nearest loop or finally block: where a continue goes on.
		/// </summary>
		public LanguageElement GetParentLoopOrFinallyTarget()
		{
			return GetParentOf(_Loops, LanguageElementType.Finally);
		}
		/// <summary>
		/// The nearest parent that is a statement or a variable declaration.
		/// </summary>
		public LanguageElement GetParentStatementOrVariable()
		{
			for (LanguageElement parent = _Parent; parent != null; parent = parent._Parent)
				if (parent is IStatement || parent is IBaseVariable)
					return parent;
			return null;
		}
		public LanguageElement ParentLoop
		{
			get { return GetParentOf(_Loops); }
		}
		public bool IsLoop
		{
			get { return Array.IndexOf(_Loops, ElementType) >= 0; }
		}
		public bool InsideMethod
		{
			get { return GetParent(LanguageElementType.Method) != null; }
		}
		public bool InsideProperty
		{
			get { return GetParent(LanguageElementType.Property) != null; }
		}
		public bool InsideEvent
		{
			get { return GetParent(LanguageElementType.Event) != null; }
		}
		public bool InsideEventAccessor
		{
			get { return GetParent(LanguageElementType.EventAdd, LanguageElementType.EventRemove, LanguageElementType.EventRaise) != null; }
		}
		/// <summary>
		/// The source file this element belongs to: itself, when it is one.
		/// </summary>
		public SourceFile FileNode
		{
			get
			{
				for (LanguageElement element = this; element != null; element = element._Parent)
				{
					SourceFile file = element as SourceFile;
					if (file != null)
						return file;
				}
				return null;
			}
		}
		/// <summary>
		/// The innermost region directive of the file that holds this element, or null.
		/// </summary>
		public RegionDirective ParentRegion
		{
			get
			{
				SourceFile file = FileNode;
				if (file == null || file.RegionRootNode == null)
					return null;
				return file.RegionRootNode.FindInnermostRegion(Range);
			}
		}
		public SourceFile GetSourceFile()
		{
			return FileNode;
		}
		/// <summary>
		/// The document that holds this element (itself, when it is one), or null.
		/// </summary>
		public VisualStudioDocument GetParentDocument()
		{
			for (LanguageElement element = this; element != null; element = element._Parent)
			{
				VisualStudioDocument document = element as VisualStudioDocument;
				if (document != null)
					return document;
			}
			return null;
		}
		/// <summary>
		/// The document the file of this element is open in, if it is.
		/// </summary>
		public virtual IDocument Document
		{
			get
			{
				SourceFile file = FileNode;
				return file == null ? null : file.Document;
			}
		}
		#endregion

		#region Location
		/// <summary>
		/// The names of the parents from the namespace level down and of the element, joined by
		/// dots, such as "Ns.Class.Method".
		/// </summary>
		public string Location
		{
			get
			{
				string name = Name;
				for (LanguageElement parent = _Parent; parent != null; parent = parent._Parent)
				{
					if (parent is SourceFile || parent is IProjectElement || parent is ISolutionElement || String.IsNullOrEmpty(parent.Name))
						continue;
					name = parent.Name + "." + name;
				}
				return name;
			}
		}
		/// <summary>
		/// The location with the root namespace of the project in front, when it has one.
		/// </summary>
		public string RootNamespaceLocation
		{
			get
			{
				string name = Location;
				IProjectElement project = ((IElement)this).Project;
				if (project == null || !project.HasRootNamespace)
					return name;
				return String.IsNullOrEmpty(name) ? project.RootNamespace : project.RootNamespace + "." + name;
			}
		}
		/// <summary>
		/// The location of the parent.
		/// </summary>
		public string ParentPath
		{
			get { return _Parent == null ? String.Empty : _Parent.Location; }
		}
		#endregion

		#region Finding children
		/// <summary>
		/// The first element of the subtree named name, searched depth first; detail nodes come
		/// before nodes at each level.
		/// </summary>
		public LanguageElement FindChildByName(string name)
		{
			foreach (LanguageElement element in this)
				if (element.Name == name)
					return element;
			return null;
		}
		public LanguageElement FindChildByElementType(LanguageElementType type)
		{
			return FindChildByElementType(type, true);
		}
		/// <summary>
		/// The first node of the given type; the whole subtree is searched when searchSubtree is
		/// set, else the nodes of this element alone.
		/// </summary>
		public LanguageElement FindChildByElementType(LanguageElementType type, bool searchSubtree)
		{
			if (searchSubtree)
			{
				foreach (LanguageElement element in this)
					if (element.ElementType == type)
						return element;
				return null;
			}
			for (int i = 0; i < NodeCount; i++)
			{
				LanguageElement child = Nodes[i] as LanguageElement;
				if (child != null && child.ElementType == type)
					return child;
			}
			return null;
		}
		/// <summary>
		/// The node or detail node of this element whose range holds point, or null.
		/// </summary>
		public LanguageElement GetChildAt(SourcePoint point)
		{
			LanguageElement child = GetChildAt(DetailNodes, point);
			if (child == null)
				child = GetChildAt(Nodes, point);
			return child;
		}
		static LanguageElement GetChildAt(NodeList list, SourcePoint point)
		{
			for (int i = 0; i < list.Count; i++)
			{
				LanguageElement child = list[i] as LanguageElement;
				if (child != null && child.Range.Contains(point))
					return child;
			}
			return null;
		}
		/// <summary>
		/// The deepest element of the subtree (this one included) whose range holds point.
		/// </summary>
		public LanguageElement GetNodeAt(SourcePoint point)
		{
			if (!(this is SourceFile) && !Range.Contains(point))
				return null;
			LanguageElement result = this;
			for (LanguageElement child = GetChildAt(point); child != null; child = child.GetChildAt(point))
				result = child;
			return result;
		}
		#endregion

		#region Ranges
		public void SetRange(SourceRange range)
		{
			RebaseHistory();
			_Range = new SourceRange(range);
		}
		public void SetRange(int startLine, int startOffset, int endLine, int endOffset)
		{
			RebaseHistory();
			_Range = new SourceRange(startLine, startOffset, endLine, endOffset);
		}
		public void SetStart(SourcePoint start)
		{
			RebaseHistory();
			_Range.Start = new SourcePoint(start);
		}
		/// <summary>
		/// Starts the element where token starts.
		/// </summary>
		public void SetStart(Token token)
		{
			if (token != null)
				SetStart(token.Range.Start);
		}
		public void SetEnd(SourcePoint end)
		{
			RebaseHistory();
			_Range.End = new SourcePoint(end);
		}
		/// <summary>
		/// Ends the element where range ends.
		/// </summary>
		public void SetEnd(SourceRange range)
		{
			RebaseHistory();
			_Range.End = new SourcePoint(range.End);
		}
		public void SetEnd(int line, int offset)
		{
			RebaseHistory();
			_Range.End = new SourcePoint(line, offset);
		}
		/// <summary>
		/// The range as it is stored.
		/// </summary>
		public SourceRange InternalRange
		{
			get { return _Range; }
		}
		public virtual SourceRange Range
		{
			get { return FollowHistory(_Range); }
		}
		/// <summary>
		/// The range as it stands bound to the code, which follows the edits made since the parse,
		/// where Range may be worked out again from the element's parts.
		/// </summary>
		public SourceRange RecoveredRange
		{
			get { return FollowHistory(_Range); }
		}
		public virtual SourceRange NameRange
		{
			get { return FollowHistory(_NameRange); }
			set
			{
				RebaseHistory();
				_NameRange = value;
			}
		}
		/// <summary>
		/// The range of the whole block: the element with what belongs to it in front.
		/// </summary>
		public virtual SourceRange GetFullBlockRange()
		{
			return Range;
		}
		/// <summary>
		/// The range of the whole block with what the flags take in: the doc comment and the
		/// attribute sections in front of the element, and the regions that hold it alone among its
		/// siblings.
		/// </summary>
		public SourceRange GetFullBlockRange(BlockElements elements)
		{
			SourceRange range = GetFullBlockRange();
			CodeElement code = this as CodeElement;
			if (code != null)
			{
				if ((elements & BlockElements.IncludeDocComment) != 0 && code.DocComment != null)
					range = SourceRange.Union(code.DocComment.Range, range);
				if ((elements & BlockElements.IncludeAttributes) != 0)
					foreach (LanguageElement section in code.AttributeSections)
						range = SourceRange.Union(section.Range, range);
			}
			if ((elements & BlockElements.IncludeRegions) != 0 && FileNode != null)
				range = AddRegionsHoldingAlone(FileNode.Regions, range);
			return range;
		}
		/// <summary>
		/// The first and the last element of the block the element starts: the element, and the
		/// last of the siblings after it that complete it (else, catch, finally).
		/// </summary>
		public void GetFullBlockNodes(out LanguageElement firstNode, out LanguageElement lastNode)
		{
			firstNode = this;
			lastNode = this;
			for (LanguageElement next = NextCodeSibling; next != null && next.CompletesPrevious; next = next.NextCodeSibling)
				lastNode = next;
		}
		SourceRange AddRegionsHoldingAlone(RegionDirectiveCollection regions, SourceRange range)
		{
			LanguageElement previous = PreviousSibling;
			LanguageElement next = NextSibling;
			for (int i = 0; i < regions.Count; i++)
			{
				RegionDirective region = regions[i];
				if (!region.Range.Contains(range))
					continue;
				if ((previous == null || !region.Range.Contains(previous.Range)) && (next == null || !region.Range.Contains(next.Range)))
					range = SourceRange.Union(region.Range, range);
				range = AddRegionsHoldingAlone(region.GetSubRegions(), range);
			}
			return range;
		}
		/// <summary>
		/// The text in front of the element on its first line.
		/// </summary>
		public string GetStartString()
		{
			IDocument document = Document;
			string line = document == null || Range.IsEmpty ? null : document.GetLine(Range.Top.Line);
			if (line == null)
				return string.Empty;
			return line.Substring(0, Math.Min(Math.Max(Range.Top.Offset - 1, 0), line.Length));
		}
		/// <summary>
		/// The range to delete the element with: whole lines, line break included, when nothing
		/// but white space shares its lines; else the element's range.
		/// </summary>
		public SourceRange GetCutRange()
		{
			return GetCutRange(Range);
		}
		/// <summary>
		/// The range to delete the whole block with (see GetCutRange).
		/// </summary>
		public SourceRange GetFullBlockCutRange()
		{
			return GetCutRange(GetFullBlockRange());
		}
		/// <summary>
		/// The range to delete the block with what the flags take in: the comments right in front
		/// (CommentBlock), the blank lines in front (WhitespaceBlock) and after (TrailingWhitespace),
		/// and whole lines when nothing but white space shares them (CharacterSet, see GetCutRange).
		/// </summary>
		public SourceRange GetFullBlockCutRange(BlockElements elements)
		{
			SourceRange range = GetFullBlockRange(elements);
			if ((elements & BlockElements.CommentBlock) != 0)
				for (LanguageElement previous = PreviousSibling; previous is Comment && previous.Range.End.Line >= range.Start.Line - 1; previous = previous.PreviousSibling)
					range = SourceRange.Union(previous.Range, range);
			if ((elements & BlockElements.CharacterSet) != 0)
				range = GetCutRange(range);
			IDocument document = Document;
			if (document == null || range.IsEmpty)
				return range;
			if ((elements & BlockElements.WhitespaceBlock) != 0 && range.Start.Offset == 1)
			{
				int line = range.Start.Line;
				while (line > 1 && IsBlank(document.GetLine(line - 1)))
					line--;
				range = new SourceRange(new SourcePoint(line, 1), range.End);
			}
			if ((elements & BlockElements.TrailingWhitespace) != 0 && range.End.Offset == 1)
			{
				int line = range.End.Line;
				while (line < document.LineCount && IsBlank(document.GetLine(line)))
					line++;
				range = new SourceRange(range.Start, new SourcePoint(line, 1));
			}
			return range;
		}
		static bool IsBlank(string line)
		{
			return line != null && line.Trim().Length == 0;
		}
		SourceRange GetCutRange(SourceRange range)
		{
			IDocument document = Document;
			if (document == null || range.IsEmpty)
				return range;
			SourcePoint top = range.Top;
			SourcePoint bottom = range.Bottom;
			string firstLine = document.GetLine(top.Line);
			string lastLine = document.GetLine(bottom.Line);
			if (firstLine == null || lastLine == null)
				return range;
			string before = firstLine.Substring(0, Math.Min(Math.Max(top.Offset - 1, 0), firstLine.Length));
			string after = lastLine.Substring(Math.Min(Math.Max(bottom.Offset - 1, 0), lastLine.Length));
			if (before.Trim().Length > 0 || after.Trim().Length > 0)
				return range;
			if (bottom.Line < document.LineCount)
				return new SourceRange(top.Line, 1, bottom.Line + 1, 1);
			return new SourceRange(top.Line, 1, bottom.Line, lastLine.Length + 1);
		}
		public void SelectFullBlock(ITextView view, bool ensureVisible)
		{
			if (view != null)
				view.SetSelection(GetFullBlockRange(), ensureVisible);
		}
		public int StartLine
		{
			get { return Range.Start.Line; }
		}
		public int EndLine
		{
			get { return Range.End.Line; }
		}
		public int StartOffset
		{
			get { return Range.Start.Offset; }
		}
		public int EndOffset
		{
			get { return Range.End.Offset; }
		}
		public bool Contains(SourcePoint point)
		{
			return Range.Contains(point);
		}
		public bool Contains(int line, int offset)
		{
			return Range.Contains(line, offset);
		}
		public bool Contains(SourceRange range)
		{
			return Range.Contains(range);
		}
		public bool Contains(LanguageElement element)
		{
			return element != null && Range.Contains(element.Range);
		}
		public bool ContainedIn(SourceRange range)
		{
			return range.Contains(Range);
		}
		public bool StartsBefore(LanguageElement element)
		{
			return element != null && Range.Start < element.Range.Start;
		}
		public bool StartsBefore(int line, int offset)
		{
			return Range.StartsBefore(line, offset);
		}
		public bool StartsBefore(SourcePoint point)
		{
			return Range.Start < point;
		}
		public bool StartsAfter(SourcePoint point)
		{
			return Range.Start > point;
		}
		public bool EndsBefore(LanguageElement element)
		{
			return element != null && Range.End < element.Range.Start;
		}
		public bool EndsBefore(SourcePoint point)
		{
			return Range.End < point;
		}
		public bool EndsAfter(LanguageElement element)
		{
			return element != null && Range.End > element.Range.End;
		}
		public bool EndsAfter(int line, int offset)
		{
			return SourcePoint.Compare(Range.End.Line, Range.End.Offset, line, offset) > 0;
		}
		public bool SameStartPoint(LanguageElement element)
		{
			return element != null && Range.Start == element.Range.Start;
		}
		public bool SameEndPoint(LanguageElement element)
		{
			return element != null && Range.End == element.Range.End;
		}
		#endregion

		#region Metrics
		/// <summary>
		/// What this element adds to the maintenance complexity of the code that holds it.
		/// </summary>
		protected virtual int ThisMaintenanceComplexity
		{
			get { return 0; }
		}
		/// <summary>
		/// The maintenance complexity of the element with everything below it.
		/// </summary>
		public int GetMaintenanceComplexity()
		{
			int result = ThisMaintenanceComplexity;
			foreach (LanguageElement element in GetDescendants())
				result += element.ThisMaintenanceComplexity;
			return result;
		}
		/// <summary>
		/// The branches this element adds to the paths through the code (1 for a condition).
		/// </summary>
		protected virtual int ThisCyclomaticComplexity
		{
			get { return 0; }
		}
		public virtual int GetCyclomaticComplexity()
		{
			return ThisCyclomaticComplexity + GetChildCyclomaticComplexity();
		}
		/// <summary>
		/// The cyclomatic complexity of the nodes and detail nodes of the element.
		/// </summary>
		protected int GetChildCyclomaticComplexity()
		{
			int result = 0;
			for (int i = 0; i < DetailNodeCount; i++)
				if (DetailNodes[i] is LanguageElement)
					result += ((LanguageElement)DetailNodes[i]).GetCyclomaticComplexity();
			for (int i = 0; i < NodeCount; i++)
				if (Nodes[i] is LanguageElement)
					result += ((LanguageElement)Nodes[i]).GetCyclomaticComplexity();
			return result;
		}
		#endregion

		#region Parsing
		/// <summary>
		/// Called before Parse, while the parser's context is still the element the new one comes
		/// after; an element that closes the one before it (else, catch) ends it here.
		/// </summary>
		public virtual void BeforeParse(ParseData data)
		{
		}
		/// <summary>
		/// Called when the tokens of the element's statement have been queued, to queue more from
		/// the reader when the statement goes on past them (a braced initializer).
		/// </summary>
		public virtual void GetExtraTokens(ParseData data)
		{
		}
		/// <summary>
		/// Reads the element from the tokens of its statement. The base starts the element at the
		/// current token when it has no range yet; elements override this to read their parts.
		/// </summary>
		public virtual void Parse(ParseData data)
		{
			Token token = data == null ? null : data.CurrentToken;
			if (token != null && _Range.IsEmpty)
				_Range = new SourceRange(token.Range.Start);
		}
		/// <summary>
		/// Starts the element at the current token, before it is added and reads itself.
		/// </summary>
		public void Initialize(ParseData data)
		{
			Token token = data == null ? null : data.CurrentToken;
			if (token != null)
				_Range = new SourceRange(token.Range.Start);
		}
		/// <summary>
		/// The parser whose tokens are being read.
		/// </summary>
		protected ParserBase Parser
		{
			get { return ParserBase.Active; }
		}
		/// <summary>
		/// The element parser of the parser whose tokens are being read.
		/// </summary>
		protected ElementParserBase _ElementParser
		{
			get { return ParserBase.Active == null ? null : ParserBase.Active.ElementParser; }
		}
		/// <summary>
		/// The element factory of the parser whose tokens are being read.
		/// </summary>
		protected ElementFactoryBase _ElementFactory
		{
			get { return ParserBase.Active == null ? new ElementFactoryBase() : ParserBase.Active.ElementFactory; }
		}
		/// <summary>
		/// Ends the element at the end of the token taken last.
		/// </summary>
		public void MarkEndPosition(ParseData data)
		{
			if (data != null)
				MarkEndPosition(data, data.LastDequeuedToken);
		}
		public void MarkEndPosition(ParseData data, Token token)
		{
			if (token != null)
				SetEnd(token.Range);
		}
		/// <summary>
		/// Ends the element with its statement: at the last token still waiting, or else at the
		/// token taken last.
		/// </summary>
		public void SetEndPosition(ParseData data)
		{
			if (data == null)
				return;
			Token token = data.LastToken;
			if (token == null)
				token = data.LastDequeuedToken;
			MarkEndPosition(data, token);
		}
		#endregion

		#region Description
		public override string Name
		{
			get { return _Name; }
			set { _Name = value; }
		}
		public abstract LanguageElementType ElementType { get; }
		/// <summary>
		/// True for elements that close the one in front of them when they are parsed.
		/// </summary>
		public virtual bool CompletesPrevious
		{
			get { return false; }
		}
		public virtual bool IsFakeNode
		{
			get { return _IsFakeNode; }
		}
		/// <summary>
		/// Draws the element's image from the shared source model images at x, y; an element with
		/// no image draws nothing.
		/// </summary>
		public void DrawImage(System.Drawing.Graphics graphics, int x, int y)
		{
			System.Windows.Forms.ImageList images = DevExpress.SolriNex.Core.SolriNex.Resources.SourceModelImages;
			int index = GetImageIndex();
			if (graphics != null && index >= 0 && index < images.Images.Count)
				images.Draw(graphics, x, y, index);
		}
		/// <summary>
		/// The open text view that shows the element's file, or null.
		/// </summary>
		public DevExpress.SolriNex.Core.TextView View
		{
			get
			{
				SourceFile file = FileNode;
				if (file == null)
					return null;
				foreach (DevExpress.SolriNex.Core.TextView view in DevExpress.SolriNex.Core.SolriNex.TextViews.Get())
					if (view.TextDocument != null && String.Compare(view.TextDocument.FullName, file.Name, StringComparison.OrdinalIgnoreCase) == 0)
						return view;
				return null;
			}
		}
		/// <summary>
		/// The index of the element's image in the shared image list, or -1 for none.
		/// </summary>
		public virtual int GetImageIndex()
		{
			return -1;
		}
		/// <summary>
		/// What the detail node at index stands for in this element; by default its element type.
		/// </summary>
		public virtual string GetDetailNodeDescription(int index)
		{
			LanguageElement detail = index >= 0 && index < DetailNodeCount ? DetailNodes[index] as LanguageElement : null;
			return detail == null ? String.Empty : detail.ElementType.ToString();
		}
		/// <summary>
		/// An estimate of the bytes the element and its subtree take.
		/// </summary>
		public virtual int GetTotalMemory()
		{
			const int objectSize = 64;
			const int listSize = 32;
			int total = objectSize + (_Name == null ? 0 : 2 * _Name.Length);
			if (_Nodes != null)
				total += listSize + 4 * _Nodes.Capacity;
			if (_DetailNodes != null)
				total += listSize + 4 * _DetailNodes.Capacity;
			foreach (LanguageElement element in GetDescendants())
				if (element._Parent == this)
					total += element.GetTotalMemory();
			return total;
		}
		/// <summary>
		/// For a declaration, the element itself; references override this to find what they
		/// refer to.
		/// </summary>
		public virtual IElement GetDeclaration()
		{
			return this;
		}
		public virtual IElement GetDeclaration(bool restore)
		{
			return GetDeclaration();
		}
		/// <summary>
		/// The references to this declaration (or to the declaration this reference refers to) in
		/// the solution; empty while no refactoring service is registered.
		/// </summary>
		public IElementCollection FindAllReferences()
		{
			IElement scope = ((IElement)this).Solution as IElement;
			return FindAllReferences(scope != null ? scope : FileNode);
		}
		/// <summary>
		/// The references found within scope.
		/// </summary>
		public IElementCollection FindAllReferences(IElement scope)
		{
			if (!ParserServices.HasRefactoringService)
				return new IElementCollection();
			IElement target = this is IExpression ? GetDeclaration() : this;
			if (target == null)
				return new IElementCollection();
			return ParserServices.RefactoringService.FindAllReferences(scope, target);
		}
		#endregion

		#region IElement
		IElement IElement.GetParent(LanguageElementType type, params LanguageElementType[] types)
		{
			return GetParent(type, types);
		}
		bool IElement.IsParentedBy(IElement element)
		{
			return IsParentedBy(element as LanguageElement);
		}
		IElement IElement.FindChildByName(string name)
		{
			return FindChildByName(name);
		}
		IElement IElement.Parent
		{
			get { return _Parent; }
		}
		IElement IElement.NextSibling
		{
			get { return NextSibling; }
		}
		IElement IElement.PreviousSibling
		{
			get { return PreviousSibling; }
		}
		ITypeElement IElement.ParentType
		{
			get { return GetParentTypeDeclaration() as ITypeElement; }
		}
		IMemberElement IElement.ParentMember
		{
			get { return GetParentMethodOrPropertyOrEvent() as IMemberElement; }
		}
		IMethodElement IElement.ParentMethod
		{
			get { return GetParent(LanguageElementType.Method) as IMethodElement; }
		}
		IPropertyElement IElement.ParentProperty
		{
			get { return GetParent(LanguageElementType.Property) as IPropertyElement; }
		}
		IEventElement IElement.ParentEvent
		{
			get { return GetParent(LanguageElementType.Event) as IEventElement; }
		}
		INamespaceElement IElement.ParentNamespace
		{
			get { return GetParent(LanguageElementType.Namespace) as INamespaceElement; }
		}
		IElement IElement.ParentMethodOrAccessor
		{
			get
			{
				if (ElementType == LanguageElementType.Method || Array.IndexOf(_Accessors, ElementType) >= 0)
					return this;
				return GetParentMethodOrAccessor();
			}
		}
		IElement IElement.ParentMethodOrPropertyOrEvent
		{
			get { return GetParentMethodOrPropertyOrEvent(); }
		}
		// The element's public ProjectElement Project and SolutionElement Solution stand in
		// LanguageElement.Project.cs, beside the project model they return.
		IProjectElement IElement.Project
		{
			get
			{
				return GetParent(LanguageElementType.ProjectElement) as IProjectElement;
			}
		}
		ISolutionElement IElement.Solution
		{
			get
			{
				IProjectElement project = ((IElement)this).Project;
				return project == null ? null : project.Solution;
			}
		}
		IAssemblyModel IElement.AssemblyModel
		{
			get
			{
				for (LanguageElement element = _Parent; element != null; element = element._Parent)
				{
					IAssemblyModel model = element as IAssemblyModel;
					if (model != null)
						return model;
				}
				return null;
			}
		}
		IElementCollection IElement.Children
		{
			get
			{
				IElementCollection children = new IElementCollection();
				children.AddRange(DetailNodes);
				children.AddRange(Nodes);
				return children;
			}
		}
		IEnumerable<IElement> IElement.AllChildren
		{
			get
			{
				for (int i = 0; i < DetailNodeCount; i++)
					if (DetailNodes[i] is IElement)
						yield return (IElement)DetailNodes[i];
				for (int i = 0; i < NodeCount; i++)
					if (Nodes[i] is IElement)
						yield return (IElement)Nodes[i];
			}
		}
		IElementCollection IElement.CodeChildren
		{
			get
			{
				IElementCollection children = new IElementCollection();
				children.AddRange(Nodes);
				return children;
			}
		}
		string IElement.FullName
		{
			get { return Location; }
		}
		string IElement.RootNamespaceFullName
		{
			get { return RootNamespaceLocation; }
		}
		int IElement.ImageIndex
		{
			get { return GetImageIndex(); }
		}
		bool IElement.InReferencedAssembly
		{
			get { return ((IElement)this).AssemblyModel != null; }
		}
		bool IElement.IsMember
		{
			get { return IsMemberLevel; }
		}
		bool IElement.IsNestedType
		{
			get { return this is ITypeElement && GetParentTypeDeclaration() != null; }
		}
		bool IElement.IsTypeDeclaration
		{
			get { return this is ITypeElement; }
		}
		ISourceFile IElement.FirstFile
		{
			get { return FileNode; }
		}
		ISourceFileCollection IElement.Files
		{
			get
			{
				LiteSourceFileCollection files = new LiteSourceFileCollection();
				SourceFile file = FileNode;
				if (file != null)
					files.Add(file);
				return files;
			}
		}
		TextRange IElement.FirstRange
		{
			get { return (TextRange)Range; }
		}
		TextRange IElement.FirstNameRange
		{
			get { return (TextRange)NameRange; }
		}
		ITextRangeCollection IElement.Ranges
		{
			get
			{
				TextRangeCollection ranges = new TextRangeCollection();
				ranges.Add(Range);
				return ranges;
			}
		}
		/// <summary>
		/// The ranges of the element's name: its NameRange (an element of the source tree stands in
		/// one file).
		/// </summary>
		public SourceRangeCollection NameRanges
		{
			get
			{
				SourceRangeCollection ranges = new SourceRangeCollection();
				ranges.Add(NameRange);
				return ranges;
			}
		}
		ITextRangeCollection IElement.NameRanges
		{
			get
			{
				TextRangeCollection ranges = new TextRangeCollection();
				ranges.Add(NameRange);
				return ranges;
			}
		}
		IElement IElement.Clone()
		{
			return (IElement)Clone();
		}
		IElement IElement.Clone(ElementCloneOptions options)
		{
			return (IElement)Clone(options);
		}
		/// <summary>
		/// Visits this element, then its detail nodes and nodes with their subtrees.
		/// </summary>
		void IElement.Accept(IElementVisitor visitor)
		{
			if (visitor == null)
				return;
			visitor.Visit(this);
			foreach (LanguageElement element in this)
				visitor.Visit(element);
		}
		LanguageElement IElement.ToLanguageElement()
		{
			return this;
		}
		#endregion

		#region IElementModifier
		void IElementModifier.SetParent(IElement parent)
		{
			_Parent = parent as LanguageElement;
		}
		void IElementModifier.ReplaceChild(IElement oldNode, IElement newNode)
		{
			LanguageElement oldElement = oldNode as LanguageElement;
			LanguageElement newElement = newNode as LanguageElement;
			if (oldElement == null || newElement == null)
				return;
			if (oldElement.IsDetailNode)
				ReplaceDetailNode(oldElement, newElement);
			else
				ReplaceNode(oldElement, newElement);
		}
		void IElementModifier.SetFakeNode(bool isFakeNode)
		{
			SetFakeFlag(isFakeNode);
		}
		#endregion
	}
}
