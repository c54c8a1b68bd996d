using System;

namespace DevExpress.SolriNex.Common
{
  /// <summary>
  /// The add-in's state: one flag for how far the core is initialized, one for how far it is
  /// loaded into the host. The core starts Finalized and the add-in reads that as Uninitialized.
  /// </summary>
  [Flags]
  public enum SolriNexState
  {
    Uninitialized = Finalized,
    Initializing = 0x0002,
    Initialized = 0x0004,
    Finalizing = 0x0008,
    Finalized = 0x0010,
    Loading = 0x0020,
    Ready = 0x0040,
    Unloading = 0x0080,
    Unloaded = 0x0100
  }

  /// <summary>
  /// Who brought a state change about.
  /// </summary>
  public enum SolriNexStateCause
  {
    Internal,
    External,
    User,
    Host
  }
}
