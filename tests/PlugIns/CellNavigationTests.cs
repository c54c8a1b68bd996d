using CR_TableSizeUI;
using SolriNex.Tests.Core;
using Xunit;
using Assert = Xunit.Assert;

namespace SolriNex.Tests.PlugIns
{
	public class CellNavigationTests
	{
		// Table navigation goes from the cell at the caret to the next cell of its row, selects what the cell holds
		// and shows where it stands in the table.
		[Fact]
		public void TheNextCellOfTheRowIsSelected()
		{
			HostSession.Run("Table.html", "<table>\n<tr><td>a</td><td>bc</td></tr>\n</table>\n", MoveToNextCell);
		}
		static void MoveToNextCell()
		{
			using (TableSizeUIPlugIn plugIn = new TableSizeUIPlugIn())
			{
				plugIn.InitializePlugIn();
				HostSession.Document.View.SetSelection(1, 8, 1, 8);
				DevExpress.SolriNex.Core.SolriNex.Actions.Get("TableCellNext").DoExecute();
				Assert.Equal("bc", DevExpress.SolriNex.Core.SolriNex.TextViews.Active.Selection.Text);
				Assert.True(CellNavigation.CellToolTipIsUp);
				CellNavigation.CloseCellToolTip();
				plugIn.FinalizePlugIn();
			}
		}
	}
}
