using SolriNex.Tests.Core;
using Xunit;
using Assert = Xunit.Assert;

namespace SolriNex.Tests.PlugIns
{
	public class SmartPasteEngineTests
	{
		// Smart Paste with no suggestion for the clipboard's text hands on to the IDE's paste, which puts the text at
		// the caret.
		[Fact]
		public void WithNoSuggestionTheIdePastes()
		{
			HostSession.Run("SmartPaste.cs", "class A\n{\n\tvoid M()\n\t{\n\t\tint x = 1;\n\t}\n}\n", Paste);
		}
		static void Paste()
		{
			System.Windows.Forms.Clipboard.SetText("Foo");
			HostSession.CaretAt("1;");
			DevExpress.SolriNex.Core.SolriNex.Command.Execute("SmartPaste");
			Assert.Contains("int x = Foo1;", HostSession.Document.Buffer.Text);
		}
	}
}
