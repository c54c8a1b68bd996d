namespace DevExpress.SolriNex.Win32
{
  /// <summary>
  /// The kinds of an OLE picture (IPictureDisp.Type).
  /// </summary>
  public static class Const
  {
    public const short PICTYPE_BITMAP = 1;
    public const short PICTYPE_ICON = 3;
  }
}
