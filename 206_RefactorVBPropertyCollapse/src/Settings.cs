using DevExpress.SolriNex.Core;

namespace Refactor_VBPropertyCollapse
{
	/// <summary>
	/// The plug-in's settings that its options page does not show, read from the page's storage.
	/// </summary>
	static class Settings
	{
		/// <summary>Whether a folded pair that the caret rests in unfolds while the editor is idle.</summary>
		public static bool ExpandActivePropertiesOnIdle
		{
			get
			{
				using (DecoupledStorage storage = OptVBPropertyCollapse.Storage)
					return storage.ReadBoolean("Settings", "ExpandActivePropertiesOnIdle", true);
			}
		}
	}
}
