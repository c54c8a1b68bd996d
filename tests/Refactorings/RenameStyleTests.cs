using System.IO;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;
using SolriNex.Tests.Core;
using Xunit;
using Assert = Xunit.Assert;
using Nex = DevExpress.SolriNex.Core.SolriNex;

namespace SolriNex.Tests.Refactorings
{
	public class RenameStyleTests
	{
		// On a class rule of the page's style block, Rename Style (in project files) selects the class name and links
		// the class attributes that name it; a style sheet the page links from outside its project brings Rename
		// Style (in all referenced files).
		[Fact]
		public void AStyleIsLinkedWithItsReferences()
		{
			HostSession.Run("Styled.aspx", "<html>\n<head>\n<link href=\"../Outside.css\" rel=\"stylesheet\" type=\"text/css\" />\n<style type=\"text/css\">\n.note { color: red }\n</style>\n</head>\n<body>\n<div class=\"note\">Hi</div>\n</body>\n</html>\n", Rename);
		}
		static void Rename()
		{
			string outside = Path.Combine(Path.GetTempPath(), "Outside.css");
			File.WriteAllText(outside, ".note { color: blue }\n");
			HostSession.CaretAt(".note", 2);
			RefactoringProviderBase all = Nex.Refactoring.Get("Rename Style (in all referenced files)");
			Assert.Contains(all, Nex.Refactoring.AvailableRefactorings);
			RefactoringProviderBase provider = Nex.Refactoring.Get("Rename Style (in project files)");
			Assert.Contains(provider, Nex.Refactoring.AvailableRefactorings);
			((ISmartTagItem)((ContentProvider)provider).GetSubMenuItem("Qualified")).Execute();
			Assert.Equal("note", Nex.Selection.Text);
			Assert.NotEmpty(Nex.LinkedIdentifiers.Find(Nex.Documents.ActiveTextDocument, new SourceRange(9, 13, 9, 17)));
		}
	}
}
