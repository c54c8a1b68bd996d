/*
 * Static facade over the "ToolWindows" LogObject: exceptions, Enter and Exit, update bracketing,
 * errors, warnings and string lists. Each member passes its arguments unchanged to the one
 * LogObject in the field, so calls from different callers all reach the same object.
 */
using System;
using System.Drawing;
using DevExpress.SolriNex.Diagnostics;

namespace DevExpress.SolriNex.Diagnostics.ToolWindows {
	/// <summary>
	/// The "ToolWindows" log channel: each member passes its arguments on to one LogObject.
	/// </summary>
	public sealed class Log {
		static LogObject g_LogObject = new LogObject("ToolWindows", Color.FromArgb(160, 255, 160));

		private Log() {
		}
		public static void SendException(System.Exception value) { g_LogObject.SendException(value); }
		public static void SendException(string message, System.Exception value) { g_LogObject.SendException(message, value); }
		public static void Enter() { g_LogObject.Enter(); }
		public static void Enter(string message) { g_LogObject.Enter(message); }
		public static void Enter(ImageType image, string message) { g_LogObject.Enter(image, message); }
		public static void Enter(string format, params object[] args) { g_LogObject.Enter(format, args); }
		public static void Enter(ImageType image, string format, params object[] args) { g_LogObject.Enter(image, format, args); }
		public static void Exit() { g_LogObject.Exit(); }
		public static void Exit(string message) { g_LogObject.Exit(message); }
		public static void Exit(ImageType image, string message) { g_LogObject.Exit(image, message); }
		public static void Exit(string format, params object[] args) { g_LogObject.Exit(format, args); }
		public static void Exit(ImageType image, string format, params object[] args) { g_LogObject.Exit(image, format, args); }
		/// <summary>
		/// BeginUpdate and EndUpdate only forward; any pairing between them is left to callers and
		/// LogObject.
		/// </summary>
		public static void BeginUpdate() { g_LogObject.BeginUpdate(); }
		public static void EndUpdate() { g_LogObject.EndUpdate(); }
		public static void SendError(string message) { g_LogObject.SendError(message); }
		public static void SendError(string message, params object[] args) { g_LogObject.SendError(message, args); }
		/// <summary>
		/// Takes an array, not params, so callers pass a string[] here; listing strings inline
		/// needs the image overload, whose value is params.
		/// </summary>
		public static void SendStrings(string message, string[] value) { g_LogObject.SendStrings(message, value); }
		public static void SendStrings(ImageType image, string message, params string[] value) { g_LogObject.SendStrings(image, message, value); }
		public static void SendWarning(string message) { g_LogObject.SendWarning(message); }
		public static void SendWarning(string message, params object[] args) { g_LogObject.SendWarning(message, args); }
		/// <summary>
		/// SendWarning and SendWarningWithStackTrace with the same message differ only in which
		/// LogObject method they reach.
		/// </summary>
		public static void SendWarningWithStackTrace(string message) { g_LogObject.SendWarningWithStackTrace(message); }
		public static void SendWarningWithStackTrace(string message, params object[] args) { g_LogObject.SendWarningWithStackTrace(message, args); }
	}
}
