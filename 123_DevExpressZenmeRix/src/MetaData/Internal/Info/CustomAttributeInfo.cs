/*
 * Describes one custom attribute row from a metadata scope, finding the attribute's type from the
 * row's constructor token and deriving a display name from it. The constructor fetches the row
 * once. Type and Name are computed on first read and cached in fields. Name falls back to the
 * type's full name when the row carries none.
 */
using System;
using System.Text;
using DevExpress.ZenmeRix.MetaData.Interop;
using DevExpress.ZenmeRix.MetaData.Internal.Rows;
using DevExpress.ZenmeRix.MetaData.Internal.Signatures;

namespace DevExpress.ZenmeRix.MetaData.Internal.Info {
  internal class CustomAttributeInfo : RowBasedInfo, ICustomAttributeInfo {
    private MetaDataCustomAttributeRow m_Row;
    private TypeInfo m_Type;

    public CustomAttributeInfo(MetaDataScope scope, uint token)
      : base(scope, token) {
      m_Row = (MetaDataCustomAttributeRow)Scope.FindRowByToken(token);
    }

    /// <summary>
    /// The row's Type token names the attribute constructor, either a MethodDef or a MemberRef row,
    /// and that row's Parent token is resolved to the declaring type. If the row can't be found,
    /// m_Type stays null, so the next read of Type tries again. Any other token kind throws
    /// MetaDataException.
    /// </summary>
    private void LoadType() {
      uint type = m_Row.Type;
      switch (MetaDataToken.TypeFromToken(type)) {
        case CorTokenType.mdtMethodDef:
          MetaDataMethodDefRow methodRow = Scope.FindRowByToken(type) as MetaDataMethodDefRow;
          if (methodRow == null)
            break;
          uint parentToken = methodRow.Parent;
          m_Type = Scope.Module.GetType(parentToken);
          break;
        case CorTokenType.mdtMemberRef:
          MetaDataMemberRefRow memberRow = Scope.FindRowByToken(type) as MetaDataMemberRefRow;
          if (memberRow == null)
            break;
          uint parentToken2 = memberRow.Parent;
          m_Type = Scope.Module.GetType(parentToken2);
          break;
        default:
          throw new MetaDataException("Invalid custom attribute type.");
      }
    }

    private string _FullName;
    public override string Name {
      get {
        if (_FullName != null)
          return _FullName;
        string FullName = m_Row.FullName;
        if (FullName != null)
          _FullName = FullName;
        else {
          // With no row name and no resolvable type, null is returned and nothing is cached.
          if (Type == null)
            return null;
          _FullName = Type.FullName;
        }
        return _FullName;
      }
    } //Property Name

    public TypeInfo Type {
      get {
        if (m_Type == null) {
          LoadType();
        }
        return m_Type;
      }
    }
    ITypeInfo ICustomAttributeInfo.Type {
      get {
        return Type;
      }
    }

    public override void BuildDisplayText(StringBuilder builder, DisplayTextOptions options) {
      builder.Append(Name);
    }
  }
}
