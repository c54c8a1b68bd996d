/*
 * Invalid is 0, so an uninitialised value reads as Invalid.
 */
using System.ComponentModel;

namespace DevExpress.ZenmeRix.MetaData.Signatures {
	[EditorBrowsable(EditorBrowsableState.Advanced)]
	public enum CallingConvention {
		Invalid,
		Default,
		VarArg,
		C,
		StdCall,
		ThisCall,
		FastCall
	}
}
