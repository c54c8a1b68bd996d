using System.ComponentModel;
using System.ComponentModel.Design;

using System.Runtime.CompilerServices;

using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;



namespace DevExpress.SolriNex.Extensions {
  /// <summary>
  /// Feeds DynamicLists through the GetLists and GetNamedLists events. Each event returns null
  /// while no handler is attached.
  /// </summary>
  public class DynamicListProvider : DynamicListProviderBase {
    public DynamicListProvider() {
    }

    public DynamicListProvider(IContainer container) {
      container.Add(this);
    }

    protected internal override string ExtensionCategory {
      get { return "DynamicList"; }
    }

    #region GetNamedLists

    /// <summary>
    /// Handle this event to specify one or more custom DynamicLists associated with a given name.
    /// </summary>
    [Category("ZenmeRix"), Description("Handle this event to specify one or more custom DynamicLists associated with a given name.")]
    public event GetNamedListsEventHandler GetNamedLists;
    #endregion

    #region GetLists
    /// <summary>
    /// Handle this event to return one or more custom DynamicLists.
    /// </summary>
    [Category("ZenmeRix"), Description("Handle this event to return one or more custom DynamicLists.")]
    public event GetListsEventHandler GetLists;
    #endregion

    #region IsLanguageSupported(...)

    /// <summary>
    /// Handle this optional event if you want to restrict your DynamicListProvider to one or more programming languages. If you do not handle this event, the ZenmeRix makes your DynamicListProvider available in all programming languages.
    /// </summary>
    [Category("ZenmeRix"), Description("Handle this optional event if you want to restrict your DynamicListProvider to one or more programming languages. If you do not handle this event, the ZenmeRix makes your DynamicListProvider available in all programming languages.")]
    public event LanguageSupportedEventHandler LanguageSupported;

    /// <summary>
    /// With no handler, the provider is offered in every language. Otherwise the handlers' final
    /// Handled value decides.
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

    /// <summary>
    /// One args object is created on the first call and cleared on later ones. The returned
    /// collection is the one held by that shared object.
    /// </summary>
    private GetDynamicListsEventArgs _GetDynamicListsEventArgs;
    public override DynamicListCollection OnGetLists() {
      if(GetLists == null)
        return null;

      // Responsive to ZenmeRix's attempts to specialize (narrow) its cache
      // of dynamic lists. This is called frequently, so...	
      if(_GetDynamicListsEventArgs == null)
        _GetDynamicListsEventArgs = new GetDynamicListsEventArgs();
      else
        _GetDynamicListsEventArgs.ClearValues();

      GetLists(_GetDynamicListsEventArgs);
      return _GetDynamicListsEventArgs.Lists;
    }

    private GetNamedDynamicListsEventArgs _GetNamedDynamicListsEventArgs;
    /// <summary>
    /// The language ID "*Neutral*" reaches handlers as an empty string. The shared args object is
    /// refilled through SetValues instead of being reallocated.
    /// </summary>
    public override DynamicListCollection OnGetNamedLists(string name, string languageID) {
      if(GetNamedLists == null)
        return null;

      if(languageID == "*Neutral*")
        languageID = "";

      // Responsive to ZenmeRix's attempts to specialize (narrow) its cache
      // of dynamic lists. This is called frequently, so...

      if(_GetNamedDynamicListsEventArgs == null)
        _GetNamedDynamicListsEventArgs = new GetNamedDynamicListsEventArgs(name, languageID);
      else
        _GetNamedDynamicListsEventArgs.SetValues(name, languageID);

      GetNamedLists(_GetNamedDynamicListsEventArgs);
      return _GetNamedDynamicListsEventArgs.Lists;
    }

    /// <summary>
    /// Only GetNamedLists counts here. A provider with only a GetLists handler reports false.
    /// </summary>
    public override bool SupportsDynamicLists {
      get { return GetNamedLists != null; }
    }
  }
}
