/*
 * Presents a type defined in the current metadata scope, reading its names, flags, base type and
 * interfaces from its TypeDef row through the scope and resolving referenced type tokens through
 * the module. Fields and methods come from the TypeDef row's own list ranges, properties and
 * events from the PropertyMap and EventMap tables, and each list is filtered and then cached on
 * first access. The base type and interfaces are cached the same way. IsSubclassOf, GetInterfaces
 * and the inherited attribute queries walk the base chain again on every call. Every generic
 * member answers as for a non-generic type.
 */
using System;
using System.Collections.Generic;
using System.Text;
using DevExpress.ZenmeRix.AssemblyParser;
using DevExpress.ZenmeRix.MetaData.Interop;
using DevExpress.ZenmeRix.MetaData.Internal.Rows;

namespace DevExpress.ZenmeRix.MetaData.Internal.Info {
	/// <summary>
	/// A type defined in the scope (a TypeDef row) as metadata without generics has it: its
	/// members are the rows its field and method lists and its property and event maps give,
	/// less those the scope hides. TypeDefInfo2 adds the generic parameters.
	/// </summary>
	internal class TypeDefInfo1 : TypeInfo {
		const string STR_ExtensionAttribute = "System.Runtime.CompilerServices.ExtensionAttribute";
		const string STR_StandardModuleAttribute = "Microsoft.VisualBasic.CompilerServices.StandardModuleAttribute";
		MetaDataTypeDefRow m_Row;
		bool m_BaseTypeLoaded;
		ITypeInfo m_BaseType;
		ITypeInfo[] m_Interfaces;
		IFieldInfo[] m_Fields;
		IMethodInfo[] m_Methods;
		IPropertyInfo[] m_Properties;
		IEventInfo[] m_Events;

		public TypeDefInfo1(MetaDataScope scope, uint token, ModuleInfo module)
			: base(scope, token, module) {
			// The row is found once by token and every later member reads from it; the cast
			// requires the token to be a TypeDef token.
			m_Row = (MetaDataTypeDefRow)Scope.FindRowByToken(token);
		}

		/// <summary>
		/// The row's position in the TypeDef table, which the scope's range, interface and
		/// enclosing-type lookups take instead of the token.
		/// </summary>
		int RowID {
			get { return m_Row.ID; }
		}
		/// <summary>
		/// Only the immediate base type is compared by full name, so a type two steps away from
		/// System.Enum or System.MulticastDelegate does not match.
		/// </summary>
		bool DerivesDirectlyFrom(string typeName) {
			return BaseType != null && BaseType.FullName == typeName;
		}

		public override string Name {
			get { return m_Row.Name; }
		}
		public override string Namespace {
			// For nested types the enclosing type's namespace is used, recursing through each
			// level of nesting.
			get { return IsNested ? ParentType.Namespace : m_Row.Namespace; }
		}
		/// <summary>
		/// Namespace and name; a nested type follows its enclosing type's full name after a '+'.
		/// </summary>
		public override string FullName {
			get { return Scope.GetTypeFullName(Token); }
		}
		public override string FullyQualifiedName {
			// Without an assembly the full name stands alone; otherwise the assembly's full name
			// follows after a comma and a space.
			get { return Assembly == null ? FullName : FullName + ", " + Assembly.FullName; }
		}
		public override void BuildDisplayText(StringBuilder builder, DisplayTextOptions options) {
			// QualifyNames adds the assembly's simple name in brackets, giving [A]N.T together
			// with FullNames, or [A]T without it.
			if((options & DisplayTextOptions.QualifyNames) == DisplayTextOptions.QualifyNames && Assembly != null)
				builder.Append('[').Append(Assembly.Name).Append(']');
			builder.Append((options & DisplayTextOptions.FullNames) == DisplayTextOptions.FullNames ? FullName : Name);
		}
		/// <summary>
		/// Null for interfaces and System.Object, whose rows extend nothing.
		/// </summary>
		public override ITypeInfo BaseType {
			get {
				// A separate loaded flag is needed because null is a valid cached result for a
				// type that extends nothing; testing the field for null would resolve such rows
				// again on every call.
				if(!m_BaseTypeLoaded) {
					uint extends = m_Row.Extends;
					if(!MetaDataToken.IsNilToken(extends))
						m_BaseType = Module.GetType(extends, this);
					m_BaseTypeLoaded = true;
				}
				return m_BaseType;
			}
		}
		/// <summary>
		/// The interfaces this type's InterfaceImpl rows name.
		/// </summary>
		public override ITypeInfo[] Interfaces {
			get {
				if(m_Interfaces == null) {
					List<uint> tokens = Scope.GetInterfaces(RowID);
					m_Interfaces = new ITypeInfo[tokens.Count];
					for(int i = 0; i < tokens.Count; i++)
						m_Interfaces[i] = Module.GetType(tokens[i], this);
				}
				return m_Interfaces;
			}
		}
		/// <summary>
		/// Every interface the type implements: its own, those they extend, and its base types',
		/// each once.
		/// </summary>
		public override ITypeInfo[] GetInterfaces() {
			// Candidates come in order: the direct interfaces, then each one's full interface set,
			// then the base type's set. Duplicates are dropped by full name and the first one seen
			// is kept, so for IA and IB where IB extends IA, the candidates IA, IB, IA give IA,
			// IB.
			List<ITypeInfo> result = new List<ITypeInfo>();
			List<string> names = new List<string>();
			List<ITypeInfo> candidates = new List<ITypeInfo>(Interfaces);
			foreach(ITypeInfo type in Interfaces)
				candidates.AddRange(type.GetInterfaces());
			if(BaseType != null)
				candidates.AddRange(BaseType.GetInterfaces());
			foreach(ITypeInfo type in candidates) {
				if(names.Contains(type.FullName))
					continue;
				names.Add(type.FullName);
				result.Add(type);
			}
			return result.ToArray();
		}
		public override bool IsSubclassOf(string typeName) {
			// The walk starts at the base type, so a type is never its own subclass; it compares
			// full names and stops at the first type with no base.
			for(ITypeInfo type = BaseType; type != null; type = type.BaseType) {
				if(type.FullName == typeName)
					return true;
			}
			return false;
		}
		public override bool IsNested {
			get { return CorTypeAttr.IsTdNested(m_Row.Flags); }
		}
		public override ITypeInfo ParentType {
			// The enclosing type is looked up again on every access; non-nested types have no
			// parent.
			get { return IsNested ? Module.GetType(Scope.GetEnclosingType(RowID)) : null; }
		}
		public override string NestedName {
			get { return Name; }
		}
		public override Visibility Visibility {
			get { return CorTypeAttr.GetVisibility(m_Row.Flags); }
		}
		public override bool IsArray {
			get { return false; }
		}
		public override bool IsByRef {
			get { return false; }
		}
		public override bool IsPointer {
			get { return false; }
		}
		public override bool HasElementType {
			get { return false; }
		}
		public override ITypeInfo ElementType {
			get { return null; }
		}
		public override bool IsClass {
			// Whatever is neither an interface nor a value type counts as a class, including
			// delegates and System.Enum itself.
			get { return !IsInterface && !IsValueType; }
		}
		public override bool IsDelegate {
			get { return DerivesDirectlyFrom("System.MulticastDelegate"); }
		}
		public override bool IsEnum {
			get { return DerivesDirectlyFrom("System.Enum"); }
		}
		/// <summary>
		/// Structures derive from System.ValueType and enumerations from System.Enum, which itself
		/// derives from System.ValueType but is a class.
		/// </summary>
		public override bool IsValueType {
			// For struct S deriving from System.ValueType the second test is true; for System.Enum
			// itself it is false; for an enum E the first test is true.
			get { return IsEnum || (DerivesDirectlyFrom("System.ValueType") && FullName != "System.Enum"); }
		}
		public override bool IsInterface {
			get { return CorTypeAttr.IsTdInterface(m_Row.Flags); }
		}
		public override bool IsVBModule {
			get { return IsDefined(STR_StandardModuleAttribute, false); }
		}
		public override bool IsAbstract {
			get { return CorTypeAttr.IsTdAbstract(m_Row.Flags); }
		}
		public override bool IsSealed {
			get { return CorTypeAttr.IsTdSealed(m_Row.Flags); }
		}
		public override bool DeclaresExtensionMethods {
			get { return IsDefined(STR_ExtensionAttribute, false); }
		}

		public override IFieldInfo[] Fields {
			get {
				if(m_Fields == null) {
					List<IFieldInfo> fields = new List<IFieldInfo>();
					int first, last;
					// The loop takes first and last as inclusive row IDs, so a type with no fields
					// needs last below first.
					Scope.GetRange(TableType.TypeDef, RowID, TableType.Field, out first, out last);
					for(int id = first; id <= last; id++) {
						MetaDataFieldRow row = (MetaDataFieldRow)Scope.GetTable(TableType.Field).GetRow(id);
						// Rows the scope hides are skipped, so positions in the cached array need
						// not match row IDs.
						if(Scope.IsVisible(row))
							fields.Add(new FieldInfo(Scope, row, this));
					}
					m_Fields = fields.ToArray();
				}
				return m_Fields;
			}
		}
		public override IMethodInfo[] Methods {
			get {
				if(m_Methods == null) {
					List<IMethodInfo> methods = new List<IMethodInfo>();
					int first, last;
					Scope.GetRange(TableType.TypeDef, RowID, TableType.MethodDef, out first, out last);
					for(int id = first; id <= last; id++) {
						MetaDataMethodDefRow row = (MetaDataMethodDefRow)Scope.GetTable(TableType.MethodDef).GetRow(id);
						if(Scope.IsVisible(row))
							methods.Add(new MethodInfo(Scope, row, this));
					}
					m_Methods = methods.ToArray();
				}
				return m_Methods;
			}
		}
		public override IPropertyInfo[] Properties {
			get {
				if(m_Properties == null) {
					List<IPropertyInfo> properties = new List<IPropertyInfo>();
					int first, last;
					// Property rows are not listed on the TypeDef row; the scope finds this type's
					// range through its PropertyMap row.
					Scope.GetMappedRange(TableType.PropertyMap, RowID, TableType.Property, out first, out last);
					for(int id = first; id <= last; id++) {
						MetaDataPropertyRow row = (MetaDataPropertyRow)Scope.GetTable(TableType.Property).GetRow(id);
						// Here visibility is read from the row itself rather than through
						// Scope.IsVisible; the same holds for events below.
						if(row.IsVisible)
							properties.Add(new PropertyInfo(Scope, row, this));
					}
					m_Properties = properties.ToArray();
				}
				return m_Properties;
			}
		}
		public override IEventInfo[] Events {
			get {
				if(m_Events == null) {
					List<IEventInfo> events = new List<IEventInfo>();
					int first, last;
					Scope.GetMappedRange(TableType.EventMap, RowID, TableType.Event, out first, out last);
					for(int id = first; id <= last; id++) {
						MetaDataEventRow row = (MetaDataEventRow)Scope.GetTable(TableType.Event).GetRow(id);
						if(row.IsVisible)
							events.Add(new EventInfo(Scope, row, this));
					}
					m_Events = events.ToArray();
				}
				return m_Events;
			}
		}

		/// <summary>
		/// With inherited, the base types' attributes follow the type's own.
		/// </summary>
		public override ICustomAttributeInfo[] GetCustomAttributes(bool inherited) {
			// Own attributes come first; the base is asked with inherited set, so for C deriving
			// from B deriving from A the result is C's, then B's, then A's.
			ICustomAttributeInfo[] own = Scope.GetCustomAttributes(Token);
			if(!inherited || BaseType == null)
				return own;
			List<ICustomAttributeInfo> result = new List<ICustomAttributeInfo>(own);
			result.AddRange(BaseType.GetCustomAttributes(true));
			return result.ToArray();
		}
		public override bool IsDefined(string attribute, bool inherited) {
			// Own attributes are checked first, and the base chain only when inherited is set.
			if(Scope.IsDefined(Token, attribute))
				return true;
			return inherited && BaseType != null && BaseType.IsDefined(attribute, true);
		}

		/// <summary>
		/// This type never reports generics: there is no definition, every argument lookup returns
		/// null, the argument list is empty and the parameter index is -1.
		/// </summary>
		public override ITypeInfo GenericDefinition {
			get { return null; }
		}
		public override bool IsGeneric {
			get { return false; }
		}
		public override bool IsGenericDefinition {
			get { return false; }
		}
		public override bool HasGenericParameters {
			get { return false; }
		}
		public override ITypeInfo[] GenericArguments {
			get { return MemoryHelper.EmptyTypeArray; }
		}
		public override ITypeInfo GetGenericArgument(int index) {
			return null;
		}
		public override bool IsGenericParameter {
			get { return false; }
		}
		public override int GenericParameterIndex {
			get { return -1; }
		}

		public override IEventInfo FindEvent(EventPredicate predicate) {
			// The Find methods search the cached, filtered member arrays, wrapping the predicate
			// in the Predicate form that Array expects. Find returns the first match or null,
			// FindLast the last match, and FindAll an empty array when nothing matches.
			return Array.Find(Events, delegate(IEventInfo item) { return predicate(item); });
		}
		public override IEventInfo[] FindAllEvents(EventPredicate predicate) {
			return Array.FindAll(Events, delegate(IEventInfo item) { return predicate(item); });
		}
		public override IEventInfo FindLastEvent(EventPredicate predicate) {
			return Array.FindLast(Events, delegate(IEventInfo item) { return predicate(item); });
		}
		public override IFieldInfo FindField(FieldPredicate predicate) {
			return Array.Find(Fields, delegate(IFieldInfo item) { return predicate(item); });
		}
		public override IFieldInfo[] FindAllFields(FieldPredicate predicate) {
			return Array.FindAll(Fields, delegate(IFieldInfo item) { return predicate(item); });
		}
		public override IFieldInfo FindLastField(FieldPredicate predicate) {
			return Array.FindLast(Fields, delegate(IFieldInfo item) { return predicate(item); });
		}
		public override IMethodInfo FindMethod(MethodPredicate predicate) {
			return Array.Find(Methods, delegate(IMethodInfo item) { return predicate(item); });
		}
		public override IMethodInfo[] FindAllMethods(MethodPredicate predicate) {
			return Array.FindAll(Methods, delegate(IMethodInfo item) { return predicate(item); });
		}
		public override IMethodInfo FindLastMethod(MethodPredicate predicate) {
			return Array.FindLast(Methods, delegate(IMethodInfo item) { return predicate(item); });
		}
		public override IPropertyInfo FindProperty(PropertyPredicate predicate) {
			return Array.Find(Properties, delegate(IPropertyInfo item) { return predicate(item); });
		}
		public override IPropertyInfo[] FindAllProperties(PropertyPredicate predicate) {
			return Array.FindAll(Properties, delegate(IPropertyInfo item) { return predicate(item); });
		}
		public override IPropertyInfo FindLastProperty(PropertyPredicate predicate) {
			return Array.FindLast(Properties, delegate(IPropertyInfo item) { return predicate(item); });
		}
	}
}
