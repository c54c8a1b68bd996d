using DevExpress.SolriNex.Core;
using Refactor_Replacement;
using SolriNex.Tests.Core;
using Xunit;
using Assert = Xunit.Assert;
using Nex = DevExpress.SolriNex.Core.SolriNex;
using static SolriNex.Tests.Refactorings.CodeProviderJobs;

namespace SolriNex.Tests.Refactorings
{
	public class ReplacementTests
	{
		// Replace with Constant puts the constant of the literal's value in its place (and declares System, as it
		// does after each replacement); Replace with Local puts the local initialized with the selected expression.
		[Fact]
		public void ALiteralBecomesItsConstantAndAnExpressionItsLocal()
		{
			HostSession.Run("Replacement.cs", "class A\n{\n\tconst int Max = 10;\n\tint M(int y)\n\t{\n\t\tint t = y * 2;\n\t\treturn 10 + y * 2 + t;\n\t}\n}\n", ReplaceEach);
		}
		static void ReplaceEach()
		{
			With(delegate
			{
				HostSession.CaretAt("return 10", 7);
				Run("Replace with Constant");
				Assert.StartsWith("usingSystem;classA{constintMax=10;", Code);
				Assert.Contains("returnMax+y*2+t;", Code);
				HostSession.CaretAt("* 2 + t");
				Run("Replace with Local");
				Assert.Contains("returnMax+t+t;", Code);
			}, new ReplaceWithConstantPlugIn(), new ReplaceWithLocalPlugIn());
		}
		static void Run(string name)
		{
			RefactoringProviderBase provider = Nex.Refactoring.Get(name);
			Assert.Contains(provider, Nex.Refactoring.AvailableRefactorings);
			provider.Execute();
		}
	}
}
