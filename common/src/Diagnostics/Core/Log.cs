/*
 * Gives code a static entry point to the "Core" log channel. Every overload passes its arguments
 * unchanged to one shared LogObject built with the category "Core" and a fixed colour. Formatting,
 * stack capture and nesting all happen in LogObject, so the entry each call produces is decided
 * there. The private constructor means the class is used only through its static members.
 */
using System;
using System.Drawing;
using DevExpress.SolriNex.Diagnostics;

namespace DevExpress.SolriNex.Diagnostics.Core {
	/// <summary>
	/// The "Core" log channel: each member passes its arguments on to one LogObject.
	/// </summary>
	public sealed class Log {
		/// <summary>
		/// The static initializer creates this before any member runs, so every call goes to the
		/// same channel object, and its constructor hands it to LogObjectManager.
		/// </summary>
		static LogObject g_LogObject = new LogObject("Core", Color.FromArgb(255, 200, 128));

		private Log() {
		}
		public static void SendException(System.Exception value) { g_LogObject.SendException(value); }
		public static void SendException(string message, System.Exception value) { g_LogObject.SendException(message, value); }
		public static void SendBool(string message, bool value) { g_LogObject.SendBool(message, value); }
		/// <summary>
		/// ImageType values reach the LogObject overloads that take an Enum, so the entry's image
		/// is the name of the ImageType member.
		/// </summary>
		public static void SendBool(ImageType image, string message, bool value) { g_LogObject.SendBool(image, message, value); }
		public static void SendError(string message) { g_LogObject.SendError(message); }
		public static void SendError(string message, params object[] args) { g_LogObject.SendError(message, args); }
		public static void SendExceptionSync(System.Exception value) { g_LogObject.SendExceptionSync(value); }
		public static void SendExceptionSync(string message, System.Exception value) { g_LogObject.SendExceptionSync(message, value); }
		public static void SendWarning(string message) { g_LogObject.SendWarning(message); }
		public static void SendWarning(string message, params object[] args) { g_LogObject.SendWarning(message, args); }
		public static void SendString(string message, string value) { g_LogObject.SendString(message, value); }
		public static void SendString(ImageType image, string message, string value) { g_LogObject.SendString(image, message, value); }
		/// <summary>
		/// Each string becomes its own line under the message.
		/// </summary>
		public static void SendStrings(string message, string[] value) { g_LogObject.SendStrings(message, value); }
		public static void SendStrings(ImageType image, string message, params string[] value) { g_LogObject.SendStrings(image, message, value); }
		public static void SendMsg(string message) { g_LogObject.SendMsg(message); }
		public static void SendMsg(ImageType image, string message) { g_LogObject.SendMsg(image, message); }
		public static void SendMsg(string format, params object[] args) { g_LogObject.SendMsg(format, args); }
		public static void SendMsg(ImageType image, string format, params object[] args) { g_LogObject.SendMsg(image, format, args); }
		public static void SendStackTrace(string message) { g_LogObject.SendStackTrace(message); }
		public static void SendStackTrace(ImageType image, string message) { g_LogObject.SendStackTrace(image, message); }
		public static void SendStackTrace(string format, params object[] args) { g_LogObject.SendStackTrace(format, args); }
		public static void SendStackTrace(ImageType image, string format, params object[] args) { g_LogObject.SendStackTrace(image, format, args); }
		public static void SendWarningWithStackTrace(string message) { g_LogObject.SendWarningWithStackTrace(message); }
		public static void SendWarningWithStackTrace(string message, params object[] args) { g_LogObject.SendWarningWithStackTrace(message, args); }
		public static void SendErrorWithStackTrace(string message) { g_LogObject.SendErrorWithStackTrace(message); }
		public static void SendErrorWithStackTrace(string message, params object[] args) { g_LogObject.SendErrorWithStackTrace(message, args); }
		/// <summary>
		/// With no text, the entry is the name of the method that called Log.Enter, because
		/// LogObject skips stack frames of any type named Log when it looks for the caller.
		/// </summary>
		public static void Enter() { g_LogObject.Enter(); }
		public static void Enter(string message) { g_LogObject.Enter(message); }
		public static void Enter(ImageType image, string message) { g_LogObject.Enter(image, message); }
		public static void Enter(string format, params object[] args) { g_LogObject.Enter(format, args); }
		public static void Enter(ImageType image, string format, params object[] args) { g_LogObject.Enter(image, format, args); }
		/// <summary>
		/// Exit closes the level before writing its text. For example, Enter("load") and
		/// Exit("done") put both texts at the outer level, and the entries between them sit one
		/// level deeper.
		/// </summary>
		public static void Exit() { g_LogObject.Exit(); }
		public static void Exit(string message) { g_LogObject.Exit(message); }
		public static void Exit(ImageType image, string message) { g_LogObject.Exit(image, message); }
		public static void Exit(string format, params object[] args) { g_LogObject.Exit(format, args); }
		public static void Exit(ImageType image, string format, params object[] args) { g_LogObject.Exit(image, format, args); }
		/// <summary>
		/// The overload is picked by the value's static type. Send("count", 3) reaches SendInt and
		/// logs "count = 3", Send("p", new Point(1, 2)) logs the Point's ToString, and a value
		/// typed as object goes to SendObject.
		/// </summary>
		public static void Send(string message) { g_LogObject.Send(message); }
		public static void Send(string message, bool value) { g_LogObject.Send(message, value); }
		public static void Send(string message, byte value) { g_LogObject.Send(message, value); }
		public static void Send(string message, short value) { g_LogObject.Send(message, value); }
		public static void Send(string message, int value) { g_LogObject.Send(message, value); }
		public static void Send(string message, long value) { g_LogObject.Send(message, value); }
		public static void Send(string message, Point value) { g_LogObject.Send(message, value); }
		public static void Send(string message, Rectangle value) { g_LogObject.Send(message, value); }
		public static void Send(string message, Size value) { g_LogObject.Send(message, value); }
		public static void Send(string message, string value) { g_LogObject.Send(message, value); }
		public static void Send(string message, string[] value) { g_LogObject.Send(message, value); }
		public static void Send(string message, object value) { g_LogObject.Send(message, value); }
	}
}
