using System.Text.RegularExpressions;
using DevExpress.SolriNex.Core;
using Refactor_InlineResult;
using SolriNex.Tests.Core;
using Xunit;
using Assert = Xunit.Assert;

namespace SolriNex.Tests.Refactorings
{
	public class InlineResultTests
	{
		// The result variable's assignment right before the return becomes the return; the variable and the old return
		// go, the other statements stay.
		[Fact]
		public void TheAssignmentBecomesTheReturn()
		{
			HostSession.Run("InlineResult.cs", "class A\n{\n\tint M()\n\t{\n\t\tint result = 0;\n\t\tFoo();\n\t\tresult = Bar();\n\t\treturn result;\n\t}\n\tvoid Foo() { }\n\tint Bar() { return 1; }\n}\n", () => Inline(7, "intM(){Foo();returnBar();}"));
		}

		// Assigned in a loop only on some passes, the variable's assignment and the break after it become a return,
		// and the method's return takes the variable's initial value.
		[Fact]
		public void ALoopsAssignmentReturnsAndTheInitialValueIsReturnedAfterTheLoop()
		{
			HostSession.Run("InlineResultLoop.cs", "class A\n{\n\tint M(int[] xs)\n\t{\n\t\tint r = -1;\n\t\tforeach (int x in xs)\n\t\t\tif (x > 0)\n\t\t\t{\n\t\t\t\tr = x;\n\t\t\t\tbreak;\n\t\t\t}\n\t\treturn r;\n\t}\n}\n", () => Inline(11, "foreach(intxinxs)if(x>0){returnx;}return-1;}"));
		}

		// The plug-in (its product's plug-ins load with a licence only), on the return at the line given (from 0).
		static void Inline(int line, string expected)
		{
			using (InlineResultPlugIn plugIn = new InlineResultPlugIn())
			{
				plugIn.InitializePlugIn();
				HostSession.Document.View.SetCaretPos(line, 3);
				DevExpress.SolriNex.Core.SolriNex.SmartTags.UpdateContext();
				RefactoringProviderBase provider = DevExpress.SolriNex.Core.SolriNex.Refactoring.Get("Inline Result");
				Assert.Contains(provider, DevExpress.SolriNex.Core.SolriNex.Refactoring.AvailableRefactorings);
				provider.Execute();
				Assert.Contains(expected, Regex.Replace(HostSession.Document.Buffer.Text, @"\s|«[^»]*»", ""));
				plugIn.FinalizePlugIn();
			}
		}
	}
}
