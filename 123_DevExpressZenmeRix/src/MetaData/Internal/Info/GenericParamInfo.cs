/*
 * Presents a generic parameter row as a type, so it can stand wherever a TypeInfo is expected. It
 * carries only a name, a position and an owner. Every member query returns null, false or an empty
 * array from MemoryHelper, and the type-shape flags report false except HasGenericParameters and
 * IsGenericParameter. The owner, a type or a method, is resolved on first request. Display text is
 * either the parameter name or the positional !n or !!n form, depending on the options.
 */
using System;
using System.Text;
using DevExpress.ZenmeRix.MetaData.Internal.Rows;
using DevExpress.ZenmeRix.MetaData.Interop;
namespace DevExpress.ZenmeRix.MetaData.Internal.Info {
  internal class GenericParamInfo : TypeInfo {
    private MetaDataGenericParamRow m_Row;
    private IMetaDataInfo m_Owner;

    public GenericParamInfo(MetaDataScope scope, uint token, ModuleInfo module)
      : base(scope, token, module) {
      m_Row = (MetaDataGenericParamRow)Scope.FindRowByToken(Token);
    }

    /// <summary>
    /// A TypeDef owner is resolved directly. A MethodDef owner needs its row's Parent type first,
    /// and the method is then found among that type's methods by token. Other token kinds, or a
    /// missing method row, leave m_Owner null, so Owner retries on every read.
    /// </summary>
    private void LoadOwner() {
      uint ownerToken = m_Row.Owner;
      switch (MetaDataToken.TypeFromToken(ownerToken)) {
        case CorTokenType.mdtTypeDef:
          m_Owner = Module.GetType(ownerToken);
          break;
        case CorTokenType.mdtMethodDef:
          MetaDataMethodDefRow methodRow = Scope.FindRowByToken(ownerToken) as MetaDataMethodDefRow;
          if (methodRow == null)
            break;
          uint parentToken = methodRow.Parent;
          TypeInfo owner = Module.GetType(parentToken);
          m_Owner = owner.GetMethod(ownerToken);
          break;
      }
    }

    internal IMetaDataInfo Owner {
      get {
        if (m_Owner == null) {
          LoadOwner();
        }
        return m_Owner;
      }
    }

    public override void BuildDisplayText(StringBuilder builder, DisplayTextOptions options) {
      // With UseGenericParameterNames set, the declared name is written. Otherwise the owner kind
      // picks the prefix: index 1 on a type prints !1, and on a method prints !!1. An owner of any
      // other kind writes nothing.
      if ((options & DisplayTextOptions.UseGenericParameterNames) == DisplayTextOptions.UseGenericParameterNames) {
        builder.Append(m_Row.Name);
        return;
      }
      switch (MetaDataToken.TypeFromToken(m_Row.Owner)) {
        case CorTokenType.mdtTypeDef:
          builder.Append('!');
          builder.Append(m_Row.Index);
          break;
        case CorTokenType.mdtMethodDef:
          builder.Append("!!");
          builder.Append(m_Row.Index);
          break;
      }
    }

    /// <summary>
    /// A generic parameter declares no members here, so this and every other Find override reports
    /// no match.
    /// </summary>
    public override IEventInfo FindEvent(EventPredicate predicate) {
      return null;
    }

    public override IEventInfo[] FindAllEvents(EventPredicate predicate) {
      return MemoryHelper.EmptyEventArray;
    }

    public override IEventInfo FindLastEvent(EventPredicate predicate) {
      return null;
    }

    public override IFieldInfo FindField(FieldPredicate predicate) {
      return null;
    }

    public override IFieldInfo[] FindAllFields(FieldPredicate predicate) {
      return MemoryHelper.EmptyFieldArray;
    }

    public override IFieldInfo FindLastField(FieldPredicate predicate) {
      return null;
    }

    public override IMethodInfo FindMethod(MethodPredicate predicate) {
      return null;
    }

    public override IMethodInfo[] FindAllMethods(MethodPredicate predicate) {
      return MemoryHelper.EmptyMethodArray;
    }

    public override IMethodInfo FindLastMethod(MethodPredicate predicate) {
      return null;
    }

    public override IPropertyInfo FindProperty(PropertyPredicate predicate) {
      return null;
    }

    public override IPropertyInfo[] FindAllProperties(PropertyPredicate predicate) {
      return MemoryHelper.EmptyPropertyArray;
    }

    public override IPropertyInfo FindLastProperty(PropertyPredicate predicate) {
      return null;
    }

    /// <summary>
    /// Attribute, interface and subclass queries likewise come back empty or false.
    /// </summary>
    public override ICustomAttributeInfo[] GetCustomAttributes(bool inherited) {
      return MemoryHelper.EmptyCustomAttributeArray;
    }

    public override bool IsDefined(string attribute, bool inherited) {
      return false;
    }

    public override ITypeInfo GetGenericArgument(int index) {
      return null;
    }

    public override ITypeInfo[] GetInterfaces() {
      return MemoryHelper.EmptyTypeArray;
    }

    public override bool IsSubclassOf(string typeName) {
      return false;
    }

    public override ITypeInfo GenericDefinition {
      get {
        return null;
      }
    }

    public override bool IsGeneric {
      get {
        return false;
      }
    }

    public override bool IsGenericDefinition {
      get {
        return false;
      }
    }

    /// <summary>
    /// Reported as true, while IsGeneric and IsGenericDefinition both report false.
    /// </summary>
    public override bool HasGenericParameters {
      get {
        return true;
      }
    }

    public override ITypeInfo[] GenericArguments {
      get {
        return MemoryHelper.EmptyTypeArray;
      }
    }

    public override string Name {
      get {
        return m_Row.Name;
      }
    }

    /// <summary>
    /// Namespace and FullName are empty, while Name and FullyQualifiedName both give the declared
    /// parameter name.
    /// </summary>
    public override string Namespace {
      get {
        return string.Empty;
      }
    }

    public override string FullName {
      get {
        return string.Empty;
      }
    }

    public override string FullyQualifiedName {
      get {
        return m_Row.Name;
      }
    }

    /// <summary>
    /// There is no base type, no declaring type and no element type; each is null.
    /// </summary>
    public override ITypeInfo BaseType {
      get {
        return null;
      }
    }

    public override ITypeInfo[] Interfaces {
      get {
        return MemoryHelper.EmptyTypeArray;
      }
    }

    public override bool IsNested {
      get {
        return false;
      }
    }

    public override ITypeInfo ParentType {
      get {
        return null;
      }
    }

    public override string NestedName {
      get {
        return string.Empty;
      }
    }

    /// <summary>
    /// Fixed at NotReferenceable; no flags are read from the row.
    /// </summary>
    public override Visibility Visibility {
      get {
        return Visibility.NotReferenceable;
      }
    }

    public override bool IsArray {
      get {
        return false;
      }
    }

    public override bool IsByRef {
      get {
        return false;
      }
    }

    public override bool IsPointer {
      get {
        return false;
      }
    }

    public override bool HasElementType {
      get {
        return false;
      }
    }

    public override ITypeInfo ElementType {
      get {
        return null;
      }
    }

    public override bool IsClass {
      get {
        return false;
      }
    }

    public override bool IsDelegate {
      get {
        return false;
      }
    }

    public override bool IsEnum {
      get {
        return false;
      }
    }

    public override bool IsInterface {
      get {
        return false;
      }
    }

    public override bool IsValueType {
      get {
        return false;
      }
    }

    public override bool IsVBModule {
      get {
        return false;
      }
    }

    public override bool IsAbstract {
      get {
        return false;
      }
    }

    public override bool IsSealed {
      get {
        return false;
      }
    }

    /// <summary>
    /// The member lists come from MemoryHelper's empty-array fields, matching the results of the
    /// Find overrides.
    /// </summary>
    public override IFieldInfo[] Fields {
      get {
        return MemoryHelper.EmptyFieldArray;
      }
    }

    public override IMethodInfo[] Methods {
      get {
        return MemoryHelper.EmptyMethodArray;
      }
    }

    public override IPropertyInfo[] Properties {
      get {
        return MemoryHelper.EmptyPropertyArray;
      }
    }

    public override IEventInfo[] Events {
      get {
        return MemoryHelper.EmptyEventArray;
      }
    }

    /// <summary>
    /// Paired with GenericParameterIndex, which converts the row's unsigned Index to int. This is
    /// the same position used by the !n and !!n display form.
    /// </summary>
    public override bool IsGenericParameter {
      get {
        return true;
      }
    }

    public override int GenericParameterIndex {
      get {
        return (int)m_Row.Index;
      }
    }

    public override bool DeclaresExtensionMethods {
      get {
        return false;
      }
    }
  }
}
