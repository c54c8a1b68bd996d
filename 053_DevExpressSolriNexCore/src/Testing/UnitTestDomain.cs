using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;

namespace DevExpress.SolriNex.Core.Testing
{
	/// <summary>
	/// Runs the tests of one test assembly inside the application domain made for it
	/// (UnitTestDomainManager). Each test gets a new instance of its fixture, and the tasks of its
	/// framework's provider take part in every step: they may collect argument sets (each set is one
	/// run, reported as a row), ignore or fail the test, or take care of the exception it throws.
	/// The results go back to the tests, which tell the listener in the caller's domain.
	/// </summary>
	[Serializable]
	public class UnitTestDomain : MarshalByRefObject
	{
		const BindingFlags AnyMethod = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static | BindingFlags.FlattenHierarchy;

		/// <summary>
		/// How a test ends: its status and why.
		/// </summary>
		class Outcome
		{
			public TestStatus Status = TestStatus.Passed;
			public string Message = string.Empty;
			public Exception Exception;

			public bool Stopped
			{
				get { return Status != TestStatus.Passed; }
			}
		}

		readonly AppDomain _InnerDomain;
		readonly string _AssemblyFile;
		readonly Dictionary<string, List<TestExecuteTask>> _Tasks = new Dictionary<string, List<TestExecuteTask>>();
		Assembly _Assembly;
		string _LastNamespace;
		volatile bool _Aborted;
		System.Threading.Thread _RunningThread;

		public UnitTestDomain(AppDomain innerDomain, string assemblyFile)
		{
			_InnerDomain = innerDomain;
			_AssemblyFile = assemblyFile;
		}

		public override object InitializeLifetimeService()
		{
			return null;
		}

		/// <summary>
		/// Makes the tasks of each provider (by the provider's name) in this domain.
		/// </summary>
		public void SetTaskInstances(Dictionary<string, List<Type>> providersTasks)
		{
			_Tasks.Clear();
			if (providersTasks == null)
				return;
			foreach (KeyValuePair<string, List<Type>> provider in providersTasks)
			{
				List<TestExecuteTask> tasks = new List<TestExecuteTask>();
				foreach (Type taskType in provider.Value)
					tasks.Add((TestExecuteTask)Activator.CreateInstance(taskType));
				_Tasks[provider.Key] = tasks;
			}
		}

		List<TestExecuteTask> GetTasks(string providerName)
		{
			List<TestExecuteTask> tasks;
			if (providerName == null || !_Tasks.TryGetValue(providerName, out tasks))
				return new List<TestExecuteTask>();
			return tasks;
		}

		/// <summary>
		/// Runs the tests in their order; explicitRun also runs the tests that run only when picked.
		/// </summary>
		public void Execute(TestMethodCollection methods, bool explicitRun)
		{
			_Aborted = false;
			if (_Assembly == null)
				_Assembly = Assembly.LoadFrom(_AssemblyFile);
			try
			{
				foreach (TestMethod test in methods)
				{
					if (_Aborted)
						break;
					Run(test, explicitRun);
				}
			}
			finally
			{
				ChangeNamespace(null);
			}
		}

		void ChangeNamespace(string newNamespace)
		{
			if (_LastNamespace == newNamespace)
				return;
			foreach (List<TestExecuteTask> tasks in _Tasks.Values)
				foreach (TestExecuteTask task in tasks)
					task.NamespaceChanged(_LastNamespace, newNamespace, _Assembly);
			_LastNamespace = newNamespace;
		}

		static MethodInfo FindMethod(Type fixtureType, string name, string[] paramTypes)
		{
			MethodInfo found = null;
			foreach (MethodInfo method in fixtureType.GetMethods(AnyMethod))
			{
				if (method.Name != name)
					continue;
				ParameterInfo[] parameters = method.GetParameters();
				bool matches = parameters.Length >= paramTypes.Length;
				for (int i = 0; matches && i < paramTypes.Length; i++)
					matches = parameters[i].ParameterType.FullName == paramTypes[i];
				if (matches)
					return method;
				if (found == null)
					found = method;
			}
			return found;
		}

		/// <summary>
		/// Takes in one task's answer: a failure or an ignore stops the test.
		/// </summary>
		static void Apply(TaskExecuteResult result, Outcome outcome)
		{
			if (result == null || outcome.Stopped)
				return;
			switch (result.Status)
			{
				case TaskStatus.Failed:
				case TaskStatus.FatalError:
				case TaskStatus.ReportIfRun:
					outcome.Status = TestStatus.Failure;
					outcome.Message = result.Message;
					outcome.Exception = result.Exception;
					break;
				case TaskStatus.IgnoreNextTest:
					outcome.Status = TestStatus.Ignored;
					outcome.Message = result.Message;
					break;
			}
		}

		void Run(TestMethod test, bool explicitRun)
		{
			string name, providerName, fixtureFullName, projectAssembly;
			string[] paramTypes;
			test.GetTestData(out name, out paramTypes, out providerName, out fixtureFullName, out projectAssembly);
			List<TestExecuteTask> tasks = GetTasks(providerName);

			Type fixtureType = _Assembly.GetType(fixtureFullName);
			MethodInfo method = fixtureType == null ? null : FindMethod(fixtureType, name, paramTypes);
			if (method == null)
			{
				Report(test, null, new Outcome { Status = TestStatus.Failure, Message = string.Format("Test method {0}.{1} was not found.", fixtureFullName, name) }, string.Empty, string.Empty, false);
				return;
			}
			ChangeNamespace(fixtureType.Namespace);

			Outcome created = new Outcome();
			object fixture = null;
			try
			{
				if (!method.IsStatic)
					fixture = Activator.CreateInstance(fixtureType, true);
			}
			catch (Exception ex)
			{
				created.Status = TestStatus.Failure;
				created.Message = "The test class could not be created.";
				created.Exception = ex is TargetInvocationException && ex.InnerException != null ? ex.InnerException : ex;
			}
			foreach (TestExecuteTask task in tasks)
				task.SetState(fixture, method, explicitRun);
			if (!created.Stopped)
				foreach (TestExecuteTask task in tasks)
					Apply(task.AfterCreateFixture(), created);

			List<TestParameters> rows = new List<TestParameters>();
			if (!created.Stopped)
			{
				foreach (TestExecuteTask task in tasks)
				{
					task.SetupTestParameters(test);
					TaskExecuteResult collected = task.CollectTestParameters();
					Apply(collected, created);
					rows.AddRange(collected.Parameters);
				}
			}

			if (created.Stopped || rows.Count == 0)
			{
				if (!created.Stopped && method.GetParameters().Length > 0)
				{
					created.Status = TestStatus.Failure;
					created.Message = "No arguments were provided.";
				}
				RunOnce(test, tasks, fixture, method, null, created, false);
			}
			else
				foreach (TestParameters row in rows)
					RunOnce(test, tasks, fixture, method, row, new Outcome(), true);

			foreach (TestExecuteTask task in tasks)
				task.BeforeDestroyFixture();
			foreach (TestExecuteTask task in tasks)
				task.SetState(null, null, explicitRun);
		}

		/// <summary>
		/// One run of the method (with one argument set, or none), unless the outcome is already
		/// decided; then the result is reported.
		/// </summary>
		void RunOnce(TestMethod test, List<TestExecuteTask> tasks, object fixture, MethodInfo method, TestParameters row, Outcome outcome, bool isRow)
		{
			StringWriter output = new StringWriter();
			StringWriter errors = new StringWriter();
			if (!outcome.Stopped)
			{
				Attribute rowAttribute = row == null ? null : row.Attribute;
				foreach (TestExecuteTask task in tasks)
					task.SetRun(rowAttribute, null);
				foreach (TestExecuteTask task in tasks)
					Apply(task.BeforeMethodInvoke(), outcome);
				if (!outcome.Stopped)
				{
					object returned;
					Exception thrown = Invoke(test, fixture, method, row == null ? null : row.Values, output, errors, out returned);
					foreach (TestExecuteTask task in tasks)
						task.SetRun(rowAttribute, thrown);
					bool handled = false;
					foreach (TestExecuteTask task in tasks)
					{
						TaskExecuteResult result = task.AfterMethodInvoke();
						Apply(result, outcome);
						handled |= result.Handled;
					}
					if (!outcome.Stopped && thrown != null && !handled)
					{
						outcome.Status = TestStatus.Failure;
						outcome.Message = thrown.Message;
						outcome.Exception = thrown;
					}
					else if (!outcome.Stopped && thrown == null && row != null && row.ExpectedResult != null && !object.Equals(row.ExpectedResult, returned))
					{
						outcome.Status = TestStatus.Failure;
						outcome.Message = string.Format("Expected: {0}, but was: {1}", row.ExpectedResult, returned);
					}
				}
			}
			Report(test, row, outcome, output.ToString(), errors.ToString(), isRow);
		}

		/// <summary>
		/// Invokes the method on a thread of its own, with the console written to the writers, for
		/// at most the test's Timeout (when it has one). Gives what the method threw, unwrapped.
		/// </summary>
		Exception Invoke(ITestMethod test, object fixture, MethodInfo method, object[] arguments, TextWriter output, TextWriter errors, out object returned)
		{
			Exception thrown = null;
			object result = null;
			TextWriter oldOutput = Console.Out;
			TextWriter oldErrors = Console.Error;
			Console.SetOut(output);
			Console.SetError(errors);
			try
			{
				System.Threading.Thread thread = new System.Threading.Thread(delegate()
				{
					try
					{
						result = method.Invoke(fixture, arguments);
					}
					catch (TargetInvocationException ex)
					{
						thrown = ex.InnerException != null ? ex.InnerException : ex;
					}
					catch (ThreadAbortException ex)
					{
						thrown = ex;
						System.Threading.Thread.ResetAbort();
					}
					catch (Exception ex)
					{
						thrown = ex;
					}
				});
				thread.SetApartmentState(ApartmentState.STA);
				_RunningThread = thread;
				thread.Start();
				int timeout = test.Timeout;
				if (!thread.Join(timeout > 0 ? timeout : Timeout.Infinite))
				{
					thread.Abort();
					thread.Join();
					thrown = new TimeoutException(string.Format("The test exceeded its timeout of {0} ms.", timeout));
				}
			}
			finally
			{
				_RunningThread = null;
				Console.SetOut(oldOutput);
				Console.SetError(oldErrors);
			}
			returned = result;
			return thrown;
		}

		/// <summary>
		/// A row's result is told as a row of the test; the console's text goes with the test's.
		/// </summary>
		static void Report(TestMethod test, TestParameters row, Outcome outcome, string output, string errors, bool isRow)
		{
			string[] parameters = new string[0];
			if (row != null && row.Values != null)
				parameters = Array.ConvertAll<object, string>(row.Values, delegate(object value) { return value == null ? "null" : value.ToString(); });
			Exception ex = outcome.Exception;
			string exceptionMessage = ex == null ? string.Empty : string.Format("{0}: {1}", ex.GetType().FullName, ex.Message);
			string stackTrace = ex == null || ex.StackTrace == null ? string.Empty : ex.StackTrace;
			string source = ex == null || ex.Source == null ? string.Empty : ex.Source;
			string targetSite = ex == null || ex.TargetSite == null ? string.Empty : ex.TargetSite.Name;
			string module = ex == null || ex.TargetSite == null ? string.Empty : ex.TargetSite.Module.Name;
			if (isRow)
				test.SetRowResultAndCallListener(outcome.Status, outcome.Message, exceptionMessage, stackTrace, source, targetSite, module, parameters);
			else
				test.SetResultAndCallListener(outcome.Status, outcome.Message, exceptionMessage, stackTrace, source, targetSite, module, parameters, output, errors);
		}

		/// <summary>
		/// Stops the run: the test that runs now is aborted, and no other test starts.
		/// </summary>
		public void Abort()
		{
			_Aborted = true;
			System.Threading.Thread running = _RunningThread;
			if (running != null)
				running.Abort();
		}

		/// <summary>
		/// Ends the run before the domain is unloaded.
		/// </summary>
		public void Destroy()
		{
			Abort();
			_Tasks.Clear();
		}

		public AppDomain InnerDomain
		{
			get { return _InnerDomain; }
		}
	}
}
