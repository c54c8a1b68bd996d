/*
 * Keeps named text logs in memory, each one a string stored under its name in a single Hashtable.
 * Setting ActiveLogName creates that log if it is absent and makes it the target of the overloads
 * that take no log name. Any write to a name with no entry is silently dropped.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Text;

namespace DevExpress.SolriNex.Core {
	/// <summary>
	/// Summary description for TestLogs.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class TestLogs {
		/// <summary>
		/// Maps each log name to its accumulated text; an entry exists only after ActiveLogName has
		/// been set to that name.
		/// </summary>
		private Hashtable _TestLogs;
		private string _ActiveLogName;
		#region Constructor
		public TestLogs() {
			_TestLogs = new System.Collections.Hashtable();
		}
		#endregion
		/// <summary>
		/// Walks the InnerException chain from the outermost exception inward, writing three lines
		/// per level: message, source and stack trace.
		/// </summary>
		private string GetExceptionString(Exception e) {
			StringBuilder sb = new StringBuilder("");
			while(e != null) {
				sb.AppendFormat("{0}\r\n {1}\r\n {2}\r\n", e.Message, e.Source, e.StackTrace);
				e = e.InnerException;
			}
			return sb.ToString();
		}
		public void WriteException(string log, Exception e) {
			if (_TestLogs.ContainsKey(log))
				_TestLogs[log] = String.Format("{0}\r\n{1}", _TestLogs[log],GetExceptionString(e));
		}
		public void WriteException(Exception e) {
			WriteException(_ActiveLogName, e);
		}
		public void WriteFormat(string log, string format, params object[] args) {
			if (_TestLogs.ContainsKey(log)) {
				_TestLogs[log] = _TestLogs[log] + String.Format(format, args);
			}
		}
		public void Write(string aLog, string aString) {
			if (_TestLogs.ContainsKey(aLog))
				_TestLogs[aLog] = String.Format("{0}{1}", _TestLogs[aLog], aString);
		}
		/// <summary>
		/// The line break goes before aString rather than after it, so a Write that follows stays
		/// on the same line.
		/// </summary>
		public void WriteLine(string aLog, string aString) {
			if (_TestLogs.ContainsKey(aLog))
				_TestLogs[aLog] = String.Format("{0}\r\n{1}", _TestLogs[aLog], aString);
		}
		public void Write(string aString) {
			Write(_ActiveLogName, aString);
		}
		public void WriteFormat(string format, params object[] args) {
			WriteFormat(_ActiveLogName, format, args);
		}
		public void WriteLine(string aString) {
			WriteLine(_ActiveLogName, aString);
		}
		public void Write(string aLog, params object[] aObjects) {
			if (_TestLogs.ContainsKey(aLog))
				for(int i = 0; i < aObjects.Length; i++) {
					_TestLogs[aLog] = string.Format("{0}{1}", _TestLogs[aLog], aObjects[i].ToString());
				}
		}
		public void Write(params object[] aObjects) {
			Write(_ActiveLogName, aObjects);
		}
		public void Clear(string aLog) {
			// Clear removes the entry itself, so writes through the unchanged active name are
			// dropped until ActiveLogName is set again.
			if (_TestLogs.ContainsKey(aLog))
				_TestLogs.Remove(aLog);
		}
		public void Clear() {
			Clear(_ActiveLogName);
		}
		public string ActiveLog {
			get { return (string)_TestLogs[_ActiveLogName]; }
		}
		public string ActiveLogName {
			get { return _ActiveLogName; }
			set { 
				if (!_TestLogs.ContainsKey(value)) {
					_TestLogs[value] = "";
				}
				_ActiveLogName = value;
			}
		}
		public ICollection Names {
			get { return _TestLogs.Keys; }
		}
		public ICollection Values {
			get { return _TestLogs.Values; }
		}
		public string this[string aLog] {
			// An unknown name gives an empty string here, whereas ActiveLog gives null for a
			// missing entry.
			get { return _TestLogs.Contains(aLog)?(string)_TestLogs[aLog]:""; }
		}
	}
}
