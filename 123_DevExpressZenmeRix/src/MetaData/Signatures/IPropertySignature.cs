/*
 * A property's raw signature of modifiers, type and parameter signatures, which
 * IPropertyInfo.Signature returns.
 */
using System;
using System.ComponentModel;

namespace DevExpress.ZenmeRix.MetaData.Signatures {

	[EditorBrowsable(EditorBrowsableState.Advanced)]
	public interface IPropertySignature : IMetaDataSignature {
		ICustomModifier[] Modifiers { get; }
		ITypeInfo Type { get; }
		IParameterSignature[] Parameters { get; }
	}
}
