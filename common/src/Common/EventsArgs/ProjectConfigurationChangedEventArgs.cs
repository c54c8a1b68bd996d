using System;

namespace DevExpress.SolriNex.Common.EventsArgs
{
  /// <summary>
  /// Raised when a project's active configuration changes.
  /// </summary>
  public class ProjectConfigurationChangedEventArgs : EventArgs
  {
  }
}
