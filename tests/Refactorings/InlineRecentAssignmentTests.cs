using System.Text.RegularExpressions;
using DevExpress.SolriNex.Core;
using Refactor_InlineRecentAssignment;
using SolriNex.Tests.Core;
using Xunit;
using Assert = Xunit.Assert;
using Nex = DevExpress.SolriNex.Core.SolriNex;

namespace SolriNex.Tests.Refactorings
{
	public class InlineRecentAssignmentTests
	{
		// On a read of a local, the value it was last given takes the reference's place, and the declaration
		// that only held it goes; after an uninitialised declaration, the assignment's value takes its place and the
		// assignment goes.
		[Fact]
		public void TheRecentValueReplacesTheReference()
		{
			HostSession.Run("InlineRecent.cs", "class A\n{\n\tvoid M()\n\t{\n\t\tint x = O();\n\t\tN(x);\n\t}\n\tvoid W(int a)\n\t{\n\t\tint w;\n\t\tw = a * 2;\n\t\tN(w);\n\t}\n\tint O() { return 1; }\n\tvoid N(int y) { }\n}\n", Inline);
		}
		static void Inline()
		{
			using (InlineRecentAssignmentPlugIn plugIn = new InlineRecentAssignmentPlugIn())
			{
				plugIn.InitializePlugIn();
				HostSession.CaretAt("N(x)", 2);
				RefactoringProviderBase provider = Nex.Refactoring.Get("Inline Recent Assignment");
				Assert.Contains(provider, Nex.Refactoring.AvailableRefactorings);
				provider.Execute();
				Assert.Contains("voidM(){N(O());}", Regex.Replace(HostSession.Document.Buffer.Text, @"\s|«[^»]*»", ""));
				HostSession.CaretAt("N(w)", 2);
				Assert.Contains(provider, Nex.Refactoring.AvailableRefactorings);
				provider.Execute();
				Assert.Contains("voidW(inta){intw;N(a*2);}", Regex.Replace(HostSession.Document.Buffer.Text, @"\s|«[^»]*»", ""));
				plugIn.FinalizePlugIn();
			}
		}
	}
}
