using System.IO;
using DevExpress.SolriNex.Core;
using SolriNex.Tests.Core;
using Xunit;
using Assert = Xunit.Assert;
using Nex = DevExpress.SolriNex.Core.SolriNex;

namespace SolriNex.Tests.Refactorings
{
	public class ExtractUserControlTests
	{
		// Extract UserControl moves the selected markup of a page into a new user control (with its code behind),
		// registers the control on the page and puts a tag of it in the markup's place.
		[Fact]
		public void TheSelectionBecomesAUserControl()
		{
			HostSession.Run("Host.aspx", "<%@ Page Language=\"C#\" %>\n<html>\n<body>\n<form id=\"form1\" runat=\"server\">\n<div>Hi</div>\n</form>\n</body>\n</html>\n", Extract);
		}
		static void Extract()
		{
			string folder = Path.Combine(Path.GetTempPath(), "HostSession");
			string control = Path.Combine(folder, "WebUserControl0.ascx"), code = Path.Combine(folder, "WebUserControl0.ascx.cs");
			File.Delete(control);
			File.Delete(code);
			HostSession.SelectAt("<div>Hi</div>");
			RefactoringProviderBase provider = Nex.Refactoring.Get("Extract UserControl");
			Assert.Contains(provider, Nex.Refactoring.AvailableRefactorings);
			provider.Execute();
			string markup = File.ReadAllText(control), behind = File.ReadAllText(code);
			File.Delete(control);
			File.Delete(code);
			Assert.Equal("<%@ Page Language=\"C#\" %>\n<%@ Register TagPrefix=\"user\" TagName=\"WebUserControl0\" Src=\"WebUserControl0.ascx\" %>\n<html>\n<body>\n<form id=\"form1\" runat=\"server\">\n<user:WebUserControl0 id=\"WebUserControl0\" runat=\"server\" />\n</form>\n</body>\n</html>\n", HostSession.Document.Buffer.Text);
			Assert.Equal("<%@ Control Language=\"C#\" AutoEventWireUp=\"true\" CodeBehind=\"WebUserControl0.ascx.cs\" Inherits=\"WebUserControl0\" %>\n<div>Hi</div>", markup);
			Assert.Contains("public partial class WebUserControl0 : System.Web.UI.UserControl", behind);
		}
	}
}
