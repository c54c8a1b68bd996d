/*
 * Holds the text view, document and smart-tag providers for one shown tag, and guards Show and
 * Hide with _Visible while subclasses do the drawing in ShowSmartTag and HideSmartTag. Providers
 * are either passed as an array or produced by a handler the first time SmartTagProviders is read.
 * Hide raises EventNexus.OnSmartTagHiding and clears providers and view references only when
 * HideSmartTag succeeds.
 */
using System;
using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;

namespace JalmeVo
{
  /// <summary>
  /// Base class for all SmartTag managers.
  /// </summary>
  public abstract class SmartTagManagerBase : DisposableObject
  {
    #region Nested Types

    /// <summary>
    /// Declares the result of various Action methods.
    /// </summary>
    protected enum SmartTagActionResult
    {
      /// <summary>Action executed successfully.</summary>
      Success,
      /// <summary>Action failed.</summary>
      Failure
    }

    #endregion
    #region Data

    private TextView _TextView;
    private TextDocument _TextDocument;
    private SmartTagProviderBase[] _SmartTagProviders;
    private GetSmartTagProvidersHandler _ProvidersFunc;
    private bool _Visible;

    #endregion

    #region Abstract Methods

    protected abstract SmartTagActionResult ShowSmartTag();
    protected abstract SmartTagActionResult HideSmartTag();

    #endregion
    #region Overridable Methods

    /// <summary>
    /// Calls Hide for a visible tag whether disposing is true or false.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (_Visible)
        Hide();
    }

    #endregion
    #region Methods

    #region Events

    protected void OnAccepted()
    {
      if (Accepted != null)
        Accepted(this, EventArgs.Empty);
    }

    #endregion

    /// <summary>
    /// Linear search returning the first provider whose ProviderName matches, or null; reading
    /// SmartTagProviders may call the handler.
    /// </summary>
    protected SmartTagProviderBase GetSmartTagProvider(string name)
    {
      foreach(SmartTagProviderBase provider in SmartTagProviders)
      {
        if (provider.ProviderName == name)
          return provider;
      }
      return null;
    }

    /// <summary>
    /// Clears each provider's menu items, then drops both the array and the handler so the next
    /// Show starts fresh.
    /// </summary>
    protected void ClearSmartTagProviders()
    {
      if (_SmartTagProviders != null)
        foreach(SmartTagProviderBase provider in _SmartTagProviders)
        {
          provider.ClearMenuItems();
        }

      _SmartTagProviders = null;
      _ProvidersFunc = null;
    }

    #endregion
    #region Properties

    protected TextView TextView
    {
      get { return _TextView; }
    }
    protected TextDocument TextDocument
    {
      get { return _TextDocument; }
    }

    #endregion
    #region Public and Internal

    /// <summary>
    /// Calls made while the tag is visible are ignored. If ShowSmartTag fails, view and providers
    /// stay assigned but Visible stays false.
    /// </summary>
    public void Show(TextView view, SmartTagProviderBase[] providers)
    {
      if (view == null)
        throw new ArgumentNullException("view");
      if (providers == null)
        throw new ArgumentNullException("providers");

      if (_Visible)
        return;

      _SmartTagProviders = providers;
      _TextView = view;
      _TextDocument = view.TextDocument;

      if (ShowSmartTag() == SmartTagActionResult.Failure)
        return;

      _Visible = true;
    }
    /// <summary>
    /// Providers are not fetched here; the handler runs the first time SmartTagProviders is read.
    /// </summary>
    public void Show(TextView view, GetSmartTagProvidersHandler providersHandler)
    {
      if (view == null)
        throw new ArgumentNullException("view");
      if (providersHandler == null)
        throw new ArgumentNullException("providersHandler");

      if (_Visible)
        return;

      _ProvidersFunc = providersHandler;
      _TextView = view;
      _TextDocument = view.TextDocument;

      if (ShowSmartTag() == SmartTagActionResult.Failure)
        return;

      _Visible = true;
    }
    /// <summary>
    /// If HideSmartTag fails, every field is kept and Visible stays true.
    /// </summary>
    public void Hide()
    {
      if (_Visible == false)
        return;

      EventNexus.OnSmartTagHiding();
      if (HideSmartTag() == SmartTagActionResult.Failure)
        return;

      ClearSmartTagProviders();
      _Visible = false;
      _TextView = null;
      _TextDocument = null;
    }

    public bool Visible
    {
      get { return _Visible; }
    }
    public SmartTagProviderBase[] SmartTagProviders
    {
      get
      {
        if (_SmartTagProviders == null)
          _SmartTagProviders = _ProvidersFunc();

        return _SmartTagProviders;
      }
    }

    #endregion

    public event EventHandler Accepted;
  }
}
