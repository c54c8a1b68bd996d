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
