using SolriNex.Tests.Core;
using Xunit;
using Assert = Xunit.Assert;
using Nex = DevExpress.SolriNex.Core.SolriNex;

namespace SolriNex.Tests.Refactorings
{
	public class DeclarationsTests
	{
		// Move Declaration Near Reference moves a declaration down to the statement that first uses the local, that
		// statement keeping its indent.
		[Fact]
		public void ADeclarationMovesToItsFirstUse()
		{
			HostSession.Run("Declarations.cs", "class A\n{\n\tvoid M()\n\t{\n\t\tint x;\n\t\tM();\n\t\tx = 1;\n\t}\n}\n", MoveNearReference);
		}
		static void MoveNearReference()
		{
			Run("Move Declaration Near Reference", "x;");
			Assert.Contains("\t\tM();\n\t\tint x;\n\t\tx = 1;\n", HostSession.Document.Buffer.Text.Replace("\r\n", "\n"));
		}
		// Split Initialization from Declaration leaves the local declared and assigns its value below; Move
		// Initialization to Declaration joins them back into one declaration.
		[Fact]
		public void AnInitializationSplitsAndJoins()
		{
			HostSession.Run("DeclarationsSplit.cs", "class A\n{\n\tvoid M()\n\t{\n\t\tint x = 5;\n\t\tM();\n\t}\n}\n", SplitAndJoin);
		}
		static void SplitAndJoin()
		{
			Run("Split Initialization from Declaration", "x =");
			Assert.Contains("\t\tint x;\n\t\tx = 5;\n\t\tM();\n", HostSession.Document.Buffer.Text.Replace("\r\n", "\n"));
			Run("Move Initialization to Declaration", "x;");
			Assert.Contains("\t{\n\t\tint x = 5;\n\t\tM();\n", HostSession.Document.Buffer.Text.Replace("\r\n", "\n"));
		}
		// On a field, Split Initialization from Declaration assigns its value in each constructor.
		[Fact]
		public void AFieldsInitializationGoesToEachConstructor()
		{
			HostSession.Run("DeclarationsField.cs", "class A\n{\n\tint x = 5;\n\tA()\n\t{\n\t}\n\tA(int y)\n\t{\n\t}\n}\n", SplitField);
		}
		static void SplitField()
		{
			Run("Split Initialization from Declaration", "x =");
			Assert.Contains("\tA()\n\t{\n\t\tx = 5;\n\t}\n\tA(int y)\n\t{\n\t\tx = 5;\n\t}\n", HostSession.Document.Buffer.Text.Replace("\r\n", "\n"));
		}
		static void Run(string name, string at)
		{
			HostSession.CaretAt(at);
			DevExpress.SolriNex.Core.RefactoringProviderBase provider = Nex.Refactoring.Get(name);
			Assert.Contains(provider, Nex.Refactoring.AvailableRefactorings);
			provider.Execute();
		}
	}
}
