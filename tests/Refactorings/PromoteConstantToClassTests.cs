using System.Text.RegularExpressions;
using DevExpress.SolriNex.Core;
using SolriNex.Tests.Core;
using Xunit;
using Assert = Xunit.Assert;
using Nex = DevExpress.SolriNex.Core.SolriNex;

namespace SolriNex.Tests.Refactorings
{
	public class PromoteConstantToClassTests
	{
		// Inline Constant (loaded at the start) puts a private constant's value where it is read and drops
		// its declaration.
		[Fact]
		public void AConstantIsInlined()
		{
			HostSession.Run("InlineConstant.cs", "class A\n{\n\tprivate const int C = 5;\n\tint M()\n\t{\n\t\treturn C;\n\t}\n}\n", Inline);
		}
		static void Inline()
		{
			HostSession.CaretAt("return C", 7);
			RefactoringProviderBase provider = Nex.Refactoring.Get("Inline Constant");
			Assert.Contains(provider, Nex.Refactoring.AvailableRefactorings);
			provider.Execute();
			Assert.Contains("classA{intM(){return5;}}", Regex.Replace(HostSession.Document.Buffer.Text, @"\s|«[^»]*»", ""));
		}
	}
}
