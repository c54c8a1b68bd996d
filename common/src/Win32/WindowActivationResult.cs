namespace DevExpress.SolriNex.Win32
{
  /// <summary>
  /// The answers to WM_MOUSEACTIVATE; MA_NOACTIVATE lets a click through without activating the
  /// window.
  /// </summary>
  public enum WindowActivationResult
  {
    MA_NOACTIVATE = 3
  }
}
