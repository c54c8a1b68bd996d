/*
 * Tree list layout that moves the client area right by LeftMargin and down by TopMargin after the
 * base layout runs. Column panel, footer and total column width are then matched to the narrower
 * client area so headers line up with the rows.
 */
using System.Drawing;
using DevExpress.ZenmeRix.Controls.XtraTreeList.ViewInfo;
using DevExpress.ZenmeRix.Controls.XtraTreeList;

namespace DevExpress.SolriNex.UserControls {
  public class ViewInfoWithInsideMargins : TreeListViewInfo {
    private int _LeftMargin;
    private int _TopMargin;

    public ViewInfoWithInsideMargins(TreeList aTreeList)
      : base(aTreeList) { }

    protected override void CalcViewRects() {
      base.CalcViewRects();
      Rectangle viewRect = ViewRects.Client;
      // Right and bottom edges stay fixed, so the area shrinks. Example: client (0, 0)-(200, 100)
      // with margins 10 and 5 becomes (10, 5)-(200, 100), 190 wide and 95 high.
      ViewRects.Client = Rectangle.FromLTRB(viewRect.Left + _LeftMargin, viewRect.Top + _TopMargin, viewRect.Right, viewRect.Bottom);
      ViewRects.ClipRectangle = ViewRects.Client;
      ViewRects.ColumnPanel.X = ViewRects.Client.X;
      ViewRects.ColumnPanel.Width = ViewRects.Client.Width;
      ViewRects.Footer.X = ViewRects.Client.X;
      ViewRects.Footer.Width = ViewRects.Client.Width;
      ViewRects.ColumnTotalWidth = ViewRects.Client.Width;
    }

    /// <summary>
    /// Takes effect only when CalcViewRects runs again.
    /// </summary>
    public int LeftMargin {
      get { return _LeftMargin; }
      set { _LeftMargin = value; }
    }

    public int TopMargin {
      get { return _TopMargin; }
      set { _TopMargin = value; }
    }
  }
}
