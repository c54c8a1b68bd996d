using DevExpress.SolriNex.Core;
using SolriNex.Tests.Core;
using Xunit;
using Assert = Xunit.Assert;
using Nex = DevExpress.SolriNex.Core.SolriNex;

namespace SolriNex.Tests.Refactorings
{
	public class CombineConditionalsTests
	{
		// 135: Combine Conditionals joins sibling ifs with the same body into one if on a || b; Consolidate
		// Conditionals joins an if that holds only another if into one if on a && b (the new ifs take braces, indented
		// as the code around them, no blank line left where the old ifs stood).
		[Fact]
		public void CombineAndConsolidateConditionals()
		{
			HostSession.Run("CombineConditionals.cs", "class A\n{\n\tint M(bool a, bool b)\n\t{\n\t\tif (a)\n\t\t\treturn 1;\n\t\tif (b)\n\t\t\treturn 1;\n\t\tif (a)\n\t\t\tif (b)\n\t\t\t\treturn 2;\n\t\treturn 0;\n\t}\n}\n", Run);
		}
		static void Run()
		{
			Execute("if (a)", "Combine Conditionals");
			Assert.Contains("\t{\n\t\tif (a || b)\n\t\t{\n\t\t\treturn 1;\n\t\t}\n\t\tif (a)\n", Text());
			Execute("if (a)\n\t\t\tif", "Consolidate Conditionals");
			Assert.Contains("\t\t}\n\t\tif (a && b)\n\t\t{\n\t\t\treturn 2;\n\t\t}\n\t\treturn 0;", Text());
		}
		static void Execute(string at, string name)
		{
			HostSession.CaretAt(at);
			RefactoringProviderBase provider = Nex.Refactoring.Get(name);
			Assert.Contains(provider, Nex.Refactoring.AvailableRefactorings);
			provider.Execute();
		}
		static string Text()
		{
			return HostSession.Document.Buffer.Text.Replace("\r\n", "\n");
		}
	}
}
