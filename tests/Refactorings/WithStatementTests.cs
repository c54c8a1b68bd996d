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
		// Visual Basic's With blocks: Create With Statement wraps selected statements that use one object in a
		// With block of it, Inline With Statement qualifies each member the block names with the With's object
		// and drops the block.
		[Fact]
		public void CreateAndInlineWith()
		{
			HostSession.Run("With.vb", "Public Class A\r\n    Public Name As String\r\n    Public Count As Integer\r\n    Public Other As A\r\n    Sub M()\r\n        Other.Name = \"x\"\r\n        Other.Count = 1\r\n    End Sub\r\n    Sub N()\r\n        With Other\r\n            .Name = \"y\"\r\n        End With\r\n    End Sub\r\nEnd Class\r\n", CreateAndInline);
		}
		static void CreateAndInline()
		{
			HostSession.SelectAt("Other.Name = \"x\"\r\n        Other.Count = 1");
			RefactoringProviderBase create = Nex.Refactoring.Get("Create With Statement");
			Assert.Contains(create, Nex.Refactoring.AvailableRefactorings);
			create.Execute();
			Assert.Contains("SubM()WithOther.Name=\"x\".Count=1EndWithEndSub", Regex.Replace(HostSession.Document.Buffer.Text, @"\s", ""));
			HostSession.CaretAt("With Other\r\n            .Name = \"y\"", 1);
			RefactoringProviderBase provider = Nex.Refactoring.Get("Inline With Statement");
			Assert.Contains(provider, Nex.Refactoring.AvailableRefactorings);
			provider.Execute();
			Assert.Contains("SubN()Other.Name=\"y\"EndSub", Regex.Replace(HostSession.Document.Buffer.Text, @"\s", ""));
		}
	}
}
