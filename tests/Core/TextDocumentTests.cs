using DevExpress.SolriNex.Core;
using Xunit;
using Assert = Xunit.Assert;

namespace SolriNex.Tests.Core
{
	public class TextDocumentTests
	{
		// The core takes the host's open document as a TextDocument over the host's buffer: edits made
		// through it reach the host's text, and it reads the edits the host makes.
		[Fact]
		public void EditsReachTheHostsBufferAndTheHostsEditsAreRead()
		{
			HostSession.Run("Sample.cs", "class A\n{\n}\n", EditAndRead);
		}
		static void EditAndRead()
		{
			TextDocument document = DevExpress.SolriNex.Core.SolriNex.Documents.ActiveTextDocument;
			document.InsertText(3, 1, "}\nclass B\n{\n");
			document.DeleteText(1, 7, 1, 8);
			Assert.Equal("class \n{\n}\nclass B\n{\n}\n", HostSession.Document.Buffer.Text);
			HostSession.Document.TextDocument.StartPoint.CreateEditPoint().Insert("public ");
			Assert.Equal("public class ", document.GetLine(1));
			Assert.Equal("class B", document.GetText(4, 1, 4, 8));
		}
	}
}
