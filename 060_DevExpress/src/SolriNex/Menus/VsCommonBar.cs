namespace DevExpress.SolriNex.Menus
{
	/// <summary>
	/// The host's standard bars that an action's menu item can be put in (Manager.Menus.Bars[...]
	/// finds them); None puts it in none. The other names stand for the same bars.
	/// </summary>
	public enum VsCommonBar
	{
		None,
		Menu,
		File,
		Edit,
		Debug,
		Tools,
		Window,
		Help,
		EditorContext,
		Project,
		Solution,
		CommonMenu,
		Standard,
		Parse,
		MenuNone = None,
		MainMenu = Menu,
		CodeWindow = EditorContext,
		Context = EditorContext,
		CodeEditorContextMenu = EditorContext,
		EditorContextMenu = EditorContext
	}
}
