namespace DevExpress.ZenmeRix.Interop
{
  /// <summary>
  /// The host's reserved item ids of a hierarchy (the served interop does not hold them).
  /// </summary>
  public enum _VSITEMID
  {
    /// <summary>
    /// The hierarchy's root item (the project itself).
    /// </summary>
    VSITEMID_ROOT = -2
  }
}
