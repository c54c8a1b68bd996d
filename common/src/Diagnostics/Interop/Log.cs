/*
 * Gives code a static entry point to the "Interop" log channel, passing each call unchanged to one
 * shared LogObject created on first use. It offers only warnings and errors that carry the current
 * call stack.
 */
using System;
using System.Drawing;
using DevExpress.SolriNex.Diagnostics;

namespace DevExpress.SolriNex.Diagnostics.Interop {
	/// <summary>
	/// The "Interop" log channel: each member passes its arguments on to one LogObject.
	/// </summary>
	public sealed class Log {
		static LogObject g_LogObject = new LogObject("Interop", Color.FromArgb(255, 255, 128));

		private Log() {
		}
		/// <summary>
		/// LogObject captures the stack at the time of the call and logs one line per frame.
		/// </summary>
		public static void SendWarningWithStackTrace(string message) { g_LogObject.SendWarningWithStackTrace(message); }
		public static void SendWarningWithStackTrace(string message, params object[] args) { g_LogObject.SendWarningWithStackTrace(message, args); }
		public static void SendErrorWithStackTrace(string message) { g_LogObject.SendErrorWithStackTrace(message); }
		public static void SendErrorWithStackTrace(string message, params object[] args) { g_LogObject.SendErrorWithStackTrace(message, args); }
	}
}
