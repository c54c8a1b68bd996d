using CR_Intellassist;
using SolriNex.Tests.Core;
using Xunit;
using Assert = Xunit.Assert;
using Nex = DevExpress.SolriNex.Core.SolriNex;

namespace SolriNex.Tests.PlugIns
{
	public class IntellassistEngineTests
	{
		// The Intellassist engine (097) that the loader starts: its command asks the Intellassist extensions (018's,
		// the identifiers in scope) for those that complete the one at the caret, puts the rest of the first in,
		// selected, and accepting it leaves the whole name.
		[Fact]
		public void IntellassistCompletesTheIdentifierAtTheCaret()
		{
			HostSession.Run("Intellassist.cs", "class A {\n\tvoid M() {\n\t\tint counter = 1;\n\t\tcou\n\t}\n}\n", CompleteAndAccept);
		}
		// A template's Intellassist text command puts a space before its suggestion only when asked ($AddSpace).
		[Fact]
		public void TheTemplatesSuggestionTakesASpaceOnlyWhenAsked()
		{
			HostSession.Run("IntellassistSpace.cs", "class A\n{\n\tvoid M()\n\t{\n\t\tia\n\t}\n}\n", ExpandWithoutSpace);
		}
		static void ExpandWithoutSpace()
		{
			TemplateEngineTests.Expand("ia", "M(\u00abIntellassist(Foo,Bar)\u00bb);");
			Assert.Equal("\t\tM(Foo);", Nex.Documents.ActiveTextDocument.GetLine(5));
		}
		static void CompleteAndAccept()
		{
			using (IntellassistPlugIn plugIn = new IntellassistPlugIn())
			{
				plugIn.InitializePlugIn();
				HostSession.Document.View.SetCaretPos(3, 5);
				Nex.Actions.Get("Intellassist").DoExecute();
				Assert.Equal("nter", Nex.TextViews.Active.Selection.Text);
				Nex.Actions.Get("IntellassistAccept").DoExecute();
				Assert.Equal("\t\tcounter", Nex.Documents.ActiveTextDocument.GetLine(4));
				plugIn.FinalizePlugIn();
			}
		}
	}
}
