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
	}
}
