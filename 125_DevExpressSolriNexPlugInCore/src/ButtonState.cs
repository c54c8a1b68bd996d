namespace DevExpress.SolriNex.PlugInCore
{
	/// <summary>
	/// Whether a text change panel's button can be pressed.
	/// </summary>
	public enum ButtonState
	{
		Normal,
		Disabled
	}
}
