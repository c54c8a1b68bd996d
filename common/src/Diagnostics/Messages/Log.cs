/*
 * Static facade over the "Messages" LogObject for stack traces, exceptions and nesting levels;
 * each call passes its arguments unchanged to the one shared instance in the field.
 */
using System;
using System.Drawing;
using DevExpress.SolriNex.Diagnostics;

namespace DevExpress.SolriNex.Diagnostics.Messages {
	/// <summary>
	/// The "Messages" log channel: each member passes its arguments on to one LogObject.
	/// </summary>
	public sealed class Log {
		static LogObject g_LogObject = new LogObject("Messages", Color.FromArgb(255, 128, 200));

		/// <summary>
		/// Private so the class can't be instantiated; every member is static.
		/// </summary>
		private Log() {
		}
		public static void SendErrorWithStackTrace(string message) { g_LogObject.SendErrorWithStackTrace(message); }
		public static void SendErrorWithStackTrace(string message, params object[] args) { g_LogObject.SendErrorWithStackTrace(message, args); }
		public static void SendStackTrace(string message) { g_LogObject.SendStackTrace(message); }
		public static void SendStackTrace(string format, params object[] args) { g_LogObject.SendStackTrace(format, args); }
		public static void SendException(System.Exception value) { g_LogObject.SendException(value); }
		public static void SendException(string message, System.Exception value) { g_LogObject.SendException(message, value); }
		/// <summary>
		/// IncreaseLevel and DecreaseLevel reach the same shared object, so a level one caller
		/// raises is seen by every other caller of this channel until it is lowered.
		/// </summary>
		public static void IncreaseLevel() { g_LogObject.IncreaseLevel(); }
		public static void IncreaseLevel(string message) { g_LogObject.IncreaseLevel(message); }
		public static void IncreaseLevel(string format, params object[] args) { g_LogObject.IncreaseLevel(format, args); }
		public static void DecreaseLevel() { g_LogObject.DecreaseLevel(); }
	}
}
