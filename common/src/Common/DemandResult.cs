using System;

namespace DevExpress.SolriNex.Common
{
  /// <summary>
  /// What a demand for a service, event or command came to. Every outcome but Available carries
  /// the Failure flag.
  /// </summary>
  [Flags]
  public enum DemandResult
  {
    Available = 0x00,
    Failure = 0x01,
    ActionMissing = Failure | 0x02,
    LoadRestricted = Failure | 0x04,
    ErrorOccured = Failure | 0x08
  }

  public static class DemandResultExtensions
  {
    /// <summary>
    /// True when the demand was not fully met.
    /// </summary>
    public static bool Partial(this DemandResult result)
    {
      return (result & DemandResult.Failure) == DemandResult.Failure;
    }
  }
}
