/*
 * Wraps a raw Win32 colour so it can become a System.Drawing.Color.
 */
using System.Drawing;

namespace DevExpress.SolriNex.Win32
{
  /// <summary>
  /// A Win32 colour value, 0x00BBGGRR.
  /// </summary>
  public struct COLORREF
  {
    readonly uint _Value;

    public COLORREF(uint value)
    {
      _Value = value;
    }

    public Color ToColor()
    {
      // Red is the low byte, then green, then blue; the top byte is dropped and alpha is 255, so
      // 0x00FF8000 gives R=0, G=128, B=255.
      return Color.FromArgb((int)(_Value & 0xFF), (int)((_Value >> 8) & 0xFF), (int)((_Value >> 16) & 0xFF));
    }
  }
}
