/*
 * Holds one test outcome: a status, a message, optional exception details and the parameters as
 * formatted strings. A result is built either from an exception or through FromValues from strings
 * already gathered. For an exception, SetExceptionFields extracts its type, message, target site
 * and a source-annotated stack trace. Besides the public Set methods, only Status can be changed
 * after construction.
 */
using System;
using System.Text;
using System.Diagnostics;

namespace DevExpress.SolriNex.Core.Testing {
    [Serializable]
    public class TestResult {
        TestStatus _Status;
        string _Message;
        string _ExceptionMessage;
        string _StackTrace;
        string _Source;
        string _TargetSiteName;
        string _ModuleName;
        string[] _Parameters;

        public TestResult(TestStatus status)
            : this(status, string.Empty) {
        }

        public TestResult(TestStatus status, string message)
            : this(status, message, null) {
        }

        /// <summary>
        /// Uses the exception's own message as the result message, so SetExceptionFields does not
        /// append it a second time to ExceptionMessage.
        /// </summary>
        public TestResult(TestStatus testStatus, Exception ex)
            : this(testStatus, ex.Message, ex) {
        }

        /// <summary>
        /// Without an exception only the status and message are set, and the exception fields stay
        /// null.
        /// </summary>
        public TestResult(TestStatus status, string message, Exception exception) {
            _Status = status;
            _Message = message;

            if (exception == null)
                return;

            SetExceptionFields(exception);
        }

        private void SetExceptionFields(string message, string stackTrace, string source, string targetSiteName, string moduleName) {
            _ExceptionMessage = message;
            _StackTrace = stackTrace;
            _Source = source;
            _TargetSiteName = targetSiteName;
            _ModuleName = moduleName;
        }

        /// <summary>
        /// Formats a frame's source location as 'file(line, column)', e.g. 'Calc.cs(12, 5)'. The
        /// result is empty when the frame reports no file name, such as when no debug symbols are
        /// loaded.
        /// </summary>
        private string GetFileInformation(StackFrame frame) {
            if (frame == null)
                return string.Empty;

            string info = string.Empty;
            string file = frame.GetFileName();
            if (!string.IsNullOrEmpty(file))
                info = string.Format("{0}({1}, {2})", file, frame.GetFileLineNumber(), frame.GetFileColumnNumber());

            return info;
        }

        private string GetMethodInformation(StackFrame frame) {
            if (frame == null)
                return string.Empty;

            string info = string.Empty;
            System.Reflection.MethodBase method = frame.GetMethod();
            if (method == null)
                return info;

            info = method.ToString();

            return info;
        }

        /// <summary>
        /// Rebuilds the trace with file information requested, one line per frame as 'location :
        /// method' or just the method. Frames without a method are skipped, and an exception with
        /// no frames gives an empty string.
        /// </summary>
        private string GetStackTraceForException(Exception exception) {
            if (exception == null)
                return string.Empty;
            StackTrace trace = new StackTrace(exception, true);
            StackFrame[] frames = trace.GetFrames();
            if (frames == null || frames.Length == 0)
                return string.Empty;
            StringBuilder result = new StringBuilder();
            string fileInfo;
            string methodInfo;
            foreach (StackFrame frame in frames) {
                fileInfo = GetFileInformation(frame);
                methodInfo = GetMethodInformation(frame);
                if (!string.IsNullOrEmpty(methodInfo)) {
                    if (!string.IsNullOrEmpty(fileInfo))
                        result.AppendLine(string.Format("{0} : {1}", fileInfo, methodInfo));
                    else
                        result.AppendLine(methodInfo);
                }
            }
            return result.ToString();
        }

        /// <summary>
        /// The object initializer overwrites the fields set by the status constructor, so Message
        /// becomes exactly the given value, possibly null. Running inside the class lets it write
        /// the private fields directly.
        /// </summary>
        internal static TestResult FromValues(TestStatus status, string message, string exceptionMessage, string stackTrace, string source, string targetSiteName, string moduleName, string[] parameters) {
            return new TestResult(status)
            {
                _Message = message,
                _ExceptionMessage = exceptionMessage,
                _StackTrace = stackTrace,
                _Source = source,
                _TargetSiteName = targetSiteName,
                _ModuleName = moduleName,
                _Parameters = parameters,
            };
        }

        /// <summary>
        /// ExceptionMessage starts with the exception's full type name and adds the message on a
        /// new line only when it differs from Message. Example: Message 'Expected 1' with an
        /// InvalidOperationException 'Boom' gives 'System.InvalidOperationException', a newline,
        /// then 'Boom'. The target site and module names stay empty when TargetSite is null.
        /// </summary>
        public void SetExceptionFields(Exception ex) {
            string methodName = string.Empty;
            string moduleName = string.Empty;

            System.Reflection.MethodBase method = ex.TargetSite;
            if (method != null) {
                methodName = method.Name;
                System.Reflection.Module module = method.Module;
                if (module != null)
                    moduleName = module.Name;
            }

            string message = ex.GetType().FullName;
            if (!string.IsNullOrEmpty(ex.Message) && ex.Message != _Message)
                message += "\n" + ex.Message;

            SetExceptionFields(message, ex.StackTrace, ex.Source, methodName, moduleName);
            // Replaces the plain ex.StackTrace just stored with the frame-by-frame version.
            _StackTrace = GetStackTraceForException(ex);
        }

        /// <summary>
        /// A null or empty array sets the parameters to null, and each null element becomes the
        /// text 'null'.
        /// </summary>
        public void SetParameters(object[] parametes) {
            if (parametes == null || parametes.Length == 0) {
                _Parameters = null;
                return;
            }

            _Parameters = new string[parametes.Length];
            for (int i = 0; i < parametes.Length; i++) {
                if (parametes[i] == null)
                    _Parameters[i] = "null";
                else
                    _Parameters[i] = parametes[i].ToString();
            }
        }

        /// <summary>
        /// Shows the status name when there are no parameters, otherwise the parameter list, e.g.
        /// '1' and 'null' give '(1, null)'; an empty array gives '()'.
        /// </summary>
        public override string ToString() {
            if (Parameters == null)
                return Status.ToString();

            string result = "(";

            for (int i = 0; i < Parameters.Length; i++) {
                result += Parameters[i].ToString();
                if (i != Parameters.Length - 1)
                    result += ", ";
            }

            result += ")";

            return result;
        }

        public string Message {
            get {
                return _Message;
            }
        }

        public string ExceptionMessage {
            get {
                return _ExceptionMessage;
            }
        }

        public string ModuleName {
            get {
                return _ModuleName;
            }
        }

        public string Source {
            get {
                return _Source;
            }
        }

        public TestStatus Status {
            get {
                return _Status;
            }
            set {
                _Status = value;
            }
        }

        public string StackTrace {
            get {
                return _StackTrace;
            }
        }

        public string TargetSiteName {
            get {
                return _TargetSiteName;
            }
        }

        public string[] Parameters {
            get {
                return _Parameters;
            }
        }
    }
}
