namespace DevExpress.SolriNex.Common
{
  /// <summary>
  /// The loader engine as the parser's services hold it: a demand for a registered item loads the
  /// plug-in assembly that registered it.
  /// </summary>
  public interface ILoaderService
  {
    DemandResult Demand(DemandType type, string name);
  }
}
