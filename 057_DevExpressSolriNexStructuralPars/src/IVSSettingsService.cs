/*
 * Offers four comparisons against a given VisualStudioVersion. A hidden GetVersion returns a
 * version value directly.
 */
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.Core;

namespace DevExpress.SolriNex.StructuralParser
{
	public interface IVSSettingsService
	{
		bool VersionAtLeast(VisualStudioVersion version);
		bool VersionAtMost(VisualStudioVersion version);
		bool VersionLessThan(VisualStudioVersion version);
		bool VersionGreaterThan(VisualStudioVersion version);

		[EditorBrowsable(EditorBrowsableState.Never)]
		VisualStudioVersion GetVersion();
	}
}
