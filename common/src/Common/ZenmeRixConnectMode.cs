namespace DevExpress.SolriNex.Common
{
  /// <summary>
  /// How the host connected the add-in.
  /// </summary>
  public enum ZenmeRixConnectMode
  {
    Unknown,
    AfterStartup,
    CommandLine,
    External,
    Solution,
    Startup,
    UISetup
  }

  /// <summary>
  /// Why the host disconnected the add-in.
  /// </summary>
  public enum ZenmeRixDisconnectMode
  {
    Unknown,
    HostShutdown,
    SolutionClosed,
    UISetupComplete,
    UserClosed
  }
}
