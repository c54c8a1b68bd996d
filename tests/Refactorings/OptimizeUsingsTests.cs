using System.Text.RegularExpressions;
using DevExpress.SolriNex.Core;
using Refactor_OptimizeUsings;
using SolriNex.Tests.Core;
using Xunit;
using Assert = Xunit.Assert;
using Nex = DevExpress.SolriNex.Core.SolriNex;

namespace SolriNex.Tests.Refactorings
{
	public class OptimizeUsingsTests
	{
		// Sort Namespace References orders the file's using directives by name; Optimize Namespace References removes
		// those whose namespace no type of the file comes from (told that the solution's parse has ended).
		[Fact]
		public void TheNamespaceReferencesAreSorted()
		{
			HostSession.Run("SortUsings.cs", "using System.Text;\nusing System.IO;\nusing System;\nclass A\n{\n\tStringBuilder b;\n\tIntPtr p;\n}\n", Sort);
		}
		static void Sort()
		{
			using (OptimizeReferencesPlugIn plugIn = new OptimizeReferencesPlugIn())
			{
				plugIn.InitializePlugIn();
				HostSession.CaretAt("using System.Text;", 2);
				RefactoringProviderBase provider = Nex.Refactoring.Get("Sort Namespace References");
				Assert.Contains(provider, Nex.Refactoring.AvailableRefactorings);
				provider.Execute();
				Assert.StartsWith("usingSystem;usingSystem.IO;usingSystem.Text;classA", Regex.Replace(HostSession.Document.Buffer.Text, @"\s|«[^»]*»", ""));
				EventNexus.OnSolutionParsed();
				HostSession.CaretAt("using System.Text;", 2);
				provider = Nex.Refactoring.Get("Optimize Namespace References");
				Assert.Contains(provider, Nex.Refactoring.AvailableRefactorings);
				provider.Execute();
				Assert.StartsWith("usingSystem;usingSystem.Text;classA", Regex.Replace(HostSession.Document.Buffer.Text, @"\s|«[^»]*»", ""));
				plugIn.FinalizePlugIn();
			}
		}
	}
}
