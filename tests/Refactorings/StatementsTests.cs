using System.Text.RegularExpressions;
using DevExpress.SolriNex.Core;
using SolriNex.Tests.Core;
using Xunit;
using Assert = Xunit.Assert;
using Nex = DevExpress.SolriNex.Core.SolriNex;

namespace SolriNex.Tests.Refactorings
{
	public class StatementsTests
	{
		// The statement refactorings of Refactor_Statements, each where it stands in one method: a ternary
		// expands into an if/else, an assignment compresses to its compound operator and back, an if/else
		// that assigns one variable compresses to a ternary, lock and using become try/finally (indented as the code
		// around them, no blank line at the end of the try).
		[Fact]
		public void EachStatementRefactoringRewritesItsStatement()
		{
			HostSession.Run("Statements.cs", "class A\n{\n\tint M(bool a, int b, object o, System.IDisposable d)\n\t{\n\t\tint x = a ? 1 : 2;\n\t\tb = b + 1;\n\t\tb *= 2;\n\t\tif (a)\n\t\t\tx = 3;\n\t\telse\n\t\t\tx = 4;\n\t\tlock (o)\n\t\t{\n\t\t\tb++;\n\t\t}\n\t\tusing (d)\n\t\t{\n\t\t\tb--;\n\t\t}\n\t\treturn x + b;\n\t}\n}\n", RewriteEach);
		}
		// Expanding keeps the value: the old right side is bracketed under ">>" and under "\", which bind
		// tighter than its operators. An assignment to another element of the same array is not compressed.
		[Fact]
		public void AssignmentsKeepTheirValue()
		{
			HostSession.Run("Assignments.cs", "class A\n{\n\tint M(int x, int a, int[] v)\n\t{\n\t\tx >>= a << 1;\n\t\tv[0] = v[1] + 1;\n\t\treturn x;\n\t}\n}\n", ExpandAndCompress);
			HostSession.Run("Assignments.vb", "Class A\n\tFunction M(ByVal x As Integer, ByVal a As Integer, ByVal b As Integer) As Integer\n\t\tx \\= a + b\n\t\tReturn x\n\tEnd Function\nEnd Class\n", ExpandInBasic);
		}
		static void ExpandAndCompress()
		{
			HostSession.SelectAt("x >>= a << 1;");
			Apply("Expand Assignment");
			Assert.Contains("x=x>>(a<<1);", Code);
			HostSession.SelectAt("v[0] = v[1] + 1;");
			Assert.DoesNotContain(Nex.Refactoring.Get("Compress Assignment"), Nex.Refactoring.AvailableRefactorings);
		}
		static void ExpandInBasic()
		{
			HostSession.SelectAt("x \\= a + b");
			Apply("Expand Assignment");
			Assert.Contains("x=x\\(a+b)", Code);
		}
		static void Apply(string name)
		{
			RefactoringProviderBase provider = Nex.Refactoring.Get(name);
			Assert.Contains(provider, Nex.Refactoring.AvailableRefactorings);
			provider.Execute();
		}
		static string Code
		{
			get { return Regex.Replace(HostSession.Document.Buffer.Text, @"\s", ""); }
		}
		static void RewriteEach()
		{
			HostSession.CaretAt("x = a ?");
			Apply("Expand Ternary Expression");
			Assert.Contains("intx;if(a){x=1;}else{x=2;}", Code);
			HostSession.SelectAt("b = b + 1;");
			Apply("Compress Assignment");
			HostSession.SelectAt("b *= 2;");
			Apply("Expand Assignment");
			Assert.Contains("b+=1;b=b*2;", Code);
			HostSession.CaretAt("if (a)\n\t\t\tx = 3");
			Apply("Compress to Ternary Expression");
			Assert.Contains("b=b*2;x=a?3:4;", Code);
			HostSession.CaretAt("lock (o)", 1);
			Apply("Lock to Try/Finally");
			Assert.Contains("\t\tSystem.Threading.Monitor.Enter(o);\n\t\ttry\n\t\t{\n\t\t\tb++;\n\t\t}\n\t\tfinally\n\t\t{\n\t\t\tSystem.Threading.Monitor.Exit(o);\n\t\t}\n", HostSession.Document.Buffer.Text.Replace("\r\n", "\n"));
			HostSession.CaretAt("using (d)", 1);
			Apply("Using to Try/Finally");
			Assert.Contains("\t\ttry\n\t\t{\n\t\t\tb--;\n\t\t}\n\t\tfinally\n\t\t{\n\t\t\tif (d != null)\n\t\t\t{\n\t\t\t\td.Dispose();\n\t\t\t}\n\t\t}\n\t\treturn x + b;", HostSession.Document.Buffer.Text.Replace("\r\n", "\n"));
		}
		// Expanding a ternary that stands in brackets as a later argument replaces that argument, not the first.
		[Fact]
		public void ABracketedTernaryArgumentExpands()
		{
			HostSession.Run("Argument.cs", "class A\n{\n\tvoid F(int a, int b) { }\n\tvoid M(bool c, int a, int b)\n\t{\n\t\tF(1, (c ? a : b));\n\t}\n}\n", ExpandArgument);
		}
		static void ExpandArgument()
		{
			HostSession.CaretAt("c ?");
			Apply("Expand Ternary Expression");
			Assert.Contains("if(c){F(1,a);}else{F(1,b);}", Code);
		}
	}
}
