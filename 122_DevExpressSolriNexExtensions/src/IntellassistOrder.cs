namespace DevExpress.SolriNex.Extensions {
  /// <summary>
  /// How Intellassist sorts its standard suggestions: alphabetically, or shortest first.
  /// </summary>
  public enum IntellassistOrder {
    Alpha,
    ByLength
  }
}
