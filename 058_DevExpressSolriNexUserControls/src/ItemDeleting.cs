namespace DevExpress.SolriNex.UserControls
{
	/// <summary>
	/// Event delegate used by control events that are fired for item deleting.
	/// </summary>
	public delegate void ItemDeletingEventHandler(object sender, ItemDeletingEventArgs e);
}
