/*
 * Opens an ASPX page with a style rule .note and two Labels, selects both Labels, and runs the Set
 * CssClass provider with its plug-in through CodeProviderJobs.With. The test picks "note" from the
 * submenu and compares the whole buffer.
 */
using DevExpress.SolriNex.Core;
using Refactor_SetCssClass;
using SolriNex.Tests.Core;
using Xunit;
using Assert = Xunit.Assert;
using Nex = DevExpress.SolriNex.Core.SolriNex;

namespace SolriNex.Tests.Refactorings
{
	public class SetCssClassPlugInTests
	{
		// Set CssClass, with server controls selected, lists the page's style rules; the one picked becomes each control's CssClass.
		[Fact]
		public void TheSelectedControlsTakeThePickedClass()
		{
			HostSession.Run("CssClass.aspx", "<html>\n<head>\n<style type=\"text/css\">\n.note { color: red; }\n</style>\n</head>\n<body>\n<form id=\"form1\" runat=\"server\">\n<asp:Label ID=\"Label1\" runat=\"server\" />\n<asp:Label ID=\"Label2\" runat=\"server\" />\n</form>\n</body>\n</html>\n", SetCssClass);
		}
		static void SetCssClass()
		{
			CodeProviderJobs.With(() =>
			{
				// The selection covers both Label tags, so both take the class.
				HostSession.SelectAt("<asp:Label ID=\"Label1\" runat=\"server\" />\n<asp:Label ID=\"Label2\" runat=\"server\" />");
				ContentProvider provider = Nex.CodeMod.Get("Set CssClass");
				Assert.Contains(provider, Nex.CodeMod.AvailableProviders);
				((ISmartTagItem)provider.GetSubMenuItem("note")).Execute();
				// CssClass goes in as each control's first attribute, written with spaces around
				// "=".
				Assert.Equal("<html>\n<head>\n<style type=\"text/css\">\n.note { color: red; }\n</style>\n</head>\n<body>\n<form id=\"form1\" runat=\"server\">\n<asp:Label CssClass = \"note\" ID=\"Label1\" runat=\"server\" />\n<asp:Label CssClass = \"note\" ID=\"Label2\" runat=\"server\" />\n</form>\n</body>\n</html>\n", HostSession.Document.Buffer.Text);
			}, new SetCssClassPlugIn());
		}
	}
}
