namespace Refactor_Renaming
{
	/// <summary>
	/// Whether rename selects the name it starts on: never, always, or by where the caret stands
	/// in it (Smart).
	/// </summary>
	public enum SelectionOption
	{
		Never,
		Always,
		Smart
	}
}
