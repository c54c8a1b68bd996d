/*
 * Runs test methods that reflection discovers on a target component. Assigning Target sorts the
 * target's public instance methods into a set-up method, a tear-down method and test entries.
 * RunTest then drives one test through set-up, invocation, judging the outcome, events and
 * tear-down. Every failure is written to a TestLogs log named after the test. While a test runs,
 * it is also published in a static field and through SolriNex.Test.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.IO;

namespace DevExpress.SolriNex.Core {
	public abstract class TestProviderBase : ProviderBase {
		protected System.ComponentModel.Component _TestTarget;
		protected TestInfoCollection _Tests;
		protected TestLogs _TestLogs;
		protected MethodInfo _SetUpMethod;
		protected MethodInfo _TearDownMethod;
		/// <summary>
		/// This field is static, so every provider shares it; it holds a test only between the
		/// start of RunTest and the end of its finally block.
		/// </summary>
		protected static TestInfo _CurrentTest = null;

		public TestProviderBase() {
			InitializeComponent();
			_TestLogs = new TestLogs();
			_Tests = new TestInfoCollection();
		}
		public TestProviderBase(System.ComponentModel.IContainer container) {
			// The provider registers itself with the container before its own designer container
			// is created.
			container.Add(this);
			InitializeComponent();
			_TestLogs = new TestLogs();
			_Tests = new TestInfoCollection();
		}
		///  <summary>
		///  Required designer variable.
		///  </summary>
		private System.ComponentModel.Container components = null;
		#region Component Designer generated code
		///  <summary>
		///  Required method for Designer support - do not modify 
		///  the contents of this method with the code editor.
		///  </summary>
		private void InitializeComponent() {
			components = new System.ComponentModel.Container();
		}
		#endregion

		///  <summary>
		///  Clean up any resources being used.
		///  </summary>
		protected override void Dispose(bool disposing) {
			if(disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		public virtual TestInfo GetTest(int i) {
			return _Tests[i];
		}
		/// <summary>
		/// Set-up is checked before test, so a method that matches both is used only as set-up.
		/// Only the first set-up and tear-down methods found are kept. Reassigning Target adds to
		/// the existing tests and keeps any set-up or tear-down method that was already found.
		/// </summary>
		void LoadTargetTests() {
			if (_TestTarget == null)
				return;
			Type t = _TestTarget.GetType();
			MethodInfo[] methods = t.GetMethods(BindingFlags.Public | BindingFlags.Instance);
			foreach(MethodInfo method in methods) {
				if (TestInfo.IsSetUpMethod(method)) {
					if (_SetUpMethod == null)
						_SetUpMethod = method;
				}
				else
					if (TestInfo.IsTestMethod(method)) {
						TestInfo test = new TestInfo(this, method);
						_Tests.Add(test);
					}
					else
						if (TestInfo.IsTearDownMethod(method)) {
							if (_TearDownMethod == null)
								_TearDownMethod = method;
						}
			}
		}
		public virtual void InitializeTests() {
			foreach(TestInfo info in _Tests)
				info.State = TestState.Pending;
		}
		public virtual void FinilizeTests() {
		}
		/// <summary>
		/// Exceptions are logged to the active log but not rethrown, so RunTest still invokes the
		/// test when set-up has failed. Reflection wraps an exception thrown by the target method,
		/// which is why the InnerException is logged when there is one.
		/// </summary>
		protected virtual void SetUp(TestInfo testInfo) {
			try {
				if (testInfo != null && testInfo.UsesTestFile) {
					string filename = testInfo.GetTestFileName();
					string manifestname = testInfo.GetManifestPath();
					string tempPath = testInfo.GetTempPath();
					// The file is extracted from the assembly of the provider's Target, and
					// TestFilePath records where TearDown deletes it later.
					Type type = testInfo.Provider.Target.GetType();
					SolriNex.Test.ExtractTestFile(type.Assembly, tempPath, manifestname, filename);
					testInfo.TestFilePath = Path.Combine(tempPath, filename);
				}
				if (_SetUpMethod != null)
					_SetUpMethod.Invoke(_TestTarget, null);
			}
			catch(Exception e) {
				if (e.InnerException != null)
					TestLogs.WriteException(e.InnerException);
				else
					TestLogs.WriteException(e);
			}
		}
		/// <summary>
		/// RunTest calls this from its finally block, so testInfo is not null here; a tear-down
		/// method that throws skips the file deletion.
		/// </summary>
		protected virtual void TearDown(TestInfo testInfo) {
			try {
				if (_TearDownMethod != null)
					_TearDownMethod.Invoke(_TestTarget, null);
				if (testInfo.UsesTestFile)
					SolriNex.Test.DeleteTestFile(testInfo.TestFilePath);
			}
			catch(Exception e) {
				if (e.InnerException != null)
					TestLogs.WriteException(e.InnerException);
				else
					TestLogs.WriteException(e);
			}
		}
		/// <summary>
		/// Returns true only when the test ends in Succeeded; a null or non-runnable test returns
		/// false without raising any events.
		/// </summary>
		public virtual bool RunTest(TestInfo testInfo) {
			if (testInfo == null)
				return false;
			if (!testInfo.CanBeRun)
				return false;
			bool result = false;
			try {
				try {
					_CurrentTest = testInfo;
					SolriNex.Test.SetRunningTest(testInfo);
					// Naming the active log after the test sends set-up errors, test failures and
					// Log calls into that test's own log.
					TestLogs.ActiveLogName = testInfo.Name;
					SetUp(testInfo);
					OnTestRunStarting();
					testInfo.State = TestState.Running;
					OnTesting(testInfo);
					// The test method receives the provider as sender and a new TestEventArgs;
					// Invoke wraps anything the method throws in a TargetInvocationException.
					testInfo.Method.Invoke(_TestTarget, new object[] { this, GetTestEventArgs(testInfo) });
					testInfo.State = TestState.Succeeded;
				}
				catch(Exception e) {
					// An exception passes the test only if it arrived wrapped and its exact full
					// type name is listed as expected; derived types do not match. For example, if
					// System.ArgumentException is expected and an ArgumentNullException is thrown,
					// the names differ, so the test is Failed and the exception is logged.
					bool testPassed = false;
					if (e.InnerException != null) {
						string[] exceptionNames = testInfo.GetExpectedExceptions();
						if (exceptionNames.Length > 0) {
							string realExceptionName = e.InnerException.GetType().FullName;
							foreach(string exceptionName in exceptionNames) {
								if (exceptionName == realExceptionName) {
									testPassed = true;
									testInfo.State = TestState.Succeeded;
									break;
								}
							}
						}
					}
					if (!testPassed) {
						testInfo.State = TestState.Failed;
						if (e.InnerException != null)
							TestLogs.WriteException(e.InnerException);
						else
							TestLogs.WriteException(e);
					}
				}
			}
			finally {
				// This block runs even if judging the outcome throws. Tested or Failed fires
				// before TestRunEnding, and tear-down runs after both.
				result = testInfo.State == TestState.Succeeded;
				if (result)
					OnTested(testInfo);
				else
					OnFailed(testInfo);
				OnTestRunEnding();
				TearDown(testInfo);
				_CurrentTest = null;
				SolriNex.Test.ResetRunningTest();
			}
			return result;
		}
		public void RunAllTests() {
			// Individual results are discarded; read each test's State afterwards.
			for(int i = 0; i < Tests.Count; i++)
				RunTest(Tests[i]);
		}
		public void Log(string text) {
			_TestLogs.Write(text);
		}
		public void Log(string format, params object[] args) {
			_TestLogs.Write(String.Format(format, args));
		}
		public void Log(params object[] args) {
			// The elements of args are written one after another, in order.
			_TestLogs.Write(String.Concat(args));
		}
		public override bool IsLanguageSupported(string aLanguageID) {
			// With a handler attached, Handled is preset to true, so the handler only has to clear
			// it to exclude a language. Without a handler, the result is whatever
			// GetLanguageSupportedArgs put in Handled.
			LanguageSupportedEventArgs args = GetLanguageSupportedArgs(aLanguageID);
			if (gLanguageSupported != null) {
				args.Handled = true;
				gLanguageSupported(args);
			}
			return args.Handled;
		}
		protected TestEventArgs GetTestEventArgs(TestInfo info) {
			return new TestEventArgs(info);
		}
		[Description("Handle this event if you want to do something on test run starting."), Category("Test")]
		public event EventHandler TestRunStarting {
			add {
				gTestRunStarting += value;
			}
			remove {
				gTestRunStarting -= value;
			}
		}
		[Description("This event is raised on testing."), Category("Test")]
		public event TestEventHandler Testing {
			add {
				gTesting += value;
			}
			remove {
				gTesting -= value;
			}
		}
		[Description("This event is raised when a test is done."), Category("Test")]
		public event TestEventHandler Tested {
			add {
				gTested += value;
			}
			remove {
				gTested -= value;
			}
		}
		[Description("This event is raised when a test is failed."), Category("Test")]
		public event TestEventHandler Failed {
			add {
				gFailed += value;
			}
			remove {
				gFailed -= value;
			}
		}
		[Description("Handle this event if you want to do something on test run ending."), Category("Test")]
		public event EventHandler TestRunEnding {
			add {
				gTestRunEnding += value;
			}
			remove {
				gTestRunEnding -= value;
			}
		}
		[Description("Handle this optional event if you want to restrict your test to one or more programming languages. If you do not handle this event, SolriNex makes your test available in all programming languages."), Category("SolriNex")]
		public event LanguageSupportedEventHandler LanguageSupported {
			add {
				gLanguageSupported += value;
			}
			remove {
				gLanguageSupported -= value;
			}
		}
		[Description("Gets or sets test group target."), Category("ZenmeRix")]
		public Component Target {
			get { return _TestTarget; }
			// Assigning a target scans it for tests at once.
			set {
				_TestTarget = value;
				LoadTargetTests();
			}
		}
		[Browsable(false)]
		public TestInfoCollection Tests {
			get { return _Tests; }
		}
		[Browsable(false)]
		public TestLogs TestLogs {
			get { return _TestLogs; }
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Obsolete("Use SolriNex.Test.RunningTest instead.")]
		public static TestInfo CurrentTest {
			get { return _CurrentTest; }
		}
		#region Event notifiers
		protected virtual void OnTestRunStarting() {
			if (gTestRunStarting != null)
				gTestRunStarting(this, new EventArgs());
		}
		protected virtual void OnTesting(TestInfo aTestInfo) {
			if (gTesting != null)
				gTesting(this, GetTestEventArgs(aTestInfo));
		}
		protected virtual void OnTested(TestInfo aTestInfo) {
			if (gTested != null)
				gTested(this, GetTestEventArgs(aTestInfo));
		}
		protected virtual void OnFailed(TestInfo aTestInfo) {
			if (gFailed != null)
				gFailed(this, GetTestEventArgs(aTestInfo));
		}
		protected virtual void OnTestRunEnding() {
			if (gTestRunEnding != null)
				gTestRunEnding(this, new EventArgs());
		}
		#endregion
		#region Test event handlers
		EventHandler gTestRunStarting;
		TestEventHandler gTesting;
		TestEventHandler gTested;
		TestEventHandler gFailed;
		EventHandler gTestRunEnding;
		#endregion

		#region Obsolete
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Obsolete("Use Target instead.")]
		[Category("SolriNex"), Description("Gets or sets test group target.")]
		public Component TestTarget {
			get { return Target; }
			set { Target = value; }
		}
		#endregion
		LanguageSupportedEventHandler gLanguageSupported;

		protected internal override string ExtensionCategory {
			get {
				return "Test";
			}
		}
	}
}
