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

		// A for's variable takes its initial value out, leaving the header's semicolon once; a call that initializes
		// a variable of a try stays in the try; a local whose name another block declares is renamed with its uses.
		[Fact]
		public void DeclarationsOfStatementBodiesMoveOut()
		{
			HostSession.Run("Widen.cs", "class A\n{\n\tint N() { return 1; }\n\tvoid M(bool a)\n\t{\n\t\tfor (int i = 5; i < 9; i++)\n\t\t\tN();\n\t\ttry\n\t\t{\n\t\t\tint t = N();\n\t\t}\n\t\tfinally\n\t\t{\n\t\t}\n\t\tif (a)\n\t\t{\n\t\t\tint x = 1;\n\t\t\tx++;\n\t\t}\n\t\telse\n\t\t{\n\t\t\tint x = 2;\n\t\t}\n\t}\n}\n", () =>
			{
				RefactoringProviderBase provider = Nex.Refactoring.Get("Widen Scope");
				foreach (string declaration in new[] { "int i", "int t", "int x" })
				{
					HostSession.CaretAt(declaration, 4);
					provider.Execute();
				}
				Assert.Contains("inti=5;for(;i<9;i++)N();intt=0;try{t=N();}finally{}intx1=1;if(a){x1++;}else{intx=2;}", Regex.Replace(HostSession.Document.Buffer.Text, @"\s", ""));
			});
		}

		// An initializer that reads a value its if checks for being not null stays under that check.
		[Fact]
		public void AnInitializerStaysUnderItsNullCheck()
		{
			HostSession.Run("Widen.cs", "class A\n{\n\tint M(string s)\n\t{\n\t\tif (s != null)\n\t\t{\n\t\t\tint n = s.Length;\n\t\t\treturn n;\n\t\t}\n\t\treturn 0;\n\t}\n}\n", () =>
			{
				HostSession.CaretAt("int n", 4);
				Nex.Refactoring.Get("Widen Scope").Execute();
				Assert.Contains("intn=0;if(s!=null){n=s.Length;returnn;}", Regex.Replace(HostSession.Document.Buffer.Text, @"\s", ""));
			});
		}
	}
}
