using System.Text.RegularExpressions;
using DevExpress.SolriNex.Core;
using SolriNex.Tests.Core;
using Xunit;
using Assert = Xunit.Assert;
using Nex = DevExpress.SolriNex.Core.SolriNex;

namespace SolriNex.Tests.Refactorings
{
	public class WidenScopeTests
	{
		// Widen Scope moves a local's declaration out of its block to the method's body.
		[Fact]
		public void ALocalMovesOutOfItsBlock()
		{
			HostSession.Run("Widen.cs", "class A\n{\n\tint M(bool a)\n\t{\n\t\tif (a)\n\t\t{\n\t\t\tint x = 1;\n\t\t\tint y = 2;\n\t\t\treturn x + y;\n\t\t}\n\t\treturn 0;\n\t}\n}\n", Widen);
		}
		static void Widen()
		{
			HostSession.CaretAt("int x", 5);
			RefactoringProviderBase provider = Nex.Refactoring.Get("Widen Scope");
			Assert.Contains(provider, Nex.Refactoring.AvailableRefactorings);
			provider.Execute();
			Assert.Contains("intM(boola){intx=1;if(a){inty=2;returnx+y;}return0;}", Regex.Replace(HostSession.Document.Buffer.Text, @"\s", ""));
		}
	}
}
