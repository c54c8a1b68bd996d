using System.Windows.Forms;
using BriteLio;
using CR_References;
using CR_UnitTestRunner;
using SolriNex.Tests.Core;
using Xunit;

namespace SolriNex.Tests.PlugIns
{
	// The tool windows and plug-ins whose designers read image lists from their resources start in the IDE
	// stand-in. (The references window and the unit test runner belong to a product without a licence here, so
	// the loader does not load them: each is created as the loader would create it.)
	public class ToolWindowTests
	{
		// The user guide's command shows its window, built in the host's tool window.
		[Fact]
		public void ShowUserGuideShowsTheGuideWindow()
		{
			HostSession.Run("Guide.cs", "class A\n{\n}\n", ShowGuide);
		}
		static void ShowGuide()
		{
			DevExpress.SolriNex.Core.SolriNex.Actions.Get("ShowUserGuide").DoExecute();
			UserControl window = DevExpress.SolriNex.Core.SolriNex.ToolWindows.GetPlugInControl(typeof(UserGuideWindow));
			if (window == null || !window.Visible)
				throw new System.Exception("the guide window is not shown: " + window);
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
