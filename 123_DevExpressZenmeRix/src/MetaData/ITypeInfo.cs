/*
 * Describes a type read from metadata: its name parts, base type and interfaces, nesting, kind
 * flags, members and generic details. It also offers searches over its events, fields, methods and
 * properties. Each kind has Find, FindAll and FindLast forms that take a predicate delegate.
 * TypePredicate, declared here, is the filter that the module's type searches take. Unlike
 * IMethodInfo and IPropertyInfo, it does not extend IMemberInfo.
 */
using DevExpress.ZenmeRix.MetaData.Internal.Signatures;

namespace DevExpress.ZenmeRix.MetaData {
	public interface ITypeInfo : IMetaDataInfo, IAssemblyItem, IModuleItem, IGenericsSupporter, IAttributeSupporter {

		IEventInfo FindEvent(EventPredicate predicate);

		IEventInfo[] FindAllEvents(EventPredicate predicate);

		IEventInfo FindLastEvent(EventPredicate predicate);

		IFieldInfo FindField(FieldPredicate predicate);

		IFieldInfo[] FindAllFields(FieldPredicate predicate);

		IFieldInfo FindLastField(FieldPredicate predicate);

		IMethodInfo FindMethod(MethodPredicate predicate);

		IMethodInfo[] FindAllMethods(MethodPredicate predicate);

		IMethodInfo FindLastMethod(MethodPredicate predicate);

		IPropertyInfo FindProperty(PropertyPredicate predicate);

		IPropertyInfo[] FindAllProperties(PropertyPredicate predicate);

		IPropertyInfo FindLastProperty(PropertyPredicate predicate);

		/// <summary>
		/// This method sits beside the Interfaces property, and both return ITypeInfo arrays.
		/// </summary>
		ITypeInfo[] GetInterfaces();

		bool IsSubclassOf(string typeName);
		
		string Namespace { get; }
		
		string FullName { get; }
		string FullyQualifiedName { get; }

		ITypeInfo BaseType { get; }

		ITypeInfo[] Interfaces { get; }

		/// <summary>
		/// IsNested, ParentType and NestedName together describe a type declared inside another
		/// type.
		/// </summary>
		bool IsNested { get; }

		ITypeInfo ParentType { get; }

		string NestedName { get; }

		Visibility Visibility { get; }

		bool IsArray { get; }

		bool IsByRef { get; }

		bool IsPointer { get; }

		bool HasElementType { get; }

		ITypeInfo ElementType { get; }

		bool IsClass { get; }

		bool IsDelegate { get; }

		bool IsEnum { get; }

		bool IsInterface { get; }

		bool IsValueType { get; }

		bool IsVBModule { get; }

		bool IsAbstract { get; }

		bool IsSealed { get; }

		IFieldInfo[] Fields { get; }
		
		IMethodInfo[] Methods { get; }
		
		IPropertyInfo[] Properties { get; }
		
		IEventInfo[] Events { get; }
		
		ITypeInfo GenericDefinition { get; }
		
		bool IsGenericParameter { get; }
		
		int GenericParameterIndex { get; }

		bool DeclaresExtensionMethods { get; }

	}
	public delegate bool TypePredicate(ITypeInfo type);
}
