/*
 * Static facade over the "TextViews" LogObject, the widest of these channels: stack traces,
 * errors, warnings, Win32 errors, Enter and Exit, and messages, most with an ImageType variant.
 * Every member passes its arguments unchanged to the one instance the type initializer creates, so
 * calls from every part of the program reach the same object.
 */
using System;
using System.Drawing;
using DevExpress.SolriNex.Diagnostics;

namespace DevExpress.SolriNex.Diagnostics.TextViews {
	/// <summary>
	/// The "TextViews" log channel: each member passes its arguments on to one LogObject.
	/// </summary>
	public sealed class Log {
		/// <summary>
		/// Shared by every member; the name and colour here are the only per-channel values handed
		/// to LogObject.
		/// </summary>
		static LogObject g_LogObject = new LogObject("TextViews", Color.FromArgb(128, 255, 255));

		private Log() {
		}
		public static void SendException(System.Exception value) { g_LogObject.SendException(value); }
		public static void SendException(string message, System.Exception value) { g_LogObject.SendException(message, value); }
		public static void SendStackTrace(string message) { g_LogObject.SendStackTrace(message); }
		public static void SendStackTrace(ImageType image, string message) { g_LogObject.SendStackTrace(image, message); }
		public static void SendStackTrace(string format, params object[] args) { g_LogObject.SendStackTrace(format, args); }
		public static void SendStackTrace(ImageType image, string format, params object[] args) { g_LogObject.SendStackTrace(image, format, args); }
		public static void SendError(string message) { g_LogObject.SendError(message); }
		public static void SendError(string message, params object[] args) { g_LogObject.SendError(message, args); }
		public static void SendWarning(string message) { g_LogObject.SendWarning(message); }
		public static void SendWarning(string message, params object[] args) { g_LogObject.SendWarning(message, args); }
		/// <summary>
		/// SendWin32Error comes in four forms, with or without an explicit code and with or without
		/// includeStack; each passes exactly the arguments it received and nothing more.
		/// </summary>
		public static void SendWin32Error() { g_LogObject.SendWin32Error(); }
		public static void SendWin32Error(bool includeStack) { g_LogObject.SendWin32Error(includeStack); }
		public static void SendWin32Error(int code) { g_LogObject.SendWin32Error(code); }
		public static void SendWin32Error(int code, bool includeStack) { g_LogObject.SendWin32Error(code, includeStack); }
		public static void SendErrorWithStackTrace(string message) { g_LogObject.SendErrorWithStackTrace(message); }
		public static void SendErrorWithStackTrace(string message, params object[] args) { g_LogObject.SendErrorWithStackTrace(message, args); }
		/// <summary>
		/// Enter and Exit each have five matching forms (bare, message, image plus message, format,
		/// image plus format), so every Enter shape has an Exit of the same shape.
		/// </summary>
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
		public static void SendMsg(string message) { g_LogObject.SendMsg(message); }
		public static void SendMsg(ImageType image, string message) { g_LogObject.SendMsg(image, message); }
		public static void SendMsg(string format, params object[] args) { g_LogObject.SendMsg(format, args); }
		/// <summary>
		/// A call such as SendMsg(img, "n={0}", 3) binds here; with nothing after the format it
		/// binds to the image-and-message overload instead.
		/// </summary>
		public static void SendMsg(ImageType image, string format, params object[] args) { g_LogObject.SendMsg(image, format, args); }
	}
}
