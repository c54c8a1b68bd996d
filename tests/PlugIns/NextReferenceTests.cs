using SolriNex.Tests.Core;
using Xunit;

namespace SolriNex.Tests.PlugIns
{
	public class NextReferenceTests
	{
		// Next Reference, with the caret on a field's reference, finds the field's references in the project of
		// the solution that holds the file and selects the next one. Virtual Next, on a virtual method, selects the
		// method that overrides it.
		[Fact]
		public void TheNextReferenceAndTheOverrideAreSelected()
		{
			HostSession.Run("NextRef.cs", "class A\n{\n\tint count;\n\tvoid M()\n\t{\n\t\tcount = 1;\n\t\tcount++;\n\t}\n}\nclass Animal\n{\n\tpublic virtual void Move() { }\n}\nclass Dog : Animal\n{\n\tpublic override void Move() { }\n}\n", MoveToNext);
		}
		static void MoveToNext()
		{
			HostSession.Document.View.SetCaretPos(5, 2);
			DevExpress.SolriNex.Core.SolriNex.Actions.Get("ReferenceNext").DoExecute();
			DevExpress.SolriNex.Core.TextView view = DevExpress.SolriNex.Core.SolriNex.TextViews.Active;
			if (view.Caret.Line != 7 || view.Selection.Text != "count")
				throw new System.Exception("the caret is at " + view.Caret.Line + "," + view.Caret.Offset + ", selected: " + view.Selection.Text);
			HostSession.CaretAt("Move", 1);
			DevExpress.SolriNex.Core.SolriNex.Actions.Get("VirtualNext").DoExecute();
			if (view.Caret.Line != 16 || view.Selection.Text != "Move")
				throw new System.Exception("the caret is at " + view.Caret.Line + "," + view.Caret.Offset + ", selected: " + view.Selection.Text);
		}
	}
}
