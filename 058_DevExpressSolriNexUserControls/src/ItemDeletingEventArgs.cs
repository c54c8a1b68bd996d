using System.ComponentModel;

namespace DevExpress.SolriNex.UserControls
{
	/// <summary>
	/// Event arguments of the selected item that a list is about to delete; Cancel keeps it.
	/// </summary>
	public class ItemDeletingEventArgs : CancelEventArgs
	{
	}
}
