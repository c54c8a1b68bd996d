using CR_MemberOrg;
using SolriNex.Tests.Core;
using Xunit;
using Assert = Xunit.Assert;

namespace SolriNex.Tests.PlugIns
{
	public class MemberOrgPlugInTests
	{
		// Organize Members writes the active type's members again by visibility, the public ones first.
		[Fact]
		public void ThePublicMembersComeFirst()
		{
			HostSession.Run("MemberOrg.cs", "class A\n{\n\tint _a;\n\tpublic void M()\n\t{\n\t}\n}\n", Organize);
		}
		static void Organize()
		{
			using (MemberOrgPlugIn plugIn = new MemberOrgPlugIn())
			{
				plugIn.InitializePlugIn();
				HostSession.Document.View.SetSelection(2, 2, 2, 2);
				DevExpress.SolriNex.Core.SolriNex.Actions.Get("Organize Members").DoExecute();
				string text = HostSession.Document.Buffer.Text;
				Assert.True(text.IndexOf("public void M()") < text.IndexOf("int _a;"));
				plugIn.FinalizePlugIn();
			}
		}
	}
}
