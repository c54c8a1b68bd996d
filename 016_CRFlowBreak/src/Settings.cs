using System.Drawing;

namespace CR_FlowBreak
{
	/// <summary>
	/// The flow break options in force, as LoadSettings reads them from the options page's storage
	/// (the defaults are those it reads when nothing is stored).
	/// </summary>
	public class Settings
	{
		public Settings() { }

		internal static bool Enabled = true;
		internal static int ArrowSpeed = 200;
		internal static int BorderOpacity = 128;
		internal static int FillOpacity = 70;
		internal static bool MatchFlowBreakIconColors = true;
		internal static Color CustomArrowColor = SystemColors.WindowText;
		internal static int IconOpacity = 90;
	}
}
