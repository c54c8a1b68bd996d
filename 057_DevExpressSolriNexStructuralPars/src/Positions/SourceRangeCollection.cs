using System;
using System.Collections;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// A list of ranges. Made for a document, it binds each range it holds to the document, so
	/// that the ranges follow the edits until they leave the collection; made without one, it
	/// holds each range as given, so a range its caller bound follows the edits.
	/// </summary>
	public class SourceRangeCollection : CollectionBase
	{
		readonly IDocument _Document;

		public SourceRangeCollection()
		{
		}
		public SourceRangeCollection(IDocument document)
		{
			_Document = document;
		}

		SourceRange Bind(SourceRange range)
		{
			// Made without a document, it holds the range as given, bound to code by its caller or not.
			if (_Document == null)
				return range;
			SourceRange stored = new SourceRange(range);
			stored.BindToCode(_Document);
			return stored;
		}
		void Unbind(object item)
		{
			if (_Document != null && item is SourceRange)
				((SourceRange)item).RemoveAllBindings();
		}
		public int Add(SourceRange range)
		{
			return List.Add(Bind(range));
		}
		public void Insert(int index, SourceRange range)
		{
			List.Insert(index, Bind(range));
		}
		public void Remove(SourceRange range)
		{
			int index = IndexOf(range);
			if (index >= 0)
				RemoveAt(index);
		}
		public int IndexOf(SourceRange range)
		{
			for (int i = 0; i < Count; i++)
				if (this[i] == range)
					return i;
			return -1;
		}
		public bool Contains(SourceRange range)
		{
			return IndexOf(range) >= 0;
		}
		/// <summary>
		/// True when one of the ranges shares a point with range.
		/// </summary>
		public bool Intersects(SourceRange range)
		{
			for (int i = 0; i < Count; i++)
				if (this[i].Intersects(range))
					return true;
			return false;
		}
		/// <summary>
		/// Orders the ranges by where they start.
		/// </summary>
		public void Sort()
		{
			InnerList.Sort(new StartComparer(false));
		}
		/// <summary>
		/// Orders the ranges from the last start to the first, the order in which edits leave the
		/// positions of the others untouched.
		/// </summary>
		public void SortReverse()
		{
			InnerList.Sort(new StartComparer(true));
		}
		public SourceRange[] ToArray()
		{
			SourceRange[] result = new SourceRange[Count];
			for (int i = 0; i < Count; i++)
				result[i] = this[i];
			return result;
		}
		protected override void OnRemoveComplete(int index, object value)
		{
			Unbind(value);
		}
		protected override void OnClear()
		{
			foreach (object item in InnerList)
				Unbind(item);
		}
		protected override void OnSetComplete(int index, object oldValue, object newValue)
		{
			Unbind(oldValue);
		}

		public SourceRange this[int index]
		{
			get { return (SourceRange)List[index]; }
			set { List[index] = Bind(value); }
		}

		sealed class StartComparer : IComparer
		{
			readonly bool _Reverse;

			public StartComparer(bool reverse)
			{
				_Reverse = reverse;
			}
			public int Compare(object x, object y)
			{
				int result = ((SourceRange)x).Start.CompareTo(((SourceRange)y).Start);
				return _Reverse ? -result : result;
			}
		}
	}
}
