/*
 * Shows a title, subtitle and message as one line in the Visual Studio status bar, along with a
 * progress bar for long operations. Each constructor first decides whether output is enabled,
 * reading the local-machine registry key, then the current-user key, then a user-settings store,
 * with each source that holds a value overriding the earlier ones. The state passed to the
 * constructor then decides whether anything is drawn. Every setter and clear call goes through
 * UpdateText, which joins the parts with GetFullText. Progress calls share one status-bar cookie,
 * which is reset once the bar is released.
 */
using System;
using Microsoft.Win32;
using Extensibility;

using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Common;

using DevExpress.ZenmeRix.Diagnostics.Loader;
using DevExpress.ZenmeRix.Win32;

namespace DevExpress.SolriNex.Shell
{
  // *************************
  // Feedback Implementation
  // *************************
  public sealed class Feedback : IFeedback
  {
    // ****************
    // Private Members
    // ****************
    private const string STR_StatusTextEnabled = "StatusTextEnabled";
    private string _Message = String.Empty;
    private string _Title = String.Empty;
    private string _SubTitle = String.Empty;
    private IDEState _State;
    private bool _Enabled;
    /// <summary>
    /// Identifies the status-bar progress bar from one call to the next; it is passed by reference
    /// to Progress and set back to zero once the bar is released.
    /// </summary>
    private uint _ProgressCookie;

    // ************
    // Constructors
    // ************
    public Feedback()
    {
      // This is the default when no source holds a value. The three reads below override it in
      // order (local machine, current user, then user overrides), so the last value present wins;
      // for example, a machine value of 0 and a user value of 1 leave output enabled.
      _Enabled = true;
      string registryRoot = ZenmeRixPaths.GetInstance().RegistryRoot;
      ReadLocalMachineValue(registryRoot);
      ReadCurrentUserValue(registryRoot);
      ReadUserOverrides();
    }

    public Feedback(IDEState state) : this()
    {
      _State = state;
    }

    public Feedback(ext_DisconnectMode disconnectMode) : this()
    {
      // A host shutdown gives the Shutdown state, which stops UpdateText and the public
      // UpdateProgress from touching the status bar while Visual Studio closes; any other
      // disconnect mode still writes.
      if (disconnectMode == ext_DisconnectMode.ext_dm_HostShutdown)
        _State = IDEState.Shutdown;
      else
        _State = IDEState.AfterStartup;
    }

    // ******************
    // Private Methods
    // ******************
    private string GetFullText()
    {
      // An empty message blanks the whole line even when a title is set. Otherwise the non-empty
      // parts are joined with ": ", so title "Loading ZenmeRix" and message "Initializing..." give
      // "Loading ZenmeRix: Initializing...", and all three parts give "T: S: M".
      if (_Message == String.Empty)
        return String.Empty;
      System.Text.StringBuilder builder = new System.Text.StringBuilder();
      bool beginWithSeparator = false;
      if (_Title != String.Empty)
      {
        builder.Append(_Title);
        beginWithSeparator = true;
      }
      if (_SubTitle != String.Empty)
      {
        if (beginWithSeparator)
          builder.Append(": ");
        builder.Append(_SubTitle);
        beginWithSeparator = true;
      }
      if (beginWithSeparator)
        builder.Append(": ");
      builder.Append(_Message);
      return builder.ToString();
    }

    private void UpdateText()
    {
      // Text is written only in the AfterStartup state, so a Feedback built with IDEState.Startup
      // never writes status text.
      if (_State != IDEState.AfterStartup || !_Enabled)
        return;
      try
      {
        int hr = DevExpress.SolriNex.Interop.Services.VsStatusbar.SetText(GetFullText());
        if (HResult.Failed(hr))
          Log.SendWarningWithStackTrace("Bad HRESULT (0x{0:x8}) returned from IVsStatusbar.SetText().", hr);
      }
      catch (Exception ex)
      {
        Log.SendException("Exception thrown while setting the text on the status bar.", ex);
      }
    }

    private void UpdateProgress(bool inUse, string text, int partsComplete, int totalParts)
    {
      // Rejects negative counts and a completed count above the total (for example 5 of 3) before
      // the casts to uint below; 0 of 0 is accepted, and that is what ClearProgress sends.
      if (totalParts < 0 
       || partsComplete < 0 
       || partsComplete > totalParts)
      {
        Log.SendErrorWithStackTrace("Feedback.UpdateProgress called with invalid parameters. partsComplete = {0}, totalParts = {1}", partsComplete, totalParts);
        return;
      }
      if (text == null)
      {
        Log.SendWarningWithStackTrace("Feedback.UpdateProgress called with null 'text' parameter.");
        text = string.Empty;
      }
      int vsInUse;
      if (inUse)
        vsInUse = 1;
      else
        vsInUse = 0;
      try
      {
        int hr = DevExpress.SolriNex.Interop.Services.VsStatusbar.Progress(ref _ProgressCookie, vsInUse, text, (uint)partsComplete, (uint)totalParts);
        if (HResult.Failed(hr))
          Log.SendWarningWithStackTrace("Bad HRESULT (0x{0:x8}) returned from IVsStatusbar.Progress().", hr);
        // Once the bar is released the cookie returns to zero, so the next progress call does not
        // reuse the released bar's cookie.
        if (!inUse)
          _ProgressCookie = 0;
      }
      catch (Exception ex)
      {
        Log.SendException("Exception thrown while updating the progress area on the status bar.", ex);
      }
    }

    private void ReadCurrentUserValue(string registryRoot)
    {
      ReadRegistryValue(Registry.CurrentUser.OpenSubKey(registryRoot));
    }

    private void ReadLocalMachineValue(string registryRoot)
    {
      ReadRegistryValue(Registry.LocalMachine.OpenSubKey(registryRoot));
    }

    private void ReadRegistryValue(RegistryKey key)
    {
      if (key == null)
        return;
      object valueObject = key.GetValue(STR_StatusTextEnabled);
      // Only an integer value counts: 1 enables output, any other integer disables it, and a
      // missing value or a value of another type leaves the current setting unchanged.
      if (valueObject != null)
        if (valueObject.GetType() == typeof(int))
          if ((int)valueObject == 1)
            _Enabled = true;
          else
            _Enabled = false;
    }

    private void ReadUserOverrides()
    {
      using (var storage = new DecoupledStorage("Core", "StartUp")) 
      {
        // The current value is passed as the fallback, so this store overrides the registry only
        // when it holds an entry of its own.
        _Enabled = storage.ReadBoolean("Values", STR_StatusTextEnabled, _Enabled);
      }
    }

    // *******
    // Methods
    // *******
    public void Clear()
    {
      _Message = String.Empty;
      _Title = String.Empty;
      _SubTitle = String.Empty;
      // With all three parts empty, GetFullText returns an empty string, so this call blanks the
      // status text before the progress bar is released.
      UpdateText();
      ClearProgress();
    }

    public void ClearProgress()
    {
      if (_State != IDEState.AfterStartup && !_Enabled)
        return;
      UpdateProgress(false, String.Empty, 0, 0);
    }

    public void ClearMessage()
    {
      _Message = String.Empty;
      UpdateText();
    }

    public void ClearTitle()
    {
      _Title = String.Empty;
      UpdateText();
    }

    public void ClearSubTitle()
    {
      _SubTitle = String.Empty;
      UpdateText();
    }

    public void UpdateProgress(int partsComplete, int totalParts)
    {
      if (_State != IDEState.AfterStartup || !_Enabled)
        return;
      // The progress bar is labelled with the same joined text that the status line shows.
      UpdateProgress(true, GetFullText(), partsComplete, totalParts);
    }

    // **********
    // Properties
    // **********
    public string Message
    {
      get { return _Message; }
      set
      {
        // Null is stored as an empty string, and an unchanged value returns early so the status
        // bar is not rewritten needlessly.
        if (value == null)
          value = String.Empty;
        if (_Message == value)
          return;
        _Message = value;
        UpdateText();
      }
    }

    public string Title
    {
      get { return _Title; }
      set
      {
        if (value == null)
          value = String.Empty;
        if (_Title == value)
          return;
        _Title = value;
        UpdateText();
      }
    }

    public string SubTitle
    {
      get { return _SubTitle; }
      set
      {
        if (value == null)
          value = String.Empty;
        if (_SubTitle == value)
          return;
        _SubTitle = value;
        UpdateText();
      }
    }
  }
}
