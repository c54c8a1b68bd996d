/*
 * Supports a target picker with three small types. TargetSelectedEventArgs carries the picked
 * location and a caller-defined state. TargetPickerAppearance holds line colour, fill colour and
 * fill opacity, and moves them to and from a DecoupledStorage. TargetPickerOptions holds two flags
 * shown in a property grid. The appearance object is always in a usable state: the constructor,
 * ResetToDefaults and LoadFrom's missing-key fallbacks all use the same default constants.
 */
#pragma warning restore 1591
#pragma warning disable 1591

#pragma warning restore 1591
#pragma warning disable 1591

#pragma warning restore 1591
#pragma warning disable 1591

#pragma warning restore 1591
#pragma warning disable 1591

#pragma warning restore 1591
#pragma warning disable 1591

#pragma warning restore 1591
#pragma warning disable 1591
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.Diagnostics.Design;

using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Win32;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.Extensions;

namespace DevExpress.SolriNex.PlugInCore {
  /// <summary>
  /// Location can only be changed by code in the same assembly or in subclasses, through SetValues
  /// and ClearValues. State can also be set by any handler that holds the args.
  /// </summary>
  public class TargetSelectedEventArgs : EventArgs {
    private TargetPickerLocation _Location;
    private object _State;

    public TargetSelectedEventArgs() {
      ClearValues();
    }
    /// <summary>
    /// A null location is ignored and the earlier location and state are kept.
    /// </summary>
    protected internal void SetValues(TargetPickerLocation location, object state) {
      if (location == null)
        return;
      _Location = location;
      _State = state;
    }
    /// <summary>
    /// Afterwards Location and State both read null until SetValues receives a non-null location.
    /// </summary>
    protected internal void ClearValues() {
      _Location = null;
      _State = null;
    }

    public TargetPickerLocation Location { get { return _Location; } }
    /// <summary>
    /// SetValues overwrites State, even with null, whenever its location is non-null. The setter
    /// lets a handler replace State on its own.
    /// </summary>
    public object State {
      get { return _State; }
      set { _State = value; }
    }
  }

  /// <summary>
  /// Stored under the "TargetPicker" section. Defaults are red line and fill colours and a fill
  /// opacity of 50; the same defaults apply when a key is missing on load.
  /// </summary>
  public class TargetPickerAppearance {

    /// <summary>
    /// Section and key names shared by LoadFrom and SaveTo. Renaming one orphans values already
    /// stored under the old name.
    /// </summary>
    private const string STR_TargetPicker = "TargetPicker";
    private const string STR_LineColor = "LineColor";
    private const string STR_FillColor = "FillColor";
    private const string STR_FillOpacity = "FillOpacity";
    /// <summary>
    /// The opacity used by a new instance, by ResetToDefaults and by LoadFrom when the key is
    /// absent.
    /// </summary>
    private const int INT_FillOpacityDefault = 50;

    private static Color COLOR_LineColorDefault = Color.Red;
    private static Color COLOR_FillColorDefault = Color.Red;
    private Color _LineColor;
    private Color _FillColor;
    private int _FillOpacity;

    public Color LineColor {
      get { return _LineColor; }
      set { _LineColor = value; }
    }
    public Color FillColor {
      get { return _FillColor; }
      set { _FillColor = value; }
    }
    /// <summary>
    /// Returned exactly as set or loaded. Nothing in this class limits it to a range.
    /// </summary>
    public int FillOpacity {
      get { return _FillOpacity; }
      set { _FillOpacity = value; }
    }
    public TargetPickerAppearance() {
      ResetToDefaults();
    }
    /// <summary>
    /// A null storage leaves the current values unchanged.
    /// </summary>
    public void LoadFrom(DecoupledStorage storage) {
      if (storage == null)
        return;
      _LineColor = storage.ReadColor(STR_TargetPicker, STR_LineColor, COLOR_LineColorDefault);
      _FillColor = storage.ReadColor(STR_TargetPicker, STR_FillColor, COLOR_FillColorDefault);
      // FillOpacity is stored as read, with no range check.
      _FillOpacity = storage.ReadInt32(STR_TargetPicker, STR_FillOpacity, INT_FillOpacityDefault);
    }
    /// <summary>
    /// Writes the same section and keys that LoadFrom reads. A null storage writes nothing.
    /// </summary>
    public void SaveTo(DecoupledStorage storage) {
      if (storage == null)
        return;
      storage.WriteColor(STR_TargetPicker, STR_LineColor, _LineColor);
      storage.WriteColor(STR_TargetPicker, STR_FillColor, _FillColor);
      storage.WriteInt32(STR_TargetPicker, STR_FillOpacity, _FillOpacity);
    }
    /// <summary>
    /// The constructor calls this, so a new instance and a reset one hold identical values.
    /// </summary>
    public void ResetToDefaults() {
      _LineColor = COLOR_LineColorDefault;
      _FillColor = COLOR_FillColorDefault;
      _FillOpacity = INT_FillOpacityDefault;
    }
  }

  /// <summary>
  /// Plain flag holder with no storage of its own. Whoever owns it decides how the flags are kept.
  /// </summary>
  public class TargetPickerOptions {
    private bool _UseFullBlock;
    private bool _AllowSeparateLines;

    /// <summary>
    /// UseFullBlock starts true, while AllowSeparateLines starts false.
    /// </summary>
    public TargetPickerOptions() {
      _UseFullBlock = true;
    }

    /// <summary>
    /// Browsable(true) and Description from System.ComponentModel make a property grid list this
    /// flag with that text.
    /// </summary>
    [Browsable(true),
    Description("Gets or sets whether target picker should use full block coordinates.")]
    public bool UseFullBlock {
      get { return _UseFullBlock; }
      set { _UseFullBlock = value; }
    }

    [Browsable(true),
    Description("Gets or sets whether target picker could move on separate lines.")]
    public bool AllowSeparateLines {
      get { return _AllowSeparateLines; }
      set { _AllowSeparateLines = value; }
    }
  }
}
