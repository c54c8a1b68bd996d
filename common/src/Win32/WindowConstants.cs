/*
 * Names the Win32 values that native calls elsewhere pass: special window handles, GetWindow
 * relationships, window field offsets, and the flags for RedrawWindow, SetWindowPos and
 * TrackPopupMenu, plus locale lookups. The values go straight to the OS, so each must equal its
 * number in the Windows headers.
 */
using System;

namespace DevExpress.SolriNex.Win32
{
  /// <summary>
  /// Special window handles and window class styles.
  /// </summary>
  public static class Constants
  {
    public static readonly HWND HWND_TOP = new HWND(IntPtr.Zero);
    /// <summary>
    /// HWND_TOPMOST is the handle value -1, which SetWindowPos takes as its insert-after argument
    /// to place a window above all non-topmost windows.
    /// </summary>
    public static readonly HWND HWND_TOPMOST = new HWND(new IntPtr(-1));
    public const int CS_DROPSHADOW = 0x00020000;
  }

  public enum WindowRelationship
  {
    First = 0,
    Last = 1,
    Next = 2,
    /// <summary>
    /// GW_HWNDNEXT and GW_CHILD carry the same numbers as Next and Child, so code may use either
    /// name.
    /// </summary>
    GW_HWNDNEXT = Next,
    Previous = 3,
    Owner = 4,
    Child = 5,
    GW_CHILD = Child
  }

  public enum WindowFieldOffset
  {
    GWL_STYLE = -16,
    Parent = -8
  }

  [Flags]
  public enum RedrawWindowFlags
  {
    Invalidate = 0x0001,
    InternalPaint = 0x0002,
    Erase = 0x0004,
    Validate = 0x0008,
    NoInternalPaint = 0x0010,
    NoErase = 0x0020,
    NoChildren = 0x0040,
    AllChildren = 0x0080,
    UpdateNow = 0x0100,
    EraseNow = 0x0200,
    Frame = 0x0400,
    NoFrame = 0x0800
  }

  [Flags]
  public enum WindowPosFlags
  {
    SWP_NOSIZE = 0x0001,
    SWP_NOMOVE = 0x0002,
    SWP_NOZORDER = 0x0004,
    SWP_NOACTIVATE = 0x0010,
    SWP_SHOWWINDOW = 0x0040,
    SWP_HIDEWINDOW = 0x0080
  }

  [Flags]
  public enum TrackPopupMenuConstants
  {
    Vertical = 0x0040,
    ReturnCmd = 0x0100
  }

  public enum LocaleInformation
  {
    DefaultAnsiCodePage = 0x1004
  }

  public enum NlsSortingMethod
  {
    Default = 0
  }
}
