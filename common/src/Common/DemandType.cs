namespace DevExpress.SolriNex.Common
{
  /// <summary>
  /// The kinds of things a plug-in assembly registers and the loader loads it for on demand.
  /// </summary>
  public enum DemandType
  {
    Load,
    Service,
    Action,
    Event,
    EventListener,
    OptionsPage,
    ViewPane,
    PlugInExtension,
    TextCommand,
    ToolWindow
  }
}
