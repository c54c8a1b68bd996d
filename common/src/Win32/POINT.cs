/*
 * Lays out a point as two ints, matching the Win32 POINT, so it can go to native calls; it
 * converts both ways with System.Drawing.Point and hands client/screen conversion to
 * NativeMethods.
 */
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace DevExpress.SolriNex.Win32
{
  /// <summary>
  /// A Win32 point.
  /// </summary>
  [StructLayout(LayoutKind.Sequential)]
  public struct POINT
  {
    public int X;
    public int Y;

    public POINT(int x, int y)
    {
      X = x;
      Y = y;
    }

    /// <summary>
    /// The point is passed by value, so this struct stays unchanged and the converted point is only
    /// the return value.
    /// </summary>
    public POINT ClientToScreen(IWin32Window window)
    {
      return NativeMethods.ClientToScreen(window, this);
    }
    public POINT ScreenToClient(IWin32Window window)
    {
      return NativeMethods.ScreenToClient(window, this);
    }

    public static implicit operator Point(POINT point)
    {
      return new Point(point.X, point.Y);
    }
    public static implicit operator POINT(Point point)
    {
      return new POINT(point.X, point.Y);
    }
  }
}
