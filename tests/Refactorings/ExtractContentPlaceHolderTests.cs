using System.IO;
using DevExpress.SolriNex.Core;
using SolriNex.Tests.Core;
using Xunit;
using Assert = Xunit.Assert;
using Nex = DevExpress.SolriNex.Core.SolriNex;

namespace SolriNex.Tests.Refactorings
{
	public class ExtractContentPlaceHolderTests
	{
		static string Folder
		{
			get { return Path.Combine(Path.GetTempPath(), "HostSession"); }
		}

		static void Delete(params string[] names)
		{
			foreach (string name in names)
				File.Delete(Path.Combine(Folder, name));
		}

		// Extract ContentPlaceHolder moves the selected markup of a master page into a new content page (with its code
		// behind) and puts a content placeholder in its place.
		[Fact]
		public void TheSelectionOfAMasterPageGoesToAContentPage()
		{
			HostSession.Run("Site.master", "<%@ Master Language=\"C#\" %>\n<html>\n<body>\n<div>Hi</div>\n</body>\n</html>\n", Extract);
		}
		static void Extract()
		{
			Delete("NewCodeFile0.aspx", "NewCodeFile0.aspx.cs");
			Run("Extract ContentPlaceHolder");
			string page = File.ReadAllText(Path.Combine(Folder, "NewCodeFile0.aspx"));
			string code = File.ReadAllText(Path.Combine(Folder, "NewCodeFile0.aspx.cs"));
			Delete("NewCodeFile0.aspx", "NewCodeFile0.aspx.cs");
			Assert.Equal("<%@ Master Language=\"C#\" %>\n<html>\n<body>\n<asp:ContentPlaceHolder id=\"NewContentPlaceHolderId\" runat=\"server\" />\n</body>\n</html>\n", HostSession.Document.Buffer.Text);
			Assert.Equal("<%@ Page MasterPageFile=\"Site.master\" CodeFile=\"NewCodeFile0.aspx.cs\" Language=\"C#\" Inherits=\"NewCodeFile0.aspx\" %>\n<asp:Content ContentPlaceHolderID=\"NewContentPlaceHolderId\" runat=\"server\"><div>Hi</div></asp:Content>", page);
			Assert.Contains("public partial class NewCodeFile0 : System.Web.UI.Page", code);
		}

		// Extract ContentPlaceHolder (and create master page) makes a new master page of a page's markup around the
		// selection, with a content placeholder where the selection stood, and leaves the page the selection as
		// the content of that placeholder.
		[Fact]
		public void ThePageAroundTheSelectionBecomesAMasterPage()
		{
			HostSession.Run("Plain.aspx", "<%@ Page Language=\"C#\" %>\n<html>\n<body>\n<div>Hi</div>\n</body>\n</html>\n", ExtractWithMaster);
		}
		static void ExtractWithMaster()
		{
			Delete("NewMasterPageFile0.master", "NewMasterPageFile0.master.cs");
			Run("Extract ContentPlaceHolder (and create master page)");
			string master = File.ReadAllText(Path.Combine(Folder, "NewMasterPageFile0.master"));
			string code = File.ReadAllText(Path.Combine(Folder, "NewMasterPageFile0.master.cs"));
			Delete("NewMasterPageFile0.master", "NewMasterPageFile0.master.cs");
			Assert.Equal("<%@ Page Language=\"C#\" MasterPageFile=\"NewMasterPageFile0.master\" %>\n<asp:Content ContentPlaceHolderID=\"NewContentPlaceHolderId\" runat=\"server\"><div>Hi</div></asp:Content>", HostSession.Document.Buffer.Text);
			Assert.Equal("<%@ Master CodeFile=\"NewMasterPageFile0.master.cs\" Language=\"C#\" Inherits=\"NewMasterPageFile0\" %>\n\n<html>\n<body>\n<asp:ContentPlaceHolder id=\"NewContentPlaceHolderId\" runat=\"server\" />\n</body>\n</html>\n", master);
			Assert.Contains("public partial class NewMasterPageFile0 : System.Web.UI.MasterPage", code);
		}

		static void Run(string name)
		{
			HostSession.SelectAt("<div>Hi</div>");
			RefactoringProviderBase provider = Nex.Refactoring.Get(name);
			Assert.Contains(provider, Nex.Refactoring.AvailableRefactorings);
			provider.Execute();
		}
	}
}
