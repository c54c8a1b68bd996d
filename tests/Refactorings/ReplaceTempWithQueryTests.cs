using System.Text.RegularExpressions;
using DevExpress.SolriNex.Core;
using SolriNex.Tests.Core;
using Xunit;
using Assert = Xunit.Assert;
using Nex = DevExpress.SolriNex.Core.SolriNex;

namespace SolriNex.Tests.Refactorings
{
	public class ReplaceTempWithQueryTests
	{
		// A refactoring that asks where its code goes: Replace Temp with Query starts the target picker in the
		// editor (the host's caret is hidden while it picks, the picker's shortcuts hint shows), and the picker's
		// accept command puts the query property there and the local's uses read it. The property's name is linked
		// to the uses («MultiLink(Twice)»), and the link command leaves the name alone.
		[Fact]
		public void TheTargetPickerPlacesTheQueryMethod()
		{
			HostSession.Run("TempToQuery.cs", "class A\n{\n\tint count;\n\tint M()\n\t{\n\t\tint twice = count * 2;\n\t\treturn twice + 1;\n\t}\n}\n", PickAndAccept);
		}
		static void PickAndAccept()
		{
			HostSession.Document.View.SetCaretPos(5, 7);
			Nex.SmartTags.UpdateContext();
			RefactoringProviderBase provider = Nex.Refactoring.Get("Replace Temp with Query");
			Assert.Contains(provider, Nex.Refactoring.AvailableRefactorings);
			provider.Execute();
			Assert.True(Nex.Refactoring.PickerIsActive);
			Nex.Actions.Get("Target Picker Accept").DoExecute();
			string code = Regex.Replace(HostSession.Document.Buffer.Text, @"\s", "");
			Assert.Contains("privateintTwice{get{returncount*2;}}", code);
			Assert.Contains("returnTwice+1;", code);
		}

		// An initializer that assigns would assign again on every call of the query: the refactoring is not offered.
		[Fact]
		public void NotOfferedForAnInitializerThatAssigns()
		{
			HostSession.Run("TempToQueryAssigns.cs", "class A\n{\n\tint count;\n\tint M()\n\t{\n\t\tint twice = (count = count + 1) * 2;\n\t\treturn twice + 1;\n\t}\n}\n", () =>
			{
				HostSession.Document.View.SetCaretPos(5, 7);
				Nex.SmartTags.UpdateContext();
				Assert.DoesNotContain(Nex.Refactoring.Get("Replace Temp with Query"), Nex.Refactoring.AvailableRefactorings);
			});
		}
	}
}
