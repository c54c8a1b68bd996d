/*
 * Builds a tree list with inside margins in a shown form. It has one parent with one child and one
 * more top-level node. After forcing a layout, the test reads the row view info. It checks that
 * the expanded tree gives rows in display order, that the first row is shifted by the left and top
 * margins, and that the child's data is indented.
 */
using System.Drawing;
using System.Windows.Forms;
using DevExpress.SolriNex.UserControls;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Columns;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;
using DevExpress.ZenmeRix.Controls.XtraTreeList.ViewInfo;
using Xunit;

namespace SolriNex.Tests.Controls
{
    public class TreeListWindowTests
    {
        // The core's tree list with inside margins, in a window under Xvfb: its view info moves the rows in by
        // the margins, and the expanded nodes show as rows in order.
        [Fact]
        public void TreeListWithInsideMarginsShowsItsNodesInsideTheMargins() {
            using(Form form = new Form()) {
                TreeListWithInsideMargins list = new TreeListWithInsideMargins();
                list.Dock = DockStyle.Fill;
                // Hiding the column headers and the indicator leaves the first row at the window's
                // corner, so only the margins move it.
                list.OptionsView.ShowColumns = false;
                list.OptionsView.ShowIndicator = false;
                TreeListColumn name = new TreeListColumn();
                name.FieldName = "Name";
                name.VisibleIndex = 0;
                list.Columns.AddRange(new TreeListColumn[] { name });
                TreeListNode parent = list.AppendNode(new object[] { "Options" }, null);
                list.AppendNode(new object[] { "Editor" }, parent);
                list.AppendNode(new object[] { "Navigation" }, null);
                // Expanding the parent makes "Editor" a visible row between its parent and
                // "Navigation".
                parent.Expanded = true;
                list.LeftMargin = 20;
                list.TopMargin = 10;
                form.Controls.Add(list);
                form.Show();
                // Lets the shown form process its pending messages before the view info is read.
                Application.DoEvents();

                // Recalculates the view info so the margins set above are applied to the row
                // bounds.
                list.LayoutChanged();
                RowInfo[] rows = (RowInfo[])list.ViewInfo.RowsInfo.Rows.ToArray(typeof(RowInfo));
                Assert.Equal(new[] { "Options", "Editor", "Navigation" }, System.Array.ConvertAll(rows, row => row.Node.GetDisplayText(name)));
                Rectangle window = list.ViewInfo.ViewRects.Window;
                // With LeftMargin 20 the row starts 21 pixels right of the window's left edge: one
                // pixel plus the margin. The top works the same way with 10.
                Assert.Equal(window.Left + 1 + 20, rows[0].Bounds.Left);
                Assert.Equal(window.Top + 1 + 10, rows[0].Bounds.Top);
                // The child row's data starts further right than its parent's.
                Assert.True(rows[1].DataBounds.Left > rows[0].DataBounds.Left);
            }
        }
    }
}
