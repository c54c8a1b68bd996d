using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace DevExpress.SolriNex.Shell
{
  /// <summary>
  /// The control of a plug-in's tool window in the host: the core has the host create it by its
  /// class name in the Shell's assembly (CreateToolWindow2) and docks the plug-in's control in it.
  /// </summary>
  [ComVisible(true)]
  public class ToolWindowShim : UserControl
  {
  }
}
