using System;

namespace DevExpress.SolriNex.UserControls
{
	/// <summary>
	/// Event arguments of an item that a list is about to duplicate; the handler makes the copy.
	/// </summary>
	public class ItemDuplicatingEventArgs : EventArgs
	{
		private object _Item;
		private object _NewItem;

		public ItemDuplicatingEventArgs(object item)
		{
			_Item = item;
		}

		public object Item
		{
			get { return _Item; }
		}

		/// <summary>
		/// The copy; a list adds nothing while it stays null.
		/// </summary>
		public object NewItem
		{
			get { return _NewItem; }
			set { _NewItem = value; }
		}
	}
}
