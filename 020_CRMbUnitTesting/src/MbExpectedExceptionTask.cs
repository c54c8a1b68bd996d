using System;
using System.Reflection;
using DevExpress.SolriNex.Core.Testing;

namespace CR_MbUnitTesting {
	/// <summary>
	/// Выполняет задачу обработки ExpectedExceptionAttribute
	/// для фреймворков Mb, NUnit, MS Test
	/// </summary>
	public class MbExpectedExceptionTask : TestExecuteTask {
		/// <summary>
		/// Имя интерфейса, реализация которого необходимо для того,
		/// чтобы анализировать наличие методов обработчиков ожидаемого исключения
		/// </summary>
		private const string STR_IExpectException = "MbUnit.Framework.IExpectException";

		/// <summary>
		/// Вызывает метод-обработчик или предоставляет информацию о неожиданном исключении
		/// </summary>
		/// <param name="handler">Метод-обработчик ожидаемого исключения</param>
		/// <param name="instance">Экземпляр класса, в котором описан метод-обработчик</param>
		/// <param name="ex">Исключение, который необходимо предать методу-обработчику</param>
		private void InvokeHandler(MethodInfo handler, object instance, Exception ex) {
			// A missing handler, instance or exception makes this a silent no-op, so callers
			// cannot tell "not invoked" from "invoked".
			if (handler == null || instance == null || ex == null)
				return;
			// Reflection wraps anything the handler throws in a TargetInvocationException;
			// AfterMethodInvoke unwraps it through InnerException.
			handler.Invoke(instance, new object[1]{ ex });
		}
		/// <summary>
		/// Проверяет соответсвие текста исключения атрибуту
		/// </summary>
		private bool IsExpectedMessageMatch(Exception exception) {
			// With no Message on the attribute any text is accepted; when present the comparison
			// is exact and case-sensitive, with no substring or pattern match.
			if (ExpectedMessage == null)
				return true;
			return ExpectedMessage.Equals(exception.Message);
		}
		/// <summary>
		/// Вовзращает сообщение, которое используется если никакое исключение не получено
		/// </summary>
		private string UnexpectedExceptionMessage() {
			string message;
			if (ExpectedExceptionName != null) {
				message = string.Format("{0} expected.", ExpectedExceptionName);
			} else {
				message = "An Exception was expected.";
			}
			return CombineWithUserMessage(message);
		}
		/// <summary>
		/// Возвращает сообщение, которое используется если полученное исключение
		/// имеет другой тип
		/// </summary>
		private string IncorrectTypeMessage(Exception exception) {
			return CombineWithUserMessage("An unexpected exception type was thrown." + Environment.NewLine +
				"Expected: " + ExpectedExceptionName + Environment.NewLine +
				" but encountered " + exception.GetType().FullName + " - " + exception.Message);
		}
		/// <summary>
		/// Возвращает сообщение, которое используется если полученное исключение
		/// имеет другой текст сообщения
		/// </summary>
		private string IncorrectTextMessage(Exception exception) {
			const string format = "Message (\"{0}\") failed to match the text (\"{1}\").";
			return CombineWithUserMessage("The exception message text failed to match expectations." +
				Environment.NewLine + string.Format(format, exception.Message, ExpectedMessage));
		}
		/// <summary>
		/// Дополняет заданное сообщение пользовательским сообщением, если оно сущесвует
		/// </summary>
		private string CombineWithUserMessage(string message) {
			if (string.IsNullOrEmpty(UserMessage))
				return message;
			return UserMessage + Environment.NewLine + message;
		}
		/// <summary>
		/// Проверяет соответсвие типа исключения
		/// </summary>
		private bool IsExpectedExceptionType(Exception exception) {
			// Only the exact full type name matches, so a derived exception type counts as the
			// wrong type. A null name accepts any exception.
			return ExpectedExceptionName == null || ExpectedExceptionName.Equals(exception.GetType().FullName);
		}
		/// <summary>
		/// Проверяет, выбросил ли метод исключения скрытое исключения типа SilentException,
		/// которое сигнализирует надстройке тестов о том, что тест успешно пройден
		/// </summary>
		private bool IsSilentExceptionPassed() {
			// A SilentTestException carrying a passed, skipped or inconclusive outcome counts as
			// success even without an ExpectedException attribute, so this runs first.
			if (AfterMethodRunException == null)
				return false;
			Type excType = AfterMethodRunException.GetType();
			// The type is matched by name and read through reflection, so no compile-time
			// reference to that assembly is needed.
			if (excType.FullName != "Gallio.Framework.SilentTestException")
				return false;
			PropertyInfo outcomeProperty = excType.GetProperty("Outcome");
			if (outcomeProperty == null)
				return false;
			object outcomeValue = outcomeProperty.GetValue(AfterMethodRunException, Type.EmptyTypes);
			if (outcomeValue == null)
				return false;
			PropertyInfo statusProperty = outcomeProperty.PropertyType.GetProperty("Status");
			if (statusProperty == null)
				return false;
			object statusValue = statusProperty.GetValue(outcomeValue, Type.EmptyTypes);
			if (statusValue == null)
				return false;
			string statusText = statusValue.ToString();
			// Matching by suffix of the status ToString() works whether it yields a bare enum name
			// or a qualified one.
			return statusText.EndsWith("Passed") || statusText.EndsWith("Skipped") || statusText.EndsWith("Inconclusive");
		}
		/// <summary>
		/// Передает результат выполнения теста
		/// </summary>
		public override TaskExecuteResult AfterMethodInvoke() {
			// The order of these checks sets the reported failure: no exception, then wrong type,
			// then wrong text, then handler failure.
			if (IsSilentExceptionPassed())
				return new TaskExecuteResult(TaskStatus.Success, true);
			// With no expected-exception attribute this task has no opinion, even when the test
			// threw; another task reports that outcome.
			if (TestClass == null || TestMethod == null || (AfterMethodRunException == null && ExpectedExceptionAttribute == null ))
				return TaskExecuteResult.SkippedTaskResult;
			if (ExpectedExceptionAttribute == null)
				return TaskExecuteResult.SkippedTaskResult;
			if (AfterMethodRunException == null)
				return new TaskExecuteResult(TaskStatus.Failure, UnexpectedExceptionMessage());
			if (!IsExpectedExceptionType(AfterMethodRunException))
				return new TaskExecuteResult(TaskStatus.Failure, IncorrectTypeMessage(AfterMethodRunException));
			if (!IsExpectedMessageMatch(AfterMethodRunException))
				return new TaskExecuteResult(TaskStatus.Failure, IncorrectTextMessage(AfterMethodRunException));
			//check handler method
			if (ExceptionHandler == null)
				return new TaskExecuteResult(TaskStatus.Success, true);
			try {
				InvokeHandler(ExceptionHandler, TestClass, AfterMethodRunException);
			} catch (Exception ex) {
				// Handler exceptions arrive wrapped by MethodInfo.Invoke, so the inner exception
				// is the one shown; the wrapper is a fallback.
				Exception innerException = ex.InnerException ?? ex;
				string text = string.Format("Exception thrown in handler method.{0}{1}", Environment.NewLine, innerException.Message);
				return new TaskExecuteResult(TaskStatus.Failure, text, innerException);
			}
			return new TaskExecuteResult(TaskStatus.Success, true);
		}
		/// <summary>
		/// Атрибут, с помощью которого описывается ожидаемое исключение
		/// </summary>
		private Attribute ExpectedExceptionAttribute {
			get {
				// Looked up afresh on every access; the properties below each repeat the lookup.
				return ReflectionHelper.FindAttribute(TestMethod, "ExpectedExceptionAttribute");
			}
		}
		/// <summary>
		/// Имя ожидаемого исключения
		/// </summary>
		private string ExpectedExceptionName {
			get {
				string typeName = ReflectionHelper.GetPropertyValue(ExpectedExceptionAttribute, "ExceptionName") as string;
				// ExceptionName wins over ExceptionType; the type is consulted only when the name
				// is null or empty.
				if (string.IsNullOrEmpty(typeName)) {
					Type type = ReflectionHelper.GetPropertyValue(ExpectedExceptionAttribute, "ExceptionType") as Type;
					if (type != null)
						typeName = type.FullName;
				}
				return typeName;
			}
		}
		/// <summary>
		/// Ожидаемый текст исключения
		/// </summary>
		private string ExpectedMessage {
			get {
				return ReflectionHelper.GetPropertyValue(ExpectedExceptionAttribute, "Message") as string;
			}
		}
		/// <summary>
		/// Текст пользовательского сообщения, которое необходимо включить
		/// в текст сообщения о возникшей ошибке
		/// </summary>
		private string UserMessage {
			get {
				return ReflectionHelper.GetPropertyValue(ExpectedExceptionAttribute, "UserMessage") as string;
			}
		}
		/// <summary>
		/// Метод-обработчик ожидаемого исключения
		/// </summary>
		private MethodInfo ExceptionHandler {
			get {
				if (TestClass == null)
					return null;
				string handlerName = ReflectionHelper.GetPropertyValue(ExpectedExceptionAttribute, "Handler") as string;
				if (string.IsNullOrEmpty(handlerName)) {
					if (TestClass.GetType().GetInterface(STR_IExpectException, false) == null)
						return null;
					handlerName = "HandleException";
				}
				// The handler must take exactly one Exception parameter; an overload taking a
				// derived exception type is not found.
				Type classType = TestClass.GetType();
				MethodInfo result = classType.GetMethod(handlerName, BindingFlags.Public | BindingFlags.NonPublic |
					BindingFlags.Instance | BindingFlags.Static, null, new Type[1]{ typeof(Exception) }, null);
				if (result != null)
					return result;
				// HandleException is tried only when no method is named or the named one is missing,
				// and the class implements IExpectException.
				if (classType.GetInterface(STR_IExpectException, false) == null)
					return result;
				result = classType.GetMethod("HandleException", BindingFlags.Public | BindingFlags.NonPublic |
					BindingFlags.Instance | BindingFlags.Static, null, new Type[1]{ typeof(Exception) }, null);
				return result;
			}
		}
	}
}
