using SolriNex.Tests.Core;
using Xunit;
using Assert = Xunit.Assert;

namespace SolriNex.Tests.PlugIns
{
	public class AdvancedSelectionsTests
	{
		// Selection Expand widens the selection from the call at the caret to its statement; Selection Reduce
		// brings the call back. Paste Replace puts the clipboard's text in place of the word at the caret.
		[Fact]
		public void ExpandWidensToTheStatementReduceNarrowsBackPasteReplaceReplacesTheWord()
		{
			HostSession.Run("Selections.cs", "class A\n{\n\tint radius;\n\tvoid M()\n\t{\n\t\tint x = Foo(1, 2);\n\t\tx = Foo(radius, x);\n\t}\n\tint Foo(int a, int b) { return a; }\n}\n", ExpandAndReduce);
		}
		static void ExpandAndReduce()
		{
			HostSession.CaretAt("Foo(1", 1);
			DevExpress.SolriNex.Core.SolriNex.Command.Execute("SelectionExpand");
			Assert.Equal("Foo(1, 2)", DevExpress.SolriNex.Core.SolriNex.Selection.Text);
			DevExpress.SolriNex.Core.SolriNex.Command.Execute("SelectionExpand");
			Assert.Equal("int x = Foo(1, 2);", DevExpress.SolriNex.Core.SolriNex.Selection.Text);
			DevExpress.SolriNex.Core.SolriNex.Command.Execute("SelectionReduce");
			Assert.Equal("Foo(1, 2)", DevExpress.SolriNex.Core.SolriNex.Selection.Text);

			System.Windows.Forms.Clipboard.SetText("diameter");
			HostSession.CaretAt("radius, x", 2);
			DevExpress.SolriNex.Core.SolriNex.Actions.Get("PasteReplaceWord").DoExecute();
			Assert.Contains("\t\tx = Foo(diameter, x);\n", HostSession.Document.Buffer.Text);
		}
	}
}
