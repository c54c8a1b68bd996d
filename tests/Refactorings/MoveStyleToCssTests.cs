using DevExpress.SolriNex.Core;
using Refactor_MoveStyleToCss;
using SolriNex.Tests.Core;
using Xunit;
using Assert = Xunit.Assert;
using Nex = DevExpress.SolriNex.Core.SolriNex;

namespace SolriNex.Tests.Refactorings
{
	public class MoveStyleToCssTests
	{
		// Move Style Attributes to CSS on a server control: its style attributes become a class rule in a new style
		// block of the page's head, the control takes that class and keeps its other attributes.
		[Fact]
		public void TheStyleAttributesBecomeAClassRule()
		{
			HostSession.Run("MoveStyle.aspx", "<html>\n<head>\n<title>T</title>\n</head>\n<body>\n<form id=\"form1\" runat=\"server\">\n<asp:Label ForeColor=\"Red\" Font-Bold=\"True\" Text=\"Hi\" runat=\"server\" />\n</form>\n</body>\n</html>\n", MoveStyle);
		}
		static void MoveStyle()
		{
			CodeProviderJobs.With(() =>
			{
				HostSession.CaretAt("ForeColor");
				RefactoringProviderBase provider = Nex.Refactoring.Get("Move Style Attributes to CSS");
				Assert.Contains(provider, Nex.Refactoring.AvailableRefactorings);
				provider.Execute();
				Assert.Equal("<html>\n<head>\n<style type=\"text/css\">\n\t.LabelStyle1{ color:Red; font-weight:bold; }\n</style>\n<title>T</title>\n</head>\n<body>\n<form id=\"form1\" runat=\"server\">\n<asp:Label CssClass=\"LabelStyle1\" Text=\"Hi\" runat=\"server\" />\n</form>\n</body>\n</html>\n", HostSession.Document.Buffer.Text.Replace("\r\n", "\n"));
			}, new Refactor_MoveStyleToCssPlugIn());
		}

		// A selection that starts in the spaces before the first attribute: the class goes where the moved
		// attribute stood, before the next attribute.
		[Fact]
		public void ASelectionFromTheSpacesBeforeTheFirstAttributeKeepsTheNextOne()
		{
			HostSession.Run("MoveStyleSpaces.aspx", "<html>\n<head>\n<title>T</title>\n</head>\n<body>\n<form id=\"form1\" runat=\"server\">\n<asp:Label   ForeColor=\"Red\" Text=\"Hi\" runat=\"server\" />\n</form>\n</body>\n</html>\n", MoveSelectedStyle);
		}
		static void MoveSelectedStyle()
		{
			CodeProviderJobs.With(() =>
			{
				HostSession.SelectAt("   ForeColor=\"Red\"");
				Nex.Refactoring.Get("Move Style Attributes to CSS").Execute();
				Assert.Contains("<asp:Label   CssClass=\"LabelStyle1\" Text=\"Hi\" runat=\"server\" />", HostSession.Document.Buffer.Text);
			}, new Refactor_MoveStyleToCssPlugIn());
		}
	}
}
