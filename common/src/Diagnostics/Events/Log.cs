/*
 * Gives code a static entry point to the "Events" log channel, passing each call unchanged to one
 * shared LogObject built on first use. Only messages and warnings are offered, the warnings with
 * or without the caller's stack.
 */
using System;
using System.Drawing;
using DevExpress.SolriNex.Diagnostics;

namespace DevExpress.SolriNex.Diagnostics.Events {
	/// <summary>
	/// The "Events" log channel: each member passes its arguments on to one LogObject.
	/// </summary>
	public sealed class Log {
		static LogObject g_LogObject = new LogObject("Events", Color.FromArgb(220, 220, 160));

		private Log() {
		}
		/// <summary>
		/// Adds a Warning entry whose lines are the current call stack.
		/// </summary>
		public static void SendWarningWithStackTrace(string message) { g_LogObject.SendWarningWithStackTrace(message); }
		public static void SendWarningWithStackTrace(string message, params object[] args) { g_LogObject.SendWarningWithStackTrace(message, args); }
		public static void SendMsg(string message) { g_LogObject.SendMsg(message); }
		public static void SendMsg(string format, params object[] args) { g_LogObject.SendMsg(format, args); }
		public static void SendWarning(string message) { g_LogObject.SendWarning(message); }
		public static void SendWarning(string message, params object[] args) { g_LogObject.SendWarning(message, args); }
	}
}
