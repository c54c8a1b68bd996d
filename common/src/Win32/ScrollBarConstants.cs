namespace DevExpress.SolriNex.Win32
{
  /// <summary>
  /// Which scroll bar a call means (SB_HORZ, SB_VERT).
  /// </summary>
  public enum ScrollBarConstants
  {
    Horizontal = 0,
    Vertical = 1
  }
}
