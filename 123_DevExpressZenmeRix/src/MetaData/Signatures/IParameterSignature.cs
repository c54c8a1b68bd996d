/*
 * A parameter's raw signature of modifiers and type. IMethodSignature and IPropertySignature hold
 * arrays of these.
 */
using System;
using System.ComponentModel;

namespace DevExpress.ZenmeRix.MetaData.Signatures {
	[EditorBrowsable(EditorBrowsableState.Advanced)]
	public interface IParameterSignature : IMetaDataSignature {
		ICustomModifier[] Modifiers { get; }
		ITypeInfo Type { get; }
	}
}
