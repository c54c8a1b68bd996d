using System;

namespace DevExpress.SolriNex.UserControls
{
	/// <summary>
	/// Event arguments of an item that a list has moved to another place.
	/// </summary>
	public class ItemMovedEventArgs : EventArgs
	{
	}
}
