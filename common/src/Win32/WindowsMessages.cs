namespace DevExpress.SolriNex.Win32
{
  /// <summary>
  /// Window message numbers under their Win32 names, as numbers to compare with a Message's Msg.
  /// </summary>
  public static class WindowsMessages
  {
    public const int WM_SIZE = 0x0005;
    public const int WM_PAINT = (int)WindowMessage.Paint;
    public const int WM_SETCURSOR = (int)WindowMessage.SetCursor;
    public const int WM_NCDESTROY = (int)WindowMessage.WM_NCDESTROY;
    public const int WM_HSCROLL = 0x0114;
    public const int WM_VSCROLL = 0x0115;
    public const int WM_MOUSEMOVE = (int)WindowMessage.MouseMove;
    public const int WM_LBUTTONDOWN = (int)WindowMessage.LeftButtonDown;
    public const int WM_RBUTTONDOWN = (int)WindowMessage.RightButtonDown;
    public const int WM_MOUSEHOVER = (int)WindowMessage.MouseHover;
    public const int WM_MOUSELEAVE = (int)WindowMessage.MouseLeave;
  }
}
