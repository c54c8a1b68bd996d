namespace DevExpress.SolriNex.Common
{
  /// <summary>
  /// A plug-in that the loader creates from a plug-in assembly and finalizes when it unloads it.
  /// </summary>
  public interface IPlugIn
  {
    void FinalizePlugIn();
  }
}
