/*
 * After a test method has run, the exception it threw (AfterMethodRunException) is checked against
 * an ExpectedException attribute found on the test method by reflection. The checks run in a fixed
 * order: whether an exception was thrown at all, then its type, then its message, and last an
 * optional handler method on the test class. Each check that fails returns a Failure result at
 * once, so later checks never run. The attribute data are read again through reflection on every
 * property access and are not cached. Every failure text is prefixed with the attribute's
 * UserMessage when that message is non-empty.
 */
using System;
using System.Reflection;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Core.Testing;
using DevExpress.SolriNex.StructuralParser;
using Attribute = System.Attribute;

namespace CR_xUnitTesting {
    public class xExpectedExceptionTask : TestExecuteTask 
    {
        /// <summary>
        /// Fallback handler interface: if the named handler method is missing and the test class
        /// implements this interface, HandleException(Exception) is used instead.
        /// </summary>
        private const string STR_IExpectException = "Xunit.IExpectException";
        #region Inner Implementation

        /// <summary>
        /// Does nothing if any argument is null. An exception thrown by the handler comes back from
        /// MethodInfo.Invoke wrapped in a TargetInvocationException, and AfterMethodInvoke catches
        /// and unwraps it.
        /// </summary>
        private void InvokeHandler(MethodInfo handler, object instance, Exception ex)
        {
            if (handler != null && instance != null && ex != null)
                handler.Invoke(instance, new object[] { ex });
        }
        /// <summary>
        /// A null expected message accepts any text. Otherwise string.Equals makes an exact,
        /// case-sensitive ordinal comparison, so "Bad value" does not match "bad value".
        /// </summary>
        private bool IsExpectedMessageMatch(Exception exception)
        {
            if (ExpectedMessage == null)
                return true;
            return ExpectedMessage.Equals(exception.Message);
        }
        private string UnexpectedExceptionMessage()
        {
            // For example, an expected name of "System.ArgumentException" yields
            // "System.ArgumentException expected."; with no name, the generic sentence is used.
            string message = (ExpectedExceptionName != null) ? String.Format("{0} expected.", ExpectedExceptionName) : "An Exception was expected.";
            return CombineWithUserMessage(message);
        }
        private string IncorrectTypeMessage(Exception exception)
        {
            return CombineWithUserMessage("An unexpected exception type was thrown." +
                                          System.Environment.NewLine +
                                          "Expected: " +
                                          ExpectedExceptionName +
                                          System.Environment.NewLine +
                                          " but encountered " +
                                          exception.GetType().FullName +
                                          " - " +
                                          exception.Message);
        }
        private string IncorrectTextMessage(Exception exception)
        {
            string message = "Message (\"{0}\") failed to match the text (\"{1}\").";
            return CombineWithUserMessage("The exception message text failed to match expectations." +
                                           System.Environment.NewLine +
                                           String.Format(message, exception.Message, ExpectedMessage));
        }
        /// <summary>
        /// The user message goes on its own line, above the generated text.
        /// </summary>
        private string CombineWithUserMessage(string message)
        {
            if (string.IsNullOrEmpty(UserMessage))
                return message;
            return UserMessage + System.Environment.NewLine + message;
        }
        private bool IsExpectedExceptionType(Exception exception)
        {
            // The match is an exact full-name comparison, so a derived type fails: throwing
            // ArgumentNullException when ArgumentException is expected is reported as the wrong
            // type.
            return ExpectedExceptionName == null || ExpectedExceptionName.Equals(exception.GetType().FullName);
        }
        #endregion
        #region Properties
        private Attribute ExpectedExceptionAttribute
        {
            get 
            { 
                // The attribute is looked up by name, so an attribute of that name from any
                // assembly matches.
                return ReflectionHelper.FindAttribute(TestMethod, "ExpectedExceptionAttribute");
            }
        }
        private string ExpectedExceptionName
        {
            get {
                // The string ExceptionName takes precedence. Only when it is null or empty is the
                // ExceptionType's FullName used, for example typeof(InvalidOperationException)
                // gives "System.InvalidOperationException".
                string attName = ReflectionHelper.GetPropertyValue(ExpectedExceptionAttribute, "ExceptionName") as string;
                if (string.IsNullOrEmpty(attName))
                {
                    Type exType = ReflectionHelper.GetPropertyValue(ExpectedExceptionAttribute, "ExceptionType") as Type;
                    if (exType != null)
                        attName = exType.FullName;
                }
                return attName;
            }
        }
        private string ExpectedMessage
        {
            get 
            { 
                return ReflectionHelper.GetPropertyValue(ExpectedExceptionAttribute, "Message") as string;
            }
        }
        private string UserMessage
        {
            get 
            { 
                return ReflectionHelper.GetPropertyValue(ExpectedExceptionAttribute, "UserMessage") as string;
            }
        }
        private MethodInfo ExceptionHandler
        {
            get 
            {
                if (TestClass == null)
                    return null;
                // Handler names a method that takes a single Exception parameter. It may be
                // instance or static and of any visibility.
                string handlerName = ReflectionHelper.GetPropertyValue(ExpectedExceptionAttribute, "Handler") as string;
                if (string.IsNullOrEmpty(handlerName))
                    return null;

                const BindingFlags bindings = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
                Type exHandler = TestClass.GetType();
                // The lookup takes the runtime type of the test class instance, so handlers
                // declared in a derived test class are found.
                MethodInfo method = exHandler.GetMethod(handlerName, bindings, null, new Type[] { typeof(Exception) }, null);
                if (method == null && exHandler.GetInterface(STR_IExpectException, false) != null)
                {
                    method = exHandler.GetMethod("HandleException", bindings, null, new Type[] { typeof(Exception) }, null);
                }
                return method;
            }
        }
        #endregion

        #region TestExecuteTask Members
        public override TaskExecuteResult AfterMethodInvoke()
        {
            if (TestClass == null || TestMethod == null)
                return TaskExecuteResult.SkippedTaskResult;
            if (AfterMethodRunException == null && ExpectedExceptionAttribute == null)
                return TaskExecuteResult.SkippedTaskResult;

            // Without the attribute this task does not apply, even when the test method threw.
            if (ExpectedExceptionAttribute == null)
                return TaskExecuteResult.SkippedTaskResult;

            if (AfterMethodRunException == null)
                return new TaskExecuteResult(TaskStatus.Failure, UnexpectedExceptionMessage());

            if (!IsExpectedExceptionType(AfterMethodRunException))
                return new TaskExecuteResult(TaskStatus.Failure, IncorrectTypeMessage(AfterMethodRunException));

            if (!IsExpectedMessageMatch(AfterMethodRunException))
                return new TaskExecuteResult(TaskStatus.Failure, IncorrectTextMessage(AfterMethodRunException));

            // If the type and message checks pass and there is no handler, the test succeeds.
            if (ExceptionHandler == null)
                return new TaskExecuteResult(TaskStatus.Success, true);

            try
            {
                InvokeHandler(ExceptionHandler, TestClass, AfterMethodRunException);
            }
            catch (Exception ex)
            {
                // InnerException gives the handler's own exception rather than the reflection
                // wrapper. Failures with no inner exception are reported as they are.
                Exception unwrappedEx = ex.InnerException ?? ex;
                string message = String.Format("Exception thrown in handler method.{0}{1}", Environment.NewLine, unwrappedEx.Message);
                return new TaskExecuteResult(TaskStatus.Failure, message, unwrappedEx);
            }

            return new TaskExecuteResult(TaskStatus.Success, true);
        }
        #endregion


    }

}
