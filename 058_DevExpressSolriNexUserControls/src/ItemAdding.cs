namespace DevExpress.SolriNex.UserControls
{
	/// <summary>
	/// Event delegate used by control events that are fired for item adding.
	/// </summary>
	public delegate void ItemAddingEventHandler(object sender, ItemAddingEventArgs e);
}
