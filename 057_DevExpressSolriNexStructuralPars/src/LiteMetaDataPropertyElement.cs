/*
 * Models a property read from metadata as a member element that owns an optional type reference
 * and optional get and set accessor methods. Every assignment goes through a Set method that also
 * makes this property the child's parent, so cloning, ReplaceChild and ReadData leave children
 * linked back here. Children are visited, enumerated and serialized after the base member data,
 * always in the order type, get, set. The property never reports itself as indexed,
 * auto-implemented or an explicit interface member, and its parameter list is always empty.
 */
using System;
using System.Collections.Generic;
using System.IO;


namespace DevExpress.SolriNex.StructuralParser {
    [Serializable]
    internal class LiteMetaDataPropertyElement : LiteMetaDataMemberElement, IPropertyElement {
        private ITypeReferenceExpression _Type;
        private LiteMetaDataMethodElement _GetMethod;
        private LiteMetaDataMethodElement _SetMethod;

        public LiteMetaDataPropertyElement() { }
        public LiteMetaDataPropertyElement(string name, ITypeReferenceExpression type)
            : base(name) {
            SetType(type);
        }

        protected override void Accept(IElementVisitor visitor) {
            base.Accept(visitor);
            if (_Type != null)
                visitor.Visit(_Type);
            if (_GetMethod != null)
                visitor.Visit(_GetMethod);
            if (_SetMethod != null)
                visitor.Visit(_SetMethod);
        }

        /// <summary>
        /// Keeps the base call out of the iterator body below, where a call through base would not
        /// be verifiable.
        /// </summary>
        private IEnumerable<IElement> GetBaseAllChildren() {
            return base.GetAllChildren();
        }
        /// <summary>
        /// Yields the base children lazily, then whichever of the type, get and set slots are not
        /// null.
        /// </summary>
        protected override IEnumerable<IElement> GetAllChildren() {
            foreach (IElement aChild in GetBaseAllChildren())
                yield return aChild;
            if (_Type != null)
                yield return _Type;
            if (_GetMethod != null)
                yield return _GetMethod;
            if (_SetMethod != null)
                yield return _SetMethod;
        }

        /// <summary>
        /// A null method clears the slot; the previously stored accessor keeps whatever parent it
        /// had.
        /// </summary>
        protected void SetGetMethod(LiteMetaDataMethodElement method) {
            _GetMethod = method;
            if (_GetMethod != null)
                _GetMethod.SetParent(this);
        }
        protected void SetSetMethod(LiteMetaDataMethodElement method) {
            _SetMethod = method;
            if (_SetMethod != null)
                _SetMethod.SetParent(this);
        }
        /// <summary>
        /// Only type references that implement IElementModifier get their parent set; others are
        /// stored without a link.
        /// </summary>
        protected void SetType(ITypeReferenceExpression type) {
            _Type = type;
            IElementModifier modifier = _Type as IElementModifier;
            if (modifier != null)
                modifier.SetParent(this);
        }

        /// <summary>
        /// The type and the get and set accessors are cloned when present in the source.
        /// </summary>
        protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
            // With a null source the clone keeps its defaults; a source of a different kind still
            // has its base member data copied before returning.
            if (source == null)
                return;
            base.CloneDataFrom(source, options);
            if (!(source is LiteMetaDataPropertyElement))
                return;
            LiteMetaDataPropertyElement sourceElement = (LiteMetaDataPropertyElement)source;
            if (sourceElement._Type != null)
                SetType(sourceElement._Type.Clone(options) as ITypeReferenceExpression);
            // The accessors are cloned with the same options as the type, and SetGetMethod and
            // SetSetMethod reparent them to this copy.
            if (sourceElement._GetMethod != null)
                SetGetMethod(sourceElement._GetMethod.Clone(options) as LiteMetaDataMethodElement);
            if (sourceElement._SetMethod != null)
                SetSetMethod(sourceElement._SetMethod.Clone(options) as LiteMetaDataMethodElement);
        }
        /// <summary>
        /// Slots are matched by reference in the order type, get, set. The as casts turn a
        /// replacement of the wrong kind into null, which clears that slot. Elements that match no
        /// slot go to the base.
        /// </summary>
        public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) {
            if (_Type == oldElement) {
                SetType(newElement as ITypeReferenceExpression);
                return;
            }
            if (_GetMethod == oldElement) {
                SetGetMethod(newElement as LiteMetaDataMethodElement);
                return;
            }
            if (_SetMethod == oldElement) {
                SetSetMethod(newElement as LiteMetaDataMethodElement);
                return;
            }
            base.ReplaceChild(oldElement, newElement);
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public override LiteElement Clone(ElementCloneOptions options) {
            LiteMetaDataPropertyElement clone = new LiteMetaDataPropertyElement();
            clone.CloneDataFrom(this, options);
            return clone;
        }
        /// <summary>
        /// The cast needs _Type to be null or a LiteMetaDataElement; ReadData must read the three
        /// children back in this same order.
        /// </summary>
        public override void WriteData(BinaryWriter writer) {
            base.WriteData(writer);
            LiteMetaDataElement.Write(writer, (LiteMetaDataElement)_Type);
            LiteMetaDataElement.Write(writer, _GetMethod);
            LiteMetaDataElement.Write(writer, _SetMethod);
        }
        /// <summary>
        /// Assigning through the properties runs the Set methods, so each deserialized child is
        /// reparented to this property.
        /// </summary>
        public override void ReadData(BinaryReader reader) {
            base.ReadData(reader);
            Type = (ITypeReferenceExpression)LiteMetaDataElement.Read(reader);
            GetMethod = (LiteMetaDataMethodElement)LiteMetaDataElement.Read(reader);
            SetMethod = (LiteMetaDataMethodElement)LiteMetaDataElement.Read(reader);
        }

        #region IPropertyElement Members

        public virtual bool IsIndexed {
            get { return false; }
        }
        public override bool IsExplicitInterfaceMember {
            get { return false; }
        }
        public bool IsAutoImplemented {
            get { return false; }
        }
        public ITypeReferenceExpression Type {
            get { return _Type; }
            set { SetType(value); }
        }
        /// <summary>
        /// The setter keeps only LiteMetaDataMethodElement values; any other IMethodElement is
        /// stored as null.
        /// </summary>
        public IMethodElement GetMethod {
            get { return _GetMethod; }
            set { SetGetMethod(value as LiteMetaDataMethodElement); }
        }
        public IMethodElement SetMethod {
            get { return _SetMethod; }
            set { SetSetMethod(value as LiteMetaDataMethodElement); }
        }
        /// <summary>
        /// The setter discards its value, so the getter always returns the empty parameter
        /// collection.
        /// </summary>
        public virtual IParameterElementCollection Parameters {
            get { return EmptyLiteElements.EmptyIParameterElementCollection; }
            set { }
        }
        #endregion
        #region LiteMetaDataElement Members

        public override LanguageElementType ElementType {
            get { return LanguageElementType.Property; }
        }
        public override int ImageIndex {
            get { return 34; }
        }

        #endregion
    }
}
