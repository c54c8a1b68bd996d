/*
 * Sub-item link that builds its drop-down as a PopupMenuSubMenuBarControl and keeps the control it
 * built, exposed as SubControl.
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
  public class PopupMenuSubItemLink : BarSubItemLink
  {
    private CustomPopupBarControl _Control = null;

    public PopupMenuSubItemLink(BarItemLinkReadOnlyCollection links, BarItem item, object linkedObject) : base(links, item, linkedObject)
    {
    }

    /// <summary>
    /// Each call replaces the stored control with a new one.
    /// </summary>
    protected override CustomPopupBarControl CreateSubBarControl()
    {
      _Control = new PopupMenuSubMenuBarControl(Manager, this);
      return _Control;
    }

    /// <summary>
    /// Null until CreateSubBarControl has run, and afterwards the control from the latest call.
    /// </summary>
    public CustomPopupBarControl SubControl
    {
      get { return _Control; }
    }

  }
}
