/*
 * Tree list that reserves an empty strip at its left and top edges. It installs a
 * ViewInfoWithInsideMargins, which moves the client area by the margins when rects are laid out,
 * and its background paint fills those strips with the window color.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.ZenmeRix.Controls.Utils;
using DevExpress.ZenmeRix.Controls.XtraTreeList;
using DevExpress.ZenmeRix.Controls.XtraTreeList.ViewInfo;

namespace DevExpress.SolriNex.UserControls {
  [ToolboxItem(false)]
  public class TreeListWithInsideMargins : TreeList {
    protected ViewInfoWithInsideMargins _ViewInfo;

    public TreeListWithInsideMargins()
      : base() { }

    /// <summary>
    /// The only place _ViewInfo is set, so LeftMargin and TopMargin need this to have run.
    /// </summary>
    protected override TreeListViewInfo CreateViewInfo() {
      _ViewInfo = new ViewInfoWithInsideMargins(this);
      return _ViewInfo;
    }

    protected override void OnPaintBackground(PaintEventArgs pevent) {
      base.OnPaintBackground(pevent);
      Brush brsh = new SolidBrush(SystemColors.Window);
      if (LeftMargin > 0) {
        // The strips start at (1, 1) and stop one pixel short of the window's height or width.
        pevent.Graphics.FillRectangle(brsh, 1, 1, LeftMargin, _ViewInfo.ViewRects.Window.Height - 1);
      }
      if (TopMargin > 0) {
        pevent.Graphics.FillRectangle(brsh, 1, 1, _ViewInfo.ViewRects.Window.Width - 1, TopMargin);
      }
    }

    /// <summary>
    /// Only stores the value on the view info; it shows in the layout the next time the view rects
    /// are calculated.
    /// </summary>
    public int LeftMargin {
      get { return _ViewInfo.LeftMargin; }
      set { _ViewInfo.LeftMargin = value; }
    }

    public int TopMargin {
      get { return _ViewInfo.TopMargin; }
      set { _ViewInfo.TopMargin = value; }
    }


  }
}
