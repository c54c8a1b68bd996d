namespace DevExpress.SolriNex.PlugInCore
{
	/// <summary>
	/// The width of the bar that a highlighter draws beside the highlighted lines.
	/// </summary>
	public enum SelectionBarStyle
	{
		Thin,
		Thick
	}
}
