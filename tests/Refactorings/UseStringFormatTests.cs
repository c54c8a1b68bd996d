using System.Text.RegularExpressions;
using DevExpress.SolriNex.Core;
using SolriNex.Tests.Core;
using Xunit;
using Assert = Xunit.Assert;
using Nex = DevExpress.SolriNex.Core.SolriNex;

namespace SolriNex.Tests.Refactorings
{
	public class UseStringFormatTests
	{
		// Use String.Format turns a selected concatenation of text and values into one format string with an
		// item for each value.
		[Fact]
		public void AConcatenationBecomesAFormatCall()
		{
			HostSession.Run("Format.cs", "class A\n{\n\tstring M(int n)\n\t{\n\t\treturn \"Count: \" + n + \".\";\n\t}\n}\n", UseFormat);
		}
		static void UseFormat()
		{
			HostSession.SelectAt("\"Count: \" + n + \".\"");
			RefactoringProviderBase provider = Nex.Refactoring.Get("Use String.Format");
			Assert.Contains(provider, Nex.Refactoring.AvailableRefactorings);
			provider.Execute();
			Assert.Contains("returnString.Format(\"Count:{0}.\",n);", Regex.Replace(HostSession.Document.Buffer.Text, @"\s", ""));
		}

		// A String.Empty piece takes no argument, so the values after it keep the numbers of their arguments.
		[Fact]
		public void StringEmptyTakesNoFormatItem()
		{
			HostSession.Run("Empty.cs", "class A\n{\n\tstring M(int n, int m)\n\t{\n\t\treturn \"a\" + string.Empty + n + \"b\" + m;\n\t}\n}\n", SkipEmpty);
		}
		static void SkipEmpty()
		{
			HostSession.SelectAt("\"a\" + string.Empty + n + \"b\" + m");
			Nex.Refactoring.Get("Use String.Format").Execute();
			Assert.Contains("returnString.Format(\"a{0}b{1}\",n,m);", Regex.Replace(HostSession.Document.Buffer.Text, @"\s", ""));
		}
	}
}
