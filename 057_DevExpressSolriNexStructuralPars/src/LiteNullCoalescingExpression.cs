/*
 * Represents a null-coalescing expression whose left and right operands are held by the
 * binary-operator base class. It adds no fields, so cloning copies and serialization writes only
 * base data. Resolve and CloneDataFrom are inherited unchanged.
 */
namespace DevExpress.SolriNex.StructuralParser {
    using System.IO;


    using DevExpress.SolriNex.PlugInCore;

    using System.ComponentModel;

    using System;





[Serializable()]
    internal class LiteNullCoalescingExpression : LiteBinaryOperatorExpression, INullCoalescingExpression {
        #region Constructors
        public LiteNullCoalescingExpression() : base() {
        }
        public LiteNullCoalescingExpression(LiteExpression leftSide, LiteExpression rightSide) : base(leftSide, rightSide) {
        }
        #endregion

        #region Clone
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override LiteElement Clone(ElementCloneOptions options)
        {
            // A fresh instance is filled by the inherited CloneDataFrom, so the operands are
            // copied exactly as the base class copies them.
            LiteNullCoalescingExpression clone = new LiteNullCoalescingExpression();
            clone.CloneDataFrom(this,options);
            return clone;
        }
        #endregion

        #region I/O Methods
        public override void WriteData(BinaryWriter writer) {
            base.WriteData(writer);
        }
        public override void ReadData(BinaryReader reader) {
            base.ReadData(reader);
        }
        #endregion

        public override LanguageElementType ElementType { get { return LanguageElementType.NullCoalescingExpression; } }

        #region Private Members
        #endregion
    }
}
