using System;
using System.Drawing;
using System.Globalization;

namespace DevExpress.SolriNex.Drawing
{
  /// <summary>
  /// Colors as the settings store them: a known color by its name, any other as #AARRGGBB.
  /// </summary>
  public sealed class GraphicUtilities
  {
    private GraphicUtilities()
    {
    }

    public static string ColorToString(Color color)
    {
      if (color.IsEmpty)
        return string.Empty;
      if (color.IsNamedColor)
        return color.Name;
      return "#" + color.ToArgb().ToString("X8", CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Reads what ColorToString writes, and "R, G, B" or "A, R, G, B"; anything else gives
    /// Color.Empty.
    /// </summary>
    public static Color StringToColor(string text)
    {
      if (string.IsNullOrEmpty(text))
        return Color.Empty;
      text = text.Trim();
      int argb;
      if (text.StartsWith("#") && int.TryParse(text.Substring(1), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out argb))
        return text.Length <= 7 ? Color.FromArgb(255, Color.FromArgb(argb)) : Color.FromArgb(argb);
      string[] parts = text.Split(',');
      if (parts.Length == 3 || parts.Length == 4)
      {
        int[] values = new int[parts.Length];
        for (int i = 0; i < parts.Length; i++)
          if (!int.TryParse(parts[i].Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out values[i]) || values[i] < 0 || values[i] > 255)
            return Color.Empty;
        if (values.Length == 3)
          return Color.FromArgb(values[0], values[1], values[2]);
        return Color.FromArgb(values[0], values[1], values[2], values[3]);
      }
      Color named = Color.FromName(text);
      return named.IsKnownColor ? named : Color.Empty;
    }
  }
}
