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
		// flattened) inverts the condition into a guard that returns, and the if's statements follow it.
		[Fact]
		public void AClosingIfBecomesAGuard()
		{
			HostSession.Run("Flatten.cs", "class A\n{\n\tvoid M(bool a)\n\t{\n\t\tif (a)\n\t\t{\n\t\t\tM(a);\n\t\t}\n\t}\n}\n", Flatten);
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
		}
	}
}
