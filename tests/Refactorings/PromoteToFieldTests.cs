using System.Text.RegularExpressions;
using DevExpress.SolriNex.Core;
using SolriNex.Tests.Core;
using Xunit;
using Assert = Xunit.Assert;
using Nex = DevExpress.SolriNex.Core.SolriNex;

namespace SolriNex.Tests.Refactorings
{
	public class PromoteToFieldTests
	{
		// Widen Scope (promote to field) declares the local as a field where the target picker accepts and writes the
		// field's name and its uses as «MultiLink(count)», a command that the multi-document link engine runs: it
		// writes the name and links it. A local read later keeps its initialization where it stood; one read nowhere
		// takes it into the field (the declaration, found among its own references, was overwritten with the name).
		[Fact]
		public void TheLocalBecomesAField()
		{
			HostSession.Run("PromoteToField.cs", "class A\n{\n\tint M()\n\t{\n\t\tint count = 1;\n\t\treturn count + 1;\n\t}\n\tvoid N()\n\t{\n\t\tint size = 2;\n\t\tM();\n\t}\n}\n", Promote);
		}
		static void Promote()
		{
			HostSession.CaretAt("count =", 1);
			RefactoringProviderBase provider = Nex.Refactoring.Get("Widen Scope (promote to field)");
			Assert.Contains(provider, Nex.Refactoring.AvailableRefactorings);
			provider.Execute();
			Nex.Actions.Get("Target Picker Accept").DoExecute();
			string code = Regex.Replace(HostSession.Document.Buffer.Text, @"\s", "");
			Assert.Contains("privateintcount;", code);
			Assert.Contains("{count=1;returncount+1;}", code);
			HostSession.CaretAt("size =", 1);
			provider.Execute();
			Nex.Actions.Get("Target Picker Accept").DoExecute();
			code = Regex.Replace(HostSession.Document.Buffer.Text, @"\s", "");
			Assert.Contains("privateintsize=2;", code);
			Assert.Contains("voidN(){M();}", code);
		}
	}
}
