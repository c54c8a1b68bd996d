using System;
using System.Drawing;
using DevExpress.SolriNex.Diagnostics;

namespace DevExpress.ZenmeRix.Diagnostics.MetaData {
	/// <summary>
	/// The "MetaData" log channel: each member passes its arguments on to one LogObject.
	/// </summary>
	public sealed class Log {
		static LogObject g_LogObject = new LogObject("MetaData", Color.FromArgb(220, 255, 100));

		private Log() {
		}
		public static void SendMsg(string message) { g_LogObject.SendMsg(message); }
		public static void SendMsg(string format, params object[] args) { g_LogObject.SendMsg(format, args); }
	}
}
