/*
 * Puts the caret on a declaration of two variables inside a method, runs Split Multi-variable
 * Declaration, and checks the result with whitespace removed.
 */
using System.Text.RegularExpressions;
using DevExpress.SolriNex.Core;
using SolriNex.Tests.Core;
using Xunit;
using Assert = Xunit.Assert;
using Nex = DevExpress.SolriNex.Core.SolriNex;

namespace SolriNex.Tests.Refactorings
{
	public class SplitMultivariableDeclarationTests
	{
		// Split Multi-variable Declaration declares each variable of one declaration in a statement of its own.
		[Fact]
		public void EachVariableGetsItsOwnDeclaration()
		{
			HostSession.Run("Multi.cs", "class A\n{\n\tint M()\n\t{\n\t\tint a = 1, b = 2;\n\t\treturn a + b;\n\t}\n}\n", Split);
		}
		static void Split()
		{
			// Offset 1 puts the caret inside "int", on the declaration.
			HostSession.CaretAt("int a", 1);
			RefactoringProviderBase provider = Nex.Refactoring.Get("Split Multi-variable Declaration");
			Assert.Contains(provider, Nex.Refactoring.AvailableRefactorings);
			provider.Execute();
			// Each variable keeps its initializer in its own statement, and the return after them
			// is unchanged.
			Assert.Contains("{inta=1;intb=2;returna+b;}", Regex.Replace(HostSession.Document.Buffer.Text, @"\s", ""));
		}
	}
}
