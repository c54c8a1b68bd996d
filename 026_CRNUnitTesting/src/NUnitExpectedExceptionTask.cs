/*
 * Checks, after a test method runs, that it threw the exception its NUnit attributes expected, and
 * turns the outcome into a pass or a failure with an explanatory message. The expectation is read
 * by reflection from a method-level ExpectedExceptionAttribute or from the current TestCase row.
 * Every getter below looks that attribute up again each time it is read. AfterMethodInvoke checks
 * in a fixed order: an exception was thrown, its type name matches, its message matches, and an
 * optional handler method on the test class accepts it. The first failing check decides the
 * result.
 */
using System;
using DevExpress.SolriNex.Core.Testing;
using System.Text.RegularExpressions;
using System.Reflection;

namespace CR_NUnitTesting {
    public class NUnitExpectedExceptionTask : TestExecuteTask {
        const string STR_IExpectException = "NUnit.Framework.IExpectException";

        /// <summary>
        /// Passes the caught exception as the only argument. A static handler ignores the instance,
        /// and an exception thrown inside the handler propagates to the try block in
        /// AfterMethodInvoke.
        /// </summary>
        void InvokeHandler(MethodInfo handler, object instance, Exception ex) {
            // handler may be null:
            if (handler == null || instance == null || ex == null)
                return;
            handler.Invoke(instance, new object[] { ex });
        }
        bool IsExpectedMessageMatch(Exception exception) {
            // No expected message means any message text is accepted.
            if (ExpectedMessage == null)
                return true;
            // A null or unrecognized MatchType falls to the default branch, so matching is exact.
            // "Regex" treats ExpectedMessage as a pattern, so "^Bad" matches "Bad input" where
            // Contains would look for that literal text.
            switch (MatchType) {
                case "Exact":
                default: return ExpectedMessage.Equals(exception.Message);
                case "Contains": return exception.Message.IndexOf(ExpectedMessage) >= 0;
                case "Regex": return Regex.IsMatch(exception.Message, ExpectedMessage);
                case "StartsWith": return exception.Message.StartsWith(ExpectedMessage);
            }

        }
        string UnexpectedExceptionMessage() {
            string message;
            // Names the expected type when the attribute gives a name or a type; otherwise the
            // text stays generic.
            if (ExpectedExceptionName != null)
                message = string.Format("{0} expected.", ExpectedExceptionName);
            else
                message = "An Exception was expected.";
            return CombineWithUserMessage(message);
        }
        string IncorrectTypeMessage(Exception exception) {
            return CombineWithUserMessage("An unexpected exception type was thrown." + Environment.NewLine
                    + "Expected: " + ExpectedExceptionName + Environment.NewLine
                    + " but encountered " + exception.GetType().FullName + " - " + exception.Message);
        }
        string IncorrectTextMessage(Exception exception) {
            string messageFormat;
            // Picks wording for the same comparison IsExpectedMessageMatch used, with the same
            // exact-match default. {0} is the actual message and {1} the expected text or pattern.
            switch (MatchType) {
                case "Exact":
                default:
                    messageFormat = "Message (\"{0}\") failed to match the text (\"{1}\").";
                    break;
                case "Contains":
                    messageFormat = "Message (\"{0}\") failed to contain the text \"{1}\".";
                    break;
                case "Regex":
                    messageFormat = "Message (\"{0}\") failed to match the regular expression \"{1}\".";
                    break;
                case "StartsWith":
                    messageFormat = "Message (\"{0}\") failed to start with the text \"{1}\".";
                    break;
            }
            return CombineWithUserMessage("The exception message text failed to match expectations." + Environment.NewLine +
                                            string.Format(messageFormat, exception.Message, ExpectedMessage));
        }
        /// <summary>
        /// Puts the user's text on its own line before the generated text; null or empty user text
        /// leaves the message unchanged.
        /// </summary>
        string CombineWithUserMessage(string message) {
            if (string.IsNullOrEmpty(UserMessage))
                return message;
            return UserMessage + Environment.NewLine + message;
        }
        /// <summary>
        /// Compares full type names exactly, so derived types do not count. Expecting
        /// System.ArgumentException while System.ArgumentNullException is thrown fails, and with no
        /// expected name any type passes.
        /// </summary>
        bool IsExpectedExceptionType(Exception exception) {
            return ExpectedExceptionName == null || ExpectedExceptionName.Equals(exception.GetType().FullName);
        }
        public override TaskExecuteResult AfterMethodInvoke() {
            // With neither a thrown exception nor an expectation there is nothing to judge, and
            // without a test instance or method the checks cannot run.
            if (TestClass == null || TestMethod == null || AfterMethodRunException == null && ExpectedExceptionAttribute == null)
                return TaskExecuteResult.SkippedTaskResult;

            // Test methods without an expected exception should be skipped afterwards
            if (ExpectedExceptionAttribute == null)
                return TaskExecuteResult.SkippedTaskResult;

            // The attribute demanded an exception but the method returned normally.
            if (AfterMethodRunException == null)
                return new TaskExecuteResult(TaskStatus.Fail, UnexpectedExceptionMessage());

            if (!IsExpectedExceptionType(AfterMethodRunException))
                return new TaskExecuteResult(TaskStatus.Fail, IncorrectTypeMessage(AfterMethodRunException));

            if (!this.IsExpectedMessageMatch(AfterMethodRunException))
                return new TaskExecuteResult(TaskStatus.Fail, IncorrectTextMessage(AfterMethodRunException));

            if (ExceptionHandler != null) {
                try {
                    InvokeHandler(ExceptionHandler, TestClass, AfterMethodRunException);
                } catch (Exception exc) {
                    // MethodInfo.Invoke wraps the handler's own exception in a
                    // TargetInvocationException, so the inner one is reported when present.
                    Exception ex = exc.InnerException ?? exc;
                    string message = string.Format("Exception thrown in handler method.{0}{1}", Environment.NewLine, ex.Message);
                    return new TaskExecuteResult(TaskStatus.Fail, message, ex);
                }
            }
            return new TaskExecuteResult(TaskStatus.Pass, true);
        }

        /// <summary>
        /// A method-level ExpectedExceptionAttribute wins. Otherwise the current TestCase row
        /// counts only if it names an exception by type or by name, so a plain TestCase row yields
        /// null.
        /// </summary>
        Attribute ExpectedExceptionAttribute {
            get {
                Attribute expectedExceptionAttribute = GetMethodAttribute("NUnit.Framework.ExpectedExceptionAttribute");
                if (expectedExceptionAttribute != null)
                    return expectedExceptionAttribute;
                if (CurrentRowAttribute == null || CurrentRowAttribute.GetType().FullName != "NUnit.Framework.TestCaseAttribute")
                    return null;
                if (ReflectionHelper.GetPropertyValue<Type>(CurrentRowAttribute, "ExpectedException") != null)
                    return CurrentRowAttribute;
                if (!string.IsNullOrEmpty(ReflectionHelper.GetPropertyValue<string>(CurrentRowAttribute, "ExpectedExceptionName")))
                    return CurrentRowAttribute;
                return null;
            }
        }
        string ExpectedExceptionName {
            get {
                // Tries the string properties ExceptionName and ExpectedExceptionName, then the
                // Type properties ExceptionType and ExpectedException, and takes the first
                // non-empty one. A Type contributes its FullName so it compares directly with the
                // thrown type's FullName.
                string expectedExceptionName = ReflectionHelper.GetPropertyValue<string>(ExpectedExceptionAttribute, "ExceptionName");
                if (string.IsNullOrEmpty(expectedExceptionName))
                    expectedExceptionName = ReflectionHelper.GetPropertyValue<string>(ExpectedExceptionAttribute, "ExpectedExceptionName");
                if (string.IsNullOrEmpty(expectedExceptionName)) {
                    Type exceptionType = ReflectionHelper.GetPropertyValue<Type>(ExpectedExceptionAttribute, "ExceptionType");
                    if (exceptionType == null)
                        exceptionType = ReflectionHelper.GetPropertyValue<Type>(ExpectedExceptionAttribute, "ExpectedException");
                    if (exceptionType != null)
                        expectedExceptionName = exceptionType.FullName;
                }
                return expectedExceptionName;
            }
        }
        string ExpectedMessage { 
            get { return ReflectionHelper.GetPropertyValue<string>(ExpectedExceptionAttribute, "ExpectedMessage"); } 
        }
        string MatchType {
            get {
                object matchType = ReflectionHelper.GetPropertyValue(ExpectedExceptionAttribute, "MatchType");
                return matchType == null ? null : matchType.ToString();
            }
        }
        string UserMessage {
            get { return ReflectionHelper.GetPropertyValue(ExpectedExceptionAttribute, "UserMessage") as string; }
        }
        MethodInfo ExceptionHandler {
            get {
                if (TestClass == null)
                    return null;
                // A Handler name is looked up on the test class as a method of any visibility,
                // instance or static, that takes exactly one Exception parameter.
                // HandleException(Exception) is used instead only when that finds nothing and the
                // class implements IExpectException.
                object handlerValue = ReflectionHelper.GetPropertyValue(ExpectedExceptionAttribute, "Handler");
                string methodName = handlerValue as string;
                Type testClassType = TestClass.GetType();
                BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;
                MethodInfo method = null;
                if (!string.IsNullOrEmpty(methodName))
                    method = testClassType.GetMethod(methodName, flags, null, new Type[] { typeof(Exception) }, null);
                if (method != null || testClassType.GetInterface(STR_IExpectException, false) == null)
                    return method;
                return testClassType.GetMethod("HandleException", flags, null, new Type[] { typeof(Exception) }, null);
            }
        }
    }
}
