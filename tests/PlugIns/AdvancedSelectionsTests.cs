using SolriNex.Tests.Core;
using Xunit;
using Assert = Xunit.Assert;

namespace SolriNex.Tests.PlugIns
{
	public class AdvancedSelectionsTests
	{
		// Selection Expand widens the selection from the call at the caret to its statement; Selection Reduce
		// brings the call back. Paste Replace puts the clipboard's text in place of the word at the caret. With
		// nothing selected, the IDE's Copy and Cut take the block at the caret (Smart Copy, Smart Cut).
		[Fact]
		public void ExpandReducePasteReplaceSmartCopyAndSmartCut()
		{
			HostSession.Run("Selections.cs", "class A\n{\n\tint radius;\n\tvoid M()\n\t{\n\t\tint x = Foo(1, 2);\n\t\tx = Foo(radius, x);\n\t\tif (x > 0)\n\t\t\tx--;\n\t}\n\tint Foo(int a, int b) { return a; }\n}\n", SelectCopyAndCut);
		}
		static void SelectCopyAndCut()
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

			HostSession.CaretAt("if (x");
			DevExpress.SolriNex.Core.SolriNex.Command.Execute("Edit.Copy");
			Assert.Contains("if (x > 0)\n\t\t\tx--;", System.Windows.Forms.Clipboard.GetText());
			Assert.Contains("if (x > 0)", HostSession.Document.Buffer.Text);
			System.Windows.Forms.Clipboard.Clear();
			HostSession.CaretAt("if (x");
			DevExpress.SolriNex.Core.SolriNex.Command.Execute("Edit.Cut");
			Assert.Contains("if (x > 0)\n\t\t\tx--;", System.Windows.Forms.Clipboard.GetText());
			Assert.DoesNotContain("x--", HostSession.Document.Buffer.Text);
		}
	}
}
