/*
 * Provides a detached, lightweight element tree that satisfies IElement from nothing but a name,
 * an element kind, a parent link and a child list. Navigation walks the parent chain upward
 * through FindParent or indexes into the parent's child list, and FullName is composed the same
 * way. Members about types, files, projects or images return fixed empty answers. Cloning produces
 * an unparented copy with cloned children, and reference searches go to the registered refactoring
 * service when there is one. A constraint subtype and a typed list of constraints reuse the class.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// A light copy of an element: its name, kind, parent and children only, with no place in a
	/// file. The lighter element converter and serializer build declarations of these.
	/// </summary>
	[Serializable]
	internal class CommonElement : IElement
	{
		string _Name;
		LanguageElementType _ElementType;
		/// <summary>
		/// Only CommonElement parents are kept, because navigation reads _Parent and _Children
		/// directly; SetParent turns any other IElement into null.
		/// </summary>
		CommonElement _Parent;
		/// <summary>
		/// Created with the element; Children and CodeChildren hand out this same collection, so
		/// additions made through either one are live.
		/// </summary>
		IElementCollection _Children = new IElementCollection();
		bool _IsFakeNode;

		public CommonElement(string name, LanguageElementType elementType)
		{
			_Name = name;
			_ElementType = elementType;
		}

		public void SetParent(IElement parent)
		{
			_Parent = parent as CommonElement;
		}
		public void SetFakeNode(bool isFakeNode)
		{
			_IsFakeNode = isFakeNode;
		}
		public IElementCollection Children
		{
			get { return _Children; }
		}
		public string Name
		{
			get { return _Name; }
		}
		public LanguageElementType ElementType
		{
			get { return _ElementType; }
		}
		public IElement Parent
		{
			get { return _Parent; }
		}
		public virtual bool IsTypeDeclaration
		{
			get { return false; }
		}

		#region Type checks
		/// <summary>
		/// A light element keeps no type, so it is of no type.
		/// </summary>
		public virtual bool Is(string fullTypeName)
		{
			return false;
		}
		public virtual bool Is(ITypeElement type)
		{
			return false;
		}
		public virtual bool Is(Type type)
		{
			return false;
		}
		public virtual bool Is(ISourceTreeResolver resolver, string fullTypeName)
		{
			return false;
		}
		#endregion

		#region Navigation
		CommonElement FindParent(Predicate<CommonElement> match)
		{
			// Starts at the parent, never at this element, and stops at the first match, so the
			// nearest ancestor wins.
			for (CommonElement parent = _Parent; parent != null; parent = parent._Parent)
				if (match(parent))
					return parent;
			return null;
		}
		public IElement GetParent(LanguageElementType type, params LanguageElementType[] types)
		{
			// Matches type or any of the extra types; for example, GetParent(Method, Property)
			// returns whichever of those is the closest ancestor.
			return FindParent(delegate(CommonElement parent) { return parent._ElementType == type || Array.IndexOf(types, parent._ElementType) >= 0; });
		}
		public bool IsParentedBy(IElement element)
		{
			// Looks for the same object among the ancestors; a null element never counts as a
			// parent.
			return element != null && FindParent(delegate(CommonElement parent) { return parent == element; }) != null;
		}
		public IElement FindChildByName(string name)
		{
			foreach (IElement child in _Children)
				if (child != null && child.Name == name)
					return child;
			return null;
		}
		IElement Sibling(int offset)
		{
			if (_Parent == null)
				return null;
			// Position in the parent's list plus offset; a result outside 0..Count-1 means there
			// is no sibling, and gives null.
			int index = _Parent._Children.IndexOf(this) + offset;
			return index >= 0 && index < _Parent._Children.Count ? _Parent._Children[index] : null;
		}
		public IElement NextSibling
		{
			get { return Sibling(1); }
		}
		public IElement PreviousSibling
		{
			get { return Sibling(-1); }
		}
		public ITypeElement ParentType
		{
			get { return FindParent(delegate(CommonElement parent) { return parent is ITypeElement; }) as ITypeElement; }
		}
		public IMemberElement ParentMember
		{
			// Types are members too, so they are excluded here to reach the enclosing non-type
			// member.
			get { return FindParent(delegate(CommonElement parent) { return parent is IMemberElement && !(parent is ITypeElement); }) as IMemberElement; }
		}
		public IMethodElement ParentMethod
		{
			get { return GetParent(LanguageElementType.Method) as IMethodElement; }
		}
		public IPropertyElement ParentProperty
		{
			get { return GetParent(LanguageElementType.Property) as IPropertyElement; }
		}
		public IEventElement ParentEvent
		{
			get { return GetParent(LanguageElementType.Event) as IEventElement; }
		}
		public INamespaceElement ParentNamespace
		{
			get { return GetParent(LanguageElementType.Namespace) as INamespaceElement; }
		}
		public IElement ParentMethodOrAccessor
		{
			get { return GetParent(LanguageElementType.Method, LanguageElementType.PropertyAccessorGet, LanguageElementType.PropertyAccessorSet, LanguageElementType.EventAdd, LanguageElementType.EventRemove, LanguageElementType.EventRaise); }
		}
		public IElement ParentMethodOrPropertyOrEvent
		{
			get { return GetParent(LanguageElementType.Method, LanguageElementType.Property, LanguageElementType.Event); }
		}
		/// <summary>
		/// A light element belongs to no project, solution or assembly.
		/// </summary>
		public IProjectElement Project
		{
			get { return null; }
		}
		public ISolutionElement Solution
		{
			get { return null; }
		}
		public IAssemblyModel AssemblyModel
		{
			get { return null; }
		}
		public IEnumerable<IElement> AllChildren
		{
			get { return _Children.GetEnumerable(); }
		}
		public IElementCollection CodeChildren
		{
			get { return _Children; }
		}
		#endregion

		#region Identity
		/// <summary>
		/// The names of the parents and this one's, joined by dots.
		/// </summary>
		public string FullName
		{
			// Recursive: with a namespace "A" holding a class "B", the class gives "A.B"; a parent
			// whose own full name is null or empty adds no prefix.
			get { return _Parent == null || String.IsNullOrEmpty(_Parent.FullName) ? _Name : _Parent.FullName + "." + _Name; }
		}
		public string RootNamespaceFullName
		{
			get { return FullName; }
		}
		/// <summary>
		/// A light element has no image of its own.
		/// </summary>
		public int ImageIndex
		{
			get { return -1; }
		}
		public bool InReferencedAssembly
		{
			get { return false; }
		}
		public bool IsMember
		{
			// Decided by the runtime type: it must implement the member interface without the type
			// interface.
			get { return this is IMemberElement && !(this is ITypeElement); }
		}
		public bool IsNestedType
		{
			// Needs both IsTypeDeclaration, which is false unless a subclass overrides it, and an
			// enclosing type.
			get { return IsTypeDeclaration && ParentType != null; }
		}
		public bool IsFakeNode
		{
			get { return _IsFakeNode; }
		}
		#endregion

		#region Location
		/// <summary>
		/// A light element keeps no place in a file.
		/// </summary>
		public ISourceFile FirstFile
		{
			get { return null; }
		}
		public ISourceFileCollection Files
		{
			get { return new LiteSourceFileCollection(); }
		}
		public TextRange FirstRange
		{
			get { return TextRange.Empty; }
		}
		public TextRange FirstNameRange
		{
			get { return TextRange.Empty; }
		}
		/// <summary>
		/// Each read returns a new empty collection.
		/// </summary>
		public ITextRangeCollection Ranges
		{
			get { return new TextRangeCollection(); }
		}
		public ITextRangeCollection NameRanges
		{
			get { return new TextRangeCollection(); }
		}
		#endregion

		#region Operations
		/// <summary>
		/// A copy of the element with copies of its children.
		/// </summary>
		public IElement Clone()
		{
			// MemberwiseClone copies the name, kind and fake-node flag; parent and children are
			// then reset, so the copy is a root with its own child list.
			CommonElement result = (CommonElement)MemberwiseClone();
			result._Parent = null;
			result._Children = new IElementCollection();
			foreach (IElement child in _Children)
			{
				// Null children stay as null slots, which keeps positions; only CommonElement
				// clones are reparented to the copy.
				IElement clone = child == null ? null : child.Clone();
				result._Children.Add(clone);
				if (clone is CommonElement)
					((CommonElement)clone).SetParent(result);
			}
			return result;
		}
		public IElement Clone(ElementCloneOptions options)
		{
			// The options are ignored and the full light copy is made.
			return Clone();
		}
		public void Accept(IElementVisitor visitor)
		{
			if (visitor == null)
				return;
			// Pre-order and depth-first: the element is visited before its children, the children
			// go in list order, and null children are skipped.
			visitor.Visit(this);
			foreach (IElement child in _Children)
				if (child != null)
					child.Accept(visitor);
		}
		public IElement GetDeclaration()
		{
			return this;
		}
		public IElement GetDeclaration(bool restore)
		{
			return this;
		}
		/// <summary>
		/// A light element is no element of the parse tree.
		/// </summary>
		public LanguageElement ToLanguageElement()
		{
			return null;
		}
		/// <summary>
		/// The references to this declaration in the solution; empty while no refactoring
		/// service is registered.
		/// </summary>
		public IElementCollection FindAllReferences()
		{
			// Solution is always null here, so the scope passed on to the search is null.
			return FindAllReferences(Solution as IElement);
		}
		public IElementCollection FindAllReferences(IElement scope)
		{
			if (!ParserServices.HasRefactoringService)
				return new IElementCollection();
			return ParserServices.RefactoringService.FindAllReferences(scope, this);
		}
		#endregion

		public override string ToString()
		{
			return _Name;
		}
	}

	/// <summary>
	/// A light copy of a type parameter constraint.
	/// </summary>
	[Serializable]
	internal class CommonConstraint : CommonElement, ITypeParameterConstraint
	{
		public CommonConstraint(string name, LanguageElementType elementType)
			: base(name, elementType)
		{
		}
	}

	/// <summary>
	/// Untyped CollectionBase storage behind a typed Add and a typed indexer; the indexer casts, so
	/// only CommonConstraint items can be read back through it.
	/// </summary>
	[Serializable]
	internal class CommonConstraintCollection : CollectionBase, ITypeParameterConstraintCollection
	{
		public int Add(CommonConstraint constraint)
		{
			return List.Add(constraint);
		}
		public int IndexOf(ITypeParameterConstraint constraint)
		{
			return List.IndexOf(constraint);
		}
		public CommonConstraint this[int index]
		{
			get { return (CommonConstraint)List[index]; }
		}
		ITypeParameterConstraint ITypeParameterConstraintCollection.this[int index]
		{
			get { return this[index]; }
		}
	}
}
