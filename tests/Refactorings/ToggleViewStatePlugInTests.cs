using DevExpress.SolriNex.Core;
using Refactor_ToggleViewState;
using SolriNex.Tests.Core;
using Xunit;
using Assert = Xunit.Assert;
using Nex = DevExpress.SolriNex.Core.SolriNex;

namespace SolriNex.Tests.Refactorings
{
	public class ToggleViewStatePlugInTests
	{
		// Toggle ViewState gives a server control, whose view state is on by default, EnableViewState="False" and turns a true one false; Toggle ViewState (all Controls)
		// toggles the server control at the caret and the server controls in it.
		[Fact]
		public void ViewStateToggles()
		{
			HostSession.Run("ViewState.aspx", "<html>\n<body>\n<form id=\"form1\" runat=\"server\">\n<asp:Label ID=\"Label1\" runat=\"server\" />\n<asp:Panel ID=\"Panel1\" runat=\"server\">\n<asp:Label ID=\"Label2\" runat=\"server\" EnableViewState=\"true\" />\n</asp:Panel>\n</form>\n</body>\n</html>\n", Toggle);
		}
		static void Apply(string name, string at, int offset)
		{
			HostSession.CaretAt(at, offset);
			ContentProvider provider = Nex.CodeMod.Get(name);
			Assert.Contains(provider, Nex.CodeMod.AvailableProviders);
			provider.Execute();
		}
		static void Toggle()
		{
			CodeProviderJobs.With(() =>
			{
				Apply("Toggle ViewState", "asp:Label ID=\"Label1\"", 2);
				Apply("Toggle ViewState (all Controls)", "asp:Panel", 2);
				Assert.Equal("<html>\n<body>\n<form id=\"form1\" runat=\"server\">\n<asp:Label EnableViewState=\"False\" ID=\"Label1\" runat=\"server\" />\n<asp:Panel EnableViewState=\"False\" ID=\"Panel1\" runat=\"server\">\n<asp:Label ID=\"Label2\" runat=\"server\" EnableViewState=\"False\" />\n</asp:Panel>\n</form>\n</body>\n</html>\n", HostSession.Document.Buffer.Text);
			}, new ToggleViewStatePlugIn());
		}
	}
}
