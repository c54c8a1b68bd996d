/*
 * Timer tick that does the deferred auto-scroll. It stops itself, so it fires once per restart,
 * then focuses and reveals the deepest last node if auto scroll is still on.
 */
using System;
using DevExpress.ZenmeRix.Controls.XtraBars;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;

namespace WeldaNor
{
  partial class MessageWindow
  {
    #region tmrAutoScroll_Tick
    private void tmrAutoScroll_Tick(object sender, EventArgs e)
    {
      tmrAutoScroll.Enabled = false;

      if (!cmdAutoScroll.Down)
        return;

      if (tlLogItems.Nodes.Count == 0)
        return;

      TreeListNode lastNode = GetLastNode(tlLogItems.Nodes);
      if (lastNode == null)
        return;

      tlLogItems.FocusedNode = lastNode;
      tlLogItems.MakeNodeVisible(lastNode);
    }
    #endregion
  }
}
