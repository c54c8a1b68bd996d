using System.Collections.Generic;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;
using Xunit;
using Assert = Xunit.Assert;

namespace SolriNex.Tests.Core
{
	public class TextDocumentTests
	{
		// The core takes the host's open document as a TextDocument over the host's buffer: edits made
		// through it reach the host's text, it reads the edits the host makes, and its file node is parsed
		// again from the edited text.
		[Fact]
		public void EditsReachTheHostsBufferAndTheFileNodeIsParsedAgain()
		{
			HostSession.Run("Sample.cs", "class A\n{\n}\n", EditAndRead);
		}
		static void EditAndRead()
		{
			TextDocument document = DevExpress.SolriNex.Core.SolriNex.Documents.ActiveTextDocument;
			Assert.Equal(new[] { "A" }, TypeNames(document));
			document.InsertText(3, 1, "}\nclass B\n{\n");
			document.SetText(1, 7, 1, 8, "C");
			Assert.Equal("class C\n{\n}\nclass B\n{\n}\n", HostSession.Document.Buffer.Text);
			HostSession.Document.TextDocument.StartPoint.CreateEditPoint().Insert("public ");
			Assert.Equal("public class C", document.GetLine(1));
			Assert.Equal("class B", document.GetText(4, 1, 4, 8));
			Assert.Equal(new[] { "C", "B" }, TypeNames(document));
		}
		static string[] TypeNames(TextDocument document)
		{
			List<string> names = new List<string>();
			foreach (TypeDeclaration type in ((SourceFile)document.FileNode).AllTypes)
				names.Add(type.Name);
			return names.ToArray();
		}
	}
}
