/*
 * An internal contract for items that append their display text to a shared StringBuilder.
 */
using System.Text;
using DevExpress.ZenmeRix.MetaData.Internal.Signatures;

namespace DevExpress.ZenmeRix.MetaData.Internal {
	interface IDisplayableItem {
		void BuildDisplayText(StringBuilder builder, DisplayTextOptions options);
	}
}
