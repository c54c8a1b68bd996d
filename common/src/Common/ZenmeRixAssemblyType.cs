namespace DevExpress.SolriNex.Common
{
  /// <summary>
  /// What an assembly is to the loader: only plug-ins (compiled or from source) are loaded.
  /// </summary>
  public enum ZenmeRixAssemblyType
  {
    Unknown,
    ProPlugIn,
    Source
  }
}
