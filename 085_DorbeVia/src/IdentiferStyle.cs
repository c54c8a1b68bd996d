namespace DorbeVia
{
  /// <summary>
  /// The case of an identifier's first letter after its prefix: lower (camelCase) or upper
  /// (PascalCase).
  /// </summary>
  public enum IdentiferStyle
  {
    CamelCase,
    PascalCase
  }
}
