using System;
using System.Reflection;
using CR_Training;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.UserControls;
using SolriNex.Tests.Core;
using Xunit;
using Assert = Xunit.Assert;
using Nex = DevExpress.SolriNex.Core.SolriNex;

namespace SolriNex.Tests.PlugIns
{
	public class TrainingWindowTests
	{
		// The training window (047), the tool window the core creates from its type, on an empty line of a
		// method, as the editor going idle updates it: its page offers the statement templates (if/else, flow...) to type there.
		[Fact]
		public void OnAnEmptyLineOfAMethodItShowsTheStatementTemplates()
		{
			HostSession.Run("Training.cs", "class A\n{\n\tvoid M()\n\t{\n\t\t\n\t}\n}\n", ShowPage);
		}
		static void ShowPage()
		{
			Type type = typeof(TrainingWindowPlugIn).Assembly.GetType("CR_Training.TrainingWindow");
			using (ToolWindowPlugIn window = (ToolWindowPlugIn)Activator.CreateInstance(type))
			{
				window.InitializePlugIn();
				Nex.TextViews.Active.Caret.MoveTo(5, 3);
				type.GetMethod("UpdateContext", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(window, null);
				CRWebBrowser browser = (CRWebBrowser)window.Controls["Browser"];
				Assert.Contains("If/else", browser.HTML);
				window.FinalizePlugIn();
			}
		}
	}
}
