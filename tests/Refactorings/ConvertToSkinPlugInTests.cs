using System.IO;
using DevExpress.SolriNex.Core;
using Refactor_ConvertToSkin;
using SolriNex.Tests.Core;
using Xunit;
using Assert = Xunit.Assert;
using Nex = DevExpress.SolriNex.Core.SolriNex;

namespace SolriNex.Tests.Refactorings
{
	public class ConvertToSkinPlugInTests
	{
		// Convert CSS Class to Skin, on a class rule whose properties all map to control attributes, moves the rule
		// into a skin of the theme's skin file, gives the linked controls its SkinID and the page the theme.
		[Fact]
		public void TheClassBecomesASkinOfTheTheme()
		{
			HostSession.Run("Blue/Page.aspx", "<%@ Page Language=\"C#\" %>\n<html>\n<head>\n<style type=\"text/css\">\n.note { color: red; }\n</style>\n</head>\n<body>\n<form id=\"form1\" runat=\"server\">\n<asp:Label ID=\"Label1\" runat=\"server\" CssClass=\"note\" />\n</form>\n</body>\n</html>\n", Convert, "Default.skin", "<asp:Button runat=\"server\" SkinID=\"Other\" />\n");
		}
		static void Convert()
		{
			CodeProviderJobs.With(() =>
			{
				string skinPath = Path.Combine(Path.GetTempPath(), "HostSession", "Blue", "Default.skin");
				TextDocument skin = Nex.Documents.GetTextDocument(skinPath);
				Nex.ApplicationObject.Documents.Item(skinPath).Activate();
				// As the user looks at the skin file, the core parses it on the editor's idle tick.
				for (int waited = 0; skin.FileNodeWithoutParse == null && waited < 5000; waited += 10)
				{
					System.Windows.Forms.Application.DoEvents();
					System.Threading.Thread.Sleep(10);
				}
				HostSession.Document.Activate();
				HostSession.CaretAt(".note", 2);
				RefactoringProviderBase provider = Nex.Refactoring.Get("Convert CSS Class to Skin");
				Assert.Contains(provider, Nex.Refactoring.AvailableRefactorings);
				provider.Execute();
				Assert.Equal("<%@ Page Language=\"C#\" Theme=\"Blue\" %>\n<html>\n<head>\n<style type=\"text/css\">\n\n</style>\n</head>\n<body>\n<form id=\"form1\" runat=\"server\">\n<asp:Label ID=\"Label1\" runat=\"server\" SkinID=\"Skin1\" />\n</form>\n</body>\n</html>\n", HostSession.Document.Buffer.Text);
				Assert.Equal("<asp:Button runat=\"server\" SkinID=\"Other\" />\n<asp:Label SkinID=\"Skin1\" runat=\"server\" ForeColor=\"red\" />", skin.Text);
			}, new ConvertToSkinPlugIn());
		}
	}
}
