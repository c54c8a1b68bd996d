using System.Text.RegularExpressions;
using DevExpress.SolriNex.Core;
using Refactor_CreateMultivariableDeclaration;
using SolriNex.Tests.Core;
using Xunit;
using Assert = Xunit.Assert;
using Nex = DevExpress.SolriNex.Core.SolriNex;

namespace SolriNex.Tests.Refactorings
{
	public class CreateMultivariableDeclarationTests
	{
		// Create Multi-variable Declaration (Pro product, its module not licensed here: the test makes the plug-in)
		// joins the selected declarations of one type into one statement.
		[Fact]
		public void SelectedDeclarationsJoin()
		{
			HostSession.Run("MultivariableDeclaration.cs", "class A\n{\n\tvoid M()\n\t{\n\t\tint a;\n\t\tint b;\n\t\tM();\n\t}\n}\n", Join);
		}
		static void Join()
		{
			using (CreateMultivariableDeclarationPlugIn plugIn = new CreateMultivariableDeclarationPlugIn())
			{
				plugIn.InitializePlugIn();
				HostSession.SelectAt("int a;\n\t\tint b;");
				RefactoringProviderBase provider = Nex.Refactoring.Get("Create Multi-variable Declaration");
				Assert.Contains(provider, Nex.Refactoring.AvailableRefactorings);
				provider.Execute();
				Assert.Contains("\t{\n\t\tint a, b;\n\t\tM();\n", HostSession.Document.Buffer.Text.Replace("\r\n", "\n"));
				plugIn.FinalizePlugIn();
			}
		}
	}
}
