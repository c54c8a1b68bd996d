/*
 * Represents a relational comparison as a binary operator node and keeps no state of its own. The
 * operator is held only in the base class's BinaryOperator. The constructor converts a
 * RelationalOperator into that form, and the RelationalOperator property converts it back, so the
 * relational kind is always derived on demand. Cloning and serialization go entirely through the
 * base class, and Resolve hands the node to the resolver.
 */
using System;
using System.ComponentModel;
using System.IO;

namespace DevExpress.SolriNex.StructuralParser
{
    [Serializable]
    class LiteRelationalOperationExpression : LiteBinaryOperatorExpression, IRelationalOperationExpression
    {
        public LiteRelationalOperationExpression()
            : base()
        {
        }
        public LiteRelationalOperationExpression(LiteExpression leftSide, RelationalOperator op, LiteExpression rightSide)
            : base(leftSide, rightSide)
        {
            // The relational operator is turned into the base binary operator type and stored only
            // in that form.
            BinaryOperator = RelationalOperation.GetBinaryOperatorType(op);
        }
        /// <summary>
        /// The subclass holds no fields, so only base data is copied.
        /// </summary>
        protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
        {
            if (source == null)
                return;
            base.CloneDataFrom(source, options);
            LiteRelationalOperationExpression other = source as LiteRelationalOperationExpression;
            if (other == null)
                return;
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override LiteElement Clone(ElementCloneOptions options)
        {
            LiteRelationalOperationExpression result = new LiteRelationalOperationExpression();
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
        }
        public override void ReadData(BinaryReader reader)
        {
            base.ReadData(reader);
        }
        #region LiteElement
        public override LanguageElementType ElementType
        {
            get { return LanguageElementType.RelationalOperation; }
        }
        #endregion
        #region IRelationalOperationExpression
        /// <summary>
        /// Recomputed from BinaryOperator on every read, so it reflects any later change to the
        /// base operator.
        /// </summary>
        public RelationalOperator RelationalOperator
        {
            get { return RelationalOperation.GetRelationalOperatorType(this.BinaryOperator); }
        }
        #endregion
    }
}
