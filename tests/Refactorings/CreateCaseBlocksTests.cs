using System.Text.RegularExpressions;
using DevExpress.SolriNex.Core;
using Refactor_CreateCaseBlocks;
using SolriNex.Tests.Core;
using Xunit;
using Assert = Xunit.Assert;

namespace SolriNex.Tests.Refactorings
{
	public class CreateCaseBlocksTests
	{
		// With the caret on a local of an enum type, a switch on it with a case for each of the enum's members is
		// inserted after the declaration (the text commands aside).
		[Fact]
		public void ASwitchGetsACaseForEachMember()
		{
			HostSession.Run("CaseBlocks.cs", "enum Color { Red, Green }\nclass A\n{\n\tvoid M()\n\t{\n\t\tColor c = Color.Red;\n\t}\n}\n", CreateCases);
		}
		static void CreateCases()
		{
			using (CreateCaseBlocksPlugIn plugIn = new CreateCaseBlocksPlugIn())
			{
				plugIn.InitializePlugIn();
				HostSession.Document.View.SetCaretPos(5, 8);
				DevExpress.SolriNex.Core.SolriNex.SmartTags.UpdateContext();
				RefactoringProviderBase provider = DevExpress.SolriNex.Core.SolriNex.Refactoring.Get("Create Case Blocks from Enum");
				Assert.Contains(provider, DevExpress.SolriNex.Core.SolriNex.Refactoring.AvailableRefactorings);
				provider.Execute();
				Assert.Contains("Colorc=Color.Red;switch(c){caseColor.Red:break;caseColor.Green:break;}}", Regex.Replace(HostSession.Document.Buffer.Text, @"\s|«[^»]*»", ""));
				plugIn.FinalizePlugIn();
			}
		}
	}
}
