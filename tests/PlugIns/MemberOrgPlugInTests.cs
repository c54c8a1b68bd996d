using CR_MemberOrg;
using SolriNex.Tests.Core;
using Xunit;
using Assert = Xunit.Assert;

namespace SolriNex.Tests.PlugIns
{
	public class MemberOrgPlugInTests
	{
		// Organize Members writes the active type's members again by visibility, each group in a region of its own
		// at the start of the type, the public ones first, indented as the code; a region already there stays.
		[Fact]
		public void ThePublicMembersComeFirst()
		{
			HostSession.Run("MemberOrg.cs", "class A\n{\n\tint _a;\n\tpublic void M()\n\t{\n\t}\n\t#region Helpers\n\t#endregion\n\tvoid H()\n\t{\n\t}\n}\n", Organize);
		}
		static void Organize()
		{
			using (MemberOrgPlugIn plugIn = new MemberOrgPlugIn())
			{
				plugIn.InitializePlugIn();
				HostSession.CaretAt("int _a", 1);
				DevExpress.SolriNex.Core.SolriNex.Actions.Get("Organize Members").DoExecute();
				plugIn.FinalizePlugIn();
			}
			Assert.Equal("class A\n{\n\t#region Public members...\n\t// Method...\n\tpublic void M()\n\t{\n\t}\n\t#endregion\n\t#region Private members...\n\t// Method...\n\tvoid H()\n\t{\n\t}\n\t// Variable...\n\tint _a;\n\t#endregion\n\t#region Helpers\n\t#endregion\n}\n", HostSession.Document.Buffer.Text.Replace("\r\n", "\n"));
		}
	}
}
