/*
 * Represents an abort statement as a leaf node of the lightweight element tree. It visits and
 * yields no children and ignores child replacement. It adds nothing to the binary stream beyond
 * what LiteFlowBreakStatement reads and writes.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace DevExpress.SolriNex.StructuralParser
{
    [Serializable]
    class LiteAbortStatement : LiteFlowBreakStatement, IAbortStatement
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
        /// Builds an empty instance and lets CloneDataFrom copy the inherited state;
        /// LiteThrowStatement overrides this so that its copies keep their own type.
        /// </summary>
        public override LiteElement Clone(ElementCloneOptions options)
        {
            LiteAbortStatement result = new LiteAbortStatement();
            result.CloneDataFrom(this, options);
            return result;
        }
        
        public override void ReadData(BinaryReader reader)
        {
            base.ReadData(reader);
        }

        public override void WriteData(BinaryWriter writer)
        {
            base.WriteData(writer);
        }

        public override LanguageElementType ElementType
        {
            get { return LanguageElementType.Abort; }
        }
        public override int ImageIndex
        {
            get { return (int)dxImageType.EndTag; }
        }
    }
}
