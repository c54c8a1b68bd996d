namespace DevExpress.SolriNex.UserControls
{
	/// <summary>
	/// Event delegate used by control events that are fired for item duplication.
	/// </summary>
	public delegate void ItemDuplicatingEventHandler(object sender, ItemDuplicatingEventArgs e);
}
