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
		// drops its directive. On a type qualified in code (a field, a local, a creation), Introduce Alias (replace all)
		// aliases its namespace in each place, Remove Type Qualifier (remove all) imports it and drops each qualifier.
		[Fact]
		public void AliasesAreIntroducedReplacedAndInlined()
		{
			HostSession.Run("Aliases.cs", "using System;\nusing SB = System.Text.StringBuilder;\nclass A\n{\n\tSystem.Collections.ArrayList f;\n\tSystem.Threading.Thread t;\n\tvoid M()\n\t{\n\t\tSystem.Collections.ArrayList l = new System.Collections.ArrayList();\n\t\tSystem.Threading.Thread u = null;\n\t\tSystem.IO.File.Delete(\"s\");\n\t\tSystem.IO.File.Delete(\"t\");\n\t\tSystem.Text.Encoding.GetEncoding(1);\n\t\tSystem.Text.Encoding.GetEncoding(2);\n\t\tSB b = null;\n\t\tSB d = null;\n\t}\n}\n", Run);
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
				Execute("System.Text.Encoding.GetEncoding(1)", 1, "Introduce Alias", "usingTextAlias=System.Text;classA{System.Collections.ArrayListf;System.Threading.Threadt;voidM(){System.Collections.ArrayListl=newSystem.Collections.ArrayList();System.Threading.Threadu=null;System.IO.File.Delete(\"s\");System.IO.File.Delete(\"t\");TextAlias.Encoding.GetEncoding(1);System.Text.Encoding.GetEncoding(2);");
				Execute("System.IO.File.Delete(\"s", 1, "Introduce Alias (replace all)", "usingTextAlias=System.Text;usingIOAlias=System.IO;classA{System.Collections.ArrayListf;System.Threading.Threadt;voidM(){System.Collections.ArrayListl=newSystem.Collections.ArrayList();System.Threading.Threadu=null;IOAlias.File.Delete(\"s\");IOAlias.File.Delete(\"t\");");
				Execute("SB b", 1, "Replace with Alias", "System.Text.StringBuilderb=null;SBd=null;");
				Execute("SB =", 1, "Inline Alias", "usingSystem;usingTextAlias=System.Text;usingIOAlias=System.IO;classA{");
				Assert.Contains("System.Text.StringBuilderb=null;System.Text.StringBuilderd=null;", Code);
				Execute("System.Collections.ArrayList l", 8, "Introduce Alias (replace all)", "usingCollectionsAlias=System.Collections;classA{CollectionsAlias.ArrayListf;System.Threading.Threadt;voidM(){CollectionsAlias.ArrayListl=newCollectionsAlias.ArrayList();");
				using (RemoveRedundantTypeQualifiersPlugIn remove = new RemoveRedundantTypeQualifiersPlugIn())
				{
					remove.InitializePlugIn();
					Execute("System.Threading.Thread u", 8, "Remove Type Qualifier (remove all)", "Threadt;voidM(){CollectionsAlias.ArrayListl=newCollectionsAlias.ArrayList();Threadu=null;");
					Assert.Contains("usingSystem.Threading;", Code);
					remove.FinalizePlugIn();
				}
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
