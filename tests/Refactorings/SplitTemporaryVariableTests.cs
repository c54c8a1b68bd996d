using System.Collections;
using DevExpress.SolriNex.StructuralParser;
using Refactor_Temps.SplitTemporaryVariable;
using SolriNex.Tests.Core;
using Xunit;
using Assert = Xunit.Assert;

namespace SolriNex.Tests.Refactorings
{
	public class SplitTemporaryVariableTests
	{
		// With the caret on the second assignment, the variable is split there: the new variable is declared at
		// that assignment, which it and the use after it take; the first use keeps x.
		[Fact]
		public void TheSecondAssignmentStartsANewVariable()
		{
			HostSession.Run("Split.cs", "class A\n{\n\tvoid M()\n\t{\n\t\tint x = 1;\n\t\tUse(x);\n\t\tx = 2;\n\t\tUse(x);\n\t}\n\tvoid Use(int i) { }\n}\n", SplitAtSecondAssignment);
		}
		static void SplitAtSecondAssignment()
		{
			SplitRefactoring refactoring = Initialize(6, 2);
			Assert.Equal(new object[] { new SourceRange(7, 3, 7, 4), new SourceRange(8, 7, 8, 8) }, refactoring.ReferenceRanges.ToArray());
			Assert.Equal(new SourcePoint(7, 3), refactoring.DeclarationPoint);
		}

		// An assignment in a branch splits the variable in the branch only: after the if, x may hold either value.
		[Fact]
		public void AnAssignmentInABranchSplitsTheBranchOnly()
		{
			HostSession.Run("SplitInIf.cs", "class A\n{\n\tvoid M(bool b)\n\t{\n\t\tint x = 1;\n\t\tif (b)\n\t\t{\n\t\t\tx = 2;\n\t\t\tUse(x);\n\t\t}\n\t\tUse(x);\n\t}\n\tvoid Use(int i) { }\n}\n", SplitInBranch);
		}
		static void SplitInBranch()
		{
			SplitRefactoring refactoring = Initialize(7, 3);
			Assert.Equal(new object[] { new SourceRange(8, 4, 8, 5), new SourceRange(9, 8, 9, 9) }, refactoring.ReferenceRanges.ToArray());
		}

		static SplitRefactoring Initialize(int line, int column)
		{
			HostSession.Document.View.SetCaretPos(line, column);
			SplitRefactoring refactoring = new SplitRefactoring();
			Assert.True(refactoring.Initialize(false));
			Assert.True(refactoring.IsAvailable);
			return refactoring;
		}
	}
}
