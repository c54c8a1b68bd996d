/*
 * Models a method read from metadata that also carries a return type reference, extending the
 * method element with one extra child. The type is attached through SetType, which makes this
 * element its parent when the reference supports that. The type slot is then included, after the
 * base method's own data, in visiting, child enumeration, cloning, replacement and binary
 * serialization. The method kind is reported as Function.
 */
using System;
using System.Collections.Generic;
using System.IO;


namespace DevExpress.SolriNex.StructuralParser {

    [Serializable]
    internal class LiteMetaDataFunctionElement : LiteMetaDataMethodElement, IMethodElement {
        private ITypeReferenceExpression _Type;
        public LiteMetaDataFunctionElement() { }
        public LiteMetaDataFunctionElement(string name, ITypeReferenceExpression type)
            : base(name) {
            SetType(type);
        }

        protected override void Accept(IElementVisitor visitor) {
            base.Accept(visitor);
            if (_Type != null)
                visitor.Visit(_Type);
        }

        /// <summary>
        /// Keeps the base call out of the iterator body below, where a call through base would not
        /// be verifiable.
        /// </summary>
        private IEnumerable<IElement> GetBaseAllChildren() {
            return base.GetAllChildren();
        }
        protected override IEnumerable<IElement> GetAllChildren() {
            foreach (IElement aChild in GetBaseAllChildren())
                yield return aChild;
            if (_Type != null)
                yield return _Type;
        }
        /// <summary>
        /// Only a type reference that implements IElementModifier gets this element as its parent;
        /// any other is stored without a link.
        /// </summary>
        protected void SetType(ITypeReferenceExpression type) {
            _Type = type;
            IElementModifier modifier = _Type as IElementModifier;
            if (modifier != null)
                modifier.SetParent(this);
        }
        /// <summary>
        /// Base method data is copied first. The return type is cloned with the same options only
        /// when the source is a function element and has a type; otherwise the type stays unset.
        /// </summary>
        protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
            if (source == null)
                return;
            base.CloneDataFrom(source, options);
            if (!(source is LiteMetaDataFunctionElement))
                return;
            LiteMetaDataFunctionElement sourceElement = (LiteMetaDataFunctionElement)source;
            if (sourceElement._Type != null)
                SetType(sourceElement._Type.Clone(options) as ITypeReferenceExpression);
        }
        /// <summary>
        /// If oldElement is the return type, a newElement that is not a type reference leaves the
        /// type null; any other oldElement goes to the base.
        /// </summary>
        public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) {
            if (_Type == oldElement) {
                SetType(newElement as ITypeReferenceExpression);
                return;
            }
            base.ReplaceChild(oldElement, newElement);
        }
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public override LiteElement Clone(ElementCloneOptions options) {
            LiteMetaDataFunctionElement clone = new LiteMetaDataFunctionElement();
            clone.CloneDataFrom(this, options);
            return clone;
        }

        /// <summary>
        /// The type is written after all base data, so ReadData reads it last; the cast requires
        /// _Type to be null or a LiteMetaDataElement.
        /// </summary>
        public override void WriteData(BinaryWriter writer) {
            base.WriteData(writer);
            LiteMetaDataElement.Write(writer, (LiteMetaDataElement)_Type);
        }

        public override void ReadData(BinaryReader reader) {
            base.ReadData(reader);
            Type = (ITypeReferenceExpression)LiteMetaDataElement.Read(reader);
        }

        #region IFunctionElement Members

        public override ITypeReferenceExpression Type {
            get { return _Type; }
            set { SetType(value); }
        }

        #endregion
        #region LiteMetaDataFunctionElement Members
        public override MethodTypeEnum MethodType {
            get { return MethodTypeEnum.Function; }
        }

        #endregion
    }
}
