using System;
using DevExpress.SolriNex.Core;

namespace DX_ShortcutEngine
{
	/// <summary>
	/// Options page "IDE\Shortcuts": the folders of key and mouse bindings that the shortcut engine
	/// loads (CommandKeyFolder tells how they are stored).
	/// </summary>
	[UserLevel(UserLevel.NewUser)]
	public class OptShortcuts : OptionsPage
	{
		public static string GetCategory() { return "IDE"; }
		public static string GetPageName() { return "Shortcuts"; }
		public static DecoupledStorage Storage { get { return SolriNex.Options.GetStorage(GetCategory(), GetPageName()); } }
		public override String Category { get { return GetCategory(); } }
		public override String PageName { get { return GetPageName(); } }
	}
}
