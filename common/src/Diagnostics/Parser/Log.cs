/*
 * Static facade over the "Parser" LogObject, with typed Send overloads for common values; each
 * call goes to the one shared instance, and C# overload resolution picks which LogObject.Send runs
 * from the value's static type.
 */
using System;
using System.Drawing;
using DevExpress.SolriNex.Diagnostics;

namespace DevExpress.SolriNex.Diagnostics.Parser {
	/// <summary>
	/// The "Parser" log channel: each member passes its arguments on to one LogObject.
	/// </summary>
	public sealed class Log {
		static LogObject g_LogObject = new LogObject("Parser", Color.FromArgb(200, 255, 128));

		private Log() {
		}
		/// <summary>
		/// A lone string binds here rather than to the params overload, because C# prefers the
		/// normal form over the expanded one, so it reaches LogObject.SendMsg(string) with no args
		/// array.
		/// </summary>
		public static void SendMsg(string message) { g_LogObject.SendMsg(message); }
		public static void SendMsg(string format, params object[] args) { g_LogObject.SendMsg(format, args); }
		public static void SendErrorWithStackTrace(string message) { g_LogObject.SendErrorWithStackTrace(message); }
		public static void SendErrorWithStackTrace(string message, params object[] args) { g_LogObject.SendErrorWithStackTrace(message, args); }
		public static void SendException(System.Exception value) { g_LogObject.SendException(value); }
		public static void SendException(string message, System.Exception value) { g_LogObject.SendException(message, value); }
		public static void SendExceptionSync(System.Exception value) { g_LogObject.SendExceptionSync(value); }
		public static void SendExceptionSync(string message, System.Exception value) { g_LogObject.SendExceptionSync(message, value); }
		public static void SendError(string message) { g_LogObject.SendError(message); }
		public static void SendError(string message, params object[] args) { g_LogObject.SendError(message, args); }
		public static void Send(string message) { g_LogObject.Send(message); }
		public static void Send(string message, bool value) { g_LogObject.Send(message, value); }
		public static void Send(string message, byte value) { g_LogObject.Send(message, value); }
		public static void Send(string message, short value) { g_LogObject.Send(message, value); }
		public static void Send(string message, int value) { g_LogObject.Send(message, value); }
		public static void Send(string message, long value) { g_LogObject.Send(message, value); }
		public static void Send(string message, Point value) { g_LogObject.Send(message, value); }
		public static void Send(string message, Rectangle value) { g_LogObject.Send(message, value); }
		public static void Send(string message, Size value) { g_LogObject.Send(message, value); }
		/// <summary>
		/// A bare null literal fits both this and the string[] overload and neither is better, so
		/// such a call won't compile without a cast.
		/// </summary>
		public static void Send(string message, string value) { g_LogObject.Send(message, value); }
		public static void Send(string message, string[] value) { g_LogObject.Send(message, value); }
		/// <summary>
		/// Catch-all for any other value; a value whose static type is object lands here even when
		/// it holds, say, an int.
		/// </summary>
		public static void Send(string message, object value) { g_LogObject.Send(message, value); }
	}
}
