using DevExpress.SolriNex.Core;
using Refactor_IntroduceParameterObject;
using SolriNex.Tests.Core;
using Xunit;
using Assert = Xunit.Assert;
using Nex = DevExpress.SolriNex.Core.SolriNex;

namespace SolriNex.Tests.Refactorings
{
	public class IntroduceParameterObjectTests
	{
		// With a method's parameters selected, Introduce Parameter Object (its product module has no licence here)
		// declares a class of them, the method takes one of it instead and reads its properties, and the call
		// passes a new one.
		[Fact]
		public void TheSelectedParametersGoIntoAClass()
		{
			HostSession.Run("IntroduceParameterObject.cs", "class A\n{\n\tint M(int x, int y)\n\t{\n\t\treturn x + y;\n\t}\n\tvoid Call()\n\t{\n\t\tM(1, 2);\n\t}\n}\n", Introduce);
		}
		static void Introduce()
		{
			CodeProviderJobs.With(() =>
			{
				HostSession.SelectAt("int x, int y");
				RefactoringProviderBase provider = Nex.Refactoring.Get("Introduce Parameter Object");
				Assert.Contains(provider, Nex.Refactoring.AvailableRefactorings);
				provider.Execute();
				Assert.Equal("classA{privateclassMArgs{privateintx;privateinty;publicMArgs(intx,inty){this.x=x;this.y=y;}publicintX{get{returnx;}}publicintY{get{returny;}}}intM(MArgsmArgs){returnmArgs.X+mArgs.Y;}voidCall(){M(newA.MArgs(1,2));}}", CodeProviderJobs.Code);
			}, new IntroduceParameterObjectPlugIn());
		}
	}
}
