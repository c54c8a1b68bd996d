using System.ComponentModel;

using DevExpress.SolriNex.Core;

namespace DevExpress.SolriNex.Extensions {
  /// <summary>
  /// The language extension a language plug-in drops on its designer: its properties and event
  /// handlers describe the language to the core's language services.
  /// </summary>
  public class LanguageExtension : LanguageExtensionBase {
    public LanguageExtension(IContainer container) {
      container.Add(this);
    }

    public LanguageExtension() : base() {
    }
  }
}
