/*
 * Captures window pixels into a managed bitmap: a memory DC holding a compatible bitmap receives a
 * BitBlt from the window's DC, and every GDI handle is freed in nested finally blocks.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
#pragma warning disable 1591
namespace DevExpress.SolriNex.UserControls
{
	public class WinTools
	{
		public static Bitmap GetImage(Win32.HWND window)
		{
			Rectangle bounds = (Rectangle)window.WindowRect;
			// Window DC coordinates start at the window's top-left corner, hence the zero origin.
			bounds.Location = new Point(0, 0);
			return GetImage(window, bounds);
		}
		public static Bitmap GetImage(Win32.HWND window, Rectangle sourceRect)
		{
			Win32.HDC windowDC = window.GetWindowDC();
			try
			{
				Win32.HDC compDC = windowDC.CreateCompatible();
				try
				{
					IntPtr bitmap = windowDC.CreateCompatibleBitmap(sourceRect);
					try
					{
						// Null on failure; the enclosing finally blocks still free both DCs.
						if (bitmap == IntPtr.Zero)
							return null;
						IntPtr oldBitmap = compDC.SelectObject(bitmap);
						try
						{
							Rectangle dest = sourceRect;
							dest.Location = new Point(0, 0);
							compDC.BitBlt(dest, windowDC, sourceRect.Location);
						}
						finally
						{
							compDC.SelectObject(oldBitmap);
						}
						return Image.FromHbitmap(bitmap);
					}
					finally
					{
						Win32.NativeMethods.DeleteObject(bitmap);
					}
				}
				finally
				{
					Win32.NativeMethods.DeleteDC(compDC);
				}
			}
			finally
			{
				Win32.NativeMethods.ReleaseDC(window, windowDC);
				GC.Collect();
			}
		}
	}
}
