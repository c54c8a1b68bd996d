using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;
using Xunit;
using Assert = Xunit.Assert;
using Nex = DevExpress.SolriNex.Core.SolriNex;

namespace SolriNex.Tests.Core
{
	public class EngineTests
	{
		const string Code = "class A\n{\n\tint x;\n\tvoid M()\n\t{\n\t}\n}\n";

		// The text expansion engine (109) that the loader starts: an expansion is inserted at the point, its
		// text commands run, and the range it takes is given back.
		[Fact]
		public void AnExpansionIsInsertedWhereItIsAsked()
		{
			HostSession.Run("Expansion.cs", Code, ExpandInMethod);
		}
		static void ExpandInMethod()
		{
			TextDocument document = Nex.Documents.ActiveTextDocument;
			SourceRange range = Nex.TextExpansions.Insert(document, new SourcePoint(5, 3), "x = 1;");
			Assert.Equal("\t{x = 1;", document.GetLine(5));
			Assert.Equal(new SourceRange(5, 3, 5, 9), range);
		}

		// The core contexts (089): a context provider answers for the place of the caret.
		[Fact]
		public void TheInMethodContextIsSatisfiedInAMethod()
		{
			HostSession.Run("Contexts.cs", Code, CheckInMethod);
		}
		static void CheckInMethod()
		{
			TextView view = Nex.TextViews.Active;
			view.Caret.MoveTo(6, 2);
			Assert.Equal(ContextResult.Yes, Nex.Context.Satisfied("Editor\\Code\\InMethod"));
		}
	}
}
