using System.Text.RegularExpressions;
using DevExpress.SolriNex.Core;
using SolriNex.Tests.Core;
using Xunit;
using Assert = Xunit.Assert;
using Nex = DevExpress.SolriNex.Core.SolriNex;

namespace SolriNex.Tests.Refactorings
{
	public class StringsTests
	{
		// The string refactorings of Refactor_Strings, each at its place: two literals concatenate into one, a
		// literal splits at the caret, selected text becomes a format item and a literal argument is inlined
		// into its item, an equality test of strings becomes String.Compare, a line break literal becomes
		// Environment.NewLine.
		[Fact]
		public void EachStringRefactoringRewritesItsExpression()
		{
			HostSession.Run("Strings.cs", "class A\n{\n\tstring M(string s, int n)\n\t{\n\t\tstring a = \"ab\" + \"cd\";\n\t\tstring b = \"Hello world\";\n\t\tstring d = \"Count: \" + n;\n\t\tstring f = string.Format(\"{0} items\", \"five\");\n\t\tif (s == \"x\")\n\t\t\treturn b;\n\t\treturn a + d + f + \"\\r\\n\";\n\t}\n}\n", RewriteEach);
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
			HostSession.CaretAt("\"ab\" + ", 5);
			Apply("Concatenate Strings");
			Assert.Contains("stringa=\"abcd\";", Code);
			HostSession.CaretAt("world");
			Apply("Split String");
			Assert.Contains("stringb=\"Hello\"+\"world\";", Code);
			HostSession.SelectAt("Count");
			Apply("Introduce Format Item");
			Assert.Contains("stringd=String.Format(\"{0}:\",\"Count\")+n;", Code);
			HostSession.CaretAt("five", 1);
			Apply("Inline Format Item");
			Assert.Contains("stringf=\"fiveitems\";", Code);
			HostSession.SelectAt("s == \"x\"");
			Apply("Use String.Compare");
			Assert.Contains("if(String.Compare(s,\"x\",false)==0)returnb;", Code);
			HostSession.CaretAt("\"\\r\\n\"", 2);
			Apply("Use Environment.NewLine");
			Assert.Contains("returna+d+f+Environment.NewLine;", Code);
		}

		// A number inlined into its format item is written as its text; a line break in a constant stays, as a constant
		// cannot take Environment.NewLine; a string used between its declaration and the selected appends is not turned into
		// a StringBuilder, which would leave that use without its variable.
		[Fact]
		public void StringRefactoringsKeepTheCodeValid()
		{
			HostSession.Run("Valid.cs", "class A\n{\n\tstring M()\n\t{\n\t\tconst string k = \"\\r\\n\";\n\t\treturn string.Format(\"{0}{1}\", 5, \"a\");\n\t}\n\tstring N(string a)\n\t{\n\t\tstring s = \"\";\n\t\tSystem.Console.WriteLine(s);\n\t\ts += a;\n\t\ts += \"b\";\n\t\treturn s;\n\t}\n}\n", KeepValid);
		}
		static void KeepValid()
		{
			HostSession.CaretAt("{0}{1}", 3);
			Apply("Inline Format Item");
			Assert.Contains("returnstring.Format(\"5{0}\",\"a\");", Code);
			HostSession.CaretAt("\"\\r\\n\"", 2);
			Assert.DoesNotContain(Nex.Refactoring.Get("Use Environment.NewLine"), Nex.Refactoring.AvailableRefactorings);
			HostSession.SelectAt("s += a;\n\t\ts += \"b\";");
			Assert.DoesNotContain(Nex.Refactoring.Get("Use StringBuilder"), Nex.Refactoring.AvailableRefactorings);
		}

		// Use IsNullOrEmpty, with the caret on an if, turns its test of a string for null or empty into one call,
		// and its code provider a test for empty only (which then takes null too); Use StringBuilder, on the selected
		// appends to a string begun empty, builds it in a StringBuilder (qualified by its namespace, which the file does
		// not import).
		[Fact]
		public void NullOrEmptyTestAndAppendsUseTheirHelpers()
		{
			HostSession.Run("IsNullOrEmpty.cs", "class A\n{\n\tbool M(string s)\n\t{\n\t\tif (s == null || s == \"\")\n\t\t\treturn true;\n\t\treturn false;\n\t}\n\tstring N(string a, string b)\n\t{\n\t\tstring s = \"\";\n\t\ts += a;\n\t\ts += b;\n\t\treturn s;\n\t}\n\tbool E(string e)\n\t{\n\t\tif (e.Length == 0)\n\t\t\treturn true;\n\t\treturn false;\n\t}\n}\n", UseHelpers);
		}
		static void UseHelpers()
		{
			HostSession.CaretAt("if (s", 1);
			Apply("Use IsNullOrEmpty");
			Assert.Contains("\t\tif (String.IsNullOrEmpty(s))\n\t\t\treturn true;\n", HostSession.Document.Buffer.Text);
			HostSession.CaretAt("if (e", 1);
			ContentProvider provider = Nex.CodeMod.Get("Use IsNullOrEmpty (cp)");
			Assert.Contains(provider, Nex.CodeMod.AvailableProviders);
			provider.Execute();
			Assert.Contains("\t\tif (String.IsNullOrEmpty(e))\n", HostSession.Document.Buffer.Text);
			HostSession.SelectAt("s += a;\n\t\ts += b;");
			Apply("Use StringBuilder");
			Assert.Contains("stringN(stringa,stringb){System.Text.StringBuildersb=newSystem.Text.StringBuilder();sb.Append(a);sb.Append(b);returnsb.ToString();}", Code);
		}
	}
}
