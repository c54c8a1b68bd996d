using System.Text.RegularExpressions;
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
		// Conditionals joins an if that holds only another if into one if on a && b (the new ifs take braces).
		[Fact]
		public void CombineAndConsolidateConditionals()
		{
			HostSession.Run("CombineConditionals.cs", "class A\n{\n\tint M(bool a, bool b)\n\t{\n\t\tif (a)\n\t\t\treturn 1;\n\t\tif (b)\n\t\t\treturn 1;\n\t\tif (a)\n\t\t\tif (b)\n\t\t\t\treturn 2;\n\t\treturn 0;\n\t}\n}\n", Run);
		}
		static void Run()
		{
			Execute("if (a)", "Combine Conditionals");
			Assert.Contains("if(a||b){return1;}if(a)", Code());
			Execute("if (a)\n\t\t\tif", "Consolidate Conditionals");
			Assert.Contains("if(a&&b){return2;}return0;", Code());
		}
		static void Execute(string at, string name)
		{
			HostSession.CaretAt(at);
			RefactoringProviderBase provider = Nex.Refactoring.Get(name);
			Assert.Contains(provider, Nex.Refactoring.AvailableRefactorings);
			provider.Execute();
		}
		static string Code()
		{
			return Regex.Replace(HostSession.Document.Buffer.Text, @"\s|«[^»]*»", "");
		}
	}
}
