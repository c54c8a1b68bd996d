/*
 * Defines a type-check expression and its two variants, Is and IsNot. All three store the checked
 * expression as the left operand and the type reference as the right operand of the
 * binary-operator base. None adds fields, so cloning and serialization carry only base data. The
 * classes differ only in ElementType and in which resolver overload they reach. Each Clone creates
 * an instance of its own class before copying, so a copied variant keeps its kind.
 */
namespace DevExpress.SolriNex.StructuralParser {
    using System.IO;


    using DevExpress.SolriNex.PlugInCore;

    using System.ComponentModel;

    using System;





[Serializable()]
    internal class LiteTypeCheckExpression : LiteBinaryOperatorExpression, ITypeCheckExpression {
        #region Constructors
        public LiteTypeCheckExpression() : base() {
        }
        /// <summary>
        /// The tested expression goes to the left side and the type to the right, so the base-class
        /// accessors for the two sides return them in that order.
        /// </summary>
        public LiteTypeCheckExpression(LiteExpression expression, LiteExpression typeReference) : base(expression, typeReference) {
        }
        #endregion

        #region Clone
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override LiteElement Clone(ElementCloneOptions options)
        {
            LiteTypeCheckExpression clone = new LiteTypeCheckExpression();
            clone.CloneDataFrom(this,options);
            return clone;
        }
        #endregion

        #region Resolve
        public override IElement Resolve(ISourceTreeResolver resolver) {
            if (resolver == null) return null;
            // Passes this with the static type LiteTypeCheckExpression, so the resolver overload
            // for that type is chosen.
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

        public override LanguageElementType ElementType { get { return LanguageElementType.TypeCheck; } }

        #region Private Members
        #endregion
    }

[Serializable()]
    internal class LiteIsExpression : LiteTypeCheckExpression, IIsExpression {
        #region Constructors
        public LiteIsExpression() : base() {
        }
        public LiteIsExpression(LiteExpression expression, LiteExpression typeReference) : base(expression, typeReference) {
        }
        #endregion

        #region Clone
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override LiteElement Clone(ElementCloneOptions options)
        {
            // Creating a LiteIsExpression here, not a base instance, means the copy still reports
            // Is from ElementType.
            LiteIsExpression clone = new LiteIsExpression();
            clone.CloneDataFrom(this,options);
            return clone;
        }
        #endregion

        public override void WriteData(BinaryWriter writer) {
            base.WriteData(writer);
        }
        public override void ReadData(BinaryReader reader) {
            base.ReadData(reader);
        }

        public override LanguageElementType ElementType { get { return LanguageElementType.Is; } }

        #region Private Members
        #endregion
    }

[Serializable()]
    internal class LiteIsNotExpression : LiteTypeCheckExpression, IIsNotExpression {
        #region Constructors
        public LiteIsNotExpression() : base() {
        }
        public LiteIsNotExpression(LiteExpression expression, LiteExpression typeReference) : base(expression, typeReference) {
        }
        #endregion

        #region Clone
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override LiteElement Clone(ElementCloneOptions options)
        {
            LiteIsNotExpression clone = new LiteIsNotExpression();
            clone.CloneDataFrom(this,options);
            return clone;
        }
        #endregion

        #region Resolve
        public override IElement Resolve(ISourceTreeResolver resolver) {
            if (resolver == null) return null;
            // Unlike LiteIsExpression, this override makes the call with the static type
            // LiteIsNotExpression, so overload resolution can pick a resolver method specific to
            // it.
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

        public override LanguageElementType ElementType { get { return LanguageElementType.IsNot; } }

        #region Private Members
        #endregion
    }
}
