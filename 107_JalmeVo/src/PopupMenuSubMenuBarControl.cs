/*
 * Sub-menu bar control that adds no behaviour of its own. It only passes the bar manager and
 * container link to SubMenuBarControl, and PopupMenuSubItemLink creates it as the drop-down for
 * its sub-items.
 */
using System.Windows.Forms;
using DevExpress.ZenmeRix.Win32;
using DevExpress.ZenmeRix.PlugInCore;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.ZenmeRix.Controls;
using DevExpress.ZenmeRix.Controls.Utils;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using DevExpress.ZenmeRix.Controls.XtraEditors.Controls;
using DevExpress.ZenmeRix.Controls.XtraEditors.Registrator;
using DevExpress.ZenmeRix.Controls.XtraEditors.ViewInfo;
using DevExpress.ZenmeRix.Controls.XtraBars;
using DevExpress.ZenmeRix.Controls.XtraBars.Forms;
using DevExpress.ZenmeRix.Controls.XtraBars.Controls;
using DevExpress.ZenmeRix.Controls.XtraBars.ViewInfo;
using DevExpress.SolriNex.Core;

namespace JalmeVo
{
  public class PopupMenuSubMenuBarControl : SubMenuBarControl
  {
    public PopupMenuSubMenuBarControl(BarManager barManager, BarCustomContainerItemLink containerLink) : base(barManager, containerLink)
    {
    }
  }

}
