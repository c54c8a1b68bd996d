/*
 * Static facade over the "Templates" LogObject for errors, exceptions and messages; each call
 * passes its arguments unchanged to the shared instance, which the type initializer creates before
 * first use.
 */
using System;
using System.Drawing;
using DevExpress.SolriNex.Diagnostics;

namespace DevExpress.SolriNex.Diagnostics.Templates {
	/// <summary>
	/// The "Templates" log channel: each member passes its arguments on to one LogObject.
	/// </summary>
	public sealed class Log {
		static LogObject g_LogObject = new LogObject("Templates", Color.FromArgb(128, 255, 200));

		private Log() {
		}
		public static void SendError(string message) { g_LogObject.SendError(message); }
		public static void SendError(string message, params object[] args) { g_LogObject.SendError(message, args); }
		public static void SendException(System.Exception value) { g_LogObject.SendException(value); }
		public static void SendException(string message, System.Exception value) { g_LogObject.SendException(message, value); }
		public static void SendMsg(string message) { g_LogObject.SendMsg(message); }
		/// <summary>
		/// A call with a format alone binds to SendMsg(string) instead, so this overload is only
		/// reached when at least one argument follows the format or an array is passed.
		/// </summary>
		public static void SendMsg(string format, params object[] args) { g_LogObject.SendMsg(format, args); }
	}
}
