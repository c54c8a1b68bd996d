/*
 * Holds the line color for nav links and reads or writes it as LineColor in the Colors section of
 * a DecoupledStorage.
 */
using System.Drawing;

using DevExpress.SolriNex.Core;

namespace ElmeLix
{
  public sealed class NavLinksSettings
  {
    private const string SECTION_Colors = "Colors";
    private const string KEY_LineColor = "LineColor";

    private Color _LineColor;

    public NavLinksSettings()
    {
      _LineColor = DEFAULT_LineColor;
    }

    public static readonly Color DEFAULT_LineColor = Color.FromArgb(0, 217, 152);

    public static NavLinksSettings Default
    {
      // Returns a new instance on each read, so changing one copy does not affect another.
      get { return new NavLinksSettings(); }
    }

    public void Load(DecoupledStorage storage)
    {
      // The default color is passed to ReadColor as the fallback value.
      _LineColor = storage.ReadColor(SECTION_Colors, KEY_LineColor, DEFAULT_LineColor);
    }

    public void Save(DecoupledStorage storage)
    {
      storage.WriteColor(SECTION_Colors, KEY_LineColor, _LineColor);
    }

    public Color LineColor 
    {
      get { return _LineColor; } 
      set { _LineColor = value; }
    }
  }
}
