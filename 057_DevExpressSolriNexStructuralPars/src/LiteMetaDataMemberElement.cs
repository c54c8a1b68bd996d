/*
 * Holds the shared state of a metadata member: its name, its visibility, a bit set of access
 * specifiers and an attribute list created on first use. The Is... flag properties read and write
 * single bits of that set. Attributes are the only children this class visits, enumerates,
 * replaces and clones. Type checks go to the type reference of a subclass that implements
 * IHasType.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace DevExpress.SolriNex.StructuralParser {
	[Serializable]
	internal abstract class LiteMetaDataMemberElement : LiteMetaDataElement, IMemberElement {
		string _Name;
		MemberVisibility _Visibility;
		AccessSpecifiersFlags _Specifiers;
		LiteAttributeElementCollection _AttributeList;

		#region AccessSpecifiers

		private ITypeReferenceExpression GetTypeRef()
		{
			// A member whose class does not implement IHasType has no type, and every Is overload
			// then returns false.
			IHasType hasType = this as IHasType;
			if (hasType == null) return null;
			return hasType.Type;
		}

		/// <summary>
		/// True only when every bit of flag is set: with _Specifiers = Static | ReadOnly,
		/// SpecifierIsSet(Static) is true and SpecifierIsSet(Abstract) is false.
		/// </summary>
		protected bool SpecifierIsSet(AccessSpecifiersFlags flag) { return ((_Specifiers & flag) == flag); }
		protected void SetSpecifierValue(AccessSpecifiersFlags flag, bool value) {
			// ORing sets the bits and ANDing with the complement clears them, leaving all other
			// bits alone; clearing Static from Static | ReadOnly leaves ReadOnly.
			_Specifiers = value ? _Specifiers | flag : _Specifiers & ~flag;
		}
		#endregion
		#region Constructor
		public   LiteMetaDataMemberElement()
		{
	// New members start private with no specifiers, and the name constructor chains here to get
	// the same defaults.
	_Visibility = MemberVisibility.Private;
			
	_Specifiers = AccessSpecifiersFlags.None;
		}
		public LiteMetaDataMemberElement(string name) : this() {
			_Name = name;
		}
		#endregion
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			if (!(source is LiteMetaDataMemberElement))
				return;
			LiteMetaDataMemberElement owner = (LiteMetaDataMemberElement)source;
			_Name = owner._Name;
			_Visibility = owner._Visibility;
			_Specifiers = owner._Specifiers;
			// When the source has no attributes, any list this element already holds is kept.
			// Otherwise a deep copy replaces it and is passed to SetParent.
			if (owner._AttributeList != null) {
				_AttributeList = owner._AttributeList.DeepClone(options) as LiteAttributeElementCollection;
				SetParent(_AttributeList);
			}
		}
		protected override void Accept(IElementVisitor visitor) {
			// Only attributes are visited; the base Accept is not called.
			if (_AttributeList != null)
				LiteModelUtils.VisitNodeList(_AttributeList, visitor);
		}
		protected override IEnumerable<IElement> GetAllChildren() {
			if (_AttributeList != null) {
				foreach (IElement attribute in _AttributeList)
					yield return attribute;
			}
		}
		/// <summary>
		/// Children cannot be added this way; attributes go through AddAttribute, AddAttributes or
		/// SetAttributes.
		/// </summary>
		public override void AddChild(LiteElement element) {
			// no-op
		}
		public void AddAttribute(LiteMetaDataAttributeElement attr) {
			if (attr == null)
				return;
			// A null attribute is ignored; otherwise it goes to LiteElementHelper.AddElement
			// together with this element and the list, which is created here if needed.
			LiteElementHelper.AddElement(this, AttributeList, attr);
		}
		public void AddAttributes(LiteAttributeElementCollection attributes) {
			if(attributes==null)
				return;
			LiteElementHelper.AddElements(this, AttributeList, attributes);
		}
		public void SetAttributes(LiteAttributeElementCollection attributes) {
			// The list is cleared first, so passing null, or assigning Attributes a collection
			// that is not a LiteAttributeElementCollection, leaves no attributes.
			AttributeList.Clear();
			AddAttributes(attributes);
		}

		/// <summary>
		/// The list is created on first access, so a member with no attributes keeps _AttributeList
		/// null.
		/// </summary>
		private LiteAttributeElementCollection AttributeList { get { if (_AttributeList == null) _AttributeList = new LiteAttributeElementCollection(); return _AttributeList; } }
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) {
			// When LiteElementHelper.Contains does not find the element, nothing is replaced.
			if (LiteElementHelper.Contains(_AttributeList, oldElement))
				LiteElementHelper.Replace(_AttributeList, oldElement, newElement);
		}
		public string GetOverrideCode() {
			// The defaults are no base call and empty code before and after.
			return SourceModelUtils.GetOverrideCode(this, false, string.Empty, string.Empty);
		}

		public string GetOverrideCode(bool callBase) {
			return SourceModelUtils.GetOverrideCode(this, callBase, string.Empty, string.Empty);
		}

		public string GetOverrideCode(bool callBase, string codeBefore, string codeAfter) {
			return SourceModelUtils.GetOverrideCode(this, callBase, codeBefore, codeAfter);
		}
		public override void WriteData(BinaryWriter writer)
		{
	base.WriteData(writer);
			// The enums are written as 32-bit ints after the base data, and ReadData reads them
			// back in the same order, so both methods must change together.
			writer.Write((int) _Visibility);
			writer.Write((int) _Specifiers);
			Write(writer, _AttributeList);
		}
		public override void ReadData(BinaryReader reader)
		{
	base.ReadData(reader);
			_Visibility = (MemberVisibility) reader.ReadInt32();
			_Specifiers = (AccessSpecifiersFlags) reader.ReadInt32();
			ReadElements(ref _AttributeList, reader);
		}

        
        public override string Name
        {
	get
		{
			return _Name;
	}
	set
		{
			_Name = value;
	}
        }
        public IExpression NameQualifier { get { return null; } }

        public IAttributeElementCollection Attributes
        {
	get
		{
			// Returns the shared empty collection without creating the list, so reading Attributes
			// does not allocate.
			if (_AttributeList == null)
				return EmptyLiteElements.EmptyIAttributeElementCollection;
			else
				return _AttributeList;
	}
	set
		{
			SetAttributes(value as LiteAttributeElementCollection);
	}
        }
        public string Signature { get { return SignatureBuilder.GetSignature(this); } }
        public MemberVisibility Visibility
        {
	get
		{
			return _Visibility;
	}
	set
		{
			_Visibility = value;
	}
        }
        public bool IsDefaultVisibility { get { return false; } }


        /// <summary>
        /// Each flag property maps to one AccessSpecifiersFlags value. IsVolatile and IsConst are
        /// virtual, so a subclass may report a fixed answer instead of the stored bit.
        /// </summary>
        public bool IsAbstract
        {
	get { return SpecifierIsSet(AccessSpecifiersFlags.Abstract); }
	set { SetSpecifierValue(AccessSpecifiersFlags.Abstract, value); }
        }
        public bool IsVirtual
        {
	get { return SpecifierIsSet(AccessSpecifiersFlags.Virtual); }
	set { SetSpecifierValue(AccessSpecifiersFlags.Virtual, value); }
        }
        public bool IsOverride
        {
	get { return SpecifierIsSet(AccessSpecifiersFlags.Override); }
	set { SetSpecifierValue(AccessSpecifiersFlags.Override, value); }
        }
        public bool IsNew
        {
	get { return SpecifierIsSet(AccessSpecifiersFlags.New); }
	set { SetSpecifierValue(AccessSpecifiersFlags.New, value); }
        }
        public virtual bool IsVolatile
        {
	get { return SpecifierIsSet(AccessSpecifiersFlags.Volatile); }
	set { SetSpecifierValue(AccessSpecifiersFlags.Volatile, value); }
        }
        public virtual bool IsConst
        {
	get { return SpecifierIsSet(AccessSpecifiersFlags.Const); }
	set { SetSpecifierValue(AccessSpecifiersFlags.Const, value); }
        }
        public bool IsConstVolatile
        {
	get { return SpecifierIsSet(AccessSpecifiersFlags.ConstVolatile); }
	set { SetSpecifierValue(AccessSpecifiersFlags.ConstVolatile, value); }
        }
        public bool IsPartial
        {
	get { return SpecifierIsSet(AccessSpecifiersFlags.Partial); }
	set { SetSpecifierValue(AccessSpecifiersFlags.Partial, value); }
        }
        public bool IsReadOnly
        {
	get { return SpecifierIsSet(AccessSpecifiersFlags.ReadOnly); }
	set { SetSpecifierValue(AccessSpecifiersFlags.ReadOnly, value); }
        }
        public bool IsStatic
        {
	get { return SpecifierIsSet(AccessSpecifiersFlags.Static); }
	set { SetSpecifierValue(AccessSpecifiersFlags.Static, value); }
        }
        public bool IsSealed
        {
	get { return SpecifierIsSet(AccessSpecifiersFlags.Sealed); }
	set { SetSpecifierValue(AccessSpecifiersFlags.Sealed, value); }
        }
        public bool IsExtern
        {
	get { return SpecifierIsSet(AccessSpecifiersFlags.Extern); }
	set { SetSpecifierValue(AccessSpecifiersFlags.Extern, value); }
        }
        public virtual bool IsExplicitInterfaceMember
        {
	get { return false; }
	set { /* no-op */ }
        }

        
        public IExpressionCollection Implements { get { return EmptyLiteElements.EmptyIExpressionCollection; } }

        
        /// <summary>
        /// Code children are not kept; this always returns the shared empty collection.
        /// </summary>
        public override IElementCollection CodeChildren { get { return EmptyLiteElements.EmptyIElementCollection; } }

        
        public bool HasDelimitedBlock { get { return false; } }

       
		public virtual bool Is(string fullTypeName) {
			// Each Is overload gets the type reference the same way, returns false when there is
			// none and otherwise hands the check to it.
			ITypeReferenceExpression typeRef = GetTypeRef();
			if (typeRef == null)
				return false;
			return typeRef.Is(fullTypeName);
		}
		public virtual bool Is(ITypeElement type) {
			ITypeReferenceExpression typeRef = GetTypeRef();
			if (typeRef == null)
				return false;
			return typeRef.Is(type);
		}
		public virtual bool Is(Type type) {
			ITypeReferenceExpression typeRef = GetTypeRef();
			if (typeRef == null)
				return false;
			return typeRef.Is(type);
		}
		public virtual bool Is(ISourceTreeResolver resolver, string fullTypeName) {
			ITypeReferenceExpression typeRef = GetTypeRef();
			if (typeRef == null)
				return false;
			return typeRef.Is(resolver, fullTypeName);
		}
    }
}
