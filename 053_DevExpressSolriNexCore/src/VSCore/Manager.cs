using EnvDTE;

namespace DevExpress.SolriNex.VSCore
{
  /// <summary>
  /// The host side of the add-in: the add-in instance and the application object it was given,
  /// from Initialize to ShutDown.
  /// </summary>
  public static class Manager
  {
    static AddIn _AddInInstance;
    static _DTE _ApplicationObject;

    public static void Initialize(AddIn addInInstance, _DTE applicationObject)
    {
      _AddInInstance = addInInstance;
      _ApplicationObject = applicationObject;
    }

    public static void ShutDown()
    {
      _AddInInstance = null;
      _ApplicationObject = null;
    }

    public static AddIn AddInInstance { get { return _AddInInstance; } }
    public static _DTE ApplicationObject { get { return _ApplicationObject; } }
  }
}
