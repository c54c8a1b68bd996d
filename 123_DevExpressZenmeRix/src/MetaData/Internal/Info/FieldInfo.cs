/*
 * Wraps a field row, exposing its flags as properties, decoding its signature blob on first use
 * and asking the scope for a constant value at most once. Type is read from the parsed signature.
 * Display text is the name followed by " : " and the signature's own text.
 */
using System;
using System.Text;
using DevExpress.ZenmeRix.MetaData.Interop;
using DevExpress.ZenmeRix.MetaData.Internal.Rows;
using DevExpress.ZenmeRix.MetaData.Internal.Signatures;
using DevExpress.ZenmeRix.MetaData.Signatures;

namespace DevExpress.ZenmeRix.MetaData.Internal.Info {
  internal class FieldInfo : MemberInfo, IFieldInfo {
    MetaDataFieldRow m_Row;
    FieldSig m_Signature;

    public FieldInfo(MetaDataScope scope, uint token, TypeInfo type)
      : base(scope, token, type) {
      m_Row = (MetaDataFieldRow)Scope.FindRowByToken(Token);
    }
    public FieldInfo(MetaDataScope scope, MetaDataTableRow row, TypeInfo type)
      : base(scope, row, type) {
      m_Row = (MetaDataFieldRow)row;
    }

    /// <summary>
    /// A parser is taken from SignatureParser.New over the row's blob and handed back through
    /// SignatureParser.Release after the field signature is read.
    /// </summary>
    private void LoadSignature() {
      if (m_Signature != null)
        return;
      SignatureParser parser = SignatureParser.New(m_Row.Blob);
      m_Signature = parser.ReadFieldSig(this);
      SignatureParser.Release(parser);
    }

    public FieldSig Signature {
      get {
        if (m_Signature == null)
          LoadSignature();
        return m_Signature;
      }
    }

    public override string Name {
      get {
        return m_Row.Name;
      }
    }

    public ITypeInfo Type {
      get {
        return Signature.Type;
      }
    }

    public override void BuildDisplayText(StringBuilder builder, DisplayTextOptions options) {
      builder.Append(Name);
      builder.Append(" : ");
      ((IDisplayableItem)Signature).BuildDisplayText(builder, options);
    }

    /// <summary>
    /// The copy shares this row but is attached to the given declaring type.
    /// </summary>
    internal override MemberInfo Clone(TypeInfo type) {
      return new FieldInfo(Scope, (MetaDataTableRow)m_Row, type);
    }

    public Visibility Visibility {
      get {
        return CorFieldAttr.GetVisibility(m_Row.Flags);
      }
    }
    public bool IsInitOnly {
      get {
        return CorFieldAttr.IsFdInitOnly(m_Row.Flags);
      }
    }
    public bool IsLiteral {
      get {
        return CorFieldAttr.IsFdLiteral(m_Row.Flags);
      }
    }
    public bool IsNotSerialized {
      get {
        return CorFieldAttr.IsFdNotSerialized(m_Row.Flags);
      }
    }
    public bool IsStatic {
      get {
        return CorFieldAttr.IsFdStatic(m_Row.Flags);
      }
    }
  
    IFieldSignature IFieldInfo.Signature {
      get {
        return Signature;
      }
    }
    /// <summary>
    /// Stays null until SetConstProps runs and is true or false afterwards, which is why IsConst
    /// and Value both check HasValue before reading.
    /// </summary>
    private bool? _IsConst = null;
    private object _Value;
    /// <summary>
    /// The scope is asked for a constant using the row's ID. A null answer marks the field as not
    /// constant and leaves _Value null; otherwise the value is stored. Either way the answer is
    /// cached, so the lookup runs once per instance.
    /// </summary>
    private void SetConstProps() {
      int token = m_Row.ID;
      object ConstValue = Scope.GetConstFieldValue(token);
      if (ConstValue == null) {
        _IsConst = false;
        return;
      }
      _IsConst = true;
      _Value = ConstValue;
    }
    public bool IsConst {
      get {
        if (!_IsConst.HasValue)
          SetConstProps();
        return _IsConst.Value;
      }
    }
    public object Value {
      get {
        if (!_IsConst.HasValue)
          SetConstProps();
        return _Value;
      }
    }
  }
}
