/*
 * Handlers for the three data-view menu items, which share one check group. One hides the panel;
 * the other two dock the panel and its splitter to the bottom or the right, then refill it from
 * the focused log node.
 */
using System.Windows.Forms;
using DevExpress.ZenmeRix.Controls.XtraBars;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;

namespace WeldaNor
{
  partial class MessageWindow
  {
    private void cmdDataViewDontDisplay_DownChanged(object sender, ItemClickEventArgs e)
    {
      _DisplayDataView = false;
      HideDataView();
    }

    private void cmdDataViewOnBottom_DownChanged(object sender, ItemClickEventArgs e)
    {
      SuspendLayout();
      try
      {
        // Switching from the right turns the panel's old width into its new height, so the size
        // the user dragged carries over. From any other state the height is left as it is.
        int lastHeight = pnlDataView.Width;
        pnlDataView.Dock = DockStyle.Bottom;
        split.Dock = DockStyle.Bottom;
        split.Height = 4;
        if (_LastDataViewDock == DockSide.OnRight)
          pnlDataView.Height = lastHeight;

      }
      finally
      {
        ResumeLayout(true);
      }

      _LastDataViewDock = DockSide.OnBottom;
      _DisplayDataView = true;
      // UpdateData shows the panel only if the focused node has data, so picking a side can still
      // leave it hidden.
      UpdateData(tlLogItems.FocusedNode);
    }

    private void cmdDataViewOnRight_DownChanged(object sender, ItemClickEventArgs e)
    {
      SuspendLayout();
      try
      {
        int lastWidth = pnlDataView.Height;
        pnlDataView.Dock = DockStyle.Right;
        split.Dock = DockStyle.Right;
        split.Width = 4;
        if (_LastDataViewDock == DockSide.OnBottom)
          pnlDataView.Width = lastWidth;
      }
      finally
      {
        ResumeLayout(true);
      }

      _LastDataViewDock = DockSide.OnRight;
      _DisplayDataView = true;
      UpdateData(tlLogItems.FocusedNode);
    }
  }
}
