using System.Windows.Forms;
using BriteLio;
using CR_OpenFilePicker;
using CR_References;
using CR_UnitTestRunner;
using DevExpress.SolriNex.Diagnostics;
using DevExpress.ZenmeRix.Controls.XtraTreeList;
using SolriNex.Tests.Core;
using Xunit;
using Assert = Xunit.Assert;

namespace SolriNex.Tests.PlugIns
{
	// The tool windows and plug-ins whose designers read image lists from their resources start in the IDE
	// stand-in. (The references window and the unit test runner belong to a product without a licence here, so
	// the loader does not load them: each is created as the loader would create it.)
	public class ToolWindowTests
	{
		// The user guide's command shows its window, built in the host's tool window, on the one topic of the
		// documentation that the build ships, its blank page shown, with no error logged.
		[Fact]
		public void ShowUserGuideShowsTheGuideWindow()
		{
			HostSession.Run("Guide.cs", "class A\n{\n}\n", ShowGuide);
		}
		static void ShowGuide()
		{
			int first = MasterLog.Items.Count;
			System.IO.File.Delete(UserGuidePaths.GetTempFilePath());
			DevExpress.SolriNex.Core.SolriNex.Actions.Get("ShowUserGuide").DoExecute();
			UserControl window = DevExpress.SolriNex.Core.SolriNex.ToolWindows.GetPlugInControl(typeof(UserGuideWindow));
			if (window == null || !window.Visible)
				throw new System.Exception("the guide window is not shown: " + window);
			Assert.Equal("ZenmeRix", ((TreeList)window.Controls.Find("tlPages", true)[0]).FocusedNode.GetValue(0));
			// The window shows the topic's page as it renders it, in the temporary file.
			Assert.Equal("", System.IO.File.ReadAllText(UserGuidePaths.GetTempFilePath()));
			for (int i = first; i < MasterLog.Items.Count; i++)
				Assert.False(MasterLog.Items[i].ImageIndex == 3, "logged as an error: " + MasterLog.Items[i].Message);
		}

		// The guide reads an assembly's documentation: a reference to a method without parameters is a link of its
		// own, and each parameter of a method with parameters links to its own type.
		[Fact]
		public void GuideDocumentationLinksMethodsAndEachParameter()
		{
			string file = System.IO.Path.GetTempFileName();
			System.IO.File.WriteAllText(file, "<doc><members><member name=\"T:N.T\"><summary><see cref=\"M:N.T.Run\"/>"
				+ "<see cref=\"M:N.T.Add(System.Int32,System.String)\"/></summary></member></members></doc>");
			TagCollection tags = new XmlDocReader(file)["T:N.T"].Summary.InnerTags;
			System.IO.File.Delete(file);
			Assert.Equal("N.T.Run", tags[0].Attributes["link"]);
			Assert.Equal("System.Int32", tags[3].Attributes["link"]);
			Assert.Equal("System.String", tags[5].Attributes["link"]);
		}

		// The open files window, registered as the loader registers a licensed product's tool windows, has its button in
		// the tool windows menu, which shows it listing the open document.
		[Fact]
		public void OpenFilesWindowOpensFromItsMenuButton()
		{
			HostSession.Run("Opened.cs", "class A\n{\n}\n", OpenFiles);
		}
		static void OpenFiles()
		{
			typeof(DevExpress.SolriNex.Core.ToolWindowsServices).GetMethod("Register", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance, null, new[] { typeof(System.Type) }, null).Invoke(DevExpress.SolriNex.Core.SolriNex.ToolWindows, new object[] { typeof(OpenFilePickerWindow) });
			typeof(IdeStandIn.Program).GetMethod("RunMenuItem", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).Invoke(null, new object[] { HostSession.Document.DTE, "Open Files" });
			Control window = DevExpress.SolriNex.Core.SolriNex.ToolWindows.GetPlugInControl(typeof(OpenFilePickerWindow));
			ListBox files = (ListBox)window.Controls[0];
			Assert.True(window.Visible);
			Assert.Equal("Opened.cs", ((DevExpress.SolriNex.Core.Document)files.Items[0]).Name);
		}

		// The references window opens in a window of its own.
		[Fact]
		public void ReferencesWindowOpens()
		{
			HostSession.Run("RefsWindow.cs", "class A\n{\n}\n", OpenReferences);
		}
		static void OpenReferences()
		{
			using (Form form = new Form())
			{
				ReferencesWindow window = new ReferencesWindow();
				form.Controls.Add(window);
				form.Show();
				if (!window.Visible)
					throw new System.Exception("the references window is not shown");
			}
		}

		// The unit test runner starts and registers its commands.
		[Fact]
		public void UnitTestRunnerRegistersItsCommands()
		{
			HostSession.Run("Runner.cs", "class A\n{\n}\n", StartRunner);
		}
		static void StartRunner()
		{
			using (UnitTestService runner = new UnitTestService())
				if (DevExpress.SolriNex.Core.SolriNex.Actions.Get("RunTestAtCursor") == null)
					throw new System.Exception("the runner's commands are not registered");
		}
	}
}
