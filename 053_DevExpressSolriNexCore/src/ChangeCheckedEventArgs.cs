using System;
using System.Collections.Generic;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// A change once it is checked, with the file items it affects.
	/// </summary>
	public class ChangeCheckedEventArgs : EventArgs
	{
		readonly ChangeDescriptor _Change;
		readonly IEnumerable<ChangeDescriptorItem> _Items;

		public ChangeCheckedEventArgs(ChangeDescriptor change, IEnumerable<ChangeDescriptorItem> items)
		{
			_Change = change;
			_Items = items;
		}

		public ChangeDescriptor Change
		{
			get { return _Change; }
		}
		public IEnumerable<ChangeDescriptorItem> Items
		{
			get { return _Items; }
		}
	}
}
