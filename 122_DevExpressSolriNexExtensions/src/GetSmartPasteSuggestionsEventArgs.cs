using System;
using System.Collections.Generic;

namespace DevExpress.SolriNex.Extensions {
  /// <summary>
  /// One smart paste suggestion: the text pasted in place of the clipboard text, the hint shown
  /// for it and the full name of the options page that sets it up.
  /// </summary>
  public class SmartPasteSuggestion {
    private readonly string _Suggestion;
    private readonly string _Hint;
    private readonly string _OptionPage;

    public SmartPasteSuggestion(string suggestion, string hint, string optionPage) {
      _Suggestion = suggestion;
      _Hint = hint;
      _OptionPage = optionPage;
    }

    public string Suggestion {
      get { return _Suggestion; }
    }

    public string Hint {
      get { return _Hint; }
    }

    public string OptionPage {
      get { return _OptionPage; }
    }
  }

  /// <summary>
  /// Collects the suggestions of every smart paste extension for one clipboard text. High
  /// priority suggestions come before the standard ones, each list in the order it was added.
  /// </summary>
  public class GetSmartPasteSuggestionsEventArgs : EventArgs {
    private readonly string _ClipboardText;
    private readonly List<SmartPasteSuggestion> _HighPriorityList = new List<SmartPasteSuggestion>();
    private readonly List<SmartPasteSuggestion> _StandardPriorityList = new List<SmartPasteSuggestion>();

    public GetSmartPasteSuggestionsEventArgs(string clipboardText) {
      _ClipboardText = clipboardText;
    }

    public string ClipboardText {
      get { return _ClipboardText; }
    }

    public void AddSuggestion(string suggestion, bool highPriority, string hint, string optionPage) {
      SmartPasteSuggestion item = new SmartPasteSuggestion(suggestion, hint, optionPage);
      if(highPriority)
        _HighPriorityList.Add(item);
      else
        _StandardPriorityList.Add(item);
    }

    public SmartPasteSuggestion[] GetSuggestions() {
      List<SmartPasteSuggestion> result = new List<SmartPasteSuggestion>(_HighPriorityList);
      result.AddRange(_StandardPriorityList);
      return result.ToArray();
    }
  }
}
