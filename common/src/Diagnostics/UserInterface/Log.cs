/*
 * Static facade over the "UserInterface" LogObject for messages, errors, warnings and exceptions,
 * each call passing its arguments unchanged to the shared instance.
 */
using System;
using System.Drawing;
using DevExpress.SolriNex.Diagnostics;

namespace DevExpress.SolriNex.Diagnostics.UserInterface {
	/// <summary>
	/// The "UserInterface" log channel: each member passes its arguments on to one LogObject.
	/// </summary>
	public sealed class Log {
		/// <summary>
		/// Created once by the type initializer; every member below goes through it.
		/// </summary>
		static LogObject g_LogObject = new LogObject("UserInterface", Color.FromArgb(200, 128, 255));

		private Log() {
		}
		public static void SendMsg(string message) { g_LogObject.SendMsg(message); }
		public static void SendMsg(string format, params object[] args) { g_LogObject.SendMsg(format, args); }
		public static void SendError(string message) { g_LogObject.SendError(message); }
		public static void SendError(string message, params object[] args) { g_LogObject.SendError(message, args); }
		/// <summary>
		/// The only warning form takes params, so SendWarning("text") binds here with args as an
		/// empty array rather than reaching a single-string overload.
		/// </summary>
		public static void SendWarning(string format, params object[] args) { g_LogObject.SendWarning(format, args); }
		public static void SendException(System.Exception value) { g_LogObject.SendException(value); }
		public static void SendException(string message, System.Exception value) { g_LogObject.SendException(message, value); }
		public static void SendErrorWithStackTrace(string message) { g_LogObject.SendErrorWithStackTrace(message); }
		public static void SendErrorWithStackTrace(string message, params object[] args) { g_LogObject.SendErrorWithStackTrace(message, args); }
	}
}
