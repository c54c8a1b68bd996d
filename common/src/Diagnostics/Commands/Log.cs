using System;
using System.Drawing;
using DevExpress.SolriNex.Diagnostics;

namespace DevExpress.SolriNex.Diagnostics.Commands {
	/// <summary>
	/// The "Commands" log channel: each member passes its arguments on to one LogObject.
	/// </summary>
	public sealed class Log {
		static LogObject g_LogObject = new LogObject("Commands", Color.FromArgb(220, 160, 220));

		private Log() {
		}
		public static void SendException(System.Exception value) { g_LogObject.SendException(value); }
		public static void SendException(string message, System.Exception value) { g_LogObject.SendException(message, value); }
	}
}
