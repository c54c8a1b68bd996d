/*
 * A method's raw signature: its calling convention, return-type and parameter signatures, and two
 * generic flags. IMethodInfo.Signature returns it.
 */
using System.ComponentModel;

namespace DevExpress.ZenmeRix.MetaData.Signatures {
	[EditorBrowsable(EditorBrowsableState.Advanced)]
	public interface IMethodSignature : IMetaDataSignature {
		CallingConvention CallingConvention { get; }
		IReturnTypeSignature ReturnType { get; }
		IParameterSignature[] Parameters { get; }
        bool IsGeneric { get; }
        bool HasGenericParameters { get; }
	}
}
