/*
 * Describes a property by its type, parameters, access, accessors, static flag and visibility.
 * GetMethod and SetMethod return IMethodInfo, which points back through its Properties,
 * IsPropertyGetter and IsPropertySetter members. PropertyPredicate is the filter that the
 * type-level property searches take.
 */
using System;
using System.ComponentModel;
using DevExpress.ZenmeRix.MetaData.Signatures;

namespace DevExpress.ZenmeRix.MetaData {
	public interface IPropertyInfo : IMemberInfo, IMetaDataInfo, IAssemblyItem, IModuleItem {

		ITypeInfo Type { get; }

		IParameterInfo[] Parameters { get; }

		PropertyAccess Access { get; }

		bool CanRead { get; }

		bool CanWrite { get; }

		IMethodInfo GetMethod { get; }

		IMethodInfo SetMethod { get; }

		bool IsStatic { get; }

		Visibility Visibility { get; }

		[EditorBrowsable(EditorBrowsableState.Advanced)]
        IPropertySignature Signature { get; }
	}

	public delegate bool PropertyPredicate(IPropertyInfo property);

}
