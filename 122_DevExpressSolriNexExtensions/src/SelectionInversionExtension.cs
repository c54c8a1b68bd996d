using System.ComponentModel;
using DevExpress.SolriNex.Core;

namespace DevExpress.SolriNex.Extensions {
  /// <summary>
  /// Handles SelectionInversionExtension.InvertSelection.
  /// </summary>
  public delegate void SelectionInversionEventHandler(object sender, SelectionInversionEventArgs ea);

  /// <summary>
  /// A way of inverting the selected lines (such as "a = b;" into "b = a;"): the Selection
  /// Inversion plug-in asks each one (OnInvertSelectionEvent) and applies the one that handled the
  /// most lines.
  /// </summary>
  public class SelectionInversionExtension : ExtensionBase {
    public SelectionInversionExtension(IContainer container) : base(container) {
    }

    public SelectionInversionExtension() {
    }

    protected internal override string ExtensionCategory {
      get { return "SelectionInversion"; }
    }

    public event SelectionInversionEventHandler InvertSelection;

    /// <summary>
    /// With no handler attached, ea keeps its lines as they are (none handled).
    /// </summary>
    public void OnInvertSelectionEvent(SelectionInversionEventArgs ea) {
      if(InvertSelection != null)
        InvertSelection(this, ea);
    }
  }
}
