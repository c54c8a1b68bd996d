/*
 * Gives code one static entry point to the "Menus" channel: every call goes straight to the single
 * LogObject held in the static field, with its arguments unchanged.
 */
using System;
using System.Drawing;
using DevExpress.SolriNex.Diagnostics;

namespace DevExpress.SolriNex.Diagnostics.Menus {
	/// <summary>
	/// The "Menus" log channel: each member passes its arguments on to one LogObject.
	/// </summary>
	public sealed class Log {
		/// <summary>
		/// The type initializer builds this once, before any member first uses it, so all callers
		/// share this one instance.
		/// </summary>
		static LogObject g_LogObject = new LogObject("Menus", Color.FromArgb(255, 160, 160));

		private Log() {
		}
		public static void SendException(System.Exception value) { g_LogObject.SendException(value); }
		public static void SendException(string message, System.Exception value) { g_LogObject.SendException(message, value); }
		public static void SendError(string message) { g_LogObject.SendError(message); }
		public static void SendError(string message, params object[] args) { g_LogObject.SendError(message, args); }
		public static void SendMsg(string message) { g_LogObject.SendMsg(message); }
		public static void SendMsg(string format, params object[] args) { g_LogObject.SendMsg(format, args); }
	}
}
