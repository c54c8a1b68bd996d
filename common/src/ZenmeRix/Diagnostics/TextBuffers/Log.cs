using System;
using System.Drawing;
using DevExpress.SolriNex.Diagnostics;

namespace DevExpress.ZenmeRix.Diagnostics.TextBuffers {
	/// <summary>
	/// The "TextBuffers" log channel: each member passes its arguments on to one LogObject.
	/// </summary>
	public sealed class Log {
		static LogObject g_LogObject = new LogObject("TextBuffers", Color.FromArgb(100, 220, 255));

		private Log() {
		}
		public static void SendErrorWithStackTrace(string message) { g_LogObject.SendErrorWithStackTrace(message); }
		public static void SendErrorWithStackTrace(string message, params object[] args) { g_LogObject.SendErrorWithStackTrace(message, args); }
	}
}
