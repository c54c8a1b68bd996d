namespace DorbeVia
{
  /// <summary>
  /// How a method passed as a parameter is written: always as a new delegate, as a delegate only
  /// where one is needed, or always as the method's name.
  /// </summary>
  public enum MethodReferenceStyle
  {
    AlwaysUseDelegates,
    WhenNeededUseDelegates,
    AlwaysUseMethodReferences
  }
}
