namespace DevExpress.SolriNex.Common
{
  /// <summary>
  /// The loader engine as the parser's services hold it.
  /// </summary>
  public interface ILoaderService
  {
  }
}
