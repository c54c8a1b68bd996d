namespace DevExpress.SolriNex.Common
{
  /// <summary>
  /// Where a plug-in assembly is in its life.
  /// </summary>
  public enum PlugInState
  {
    Unloaded,
    Loading,
    Loaded,
    Unloading
  }
}
