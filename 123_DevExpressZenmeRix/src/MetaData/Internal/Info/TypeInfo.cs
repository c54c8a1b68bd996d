/*
 * Abstract base for type descriptions in a metadata scope, declaring the type, member and generic
 * queries that each concrete class answers in its own way. It also offers token lookups over the
 * member arrays and a factory that picks the concrete class from a token's table kind. Subclasses
 * supply the member arrays, and the lookup helpers only scan them.
 */
using System;
using DevExpress.ZenmeRix.MetaData.Internal.Rows;
using DevExpress.ZenmeRix.MetaData.Internal.Signatures;
using DevExpress.ZenmeRix.MetaData.Interop;
namespace DevExpress.ZenmeRix.MetaData.Internal.Info {
  internal abstract class TypeInfo : ModuleItem, ITypeInfo, IGenericResolver {
    public TypeInfo(MetaDataScope scope, uint token, ModuleInfo module)
      : base(scope, token, module) {
    }
    public TypeInfo(MetaDataScope scope, MetaDataTableRow row, ModuleInfo module)
      : base(scope, row, module) {
    }

    /// <summary>
    /// Scans Fields linearly, comparing tokens. The first match wins, and null means the token is
    /// not a field of this type. Each element is cast to FieldInfo, so the array must hold only
    /// that class. The three lookups below follow the same pattern over methods, properties and
    /// events.
    /// </summary>
    internal FieldInfo GetField(uint token) {
      foreach (FieldInfo field in Fields) {
        if (field.Token == token) {
          return field;
        }
      }
      return null;
    }
    internal MethodInfo GetMethod(uint token) {
      foreach (MethodInfo method in Methods) {
        if (method.Token == token) {
          return method;
        }
      }
      return null;
    }
    internal PropertyInfo GetProperty(uint token) {
      foreach (PropertyInfo prop in Properties) {
        if (prop.Token == token) {
          return prop;
        }
      }
      return null;
    }
    internal EventInfo GetEvent(uint token) {
      foreach (EventInfo evt in Events) {
        if (evt.Token == token) {
          return evt;
        }
      }
      return null;
    }

    #region IAttributeSupporter Members implementation

    /// <summary>
    /// Attribute queries take an inherited flag; how it is honoured is left to each subclass.
    /// </summary>
    public abstract ICustomAttributeInfo[] GetCustomAttributes(bool inherited);

    public abstract bool IsDefined(string attribute, bool inherited);

    #endregion

    #region IGenericsSupporter Members implementation

    public abstract ITypeInfo GenericDefinition {
      get;
    }

    public abstract bool IsGeneric {
      get;
    }

    public abstract bool IsGenericDefinition {
      get;
    }

    public abstract bool HasGenericParameters {
      get;
    }

    public abstract ITypeInfo[] GenericArguments {
      get;
    }

    #endregion

    #region IMemberInfoSupplier Members implementation

    public abstract IEventInfo FindEvent(EventPredicate predicate);

    public abstract IEventInfo[] FindAllEvents(EventPredicate predicate);

    public abstract IEventInfo FindLastEvent(EventPredicate predicate);

    public abstract IFieldInfo FindField(FieldPredicate predicate);

    public abstract IFieldInfo[] FindAllFields(FieldPredicate predicate);

    public abstract IFieldInfo FindLastField(FieldPredicate predicate);

    public abstract IMethodInfo FindMethod(MethodPredicate predicate);

    public abstract IMethodInfo[] FindAllMethods(MethodPredicate predicate);

    public abstract IMethodInfo FindLastMethod(MethodPredicate predicate);

    public abstract IPropertyInfo FindProperty(PropertyPredicate predicate);

    public abstract IPropertyInfo[] FindAllProperties(PropertyPredicate predicate);

    public abstract IPropertyInfo FindLastProperty(PropertyPredicate predicate);

    #endregion

    #region ITypeInfoSupplier Members implementation

    public abstract ITypeInfo[] GetInterfaces();

    public abstract bool IsSubclassOf(string typeName);

    public abstract string Namespace {
      get;
    }

    public abstract string FullName {
      get;
    }

    public abstract ITypeInfo BaseType {
      get;
    }

    public abstract ITypeInfo[] Interfaces {
      get;
    }

    public abstract string FullyQualifiedName {
      get;
    }

    public abstract bool IsNested {
      get;
    }

    public abstract ITypeInfo ParentType {
      get;
    }

    public abstract string NestedName {
      get;
    }

    public abstract Visibility Visibility {
      get;
    }

    public abstract bool IsArray {
      get;
    }

    public abstract bool IsByRef {
      get;
    }

    public abstract bool IsPointer {
      get;
    }

    public abstract bool HasElementType {
      get;
    }

    public abstract ITypeInfo ElementType {
      get;
    }

    public abstract bool IsClass {
      get;
    }

    public abstract bool IsDelegate {
      get;
    }

    public abstract bool IsEnum {
      get;
    }

    public abstract bool IsInterface {
      get;
    }

    public abstract bool IsValueType {
      get;
    }

    public abstract bool IsVBModule {
      get;
    }

    public abstract bool IsAbstract {
      get;
    }

    public abstract bool IsSealed {
      get;
    }

    /// <summary>
    /// These arrays are what GetField, GetMethod, GetProperty and GetEvent scan.
    /// </summary>
    public abstract IFieldInfo[] Fields {
      get;
    }

    public abstract IMethodInfo[] Methods {
      get;
    }

    public abstract IPropertyInfo[] Properties {
      get;
    }

    public abstract IEventInfo[] Events {
      get;
    }

    #endregion

    #region IGenericResolver Members implementation

    /// <summary>
    /// In GenericParamInfo, IsGenericParameter is true and GenericParameterIndex returns the row's
    /// position, while GetGenericArgument returns null.
    /// </summary>
    public abstract bool IsGenericParameter {
      get;
    }

    public abstract int GenericParameterIndex {
      get;
    }

    public abstract bool DeclaresExtensionMethods {
      get;
    }

    public abstract ITypeInfo GetGenericArgument(int index);

    #endregion

    /// <summary>
    /// Chooses the concrete class by the token's table kind and rejects a nil token with
    /// ArgumentException.
    /// </summary>
    public static TypeInfo New(MetaDataScope scope, uint token, ModuleInfo module) {
      if (MetaDataToken.IsNilToken(token))
        throw new ArgumentException("Argument cannot be a nil token.", "token");
      CorTokenType tokenType = MetaDataToken.TypeFromToken(token);
      switch (tokenType) {
        case CorTokenType.mdtTypeDef:
          // TypeDef rows get TypeDefInfo1 when the static ScopeManager.FrameworkVersion.Major is
          // 1, and TypeDefInfo2 for any other major version. The choice therefore depends on that
          // shared setting, not on the scope passed in.
          switch (ScopeManager.FrameworkVersion.Major) {
            case 1:
              return new TypeDefInfo1(scope, token, module);
            default:
              return new TypeDefInfo2(scope, token, module);
          }
        case CorTokenType.mdtTypeRef:
          return new TypeRefInfo(scope, token, module);
        case CorTokenType.mdtTypeSpec:
          return new TypeSpecInfo(scope, token, module);
      }
      // Any other token kind ends here. The token is printed as eight lowercase hex digits, so
      // 0x1234 appears as 0x00001234.
      throw new MetaDataException("0x{0} is not a mdtTypeDef, mdtTypeRef or mdtTypeSpec token.", token.ToString("x8"));
    }
  }
}
