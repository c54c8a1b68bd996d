namespace DevExpress.SolriNex.Win32
{
  /// <summary>
  /// Window message numbers under their Win32 names, for the messages a window answers itself.
  /// </summary>
  public enum WindowMessages
  {
    WM_MOUSEACTIVATE = 0x0021
  }
}
