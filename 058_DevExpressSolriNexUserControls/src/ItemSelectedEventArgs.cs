using System;

namespace DevExpress.SolriNex.UserControls
{
	/// <summary>
	/// Event arguments of an item that a list has selected.
	/// </summary>
	public class ItemSelectedEventArgs : EventArgs
	{
	}
}
