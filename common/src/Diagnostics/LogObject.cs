/*
 * Turns typed values into log entries and passes each one to MasterLog.Add with this channel, an
 * image name, a message and an optional array of text lines. Each public method builds the message
 * text, such as "name = value", and picks an image name like "Info" or "Error" or takes it from an
 * Enum argument. ToLines then turns any attached data, such as strings, collections, exceptions or
 * stack traces, into lines. Nesting goes through MasterLog.IncreaseLevel and DecreaseLevel, and
 * the caller's method name is found by walking the stack past any class named Log.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;

namespace DevExpress.SolriNex.Diagnostics
{
  /// <summary>
  /// One log channel: a category name and the colour its entries are shown in. Every Send call
  /// adds an entry to MasterLog; Enter and IncreaseLevel open a level that later entries are
  /// nested under, Exit and DecreaseLevel close it. The image of an entry is given by the name of
  /// a member of any ImageType enum, so each channel may keep its own enum.
  /// </summary>
  public class LogObject
  {
    /// <summary>
    /// Category and colour are set once in the constructor and only read afterwards through the
    /// Category and Color properties.
    /// </summary>
    private readonly string _Category;
    private readonly Color _Color;

    public LogObject(string category, Color color)
    {
      _Category = category;
      _Color = color;
      // Every new channel hands itself to LogObjectManager.Add, so each Log class, which creates
      // one LogObject, adds one channel.
      LogObjectManager.Add(this);
    }

    #region Helpers
    static string Format(string format, object[] args)
    {
      // With null or no arguments the format comes back unchanged, so a message that contains
      // braces but has no arguments is logged as written.
      if (args == null || args.Length == 0 || format == null)
        return format;
      try
      {
        return String.Format(format, args);
      }
      catch (FormatException)
      {
        // A format that does not match its arguments is kept, with the arguments appended: "x={0}
        // y={1}" with the single argument 5 gives "x={0} y={1} {5}".
        return format + " " + GetArrayString(args);
      }
    }
    /// <summary>
    /// Arrays are shown by their contents rather than their type name, so an int array of 1 and 2
    /// gives "{1, 2}".
    /// </summary>
    static string ToText(object value)
    {
      if (value == null)
        return "null";
      if (value is string)
        return (string)value;
      if (value is Array)
        return GetArrayString((Array)value);
      return value.ToString();
    }
    static string[] ToLines(object data)
    {
      if (data == null)
        return null;
      // A string array comes back as the same array. It is tested before ICollection so that it is
      // not rebuilt item by item.
      if (data is string[])
        return (string[])data;
      // An exception's ToString carries its type, message and stack trace, so one entry holds the
      // whole trace split into lines.
      if (data is Exception)
        return data.ToString().Replace("\r\n", "\n").Split('\n');
      // Any other collection gives one line per item, so an int array of 1 and 2 gives the lines
      // "1" and "2".
      if (data is ICollection)
      {
        ArrayList lines = new ArrayList();
        foreach (object item in (ICollection)data)
          lines.Add(ToText(item));
        return (string[])lines.ToArray(typeof(string));
      }
      // Both CRLF and bare LF end a line, so "a\r\nb" gives "a" and "b".
      return ToText(data).Replace("\r\n", "\n").Split('\n');
    }
    static string[] GetStackLines(int skipFrames)
    {
      // The + 1 also drops GetStackLines' own frame, so a skipFrames of 1 leaves out the LogObject
      // method that called it as well. Passing true asks for file and line information where
      // symbols allow it.
      return ToLines(new StackTrace(skipFrames + 1, true).ToString());
    }
    void Add(Enum image, string message, object data)
    {
      // A null Enum gives a null image name, and every overload without an image passes null.
      MasterLog.Add(this, image == null ? null : image.ToString(), message, ToLines(data));
    }
    void Add(string image, string message, object data)
    {
      MasterLog.Add(this, image, message, ToLines(data));
    }
    static string GetWin32ErrorText(int code)
    {
      // Win32Exception supplies the system's text for the code, giving "Win32 error {code}:
      // {text}".
      return String.Format("Win32 error {0}: {1}", code, new Win32Exception(code).Message);
    }
    #endregion

    #region GetTypeName, GetArrayString
    /// <summary>
    /// The full type name of the object, with the COM class name where the object is a COM object.
    /// </summary>
    public static string GetTypeName(object obj)
    {
      if (obj == null)
        return "null";
      // A COM object's GetType is the generic runtime wrapper, so Information.TypeName is asked
      // for the COM class name first. An empty answer falls back to the wrapper's full name.
      if (Marshal.IsComObject(obj))
      {
        string name = Microsoft.VisualBasic.Information.TypeName(obj);
        if (!String.IsNullOrEmpty(name))
          return name;
      }
      return obj.GetType().FullName;
    }
    /// <summary>
    /// The items in braces, separated by commas ("{a, b}"); "null" for a null array.
    /// </summary>
    public static string GetArrayString(Array array)
    {
      if (array == null)
        return "null";
      StringBuilder builder = new StringBuilder("{");
      bool first = true;
      foreach (object item in array)
      {
        if (!first)
          builder.Append(", ");
        // Null items print as "null", so an array of "a" and null gives "{a, null}", and an empty
        // array gives "{}".
        builder.Append(item == null ? "null" : item.ToString());
        first = false;
      }
      return builder.Append("}").ToString();
    }
    #endregion

    #region Send
    /// <summary>
    /// Each Send overload only passes its value on to the typed method, and a plain message is
    /// logged with the "Info" image.
    /// </summary>
    public void Send(string message) { Add("Info", message, null); }
    public void Send(string message, bool value) { SendBool(message, value); }
    public void Send(string message, byte value) { SendByte(message, value); }
    public void Send(string message, short value) { SendShort(message, value); }
    public void Send(string message, int value) { SendInt(message, value); }
    public void Send(string message, long value) { SendLong(message, value); }
    public void Send(string message, Point value) { SendPoint(message, value); }
    public void Send(string message, Rectangle value) { SendRectangle(message, value); }
    public void Send(string message, Size value) { SendSize(message, value); }
    public void Send(string message, string value) { SendString(message, value); }
    public void Send(string message, string[] value) { SendStrings(message, value); }
    public void Send(string message, object value) { SendObject(message, value); }
    #endregion

    #region SendMsg, SendMsgData, SendEnum
    public void SendMsg(string message) { Add("Info", message, null); }
    public void SendMsg(Enum image, string message) { Add(image, message, null); }
    public void SendMsg(string format, params object[] args) { Add("Info", Format(format, args), null); }
    public void SendMsg(Enum image, string format, params object[] args) { Add(image, Format(format, args), null); }
    public void SendMsgData(string message, object data) { Add("Info", message, data); }
    public void SendMsgData(Enum image, string message, object data) { Add(image, message, data); }
    public void SendEnum(string message, object value)
    {
      // The enum's short type name is used, so DayOfWeek.Monday with the message "day" gives "day
      // = DayOfWeek.Monday".
      Add("Enumeration", String.Format("{0} = {1}", message, value == null ? "null" : value.GetType().Name + "." + value), null);
    }
    #endregion

    #region SendError, SendWarning
    public void SendError(string message) { Add("Error", message, null); }
    public void SendError(string message, params object[] args) { Add("Error", Format(message, args), null); }
    public void SendErrorWithStackTrace(string message) { Add("Error", message, GetStackLines(1)); }
    public void SendErrorWithStackTrace(string message, params object[] args) { Add("Error", Format(message, args), GetStackLines(1)); }
    public void SendWarning(string message) { Add("Warning", message, null); }
    public void SendWarning(string message, params object[] args) { Add("Warning", Format(message, args), null); }
    public void SendWarningWithStackTrace(string message) { Add("Warning", message, GetStackLines(1)); }
    public void SendWarningWithStackTrace(string message, params object[] args) { Add("Warning", Format(message, args), GetStackLines(1)); }
    #endregion

    #region SendAssigned, SendBool, SendByte, SendShort, SendInt, SendLong, SendNumAsHex
    public void SendAssigned(string message, object value) { SendAssigned(null, message, value); }
    public void SendAssigned(Enum image, string message, object value)
    {
      // Only whether the value is null is logged, never the value itself.
      Add(image, String.Format("{0} is {1}", message, value == null ? "not assigned (null)" : "assigned"), null);
    }
    public void SendBool(string message, bool value) { SendBool(null, message, value); }
    public void SendBool(Enum image, string message, bool value) { Add(image, message + " = " + value, null); }
    public void SendByte(string message, byte value) { SendByte(null, message, value); }
    public void SendByte(Enum image, string message, byte value) { Add(image, message + " = " + value, null); }
    public void SendShort(string message, short value) { SendShort(null, message, value); }
    public void SendShort(Enum image, string message, short value) { Add(image, message + " = " + value, null); }
    public void SendInt(string message, int value) { SendInt(null, message, value); }
    public void SendInt(Enum image, string message, int value) { Add(image, message + " = " + value, null); }
    public void SendLong(string message, long value) { SendLong(null, message, value); }
    public void SendLong(Enum image, string message, long value) { Add(image, message + " = " + value, null); }
    public void SendNumAsHex(string message, byte value) { SendNumAsHex(null, message, value); }
    /// <summary>
    /// The hex width follows the size of the type, and negative values show their two's complement,
    /// so a short of -1 gives "0xFFFF".
    /// </summary>
    public void SendNumAsHex(Enum image, string message, byte value) { Add(image, message + " = 0x" + value.ToString("X2"), null); }
    public void SendNumAsHex(string message, short value) { SendNumAsHex(null, message, value); }
    public void SendNumAsHex(Enum image, string message, short value) { Add(image, message + " = 0x" + value.ToString("X4"), null); }
    public void SendNumAsHex(string message, int value) { SendNumAsHex(null, message, value); }
    public void SendNumAsHex(Enum image, string message, int value) { Add(image, message + " = 0x" + value.ToString("X8"), null); }
    public void SendNumAsHex(string message, long value) { SendNumAsHex(null, message, value); }
    public void SendNumAsHex(Enum image, string message, long value) { Add(image, message + " = 0x" + value.ToString("X16"), null); }
    #endregion

    #region SendPoint, SendRectangle, SendSize, SendString, SendStrings
    public void SendPoint(string message, Point value) { SendPoint(null, message, value); }
    public void SendPoint(Enum image, string message, Point value) { Add(image, message + " = " + value, null); }
    public void SendRectangle(string message, Rectangle value) { SendRectangle(null, message, value); }
    public void SendRectangle(Enum image, string message, Rectangle value) { Add(image, message + " = " + value, null); }
    public void SendSize(string message, Size value) { SendSize(null, message, value); }
    public void SendSize(Enum image, string message, Size value) { Add(image, message + " = " + value, null); }
    public void SendString(string message, string value) { SendString(null, message, value); }
    /// <summary>
    /// The value also goes in as data, so a multi-line string gets one entry line per line of text.
    /// A null value shows as "" and adds no lines.
    /// </summary>
    public void SendString(Enum image, string message, string value) { Add(image, message + " = \"" + value + "\"", value); }
    public void SendStrings(string message, string[] value) { SendStrings(null, message, value); }
    public void SendStrings(Enum image, string message, params string[] value) { Add(image, message, value); }
    #endregion

    #region SendException, SendObject, SendStackTrace, SendWin32Error
    public void SendException(Exception value) { SendException(null, value); }
    public void SendException(string message, Exception value)
    {
      string text = value == null ? "null" : value.GetType().Name + ": " + value.Message;
      // A null or empty message leaves just "Type: message". The exception itself becomes the
      // lines, so its stack trace is kept.
      Add("Error", String.IsNullOrEmpty(message) ? text : message + " " + text, value);
    }
    /// <summary>
    /// Entries are added on the calling thread at once, so this is the same as SendException.
    /// </summary>
    public void SendExceptionSync(Exception value) { SendException(null, value); }
    public void SendExceptionSync(string message, Exception value) { SendException(message, value); }
    public void SendObject(object value) { SendObject(null, value); }
    public void SendObject(string message, object value)
    {
      // GetTypeName plus ToText gives text such as "System.Int32: 5". The value is also the data,
      // so a collection lists its items as lines.
      string text = value == null ? "null" : GetTypeName(value) + ": " + ToText(value);
      Add("Class", String.IsNullOrEmpty(message) ? text : message + " = " + text, value);
    }
    public void SendStackTrace(string message) { Add("CallStack", message, GetStackLines(1)); }
    public void SendStackTrace(Enum image, string message) { Add(image, message, GetStackLines(1)); }
    public void SendStackTrace(string format, params object[] args) { Add("CallStack", Format(format, args), GetStackLines(1)); }
    public void SendStackTrace(Enum image, string format, params object[] args) { Add(image, Format(format, args), GetStackLines(1)); }
    /// <summary>
    /// GetLastWin32Error reads the code left by the last platform invoke that set it, so this must
    /// run right after that call.
    /// </summary>
    public void SendWin32Error() { SendWin32Error(Marshal.GetLastWin32Error(), false); }
    public void SendWin32Error(bool includeStack) { SendWin32Error(Marshal.GetLastWin32Error(), includeStack); }
    public void SendWin32Error(int code) { SendWin32Error(code, false); }
    public void SendWin32Error(int code, bool includeStack)
    {
      Add("Error", GetWin32ErrorText(code), includeStack ? GetStackLines(1) : null);
    }
    #endregion

    #region SendMethod
    static string GetCallingMethod(int skipFrames)
    {
      // skipFrames + 1 drops this method's own frame, and the loop then steps past every frame
      // whose type is named Log. A call through one of the Log classes therefore reports the code
      // that called the Log class. The match is on the simple name, so any class named Log is
      // skipped.
      MethodBase method = new StackFrame(skipFrames + 1).GetMethod();
      for (int i = skipFrames + 2; method != null && method.DeclaringType != null && method.DeclaringType.Name == "Log"; i++)
        method = new StackFrame(i).GetMethod();
      if (method == null)
        return "?";
      // A method with no declaring type is shown by its name alone, and "?" means the walk ran off
      // the end of the stack.
      return method.DeclaringType == null ? method.Name : method.DeclaringType.FullName + "." + method.Name;
    }
    public void SendMethod() { Add("Method", GetCallingMethod(1) + "()", null); }
    public void SendMethod(params object[] parameterValues)
    {
      // A null parameter array gives "()". Each value is shown with ToText, so SendMethod(3, null)
      // gives "Namespace.Type.Method(3, null)".
      string[] values = new string[parameterValues == null ? 0 : parameterValues.Length];
      for (int i = 0; i < values.Length; i++)
        values[i] = ToText(parameterValues[i]);
      Add("Method", GetCallingMethod(1) + "(" + String.Join(", ", values) + ")", null);
    }
    #endregion

    #region Indention
    public void IncreaseLevel() { MasterLog.IncreaseLevel(); }
    /// <summary>
    /// The text is logged before the level opens, so the heading stays at the outer level and only
    /// the entries after it are nested.
    /// </summary>
    public void IncreaseLevel(string message) { SendMsg(message); MasterLog.IncreaseLevel(); }
    public void IncreaseLevel(Enum image, string message) { SendMsg(image, message); MasterLog.IncreaseLevel(); }
    public void IncreaseLevel(string format, params object[] args) { SendMsg(format, args); MasterLog.IncreaseLevel(); }
    public void IncreaseLevel(Enum image, string format, params object[] args) { SendMsg(image, format, args); MasterLog.IncreaseLevel(); }
    public void DecreaseLevel() { MasterLog.DecreaseLevel(); }
    /// <summary>
    /// With no text, the entry is the calling method's name from GetCallingMethod.
    /// </summary>
    public void Enter() { Enter(GetCallingMethod(1)); }
    public void Enter(string message) { IncreaseLevel(message); }
    public void Enter(Enum image, string message) { IncreaseLevel(image, message); }
    public void Enter(string format, params object[] args) { IncreaseLevel(format, args); }
    public void Enter(Enum image, string format, params object[] args) { IncreaseLevel(image, format, args); }
    public void Exit() { MasterLog.DecreaseLevel(); }
    /// <summary>
    /// The level closes first, so the closing text lines up with the Enter text.
    /// </summary>
    public void Exit(string message) { MasterLog.DecreaseLevel(); SendMsg(message); }
    public void Exit(Enum image, string message) { MasterLog.DecreaseLevel(); SendMsg(image, message); }
    public void Exit(string format, params object[] args) { MasterLog.DecreaseLevel(); SendMsg(format, args); }
    public void Exit(Enum image, string format, params object[] args) { MasterLog.DecreaseLevel(); SendMsg(image, format, args); }
    #endregion

    /// <summary>
    /// A false condition is logged as an error with the stack; execution goes on.
    /// </summary>
    public void Assert(bool condition, string message)
    {
      if (!condition)
        Add("Error", "Assertion failed: " + message, GetStackLines(1));
    }
    public void BeginUpdate() { MasterLog.BeginUpdate(); }
    public void EndUpdate() { MasterLog.EndUpdate(); }
    /// <summary>
    /// The name of the first assembly on the call stack that is neither the framework's nor this
    /// log's nor its caller's own Log class; empty when there is none.
    /// </summary>
    public string GetExecutingPlugIn()
    {
      Assembly own = typeof(LogObject).Assembly;
      // Skipping one frame leaves out this method itself. File information is not needed just to
      // read each frame's assembly.
      StackTrace trace = new StackTrace(1, false);
      for (int i = 0; i < trace.FrameCount; i++)
      {
        MethodBase method = trace.GetFrame(i).GetMethod();
        // Frames without a method or a declaring type are passed over.
        if (method == null || method.DeclaringType == null)
          continue;
        Assembly assembly = method.DeclaringType.Assembly;
        // Framework code is told apart by GlobalAssemblyCache, so any assembly loaded from the
        // cache is skipped as well.
        if (assembly == own || assembly.GlobalAssemblyCache || method.DeclaringType.Name == "Log")
          continue;
        return assembly.GetName().Name;
      }
      return String.Empty;
    }

    public string Category { get { return _Category; } }
    public Color Color { get { return _Color; } }
  }
}
