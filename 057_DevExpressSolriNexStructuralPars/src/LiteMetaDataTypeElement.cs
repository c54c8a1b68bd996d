/*
 * Models types read from compiled assemblies (classes, structs, interfaces, modules, enumerations
 * and delegates) as lightweight elements that own their ancestors, type parameters and members.
 * Members can be dropped by ReleaseMembers and reloaded through the registered TypeMembersManager;
 * every path that reads members (visiting, child enumeration, cloning, writing, lookups) goes
 * through MembersList, so a released list is loaded back before use. Each child attached here is
 * parented to the type, and WriteData and ReadData must keep the same field order. The concrete
 * subclasses add only their element kind, image index and Clone; the delegate subclass also
 * carries a return type and parameters.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// Base of the types read from compiled assemblies. Its members may be released to the
	/// assembly's cache by the TypeMembersManager it is registered with; they are read back the
	/// next time they are asked for.
	/// </summary>
	[Serializable]
	internal abstract class LiteMetaDataTypeElement : LiteMetaDataMemberElement, ITypeElement, ICachedMemberType
	{
		/// <summary>
		/// Null both before any member is added and after ReleaseMembers; _MembersReleased tells
		/// these two cases apart.
		/// </summary>
		LiteMemberElementCollection _MembersList;
		LiteMetaDataTypeReferenceExpression _PrimaryAncestor;
		LiteTypeReferenceExpressionCollection _SecondaryAncestors;
		LiteTypeParameterCollection _TypeParameters;
		/// <summary>
		/// The manager and both flags are not serialized, so a deserialized type has no manager, is
		/// not marked released and reports each member read.
		/// </summary>
		[NonSerialized]
		TypeMembersManager _Manager;
		[NonSerialized]
		bool _MembersReleased;
		[NonSerialized]
		bool _LoadMembersOnDemand;

		public LiteMetaDataTypeElement()
		{
		}
		public LiteMetaDataTypeElement(string name)
			: base(name)
		{
		}

		#region Members on demand
		public void RegisterManager(TypeMembersManager manager)
		{
			_Manager = manager;
		}
		/// <summary>
		/// Set while the assembly model walks its types to index them; reading the members
		/// during that walk does not count as a use of the type.
		/// </summary>
		public bool LoadMembersOnDemand
		{
			get { return _LoadMembersOnDemand; }
			set { _LoadMembersOnDemand = value; }
		}
		internal bool HasMembersLoaded
		{
			// False for a list that exists but is empty, and false after a release even though the
			// members could be reloaded.
			get { return !_MembersReleased && _MembersList != null && _MembersList.Count > 0; }
		}
		/// <summary>
		/// Drops the members once the manager has stored them; the next read loads them back.
		/// </summary>
		internal void ReleaseMembers()
		{
			// With no list there is nothing to store, so the flag stays false and a later read
			// does not ask the manager to load anything.
			if (_MembersList == null)
				return;
			_MembersList = null;
			_MembersReleased = true;
		}
		void LoadMembersIfNeeded()
		{
			// Every read reports a use of this type to the manager unless the indexing walk has
			// set LoadMembersOnDemand; this runs even when the members are already in memory.
			if (_Manager != null && !_LoadMembersOnDemand)
				_Manager.MembersRequested(this);
			if (!_MembersReleased)
				return;
			// The flag is cleared before the manager is checked, so with no manager a released
			// type keeps a null list and is never retried.
			_MembersReleased = false;
			if (_Manager == null)
				return;
			IElementCollection members = _Manager.LoadMembers(this);
			if (members == null)
				return;
			// Reloaded members go through AddMember, so each one is reparented to this type;
			// elements that are not LiteMetaDataMemberElement become null and are skipped.
			foreach (IElement member in members)
				AddMember(member as LiteMetaDataMemberElement);
		}
		internal LiteMemberElementCollection MembersList
		{
			get
			{
				// A single read can therefore call the manager twice: once to report the use and
				// once to load released members.
				LoadMembersIfNeeded();
				return _MembersList;
			}
		}
		#endregion

		#region Building
		public void AddMember(LiteMetaDataMemberElement member)
		{
			if (member == null)
				return;
			// The collection is created lazily, so a type that never gets members keeps a null
			// list and the public accessors return the shared empty collections.
			if (_MembersList == null)
				_MembersList = new LiteMemberElementCollection();
			LiteElementHelper.AddElement(this, _MembersList, member);
		}
		public void AddSecondaryAncestor(LiteMetaDataTypeReferenceExpression ancestor)
		{
			if (ancestor == null)
				return;
			if (_SecondaryAncestors == null)
				_SecondaryAncestors = new LiteTypeReferenceExpressionCollection();
			LiteElementHelper.AddElement(this, _SecondaryAncestors, ancestor);
		}
		#endregion

		#region Children
		/// <summary>
		/// Visits children in the same order GetAllChildren yields them: base children, type
		/// parameters, primary ancestor, secondary ancestors, members. Reaching the members reloads
		/// them if they were released.
		/// </summary>
		protected override void Accept(IElementVisitor visitor)
		{
			base.Accept(visitor);
			if (_TypeParameters != null)
				LiteModelUtils.VisitNodeList(_TypeParameters, visitor);
			if (_PrimaryAncestor != null)
				visitor.Visit(_PrimaryAncestor);
			if (_SecondaryAncestors != null)
				LiteModelUtils.VisitNodeList(_SecondaryAncestors, visitor);
			LiteMemberElementCollection members = MembersList;
			if (members != null)
				LiteModelUtils.VisitNodeList(members, visitor);
		}
		/// <summary>
		/// Keeps the base call outside the iterator below, where a base access would produce
		/// unverifiable code.
		/// </summary>
		IEnumerable<IElement> GetBaseAllChildren()
		{
			return base.GetAllChildren();
		}
		protected override IEnumerable<IElement> GetAllChildren()
		{
			foreach (IElement child in GetBaseAllChildren())
				yield return child;
			if (_TypeParameters != null)
				foreach (IElement parameter in _TypeParameters)
					yield return parameter;
			if (_PrimaryAncestor != null)
				yield return _PrimaryAncestor;
			if (_SecondaryAncestors != null)
				foreach (IElement ancestor in _SecondaryAncestors)
					yield return ancestor;
			LiteMemberElementCollection members = MembersList;
			if (members != null)
				foreach (IElement member in members)
					yield return member;
		}
		/// <summary>
		/// Every added child is treated as a member; anything that is not a
		/// LiteMetaDataMemberElement is dropped by AddMember.
		/// </summary>
		public override void AddChild(LiteElement element)
		{
			AddMember(element as LiteMetaDataMemberElement);
		}
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
			// Identity is checked before the collections, so an ancestor is matched first. A
			// replacement that is not a LiteMetaDataTypeReferenceExpression clears the primary
			// ancestor.
			if (oldElement != null && oldElement == _PrimaryAncestor)
			{
				PrimaryAncestor = newElement as LiteMetaDataTypeReferenceExpression;
				return;
			}
			if (LiteElementHelper.Contains(_SecondaryAncestors, oldElement))
			{
				LiteElementHelper.Replace(_SecondaryAncestors, oldElement, newElement);
				return;
			}
			if (LiteElementHelper.Contains(_TypeParameters, oldElement))
			{
				LiteElementHelper.Replace(_TypeParameters, oldElement, newElement);
				return;
			}
			// The containment check reads MembersList so released members are reloaded first; the
			// replace can then use the field directly because that list is now loaded.
			if (LiteElementHelper.Contains(MembersList, oldElement))
			{
				LiteElementHelper.Replace(_MembersList, oldElement, newElement);
				return;
			}
			base.ReplaceChild(oldElement, newElement);
		}
		/// <summary>
		/// Copies deep clones of ancestors, type parameters and members, each parented to this
		/// element. Reading the source's MembersList reloads its released members and reports a use
		/// to the source's manager; nothing here copies _Manager to the clone.
		/// </summary>
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			LiteMetaDataTypeElement type = source as LiteMetaDataTypeElement;
			if (type == null)
				return;
			if (type._PrimaryAncestor != null)
				PrimaryAncestor = type._PrimaryAncestor.Clone(options) as LiteMetaDataTypeReferenceExpression;
			if (type._SecondaryAncestors != null)
			{
				_SecondaryAncestors = type._SecondaryAncestors.DeepClone(options) as LiteTypeReferenceExpressionCollection;
				// The collection is assigned to the field directly, so it is parented here; the
				// type parameters and primary ancestor get the same from their setters.
				SetParent(_SecondaryAncestors);
			}
			if (type._TypeParameters != null)
				TypeParameters = type._TypeParameters.DeepClone(options) as LiteTypeParameterCollection;
			LiteMemberElementCollection members = type.MembersList;
			if (members != null)
			{
				_MembersList = members.DeepClone(options) as LiteMemberElementCollection;
				SetParent(_MembersList);
			}
		}
		#endregion

		#region Serialization
		/// <summary>
		/// After the member data: primary ancestor, secondary ancestors, type parameters and the
		/// members (read back from the cache first when they were released).
		/// </summary>
		public override void WriteData(BinaryWriter writer)
		{
			// ReadData reads the same four items in this order; changing one side without the
			// other misaligns every later field.
			base.WriteData(writer);
			Write(writer, _PrimaryAncestor);
			Write(writer, _SecondaryAncestors);
			Write(writer, _TypeParameters);
			// Reading through MembersList means a released type is reloaded before writing, so the
			// written data always holds the members.
			Write(writer, MembersList);
		}
		public override void ReadData(BinaryReader reader)
		{
			base.ReadData(reader);
			// Like the setter, this keeps only a LiteMetaDataTypeReferenceExpression and parents
			// it to this type.
			PrimaryAncestor = Read(reader) as LiteMetaDataTypeReferenceExpression;
			ReadElements<LiteTypeReferenceExpressionCollection>(ref _SecondaryAncestors, reader);
			ReadElements<LiteTypeParameterCollection>(ref _TypeParameters, reader);
			// Assigns the list field directly, so _MembersReleased is left as it was and no
			// manager is notified.
			ReadElements<LiteMemberElementCollection>(ref _MembersList, reader);
		}
		#endregion

		#region ITypeElement
		public ITypeReferenceExpression PrimaryAncestor
		{
			get { return _PrimaryAncestor; }
			set
			{
				// A value of any other ITypeReferenceExpression implementation is stored as null.
				_PrimaryAncestor = value as LiteMetaDataTypeReferenceExpression;
				if (_PrimaryAncestor != null)
					_PrimaryAncestor.SetParent(this);
			}
		}
		public ITypeReferenceExpressionCollection SecondaryAncestors
		{
			get
			{
				// Returns a shared empty collection rather than null, so callers can enumerate
				// without a check.
				if (_SecondaryAncestors == null)
					return EmptyLiteElements.EmptyITypeReferenceExpressionCollection;
				return _SecondaryAncestors;
			}
		}
		public IMemberElementCollection Members
		{
			get
			{
				LiteMemberElementCollection members = MembersList;
				if (members == null)
					return EmptyLiteElements.EmptyIMemberElementCollection;
				return members;
			}
		}
		public override IElementCollection CodeChildren
		{
			get
			{
				// Built fresh on each read from the members only; ancestors and type parameters
				// are not code children, and changes to the result do not affect the type.
				IElementCollection result = new IElementCollection();
				result.AddRange(MembersList);
				return result;
			}
		}
		public bool IsTypeParameter
		{
			get { return false; }
		}
		public ITypeParameterCollection TypeParameters
		{
			get
			{
				if (_TypeParameters == null)
					return EmptyLiteElements.EmptyITypeParameterCollection;
				return _TypeParameters;
			}
			set
			{
				// A collection that is not a LiteTypeParameterCollection is stored as null, which
				// makes IsGeneric false.
				_TypeParameters = value as LiteTypeParameterCollection;
				SetParent(_TypeParameters);
			}
		}
		public bool IsGeneric
		{
			// An empty type-parameter collection counts as non-generic, the same as none at all.
			get { return _TypeParameters != null && _TypeParameters.Count > 0; }
		}
		public bool IsActivatedGeneric
		{
			get { return false; }
		}
		public IGenericElement GenericTemplate
		{
			get { return null; }
		}
		/// <summary>
		/// The overloads without a resolver pass null to the shared LiteTypeElement helpers.
		/// </summary>
		public ITypeElement GetBaseType()
		{
			return LiteTypeElement.GetBaseType(this, null);
		}
		public ITypeElement GetBaseType(ISourceTreeResolver resolver)
		{
			return LiteTypeElement.GetBaseType(this, resolver);
		}
		public ITypeElement[] GetBaseTypes()
		{
			return LiteTypeElement.GetBaseTypes(this, null);
		}
		public ITypeElement[] GetBaseTypes(ISourceTreeResolver resolver)
		{
			return LiteTypeElement.GetBaseTypes(this, resolver);
		}
		public ITypeElement[] GetDescendants()
		{
			return LiteModelUtils.GetDescendants(this);
		}
		public ITypeElement[] GetDescendants(IElement scope)
		{
			return LiteModelUtils.GetDescendants(this, scope);
		}
		public ITypeElement[] GetDescendants(ISourceTreeResolver resolver)
		{
			return LiteModelUtils.GetDescendants(resolver, this);
		}
		public ITypeElement[] GetDescendants(ISourceTreeResolver resolver, IElement scope)
		{
			return LiteModelUtils.GetDescendants(resolver, this, scope);
		}
		public override bool Is(string fullTypeName)
		{
			return LiteTypeElement.Is(this, null, fullTypeName);
		}
		public override bool Is(ITypeElement type)
		{
			// Identity is tried first; otherwise the check falls back to the full name, so a
			// different element with the same full name also matches.
			return type != null && (type == this || Is(type.FullName));
		}
		public override bool Is(Type type)
		{
			return Is(LiteTypeElement.GetTypeName(type));
		}
		public override bool Is(ISourceTreeResolver resolver, string fullTypeName)
		{
			return LiteTypeElement.Is(this, resolver, fullTypeName);
		}
		public bool Is(ISourceTreeResolver resolver, ITypeElement type)
		{
			return type != null && (type == this || LiteTypeElement.Is(this, resolver, type.FullName));
		}
		public bool Is(ISourceTreeResolver resolver, Type type)
		{
			return LiteTypeElement.Is(this, resolver, LiteTypeElement.GetTypeName(type));
		}
		/// <summary>
		/// Each call passes its own new Hashtable, so no state carries over between calls.
		/// </summary>
		public bool DescendsFrom(string fullTypeName)
		{
			return LiteTypeElement.DescendsFrom(this, null, fullTypeName, new Hashtable());
		}
		public bool DescendsFrom(ITypeElement type)
		{
			// Unlike Is, a type never descends from itself: the identity case returns false before
			// the name is compared.
			return type != null && type != this && DescendsFrom(type.FullName);
		}
		public bool DescendsFrom(Type type)
		{
			return DescendsFrom(LiteTypeElement.GetTypeName(type));
		}
		public bool DescendsFrom(ISourceTreeResolver resolver, string fullTypeName)
		{
			return LiteTypeElement.DescendsFrom(this, resolver, fullTypeName, new Hashtable());
		}
		public bool DescendsFrom(ISourceTreeResolver resolver, ITypeElement type)
		{
			return type != null && type != this && LiteTypeElement.DescendsFrom(this, resolver, type.FullName, new Hashtable());
		}
		public bool DescendsFrom(ISourceTreeResolver resolver, Type type)
		{
			return LiteTypeElement.DescendsFrom(this, resolver, LiteTypeElement.GetTypeName(type), new Hashtable());
		}
		public IMemberElement FindMember(string name)
		{
			// Returns the first of the name matches, searching only this type's own members unless
			// searchInAncestors is true.
			return LiteTypeElement.FirstMember(LiteTypeElement.FindMembers(this, null, name, null, false));
		}
		public IMemberElement FindMember(string name, bool searchInAncestors)
		{
			return LiteTypeElement.FirstMember(LiteTypeElement.FindMembers(this, null, name, null, searchInAncestors));
		}
		public IMemberElement FindMember(string name, IElementFilter filter, bool searchInAncestors)
		{
			return LiteTypeElement.FirstMember(LiteTypeElement.FindMembers(this, null, name, filter, searchInAncestors));
		}
		public IMemberElementCollection FindMembers(string name)
		{
			return LiteTypeElement.FindMembers(this, null, name, null, false);
		}
		public IMemberElementCollection FindMembers(ISourceTreeResolver resolver, string name)
		{
			return LiteTypeElement.FindMembers(this, resolver, name, null, false);
		}
		public IMemberElementCollection FindMembers(string name, bool searchInAncestors)
		{
			return LiteTypeElement.FindMembers(this, null, name, null, searchInAncestors);
		}
		public IMemberElementCollection FindMembers(string name, IElementFilter filter, bool searchInAncestors)
		{
			return LiteTypeElement.FindMembers(this, null, name, filter, searchInAncestors);
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override bool IsTypeDeclaration
		{
			get { return true; }
		}
		#endregion

	}

	[Serializable]
	internal class LiteMetaDataClassElement : LiteMetaDataTypeElement, IClassElement
	{
		public LiteMetaDataClassElement()
		{
		}
		public LiteMetaDataClassElement(string name)
			: base(name)
		{
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options)
		{
			// Each subclass creates its own concrete instance and then fills it through
			// CloneDataFrom, so a clone keeps its element kind.
			LiteMetaDataClassElement clone = new LiteMetaDataClassElement();
			clone.CloneDataFrom(this, options);
			return clone;
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.Class; }
		}
		public override int ImageIndex
		{
			// The module element returns the same image index as the class element.
			get { return 5; }
		}
	}

	[Serializable]
	internal class LiteMetaDataStructElement : LiteMetaDataTypeElement, IStructElement
	{
		public LiteMetaDataStructElement()
		{
		}
		public LiteMetaDataStructElement(string name)
			: base(name)
		{
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteMetaDataStructElement clone = new LiteMetaDataStructElement();
			clone.CloneDataFrom(this, options);
			return clone;
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.Struct; }
		}
		public override int ImageIndex
		{
			get { return 49; }
		}
	}

	[Serializable]
	internal class LiteMetaDataInterfaceElement : LiteMetaDataTypeElement, IInterfaceElement
	{
		public LiteMetaDataInterfaceElement()
		{
		}
		public LiteMetaDataInterfaceElement(string name)
			: base(name)
		{
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteMetaDataInterfaceElement clone = new LiteMetaDataInterfaceElement();
			clone.CloneDataFrom(this, options);
			return clone;
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.Interface; }
		}
		public override int ImageIndex
		{
			get { return 27; }
		}
	}

	[Serializable]
	internal class LiteMetaDataModuleElement : LiteMetaDataTypeElement, IModuleElement
	{
		public LiteMetaDataModuleElement()
		{
		}
		public LiteMetaDataModuleElement(string name)
			: base(name)
		{
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteMetaDataModuleElement clone = new LiteMetaDataModuleElement();
			clone.CloneDataFrom(this, options);
			return clone;
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.Module; }
		}
		public override int ImageIndex
		{
			get { return 5; }
		}
	}

	[Serializable]
	internal class LiteMetaDataEnumerationElement : LiteMetaDataTypeElement, IEnumerationElement
	{
		public LiteMetaDataEnumerationElement()
		{
		}
		public LiteMetaDataEnumerationElement(string name)
			: base(name)
		{
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteMetaDataEnumerationElement clone = new LiteMetaDataEnumerationElement();
			clone.CloneDataFrom(this, options);
			return clone;
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.Enum; }
		}
		/// <summary>
		/// Empty, as for a declaration that names no base type: the converter leaves out the
		/// value__ field that holds it.
		/// </summary>
		public string UnderlyingType
		{
			get { return String.Empty; }
		}
		public override int ImageIndex
		{
			get { return 16; }
		}
	}

	/// <summary>
	/// A delegate type; its signature comes from its Invoke method.
	/// </summary>
	[Serializable]
	internal class LiteMetaDataDelegateElement : LiteMetaDataTypeElement, IDelegateElement
	{
		/// <summary>
		/// The delegate's return type, kept apart from the members and parented only when it
		/// implements IElementModifier.
		/// </summary>
		ITypeReferenceExpression _Type;
		LiteParameterElementCollection _ParametersList;

		public LiteMetaDataDelegateElement()
		{
		}
		/// <summary>
		/// The type reference is attached through SetType, so it is parented in the same way as a
		/// type set by cloning, replacing or reading.
		/// </summary>
		public LiteMetaDataDelegateElement(string name, LiteMetaDataTypeReferenceExpression type)
			: base(name)
		{
			SetType(type);
		}
		void SetType(ITypeReferenceExpression type)
		{
			_Type = type;
			// A type reference that does not implement IElementModifier is still stored but keeps
			// its previous parent.
			IElementModifier modifier = _Type as IElementModifier;
			if (modifier != null)
				modifier.SetParent(this);
		}
		protected override void Accept(IElementVisitor visitor)
		{
			// The return type and parameters are visited after everything the base type visits,
			// members included.
			base.Accept(visitor);
			if (_Type != null)
				visitor.Visit(_Type);
			if (_ParametersList != null)
				LiteModelUtils.VisitNodeList(_ParametersList, visitor);
		}
		IEnumerable<IElement> GetTypeAllChildren()
		{
			return base.GetAllChildren();
		}
		protected override IEnumerable<IElement> GetAllChildren()
		{
			foreach (IElement child in GetTypeAllChildren())
				yield return child;
			if (_Type != null)
				yield return _Type;
			if (_ParametersList != null)
				foreach (IElement parameter in _ParametersList)
					yield return parameter;
		}
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
			// A matched return type is replaced through SetType, so a replacement that is not an
			// ITypeReferenceExpression clears it.
			if (oldElement != null && oldElement == _Type)
			{
				SetType(newElement as ITypeReferenceExpression);
				return;
			}
			if (LiteElementHelper.Contains(_ParametersList, oldElement))
			{
				LiteElementHelper.Replace(_ParametersList, oldElement, newElement);
				return;
			}
			base.ReplaceChild(oldElement, newElement);
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			LiteMetaDataDelegateElement sourceDelegate = source as LiteMetaDataDelegateElement;
			if (sourceDelegate == null)
				return;
			if (sourceDelegate._Type != null)
				SetType(sourceDelegate._Type.Clone(options) as ITypeReferenceExpression);
			if (sourceDelegate._ParametersList != null)
				Parameters = sourceDelegate._ParametersList.DeepClone(options) as LiteParameterElementCollection;
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteMetaDataDelegateElement clone = new LiteMetaDataDelegateElement();
			clone.CloneDataFrom(this, options);
			return clone;
		}
		public override void WriteData(BinaryWriter writer)
		{
			base.WriteData(writer);
			// Written after all the base type's data, in the same order ReadData reads it back.
			Write(writer, _Type as LiteMetaDataElement);
			Write(writer, _ParametersList);
		}
		public override void ReadData(BinaryReader reader)
		{
			base.ReadData(reader);
			SetType(Read(reader) as ITypeReferenceExpression);
			ReadElements<LiteParameterElementCollection>(ref _ParametersList, reader);
		}
		public ITypeReferenceExpression Type
		{
			get { return _Type; }
		}
		public IParameterElementCollection Parameters
		{
			get
			{
				if (_ParametersList == null)
					return EmptyLiteElements.EmptyIParameterElementCollection;
				return _ParametersList;
			}
			set
			{
				// A collection that is not a LiteParameterElementCollection is stored as null, and
				// the getter then returns the shared empty collection.
				_ParametersList = value as LiteParameterElementCollection;
				SetParent(_ParametersList);
			}
		}
		/// <summary>
		/// The methods of a metadata delegate are its members (Invoke, BeginInvoke, EndInvoke).
		/// </summary>
		public IElementCollection DelegateMethods
		{
			// A new collection built from the members on each read, which reloads released members
			// first.
			get { return CodeChildren; }
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.Delegate; }
		}
		public override int ImageIndex
		{
			get { return 11; }
		}
	}
}
