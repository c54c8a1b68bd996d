using System.ComponentModel;
using System.Runtime.CompilerServices;

using DevExpress.SolriNex.Core;

namespace DevExpress.SolriNex.Extensions {
  [DefaultEvent("ContextSatisfied")]
  public class ContextProvider : ContextProviderBase {
    /// <summary>
    /// ContextProvider constructor. Automatically creates a context provider.
    /// </summary>
    public ContextProvider(IContainer container) {
      container.Add(this);
    }

    /// <summary>
    /// ContextProvider constructor. Automatically creates a context provider.
    /// </summary>
    public ContextProvider() : base() {
    }

    protected internal override string ExtensionCategory {
      get { return "Context"; }
    }

    /// <summary>
    /// One collection is kept for the component's lifetime. Every IsContextSatisfied call
    /// overwrites it from the incoming parameter string.
    /// </summary>
    private ParameterCollection parameters = new ParameterCollection();
    /// <summary>
    /// Parameters for this context provider. Users can specify parameters right-clicking the context picker.
    /// </summary>
    [Category("SolriNex"), Description("Parameters for this context provider. Users can specify parameters right-clicking the context picker."), Localizable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public ParameterCollection Parameters {
      get { return parameters; }
    }

    #region ContextSatisfied
    /// <summary>
    /// Handle this event to specify whether your context or state is satisfied (true or false).
    /// </summary>
    [Category("SolriNex"), Description("Handle this event to specify whether your context or state is satisfied (true or false).")]
    public event ContextSatisfiedEventHandler ContextSatisfied;

    /// <summary>
    /// Parameters are assigned before the handler check, so Parameters holds the latest string even
    /// when nobody listens. With no ContextSatisfied handler the context is never satisfied.
    /// </summary>
    public override bool IsContextSatisfied(string parameters) {
      this.parameters.Assign(parameters);
      bool result = false;
      if(ContextSatisfied != null) {
        ContextSatisfiedEventArgs routedEvent = GetContextSatisfiedArgs(this.parameters);
        ContextSatisfied(routedEvent);
        result = routedEvent.Satisfied;
      }
      return result;
    }
    #endregion

    #region LanguageSupported
    /// <summary>
    /// Handle this optional event if you want to restrict your context to one or more programming languages. If you do not handle this event, the ZenmeRix makes your context available in all programming languages.
    /// </summary>
    [Category("ZenmeRix"), Description("Handle this optional event if you want to restrict your context to one or more programming languages. If you do not handle this event, the ZenmeRix makes your context available in all programming languages.")]
    public event LanguageSupportedEventHandler LanguageSupported;

    /// <summary>
    /// Unlike ContextSatisfied, having no handler here means every language is supported.
    /// </summary>
    public override bool IsLanguageSupported(string languageID) {
      bool handled = true;
      if(LanguageSupported != null) {
        LanguageSupportedEventArgs routedEvent = GetLanguageSupportedArgs(languageID);
        LanguageSupported(routedEvent);
        handled = routedEvent.Handled;
      }
      return handled;
    }
    #endregion
  }
}
