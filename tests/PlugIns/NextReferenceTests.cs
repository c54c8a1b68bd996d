using SolriNex.Tests.Core;
using Xunit;

namespace SolriNex.Tests.PlugIns
{
	public class NextReferenceTests
	{
		// Next Reference, with the caret on a field's reference, finds the field's references in the project of
		// the solution that holds the file and selects the next one.
		[Fact]
		public void TheNextReferenceIsSelected()
		{
			HostSession.Run("NextRef.cs", "class A\n{\n\tint count;\n\tvoid M()\n\t{\n\t\tcount = 1;\n\t\tcount++;\n\t}\n}\n", MoveToNext);
		}
		static void MoveToNext()
		{
			HostSession.Document.View.SetCaretPos(5, 2);
			DevExpress.SolriNex.Core.SolriNex.Actions.Get("ReferenceNext").DoExecute();
			DevExpress.SolriNex.Core.TextView view = DevExpress.SolriNex.Core.SolriNex.TextViews.Active;
			if (view.Caret.Line != 7 || view.Selection.Text != "count")
				throw new System.Exception("the caret is at " + view.Caret.Line + "," + view.Caret.Offset + ", selected: " + view.Selection.Text);
		}
	}
}
