/*
 * Marks an initialized variable statement as a constant declaration by reporting IsConst as true
 * and the Const element type. The name, type, initializer, cloning and serialization all come from
 * the base class.
 */
namespace DevExpress.SolriNex.StructuralParser {
	using System;
	using System.Windows.Forms;
	using System.IO;
	using System.ComponentModel;
	using DevExpress.SolriNex.Common;
	using DevExpress.Refactor;

  [Serializable]
  class LiteConstDeclarationStatement : LiteInitializedVariableStatement {
    public LiteConstDeclarationStatement() {
    }
    public LiteConstDeclarationStatement(string name, LiteTypeReferenceExpression type, LiteExpression expression) :
      base(name, type, expression) {
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public override LiteElement Clone(ElementCloneOptions options) {
      // An empty instance is filled by the inherited CloneDataFrom, so the copy keeps this
      // concrete type.
      LiteConstDeclarationStatement result = new LiteConstDeclarationStatement();
      result.CloneDataFrom(this, options);
      return result;
    }
    /// <summary>
    /// No data is added, so the serialized form is exactly the base class's.
    /// </summary>
    public override void ReadData(BinaryReader reader) {
      base.ReadData(reader);
    }
    public override void WriteData(BinaryWriter writer) {
      base.WriteData(writer);
    }
    public override bool IsConst {
      get { return true; }
    }
    public override LanguageElementType ElementType {
      get { return LanguageElementType.Const; }
    }
  }
}
