/*
 * Checks that Add RunAt Attribute, run with its plug-in passed to CodeProviderJobs.With, adds
 * runat="server" to a div tag of an ASP.NET page.
 */
using DevExpress.SolriNex.Core;
using Refactor_AddRanAt;
using SolriNex.Tests.Core;
using Xunit;
using Assert = Xunit.Assert;
using Nex = DevExpress.SolriNex.Core.SolriNex;

namespace SolriNex.Tests.Refactorings
{
	public class AddRunAtPlugInTests
	{
		// Add RunAt Attribute, with the caret on a tag's name, writes runat="server" after the tag's last attribute.
		[Fact]
		public void TheTagRunsAtTheServer()
		{
			HostSession.Run("RunAt.aspx", "<html>\n<body>\n<div id=\"d1\">Hi</div>\n</body>\n</html>\n", AddRunAt);
		}
		static void AddRunAt()
		{
			CodeProviderJobs.With(() =>
			{
				// Offset 2 into "<div" puts the caret on the tag's name, where the provider is
				// offered.
				HostSession.CaretAt("<div", 2);
				ContentProvider provider = Nex.CodeMod.Get("Add RunAt Attribute");
				// Checking availability first makes a wrong caret context fail here, not as a
				// mismatched buffer text.
				Assert.Contains(provider, Nex.CodeMod.AvailableProviders);
				provider.Execute();
				Assert.Equal("<html>\n<body>\n<div id=\"d1\" runat=\"server\">Hi</div>\n</body>\n</html>\n", HostSession.Document.Buffer.Text);
			}, new AddRunAtPlugIn());
		}
	}
}
