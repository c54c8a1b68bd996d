using System.Text.RegularExpressions;
using DevExpress.SolriNex.Core;
using Refactor_SplitWithStatement;
using SolriNex.Tests.Core;
using Xunit;
using Assert = Xunit.Assert;
using Nex = DevExpress.SolriNex.Core.SolriNex;

namespace SolriNex.Tests.Refactorings
{
	public class WithStatementTests
	{
		// Visual Basic's With blocks, each indented by block: Create With Statement wraps selected statements that use
		// one object in a With block of it, Inline With Statement qualifies each member the block names with the
		// With's object and drops the block, Split With Statement (a plug-in the loader leaves out here) nests a With
		// of the expression's last member in a With of its qualifier.
		[Fact]
		public void CreateInlineAndSplitWith()
		{
			HostSession.Run("With.vb", "Public Class A\r\n\tPublic Name As String\r\n\tPublic Count As Integer\r\n\tPublic Other As A\r\n\tSub M()\r\n\t\tOther.Name = \"x\"\r\n\t\tOther.Count = 1\r\n\tEnd Sub\r\n"
				+ "\tSub N()\r\n\t\tWith Other\r\n\t\t\t.Name = \"y\"\r\n\t\tEnd With\r\n\t\tWith Other.Other\r\n\t\t\t.Count = 2\r\n\t\tEnd With\r\n\tEnd Sub\r\nEnd Class\r\n", CreateInlineAndSplit);
		}
		static void CreateInlineAndSplit()
		{
			CodeProviderJobs.With(delegate
			{
				HostSession.SelectAt("Other.Name = \"x\"\r\n\t\tOther.Count = 1");
				RefactoringProviderBase create = Nex.Refactoring.Get("Create With Statement");
				Assert.Contains(create, Nex.Refactoring.AvailableRefactorings);
				create.Execute();
				foreach (string[] job in new[] { new[] { "With Other\r\n\t\t\t.Name = \"y\"", "Inline With Statement" }, new[] { "With Other.Other", "Split With Statement" } })
				{
					HostSession.CaretAt(job[0], 1);
					RefactoringProviderBase provider = Nex.Refactoring.Get(job[1]);
					Assert.Contains(provider, Nex.Refactoring.AvailableRefactorings);
					provider.Execute();
				}
				string text = Regex.Replace(HostSession.Document.Buffer.Text, "«[^»]*»|\r", "");
				Assert.Equal("\tSub M()\n\t\tWith Other\n\t\t\t.Name = \"x\"\n\t\t\t.Count = 1\n\t\tEnd With\n\tEnd Sub\n\tSub N()\n\t\tOther.Name = \"y\"\n"
					+ "\t\tWith Other\n\t\t\tWith .Other\n\t\t\t\t.Count = 2\n\t\t\tEnd With\n\t\tEnd With\n\tEnd Sub\nEnd Class\n",
					text.Substring(text.IndexOf("\tSub M")));
			}, new SplitWithStatementPlugIn());
		}

		// Inline With Statement qualifies the members of a one-line If in the order the text has them, though the
		// If's body is read before its condition.
		[Fact]
		public void InlineWithOfOneLineIf()
		{
			HostSession.Run("WithIf.vb", "Public Class A\r\n\tPublic Name As String\r\n\tPublic Count As Integer\r\n\tPublic Other As A\r\n\tSub N()\r\n\t\tWith Other\r\n\t\t\tIf .Count > 0 Then .Name = \"y\"\r\n\t\tEnd With\r\n\tEnd Sub\r\nEnd Class\r\n", InlineOneLineIf);
		}
		static void InlineOneLineIf()
		{
			HostSession.CaretAt("With Other", 1);
			RefactoringProviderBase provider = Nex.Refactoring.Get("Inline With Statement");
			Assert.Contains(provider, Nex.Refactoring.AvailableRefactorings);
			provider.Execute();
			Assert.Contains("\tSub N()\r\n\t\tIf Other.Count > 0 Then Other.Name = \"y\"\r\n\tEnd Sub\r\n", HostSession.Document.Buffer.Text);
		}
	}
}
