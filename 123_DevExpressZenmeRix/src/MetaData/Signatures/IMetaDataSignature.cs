/*
 * The common base of all signature interfaces; one GetDisplayText overload takes
 * DisplayTextOptions.
 */
using System.ComponentModel;

namespace DevExpress.ZenmeRix.MetaData.Signatures {
	[EditorBrowsable(EditorBrowsableState.Advanced)]
	public interface IMetaDataSignature {
		string GetDisplayText();
		string GetDisplayText(DisplayTextOptions options);
	}
}
