using System;
using System.Runtime.InteropServices;

namespace DevExpress.SolriNex.Win32
{
  /// <summary>
  /// The request for WM_MOUSEHOVER and WM_MOUSELEAVE on a window (TrackMouseEvent).
  /// </summary>
  [StructLayout(LayoutKind.Sequential)]
  public struct TRACKMOUSEEVENT
  {
    const uint TME_HOVER = 0x00000001;
    const uint TME_LEAVE = 0x00000002;
    const uint HOVER_DEFAULT = 0xFFFFFFFF;

    public uint cbSize;
    public uint dwFlags;
    public IntPtr hwndTrack;
    public uint dwHoverTime;

    /// <summary>
    /// Asks for both hover and leave, at the system's hover time.
    /// </summary>
    public void Initialize()
    {
      cbSize = (uint)Marshal.SizeOf(typeof(TRACKMOUSEEVENT));
      dwFlags = TME_HOVER | TME_LEAVE;
      dwHoverTime = HOVER_DEFAULT;
    }

    public HWND Window
    {
      get { return new HWND(hwndTrack); }
      set { hwndTrack = value.Handle; }
    }
  }
}
