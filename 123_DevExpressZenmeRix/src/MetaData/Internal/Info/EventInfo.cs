/*
 * Wraps an event row of a declaring type, resolving its handler type and its add, remove and fire
 * accessor methods on demand and caching each one found. Accessors are looked up among the
 * declaring type's methods by the token stored in the row. A nil token means the accessor is
 * absent, and its property stays null. Static-ness and visibility are derived from whichever
 * accessors exist rather than from the row itself.
 */
using System;
using System.Text;
using DevExpress.ZenmeRix.MetaData.Internal.Rows;
using DevExpress.ZenmeRix.MetaData.Internal.Signatures;
using DevExpress.ZenmeRix.MetaData.Interop;
namespace DevExpress.ZenmeRix.MetaData.Internal.Info {
  internal class EventInfo : MemberInfo, IEventInfo {
    private MetaDataEventRow m_Row;
    private IMethodInfo m_AddMethod;
    private IMethodInfo m_RemoveMethod;
    private IMethodInfo m_FireMethod;
    private ITypeInfo m_Type;

    public EventInfo(MetaDataScope scope, uint token, TypeInfo type)
      : base(scope, token, type) {
      m_Row = (MetaDataEventRow)Scope.FindRowByToken(this.Token);
    }
    public EventInfo(MetaDataScope scope, MetaDataTableRow row, TypeInfo type)
      : base(scope, row, type) {
      m_Row = (MetaDataEventRow)row;
    }

    private void LoadAddMethod() {
      if (MetaDataToken.IsNilToken(m_Row.AddMethod))
        return;
      m_AddMethod = ParentType.GetMethod(m_Row.AddMethod);
    }
    private void LoadRemoveMethod() {
      if (MetaDataToken.IsNilToken(m_Row.RemoveMethod))
        return;
      m_RemoveMethod = ParentType.GetMethod(m_Row.RemoveMethod);
    }
    private void LoadFireMethod() {
      if (MetaDataToken.IsNilToken(m_Row.FireMethod))
        return;
      m_FireMethod = ParentType.GetMethod(m_Row.FireMethod);
    }
    /// <summary>
    /// The row's Type token is resolved through the module, with the declaring type passed along as
    /// context.
    /// </summary>
    private void LoadType() {
      m_Type = Module.GetType(m_Row.Type, ParentType);
    }

    public override string Name {
      get {
        return m_Row.Name;
      }
    }
    public ITypeInfo Type {
      get {
        if (m_Type == null) {
          LoadType();
        }
        return m_Type;
      }
    }
    /// <summary>
    /// A lookup that finds no method leaves the field null, so later reads repeat the search; the
    /// remove and fire properties below behave the same way.
    /// </summary>
    public IMethodInfo AddMethod {
      get {
        if (m_AddMethod == null && !MetaDataToken.IsNilToken(m_Row.AddMethod))
          LoadAddMethod();
        return m_AddMethod;
      }
    }
    public IMethodInfo RemoveMethod {
      get {
        if (m_RemoveMethod == null && !MetaDataToken.IsNilToken(m_Row.RemoveMethod))
          LoadRemoveMethod();
        return m_RemoveMethod;
      }
    }
    public IMethodInfo FireMethod {
      get {
        if (m_FireMethod == null && !MetaDataToken.IsNilToken(m_Row.FireMethod))
          LoadFireMethod();
        return m_FireMethod;
      }
    }

    /// <summary>
    /// True if either the add or the remove accessor is static; the fire accessor is not consulted.
    /// </summary>
    public bool IsStatic {
      get {
        return ((AddMethod != null && AddMethod.IsStatic) || (RemoveMethod != null && RemoveMethod.IsStatic));
      }
    }

    /// <summary>
    /// Takes the visibility of the first accessor present, in the order add, remove, fire; an event
    /// with none of them reports NotReferenceable.
    /// </summary>
    public Visibility Visibility {
      get {
        if (AddMethod != null)
          return AddMethod.Visibility;
        if (RemoveMethod != null)
          return RemoveMethod.Visibility;
        if (FireMethod != null)
          return FireMethod.Visibility;
        return Visibility.NotReferenceable;
      }
    }

    public override void BuildDisplayText(StringBuilder builder, DisplayTextOptions options) {
      builder.Append(m_Row.Name);
      builder.Append(" : ");
      ((IDisplayableItem)Type).BuildDisplayText(builder, options);
    }

    /// <summary>
    /// Builds a new wrapper over the same row bound to another declaring type, so accessor and type
    /// lookups run against that type instead.
    /// </summary>
    internal override MemberInfo Clone(TypeInfo type) {
      return new EventInfo(Scope, (MetaDataTableRow)m_Row, type);
    }
  }
}
