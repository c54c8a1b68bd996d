/*
 * Opens an ASPX page holding a Label and a TextBox, places the caret on the label's tag, and runs
 * the Add AssociatedControlID Attribute provider through CodeProviderJobs.With with the plug-in.
 * The test picks TextBox1 from the provider's submenu and compares the whole buffer afterwards.
 */
using DevExpress.SolriNex.Core;
using Refactor_AddAssociatedControlID;
using SolriNex.Tests.Core;
using Xunit;
using Assert = Xunit.Assert;
using Nex = DevExpress.SolriNex.Core.SolriNex;

namespace SolriNex.Tests.Refactorings
{
	public class AddAssociatedControlIdPlugInTests
	{
		// Add AssociatedControlID Attribute, on a Label's name, lists the IDs of the page; the one picked becomes the label's
		// AssociatedControlID.
		[Fact]
		public void TheLabelIsAssociatedWithThePickedControl()
		{
			HostSession.Run("Associated.aspx", "<html>\n<body>\n<form id=\"form1\" runat=\"server\">\n<asp:Label ID=\"Label1\" runat=\"server\" Text=\"Name\" />\n<asp:TextBox ID=\"TextBox1\" runat=\"server\" />\n</form>\n</body>\n</html>\n", Associate);
		}
		static void Associate()
		{
			CodeProviderJobs.With(() =>
			{
				// Offset 2 puts the caret inside the label's tag name.
				HostSession.CaretAt("asp:Label", 2);
				ContentProvider provider = Nex.CodeMod.Get("Add AssociatedControlID Attribute");
				// The provider has to be listed as available at this caret before it is used.
				Assert.Contains(provider, Nex.CodeMod.AvailableProviders);
				((ISmartTagItem)provider.GetSubMenuItem("TextBox1")).Execute();
				// The attribute goes at the end of the label's attributes, just before " />", and
				// nothing else on the page changes.
				Assert.Equal("<html>\n<body>\n<form id=\"form1\" runat=\"server\">\n<asp:Label ID=\"Label1\" runat=\"server\" Text=\"Name\" AssociatedControlID=\"TextBox1\" />\n<asp:TextBox ID=\"TextBox1\" runat=\"server\" />\n</form>\n</body>\n</html>\n", HostSession.Document.Buffer.Text);
			}, new AddAssociatedControlIdPlugIn());
		}
	}
}
