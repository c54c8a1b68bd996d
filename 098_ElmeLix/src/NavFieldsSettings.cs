/*
 * Holds the line color for nav fields and reads or writes it as LineColor in the Colors section of
 * a DecoupledStorage.
 */
using System.Drawing;

using DevExpress.SolriNex.Core;

namespace ElmeLix
{
  public sealed class NavFieldsSettings
  {
    private const string SECTION_Colors = "Colors";
    private const string KEY_LineColor = "LineColor";

    private Color _LineColor;

    public NavFieldsSettings()
    {
      _LineColor = DEFAULT_LineColor;
    }

    public static readonly Color DEFAULT_LineColor = Color.FromArgb(255, 0, 166);

    public static NavFieldsSettings Default
    {
      // Returns a new instance on each read, so changing one copy does not affect another.
      get { return new NavFieldsSettings(); }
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
