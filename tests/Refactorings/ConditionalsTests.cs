using System.Text.RegularExpressions;
using DevExpress.SolriNex.Core;
using SolriNex.Tests.Core;
using Xunit;
using Assert = Xunit.Assert;
using Nex = DevExpress.SolriNex.Core.SolriNex;

namespace SolriNex.Tests.Refactorings
{
	public class ConditionalsTests
	{
		// 137 Conditionals: the block delimiter helpers put braces around an if's single statement and take the
		// redundant ones off another (the context is the one at the new caret), the statement left indented under its
		// heads; Simplify Expression takes (a < b) || (a == b) to a <= b, which has fewer operators; Reverse Conditional
		// swaps branches that are blocks already without doubling their braces.
		[Fact]
		public void BlockDelimitersAndSimplifyExpression()
		{
			HostSession.Run("Conditionals.cs", "class A\n{\n\tbool M(int a, int b)\n\t{\n\t\tif (a == b)\n\t\t{\n\t\t\tM(a, a);\n\t\t}\n\t\telse\n\t\t{\n\t\t\tM(b, b);\n\t\t}\n\t\tif (a > b)\n\t\t\tM(a, b);\n\t\tif (a < 0) {\n\t\t\ta++;\n\t\t} else {\n\t\t\twhile (b > 0)\n\t\t\t\tb--;\n\t\t}\n\t\tif (b > a)\n\t\t{\n\t\t\tM(b, a);\n\t\t}\n\t\treturn (a < b) || (a == b);\n\t}\n}\n", Run);
		}
		static void Run()
		{
			Execute("M(a, b);", "Add Block Delimiters");
			Assert.Contains("if(a>b){M(a,b);}", Code());
			Execute("if (b > a)", "Remove Redundant Block Delimiters");
			Assert.Contains("if(b>a)M(b,a);return", Code());
			Execute("else {", "Remove Redundant Block Delimiters");
			Assert.Matches(@"\} else\s*\n\t\t\twhile \(b > 0\)\r?\n\t\t\t\tb--;\r?\n\t\tif", HostSession.Document.Buffer.Text);
			Execute("(a < b) ||", "Simplify Expression");
			Assert.Contains("returna<=b;", Code());
			Execute("if (a == b)", "Reverse Conditional");
			Assert.Contains("{if(a!=b){M(b,b);}else{M(a,a);}if", Code());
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
