using System;
using System.Reflection;

using DevExpress.SolriNex.Core.Testing;

namespace CR_MbUnitTesting {
	/// <summary>
	/// Выполняет обработку атрибутов, определяющих 
	/// методы настройки (SetUpAttribute) и методы сброса 
	/// (TearDownAttribute)
	/// </summary>
	public class MbSetupTearDownTasks : TestExecuteTask {
		/// <summary>
		/// Полное имя атрибута, указывающего на метод, который необходимо
		/// вызвать перед выполнением тестового класса (создание тестового класса)
		/// </summary>
		private const string STR_MbUnitFrameworkFixtureSetUpAttribute = "MbUnit.Framework.TestFixtureSetUpAttribute";
		/// <summary>
		/// Полное имя атрибута, указывающего на метод, который необходимо
		/// вызвать после выполнения тестового класса (уничтожения экземпляра тестового
		/// класса)
		/// </summary>
		private const string STR_MbUnitFrameworkFixtureTearDownAttribute = "MbUnit.Framework.TestFixtureTearDownAttribute";
		/// <summary>
		/// Полное имя атрибута, указывающего на метод, который необходимо вызвать
		/// перед выполнением тестового метода (тестового сценария)
		/// </summary>
		private const string STR_MbUnitFrameworkSetUpAttribute = "MbUnit.Framework.SetUpAttribute";
		/// <summary>
		/// Полное имя атрибута, указывающего на метод, который необходимо вызвать
		/// после выполнения тестового метода (тестового сценария)
		/// </summary>
		private const string STR_MbUnitFrameworkTearDownAttribute = "MbUnit.Framework.TearDownAttribute";
		
		/// <summary>
		/// Cached per fixture in AfterCreateFixture and cleared before fixture teardown, so
		/// per-test setup and teardown only run between these two calls.
		/// </summary>
		private MethodInfo[] _SetUp;
		private MethodInfo[] _TearDown;

		/// <summary>
		/// Вызывает методы экземпляра тестового класса, отмеченные атрибутом attrFullName.
		/// </summary>
		/// <param name="attrFullName">Полное имя атрибута, методы-обработчики которого нужно вызвать</param>
		/// <param name="errorMessage">Сообщение, которое будет направлено надстройке в случае возникновения
		/// исключения</param>
		private TaskExecuteResult InvokeMethodIfNeeded(string attrFullName, string errorMessage) {
			if (TestClass == null)
				return TaskExecuteResult.SkippedTaskResult;
			MethodInfo[] methods = ReflectionHelper.GetAllMethodsWithAttribute(TestClass, attrFullName);
			return InvokeMethods(methods, errorMessage);
		}

		/// <summary>
		/// Выполняет методы, перечисленные в параметре methods
		/// </summary>
		/// <param name="methods">Массив MethodInfo, который указывает на методы, которые необходимо
		/// выполнить</param>
		/// <param name="errorMessage">Cообщение, которое будет направлено надстройке в случае возникновения
		/// исключения</param>
		/// <returns>Возвращает TaskExecuteResult.SkippedTaskResult, если methods==NULL или methods.Length == 0,
		/// TaskExecuteResult.SkippedTaskResult - если выполнение методов прошло успешно, 
		/// TaskExecuteResult(TaskStatus.Failure, errorMessage, invokeException.InnerException) - если 
		/// в процессе выполнения методов возникло исключение</returns>
		private TaskExecuteResult InvokeMethods(MethodInfo[] methods, string errorMessage) {
			if (methods == null || methods.Length == 0)
				return TaskExecuteResult.SkippedTaskResult;
			foreach (MethodInfo method in methods) {
				TaskExecuteResult condition = InvokeMethod(method, errorMessage);
				if (condition.Status == TaskStatus.Failure)
					return condition;
			}
			// Success is reported as Skipped so this task never overrides another task's result;
			// only Failure carries meaning.
			return TaskExecuteResult.SkippedTaskResult;
		}

		/// <summary>
		/// Выполняет метод, описанный в параметре method
		/// </summary>
		/// <param name="method">Описывает метод, который необходимо выполнить</param>
		/// <param name="errorMessage">Cообщение, которое будет направлено надстройке в случае возникновения
		/// исключения</param>
		/// <returns>Возвращает TaskExecuteResult.SkippedTaskResult, если например method==NULL,
		/// TaskExecuteResult.SkippedTaskResult - если выполнение метода прошло успешно, 
		/// TaskExecuteResult(TaskStatus.Failure, errorMessage, invokeException.InnerException) - если 
		/// в процессе выполнения метода возникло исключение</returns>
		private TaskExecuteResult InvokeMethod(MethodInfo method, string errorMessage) {
			if (method == null || TestClass == null)
				return TaskExecuteResult.SkippedTaskResult;
			try {
				// Methods are invoked without arguments; setup methods with parameters throw and
				// show up as failures.
				method.Invoke(TestClass, Type.EmptyTypes);
			}
			catch (Exception ex) {
				// InnerException is the exception thrown by the method itself. Order of several
				// marked methods follows the helper's return order, and the first failure stops
				// the rest.
				return new TaskExecuteResult(TaskStatus.Failure, errorMessage, ex.InnerException);
			}
			return TaskExecuteResult.SkippedTaskResult;
		}

		/// <summary>
		/// Запоминает методы, описанные атрибутами SetUpAttribute и TearDownAttribute, и вызывает
		/// методы, описанные атрибутом TestFixtureSetUpAttribute
		/// </summary>
		/// <returns>Возвращает TaskExecuteResult(TaskStatus.Failure, "Failure invoke test fixture setup method",
		/// SetupMethodInvokeException),
		/// если при создании тестового класса, вызов метода, описанного атрибутом TestFixtureSetUpAttribute,
		/// привел к возникновению исключения. В остальных случаях, возвращает результат выполнения метода
		/// InvokeMethodIfNeeded для атрибута TestFixtureSetupAttribute.</returns>
		public override TaskExecuteResult AfterCreateFixture() {
			// Setup and teardown lists are collected before fixture setup runs, even if fixture
			// setup then fails.
			_SetUp = ReflectionHelper.GetAllMethodsWithAttribute(TestClass, STR_MbUnitFrameworkSetUpAttribute);
			_TearDown = ReflectionHelper.GetAllMethodsWithAttribute(TestClass, STR_MbUnitFrameworkTearDownAttribute);
			return InvokeMethodIfNeeded(STR_MbUnitFrameworkFixtureSetUpAttribute, "Failure invoke test fixture setup method");
		}

		/// <summary>
		/// Определяет метод, который необходимо вызвать перед разрушением экземпляра тестового класса
		/// </summary>
		/// <returns>Возвращает TaskExecuteResult(TaskStatus.Failure, "Failure to invoke test fixture tear down method",
		/// FixtureTearDownMethodInvokeException)
		/// если при разрушении экземпляра тестового класса, вызов метода, описанного атрибутом
        /// TestFixtureTearDownAttribute, привел к возникновению исключения. В остальных случаях,
		/// возвращает TaskExecuteResult.SkippedTaskResult</returns>
		public override TaskExecuteResult BeforeDestroyFixture() {
			// Cleared before fixture teardown so no per-test teardown can run on a fixture being
			// destroyed.
			_SetUp = null;
			_TearDown = null;
			return InvokeMethodIfNeeded(STR_MbUnitFrameworkFixtureTearDownAttribute, "Failure to invoke test fixture tear down method");
		}

		/// <summary>
		/// Определяет метод, который необходимо вызвать перед выполнением теста
		/// </summary>
		/// <returns>Возвращает TaskExecuteResult(TaskStatus.Failure, "Failure to invoke test setup method", 
		/// SetUpMethodInvokeException) если перед выполнением теста, вызов метода, описанного атрибутом
		/// SetUpAttribute, привел к возникновению исключения. В остальных случаях возвращает 
		/// TaskExecuteResult.SkippedTaskResult</returns>
		public override TaskExecuteResult BeforeMethodInvoke() {
			return InvokeMethods(_SetUp, "Failure to invoke test setup method");
		}

		/// <summary>
		/// Определяет метод, который необходимо вызвать после выполнения теста
		/// </summary>
		/// <returns>Возвращает TaskExecuteResult(TaskStatus.Failure, "Failure to invoke test tear down method", 
		/// TearDownMethodInvokeException) если после выполнения теста, вызов метода, описанного атрибутом
		/// TearDownAttribute, привел к возникновению исключения. В остальных случаях возвращает 
		/// TaskExecuteResult.SkippedTaskResult</returns>
		public override TaskExecuteResult AfterMethodInvoke() {
			return InvokeMethods(_TearDown, "Failure to invoke test tear down method");
		}
	}
}
