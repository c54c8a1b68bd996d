/*
 * Describes one module: its MVID, its references to other assemblies and modules, its global
 * fields and methods, and its types. It also offers searches by predicate and type lookups by
 * name. Fields, methods and types each have Find, FindAll and FindLast forms that take the same
 * predicate delegate.
 */
using System;

namespace DevExpress.ZenmeRix.MetaData {
	public interface IModuleInfo : IMetaDataInfo, IAssemblyItem {
		IFieldInfo FindField(FieldPredicate predicate);
		
		IFieldInfo[] FindAllFields(FieldPredicate predicate);

		IFieldInfo FindLastField(FieldPredicate predicate);

		IMethodInfo FindMethod(MethodPredicate predicate);

		IMethodInfo[] FindAllMethods(MethodPredicate predicate);

		IMethodInfo FindLastMethod(MethodPredicate predicate);

		ITypeInfo FindType(TypePredicate predicate);

		ITypeInfo[] FindAllTypes(TypePredicate predicate);

		ITypeInfo FindLastType(TypePredicate predicate);

		ITypeInfo GetType(string name);

		ITypeInfo GetType(string name, TypeMatchOptions options);

		ITypeInfo[] GetTypes();

		ITypeInfo[] GetTypes(TypeMatchOptions options);

		Guid MVID { get; }

		IAssemblyReferenceInfo[] AssemblyReferences { get; }

		IModuleReferenceInfo[] ModuleReferences { get; }

		IFieldInfo[] GlobalFields { get; }

		IMethodInfo[] GlobalMethods { get; }

		ITypeInfo[] Types { get; }		
	}

}
