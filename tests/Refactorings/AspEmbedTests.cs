using System.Text.RegularExpressions;
using DevExpress.SolriNex.Core;
using SolriNex.Tests.Core;
using Xunit;
using Assert = Xunit.Assert;
using Nex = DevExpress.SolriNex.Core.SolriNex;

namespace SolriNex.Tests.Refactorings
{
	public class AspEmbedTests
	{
		// The code provider Surround with UpdatePanel wraps the element at the caret in an Ajax UpdatePanel's content template
		// and puts the script manager the panel needs in the form.
		[Fact]
		public void TheElementGoesIntoAnUpdatePanel()
		{
			HostSession.Run("Panel.aspx", "<html>\n<body>\n<form id=\"form1\" runat=\"server\">\n<div>Hi</div>\n</form>\n</body>\n</html>\n", SurroundWithUpdatePanel);
		}
		static void SurroundWithUpdatePanel()
		{
			HostSession.CaretAt("<div>", 1);
			ContentProvider provider = Nex.CodeMod.Get("Surround with UpdatePanel");
			Assert.Contains(provider, Nex.CodeMod.AvailableProviders);
			provider.Execute();
			Assert.Contains("<formid=\"form1\"runat=\"server\"><asp:ScriptManagerid=\"ScriptManager1\"runat=\"server\"/><asp:UpdatePanelid=\"UpdatePanel1\"runat=\"server\"><ContentTemplate><div>Hi</div></ContentTemplate></asp:UpdatePanel></form>", Regex.Replace(HostSession.Document.Buffer.Text, @"\s", ""));
		}

		// A selection of sibling elements, ending where the last selected one ends, goes into one UpdatePanel; the next
		// sibling stays out.
		[Fact]
		public void SelectedSiblingsGoIntoOneUpdatePanel()
		{
			HostSession.Run("Panels.aspx", "<html>\n<body>\n<form id=\"form1\" runat=\"server\">\n<div>A</div>\n<div>B</div>\n<div>C</div>\n</form>\n</body>\n</html>\n", SurroundSiblings);
		}
		static void SurroundSiblings()
		{
			HostSession.SelectAt("<div>A</div>\n<div>B</div>");
			ContentProvider provider = Nex.CodeMod.Get("Surround with UpdatePanel");
			Assert.Contains(provider, Nex.CodeMod.AvailableProviders);
			provider.Execute();
			Assert.Contains("<ContentTemplate><div>A</div><div>B</div></ContentTemplate></asp:UpdatePanel><div>C</div></form>", Regex.Replace(HostSession.Document.Buffer.Text, @"\s", ""));
		}
	}
}
