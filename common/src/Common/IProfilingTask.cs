namespace DevExpress.SolriNex.Common
{
  /// <summary>
  /// A task being timed: what the profiling engine's StartTask hands out and its EndTask takes back.
  /// </summary>
  public interface IProfilingTask
  {
  }
}
