using System;
using System.Drawing;
using DevExpress.SolriNex.Diagnostics;

namespace DevExpress.SolriNex.Diagnostics.RegEx {
	/// <summary>
	/// The "RegEx" log channel: each member passes its arguments on to one LogObject.
	/// </summary>
	public sealed class Log {
		static LogObject g_LogObject = new LogObject("RegEx", Color.FromArgb(240, 200, 160));

		private Log() {
		}
		public static void SendException(System.Exception value) { g_LogObject.SendException(value); }
		public static void SendException(string message, System.Exception value) { g_LogObject.SendException(message, value); }
	}
}
