/*
 * Forwards every type query to a Target type that a subclass supplies, so a token that only refers
 * to a type answers exactly as the type it refers to. Target is read again on every call and
 * nothing is cached here, so how costly it is to produce is up to the subclass. Two members adapt
 * rather than forward: display text goes through Target's own builder when it has one, and
 * GetGenericArgument asks Target only when Target can resolve generic arguments.
 */
using System.Text;
using DevExpress.ZenmeRix.MetaData.Internal.Rows;

namespace DevExpress.ZenmeRix.MetaData.Internal.Info {
	/// <summary>
	/// A type token that stands for a type described elsewhere (a TypeRef's definition, a
	/// TypeSpec's signature): every member answers as Target does.
	/// </summary>
	internal abstract class TypeProxyInfo : TypeInfo {
		/// <summary>
		/// The token and module given here go to the base class; only the overridden members below
		/// answer as Target.
		/// </summary>
		protected TypeProxyInfo(MetaDataScope scope, uint token, ModuleInfo module)
			: base(scope, token, module) {
		}

		/// <summary>
		/// Every forwarding member uses Target without a null check, so a subclass must never
		/// return null here.
		/// </summary>
		protected abstract ITypeInfo Target { get; }

		public override void BuildDisplayText(StringBuilder builder, DisplayTextOptions options) {
			// Building through IDisplayableItem writes straight into the caller's builder; any
			// other Target falls back to GetDisplayText, whose string is appended as it is.
			IDisplayableItem item = Target as IDisplayableItem;
			if(item != null)
				item.BuildDisplayText(builder, options);
			else
				builder.Append(Target.GetDisplayText(options));
		}
		public override IAssemblyInfo Assembly {
			get { return Target.Assembly; }
		}
		public override ITypeInfo GetGenericArgument(int index) {
			// A Target that is not an IGenericResolver gives null for every index.
			IGenericResolver resolver = Target as IGenericResolver;
			return resolver == null ? null : resolver.GetGenericArgument(index);
		}
		public override string Name {
			get { return Target.Name; }
		}
		public override string Namespace {
			get { return Target.Namespace; }
		}
		/// <summary>
		/// Names come from Target, so a proxy and its target have the same FullName, which the
		/// name-based checks in GetInterfaces and IsSubclassOf depend on.
		/// </summary>
		public override string FullName {
			get { return Target.FullName; }
		}
		public override string FullyQualifiedName {
			get { return Target.FullyQualifiedName; }
		}
		/// <summary>
		/// The proxy adds no base type, interfaces or nesting of its own; all of its structure
		/// comes from Target.
		/// </summary>
		public override ITypeInfo BaseType {
			get { return Target.BaseType; }
		}
		public override ITypeInfo[] Interfaces {
			get { return Target.Interfaces; }
		}
		public override ITypeInfo[] GetInterfaces() {
			return Target.GetInterfaces();
		}
		public override bool IsSubclassOf(string typeName) {
			return Target.IsSubclassOf(typeName);
		}
		public override bool IsNested {
			get { return Target.IsNested; }
		}
		public override ITypeInfo ParentType {
			get { return Target.ParentType; }
		}
		public override string NestedName {
			get { return Target.NestedName; }
		}
		public override Visibility Visibility {
			get { return Target.Visibility; }
		}
		public override bool IsArray {
			get { return Target.IsArray; }
		}
		public override bool IsByRef {
			get { return Target.IsByRef; }
		}
		public override bool IsPointer {
			get { return Target.IsPointer; }
		}
		public override bool HasElementType {
			get { return Target.HasElementType; }
		}
		public override ITypeInfo ElementType {
			get { return Target.ElementType; }
		}
		public override bool IsClass {
			get { return Target.IsClass; }
		}
		public override bool IsDelegate {
			get { return Target.IsDelegate; }
		}
		public override bool IsEnum {
			get { return Target.IsEnum; }
		}
		public override bool IsInterface {
			get { return Target.IsInterface; }
		}
		public override bool IsValueType {
			get { return Target.IsValueType; }
		}
		public override bool IsVBModule {
			get { return Target.IsVBModule; }
		}
		public override bool IsAbstract {
			get { return Target.IsAbstract; }
		}
		public override bool IsSealed {
			get { return Target.IsSealed; }
		}
		/// <summary>
		/// Member lists and the Find methods below go to Target unchanged, so any filtering and
		/// caching are whatever Target does.
		/// </summary>
		public override IFieldInfo[] Fields {
			get { return Target.Fields; }
		}
		public override IMethodInfo[] Methods {
			get { return Target.Methods; }
		}
		public override IPropertyInfo[] Properties {
			get { return Target.Properties; }
		}
		public override IEventInfo[] Events {
			get { return Target.Events; }
		}
		/// <summary>
		/// The inherited flag is passed through unchanged, so Target's own base chain decides what
		/// is inherited.
		/// </summary>
		public override ICustomAttributeInfo[] GetCustomAttributes(bool inherited) {
			return Target.GetCustomAttributes(inherited);
		}
		public override bool IsDefined(string attribute, bool inherited) {
			return Target.IsDefined(attribute, inherited);
		}
		/// <summary>
		/// Generic state is reported only through Target, so a proxy is generic exactly when the
		/// type it stands for is.
		/// </summary>
		public override ITypeInfo GenericDefinition {
			get { return Target.GenericDefinition; }
		}
		public override bool IsGeneric {
			get { return Target.IsGeneric; }
		}
		public override bool IsGenericDefinition {
			get { return Target.IsGenericDefinition; }
		}
		public override bool HasGenericParameters {
			get { return Target.HasGenericParameters; }
		}
		public override ITypeInfo[] GenericArguments {
			get { return Target.GenericArguments; }
		}
		public override bool IsGenericParameter {
			get { return Target.IsGenericParameter; }
		}
		public override int GenericParameterIndex {
			get { return Target.GenericParameterIndex; }
		}
		public override bool DeclaresExtensionMethods {
			get { return Target.DeclaresExtensionMethods; }
		}
		public override IEventInfo FindEvent(EventPredicate predicate) {
			return Target.FindEvent(predicate);
		}
		public override IEventInfo[] FindAllEvents(EventPredicate predicate) {
			return Target.FindAllEvents(predicate);
		}
		public override IEventInfo FindLastEvent(EventPredicate predicate) {
			return Target.FindLastEvent(predicate);
		}
		public override IFieldInfo FindField(FieldPredicate predicate) {
			return Target.FindField(predicate);
		}
		public override IFieldInfo[] FindAllFields(FieldPredicate predicate) {
			return Target.FindAllFields(predicate);
		}
		public override IFieldInfo FindLastField(FieldPredicate predicate) {
			return Target.FindLastField(predicate);
		}
		public override IMethodInfo FindMethod(MethodPredicate predicate) {
			return Target.FindMethod(predicate);
		}
		public override IMethodInfo[] FindAllMethods(MethodPredicate predicate) {
			return Target.FindAllMethods(predicate);
		}
		public override IMethodInfo FindLastMethod(MethodPredicate predicate) {
			return Target.FindLastMethod(predicate);
		}
		public override IPropertyInfo FindProperty(PropertyPredicate predicate) {
			return Target.FindProperty(predicate);
		}
		public override IPropertyInfo[] FindAllProperties(PropertyPredicate predicate) {
			return Target.FindAllProperties(predicate);
		}
		public override IPropertyInfo FindLastProperty(PropertyPredicate predicate) {
			return Target.FindLastProperty(predicate);
		}
	}
}
