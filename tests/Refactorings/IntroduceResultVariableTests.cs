using System.Text.RegularExpressions;
using DevExpress.SolriNex.Core;
using Refactor_InlineResult;
using SolriNex.Tests.Core;
using Xunit;
using Assert = Xunit.Assert;

namespace SolriNex.Tests.Refactorings
{
	public class IntroduceResultVariableTests
	{
		// On a method with two returns, the early return becomes an assignment to a result variable that the method
		// returns once, at its end.
		[Fact]
		public void TheReturnsGoThroughOneResultVariable()
		{
			HostSession.Run("ResultVariable.cs", "class A\n{\n\tint M(bool b)\n\t{\n\t\tif (b)\n\t\t\treturn 1;\n\t\treturn 2;\n\t}\n}\n", Introduce);
		}
		static void Introduce()
		{
			using (IntroduceResultVariablePlugIn plugIn = new IntroduceResultVariablePlugIn())
			{
				plugIn.InitializePlugIn();
				HostSession.Document.View.SetCaretPos(6, 3);
				DevExpress.SolriNex.Core.SolriNex.SmartTags.UpdateContext();
				RefactoringProviderBase provider = DevExpress.SolriNex.Core.SolriNex.Refactoring.Get("Introduce Result Variable");
				Assert.Contains(provider, DevExpress.SolriNex.Core.SolriNex.Refactoring.AvailableRefactorings);
				provider.Execute();
				Assert.Contains("M(boolb){intresult=2;if(b){result=1;}returnresult;}", Regex.Replace(HostSession.Document.Buffer.Text, @"\s|«[^»]*»", ""));
				plugIn.FinalizePlugIn();
			}
		}
	}
}
