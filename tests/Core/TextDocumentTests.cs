using System.IO;
using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;
using IdeStandIn;
using Microsoft.Win32;
using Xunit;
using Assert = Xunit.Assert;

namespace SolriNex.Tests.Core
{
	public class TextDocumentTests
	{
		// The core takes the host's open document as a TextDocument over the host's buffer: edits made
		// through it reach the host's text, and the file node is parsed again from the edited text.
		[Fact]
		public void EditsReachTheHostsBufferAndTheFileNodeFollows()
		{
			string path = Path.Combine(Path.GetTempPath(), "TextDocumentTests", "Sample.cs");
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllText(path, "class A\n{\n}\n");
			string root = new ZenmeRixPaths().RegistryRoot;
			using (RegistryKey key = Registry.CurrentUser.CreateSubKey(root))
				key.SetValue("InstallFolder", Path.GetFullPath(Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "../../../core/bin/Debug")));
			DteObject dte = new DteObject();
			DocumentObject hostDocument = Program.Open(dte, new[] { path });
			AddInObject addIn = Program.Connect(dte, Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "DevExpress.SolriNex.Shell.dll"), "SolriNex");
			try
			{
				TextDocument document = DevExpress.SolriNex.Core.SolriNex.Documents.ActiveTextDocument;
				document.InsertText(3, 1, "}\nclass B\n{\n");
				document.DeleteText(1, 7, 1, 8);
				Assert.Equal("class \n{\n}\nclass B\n{\n}\n", hostDocument.Buffer.Text);
				hostDocument.TextDocument.StartPoint.CreateEditPoint().Insert("public ");
				Assert.Equal("public class ", document.GetLine(1));
				Assert.Equal("class B", document.GetText(4, 1, 4, 8));
			}
			finally
			{
				Program.Disconnect(dte, addIn);
				using (RegistryKey key = Registry.CurrentUser.CreateSubKey(root))
					key.DeleteValue("InstallFolder", false);
			}
		}
	}
}
