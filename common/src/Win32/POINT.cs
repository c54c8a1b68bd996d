using System.Drawing;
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
