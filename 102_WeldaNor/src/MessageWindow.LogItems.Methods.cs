/*
 * Finds the deepest last node by following each level's last node downward, so auto-scroll lands
 * on the bottom row.
 */
using System.Windows.Forms;
using DevExpress.SolriNex.Diagnostics;
using DevExpress.ZenmeRix.Controls.XtraTreeList;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;

namespace WeldaNor
{
  partial class MessageWindow
  {
    #region GetLastNode
    private TreeListNode GetLastNode(TreeListNodes nodes)
    {
      // Returns null for a null or empty collection.
      if (nodes == null)
        return null;

      TreeListNode lastNode = nodes.LastNode;
      if (lastNode == null)
        return null;

      if (lastNode.HasChildren)
        return GetLastNode(lastNode.Nodes);

      return lastNode;
    }
    #endregion
  }
}
