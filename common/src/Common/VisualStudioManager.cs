namespace DevExpress.SolriNex.Common
{
  /// <summary>
  /// Holds the host's application object from Start to Stop.
  /// </summary>
  public static class VisualStudioManager
  {
    static object _ApplicationObject;

    public static void Start(object applicationObject)
    {
      _ApplicationObject = applicationObject;
    }

    public static void Stop()
    {
      _ApplicationObject = null;
    }

    public static object ApplicationObject { get { return _ApplicationObject; } }
  }
}
