/*
 * Base for members declared on a type. It keeps the declaring TypeInfo, takes the module from that
 * type, and exposes the type both internally as TypeInfo and through IMemberInfo.
 */
using System;
using DevExpress.ZenmeRix.MetaData.Interop;
using DevExpress.ZenmeRix.MetaData.Internal.Rows;
using DevExpress.ZenmeRix.MetaData.Internal.Signatures;

namespace DevExpress.ZenmeRix.MetaData.Internal.Info {
  internal abstract class MemberInfo : ModuleItem, IMemberInfo {
    private TypeInfo m_ParentType;

    public MemberInfo(MetaDataScope scope, uint token, TypeInfo type)
      : base(scope, token, type.Module) {
      if (type == null)
        throw new ArgumentNullException("type");
      m_ParentType = type;
    }
    public MemberInfo(MetaDataScope scope, MetaDataTableRow row, TypeInfo type)
      : base(scope, row, type.Module) {
      if (type == null)
        throw new ArgumentNullException("type");
      m_ParentType = type;
    }

    internal TypeInfo ParentType {
      get {
        return m_ParentType;
      }
    }
    ITypeInfo IMemberInfo.ParentType {
      get {
        return m_ParentType;
      }
    }
    /// <summary>
    /// Subclasses return a wrapper over the same row attached to the given declaring type.
    /// </summary>
    internal abstract MemberInfo Clone(TypeInfo type);
  }
}
