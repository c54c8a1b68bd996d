using System.Text.RegularExpressions;
using SolriNex.Tests.Core;
using Xunit;
using Assert = Xunit.Assert;
using Nex = DevExpress.SolriNex.Core.SolriNex;

namespace SolriNex.Tests.Refactorings
{
	public class FlattenConditionalTests
	{
		// On an if that closes its method, Flatten Conditional (when the content service finds the nested code can be
		// flattened) inverts the condition into a guard that returns, and the if's statements follow it. Before a return,
		// the guard returns its value and the return stays after the statements, braced or not.
		[Fact]
		public void AClosingIfBecomesAGuard()
		{
			HostSession.Run("Flatten.cs", "class A\n{\n\tvoid M(bool a)\n\t{\n\t\tif (a)\n\t\t{\n\t\t\tM(a);\n\t\t}\n\t}\n"
				+ "\tint N(int a)\n\t{\n\t\tif (a > 0)\n\t\t{\n\t\t\ta = a * 2;\n\t\t\ta++;\n\t\t}\n\t\treturn a;\n\t}\n"
				+ "\tint O(int a)\n\t{\n\t\tif (a < 0)\n\t\t\ta--;\n\t\treturn a;\n\t}\n"
				+ "\tvoid P(bool c, bool[] f)\n\t{\n\t\tif (c)\n\t\t\tf[0] = true;\n\t\telse\n\t\t\tf[0] = false;\n\t}\n}\n", Flatten);
		}
		static void Flatten()
		{
			HostSession.CaretAt("if (a)");
			DevExpress.SolriNex.Core.RefactoringProviderBase provider = Nex.Refactoring.Get("Flatten Conditional");
			Assert.Contains(provider, Nex.Refactoring.AvailableRefactorings);
			provider.Execute();
			string text = HostSession.Document.Buffer.Text;
			Assert.Contains("voidM(boola){if(!a)return;M(a);}", Regex.Replace(text, @"\s", ""));
			Assert.Contains("\t\tif (!a)\n\t\t\treturn;\n", text.Replace("\r\n", "\n"));
			HostSession.CaretAt("if (a > 0)");
			provider.Execute();
			HostSession.CaretAt("if (a < 0)");
			provider.Execute();
			text = Regex.Replace(HostSession.Document.Buffer.Text, @"\s", "");
			Assert.Contains("intN(inta){if(a<=0)returna;a=a*2;a++;returna;}", text);
			Assert.StartsWith("classA{", text);
			Assert.Contains("intO(inta){if(a>=0)returna;a--;returna;}", text);
			// Branches alike but for their boolean literal, here an assignment to the same element, become one assignment.
			HostSession.CaretAt("if (c)");
			provider.Execute();
			Assert.Contains("voidP(boolc,bool[]f){f[0]=c;}", Regex.Replace(HostSession.Document.Buffer.Text, @"\s", ""));
		}

		// In a loop, an else holding only a return leaves the method; its return stays after the if, so the loop
		// still ends there.
		[Fact]
		public void AnElseReturnInALoopStays()
		{
			HostSession.Run("FlattenLoop.cs", "class A\n{\n\tvoid M(int[] v)\n\t{\n\t\tfor (int i = 0; i < v.Length; i++)\n\t\t{\n\t\t\tif (v[i] > 0)\n\t\t\t\tcontinue;\n\t\t\telse\n\t\t\t\treturn;\n\t\t}\n\t}\n}\n", FlattenInLoop);
		}
		static void FlattenInLoop()
		{
			HostSession.CaretAt("if (v");
			DevExpress.SolriNex.Core.RefactoringProviderBase provider = Nex.Refactoring.Get("Flatten Conditional");
			Assert.Contains(provider, Nex.Refactoring.AvailableRefactorings);
			provider.Execute();
			Assert.Contains("{if(v[i]>0)continue;return;}", Regex.Replace(HostSession.Document.Buffer.Text, @"\s", ""));
		}
	}
}
