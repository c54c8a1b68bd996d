/*
 * A parameter of a method or a property. ParentMember is typed as IMemberInfo, which both
 * IMethodInfo and IPropertyInfo extend. Signature gives the parameter's raw form.
 */
using System.ComponentModel;
using DevExpress.ZenmeRix.MetaData.Signatures;

namespace DevExpress.ZenmeRix.MetaData {
	public interface IParameterInfo : IAssemblyItem, IModuleItem, IMetaDataInfo, IAttributeSupporter {

		ITypeInfo Type { get; }

		IMemberInfo ParentMember { get; }

		bool IsIn { get; }

		bool IsOut { get; }

		bool IsOptional { get; }

		bool IsParamArray { get; }
        
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		IParameterSignature Signature { get; }
	}
}
