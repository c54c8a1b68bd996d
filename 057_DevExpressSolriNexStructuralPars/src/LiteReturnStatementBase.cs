/*
 * Abstract base for return statements that fixes the element type and image as Return and leaves
 * the returned expression to subclasses. Serialization adds no data beyond
 * LiteFlowBreakStatement's.
 */
using System;
using System.IO;
namespace DevExpress.SolriNex.StructuralParser
{
    [Serializable]
    abstract class LiteReturnStatementBase : LiteFlowBreakStatement, IReturnStatement
    {
        public abstract IExpression Expression { get; }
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
            get { return LanguageElementType.Return; }
        }
        public override int ImageIndex
        {
            get { return (int)dxImageType.Return; }
        }
    }
}
