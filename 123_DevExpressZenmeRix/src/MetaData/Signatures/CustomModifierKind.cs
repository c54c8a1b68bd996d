/*
 * Optional is 0, so a default value reads as Optional.
 */
using System.ComponentModel;

namespace DevExpress.ZenmeRix.MetaData.Signatures {
	[EditorBrowsable(EditorBrowsableState.Advanced)]
	public enum CustomModifierKind {
		Optional,
		Required
	}
}
