/*
 * Holds a named entry with an enabled flag that can be switched on and off. It displays as its
 * name and sorts by ordinal-insensitive culture comparison of names when placed in a sorted
 * collection.
 */
using System;

namespace Refactor_Engine 
{
	public class RefactoringListItem : IComparable
	{
		
        private string _Name;
		private bool _Enabled;		
        
        public RefactoringListItem(string name, bool enabled)
		{
            _Name = name;
			_Enabled = enabled;
		}

		public override string ToString()
		{
			return _Name;
		}

		public string Name
		{
			get {return _Name;}
		}

		public bool Enabled
		{
			get { return _Enabled; }
			set { _Enabled = value; }
		}

		public int CompareTo(object obj)
		{
			RefactoringListItem other = obj as RefactoringListItem;
			// A null argument or an object of another type fails the cast, and it compares as
			// equal (0) instead of throwing.
			if( other == null)
				return 0;

			return string.Compare(this._Name, other._Name);
		}
	}
}
