/*
 * Gives code a static entry point to the "Intellassist" log channel, passing errors with the call
 * stack and exceptions unchanged to one shared LogObject created on first use.
 */
using System;
using System.Drawing;
using DevExpress.SolriNex.Diagnostics;

namespace DevExpress.SolriNex.Diagnostics.Intellassist {
	/// <summary>
	/// The "Intellassist" log channel: each member passes its arguments on to one LogObject.
	/// </summary>
	public sealed class Log {
		static LogObject g_LogObject = new LogObject("Intellassist", Color.FromArgb(160, 160, 255));

		private Log() {
		}
		public static void SendErrorWithStackTrace(string message) { g_LogObject.SendErrorWithStackTrace(message); }
		public static void SendErrorWithStackTrace(string message, params object[] args) { g_LogObject.SendErrorWithStackTrace(message, args); }
		/// <summary>
		/// The entry text is the exception's type name and message, and its full ToString becomes
		/// the entry's lines.
		/// </summary>
		public static void SendException(System.Exception value) { g_LogObject.SendException(value); }
		public static void SendException(string message, System.Exception value) { g_LogObject.SendException(message, value); }
	}
}
