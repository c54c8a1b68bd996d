using System.Text.RegularExpressions;
using DevExpress.SolriNex.Core;
using Refactor_CreateOverload;
using SolriNex.Tests.Core;
using Xunit;
using Assert = Xunit.Assert;
using Nex = DevExpress.SolriNex.Core.SolriNex;

namespace SolriNex.Tests.Refactorings
{
	public class CreateOverloadTests
	{
		// On a method of one parameter, Create Overload drops it: the overload, placed before the method where the
		// target picker is accepted, declares a local of the parameter's default value and calls the method with it. On
		// more parameters the user checks those to drop (the last is active first) and accepts.
		[Fact]
		public void TheOverloadPassesTheDroppedParametersDefault()
		{
			HostSession.Run("Overload.cs", "class Q\n{\n}\nclass A\n{\n\tvoid M(Q q)\n\t{\n\t}\n\tint Sum(int a, int b, int c)\n\t{\n\t\treturn a + b + c;\n\t}\n}\n", CreateOverload);
		}
		static void CreateOverload()
		{
			CodeProviderJobs.With(delegate
			{
				HostSession.CaretAt("M(Q");
				RefactoringProviderBase provider = Nex.Refactoring.Get("Create Overload");
				Assert.Contains(provider, Nex.Refactoring.AvailableRefactorings);
				provider.Execute();
				Assert.True(Nex.Refactoring.PickerIsActive);
				Nex.Actions.Get("Target Picker Accept").DoExecute();
				Assert.Contains("classA{privatevoidM(){Qq=null;M(q);}voidM(Qq){}", Regex.Replace(HostSession.Document.Buffer.Text, @"\s", ""));
				HostSession.CaretAt("Sum(");
				provider.Execute();
				Assert.True(Nex.Refactoring.PickerIsActive);
				Nex.Actions.Get("Target Picker Accept").DoExecute();
				Nex.Actions.Get("Target Picker Check").DoExecute();
				Nex.Actions.Get("Target Picker Accept").DoExecute();
				Assert.Contains("privateintSum(inta,intb){intc=0;returnSum(a,b,c);}intSum(inta,intb,intc)", Regex.Replace(HostSession.Document.Buffer.Text, @"\s", ""));
			}, new CreateOverloadRefactoringPlugIn());
		}
	}
}
