using System.Text.RegularExpressions;
using DevExpress.SolriNex.Core;
using SolriNex.Tests.Core;
using Xunit;
using Assert = Xunit.Assert;
using Nex = DevExpress.SolriNex.Core.SolriNex;

namespace SolriNex.Tests.Refactorings
{
	public class TempsTests
	{
		// Inline Temp puts a local's value, in parentheses, where the local is read and drops its declaration.
		[Fact]
		public void InlineTempReplacesTheLocalByItsValue()
		{
			HostSession.Run("Temps.cs", "class A\n{\n\tint M(int p)\n\t{\n\t\tint t = p + 1;\n\t\tint u = t * 2;\n\t\treturn u;\n\t}\n}\n", Inline);
		}
		static void Inline()
		{
			HostSession.CaretAt("int t", 5);
			RefactoringProviderBase provider = Nex.Refactoring.Get("Inline Temp");
			Assert.Contains(provider, Nex.Refactoring.AvailableRefactorings);
			provider.Execute();
			Assert.Contains("{intu=(p+1)*2;returnu;}", Regex.Replace(HostSession.Document.Buffer.Text, @"\s", ""));
		}

		// Each inlined copy of an object creation makes an instance of its own, so Inline Temp is not offered for one
		// assigned apart from its declaration and read twice.
		[Fact]
		public void InlineTempKeepsAnObjectCreationReadTwice()
		{
			HostSession.Run("TempsNew.cs", "class B { }\nclass A\n{\n\tB M()\n\t{\n\t\tB b;\n\t\tb = new B();\n\t\tUse(b);\n\t\treturn b;\n\t}\n\tvoid Use(B x) { }\n}\n", () =>
			{
				HostSession.CaretAt("B b;", 2);
				Assert.DoesNotContain(Nex.Refactoring.Get("Inline Temp"), Nex.Refactoring.AvailableRefactorings);
			});
		}

		// Remove Assignments to Parameter gives the assigned value a local of its own, which the reads after it
		// take; Split Temporary Variable declares a new variable at a later assignment, which the reads after it
		// take. Both plug-ins make their refactoring when a document is activated: as the user does, the check
		// opens another file and comes back.
		[Fact]
		public void AssignedParameterAndReassignedLocalGetVariablesOfTheirOwn()
		{
			HostSession.Run("TempsSplit.cs", "class A\n{\n\tint M(int p)\n\t{\n\t\tp = p + 1;\n\t\tint x = p;\n\t\tUse(x);\n\t\tx = 2;\n\t\treturn x;\n\t}\n\tvoid Use(int i) { }\n}\n", Split);
		}
		static void Split()
		{
			string other = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(HostSession.Document.FullName), "TempsOther.cs");
			System.IO.File.WriteAllText(other, "class O\n{\n}\n");
			HostSession.Document.DTE.ItemOperations.OpenFile(other, EnvDTE.Constants.vsViewKindTextView);
			HostSession.Document.Activate();
			HostSession.CaretAt("p = p");
			Run("Remove Assignments to Parameter");
			HostSession.CaretAt("x = 2");
			Run("Split Temporary Variable");
			Assert.Equal("class A\n{\n\tint M(int p)\n\t{\n\t\tint pResult = p + 1;\n\t\tint x = pResult;\n\t\tUse(x);\n\t\tint splitX = 2;\n\t\treturn splitX;\n\t}\n\tvoid Use(int i) { }\n}\n", HostSession.Document.Buffer.Text);
		}
		static void Run(string name)
		{
			RefactoringProviderBase provider = Nex.Refactoring.Get(name);
			Assert.Contains(provider, Nex.Refactoring.AvailableRefactorings);
			provider.Execute();
		}
	}
}
