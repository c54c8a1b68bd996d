using System.Text.RegularExpressions;
using DevExpress.SolriNex.Core;
using SolriNex.Tests.Core;
using Xunit;
using Assert = Xunit.Assert;

namespace SolriNex.Tests.Refactorings
{
	public class SplitConditionalTests
	{
		// The plug-in that the loader finds in Refactor_ExtraConditionals.dll (the product modules name it): with the
		// caret on an if whose condition joins two operands with &&, Split Conditional nests an if for each of them,
		// indented as the file is.
		[Fact]
		public void AnIfOnTwoOperandsSplitsIntoNestedIfs()
		{
			HostSession.Run("SplitConditional.cs", "class A\n{\n\tvoid M(bool a, bool b)\n\t{\n\t\tif (a && b)\n\t\t\tM(a, b);\n\t}\n}\n", Split);
		}
		// When both branches end in a return, the else block's statements, not only its return, follow the nested ifs.
		[Fact]
		public void WhenBothBranchesReturnTheElseStatementsFollow()
		{
			HostSession.Run("SplitReturns.cs", "class A\n{\n\tint M(bool a, bool b)\n\t{\n\t\tif (a && b)\n\t\t{\n\t\t\tM(a, b);\n\t\t\treturn 1;\n\t\t}\n\t\telse\n\t\t{\n\t\t\tM(b, a);\n\t\t\treturn 2;\n\t\t}\n\t}\n}\n", SplitReturns);
		}
		static void SplitReturns()
		{
			HostSession.CaretAt("if (a");
			DevExpress.SolriNex.Core.SolriNex.Refactoring.Get("Split Conditional").Execute();
			Assert.Contains("intM(boola,boolb){if(a){if(b){M(a,b);return1;}}M(b,a);return2;}}", Regex.Replace(HostSession.Document.Buffer.Text, @"\s", ""));
		}
		static void Split()
		{
			HostSession.Document.View.SetCaretPos(4, 8);
			DevExpress.SolriNex.Core.SolriNex.SmartTags.UpdateContext();
			RefactoringProviderBase provider = DevExpress.SolriNex.Core.SolriNex.Refactoring.Get("Split Conditional");
			Assert.Contains(provider, DevExpress.SolriNex.Core.SolriNex.Refactoring.AvailableRefactorings);
			provider.Execute();
			// The new lines are indented as the file is, with tabs.
			string text = HostSession.Document.Buffer.Text;
			Assert.Contains("voidM(boola,boolb){if(a){if(b){M(a,b);}}}", Regex.Replace(text, @"\s", ""));
			Assert.Contains("\n\t\t\t\tM(a, b);", text.Replace("\r\n", "\n"));
			Assert.DoesNotMatch(@"\n\t* ", text);
		}
	}
}
