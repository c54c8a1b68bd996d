using System.ComponentModel;

using DevExpress.SolriNex.Core;

namespace DevExpress.SolriNex.Extensions {
  /// <summary>
  /// Provides a string by its name, for templates and text expansions: GetString gives the string
  /// for the parameters it is called with.
  /// </summary>
  [DefaultEvent("GetString")]
  public class StringProvider : StringProviderBase {
    private ParameterCollection parameters = new ParameterCollection();

    public StringProvider() {
    }

    public StringProvider(IContainer container) {
      container.Add(this);
    }

    protected internal override string ExtensionCategory {
      get { return "StringProvider"; }
    }

    /// <summary>
    /// The parameters this string provider takes.
    /// </summary>
    [Category("SolriNex"), Description("The parameters this string provider takes.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public override ParameterCollection Parameters {
      get { return parameters; }
    }

    /// <summary>
    /// Handle this event to supply the string.
    /// </summary>
    [Category("SolriNex"), Description("Handle this event to supply the string.")]
    public event GetStringEventHandler GetString;

    /// <summary>
    /// The string for the parameters given as text; empty while no handler is attached.
    /// </summary>
    public string GetValue(string parameterText) {
      if (GetString == null)
        return string.Empty;
      parameters.AssignValues(parameterText);
      try {
        GetStringEventArgs ea = new GetStringEventArgs(parameters);
        GetString(ea);
        return ea.Value;
      }
      finally {
        parameters.ClearValues();
      }
    }
  }
}
