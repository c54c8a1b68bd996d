using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;
using Microsoft.VisualStudio.OLE.Interop;
using SolriNex.Tests.Core;
using Xunit;
using Assert = Xunit.Assert;

namespace SolriNex.Tests.PlugIns
{
	public class TextFieldEngineTests
	{
		// The text field engine's Field command, expanded in a document, makes a text field there; the
		// host's undo takes it out again.
		[Fact]
		public void FieldCommandMakesAFieldThatUndoTakesOut()
		{
			HostSession.Run("TextFields.cs", "class A\n{\n}\n", ExpandField);
		}
		static void ExpandField()
		{
			TextDocument document = DevExpress.SolriNex.Core.SolriNex.Documents.ActiveTextDocument;
			document.ExpandText(new SourcePoint(2, 2), "«Field(Name)»");
			Assert.Equal(1, document.TextFields.Count);
			Assert.Equal("Name", document.GetText(document.TextFields[0].Range));
			((IOleUndoManager)document.UndoManager).UndoTo(null);
			Assert.Equal(0, document.TextFields.Count);
		}
	}
}
