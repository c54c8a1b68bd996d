using System;
using System.Collections.Generic;
using System.Reflection;

namespace DevExpress.SolriNex.Core.Testing
{
	/// <summary>
	/// One set of arguments that a test method is run with, the attribute that gave it, and the
	/// value the method must return (null when it is not checked).
	/// </summary>
	public class TestParameters
	{
		public readonly Attribute Attribute;
		public readonly object[] Values;
		public readonly object ExpectedResult;

		public TestParameters(Attribute attribute, object[] values, object expectedResult)
		{
			Attribute = attribute;
			Values = values;
			ExpectedResult = expectedResult;
		}
	}

	/// <summary>
	/// What a test task says at one step of a test's run: its status, a message and an exception,
	/// whether it took care of the exception the test method threw (Handled), and the argument sets
	/// it collected.
	/// </summary>
	public class TaskExecuteResult
	{
		readonly TaskStatus _Status;
		readonly string _Message;
		readonly Exception _Exception;
		readonly bool _Handled;
		readonly List<TestParameters> _Parameters = new List<TestParameters>();

		public TaskExecuteResult(TaskStatus status)
			: this(status, string.Empty, null)
		{
		}

		public TaskExecuteResult(TaskStatus status, bool handled)
			: this(status, string.Empty, null)
		{
			_Handled = handled;
		}

		public TaskExecuteResult(TaskStatus status, string message)
			: this(status, message, null)
		{
		}

		public TaskExecuteResult(TaskStatus status, string message, Exception exception)
		{
			_Status = status;
			_Message = message;
			_Exception = exception;
		}

		/// <summary>
		/// A new result of a task that has nothing to do with the test.
		/// </summary>
		public static TaskExecuteResult SkippedTaskResult
		{
			get { return new TaskExecuteResult(TaskStatus.Skipped); }
		}

		public void AddParameters(Attribute attribute, object[] values, object expectedResult)
		{
			_Parameters.Add(new TestParameters(attribute, values, expectedResult));
		}

		public TaskStatus Status
		{
			get { return _Status; }
		}

		public string Message
		{
			get { return _Message; }
		}

		public Exception Exception
		{
			get { return _Exception; }
		}

		public bool Handled
		{
			get { return _Handled; }
		}

		public List<TestParameters> Parameters
		{
			get { return _Parameters; }
		}
	}

	/// <summary>
	/// A step of a test framework that the test domain runs with every test of the framework's
	/// provider: after the fixture is made, to collect argument sets, before and after the method
	/// is invoked, before the fixture goes, and when the tests pass into another namespace. A step
	/// that has nothing to do returns TaskExecuteResult.SkippedTaskResult.
	/// </summary>
	public abstract class TestExecuteTask
	{
		object _TestClass;
		MethodInfo _TestMethod;
		Exception _AfterMethodRunException;
		Attribute _CurrentRowAttribute;
		bool _ExplicitRun;

		internal void SetState(object testClass, MethodInfo testMethod, bool explicitRun)
		{
			_TestClass = testClass;
			_TestMethod = testMethod;
			_ExplicitRun = explicitRun;
			_AfterMethodRunException = null;
			_CurrentRowAttribute = null;
		}

		internal void SetRun(Attribute currentRowAttribute, Exception afterMethodRunException)
		{
			_CurrentRowAttribute = currentRowAttribute;
			_AfterMethodRunException = afterMethodRunException;
		}

		public virtual TaskExecuteResult AfterCreateFixture()
		{
			return TaskExecuteResult.SkippedTaskResult;
		}

		public virtual TaskExecuteResult CollectTestParameters()
		{
			return TaskExecuteResult.SkippedTaskResult;
		}

		public virtual void SetupTestParameters(ITestMethod test)
		{
		}

		public virtual TaskExecuteResult BeforeMethodInvoke()
		{
			return TaskExecuteResult.SkippedTaskResult;
		}

		public virtual TaskExecuteResult AfterMethodInvoke()
		{
			return TaskExecuteResult.SkippedTaskResult;
		}

		public virtual TaskExecuteResult BeforeDestroyFixture()
		{
			return TaskExecuteResult.SkippedTaskResult;
		}

		public virtual TaskExecuteResult NamespaceChanged(string lastNamespace, string newNamespace, Assembly assembly)
		{
			return TaskExecuteResult.SkippedTaskResult;
		}

		protected Attribute GetMethodAttribute(string attributeFullName)
		{
			return ReflectionHelper.GetAttribute(TestMethod, attributeFullName);
		}

		protected Attribute GetClassAttribute(string attributeFullName)
		{
			return TestClass == null ? null : ReflectionHelper.GetAttribute(TestClass.GetType(), attributeFullName);
		}

		/// <summary>
		/// Converts the values to the test method's parameter types; false when their number
		/// differs or one does not convert.
		/// </summary>
		protected bool CorrectParametersTypes(ref object[] values)
		{
			if (TestMethod == null || values == null)
				return false;
			ParameterInfo[] parameters = TestMethod.GetParameters();
			if (parameters.Length != values.Length)
				return false;
			object[] result = new object[values.Length];
			for (int i = 0; i < values.Length; i++)
			{
				Type type = parameters[i].ParameterType;
				object value = values[i];
				if (value == null || type.IsInstanceOfType(value))
				{
					if (value == null && type.IsValueType)
						return false;
					result[i] = value;
					continue;
				}
				try
				{
					result[i] = type.IsEnum ? Enum.ToObject(type, value) : Convert.ChangeType(value, type);
				}
				catch (Exception)
				{
					return false;
				}
			}
			values = result;
			return true;
		}

		/// <summary>
		/// The instance of the test's fixture class.
		/// </summary>
		protected object TestClass
		{
			get { return _TestClass; }
		}

		protected MethodInfo TestMethod
		{
			get { return _TestMethod; }
		}

		/// <summary>
		/// What the test method threw (unwrapped); null when it returned.
		/// </summary>
		protected Exception AfterMethodRunException
		{
			get { return _AfterMethodRunException; }
		}

		/// <summary>
		/// The attribute that gave the argument set the method runs with now; null without one.
		/// </summary>
		protected Attribute CurrentRowAttribute
		{
			get { return _CurrentRowAttribute; }
		}

		/// <summary>
		/// True when the tests were picked to run one by one, so explicit tests run too.
		/// </summary>
		protected bool ExplicitRun
		{
			get { return _ExplicitRun; }
		}
	}
}
