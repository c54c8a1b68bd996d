/*
 * Static helpers for bitmaps, points and rectangles used by the reorder animation. The coordinate
 * helpers translate view positions into a picture whose top-left sits at (left, top). The copy
 * helpers capture pixels either through a device context or by cloning a bitmap.
 */
namespace Refactor_ReorderAttributes
{
    #region Using Directives

    using System;
    using System.Drawing;
    using System.Drawing.Imaging;

    using DevExpress.SolriNex.Win32;

    #endregion Using Directives

    public class GraphicUtils
    {
        public GraphicUtils()
        {
        }

        /// <summary>
        /// Copies rect from the surface behind gr into a new bitmap of the same size with a native
        /// BitBlt. Both device contexts are released inside the using block, before the bitmap's
        /// Graphics is disposed.
        /// </summary>
        public static Bitmap GetBitmapFromGraphics(Graphics gr, Rectangle rect)
        {
            Bitmap bm = new Bitmap(rect.Width, rect.Height);
            using (Graphics bmGr = Graphics.FromImage(bm))
            {
                IntPtr srgDC = gr.GetHdc();
                IntPtr dstDC = bmGr.GetHdc();

                NativeMethods.BitBlt((HDC)dstDC, 0, 0, rect.Width, rect.Height, (HDC)srgDC, rect.X, rect.Y);
                gr.ReleaseHdc(srgDC);
                bmGr.ReleaseHdc(dstDC);
            }
            return bm;
        }

        public static Bitmap CopyBitmap(Bitmap bm)
        {
            return CopyBitmap(bm, new Rectangle(0, 0, bm.Width, bm.Height));
        }

        /// <summary>
        /// Clone converts the pixels to 24-bit RGB, so any alpha is dropped, and rect must lie
        /// inside bm.
        /// </summary>
        public static Bitmap CopyBitmap(Bitmap bm, Rectangle rect)
        {
            return bm.Clone(rect, PixelFormat.Format24bppRgb);
        }

        /// <summary>
        /// Subtracts the picture origin from the point without any clipping, so points left of or
        /// above the origin come out negative.
        /// </summary>
        public static Point CorrectPoint(Point correctPoint, int left, int top)
        {
            int X = correctPoint.X - left;
            int Y = correctPoint.Y - top;
            return new Point(X, Y);
        }

        public static Rectangle CorrectRectangle(Rectangle rect, int left, int top)
        {
            Point pt = new Point(left, top);
            return CorrectRectangle(rect, pt);
        }

        /// <summary>
        /// Subtracts the origin and clips at the left and top only: a negative coordinate is moved
        /// to 0 and the size shrinks by the same amount. Example: rect (5, 3, 20, 10) with origin
        /// (10, 0) gives (0, 3, 15, 10). Right and bottom edges are not clipped.
        /// </summary>
        public static Rectangle CorrectRectangle(Rectangle rect, Point p)
        {
            Size s = rect.Size;

            int x = rect.X - p.X;
            int y = rect.Y - p.Y;

            if (x < 0)
            {
                s.Width = s.Width + x;
                x = 0;
            }
            if (y < 0)
            {
                s.Height = s.Height + y;
                y = 0;
            }
            return new Rectangle(new Point(x, y), s);
        }

        public static Rectangle OffsetRect(Rectangle rect, int xValue, int yValue)
        {
            int x = rect.Left + xValue;
            int y = rect.Top + yValue;
            int width = rect.Width;
            int height = rect.Height;
            return new Rectangle(new Point(x, y), new Size(width, height));
        }

        public static Rectangle IncRectangleHeight(Rectangle rect, int value)
        {
            int x = rect.Left;
            int y = rect.Top;
            int width = rect.Width;
            int height = rect.Height + value;
            return new Rectangle(new Point(x, y), new Size(width, height));
        }
    }
}
