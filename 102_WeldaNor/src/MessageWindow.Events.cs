/*
 * Turns global message logging on or off from the Enable check item, and switches its icon between
 * image 0 for on and image 1 for off.
 */
using DevExpress.ZenmeRix.Controls.XtraBars;

using DevExpress.SolriNex.Diagnostics;

namespace WeldaNor
{
  partial class MessageWindow
  {
    private void chkEnableLogging_CheckedChanged(object sender, ItemClickEventArgs e)
    {
      if (chkEnableLogging.Checked)
      {
        MasterLog.Enable();
        chkEnableLogging.ImageIndex = 0;
      }
      else
      {
        MasterLog.Disable();
        chkEnableLogging.ImageIndex = 1;
      }
    }
  }
}
