/*
 * Represents a logical binary operation. It holds nothing beyond the binary-operator base class:
 * the constructor converts the logical operator into a binary operator type, and LogicalOperator
 * converts it back on read. Cloning, serialization and child handling are all inherited, so the
 * base's BinaryOperator is the only place the operator is kept.
 */
namespace DevExpress.SolriNex.StructuralParser {

    using System.IO;

using System;
using System.ComponentModel;
[Serializable()]
    internal class LiteLogicalOperationExpression : LiteBinaryOperatorExpression, ILogicalOperationExpression {
        #region Constructors
        public LiteLogicalOperationExpression() : base() {
        }
        public LiteLogicalOperationExpression(LiteExpression leftSide, LogicalOperator op, LiteExpression rightSide) : base(leftSide, rightSide) {
            // Only the converted value is stored. LogicalOperator below reverses the mapping, so
            // the two LogicalOperation helpers must stay inverse to each other for the operator to
            // round-trip.
            BinaryOperator = LogicalOperation.GetBinaryOperatorType(op);
        }
        #endregion
        protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
            if (source == null)
                return;
            base.CloneDataFrom(source, options);
            // This class declares no fields, so after the base copy there is nothing type-specific
            // left to take from the source.
            if (!(source is LiteLogicalOperationExpression))
                return;
        }
        #region Clone
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override LiteElement Clone(ElementCloneOptions options)
        {
            LiteLogicalOperationExpression clone = new LiteLogicalOperationExpression();
            clone.CloneDataFrom(this,options);
            return clone;
        }
        #endregion

        #region Resolve
        public override IElement Resolve(ISourceTreeResolver resolver) {
            if (resolver == null) return null;
            // The static type of this decides which resolver.Resolve overload runs, which is why
            // each element class repeats this override.
            return resolver.Resolve(this);
        }
        #endregion
        #region I/O Methods
        public override void WriteData(BinaryWriter writer) {
            // The serialized form is exactly the base's, and the operator is carried inside it as
            // BinaryOperator.
            base.WriteData(writer);
        }
        public override void ReadData(BinaryReader reader) {
            base.ReadData(reader);
        }
        #endregion

        public override LanguageElementType ElementType { get { return LanguageElementType.LogicalOperation; } }
        public LogicalOperator LogicalOperator
        {
            get
            {
                return LogicalOperation.GetLogicalOperatorType(BinaryOperator);
            }
        }

    }

}
