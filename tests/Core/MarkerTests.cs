using DevExpress.SolriNex.Core;
using Xunit;
using Assert = Xunit.Assert;

namespace SolriNex.Tests.Core
{
	public class MarkerTests
	{
		// The marker engine that the loader starts: a marker dropped in a document follows the edits made
		// above it, and collecting it brings the caret back to it.
		[Fact]
		public void ACollectedMarkerBringsTheCaretBackWhereItWasDropped()
		{
			HostSession.Run("Markers.cs", "class A\n{\n\tint x;\n}\n", DropEditAndCollect);
		}
		static void DropEditAndCollect()
		{
			TextDocument document = DevExpress.SolriNex.Core.SolriNex.Documents.ActiveTextDocument;
			DevExpress.SolriNex.Core.SolriNex.Markers.Drop(document, 3, 2, MarkerStyle.Standard, 0, false, false);
			Assert.Equal(1, DevExpress.SolriNex.Core.SolriNex.Markers.Count);
			document.InsertText(1, 1, "// comment\n");
			TextView view = DevExpress.SolriNex.Core.SolriNex.TextViews.Active;
			view.Caret.MoveTo(1, 1);
			DevExpress.SolriNex.Core.SolriNex.Markers.Collect();
			Assert.Equal(4, view.Caret.Line);
			Assert.Equal(2, view.Caret.Offset);
			Assert.Equal(0, DevExpress.SolriNex.Core.SolriNex.Markers.Count);
		}
	}
}
