using System.ComponentModel;

using DevExpress.SolriNex.Core;

namespace DevExpress.SolriNex.Extensions {
  /// <summary>
  /// Handles SmartPasteExtension.GetSmartPasteSuggestions.
  /// </summary>
  public delegate void GetSmartPasteSuggestionsHandler(object sender, GetSmartPasteSuggestionsEventArgs ea);

  /// <summary>
  /// Offers smart paste suggestions for the clipboard text through GetSmartPasteSuggestions. The
  /// smart paste engine finds it under the "SmartPaste" category and asks the extensions in
  /// Priority order (highest first).
  /// </summary>
  public class SmartPasteExtension : ExtensionBase {
    private int _Priority;

    public SmartPasteExtension(IContainer container)
      : base(container) {
    }

    public SmartPasteExtension()
      : base() {
    }

    protected internal override string ExtensionCategory {
      get { return "SmartPaste"; }
    }

    [Category("SolriNex"), Description("Extensions with a higher priority offer their suggestions first."), DefaultValue(0)]
    public int Priority {
      get { return _Priority; }
      set { _Priority = value; }
    }

    public event GetSmartPasteSuggestionsHandler GetSmartPasteSuggestions;

    /// <summary>
    /// With no handler attached, this adds no suggestion.
    /// </summary>
    public void OnGetSmartPasteSuggestions(GetSmartPasteSuggestionsEventArgs ea) {
      if(GetSmartPasteSuggestions != null) {
        GetSmartPasteSuggestions(this, ea);
      }
    }
  }
}
