namespace DevExpress.SolriNex.PlugInCore
{
	/// <summary>
	/// The state a text change panel shows: its progress bar turns red on an error, and the lock
	/// icon marks a document that cannot be changed.
	/// </summary>
	public enum TextChangePanelState
	{
		Normal,
		Error,
		ErrorWithIcon
	}
}
