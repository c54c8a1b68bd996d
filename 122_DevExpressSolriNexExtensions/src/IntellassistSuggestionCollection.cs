using System;
using System.Collections;

namespace DevExpress.SolriNex.Extensions {
  /// <summary>
  /// The suggestions Intellassist collects, in the order they are offered. Suggestions are found
  /// by their text.
  /// </summary>
  public class IntellassistSuggestionCollection : CollectionBase {
    public void Add(IntellassistSuggestion suggestion) {
      InnerList.Add(suggestion);
    }

    public void AddRange(IntellassistSuggestionCollection suggestions) {
      if (suggestions != null)
        InnerList.AddRange(suggestions.InnerList);
    }

    public int IndexOf(string text) {
      for (int i = 0; i < Count; i++)
        if (this[i].Text == text)
          return i;
      return -1;
    }

    public int IndexOf(IntellassistSuggestion suggestion) {
      return suggestion == null ? -1 : IndexOf(suggestion.Text);
    }

    /// <summary>
    /// Puts the suggestion with the same text first; nothing moves when there is none.
    /// </summary>
    public void MoveToTop(IntellassistSuggestion suggestion) {
      int index = IndexOf(suggestion);
      if (index <= 0)
        return;
      object item = InnerList[index];
      InnerList.RemoveAt(index);
      InnerList.Insert(0, item);
    }

    /// <summary>
    /// Sorts by the order, the suggestions that start with the typed text (case and all) ahead of
    /// the others.
    /// </summary>
    public void Sort(IntellassistOrder order, string typedText) {
      InnerList.Sort(new SuggestionComparer(order, typedText));
    }

    public IntellassistSuggestion this[int index] {
      get { return (IntellassistSuggestion)InnerList[index]; }
    }

    private class SuggestionComparer : IComparer {
      private IntellassistOrder _Order;
      private string _TypedText;

      public SuggestionComparer(IntellassistOrder order, string typedText) {
        _Order = order;
        _TypedText = typedText == null ? string.Empty : typedText;
      }

      public int Compare(object x, object y) {
        string first = ((IntellassistSuggestion)x).Text;
        string second = ((IntellassistSuggestion)y).Text;
        bool firstMatches = first.StartsWith(_TypedText, StringComparison.Ordinal);
        if (firstMatches != second.StartsWith(_TypedText, StringComparison.Ordinal))
          return firstMatches ? -1 : 1;
        if (_Order == IntellassistOrder.ByLength && first.Length != second.Length)
          return first.Length.CompareTo(second.Length);
        return string.Compare(first, second, StringComparison.OrdinalIgnoreCase);
      }
    }
  }
}
