using System;
using System.Drawing;

namespace DevExpress.SolriNex.Win32
{
  /// <summary>
  /// An OLE picture of a bitmap, as the host's command bars take a button's picture: its size in
  /// HIMETRIC units, its bitmap handle, and drawing it into a device context.
  /// </summary>
  public class OlePicture : stdole.StdPicture, stdole.IPictureDisp
  {
    const short PICTYPE_BITMAP = 1;
    const int HimetricPerInch = 2540;

    readonly Bitmap _Bitmap;
    IntPtr _Hbitmap;
    int _hPal;

    public OlePicture(Image image)
    {
      _Bitmap = new Bitmap(image);
    }

    static int ToHimetric(int pixels, float dpi)
    {
      return (int)Math.Round(pixels * HimetricPerInch / dpi);
    }

    static int ToPixels(int himetric, float dpi)
    {
      return (int)Math.Round(himetric * dpi / HimetricPerInch);
    }

    public int Handle
    {
      get
      {
        if (_Hbitmap == IntPtr.Zero)
          _Hbitmap = _Bitmap.GetHbitmap();
        return checked((int)_Hbitmap.ToInt64());
      }
    }

    public int hPal
    {
      get { return _hPal; }
      set { _hPal = value; }
    }

    public short Type { get { return PICTYPE_BITMAP; } }
    public int Width { get { return ToHimetric(_Bitmap.Width, _Bitmap.HorizontalResolution); } }
    public int Height { get { return ToHimetric(_Bitmap.Height, _Bitmap.VerticalResolution); } }

    /// <summary>
    /// Draws the source part into the rectangle of the device context. The source is in HIMETRIC,
    /// measured up from the bottom as OLE does: ySrc is its top, a negative cySrc runs down.
    /// </summary>
    public void Render(int hdc, int x, int y, int cx, int cy, int xSrc, int ySrc, int cxSrc, int cySrc, IntPtr prcWBounds)
    {
      float dpiX = _Bitmap.HorizontalResolution;
      float dpiY = _Bitmap.VerticalResolution;
      int left = ToPixels(xSrc, dpiX);
      int width = ToPixels(cxSrc, dpiX);
      int top = _Bitmap.Height - ToPixels(ySrc, dpiY);
      int height = -ToPixels(cySrc, dpiY);
      using (Graphics graphics = Graphics.FromHdc(new IntPtr(hdc)))
        graphics.DrawImage(_Bitmap, new Rectangle(x, y, cx, cy), new Rectangle(left, top, width, height), GraphicsUnit.Pixel);
    }
  }
}
