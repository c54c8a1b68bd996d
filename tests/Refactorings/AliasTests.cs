using DevExpress.SolriNex.Core;
using Refactor_OptimizeUsings;
using SolriNex.Tests.Core;
using Xunit;
using Assert = Xunit.Assert;
using Nex = DevExpress.SolriNex.Core.SolriNex;
using static SolriNex.Tests.Refactorings.CodeProviderJobs;

namespace SolriNex.Tests.Refactorings
{
	public class AliasTests
	{
		// 178's alias refactorings: Introduce Alias puts an alias of the qualifier's namespace after the using
		// directives and in the qualifier's place (replace all: in each place of the file), Replace with Alias writes
		// a type alias's target in the alias's place, Inline Alias writes the target in each place of the alias and
		// drops its directive.
		[Fact]
		public void AliasesAreIntroducedReplacedAndInlined()
		{
			HostSession.Run("Aliases.cs", "using System;\nusing SB = System.Text.StringBuilder;\nclass A\n{\n\tvoid M()\n\t{\n\t\tSystem.IO.File.Delete(\"s\");\n\t\tSystem.IO.File.Delete(\"t\");\n\t\tSystem.Text.Encoding.GetEncoding(1);\n\t\tSystem.Text.Encoding.GetEncoding(2);\n\t\tSB b = null;\n\t\tSB d = null;\n\t}\n}\n", Run);
		}
		static void Run()
		{
			using (IntroduceAliasPlugIn introduce = new IntroduceAliasPlugIn())
			using (ReplaceWithAliasPlugIn replace = new ReplaceWithAliasPlugIn())
			using (InlineAliasPlugIn inline = new InlineAliasPlugIn())
			{
				introduce.InitializePlugIn();
				replace.InitializePlugIn();
				inline.InitializePlugIn();
				Execute("System.Text.Encoding.GetEncoding(1)", 1, "Introduce Alias", "usingTextAlias=System.Text;classA{voidM(){System.IO.File.Delete(\"s\");System.IO.File.Delete(\"t\");TextAlias.Encoding.GetEncoding(1);System.Text.Encoding.GetEncoding(2);");
				Execute("System.IO.File.Delete(\"s", 1, "Introduce Alias (replace all)", "usingTextAlias=System.Text;usingIOAlias=System.IO;classA{voidM(){IOAlias.File.Delete(\"s\");IOAlias.File.Delete(\"t\");");
				Execute("SB b", 1, "Replace with Alias", "System.Text.StringBuilderb=null;SBd=null;");
				Execute("SB =", 1, "Inline Alias", "usingSystem;usingTextAlias=System.Text;usingIOAlias=System.IO;classA{");
				Assert.Contains("System.Text.StringBuilderb=null;System.Text.StringBuilderd=null;", Code);
				inline.FinalizePlugIn();
				replace.FinalizePlugIn();
				introduce.FinalizePlugIn();
			}
		}
		static void Execute(string caretAt, int offset, string name, string expected)
		{
			HostSession.CaretAt(caretAt, offset);
			RefactoringProviderBase provider = Nex.Refactoring.Get(name);
			Assert.Contains(provider, Nex.Refactoring.AvailableRefactorings);
			provider.Execute();
			Assert.Contains(expected, Code);
		}
	}
}
