/*
 * Gives code a static entry point to the "General" log channel, passing each call unchanged to one
 * shared LogObject built on first use. Besides messages, warnings, errors and exceptions, it
 * exposes the raw IncreaseLevel and DecreaseLevel calls, which nest entries without the Enter and
 * Exit wording.
 */
using System;
using System.Drawing;
using DevExpress.SolriNex.Diagnostics;

namespace DevExpress.SolriNex.Diagnostics.General {
	/// <summary>
	/// The "General" log channel: each member passes its arguments on to one LogObject.
	/// </summary>
	public sealed class Log {
		static LogObject g_LogObject = new LogObject("General", Color.FromArgb(128, 200, 255));

		private Log() {
		}
		public static void SendErrorWithStackTrace(string message) { g_LogObject.SendErrorWithStackTrace(message); }
		public static void SendErrorWithStackTrace(string message, params object[] args) { g_LogObject.SendErrorWithStackTrace(message, args); }
		public static void SendException(System.Exception value) { g_LogObject.SendException(value); }
		public static void SendException(string message, System.Exception value) { g_LogObject.SendException(message, value); }
		/// <summary>
		/// IncreaseLevel with text logs it at the current level and then opens a new one.
		/// DecreaseLevel takes no text and only closes a level.
		/// </summary>
		public static void IncreaseLevel() { g_LogObject.IncreaseLevel(); }
		public static void IncreaseLevel(string message) { g_LogObject.IncreaseLevel(message); }
		public static void IncreaseLevel(string format, params object[] args) { g_LogObject.IncreaseLevel(format, args); }
		public static void DecreaseLevel() { g_LogObject.DecreaseLevel(); }
		public static void SendError(string message) { g_LogObject.SendError(message); }
		public static void SendError(string message, params object[] args) { g_LogObject.SendError(message, args); }
		public static void SendString(string message, string value) { g_LogObject.SendString(message, value); }
		public static void SendMsg(string message) { g_LogObject.SendMsg(message); }
		public static void SendMsg(string format, params object[] args) { g_LogObject.SendMsg(format, args); }
		public static void SendWarning(string message) { g_LogObject.SendWarning(message); }
		public static void SendWarning(string message, params object[] args) { g_LogObject.SendWarning(message, args); }
		public static void SendExceptionSync(System.Exception value) { g_LogObject.SendExceptionSync(value); }
		public static void SendExceptionSync(string message, System.Exception value) { g_LogObject.SendExceptionSync(message, value); }
		/// <summary>
		/// Logs "message = value", so SendInt("items", 4) gives "items = 4".
		/// </summary>
		public static void SendInt(string message, int value) { g_LogObject.SendInt(message, value); }
		public static void SendWarningWithStackTrace(string message) { g_LogObject.SendWarningWithStackTrace(message); }
		public static void SendWarningWithStackTrace(string message, params object[] args) { g_LogObject.SendWarningWithStackTrace(message, args); }
		/// <summary>
		/// The data object becomes the entry's lines: a string is split at line breaks, and a
		/// collection gives one line per item.
		/// </summary>
		public static void SendMsgData(string message, object data) { g_LogObject.SendMsgData(message, data); }
	}
}
