using System.Text.RegularExpressions;
using DevExpress.SolriNex.Core;
using SolriNex.Tests.Core;
using Xunit;
using Assert = Xunit.Assert;
using Nex = DevExpress.SolriNex.Core.SolriNex;

namespace SolriNex.Tests.Refactorings
{
	public class WithStatementTests
	{
		// Visual Basic's With blocks: Inline With Statement qualifies each member the block names with the
		// With's object and drops the block.
		[Fact]
		public void InlineWithQualifiesTheMembers()
		{
			HostSession.Run("With.vb", "Public Class A\r\n    Public Name As String\r\n    Public Other As A\r\n    Sub M()\r\n        With Other\r\n            .Name = \"y\"\r\n        End With\r\n    End Sub\r\nEnd Class\r\n", InlineWith);
		}
		static void InlineWith()
		{
			HostSession.CaretAt("With Other", 1);
			RefactoringProviderBase provider = Nex.Refactoring.Get("Inline With Statement");
			Assert.Contains(provider, Nex.Refactoring.AvailableRefactorings);
			provider.Execute();
			Assert.Contains("SubM()Other.Name=\"y\"EndSub", Regex.Replace(HostSession.Document.Buffer.Text, @"\s", ""));
		}
	}
}
