/*
 * Removes the border and content indent from a bar control's layout by returning zero sizes, so
 * the PopupMenuSubControl's content has no surrounding margin.
 */
using System.Drawing;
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
  public class PopupMenuSubControlViewInfo : ControlFormViewInfo
  {
    public PopupMenuSubControlViewInfo(BarManager manager, BarDrawParameters pars, PopupMenuSubControl form) : base(manager, pars, form)
    {
    }

    /// <summary>
    /// Size.Empty reserves no border width or height.
    /// </summary>
    protected override Size CalcBorderSize()
    {
      return Size.Empty;
    }

    /// <summary>
    /// Whatever indent kind is asked for, 0 is returned.
    /// </summary>
    protected override int CalcContentIndent(BarIndent indent)
    {
      return 0;
    }

  }

}
