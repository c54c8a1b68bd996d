namespace DevExpress.SolriNex.PlugInCore
{
	/// <summary>
	/// The buttons of a text change panel, in the order of their IDs.
	/// </summary>
	public enum ControlButton
	{
		Replace,
		PrevCall,
		NextCall,
		Suspend,
		Stop,
		ReplaceAll
	}
}
