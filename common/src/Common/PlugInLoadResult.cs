using System;

namespace DevExpress.SolriNex.Common
{
  /// <summary>
  /// What loading a plug-in assembly came to. WasRestricted goes with Success or Failure when the
  /// assembly carries load restrictions.
  /// </summary>
  [Flags]
  public enum PlugInLoadResult
  {
    Success = 0x01,
    Failure = 0x02,
    WasRestricted = 0x04,
    AlreadyLoaded = 0x08,
    AlreadyLoading = 0x10,
    DoesNotExist = 0x20,
    InvalidPlugIn = 0x40,
    Unauthorized = 0x80
  }
}
