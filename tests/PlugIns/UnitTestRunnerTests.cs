using System;
using System.IO;
using System.Windows.Forms;
using CR_NUnitTesting;
using CR_UnitTestRunner;
using CR_VSHelpers;
using CR_xUnitTesting;
using DevExpress.SolriNex.Core.Testing;
using IdeStandIn;
using SolriNex.Tests.Core;
using SolriNex.Tests.Refactorings;
using Xunit;
using Assert = Xunit.Assert;
using Nex = DevExpress.SolriNex.Core.SolriNex;

namespace SolriNex.Tests.PlugIns
{
	public class UnitTestRunnerTests
	{
		// The unit test runner (049, its product module has no licence here) runs the test at the caret: the IDE's
		// build compiles the project, whose file references xUnit and NUnit (the served packages, copied beside the
		// tests), the external runner (015) runs the test and the Output window shows the result, a failure's message;
		// from the Solution Explorer, Run File Tests runs the opened file's tests and Collapse to Projects (050, of the same
		// product) collapses the project.
		// The session runs in a process of its own (RunApart), where the runner's plug-in is not shadow-copied.
		[Fact]
		public void RunTestAtCursorPassesAndFailsTestsOfEachFramework()
		{
			HostSession.RunApart(typeof(UnitTestRunnerTests), "Session");
		}
		// Saving the runner's report where no file can be made (its folder is not there) fails, rather than leaving the
		// caller to take the report as saved.
		[Fact]
		public void SavingAReportWhereNoFileCanBeMadeFails()
		{
			string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "Report.bin");
			Assert.ThrowsAny<IOException>(() => new TestReportItemCollection().SaveToFile(file));
		}
		static void Session()
		{
			string folder = Path.Combine(Path.GetTempPath(), "HostSession", "UnitTests");
			Directory.CreateDirectory(folder);
			string frameworks = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Frameworks");
			File.WriteAllText(Path.Combine(folder, "Sample.csproj"), "<Project xmlns=\"http://schemas.microsoft.com/developer/msbuild/2003\">\n  <ItemGroup>\n    <Reference Include=\"System\" />\n"
				+ "    <Reference Include=\"xunit\">\n      <HintPath>" + Path.Combine(frameworks, "xunit.dll") + "</HintPath>\n    </Reference>\n"
				+ "    <Reference Include=\"nunit.framework\">\n      <HintPath>" + Path.Combine(frameworks, "nunit.framework.dll") + "</HintPath>\n    </Reference>\n  </ItemGroup>\n</Project>\n");
			HostSession.KeepDomain = true;
			HostSession.Run("UnitTests/Samples.cs", "namespace Sample\n{\n\tpublic class Facts\n\t{\n\t\t[Xunit.Fact]\n\t\tpublic void Adds()\n\t\t{\n\t\t\tXunit.Assert.Equal(4, 2 + 2);\n\t\t}\n"
				+ "\t\t[Xunit.Fact]\n\t\tpublic void Subtracts()\n\t\t{\n\t\t\tXunit.Assert.Equal(1, 3 - 1);\n\t\t}\n\t\tpublic int Factory()\n\t\t{\n\t\t\treturn 4;\n\t\t}\n\t}\n"
				+ "\t[NUnit.Framework.TestFixture]\n\tpublic class Tests\n\t{\n\t\t[NUnit.Framework.Test]\n\t\tpublic void Multiplies()\n\t\t{\n\t\t\tNUnit.Framework.Assert.AreEqual(6, 2 * 3);\n\t\t}\n"
				+ "\t\t[NUnit.Framework.Test]\n\t\tpublic void Divides()\n\t\t{\n\t\t\tNUnit.Framework.Assert.AreEqual(3, 8 / 2, \"eight by two\");\n\t\t}\n\t}\n}\n", RunEach);
		}
		static void RunEach()
		{
			CodeProviderJobs.With(delegate
			{
				// The plug-ins are made after the start's parse of the solution: the user opens it again, as the IDE opens one
				// after its startup; told of its parse after the opening, the runner searches it for the tests.
				DteObject ide = (DteObject)HostSession.Document.DTE;
				string file = HostSession.Document.FullName;
				ide.Solution.Close();
				HostSession.Document = Program.Open(ide, new[] { file });
				// Factory, a helper without a Fact attribute, is no test.
				HostSession.WaitFor(() => Nex.UnitTests.Tests.Count == 4);
				Assert.Equal(4, Nex.UnitTests.Tests.Count);
				Assert.Contains("Passed : 1, Failed : 0", Run("Adds"));
				Assert.Contains("Subtracts() has failed:\nAssert.Equal() Failure\nExpected: 1\nActual:   2", Run("Subtracts"));
				Assert.Contains("Passed : 1, Failed : 0", Run("Multiplies"));
				string divides = Run("Divides");
				Assert.Contains("Divides() has failed:\n  eight by two\n  Expected: 3\n  But was:  4", divides);
				Assert.Contains("Passed : 0, Failed : 1", divides);
				TestMethodCollection tests = Nex.UnitTests.Tests;
				Assert.Equal(new[] { TestStatus.Passed, TestStatus.Failure, TestStatus.Passed, TestStatus.Failure },
					new[] { tests["Sample.Facts.Adds"].Status, tests["Sample.Facts.Subtracts"].Status, tests["Sample.Tests.Multiplies"].Status, tests["Sample.Tests.Divides"].Status });
				// The file's item is selected in the Solution Explorer, as the user opened it from there: Run File Tests runs its
				// four tests at once.
				Assert.Contains("Passed : 2, Failed : 2", Execute("RunFileTests"));
				// Collapse to Projects (050) collapses the project's item, which the opening expanded.
				EnvDTE.UIHierarchyItems project = ((EnvDTE.UIHierarchy)ide.Windows.Item(EnvDTE.Constants.vsWindowKindSolutionExplorer).Object).UIHierarchyItems.Item(1).UIHierarchyItems.Item(1).UIHierarchyItems;
				Assert.True(project.Expanded);
				Nex.Actions.Get("CollapseToProjects").DoExecute();
				Assert.False(project.Expanded);
			}, new xUnitExtension(), new NUnitExtension(), new UnitTestService(), new VSHelpersPlugIn());
		}

		// A passed test whose first row fails moves from the listening list's passed count to its failed count.
		[Fact]
		public void FirstRowResultMovesTheTestOutOfItsOldCount()
		{
			TestMethodCollection tests = new TestMethodCollection(new ListListener());
			TestMethod test = new TestMethod(null, null, null, null, null);
			tests.Add(test);
			test.TestResult = new TestResult(TestStatus.Passed);
			test.AddRowResult(new TestResult(TestStatus.Failure));
			Assert.Equal(new[] { 0, 1 }, new[] { tests.PassedCount, tests.FailedCount });
		}
		class ListListener : ITestListListener
		{
			public void Added(TestMethod test) { }
			public void Removed(TestMethod test) { }
			public void Changed(TestMethod test, TestStatus oldStatus) { }
			public void Cleared() { }
		}

		/// <summary>Runs the test at the method's name and gives what the Output window shows once the run has ended.</summary>
		static string Run(string method)
		{
			HostSession.CaretAt(method);
			return Execute("RunTestAtCursor");
		}

		/// <summary>Runs the runner's action and gives what the Output window shows once the run has ended.</summary>
		static string Execute(string action)
		{
			Nex.Actions.Get(action).DoExecute();
			Control output = (Control)HostSession.Document.DTE.Windows.Item(EnvDTE.Constants.vsWindowKindOutput).Object;
			HostSession.WaitFor(() => Nex.UnitTests.ServiceState == TestServiceState.ServiceReady && output.Text.Contains("Duration"));
			return output.Text.Replace("\r\n", "\n");
		}
	}
}
