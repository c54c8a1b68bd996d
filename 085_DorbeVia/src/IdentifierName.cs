namespace DorbeVia
{
  /// <summary>
  /// The kinds of identifier a naming record of the code style sets the style of.
  /// </summary>
  public enum IdentifierName
  {
    Fields,
    Parameters,
    LocalVariables
  }
}
