/*
 * Marks an initialized variable statement as volatile by reporting IsVolatile as true and the
 * InitializedVolatile element type. It keeps no state of its own and relies on the base class for
 * data and serialization.
 */
namespace DevExpress.SolriNex.StructuralParser {
  using System;
  using System.Windows.Forms;
  using System.IO;
  using DevExpress.SolriNex.Common;
  using DevExpress.Refactor;
  [Serializable]
  class LiteInitializedVolatileStatement : LiteInitializedVariableStatement {
    public LiteInitializedVolatileStatement() {
    }
    public LiteInitializedVolatileStatement(string name, LiteTypeReferenceExpression type, LiteExpression expr) :
      base(name, type, expr)
    {
    }
    /// <summary>
    /// The inherited CloneDataFrom fills a new instance, so the clone stays a
    /// LiteInitializedVolatileStatement rather than the base type.
    /// </summary>
    public override LiteElement Clone(ElementCloneOptions options)
    {
      LiteInitializedVolatileStatement result = new LiteInitializedVolatileStatement();
      result.CloneDataFrom(this, options);
      return result;
    }
    /// <summary>
    /// No extra data is stored, so the stream layout is exactly the base class's.
    /// </summary>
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
      get { return LanguageElementType.InitializedVolatile; }
    }
    public override bool IsVolatile
    {
      get { return true; }
    }
  }
}
