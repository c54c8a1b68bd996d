/*
 * Represents a reference to a field or method, resolving its parent and parsing its signature blob
 * only when first asked. The parent is a type or a module reference, depending on the token kind
 * in the row. The parsed signature also drives display text and memory accounting.
 */
using System.Text;
using DevExpress.ZenmeRix.MetaData.Internal.Rows;
using DevExpress.ZenmeRix.MetaData.Interop;
using DevExpress.ZenmeRix.MetaData.Internal.Signatures;

namespace DevExpress.ZenmeRix.MetaData.Internal.Info {
  internal class MemberRefInfo : ModuleItem, IMemberRefInfo {
    private MetaDataMemberRefRow m_Row;
    private BaseInfo m_Parent;
    private SignatureElement m_Signature;

    public MemberRefInfo(MetaDataScope scope, uint token, ModuleInfo module)
      : base(scope, token, module) {
      m_Row = (MetaDataMemberRefRow)Scope.FindRowByToken(Token);
    }

    /// <summary>
    /// TypeDef, TypeRef and TypeSpec parents resolve to types, and a ModuleRef parent resolves to a
    /// module reference. A MethodDef parent throws MetaDataException, and any other kind leaves the
    /// parent null.
    /// </summary>
    private void LoadParent() {
      switch (MetaDataToken.TypeFromToken(m_Row.Parent)) {
        case CorTokenType.mdtTypeDef:
        case CorTokenType.mdtTypeRef:
        case CorTokenType.mdtTypeSpec:
          m_Parent = Module.GetType(m_Row.Parent);
          break;
        case CorTokenType.mdtMethodDef:
          throw new MetaDataException("MethodDef tokens not understood as parent of MemberRef.");
        case CorTokenType.mdtModuleRef:
          m_Parent = Module.GetModuleReference(m_Row.Parent);
          break;
      }
    }

    private void LoadSignature() {
      if (m_Signature != null)
        return;
      SignatureParser parser = SignatureParser.New(m_Row.Blob);
      m_Signature = parser.ReadMemberRefSig(this);
      SignatureParser.Release(parser);
    }
    /// <summary>
    /// The signature is counted only if it has already been parsed, so measuring memory never
    /// forces a parse.
    /// </summary>
    internal override int GetTotalMemory() {
      int result = base.GetTotalMemory();
      if (m_Signature != null)
        result += m_Signature.GetTotalMemory();

      return result;
    }

    internal SignatureElement Signature {
      get {
        if (m_Signature == null)
          LoadSignature();
        return m_Signature;
      }
    }

    /// <summary>
    /// Field signatures get " : " between the name and the type; other signature kinds are appended
    /// straight after the name.
    /// </summary>
    public override void BuildDisplayText(StringBuilder builder, DisplayTextOptions options) {
      builder.Append(m_Row.Name);
      if (Signature is FieldSig)
        builder.Append(" : ");
      ((IDisplayableItem)Signature).BuildDisplayText(builder, options);
    }

    public override string Name {
      get {
        return m_Row.Name;
      }
    }

    public IMetaDataInfo Parent {
      get {
        if (m_Parent == null) {
          LoadParent();
        }
        return m_Parent;
      }
    }
  }
}
