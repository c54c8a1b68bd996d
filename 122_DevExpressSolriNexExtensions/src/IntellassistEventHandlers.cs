namespace DevExpress.SolriNex.Extensions {
  // The events of an IntellassistExtension: asked for suggestions, told that one was accepted.
  public delegate void GetIntellassistSuggestionsEventHandler(GetIntellassistSuggestionsEventArgs ea);
  public delegate void SuggestionAcceptedEventHandler(SuggestionAcceptedEventArgs ea);
}
