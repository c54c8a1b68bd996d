/*
 * Keeps one LineState per editor line, each holding flag bits and region start and end offsets
 * that begin at -1. Alloc first clears every state's flags and then, if the list is short, grows
 * it past the requested size. The indexer returns null instead of throwing, so the loops here skip
 * null states.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace DevExpress.SolriNex.Core
{
	internal class LineState
	{
		private LineStateFlags _States;
		private int _RegionStartOffset;
		private int _RegionEndOffset;
		public LineState()
		{
			_States = (LineStateFlags)0;
			_RegionStartOffset = -1;
			_RegionEndOffset = -1;
		}

		private bool StateIsSet(LineStateFlags state)
		{
			// True only when every bit in the given mask is set.
			return (_States & state) == state;
		}

		public LineStateFlags States
		{
			get { return _States; }
			set { _States = value; }
		}
		public int RegionStartOffset
		{
			get { return _RegionStartOffset; }
			set { _RegionStartOffset = value; }
		}

		public int RegionEndOffset
		{
			get { return _RegionEndOffset; }
			set { _RegionEndOffset = value; }
		}

		public bool InCollapsedRegion
		{
			get { return StateIsSet(LineStateFlags.InCollapsedRegion); }
		}

		public bool StartsRegion
		{
			get { return StateIsSet(LineStateFlags.StartsRegion); }
		}

		public bool EndsRegion
		{
			get { return StateIsSet(LineStateFlags.EndsRegion); }
		}
	}

	internal class LineStateCollection : ICollection
	{
		private List<LineState> _List;

		public LineStateCollection()
		{
			_List = new List<LineState>();
		}

		public void Add(LineState state)
		{
			// Ignores null and any instance already held; LineState does not override Equals, so
			// this checks the same object.
			if (state == null || _List.Contains(state))
				return;
			_List.Add(state);
		}

		public void Populate(int count)
		{
			if (count <= 0)
				return;
			for (int index = 0; index < count; index++)
				_List.Add(new LineState());
		}

		public void Remove(LineState state)
		{
			if (state == null || !_List.Contains(state))
				return;
			_List.Remove(state);
		}

		public void Clear()
		{
			_List.Clear();
		}

		public void CleanLineStates()
		{
			// Only the flags are reset; region offsets keep their old values.
			int count = Count;
			for (int i = 0; i < count; i++)
			{
				LineState state = this[i];
				if (null != state)
					state.States = (LineStateFlags)0;
			}
		}
        public void Alloc(int count)
        {
            CleanLineStates();
            int currentCount = Count;
            if (currentCount < count)
                Populate(count - currentCount + 256); //Reserve more space than we need
        }

		#region ICollection Members
		public void CopyTo(Array array, int index)
		{
		}

		public IEnumerator GetEnumerator()
		{
			return _List.GetEnumerator();
		}

		bool ICollection.IsSynchronized
		{
			get { return false; }
		}

		object ICollection.SyncRoot
		{
			get { return null; }
		}
		#endregion

		public LineState this[int index]
		{
			get 
			{ 
				// Any index below 0 or at or past Count, including every index on an empty list,
				// yields null.
				if (index < 0 || index > Count - 1)
					return null; 
				return _List[index];
			}
		}

		public int Count
		{
			get { return _List.Count; }
		}
	}
}
