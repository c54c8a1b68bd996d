using SolriNex.Tests.Core;
using Xunit;
using Assert = Xunit.Assert;

namespace SolriNex.Tests.PlugIns
{
	public class AdvancedSelectionsTests
	{
		// Selection Expand widens the selection from the call at the caret to its statement; Selection Reduce
		// brings the call back.
		[Fact]
		public void ExpandWidensToTheStatementAndReduceNarrowsBack()
		{
			HostSession.Run("Selections.cs", "class A\n{\n\tvoid M()\n\t{\n\t\tint x = Foo(1, 2);\n\t}\n\tint Foo(int a, int b) { return a; }\n}\n", ExpandAndReduce);
		}
		static void ExpandAndReduce()
		{
			HostSession.Document.View.SetSelection(4, 10, 4, 10);
			DevExpress.SolriNex.Core.SolriNex.Command.Execute("SelectionExpand");
			Assert.Equal("Foo(1, 2)", DevExpress.SolriNex.Core.SolriNex.Selection.Text);
			DevExpress.SolriNex.Core.SolriNex.Command.Execute("SelectionExpand");
			Assert.Equal("int x = Foo(1, 2);", DevExpress.SolriNex.Core.SolriNex.Selection.Text);
			DevExpress.SolriNex.Core.SolriNex.Command.Execute("SelectionReduce");
			Assert.Equal("Foo(1, 2)", DevExpress.SolriNex.Core.SolriNex.Selection.Text);
		}
	}
}
