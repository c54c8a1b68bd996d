/*
 * Runs Move Style Attributes to CSS on a small ASP.NET page in a host session and checks the whole
 * buffer it leaves: the plug-in is initialized, the caret is set in the control's tag, the
 * smart-tag context is refreshed so the provider is offered, and the provider is executed.
 */
using DevExpress.SolriNex.Core;
using Refactor_MoveStyleToCss;
using SolriNex.Tests.Core;
using Xunit;
using Assert = Xunit.Assert;

namespace SolriNex.Tests.PlugIns
{
	public class MoveStyleToCssPlugInTests
	{
		// Move Style Attributes to CSS turns a server control's styling attribute into a class rule of
		// the page's style block and gives the control that class.
		[Fact]
		public void MoveStyleToCssMakesAClassOfTheControlsStyleAttributes()
		{
			HostSession.Run("Form.aspx", "<html>\n<head>\n<style type=\"text/css\"></style>\n</head>\n<body>\n<asp:Label ID=\"Label1\" runat=\"server\" BackColor=\"Red\" />\n</body>\n</html>\n", MoveStyleToCss);
		}
		static void MoveStyleToCss()
		{
			using (Refactor_MoveStyleToCssPlugIn plugIn = new Refactor_MoveStyleToCssPlugIn())
			{
				plugIn.InitializePlugIn();
				// An empty selection inside the asp:Label tag, the element the refactoring works
				// on.
				HostSession.Document.View.SetSelection(5, 3, 5, 3);
				// Refreshes the context after the caret moved, before the next lines check that
				// the provider is available.
				DevExpress.SolriNex.Core.SolriNex.SmartTags.UpdateContext();
				ContentProvider provider = DevExpress.SolriNex.Core.SolriNex.Content.Get("Move Style Attributes to CSS");
				Assert.Contains(provider, DevExpress.SolriNex.Core.SolriNex.Content.AvailableProviders);
				provider.Execute();
				// BackColor is removed and leaves two spaces before />, CssClass comes first among
				// the attributes, and the rule follows the style tag's opening directly.
				Assert.Equal("<html>\n<head>\n<style type=\"text/css\">.LabelStyle1{ background-color:Red; }\n</style>\n</head>\n<body>\n<asp:Label CssClass=\"LabelStyle1\" ID=\"Label1\" runat=\"server\"  />\n</body>\n</html>\n", HostSession.Document.Buffer.Text);
				plugIn.FinalizePlugIn();
			}
		}
	}
}
