/*
 * Declares class C deriving from B with a method M, puts the caret on M, and runs Pull Member Up
 * with PullMemberUpPlugIn initialized around it. The test checks that M moved from C into B.
 */
using System.Text.RegularExpressions;
using DevExpress.SolriNex.Core;
using Refactor_MoveMembers;
using SolriNex.Tests.Core;
using Xunit;
using Assert = Xunit.Assert;
using Nex = DevExpress.SolriNex.Core.SolriNex;

namespace SolriNex.Tests.Refactorings
{
	public class MoveMembersTests
	{
		// Pull Member Up moves a method of a class into its base class.
		[Fact]
		public void AMethodIsPulledUpIntoTheBaseClass()
		{
			HostSession.Run("PullUp.cs", "class B\n{\n}\nclass C : B\n{\n\tpublic void M()\n\t{\n\t}\n}\n", PullUp);
		}
		static void PullUp()
		{
			using (PullMemberUpPlugIn plugIn = new PullMemberUpPlugIn())
			{
				plugIn.InitializePlugIn();
				HostSession.CaretAt("void M", 6);
				RefactoringProviderBase provider = Nex.Refactoring.Get("Pull Member Up");
				Assert.Contains(provider, Nex.Refactoring.AvailableRefactorings);
				provider.Execute();
				// Whitespace and «…» spans are removed, so the check ignores layout: B ends with
				// M, and C is left empty.
				Assert.Contains("classB{publicvoidM(){}}classC:B{}", Regex.Replace(HostSession.Document.Buffer.Text, @"\s|«[^»]*»", ""));
				plugIn.FinalizePlugIn();
			}
		}
	}
}
