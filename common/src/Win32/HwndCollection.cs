using System.Collections.ObjectModel;

namespace DevExpress.SolriNex.Win32
{
  /// <summary>
  /// A list of window handles.
  /// </summary>
  public class HwndCollection : Collection<HWND>
  {
  }
}
