/*
 * Models a return statement that carries no expression. It has no children, so visiting,
 * enumeration and child replacement do nothing. It persists and clones only what the base class
 * holds, and its Expression is always null.
 */
using System;
using System.Collections.Generic;

namespace DevExpress.SolriNex.StructuralParser
{
    [Serializable]
    class LiteEmptyReturnStatement : LiteReturnStatementBase
    {
        protected override void Accept(IElementVisitor visitor)
        {
        }

        protected override IEnumerable<IElement> GetAllChildren()
        {
            yield break;
        }

        public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
        {
        }

        /// <summary>
        /// A fresh instance receives only the base data through CloneDataFrom, because this type
        /// declares no fields of its own.
        /// </summary>
        public override LiteElement Clone(ElementCloneOptions options)
        {
            LiteEmptyReturnStatement result = new LiteEmptyReturnStatement();
            result.CloneDataFrom(this, options);
            return result;
        }

        public override void ReadData(System.IO.BinaryReader reader)
        {
            base.ReadData(reader);
        }

        public override void WriteData(System.IO.BinaryWriter writer)
        {
            base.WriteData(writer);
        }

        public override IExpression Expression
        {
            // Null tells callers of Expression that no value is returned.
            get { return null; }
        }
    }
}
