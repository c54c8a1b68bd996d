/*
 * A return value's raw signature of modifiers and type, which IMethodSignature.ReturnType returns.
 */
using System;
using System.ComponentModel;

namespace DevExpress.ZenmeRix.MetaData.Signatures {
	[EditorBrowsable(EditorBrowsableState.Advanced)]
	public interface IReturnTypeSignature : IMetaDataSignature {
		ICustomModifier[] Modifiers { get; }
		ITypeInfo Type { get; }
	}
}
