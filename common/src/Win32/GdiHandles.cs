/*
 * Thin value-type wrappers over GDI device-context and region handles, plus enums and a struct
 * laid out to match GDI's own. HDC and HRGN hold only the raw handle and call gdi32 with it; none
 * of them deletes what it wraps, so freeing handles stays with the caller.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace DevExpress.SolriNex.Win32
{
  /// <summary>
  /// Values equal GDI's TRANSPARENT and OPAQUE, so the BackgroundMode property casts straight to
  /// and from the int that GetBkMode and SetBkMode use.
  /// </summary>
  public enum BackgroundMode
  {
    Transparent = 1,
    Opaque = 2
  }

  /// <summary>
  /// A GDI device context: the font, background mode and text colour selected into it.
  /// </summary>
  public struct HDC
  {
    readonly IntPtr _Handle;

    [DllImport("gdi32.dll")]
    static extern IntPtr SelectObject(IntPtr hdc, IntPtr h);
    [DllImport("gdi32.dll")]
    static extern int GetBkMode(IntPtr hdc);
    [DllImport("gdi32.dll")]
    static extern int SetBkMode(IntPtr hdc, int mode);
    [DllImport("gdi32.dll")]
    static extern uint GetTextColor(IntPtr hdc);
    [DllImport("gdi32.dll")]
    static extern uint SetTextColor(IntPtr hdc, uint color);
    [DllImport("gdi32.dll")]
    static extern IntPtr CreateCompatibleDC(IntPtr hdc);
    [DllImport("gdi32.dll")]
    static extern IntPtr CreateCompatibleBitmap(IntPtr hdc, int width, int height);
    [DllImport("gdi32.dll")]
    static extern bool BitBlt(IntPtr hdc, int x, int y, int cx, int cy, IntPtr hdcSrc, int x1, int y1, int rop);

    const int SRCCOPY = 0x00CC0020;

    public HDC(IntPtr handle)
    {
      _Handle = handle;
    }

    /// <summary>
    /// Wrapping an IntPtr has to be written out, while unwrapping is implicit, so an HDC passes
    /// straight to IntPtr parameters.
    /// </summary>
    public static explicit operator HDC(IntPtr handle)
    {
      return new HDC(handle);
    }
    public static implicit operator IntPtr(HDC hdc)
    {
      return hdc._Handle;
    }

    /// <summary>
    /// Selects the object and gives back the one it replaced.
    /// </summary>
    public IntPtr SelectObject(IntPtr gdiObject)
    {
      // Keep the returned handle and select it back before deleting this DC or the newly selected
      // object.
      return SelectObject(_Handle, gdiObject);
    }

    /// <summary>
    /// A memory DC that matches this one.
    /// </summary>
    public HDC CreateCompatible()
    {
      // CreateCompatibleDC gives a zero handle on failure, which shows as IsEmpty; nothing in HDC
      // deletes the new DC.
      return new HDC(CreateCompatibleDC(_Handle));
    }

    /// <summary>
    /// A bitmap of the rectangle's size that matches this DC.
    /// </summary>
    public IntPtr CreateCompatibleBitmap(Rectangle rect)
    {
      // Only the size is used: Rectangle(10, 20, 100, 50) gives a 100 by 50 bitmap.
      return CreateCompatibleBitmap(_Handle, rect.Width, rect.Height);
    }

    /// <summary>
    /// Copies the destination's size from the source DC, starting at source, into destination.
    /// </summary>
    public bool BitBlt(Rectangle destination, HDC source, Point sourceLocation)
    {
      // Destination X and Y are in this DC and sourceLocation is in the source DC; both use the
      // destination's width and height.
      return BitBlt(_Handle, destination.X, destination.Y, destination.Width, destination.Height, source._Handle, sourceLocation.X, sourceLocation.Y, SRCCOPY);
    }

    public BackgroundMode BackgroundMode
    {
      // GetBkMode returns 0 on failure, which casts to a BackgroundMode with no named member.
      get { return (BackgroundMode)GetBkMode(_Handle); }
      set { SetBkMode(_Handle, (int)value); }
    }

    /// <summary>
    /// ToWin32 keeps only RGB, so Color.FromArgb(128, 255, 0, 0) reads back as opaque red; a failed
    /// GetTextColor (0xFFFFFFFF) reads back as white after COLORREF drops the top byte.
    /// </summary>
    public Color TextColor
    {
      get { return new COLORREF(GetTextColor(_Handle)).ToColor(); }
      set { SetTextColor(_Handle, (uint)ColorTranslator.ToWin32(value)); }
    }

    public IntPtr Handle { get { return _Handle; } }
    public bool IsEmpty { get { return _Handle == IntPtr.Zero; } }
  }

  /// <summary>
  /// A GDI region.
  /// </summary>
  public struct HRGN
  {
    readonly IntPtr _Handle;

    public static readonly HRGN Empty = new HRGN(IntPtr.Zero);

    [DllImport("gdi32.dll")]
    static extern IntPtr CreateRectRgn(int left, int top, int right, int bottom);

    public HRGN(IntPtr handle)
    {
      _Handle = handle;
    }

    public static explicit operator HRGN(IntPtr handle)
    {
      return new HRGN(handle);
    }
    public static implicit operator IntPtr(HRGN hrgn)
    {
      return hrgn._Handle;
    }

    /// <summary>
    /// A new region holding nothing.
    /// </summary>
    public static HRGN CreateEmpty()
    {
      // A real region with no area, so unlike Empty, which is a zero handle, its IsEmpty is false.
      return new HRGN(CreateRectRgn(0, 0, 0, 0));
    }

    public IntPtr Handle { get { return _Handle; } }
    public bool IsEmpty { get { return _Handle == IntPtr.Zero; } }
  }

  /// <summary>
  /// Values equal GDI's RGN_AND through RGN_COPY, the modes CombineRgn takes.
  /// </summary>
  public enum RegionCombineMode
  {
    And = 1,
    Or = 2,
    Xor = 3,
    Diff = 4,
    Copy = 5
  }

  /// <summary>
  /// Sequential layout has to match GDI's TEXTMETRIC field for field; with CharSet.Auto the four
  /// char fields marshal as 16-bit characters on Unicode Windows.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
  public struct TEXTMETRIC
  {
    public int tmHeight;
    public int tmAscent;
    public int tmDescent;
    public int tmInternalLeading;
    public int tmExternalLeading;
    public int tmAveCharWidth;
    public int tmMaxCharWidth;
    public int tmWeight;
    public int tmOverhang;
    public int tmDigitizedAspectX;
    public int tmDigitizedAspectY;
    public char tmFirstChar;
    public char tmLastChar;
    public char tmDefaultChar;
    public char tmBreakChar;
    public byte tmItalic;
    public byte tmUnderlined;
    public byte tmStruckOut;
    public byte tmPitchAndFamily;
    public byte tmCharSet;
  }
}
