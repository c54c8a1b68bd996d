/*
 * Holds the drawing settings for one kind of structural element: its name, the element type it
 * matches, an optional connection type, and an optional color and opacity. Each optional value
 * falls back to the shared static defaults unless its UseCustom flag is set. Pens are built from
 * these values, so the effective color and alpha follow the flags at the moment a pen is created,
 * not when the values were stored.
 */
using System;
using System.Drawing;
using DevExpress.SolriNex.StructuralParser;
namespace CR_StructuralHighlighting
{
  public class StructuralElementSetting
  {
    /// <summary>
    /// Shared by every instance, so changing it affects all settings that do not use a custom
    /// color.
    /// </summary>
    public static Color DefaultColor = Color.DarkBlue;
    /// <summary>
    /// Used as the alpha component of the pen color, so the valid range is 0 to 255.
    /// </summary>
    public static int DefaultOpacity = 75;
    private LanguageElementType _ElementType;
    /// <summary>
    /// Stays Unknown unless a connection-type constructor sets it, which separates plain block
    /// settings from pairings such as If to Else.
    /// </summary>
    private LanguageElementType _ConnectionElementType;
    private Color _Color;
    private int _Opacity;
    private bool _UseCustomColor;
    private bool _UseCustomOpacity;
    private string _Name;
    private bool _ShouldPaint = true;

    /// <summary>
    /// A supplied color or opacity turns on the matching UseCustom flag; values that are not
    /// supplied keep their field defaults and are ignored through the flag.
    /// </summary>
    public StructuralElementSetting(string name, LanguageElementType elementType, Color color, int opacity)
    {
      _Name = name;
      _ElementType = elementType;
      _Color = color;
      _Opacity = opacity;
      _UseCustomColor = true;
      _UseCustomOpacity = true;
      _ConnectionElementType = LanguageElementType.Unknown;
    }

    public StructuralElementSetting(string name, LanguageElementType elementType, Color color)
    {
      _Name = name;
      _ElementType = elementType;
      _Color = color;
      _UseCustomColor = true;
      _UseCustomOpacity = false;
      _ConnectionElementType = LanguageElementType.Unknown;
    }

    public StructuralElementSetting(string name, LanguageElementType elementType)
    {
      _Name = name;
      _ElementType = elementType;
      _UseCustomColor = false;
      _UseCustomOpacity = false;
      _ConnectionElementType = LanguageElementType.Unknown;
    }

    public StructuralElementSetting(string name, LanguageElementType elementType, LanguageElementType connectionType, Color color, int opacity)
    {
      _Name = name;
      _ElementType = elementType;
      _Color = color;
      _Opacity = opacity;
      _UseCustomColor = true;
      _UseCustomOpacity = true;
      _ConnectionElementType = connectionType;
    }

    public StructuralElementSetting(string name, LanguageElementType elementType, LanguageElementType connectionType, Color color)
    {
      _Name = name;
      _ElementType = elementType;
      _Color = color;
      _UseCustomColor = true;
      _UseCustomOpacity = false;
      _ConnectionElementType = connectionType;
    }

    public StructuralElementSetting(string name, LanguageElementType elementType, LanguageElementType connectionType)
    {
      _Name = name;
      _ElementType = elementType;
      _UseCustomColor = false;
      _UseCustomOpacity = false;
      _ConnectionElementType = connectionType;
    }

    /// <summary>
    /// Custom values win; otherwise -1 opacity and Color.Empty act as markers for the static
    /// defaults. For example, with neither flag set, CreatePen(Color.Empty, -1) gives alpha 75 and
    /// DarkBlue under the initial defaults.
    /// </summary>
    public Pen CreatePen(Color defaultColor, int defaultOpacity)
    {
      if (_UseCustomOpacity)
        defaultOpacity = _Opacity;
      else
        if (defaultOpacity == -1)
          defaultOpacity = StructuralElementSetting.DefaultOpacity;
      if (_UseCustomColor)
        defaultColor = _Color;
      else
        if (defaultColor.Equals(Color.Empty))
          defaultColor = StructuralElementSetting.DefaultColor;
      // Color.FromArgb throws if the alpha is outside 0 to 255.
      return new Pen(Color.FromArgb(defaultOpacity, defaultColor));
    }

    public Pen CreatePen()
    {
      // Both properties already resolve the custom-or-default choice, so this pen matches the
      // effective Color and Opacity.
      return new Pen(Color.FromArgb(this.Opacity, Color));
    }

    public string Name
    {
      get { return _Name; }
      set
      {
        if (_Name == value)
          return;
        _Name = value;
      }
    }

    public Color Color
    {
      get
      {
        if (_UseCustomColor)
        {
          return _Color;
        }
        else
        {
          return StructuralElementSetting.DefaultColor;
        }
      }
      // Stores the value without turning on UseCustomColor; the getter keeps returning the default
      // until that flag is set.
      set
      {
        if (_Color == value)
        {
          return;
        }
        _Color = value;
      }
    }

    public LanguageElementType ConnectionElementType
    {
      get { return _ConnectionElementType; }
      set
      {
        if (_ConnectionElementType == value)
          return;
        _ConnectionElementType = value;
      }
    }

    public LanguageElementType ElementType
    {
      get { return _ElementType; }
      set
      {
        if (_ElementType == value)
          return;
        _ElementType = value;
      }
    }

    public int Opacity
    {
      get
      {
        if (_UseCustomOpacity)
        {
          return _Opacity;
        }
        return DefaultOpacity;
      }
      // Like Color, this does not set UseCustomOpacity, so the stored value only takes effect once
      // that flag is on.
      set
      {
        if (_Opacity == value)
        {
          return;
        }
        _Opacity = value;
      }
    }

    public bool ShouldPaint
    {
      get { return _ShouldPaint; }
      set
      {
        if (_ShouldPaint == value)
          return;
        _ShouldPaint = value;
      }
    }

    public bool UseCustomColor
    {
      get
      {
        return _UseCustomColor;
      }
      set
      {
        if (_UseCustomColor == value)
        {
          return;
        }
        _UseCustomColor = value;
      }
    }

    public bool UseCustomOpacity
    {
      get
      {
        return _UseCustomOpacity;
      }
      set
      {
        if (_UseCustomOpacity == value)
        {
          return;
        }
        _UseCustomOpacity = value;
      }
    }


  }
}
