/*
 * Represents a sizeof expression with a single child, the operand expression. It is stored as a
 * LiteExpression and exposed read-only as IExpression. Every assignment, from the constructor,
 * cloning, replacement and reading, goes through SetTypeReference, so the operand's parent is
 * always set to this node. Serialization writes the base data and then the operand, and ReadData
 * reads them back in that order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;

namespace DevExpress.SolriNex.StructuralParser
{
    [Serializable]
    class LiteSizeOfExpression : LiteExpression, ISizeOfExpression
    {
        /// <summary>
        /// The only child of this node, and null when there is no operand.
        /// </summary>
        private LiteExpression _TypeReference;
        public LiteSizeOfExpression()
            : base()
        {
        }
        public LiteSizeOfExpression(LiteExpression typeReference)
        {
            SetTypeReference(typeReference);
        }
        /// <summary>
        /// Visits the operand only, when there is one.
        /// </summary>
        protected override void Accept(IElementVisitor visitor)
        {
            if (_TypeReference != null)
                visitor.Visit(_TypeReference);
        }
        /// <summary>
        /// Yields at most one child, the operand.
        /// </summary>
        protected override System.Collections.Generic.IEnumerable<IElement> GetAllChildren()
        {
            if (_TypeReference != null)
                yield return _TypeReference;
        }
        #region Properties
        #region ISizeOfExpression
        public IExpression TypeReference
        {
            get { return _TypeReference; }
        }
        #endregion
        #endregion
        #region Methods
        /// <summary>
        /// Stores the operand and, when it is non-null, sets this node as its parent. Passing null
        /// clears it.
        /// </summary>
        protected void SetTypeReference(LiteExpression typeReference)
        {
            _TypeReference = typeReference;
            if (_TypeReference == null)
                return;
            _TypeReference.SetParent(this);
        }
        #region Data
        /// <summary>
        /// Only the operand is copied, cloned with the same options and reparented through
        /// SetTypeReference.
        /// </summary>
        protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
        {
            if (source == null)
                return;
            base.CloneDataFrom(source, options);
            LiteSizeOfExpression other = source as LiteSizeOfExpression;
            if (other == null)
                return;
            if (other._TypeReference != null)
                SetTypeReference(other._TypeReference.Clone(options) as LiteExpression);
        }
        /// <summary>
        /// Acts only when oldElement is the current operand by reference. A replacement that is not
        /// a LiteExpression becomes null and clears the operand.
        /// </summary>
        public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
        {
            if (_TypeReference == oldElement)
                SetTypeReference(newElement as LiteExpression);
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override LiteElement Clone(ElementCloneOptions options)
        {
            LiteSizeOfExpression result = new LiteSizeOfExpression();
            result.CloneDataFrom(this, options);
            return result;
        }
        public override IElement Resolve(ISourceTreeResolver resolver)
        {
            // A null resolver gives null, and otherwise the resolver decides the result.
            if (resolver == null)
                return null;
            return resolver.Resolve(this);
        }
        public override void WriteData(BinaryWriter writer)
        {
            base.WriteData(writer);
            Write(writer, _TypeReference);
        }
        public override void ReadData(BinaryReader reader)
        {
            base.ReadData(reader);
            // The element read is cast to LiteExpression before it is attached. A null element
            // clears the operand.
            SetTypeReference((LiteExpression)Read(reader));
        }
        #endregion
        #endregion
        #region LiteElement
        public override LanguageElementType ElementType
        {
            get { return LanguageElementType.SizeOfExpression; }
        }
        public override int ImageIndex
        {
            get { return 18; }
        }
        #endregion
    }
}
