/*
 * Base of every type a signature names, giving each kind a full ITypeInfo with neutral answers:
 * empty names and member arrays, no base type, no generics, public visibility and false for every
 * kind test. Subclasses override only what their element type knows. Assembly and Module defer to
 * ElementType, so a kind that overrides ElementType reports that type's assembly and module. The
 * Find helpers search the arrays from the virtual member properties, so they follow whatever a
 * subclass returns.
 */
using System;
using System.Text;
using DevExpress.ZenmeRix.MetaData.Internal.Info;

namespace DevExpress.ZenmeRix.MetaData.Internal.Signatures {
	/// <summary>
	/// A type as a signature spells it. The defaults here describe a type with no members, no
	/// base and no generics; element kinds override what they know, most by proxying a real type.
	/// </summary>
	internal abstract class TypeElement : SignatureElement, ITypeInfo {
		protected TypeElement(IMetaDataScopeItem owner, SignatureParser parser)
			: base(owner, parser) {
		}

		/// <summary>
		/// The type whose generic parameters !0, !1 of this signature refer to: the declaring
		/// type of the member that owns the signature, or the owning type itself.
		/// </summary>
		internal ITypeInfo GetParentType() {
			// Climbs past every owner that is itself a SignatureElement, to the first owner that
			// is not a signature part.
			IMetaDataScopeItem owner = Owner;
			while(owner is SignatureElement)
				owner = ((SignatureElement)owner).Owner;
			// A member gives its declaring type, and a member reference gives its parent only when
			// that parent is a type. Any other owner is returned if it is a type, else the result
			// is null.
			if(owner is MemberInfo)
				return ((MemberInfo)owner).ParentType;
			if(owner is MemberRefInfo)
				return ((MemberRefInfo)owner).Parent as ITypeInfo;
			return owner as ITypeInfo;
		}
		/// <summary>
		/// The full name with the FullNames option, else the name.
		/// </summary>
		protected override void BuildDisplayText(StringBuilder builder, DisplayTextOptions options) {
			// FullName is read only with FullNames. A null FullName falls back to Name, and with
			// the defaults both are empty, so nothing visible is appended.
			string name = (options & DisplayTextOptions.FullNames) == DisplayTextOptions.FullNames ? FullName : null;
			builder.Append(name ?? Name);
		}

		public virtual IAssemblyInfo Assembly {
			// Gives null when ElementType is null, as it is here and in any kind that does not
			// override it.
			get { return ElementType == null ? null : ElementType.Assembly; }
		}
		public virtual IModuleInfo Module {
			get { return ElementType == null ? null : ElementType.Module; }
		}
		public virtual string Name {
			get { return string.Empty; }
		}
		public virtual string Namespace {
			get { return string.Empty; }
		}
		public virtual string FullName {
			// FullName, FullyQualifiedName and NestedName all chain down to Name, so a subclass
			// that overrides only Name changes all four.
			get { return Name; }
		}
		public virtual string FullyQualifiedName {
			get { return FullName; }
		}
		public virtual ITypeInfo BaseType {
			get { return null; }
		}
		public virtual ITypeInfo[] Interfaces {
			get { return MemoryHelper.EmptyTypeArray; }
		}
		public virtual ITypeInfo[] GetInterfaces() {
			// Returns whatever Interfaces returns; no copy is made here.
			return Interfaces;
		}
		public virtual bool IsSubclassOf(string typeName) {
			return false;
		}
		public virtual bool IsNested {
			get { return false; }
		}
		public virtual ITypeInfo ParentType {
			get { return null; }
		}
		public virtual string NestedName {
			get { return Name; }
		}
		public virtual Visibility Visibility {
			// Defaults to Public, unlike the other neutral answers, which are false, null or
			// empty.
			get { return Visibility.Public; }
		}
		public virtual bool IsArray {
			get { return false; }
		}
		public virtual bool IsByRef {
			get { return false; }
		}
		public virtual bool IsPointer {
			get { return false; }
		}
		public virtual bool HasElementType {
			get { return false; }
		}
		public virtual ITypeInfo ElementType {
			get { return null; }
		}
		public virtual bool IsClass {
			get { return false; }
		}
		public virtual bool IsDelegate {
			get { return false; }
		}
		public virtual bool IsEnum {
			get { return false; }
		}
		public virtual bool IsInterface {
			get { return false; }
		}
		public virtual bool IsValueType {
			get { return false; }
		}
		public virtual bool IsVBModule {
			get { return false; }
		}
		public virtual bool IsAbstract {
			get { return false; }
		}
		public virtual bool IsSealed {
			get { return false; }
		}
		public virtual IFieldInfo[] Fields {
			get { return MemoryHelper.EmptyFieldArray; }
		}
		public virtual IMethodInfo[] Methods {
			get { return MemoryHelper.EmptyMethodArray; }
		}
		public virtual IPropertyInfo[] Properties {
			get { return MemoryHelper.EmptyPropertyArray; }
		}
		public virtual IEventInfo[] Events {
			get { return MemoryHelper.EmptyEventArray; }
		}
		public virtual bool DeclaresExtensionMethods {
			get { return false; }
		}
		public virtual ICustomAttributeInfo[] GetCustomAttributes(bool inherited) {
			return MemoryHelper.EmptyCustomAttributeArray;
		}
		public virtual bool IsDefined(string attribute, bool inherited) {
			return false;
		}

		public virtual ITypeInfo GenericDefinition {
			get { return null; }
		}
		public virtual bool IsGeneric {
			get { return false; }
		}
		public virtual bool IsGenericDefinition {
			get { return false; }
		}
		public virtual bool HasGenericParameters {
			get { return false; }
		}
		public virtual ITypeInfo[] GenericArguments {
			get { return MemoryHelper.EmptyTypeArray; }
		}
		public virtual bool IsGenericParameter {
			get { return false; }
		}
		public virtual int GenericParameterIndex {
			// -1 because the default is not a generic parameter; valid indexes start at 0.
			get { return -1; }
		}

		public IEventInfo FindEvent(EventPredicate predicate) {
			// Each Find helper wraps the typed predicate in an anonymous delegate for Array.Find,
			// FindAll or FindLast. Find and FindLast give null and FindAll gives an empty array
			// when nothing matches. Each call reads the member property again, and with the
			// default empty arrays the predicate is never called.
			return Array.Find(Events, delegate(IEventInfo item) { return predicate(item); });
		}
		public IEventInfo[] FindAllEvents(EventPredicate predicate) {
			return Array.FindAll(Events, delegate(IEventInfo item) { return predicate(item); });
		}
		public IEventInfo FindLastEvent(EventPredicate predicate) {
			return Array.FindLast(Events, delegate(IEventInfo item) { return predicate(item); });
		}
		public IFieldInfo FindField(FieldPredicate predicate) {
			return Array.Find(Fields, delegate(IFieldInfo item) { return predicate(item); });
		}
		public IFieldInfo[] FindAllFields(FieldPredicate predicate) {
			return Array.FindAll(Fields, delegate(IFieldInfo item) { return predicate(item); });
		}
		public IFieldInfo FindLastField(FieldPredicate predicate) {
			return Array.FindLast(Fields, delegate(IFieldInfo item) { return predicate(item); });
		}
		public IMethodInfo FindMethod(MethodPredicate predicate) {
			return Array.Find(Methods, delegate(IMethodInfo item) { return predicate(item); });
		}
		public IMethodInfo[] FindAllMethods(MethodPredicate predicate) {
			return Array.FindAll(Methods, delegate(IMethodInfo item) { return predicate(item); });
		}
		public IMethodInfo FindLastMethod(MethodPredicate predicate) {
			return Array.FindLast(Methods, delegate(IMethodInfo item) { return predicate(item); });
		}
		public IPropertyInfo FindProperty(PropertyPredicate predicate) {
			return Array.Find(Properties, delegate(IPropertyInfo item) { return predicate(item); });
		}
		public IPropertyInfo[] FindAllProperties(PropertyPredicate predicate) {
			return Array.FindAll(Properties, delegate(IPropertyInfo item) { return predicate(item); });
		}
		public IPropertyInfo FindLastProperty(PropertyPredicate predicate) {
			return Array.FindLast(Properties, delegate(IPropertyInfo item) { return predicate(item); });
		}
	}
}
