/*
 * Names the Win32 window message numbers that the program handles or sends. Each value is compared
 * with, or sent as, the raw message number, so it must stay equal to the OS's number.
 */
namespace DevExpress.SolriNex.Win32
{
  /// <summary>
  /// Window message numbers, under readable names and (for a few) their Win32 names.
  /// </summary>
  public enum WindowMessage
  {
    WM_CREATE = 0x0001,
    WM_DESTROY = 0x0002,
    WM_NCDESTROY = 0x0082,
    WindowPosChanged = 0x0047,
    Paint = 0x000F,
    WM_CLOSE = 0x0010,
    WM_CANCELMODE = 0x001F,
    SetCursor = 0x0020,
    KeyDown = 0x0100,
    Char = 0x0102,
    SysKeyDown = 0x0104,
    ImeStartComposition = 0x010D,
    ImeEndComposition = 0x010E,
    MouseMove = 0x0200,
    LeftButtonDown = 0x0201,
    LeftButtonUp = 0x0202,
    LeftButtonDoubleClick = 0x0203,
    RightButtonDown = 0x0204,
    RightButtonUp = 0x0205,
    RightButtonDoubleClick = 0x0206,
    MiddleButtonDown = 0x0207,
    MiddleButtonUp = 0x0208,
    MiddleButtonDoubleClick = 0x0209,
    /// <summary>
    /// For the wheel and X-button messages, wParam's high word carries extra data: the wheel delta
    /// or the button number.
    /// </summary>
    MouseWheel = 0x020A,
    XButtonDown = 0x020B,
    XButtonUp = 0x020C,
    XButtonDoubleClick = 0x020D,
    ImeChar = 0x0286,
    MouseHover = 0x02A1,
    MouseLeave = 0x02A3
  }
}
