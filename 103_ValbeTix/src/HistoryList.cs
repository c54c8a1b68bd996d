/*
 * Keeps a back/forward navigation history as a list of items plus a cursor index pointing at the
 * current one. Adding while the cursor is behind the end discards the forward entries before
 * appending. Going back or forward moves the cursor and raises ItemSelected with the reached item,
 * and Clear empties everything and raises Cleared.
 */
using System;
using System.Collections;

namespace ValbeTix
{
	public class ItemSelectedEventArgs : EventArgs
	{
		object _Item;
		public ItemSelectedEventArgs(object item)
		{
			_Item = item;
		}
		public object Item
		{
			get { return _Item; }
		}
	}

	public class HistoryList
	{
		ArrayList _Items = new ArrayList();
		/// <summary>
		/// -1 means no current item; otherwise it indexes the current entry.
		/// </summary>
		int _Cursor = -1;

		public event EventHandler Cleared;
		public event ItemSelectedEventHandler ItemSelected;

		protected virtual void OnCleared(EventArgs e)
		{
			if(Cleared != null)
				Cleared(this, e);
		}
		protected virtual void OnItemSelected(ItemSelectedEventArgs e)
		{
			if(ItemSelected != null)
				ItemSelected(this, e);
		}
		public void Add(object item)
		{
			// Example: five items with the cursor at 2 drops entries 3 and 4, so the new item
			// lands at index 3.
			if(_Cursor < _Items.Count - 1)
				_Items.RemoveRange(_Cursor + 1, _Items.Count - _Cursor - 1);
			_Cursor = _Items.Add(item);
			OnItemSelected(new ItemSelectedEventArgs(item));
		}
		public void Clear()
		{
			_Items.Clear();
			_Cursor = -1;
			OnCleared(EventArgs.Empty);
		}
		public object GoBack()
		{
			// Throws rather than returning null, so callers should check CanGoBack first;
			// GoForward works the same way with CanGoForward.
			if(_Cursor <= 0)
				throw new IndexOutOfRangeException("History list: Cannot go back.");
			_Cursor--;
			object result = _Items[_Cursor];
			OnItemSelected(new ItemSelectedEventArgs(result));
			return result;
		}
		public object GoForward()
		{
			if(_Cursor >= _Items.Count - 1)
				throw new IndexOutOfRangeException("History list: Cannot go forward.");
			_Cursor++;
			object result = _Items[_Cursor];
			OnItemSelected(new ItemSelectedEventArgs(result));
			return result;
		}
		public bool CanGoBack { get { return _Cursor > 0; } }
		public bool CanGoForward { get { return _Cursor < _Items.Count - 1; } }
		public object CurrentItem 
		{ 
			get 
			{ 
				if(_Cursor >= 0 && _Cursor < _Items.Count)
					return _Items[_Cursor]; 
				else
					return null;
			}
		}
	}
}
