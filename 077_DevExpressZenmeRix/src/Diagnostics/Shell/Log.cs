/*
 * Gives the shell code a static logging entry point: every public method hands its arguments
 * unchanged to one shared LogObject, so callers never build or pass around a logger of their own.
 * That object is created once, when the class is first used, with the category name "Shell" and a
 * fixed colour, and all output from this class goes through it. Typed overloads let the compiler
 * choose the matching LogObject call from the static type of each argument. The class holds no
 * state besides that single reference, so whatever pairing Enter and Exit, IncreaseLevel and
 * DecreaseLevel, or BeginUpdate and EndUpdate need rests entirely on LogObject.
 */
using System;
using System.Drawing;
using DevExpress.SolriNex.Diagnostics;

namespace DevExpress.ZenmeRix.Diagnostics.Shell {
	/// <summary>
	/// Sealed and given only a private constructor, so it can neither be derived from nor created
	/// and is used purely through its static members.
	/// </summary>
	public sealed class Log {
		/// <summary>
		/// The one instance every method below forwards to. Its static initializer runs once,
		/// before the first member of Log is used, so the category name and colour are fixed for
		/// the life of the process.
		/// </summary>
		static LogObject g_LogObject = new LogObject("Shell", Color.FromArgb(195, 107, 255));

		private Log() {
			//  Private constructor ensures this class can never be instantiated
		} // Log
		#region Logging: Send
		/// <summary>
		/// Overloads are chosen at compile time from the static type of value. A char goes to the
		/// int overload, an sbyte to short and a uint to long, while float, double, decimal and
		/// ulong have no typed overload and fall through to the object one.
		/// </summary>
		public static void		Send(string message){g_LogObject.Send(message);}
		public static void		Send(string message, bool value){g_LogObject.Send(message, value);}
		public static void		Send(string message, byte value){g_LogObject.Send(message, value);}
		public static void		Send(string message, short value){g_LogObject.Send(message, value);}
		public static void		Send(string message, int value){g_LogObject.Send(message, value);}
		public static void		Send(string message, long value){g_LogObject.Send(message, value);}
		public static void		Send(string message, Point value){g_LogObject.Send(message, value);}
		public static void		Send(string message, Rectangle value){g_LogObject.Send(message, value);}
		public static void		Send(string message, Size value){g_LogObject.Send(message, value);}
		/// <summary>
		/// A bare null literal for value does not compile against these overloads, because it
		/// converts equally well to string and string[]; cast it to choose one.
		/// </summary>
		public static void		Send(string message, string value){g_LogObject.Send(message, value);}
		public static void		Send(string message, string[] value){g_LogObject.Send(message, value);}
		/// <summary>
		/// Catch-all overload: a Point, Rectangle or Size held in an object variable lands here,
		/// not in its typed overload, because the choice is made from the static type.
		/// </summary>
		public static void		Send(string message, object value){g_LogObject.Send(message, value);}
		#endregion
		#region Logging: SendMsgData
		public static void		SendMsgData(string message, object data){g_LogObject.SendMsgData(message, data);}
		public static void		SendMsgData(ImageType image, string message, object data){g_LogObject.SendMsgData(image, message, data);}
		#endregion
		#region Logging: SendMsg
		public static void		SendMsg(string message){g_LogObject.SendMsg(message);}
		public static void		SendMsg(ImageType image, string message){g_LogObject.SendMsg(image, message);}
		/// <summary>
		/// SendMsg with only a string binds to the single-argument overload above, not to this one
		/// with an empty args array; a string followed by arguments binds here, so that string is
		/// passed on as the format.
		/// </summary>
		public static void		SendMsg(string format, params object[] args){g_LogObject.SendMsg(format, args);}
		public static void		SendMsg(ImageType image, string format, params object[] args){g_LogObject.SendMsg(image, format, args);}
		#endregion
		#region Logging: SendEnum
		public static void		SendEnum(string message, object value){g_LogObject.SendEnum(message, value);}
		#endregion
		#region Logging: SendError
		public static void		SendError(string message){g_LogObject.SendError(message);}
		/// <summary>
		/// SendError("text") binds to the overload above; only calls with extra arguments reach
		/// this one, and a single object[] argument is passed as args itself rather than wrapped in
		/// a new array.
		/// </summary>
		public static void		SendError(string message, params object[] args){g_LogObject.SendError(message, args);}
		public static void		SendErrorWithStackTrace(string message){g_LogObject.SendErrorWithStackTrace(message);}
		public static void		SendErrorWithStackTrace(string message, params object[] args){g_LogObject.SendErrorWithStackTrace(message, args);}
		#endregion
		#region Logging: SendWarning
		public static void		SendWarning(string message){g_LogObject.SendWarning(message);}
		public static void		SendWarning(string message, params object[] args){g_LogObject.SendWarning(message, args);}
		public static void		SendWarningWithStackTrace(string message){g_LogObject.SendWarningWithStackTrace(message);}
		public static void		SendWarningWithStackTrace(string message, params object[] args){g_LogObject.SendWarningWithStackTrace(message, args);}
		#endregion
		#region Logging: SendAssigned, SendBool, SendByte, SendShort, SendInt, SendLong, SendNumAsHex...
		public static void		SendAssigned(string message, object value){g_LogObject.SendAssigned(message, value);}
		public static void		SendAssigned(ImageType image, string message, object value){g_LogObject.SendAssigned(image, message, value);}
		public static void		SendBool(string message, bool value){g_LogObject.SendBool(message, value);}
		public static void		SendBool(ImageType image, string message, bool value){g_LogObject.SendBool(image, message, value);}
		public static void		SendByte(string message, byte value){g_LogObject.SendByte(message, value);}
		public static void		SendByte(ImageType image, string message, byte value){g_LogObject.SendByte(image, message, value);}
		public static void		SendShort(string message, short value){g_LogObject.SendShort(message, value);}
		public static void		SendShort(ImageType image, string message, short value){g_LogObject.SendShort(image, message, value);}
		public static void		SendInt(string message, int value){g_LogObject.SendInt(message, value);}
		public static void		SendInt(ImageType image, string message, int value){g_LogObject.SendInt(image, message, value);}
		public static void		SendLong(string message, long value){g_LogObject.SendLong(message, value);}
		public static void		SendLong(ImageType image, string message, long value){g_LogObject.SendLong(image, message, value);}
		/// <summary>
		/// One SendNumAsHex overload exists per integer width. An int literal such as 255 binds to
		/// the int overload even though it fits in a byte, so cast to byte or short to choose the
		/// narrower one.
		/// </summary>
		public static void		SendNumAsHex(string message, byte value){g_LogObject.SendNumAsHex(message, value);}
		public static void		SendNumAsHex(ImageType image, string message, byte value){g_LogObject.SendNumAsHex(image, message, value);}
		public static void		SendNumAsHex(string message, short value){g_LogObject.SendNumAsHex(message, value);}
		public static void		SendNumAsHex(ImageType image, string message, short value){g_LogObject.SendNumAsHex(image, message, value);}
		public static void		SendNumAsHex(string message, int value){g_LogObject.SendNumAsHex(message, value);}
		public static void		SendNumAsHex(ImageType image, string message, int value){g_LogObject.SendNumAsHex(image, message, value);}
		public static void		SendNumAsHex(string message, long value){g_LogObject.SendNumAsHex(message, value);}
		public static void		SendNumAsHex(ImageType image, string message, long value){g_LogObject.SendNumAsHex(image, message, value);}
		#endregion
		#region Logging: SendPoint, SendRectangle, SendSize, SendString, SendStrings
		/// <summary>
		/// Point, Rectangle and Size are structs, so each call passes a copy and nothing the logger
		/// does can change the caller's value.
		/// </summary>
		public static void		SendPoint(string message, Point value){g_LogObject.SendPoint(message, value);}
		public static void		SendPoint(ImageType image, string message, Point value){g_LogObject.SendPoint(image, message, value);}
		public static void		SendRectangle(string message, Rectangle value){g_LogObject.SendRectangle(message, value);}
		public static void		SendRectangle(ImageType image, string message, Rectangle value){g_LogObject.SendRectangle(image, message, value);}
		public static void		SendSize(string message, Size value){g_LogObject.SendSize(message, value);}
		public static void		SendSize(ImageType image, string message, Size value){g_LogObject.SendSize(image, message, value);}
		public static void		SendString(string message, string value){g_LogObject.SendString(message, value);}
		public static void		SendString(ImageType image, string message, string value){g_LogObject.SendString(image, message, value);}
		public static void		SendStrings(string message, string[] value){g_LogObject.SendStrings(message, value);}
		public static void		SendStrings(ImageType image, string message, string[] value){g_LogObject.SendStrings(image, message, value);}
		#endregion
		#region Logging: SendException, SendObject, SendStackTrace, SendWin32Error
		public static void		SendException(System.Exception value){g_LogObject.SendException(value);}
		public static void		SendException(string message, System.Exception value){g_LogObject.SendException(message, value);}
		public static void		SendObject(object value){g_LogObject.SendObject(value);}
		public static void		SendObject(string message, object value){g_LogObject.SendObject(message, value);}
		public static void		SendStackTrace(string message){g_LogObject.SendStackTrace(message);}
		public static void		SendStackTrace(ImageType image, string message){g_LogObject.SendStackTrace(image, message);}
		public static void		SendStackTrace(string format, params object[] args){g_LogObject.SendStackTrace(format, args);}
		public static void		SendStackTrace(ImageType image, string format, params object[] args){g_LogObject.SendStackTrace(image, format, args);}
		public static void		SendWin32Error(){g_LogObject.SendWin32Error();}
		public static void		SendWin32Error(bool includeStack){g_LogObject.SendWin32Error(includeStack);}
		public static void		SendWin32Error(int code){g_LogObject.SendWin32Error(code);}
		public static void		SendWin32Error(int code, bool includeStack){g_LogObject.SendWin32Error(code, includeStack);}
		#endregion
		#region Logging: SendMethod
		/// <summary>
		/// With no arguments this binds to the parameterless overload; the params version below is
		/// used only when values are given, and a single object[] argument is handed over as the
		/// whole list.
		/// </summary>
		public static void		SendMethod(){g_LogObject.SendMethod();}
		public static void		SendMethod(params object[] parameterValues){g_LogObject.SendMethod(parameterValues);}
		#endregion
		#region Logging: Indention
		/// <summary>
		/// No level count is kept here, so this class does not check that every IncreaseLevel is
		/// matched by a DecreaseLevel.
		/// </summary>
		public static void		IncreaseLevel(){g_LogObject.IncreaseLevel();}
		public static void		IncreaseLevel(string message){g_LogObject.IncreaseLevel(message);}
		public static void		IncreaseLevel(ImageType image, string message){g_LogObject.IncreaseLevel(image, message);}
		public static void		IncreaseLevel(string format, params object[] args){g_LogObject.IncreaseLevel(format, args);}
		public static void		IncreaseLevel(ImageType image, string format, params object[] args){g_LogObject.IncreaseLevel(image, format, args);}

		public static void		DecreaseLevel(){g_LogObject.DecreaseLevel();}

		/// <summary>
		/// Enter and Exit are forwarded as separate calls with nothing linking them; if an
		/// exception is thrown between them, Exit is skipped unless the caller puts it in a finally
		/// block.
		/// </summary>
		public static void		Enter(){g_LogObject.Enter();}
		public static void		Enter(string message){g_LogObject.Enter(message);}
		public static void		Enter(ImageType image, string message){g_LogObject.Enter(image, message);}
		public static void		Enter(string format, params object[] args){g_LogObject.Enter(format, args);}
		public static void		Enter(ImageType image, string format, params object[] args){g_LogObject.Enter(image, format, args);}

		public static void		Exit(){g_LogObject.Exit();}
		public static void		Exit(string message){g_LogObject.Exit(message);}
		public static void		Exit(ImageType image, string message){g_LogObject.Exit(image, message);}
		public static void		Exit(string format, params object[] args){g_LogObject.Exit(format, args);}
		public static void		Exit(ImageType image, string format, params object[] args){g_LogObject.Exit(image, format, args);}
		#endregion
		/// <summary>
		/// Both arguments are passed on every time. The message is built by the caller before the
		/// call, so building an expensive message costs the same even when condition is true.
		/// </summary>
		public static void Assert(bool condition, string message) {
			g_LogObject.Assert(condition, message);
		}
		/// <summary>
		/// As with Enter and Exit, nothing here ensures that EndUpdate follows, so wrapping the
		/// work in try/finally keeps the two calls matched even when the work throws.
		/// </summary>
		public static void BeginUpdate() {
			g_LogObject.BeginUpdate();
		}
		public static void EndUpdate() {
			g_LogObject.EndUpdate();
		}
		/// <summary>
		/// Returns LogObject's answer directly and caches nothing, so each call asks it again.
		/// </summary>
		public static string GetExecutingPlugIn() {
			return g_LogObject.GetExecutingPlugIn();
		}
	}
}
