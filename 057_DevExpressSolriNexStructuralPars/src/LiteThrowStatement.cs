/*
 * Extends the abort statement with one optional thrown expression and replaces its leaf behaviour.
 * Visiting, child enumeration, replacement, cloning and serialization all cover that expression.
 * SetExpression is the only path that stores it and makes this node its parent. The type reports
 * Throw as its element type but keeps the inherited image.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace DevExpress.SolriNex.StructuralParser
{
    [Serializable]
    class LiteThrowStatement : LiteAbortStatement, IThrowStatement
    {
        private LiteExpression _Expression;

        public LiteThrowStatement()
        {
        }
        public LiteThrowStatement(LiteExpression expression)
        {
            SetExpression(expression);
        }

        protected void SetExpression(LiteExpression expression)
        {
            _Expression = expression;
            if (_Expression == null)
                return;
            _Expression.SetParent(this);
        }
        /// <summary>
        /// Runs the inherited copy first; only a LiteThrowStatement source also contributes a clone
        /// of its expression.
        /// </summary>
        protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
        {
            if (source == null)
                return;
            base.CloneDataFrom(source, options);
            if (!(source is LiteThrowStatement))
                return;
            LiteThrowStatement castedSource = (LiteThrowStatement)source;
            if (castedSource._Expression != null)
                SetExpression(castedSource._Expression.Clone(options) as LiteExpression);
        }

        protected override void Accept(IElementVisitor visitor)
        {
            if (_Expression != null)
                visitor.Visit(_Expression);
        }

        protected override IEnumerable<IElement> GetAllChildren()
        {
            if (_Expression != null)
                yield return _Expression;
        }

        /// <summary>
        /// Overrides the inherited Clone so that a copy is a LiteThrowStatement rather than an
        /// abort statement without its expression.
        /// </summary>
        public override LiteElement Clone(ElementCloneOptions options)
        {
            LiteThrowStatement result = new LiteThrowStatement();
            result.CloneDataFrom(this, options);
            return result;
        }

        /// <summary>
        /// The expression follows the inherited data in the stream, matching the order WriteData
        /// uses.
        /// </summary>
        public override void ReadData(BinaryReader reader)
        {
            base.ReadData(reader);
            SetExpression((LiteExpression)Read(reader));
        }
        public override void WriteData(BinaryWriter writer)
        {
            base.WriteData(writer);
            Write(writer, _Expression);
        }
        /// <summary>
        /// Only the expression can be replaced; a replacement that is not an expression clears it
        /// through the as cast.
        /// </summary>
        public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
        {
            if (_Expression == oldElement)
                SetExpression(newElement as LiteExpression);
        }

        public IExpression Expression
        {
            get { return _Expression; }
        }

        public override LanguageElementType ElementType
        {
            get { return LanguageElementType.Throw; }
        }
    }
}
