/*
 * Stores a rectangle as four edges in the Win32 RECT layout, so it can go to native calls and
 * convert both ways with System.Drawing.Rectangle. Right and Bottom are exclusive edges, and Width
 * and Height are always derived from the edges, never stored.
 */
using System.Drawing;
using System.Runtime.InteropServices;

namespace DevExpress.SolriNex.Win32
{
  /// <summary>
  /// A Win32 rectangle: left, top, right and bottom edges.
  /// </summary>
  [StructLayout(LayoutKind.Sequential)]
  public struct RECT
  {
    public int Left;
    public int Top;
    public int Right;
    public int Bottom;

    public static readonly RECT Empty = new RECT();

    public RECT(int left, int top, int right, int bottom)
    {
      Left = left;
      Top = top;
      Right = right;
      Bottom = bottom;
    }

    public RECT(Rectangle rect)
      : this(rect.Left, rect.Top, rect.Right, rect.Bottom)
    {
    }

    /// <summary>
    /// Example: location (10, 20) with size 30×5 gives the edges 10, 20, 40, 25.
    /// </summary>
    public RECT(POINT location, Size size)
      : this(location.X, location.Y, location.X + size.Width, location.Y + size.Height)
    {
    }

    public bool IntersectsWith(RECT rect)
    {
      // The comparisons are strict, so two rectangles that only share an edge (one's Right 10
      // against the other's Left 10) do not intersect.
      return rect.Left < Right && Left < rect.Right && rect.Top < Bottom && Top < rect.Bottom;
    }

    public POINT TopLeft { get { return new POINT(Left, Top); } }
    public POINT BottomRight { get { return new POINT(Right, Bottom); } }
    public Size Size { get { return new Size(Width, Height); } }

    public static implicit operator Rectangle(RECT rect)
    {
      return Rectangle.FromLTRB(rect.Left, rect.Top, rect.Right, rect.Bottom);
    }
    public static implicit operator RECT(Rectangle rect)
    {
      return new RECT(rect.Left, rect.Top, rect.Right, rect.Bottom);
    }

    /// <summary>
    /// Moves each edge outwards by the given amounts (inwards for negative ones).
    /// </summary>
    public void Inflate(int left, int top, int right, int bottom)
    {
      // Example: Inflate(1, 2, 3, 4) on edges 10, 10, 20, 20 gives 9, 8, 23, 24.
      Left -= left;
      Top -= top;
      Right += right;
      Bottom += bottom;
    }

    /// <summary>
    /// Nothing keeps Right at or above Left, so an inverted rectangle, or one inflated by large
    /// negative amounts, gives a negative width.
    /// </summary>
    public int Width { get { return Right - Left; } }
    public int Height { get { return Bottom - Top; } }
  }
}
