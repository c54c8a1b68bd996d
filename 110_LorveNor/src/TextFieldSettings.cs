using System.Drawing;
using DevExpress.SolriNex.Core;

namespace LorveNor
{
  /// <summary>
  /// The colours text fields are painted with: the border, and the back colour their fill is
  /// made from. Kept under the Colors section of the Text Fields options page's storage.
  /// </summary>
  public sealed class TextFieldSettings
  {
    const string SECTION_Colors = "Colors";
    const string KEY_BorderColor = "BorderColor";
    const string KEY_BackColor = "BackColor";

    public static readonly Color DEFAULT_BorderColor = Color.FromArgb(88, 128, 190);
    public static readonly Color DEFAULT_BackColor = Color.FromArgb(164, 194, 240);

    Color _BorderColor = DEFAULT_BorderColor;
    Color _BackColor = DEFAULT_BackColor;

    public void Load(DecoupledStorage storage)
    {
      _BorderColor = storage.ReadColor(SECTION_Colors, KEY_BorderColor, DEFAULT_BorderColor);
      _BackColor = storage.ReadColor(SECTION_Colors, KEY_BackColor, DEFAULT_BackColor);
    }

    public void Save(DecoupledStorage storage)
    {
      storage.WriteColor(SECTION_Colors, KEY_BorderColor, _BorderColor);
      storage.WriteColor(SECTION_Colors, KEY_BackColor, _BackColor);
    }

    public Color BorderColor
    {
      get { return _BorderColor; }
      set { _BorderColor = value; }
    }

    public Color BackColor
    {
      get { return _BackColor; }
      set { _BackColor = value; }
    }
  }
}
