namespace DevExpress.ZenmeRix
{
  /// <summary>
  /// The version of the product, as its parts' assembly versions give it.
  /// </summary>
  public static class AssemblyInfo
  {
    public const string Version = "9.3.3.0";
  }
}
