namespace DevExpress.SolriNex.UserControls
{
	/// <summary>
	/// Event delegate used by control events that are fired for item selection.
	/// </summary>
	public delegate void ItemSelectedEventHandler(object sender, ItemSelectedEventArgs e);
}
