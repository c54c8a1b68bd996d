namespace DevExpress.SolriNex.Win32
{
  /// <summary>
  /// Where in a window a point lies (the low word of WM_SETCURSOR's lParam). The callers only
  /// pass the value on, so no code is named here.
  /// </summary>
  public enum HitTestCode
  {
  }
}
