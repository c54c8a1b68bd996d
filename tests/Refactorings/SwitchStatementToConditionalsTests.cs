using System.Text.RegularExpressions;
using DevExpress.SolriNex.Core;
using SolriNex.Tests.Core;
using Xunit;
using Assert = Xunit.Assert;
using Nex = DevExpress.SolriNex.Core.SolriNex;

namespace SolriNex.Tests.Refactorings
{
	public class SwitchStatementToConditionalsTests
	{
		// Case to Conditional turns a switch into an if for its case and an else for its default.
		[Fact]
		public void ASwitchBecomesAnIfElse()
		{
			HostSession.Run("Switch.cs", "class A\n{\n\tint M(int n)\n\t{\n\t\tint r;\n\t\tswitch (n)\n\t\t{\n\t\t\tcase 1:\n\t\t\t\tr = 10;\n\t\t\t\tbreak;\n\t\t\tdefault:\n\t\t\t\tr = 0;\n\t\t\t\tbreak;\n\t\t}\n\t\treturn r;\n\t}\n}\n", CaseToConditional);
		}
		static void CaseToConditional()
		{
			HostSession.CaretAt("switch", 1);
			RefactoringProviderBase provider = Nex.Refactoring.Get("Case to Conditional");
			Assert.Contains(provider, Nex.Refactoring.AvailableRefactorings);
			provider.Execute();
			Assert.Contains("intr;if(n==1){r=10;}else{r=0;}returnr;", Regex.Replace(HostSession.Document.Buffer.Text, @"\s", ""));
		}

		// A Select whose later case tests "Is > 3" is not offered: it would become an equality test. A Select of
		// plain values and Case Else still is.
		[Fact]
		public void ASelectWithARelationalCaseIsNotOffered()
		{
			HostSession.Run("Select.vb", "Class A\n\tSub M(ByVal n As Integer)\n\t\tSelect Case n\n\t\t\tCase 1\n\t\t\t\tn = 10\n\t\t\tCase Is > 3\n\t\t\t\tn = 20\n\t\t\tCase Else\n\t\t\t\tn = 0\n\t\tEnd Select\n\t\tSelect Case n + 1\n\t\t\tCase 1\n\t\t\t\tn = 10\n\t\t\tCase Else\n\t\t\t\tn = 0\n\t\tEnd Select\n\tEnd Sub\nEnd Class\n", RelationalCase);
		}
		static void RelationalCase()
		{
			RefactoringProviderBase provider = Nex.Refactoring.Get("Case to Conditional");
			HostSession.CaretAt("Select Case n\n", 1);
			Assert.DoesNotContain(provider, Nex.Refactoring.AvailableRefactorings);
			HostSession.CaretAt("Select Case n + 1", 1);
			Assert.Contains(provider, Nex.Refactoring.AvailableRefactorings);
		}
	}
}
