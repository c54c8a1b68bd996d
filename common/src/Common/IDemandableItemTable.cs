namespace DevExpress.SolriNex.Common
{
  /// <summary>
  /// The items (services, events, commands, pages, windows) that a plug-in assembly registered and
  /// that load it when demanded.
  /// </summary>
  public interface IDemandableItemTable
  {
  }
}
