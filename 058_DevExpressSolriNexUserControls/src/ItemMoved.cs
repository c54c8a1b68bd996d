namespace DevExpress.SolriNex.UserControls
{
	/// <summary>
	/// Event delegate used by control events that are fired when an item is moved.
	/// </summary>
	public delegate void ItemMovedEventHandler(object sender, ItemMovedEventArgs e);
}
