/*
 * Base for member elements that keeps a name, visibility, specifier flags, attribute and
 * implements lists, an optional name qualifier and a list of code children. The children can be
 * kept in a separate cache: when ReadData finds that layout it records only the storage name and
 * marks the children released. LoadChildrensIfNeeded then fetches them from the project's cache
 * manager on the first traversal, clone, mutation or CodeChildren access. WriteData reloads
 * released children before deciding again how to store them. The Is queries delegate to the
 * member's type reference when the member implements IHasType.
 */
namespace DevExpress.SolriNex.StructuralParser
{
	using System;
	using System.Xml.Serialization;
	using System.Security.Permissions;
	using System.Collections;
	using System.Collections.Generic;
	using System.IO;

	[Serializable()]
	internal abstract class LiteMemberElement : LitePartialElement, IMemberElement
	{
		#region Members

		private string _Name;
		private bool _IsDefaultVisibility;		
		private bool _HasDelimitedBlock;

		private MemberVisibility _Visibility;
		
		private AccessSpecifiersFlags _Specifiers;
			
		private LiteAttributeElementCollection _AttributeList;
		private LiteExpressionCollection _ImplementsList;
		private IElementCollection _ChildrenList;

		private LiteExpression _NameQualifier;

		/// <summary>
		/// True while the children exist only in the cache store; it is excluded from runtime
		/// serialization, set true only by ReadChildrenList and cleared by the first load attempt.
		/// </summary>
		[NonSerialized]
		private bool _ChildrensAreReleased;
		
		/// <summary>
		/// Cleared at the start of each WriteData; whatever it holds after WriteChildrenList runs
		/// is written as the last value of the record.
		/// </summary>
		private string _ChildrenStorageFileName;
		#endregion

		#region Construction

		protected LiteMemberElement()
			: base() {
			_Visibility = MemberVisibility.Private;
			_Specifiers = AccessSpecifiersFlags.None;
			_ChildrenStorageFileName = string.Empty;
		}

		/// <summary>
		/// The released flag is cleared before the project checks, so if no project, source model
		/// or cache manager is reachable, the list stays as it is and no later call retries the
		/// load. After a load, each child that implements IElementModifier is given this element as
		/// its parent.
		/// </summary>
		private void LoadChildrensIfNeeded() {
			
			if (!_ChildrensAreReleased) {
				return;
			}
			_ChildrensAreReleased = false;

			ProjectElement project = Project as ProjectElement;

			if (project == null || project.SourceModel == null || project.SourceModel.CacheManager == null) {
				return;
			}
			
			SourceCacheManager cache = project.SourceModel.CacheManager;			

			// This replaces _ChildrenList with whatever the cache returns, which may be null or
			// empty.
			_ChildrenList = cache.ReadChildrens(this);
			
			if (_ChildrenList == null || _ChildrenList.Count == 0) {
				return ;
			}

			for (int i = 0; i < _ChildrenList.Count; i++) {				
				IElementModifier element = _ChildrenList[i] as IElementModifier;
				if (element != null) {
					element.SetParent(this);
				}			
			}
		}

		/// <summary>
		/// Reads the boolean written by WriteChildrenList. In the inline layout the elements
		/// follow, then the storage name string. In the separate layout the storage name comes next
		/// and the children are left for lazy loading. Either way the trailing string is the one
		/// WriteData writes last.
		/// </summary>
		private void ReadChildrenList(BinaryReader reader) {
		
			bool useSeparateStorage = reader.ReadBoolean();

			if (!useSeparateStorage) {				
				_ChildrensAreReleased = false;
				ReadElements<IElementCollection>(ref _ChildrenList, reader);
				_ChildrenStorageFileName = reader.ReadString();				
			}
			else {			
				_ChildrenStorageFileName = reader.ReadString();
				_ChildrensAreReleased = true;
			}		
		}

		/// <summary>
		/// Separate storage is chosen only when the global switch is on, the member is not a
		/// LiteTypeElement and it has at least one child. For example, with the switch on, a method
		/// with three children goes to the cache, while a childless one is written inline.
		/// </summary>
		private bool ShouldUseSeparateStorage() {

			if (!ProjectSourceModelCache.UseSeparateMembersStorage) {
				return false;
			}

			if (this is LiteTypeElement) {				
				return false;			
			}

			if (_ChildrenList == null || _ChildrenList.Count == 0) {
				return false;
			}

			return true;
		}

		private void WriteChildrenList(BinaryWriter writer) {

			bool useSeparateStorage = ShouldUseSeparateStorage();

			// The flag is written before either branch so ReadChildrenList can tell the two
			// layouts apart.
			writer.Write(useSeparateStorage);
			
			if (!useSeparateStorage) {
				Write(writer, this._ChildrenList);
				return;
			}

			ProjectElement project = Project as ProjectElement;

			if (project == null || project.SourceModel == null || project.SourceModel.CacheManager == null) {
				return ;
			}
			
			SourceCacheManager cache = project.SourceModel.CacheManager;			
			cache.WriteChildrens(this, _ChildrenList);
		}
		
		public LiteMemberElement(string name)
			: this() {
			_Name = name;
		}
		#endregion

		private ITypeReferenceExpression GetTypeRef() {
			IHasType hasType = this as IHasType;
			if (hasType == null) {
				return null;
			}

			return hasType.Type;
		}
		/// <summary>
		/// True only when every bit of flag is set, so a flag made of several bits needs all of
		/// them present.
		/// </summary>
		protected bool SpecifierIsSet(AccessSpecifiersFlags flag) {
			return (_Specifiers & flag) == flag;
		}

		protected void SetSpecifierValue(AccessSpecifiersFlags flag, bool value) {
			// Sets or clears every bit of flag and leaves all other specifier bits unchanged.
			_Specifiers = value ? _Specifiers | flag : _Specifiers & ~flag;
		}
		
		/// <summary>
		/// Copies the name, visibility and specifiers, deep-clones the attribute, implements and
		/// children lists, and clones the name qualifier, reparenting each copy to this element.
		/// _IsDefaultVisibility, _HasDelimitedBlock and _ChildrenStorageFileName are not copied
		/// here.
		/// </summary>
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {

			if (source == null) {
				return;
			}
			
			base.CloneDataFrom(source, options);
			
			
			if (!(source is LiteMemberElement)) {				
				return;
			}

			LiteMemberElement liteMember = (LiteMemberElement)source;

			_Name = liteMember._Name;
			
			_Visibility = liteMember._Visibility;
			
			_Specifiers = liteMember._Specifiers;

			
			if (liteMember._AttributeList != null) {
				_AttributeList = liteMember._AttributeList.DeepClone(options) as LiteAttributeElementCollection;
				SetParent(_AttributeList);
			}

			if (liteMember._ImplementsList != null) {
				_ImplementsList = liteMember._ImplementsList.DeepClone(options) as LiteExpressionCollection;
				SetParent(_ImplementsList);
			}

			
			// The source's children are loaded first, so a released list is cloned from its real
			// contents and not from whatever the field holds while released.
			liteMember.LoadChildrensIfNeeded();
			if (liteMember._ChildrenList != null) {
				_ChildrenList = liteMember._ChildrenList.DeepClone(options);
				SetParent(_ChildrenList);
			}

			if (liteMember._NameQualifier != null) {
				SetNameQualifier(liteMember._NameQualifier.Clone(options) as LiteExpression);
			}

		}
		
		/// <summary>
		/// The visit order is attributes, name qualifier, implements, then code children, which are
		/// loaded from the cache first if they were released.
		/// </summary>
		protected override void Accept(IElementVisitor visitor) {

			if (_AttributeList != null) {
				LiteModelUtils.VisitNodeList(_AttributeList, visitor);
			}

			if (_NameQualifier != null) {
				visitor.Visit(_NameQualifier);
			}

			if (_ImplementsList != null) {
				LiteModelUtils.VisitNodeList(_ImplementsList, visitor);
			}
						
			LoadChildrensIfNeeded();
			if (_ChildrenList != null) {
				LiteModelUtils.VisitNodeList(_ChildrenList, visitor);
			}

		}

		/// <summary>
		/// Yields in a different order than Accept: attributes, name qualifier, subclass children
		/// from GetDescendantChildrenOverride, implements, then code children. Because this is an
		/// iterator, released children are loaded only when enumeration reaches them.
		/// </summary>
		protected override IEnumerable<IElement> GetAllChildren() {
			if (_AttributeList != null) {
				foreach (IElement attribute in _AttributeList) {
					yield return attribute;
				}
			}

			if (_NameQualifier != null) {
				yield return _NameQualifier;
			}

			foreach (IElement child in GetDescendantChildrenOverride()) {
				yield return child;
			}

			if (_ImplementsList != null) {
				foreach (IElement implements in _ImplementsList) {
					yield return implements;
				}
			}



			LoadChildrensIfNeeded();

			if (_ChildrenList != null) {
				foreach (IElement child in _ChildrenList) {
					yield return child;
				}
			}
		}

		/// <summary>
		/// Hook for subclasses to yield extra children between the name qualifier and the
		/// implements list; it yields nothing here.
		/// </summary>
		protected virtual IEnumerable<IElement> GetDescendantChildrenOverride() {
			yield break;
		}
		
		/// <summary>
		/// Null clears the qualifier; any other value is reparented to this member. The previous
		/// qualifier's parent link is left as it was.
		/// </summary>
		protected void SetNameQualifier(LiteExpression expression) {
		
			_NameQualifier = expression;

			if (_NameQualifier == null) {
				return;
			}

			_NameQualifier.SetParent(this);		
		}
		
		public override void AddChild(LiteElement element) {
			if (element == null) {
				return;
			}

			// ChildrenList also loads released children and creates the list when it is missing,
			// so the element is added to the real list.
			LoadChildrensIfNeeded();
			LiteElementHelper.AddElement(this, this.ChildrenList, element);

		}
		
		public void AddAttribute(LiteAttributeElement attr) {
			if (attr == null) {
				return;
			}
			LiteElementHelper.AddElement(this, this.AttributeList, attr);
		}

		public void AddAttributes(LiteAttributeElementCollection attributes) {
			if (attributes == null) {
				return;
			}
			LiteElementHelper.AddElements(this, this.AttributeList, attributes);
		}

		/// <summary>
		/// A null argument, or one that is not a LiteAttributeElementCollection, clears the
		/// attributes and adds nothing, because AddAttributes ignores null.
		/// </summary>
		public void SetAttributes(LiteAttributeElementCollection attributes) {
			this.AttributeList.Clear();
			AddAttributes(attributes);
		}

		public void AddImplements(LiteExpression expression) {
			if (expression == null) {
				return;
			}
			LiteElementHelper.AddElement(this, this.ImplementsList, expression);
		}

		public void AddImplements(LiteExpressionCollection expressions) {
			if (expressions == null) {
				return;
			}
			LiteElementHelper.AddElements(this, this.ImplementsList, expressions);
		}

		/// <summary>
		/// As with SetAttributes, a null or differently typed collection leaves the implements list
		/// empty.
		/// </summary>
		public void SetImplements(LiteExpressionCollection expressions) {
			this.ImplementsList.Clear();
			AddImplements(expressions);
		}
		
		/// <summary>
		/// Searches the code children first, then the attributes, then the implements list, and
		/// replaces only in the first list that contains oldElement. The name qualifier is compared
		/// by reference last. If nothing matches, nothing changes.
		/// </summary>
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) {

			LoadChildrensIfNeeded();
			if (LiteElementHelper.Contains(_ChildrenList, oldElement)) {
				LiteElementHelper.Replace(_ChildrenList, oldElement, newElement);
				return;
			}

			if (LiteElementHelper.Contains(_AttributeList, oldElement)) {
				LiteElementHelper.Replace(_AttributeList, oldElement, newElement);
				return;
			}
			
			if (LiteElementHelper.Contains(_ImplementsList, oldElement)) {
				LiteElementHelper.Replace(_ImplementsList, oldElement, newElement);
				return;
			}

			if (_NameQualifier == oldElement) {
				SetNameQualifier(newElement as LiteExpression);
			}
			
					
		}

		/// <summary>
		/// Defaults to no base call and empty code before and after.
		/// </summary>
		public string GetOverrideCode() {
			return SourceModelUtils.GetOverrideCode(this, false, string.Empty, string.Empty);
		}

		public string GetOverrideCode(bool callBase) {
			return SourceModelUtils.GetOverrideCode(this, callBase, string.Empty, string.Empty);
		}

		public string GetOverrideCode(bool callBase, string codeBefore, string codeAfter) {
			return SourceModelUtils.GetOverrideCode(this, callBase, codeBefore, codeAfter);
		}

		/// <summary>
		/// Reads fields in the order WriteData writes them: two booleans, visibility as one byte,
		/// specifiers as a 32-bit value, attributes, implements, name qualifier, then the children
		/// block ending with the storage name.
		/// </summary>
		public override void ReadData(BinaryReader reader) {
		
			base.ReadData(reader);
		
			_IsDefaultVisibility = reader.ReadBoolean();
			_HasDelimitedBlock = reader.ReadBoolean();
			
			_Visibility = (MemberVisibility)reader.ReadByte();
			_Specifiers = (AccessSpecifiersFlags)reader.ReadUInt32();

			ReadElements<LiteAttributeElementCollection>(ref _AttributeList, reader);
			ReadElements<LiteExpressionCollection>(ref _ImplementsList, reader);
			
			SetNameQualifier((LiteExpression)Read(reader));

			ReadChildrenList(reader);
		}

		public override void WriteData(BinaryWriter writer) {
			
			base.WriteData(writer);
			
			// Released children are loaded before writing, so they can be written inline or stored
			// again in the cache.
			LoadChildrensIfNeeded();
			// Cleared before WriteChildrenList so a name left from an earlier read is not carried
			// over; it is written after the children block, where ReadChildrenList expects it.
			_ChildrenStorageFileName = string.Empty;
			
			writer.Write(_IsDefaultVisibility);
			writer.Write(_HasDelimitedBlock);
		
			writer.Write((byte)_Visibility);
			writer.Write((uint)_Specifiers);

			Write(writer, _AttributeList);
			Write(writer, _ImplementsList);
			
			Write(writer, _NameQualifier);

			WriteChildrenList(writer);
			writer.Write(_ChildrenStorageFileName);
		}

		/// <summary>
		/// Each Is overload returns false when the member does not implement IHasType or its Type
		/// is null; otherwise it delegates to that type reference.
		/// </summary>
		public virtual bool Is(string fullTypeName) {
			ITypeReferenceExpression typeRef = GetTypeRef();
			if (typeRef == null) {
				return false;
			}
			return typeRef.Is(fullTypeName);
		}

		public virtual bool Is(ITypeElement type) {
			ITypeReferenceExpression typeRef = GetTypeRef();
			if (typeRef == null) {
				return false;
			}
			return typeRef.Is(type);
		}
		public virtual bool Is(Type type) {
			ITypeReferenceExpression typeRef = GetTypeRef();
			if (typeRef == null) {
				return false;
			}
			return typeRef.Is(type);
		}

		public virtual bool Is(ISourceTreeResolver resolver, string fullTypeName) {
			ITypeReferenceExpression typeRef = GetTypeRef();
			if (typeRef == null) {
				return false;
			}
			return typeRef.Is(resolver, fullTypeName);
		}

		#region Properties

		/// <summary>
		/// Loads released children and creates an empty list on demand, so callers that add through
		/// it always get a non-null list.
		/// </summary>
		private IElementCollection ChildrenList {
			get {	
				LoadChildrensIfNeeded();
				if (_ChildrenList == null) {
					_ChildrenList = new IElementCollection();
				}
				return _ChildrenList;
			}
		}

		/// <summary>
		/// Creates the list on first use so the add and set methods never see null.
		/// </summary>
		private LiteAttributeElementCollection AttributeList {
			get {
				if (_AttributeList == null) {
					_AttributeList = new LiteAttributeElementCollection();
				}
				return _AttributeList;
			}
		}

		private LiteExpressionCollection ImplementsList {
			get {
				if (_ImplementsList == null) {
					_ImplementsList = new LiteExpressionCollection();
				}
				return _ImplementsList;
			}
		}

		public override string Name {
			get {
				return _Name;
			}
			set {
				_Name = value;
			}
		}

		public IExpression NameQualifier {
			get {
				return _NameQualifier;			
			}
			set {
				SetNameQualifier(value as LiteExpression);
			}
		}

		/// <summary>
		/// With no attributes this returns a shared empty collection instead of allocating; the
		/// setter replaces the whole list through SetAttributes.
		/// </summary>
		public IAttributeElementCollection Attributes {
			get {
				if (_AttributeList == null) {
					return EmptyLiteElements.EmptyIAttributeElementCollection;
				}
				return _AttributeList; 
			}
			set { 
				SetAttributes(value as LiteAttributeElementCollection);
			}
		}

		/// <summary>
		/// Rebuilt by SignatureBuilder on every read.
		/// </summary>
		public string Signature {
			get {
				return SignatureBuilder.GetSignature(this);
			}
		}

		public MemberVisibility Visibility {
			get {
				return _Visibility;			
			}
			set {
				_Visibility = value;
			}
		}

		public bool IsDefaultVisibility {
			get {
				return _IsDefaultVisibility;			
			}
			set {
				_IsDefaultVisibility = value;
			}
		}
		
		public bool IsAbstract {
			get {
				return SpecifierIsSet(AccessSpecifiersFlags.Abstract);						
			}			
			set {
				SetSpecifierValue(AccessSpecifiersFlags.Abstract, value);
			}
		}
		
		public bool IsVirtual {
			get {
				return SpecifierIsSet(AccessSpecifiersFlags.Virtual);						
			}			
			set {
				SetSpecifierValue(AccessSpecifiersFlags.Virtual, value);
			}		
		}

		
		public bool IsOverride {
			get { 
				return SpecifierIsSet(AccessSpecifiersFlags.Override);						
			}			
			set {
				SetSpecifierValue(AccessSpecifiersFlags.Override, value);
			}		
		}

		public bool IsNew {
			get {
				return  SpecifierIsSet(AccessSpecifiersFlags.New);						
			}			
			set {
				SetSpecifierValue(AccessSpecifiersFlags.New, value);
			}		
		}

		public virtual bool IsVolatile {
			get {
				return SpecifierIsSet(AccessSpecifiersFlags.Volatile);						
			}			
			set {
				SetSpecifierValue(AccessSpecifiersFlags.Volatile, value);
			}		
		}
		
		public virtual bool IsConst {
			get {
				return SpecifierIsSet(AccessSpecifiersFlags.Const);						
			}			
			set {
				SetSpecifierValue(AccessSpecifiersFlags.Const, value);
			}		
		}

		public bool IsConstVolatile {
			get {
				return SpecifierIsSet(AccessSpecifiersFlags.ConstVolatile);																												
			}			
			set {
				SetSpecifierValue(AccessSpecifiersFlags.ConstVolatile, value);
			}		
		}

		public bool IsPartial {
			get {
				return SpecifierIsSet(AccessSpecifiersFlags.Partial);								
			}			
			set {
				SetSpecifierValue(AccessSpecifiersFlags.Partial, value);
			}		
		}

		public bool IsReadOnly {
			get {
				return SpecifierIsSet(AccessSpecifiersFlags.ReadOnly);								
			}			
			set {
				SetSpecifierValue(AccessSpecifiersFlags.ReadOnly, value);
			}		
		}

		public bool IsStatic {
			get {
				return SpecifierIsSet(AccessSpecifiersFlags.Static);						
			}			
			set {
				SetSpecifierValue(AccessSpecifiersFlags.Static, value);
			}		
		}
		
		public bool IsSealed {
			get {
				return SpecifierIsSet(AccessSpecifiersFlags.Sealed);						
			}			
			set {
				SetSpecifierValue(AccessSpecifiersFlags.Sealed, value);
			}		
		}

		public bool IsExtern {
			get {
				return SpecifierIsSet(AccessSpecifiersFlags.Extern);														
			}			
			set {
				SetSpecifierValue(AccessSpecifiersFlags.Extern, value);
			}		
		}

		/// <summary>
		/// Always false at this level, and the setter discards the value; subclasses can override
		/// both.
		/// </summary>
		public virtual bool IsExplicitInterfaceMember {
			get {
				return false;
			}			
			set {

			}
		}
		
		public IExpressionCollection Implements {
			get {
				if (_ImplementsList == null) {
					return EmptyLiteElements.EmptyIExpressionCollection;
				}
				return _ImplementsList;			
			}
			set {
				SetImplements(value as LiteExpressionCollection);			
			}
		}
					
		/// <summary>
		/// Unlike the private ChildrenList, this never allocates: with no children it returns a
		/// shared empty collection after any pending load.
		/// </summary>
		public override IElementCollection CodeChildren {
			get {
				
				LoadChildrensIfNeeded();

				if (_ChildrenList == null) {
					return EmptyLiteElements.EmptyIElementCollection;
				}

				return _ChildrenList;
			}
		}

		public bool HasDelimitedBlock {
			get {
				return _HasDelimitedBlock;
			}
			set {
				_HasDelimitedBlock = value;
			}		
		}

		public string ChildrenStorageFileName {
			get {
				return _ChildrenStorageFileName;
			}
			set {
				_ChildrenStorageFileName = value;
			}
		}
		#endregion
	}
}
