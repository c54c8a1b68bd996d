using System.Text.RegularExpressions;
using DevExpress.SolriNex.Core;
using SolriNex.Tests.Core;
using Xunit;
using Assert = Xunit.Assert;
using Nex = DevExpress.SolriNex.Core.SolriNex;

namespace SolriNex.Tests.Refactorings
{
	public class IntroduceConstantTests
	{
		// Introduce Constant (loaded at the start) declares a constant for the literal at its first use and
		// reads it there; Introduce Constant (local) declares it where the options place it, at the top of
		// the type.
		[Fact]
		public void LiteralsBecomeConstants()
		{
			const string sample = "class A\n{\n\tint M()\n\t{\n\t\treturn 42;\n\t}\n}\n";
			HostSession.Run("IntroduceConstant.cs", sample, () => Run("Introduce Constant", "classA{intM(){constintINT_Constant=42;returnINT_Constant;}}"));
			HostSession.Run("IntroduceConstantLocal.cs", sample, () => Run("Introduce Constant (local)", "classA{privateconstintINT_Constant=42;intM(){returnINT_Constant;}}"));
		}
		static void Run(string name, string expected)
		{
			HostSession.CaretAt("42");
			RefactoringProviderBase provider = Nex.Refactoring.Get(name);
			Assert.Contains(provider, Nex.Refactoring.AvailableRefactorings);
			provider.Execute();
			Assert.Contains(expected, Regex.Replace(HostSession.Document.Buffer.Text, @"\s|«[^»]*»", ""));
		}
	}
}
