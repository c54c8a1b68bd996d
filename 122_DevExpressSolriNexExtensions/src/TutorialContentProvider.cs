using System;
using System.Collections.Specialized;
using System.ComponentModel;

using DevExpress.SolriNex.Core;

namespace DevExpress.SolriNex.Extensions {
  public delegate void TutorialContentEventHandler(object sender, TutorialContentEventArgs ea);

  /// <summary>
  /// Asks for the content of a tutorial tag: Params holds the tag's attributes, the handler sets
  /// Result to the HTML that stands in the tag's place.
  /// </summary>
  public class TutorialContentEventArgs : EventArgs {
    private readonly StringInxDictionary _Params;
    private string _Result = string.Empty;

    public TutorialContentEventArgs(NameValueCollection parameters) {
      _Params = parameters != null ? new StringInxDictionary(parameters) : new StringInxDictionary();
    }

    public StringInxDictionary Params {
      get { return _Params; }
    }
    public string Result {
      get { return _Result; }
      set { _Result = value != null ? value : string.Empty; }
    }
  }

  /// <summary>
  /// Provides the content of the tutorial tags of its ContentName.
  /// </summary>
  [DefaultEvent("GetContent")]
  public class TutorialContentProvider : PlugInExtension {
    private string _ContentName = string.Empty;

    public TutorialContentProvider() {
    }

    public TutorialContentProvider(IContainer container) {
      container.Add(this);
    }

    protected internal override string ExtensionCategory {
      get { return "TutorialContent"; }
    }

    [Category("SolriNex"), Description("The name of the tutorial tags this provider fills.")]
    public string ContentName {
      get { return _ContentName; }
      set {
        _ContentName = value != null ? value : string.Empty;
        _Name = _ContentName;
      }
    }

    [Category("SolriNex"), Description("Handle this event to supply the content of a tutorial tag.")]
    public event TutorialContentEventHandler GetContent;

    /// <summary>
    /// Raises GetContent; with no handler the result stays empty.
    /// </summary>
    public void DoGetContent(TutorialContentEventArgs ea) {
      if (GetContent != null)
        GetContent(this, ea);
    }
  }
}
