using System;

namespace DevExpress.SolriNex.UserControls
{
	/// <summary>
	/// Event arguments of an item that a list is about to add; the handler creates the item.
	/// </summary>
	public class ItemAddingEventArgs : EventArgs
	{
		private object _Item;

		/// <summary>
		/// The new item; a list adds nothing while it stays null.
		/// </summary>
		public object Item
		{
			get { return _Item; }
			set { _Item = value; }
		}
	}
}
