namespace DevExpress.SolriNex.PlugInCore
{
	/// <summary>
	/// The target picker's events: a target was chosen, and the picker moved to a new location.
	/// </summary>
	public delegate void TargetSelectedEventHandler(object sender, TargetSelectedEventArgs ea);
	public delegate void LocationChangedEventHandler(object sender, TargetPickerLocation location);
}
