namespace DevExpress.ZenmeRix.Win32
{
  /// <summary>
  /// The character set of a GDI font (LOGFONT.lfCharSet), as the host reports it for an editor font.
  /// </summary>
  public enum CharSet : byte
  {
    Ansi = 0,
    Default = 1,
    Symbol = 2,
    Mac = 77,
    ShiftJis = 128,
    Hangeul = 129,
    Johab = 130,
    GB2312 = 134,
    ChineseBig5 = 136,
    Greek = 161,
    Turkish = 162,
    Vietnamese = 163,
    Hebrew = 177,
    Arabic = 178,
    Baltic = 186,
    Russian = 204,
    Thai = 222,
    EastEurope = 238,
    Oem = 255
  }
}
