using DevExpress.SolriNex.Core;
using Refactor_ExtractStyle;
using SolriNex.Tests.Core;
using Xunit;
using Assert = Xunit.Assert;

namespace SolriNex.Tests.PlugIns
{
	public class ExtractStylePlugInTests
	{
		// Extract Style (id) moves an element's inline style into an id rule of the page's style block,
		// qualified by the tag, and names it on the element.
		[Fact]
		public void ExtractStyleIdMovesTheInlineStyleToAnIdRule()
		{
			HostSession.Run("Page.aspx", "<html>\n<head>\n\t<style type=\"text/css\">\n\t</style>\n</head>\n<body>\n<div style=\"color: red\">Hi</div>\n</body>\n</html>\n", ExtractStyleId);
		}
		static void ExtractStyleId()
		{
			using (ExtractStyleIdPlugIn plugIn = new ExtractStyleIdPlugIn())
			{
				plugIn.InitializePlugIn();
				HostSession.Document.View.SetSelection(6, 14, 6, 14);
				DevExpress.SolriNex.Core.SolriNex.SmartTags.UpdateContext();
				ContentProvider provider = DevExpress.SolriNex.Core.SolriNex.Content.Get("Extract Style (id)");
				Assert.Contains(provider, DevExpress.SolriNex.Core.SolriNex.Content.AvailableProviders);
				provider.Execute();
				Assert.Equal("<html>\n<head>\n\t<style type=\"text/css\">\n\t\tdiv#divStyle1{ color: red }\n\t</style>\n</head>\n<body>\n<div id=\"divStyle1\">Hi</div>\n</body>\n</html>\n", HostSession.Document.Buffer.Text);
				plugIn.FinalizePlugIn();
			}
		}
	}
}
