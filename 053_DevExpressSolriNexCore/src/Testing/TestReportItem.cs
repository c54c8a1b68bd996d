/*
 * Represents one node of a serializable test report tree: a name, a status that starts at Pending,
 * a log, and child items.
 */
using System;
using System.Runtime.Serialization.Formatters.Binary;

namespace DevExpress.SolriNex.Core.Testing {
	[Serializable]
	public class TestReportItem {
		private string _Name;
		private string _Log;
		private TestState _Status;
		private TestReportItemCollection _Items;

		#region Constructor
		public TestReportItem(string name) {
			_Name = name;
			_Items = new TestReportItemCollection();
			_Status = TestState.Pending;
			_Log = string.Empty;
		}
		#endregion

		#region Properties
		public string Log {
			get { return _Log; }
			set { _Log = value; }
		}
		public TestState Status {
			get { return _Status; }
			set { _Status = value; }
		}
		public string Name {
			get { return _Name; }
			set {
				if (_Name == value)
					return;
				_Name = value;
			}
		}
		public TestReportItemCollection Items {
			get { return _Items; }
		}
		#endregion

		public override string ToString() {
			return _Name;
		}

		
		/// <summary>
		/// The separator doubles at each level: with "-", the root line starts "-", its children
		/// "--" and its grandchildren "----". Each node adds a name line and a log line.
		/// </summary>
		public string ToStringWithNodes(string separator) {
			string result = "";
			result += separator + _Name + "\r\n" + _Log + "\r\n";
			foreach(TestReportItem item in Items) {
				result += item.ToStringWithNodes(separator + separator);
			}
			return result;
		}
		/// <summary>
		/// The copy gets a new child collection that holds the same child objects, so a change to a
		/// child shows in both trees.
		/// </summary>
		public TestReportItem Clone() {
			TestReportItem res = new TestReportItem(Name);
			res.Status = Status;
			res.Log = Log;
			foreach(TestReportItem item in Items) {
				res.Items.Add(item);
			}
			return res;
		}
	}
}
