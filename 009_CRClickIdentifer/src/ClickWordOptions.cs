/*
 * Caches the click-identifier options from the editor navigation options storage in static fields,
 * exposed through read-only properties. The static constructor loads them on first use, and
 * LoadSettings can be called again to refresh them.
 */
namespace CR_ClickIdentifer
{
  using System.Drawing;

using DevExpress.SolriNex.Core;

  class ClickWordOptions
  {
    static ClickWordOptions()
    {
      LoadSettings();
    }

    internal static void LoadSettings()
    {
      // Entries missing from storage fall back to the defaults given here.
      using (DecoupledStorage storage = SolriNex.Options.GetStorage("Editor\\Navigation", "Click Identifier"))
      {
        _OverlayColor              = storage.ReadColor("Options", "OverlayColor", DefaultHighlightColor);
        _IsEnabled                 = storage.ReadBoolean("Options", "IsEnabled", false);
        _ShowHint                  = storage.ReadBoolean("Options", "ShowHint", false);
      }
    }

    static bool _IsEnabled;
    static bool _HintPosition;
    static bool _ShowHint;
    static Color _OverlayColor;
    /// <summary>
    /// Static field initializers run before the static constructor body, so this value is set when
    /// LoadSettings reads it. FromArgb with three values gives full alpha.
    /// </summary>
    static readonly Color DefaultHighlightColor = Color.FromArgb(129, 37, 233);
    static int _HintDelay;

    public static bool IsEnabled 
    {
      get { return _IsEnabled; }
    }

    static bool HintPosition
    {
      get { return _HintPosition; }
    }

    public static bool ShowHint
    {
      get { return _ShowHint; }
    }

    public static Color OverlayColor
    {
      get { return _OverlayColor; }
    }

    static int HintDelay
    {
      get { return _HintDelay; }
    }
  }
}
