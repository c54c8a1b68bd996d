/*
 * Holds one line-rewriting rule (match pattern, replacement, comment, sample test lines, enabled
 * flag and sort position) and reads or writes it in a named section of DecoupledStorage. Load
 * accepts two layouts for the test lines, while Save writes them only through WriteStrings. Rules
 * compare by Order alone, so a sorted collection can keep them in sequence. Assigning null to a
 * string property stores an empty string.
 */
using System;
using DevExpress.SolriNex.Core;

namespace CR_SelectionInversion
{
	public class SelectionInversion : IComparable, ICloneable
	{
		private string _Name = string.Empty;
		private bool _Enabled = true;
		private string _MatchWith = string.Empty;
		private string _ReplaceWith = string.Empty;
		private string _Comment = string.Empty;
		/// <summary>
		/// The Tests setter turns null into an empty array and stores a copy of any other array.
		/// </summary>
		private string[] _Tests = new string[0];
		/// <summary>
		/// -1 means no position has been given yet; CompareTo puts such a rule before any rule
		/// whose Order is 0 or more.
		/// </summary>
		private int _Order = -1;

		// String constants
		private const string STR_Name = "Name";
		private const string STR_Enabled = "Enabled";
		private const string STR_MatchWith = "MatchWith";
		private const string STR_ReplaceWith = "ReplaceWith";
		private const string STR_Comment = "Comment";
		private const string STR_Order = "Order";
		private const string STR_TestCount = "TestCount";
		private const string STR_Test = "Test";	

		/// <summary>
		/// Reads the older layout: a TestCount value followed by keys Test0, Test1 and so on, up to
		/// TestCount-1. A count of 0 gives an empty array.
		/// </summary>
		private void OldLoadTests(DecoupledStorage storage, string section)
		{
			int lTestCount = storage.ReadInt32(section, STR_TestCount);
			
			_Tests = new string[lTestCount];

			for(int i = 0; i < lTestCount; i ++)
			{
				_Tests[i] = storage.ReadString(section, STR_Test + i.ToString(), true);
			}
		}

		public string Name
		{
			get
			{
				return _Name;
			}

			set
			{
				if(value == null)
					value = string.Empty;

				if(_Name == value)
					return;

				_Name = value;
			}
		}

		public string MatchWith
		{
			get
			{
				return _MatchWith;
			}

			set
			{
				if(value == null)
					value = string.Empty;

				if(_MatchWith == value)
					return;

				_MatchWith = value;			
			}
		}

		public string ReplaceWith
		{
			get
			{
				return _ReplaceWith;
			}

			set
			{
				if(value == null)
					value = string.Empty;

				if(_ReplaceWith == value)
					return;

				_ReplaceWith = value;
			}
		}

		public string Comment
		{
			get
			{
				return _Comment;
			}

			set
			{
				if(value == null)
					value = string.Empty;

				if(_Comment == value)
					return;

				_Comment = value;
			}
		}

		public string[] Tests
		{
			get
			{
				return _Tests;
			}

			set
			{
				if(value == null)
					value = new string[0];

				// Assigning the array already held does nothing; any other array is cloned, so
				// later edits by the caller don't reach this rule.
				if(_Tests == value)
					return;

				_Tests = (string[])value.Clone();
			}
		}

		public bool Enabled
		{
			get
			{
				return _Enabled;
			}

			set
			{
				if(_Enabled == value)
					return;

				_Enabled = value;
			}
		}

		public int Order
		{
			get
			{
				return _Order;
			}

			set
			{
				if(_Order == value)
					return;

				_Order = value;
			}
		}

		public override string ToString()
		{
			return _Name;
		}

		/// <summary>
		/// A missing Enabled value defaults to true and a missing Order to -1. If a TestCount key
		/// exists, OldLoadTests reads the numbered keys; otherwise ReadStrings reads the list
		/// stored under Test.
		/// </summary>
		public void Load(DecoupledStorage storage, string section)
		{
			_Name = storage.ReadString(section, STR_Name);
			_Enabled = storage.ReadBoolean(section, STR_Enabled, true);
			_MatchWith = storage.ReadString(section, STR_MatchWith);
			_ReplaceWith = storage.ReadString(section, STR_ReplaceWith);
			_Comment = storage.ReadString(section, STR_Comment);
			_Order = storage.ReadInt32(section, STR_Order, -1);

			if(storage.ValueExists(section, STR_TestCount))
				OldLoadTests(storage, section);
			else
				_Tests = storage.ReadStrings(section, STR_Test, true);
		}

		public void Save(DecoupledStorage storage, string section)
		{
			storage.WriteString(section, STR_Name, _Name);
			storage.WriteBoolean(section, STR_Enabled, _Enabled);
			storage.WriteString(section, STR_MatchWith, _MatchWith);
			storage.WriteString(section, STR_ReplaceWith, _ReplaceWith);
			storage.WriteString(section, STR_Comment, _Comment);
			storage.WriteInt32(section, STR_Order, _Order);	
			storage.WriteStrings(section, STR_Test, _Tests, true);		
		}

		/// <summary>
		/// Compares by Order only, so two rules with equal Order compare as 0 whatever their names.
		/// Any argument that is not a SelectionInversion, null included, raises ArgumentException.
		/// </summary>
		public int CompareTo(object obj) 
		{
			if(!(obj is SelectionInversion))
				throw new ArgumentException(
					string.Format("obj must be of type {0}", typeof(SelectionInversion).FullName));

			return _Order.CompareTo(((SelectionInversion)obj)._Order);
		}	

		#region ICloneable Members

		object System.ICloneable.Clone()
		{
			return this.Clone();
		}

		/// <summary>
		/// The copy gets Enabled, MatchWith, ReplaceWith and Comment plus its own test array, so
		/// editing the copy's Tests array leaves this rule unchanged.
		/// </summary>
		public SelectionInversion Clone()
		{
			SelectionInversion r = new SelectionInversion();

			r._Enabled = _Enabled;
			r._MatchWith = _MatchWith;
			r._ReplaceWith = _ReplaceWith;			
			r._Comment = _Comment;

			if(_Tests != null)
				r._Tests = (string[])_Tests.Clone();
			else
				r._Tests = new string[0];					

			return r;
		}

		#endregion
	}
}
