using DevExpress.SolriNex.Core;
using Refactor_SplitCallParameters;
using SolriNex.Tests.Core;
using Xunit;
using Assert = Xunit.Assert;
using Nex = DevExpress.SolriNex.Core.SolriNex;
using static SolriNex.Tests.Refactorings.CodeProviderJobs;

namespace SolriNex.Tests.Refactorings
{
	public class SplitCallParametersTests
	{
		// Break Apart Parameters puts each parameter after the first on a line of its own, indented a tab past the
		// method's start (in spaces, by default).
		[Fact]
		public void ParametersBreakApart()
		{
			HostSession.Run("BreakApart.cs", "class A\n{\n\tvoid M(int a, int b)\n\t{\n\t}\n}\n", BreakApart);
		}
		static void BreakApart()
		{
			With(delegate
			{
				HostSession.CaretAt("int a", 1);
				RefactoringProviderBase provider = Nex.Refactoring.Get("Break Apart Parameters");
				Assert.Contains(provider, Nex.Refactoring.AvailableRefactorings);
				provider.Execute();
				Assert.Equal("class A\n{\n\tvoid M(int a, \r\n        int b)\n\t{\n\t}\n}\n", HostSession.Document.Buffer.Text);
			}, new SplitCallParametersPlugIn());
		}

		// Line-up Parameters joins the parameters of a declaration (its body stays as it was) and the arguments of a
		// call, also of one nested as an argument, back onto one line.
		[Fact]
		public void ParametersLineUp()
		{
			HostSession.Run("LineUp.cs", "class A\n{\n\tpublic int M(int a,\n\t\tint b)\n\t{\n\t\treturn a + b;\n\t}\n\tvoid N(int a)\n\t{\n\t\tM(a,\n\t\t\ta);\n\t\tN(M(a,\n\t\t\ta));\n\t}\n}\n", LineUp);
		}
		static void LineUp()
		{
			With(delegate
			{
				HostSession.CaretAt("int a", 1);
				Run("Line-up Parameters");
				HostSession.CaretAt("M(a", 1);
				Run("Line-up Parameters");
				HostSession.CaretAt("N(M(a", 3);
				Run("Line-up Parameters");
				Assert.Equal("class A\n{\n\tpublic int M(int a, int b)\n\t{\n\t\treturn a + b;\n\t}\n\tvoid N(int a)\n\t{\n\t\tM(a, a);\n\t\tN(M(a, a));\n\t}\n}\n", HostSession.Document.Buffer.Text.Replace("\r\n", "\n"));
			}, new LineUpParametersPlugIn());
		}
		// Line-up Parameters keeps a declaration that names no access at the language's default, private in C#.
		[Fact]
		public void ADefaultAccessStays()
		{
			HostSession.Run("LineUpDefault.cs", "class A\n{\n\tvoid N(int a,\n\t\tint b)\n\t{\n\t}\n}\n", () => With(delegate
			{
				HostSession.CaretAt("int a", 1);
				Run("Line-up Parameters");
				Assert.Contains("private void N(int a, int b)", HostSession.Document.Buffer.Text);
			}, new LineUpParametersPlugIn()));
		}
		// Line-up Parameters is not offered for a call with a query among its arguments, also from a call nested in it.
		[Fact]
		public void ArgumentsWithAQueryAreNotLinedUp()
		{
			HostSession.Run("LineUpQuery.cs", "class A\n{\n\tint F(int a, object b)\n\t{\n\t\treturn a;\n\t}\n\tvoid N(int[] xs)\n\t{\n\t\tF(F(1, 2),\n\t\t\tfrom x in xs select x);\n\t}\n}\n", LineUpQuery);
		}
		static void LineUpQuery()
		{
			With(delegate
			{
				HostSession.CaretAt("F(1", 2);
				Assert.DoesNotContain(Nex.Refactoring.Get("Line-up Parameters"), Nex.Refactoring.AvailableRefactorings);
			}, new LineUpParametersPlugIn());
		}
		static void Run(string name)
		{
			RefactoringProviderBase provider = Nex.Refactoring.Get(name);
			Assert.Contains(provider, Nex.Refactoring.AvailableRefactorings);
			provider.Execute();
		}
	}
}
