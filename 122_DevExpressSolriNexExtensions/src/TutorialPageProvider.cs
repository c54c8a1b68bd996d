using System.ComponentModel;
using DevExpress.SolriNex.Core;

namespace DevExpress.SolriNex.Extensions {
  /// <summary>
  /// Provides a page of the user guide: the html file shown for it.
  /// </summary>
  public class TutorialPageProvider : PlugInExtension {
    private string _HtmlFile = string.Empty;

    public TutorialPageProvider() {
    }

    public TutorialPageProvider(IContainer container) {
      container.Add(this);
    }

    protected internal override string ExtensionCategory {
      get { return "TutorialPage"; }
    }

    [Category("SolriNex"), Description("The html file of the page.")]
    public string HtmlFile {
      get { return _HtmlFile; }
      set { _HtmlFile = value != null ? value : string.Empty; }
    }
  }
}
