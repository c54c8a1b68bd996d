namespace DevExpress.SolriNex.PlugInCore
{
	/// <summary>
	/// The way a selector or an element moves among its neighbours.
	/// </summary>
	public enum MoveDirection
	{
		None,
		Forward,
		Backward,
		Left,
		Right,
		Back = Backward
	}
}
