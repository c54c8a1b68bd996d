/*
 * Represents unary operator expressions: one operand owned as a child, the operator kind, and a
 * flag for whether the operator follows the operand. It also defines a logical-inversion subclass
 * that fixes the operator to LogicalNot. SetUnaryExpression is the single place the operand is
 * assigned, and it links the operand back to this node. Construction, cloning, replacement and
 * deserialization all use it. Serialization appends operand, flag and operator after the base
 * data, and ReadData reads them in that order. The subclass adds no fields and relies entirely on
 * this class for copying and storage.
 */
namespace DevExpress.SolriNex.StructuralParser {
    using System.IO;

    using System.Collections.Generic;

    using DevExpress.SolriNex.PlugInCore;

    using System.ComponentModel;

    using System;





[Serializable()]
    internal class LiteUnaryOperatorExpression : LiteOperatorExpression, IUnaryOperatorExpression {
        #region Private Fields
        /// <summary>
        /// Serialized as a single byte, so only values from 0 to 255 survive a write-and-read round
        /// trip unchanged.
        /// </summary>
        private UnaryOperatorType _Operator;
        /// <summary>
        /// Stored and serialized as given; the logical-inversion constructor without a flag passes
        /// false.
        /// </summary>
        private bool _IsPostOperator;
        private LiteExpression _Expression;
        #endregion

        #region Constructors
        public LiteUnaryOperatorExpression() : base() {
        }
        public LiteUnaryOperatorExpression(LiteExpression unaryExpression, bool isPostOperator,UnaryOperatorType typeOperator) : base() {
            _IsPostOperator = isPostOperator;
            _Operator = typeOperator;
            SetUnaryExpression(unaryExpression);
        }
        #endregion

        #region Accept/Get All Children

        /// <summary>
        /// Visits only the operand; this override does not call base.Accept.
        /// </summary>
        protected override void Accept(IElementVisitor visitor) {
            if (_Expression != null) {
                visitor.Visit(_Expression);
            }
        }

        protected override IEnumerable<IElement> GetAllChildren()
        {
            if (_Expression != null)
                yield return _Expression;
        }
        #endregion

        #region CloneDataFrom, SetUnaryExpression, ReplaceChild
        protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
        {
            if (source == null) return;
            base.CloneDataFrom(source, options);
            if (source is LiteUnaryOperatorExpression)
            {
                LiteUnaryOperatorExpression element = (LiteUnaryOperatorExpression)source;
                _IsPostOperator = element._IsPostOperator;
                _Operator = element._Operator;
                // The operand is deep-cloned and re-parented, while the operator and flag are
                // plain values copied directly.
                if (element._Expression != null) SetUnaryExpression(element._Expression.Clone(options) as LiteExpression);
            }
        }
        protected void SetUnaryExpression(LiteExpression unaryExpression)
        {
            _Expression = unaryExpression;
            if (_Expression == null) return;
            _Expression.SetParent(this);
        }
        public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
        {
            // Matches by reference only. A non-expression replacement becomes null through the as
            // cast, leaving no operand.
            if (_Expression == oldElement)
                SetUnaryExpression(newElement as LiteExpression);
        }
        #endregion

        #region Clone
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override LiteElement Clone(ElementCloneOptions options)
        {
            LiteUnaryOperatorExpression clone = new LiteUnaryOperatorExpression();
            clone.CloneDataFrom(this,options);
            return clone;
        }
        #endregion

        #region Resolve
        public override IElement Resolve(ISourceTreeResolver resolver) {
            if (resolver == null) return null;
            return resolver.Resolve(this);
        }
        #endregion

        #region I/O Methods
        public override void WriteData(BinaryWriter writer) {
            base.WriteData(writer);
            // Written as operand, flag, operator, and ReadData reads the same order. A postfix
            // node, for example, writes the element, then true, then the operator byte.
            LiteElement.Write(writer, _Expression);
            writer.Write(_IsPostOperator);
            writer.Write((byte)_Operator);
        }
        public override void ReadData(BinaryReader reader) {
            base.ReadData(reader);
            SetUnaryExpression((LiteExpression)LiteElement.Read(reader));
            _IsPostOperator = reader.ReadBoolean();
            // The byte is cast back without a range check, so any byte produces an enum value,
            // even one that matches no named member.
            _Operator = (UnaryOperatorType)reader.ReadByte();
        }
        #endregion

        public override LanguageElementType ElementType { get { return LanguageElementType.UnaryOperatorExpression; } }
        public override int ImageIndex { get { return 100; } }

        #region Private Members
        #endregion

        #region Public Members


        public IExpression Expression { get { return _Expression; } }
        [EditorBrowsable(EditorBrowsableState.Never), Obsolete("Use Expression instead")]
        public IExpression UnaryExpression { get { return Expression; } }
        public bool IsPostOperator { get { return _IsPostOperator; } }
        /// <summary>
        /// Settable, so even a LiteLogicalInversionExpression can be given another operator after
        /// construction, while its ElementType stays LogicalInversion.
        /// </summary>
        public UnaryOperatorType UnaryOperator { get { return _Operator; } set { _Operator = value; } }
        #endregion
    }

[Serializable()]
    internal class LiteLogicalInversionExpression : LiteUnaryOperatorExpression, ILogicalInversionExpression {
        #region Constructors
        /// <summary>
        /// Leaves the operand null and the operator at the enum default until CloneDataFrom or
        /// ReadData fills them in; Clone relies on this.
        /// </summary>
        public LiteLogicalInversionExpression() {
        }
        /// <summary>
        /// The prefix form: isPost is passed as false.
        /// </summary>
        public LiteLogicalInversionExpression(LiteExpression unaryExpression) : base(unaryExpression, false, UnaryOperatorType.LogicalNot) {
        }
        public LiteLogicalInversionExpression(LiteExpression unaryExpression, bool isPost) : base(unaryExpression, isPost, UnaryOperatorType.LogicalNot) {
        }
        #endregion

        #region Clone
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override LiteElement Clone(ElementCloneOptions options)
        {
            LiteLogicalInversionExpression clone = new LiteLogicalInversionExpression();
            clone.CloneDataFrom(this,options);
            return clone;
        }
        #endregion

        #region Resolve
        public override IElement Resolve(ISourceTreeResolver resolver) {
            if (resolver == null) return null;
            // Repeated so the resolver receives this node with its own static type.
            return resolver.Resolve(this);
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

        public override LanguageElementType ElementType { get { return LanguageElementType.LogicalInversion; } }

        #region Private Members
        #endregion
    }
}
