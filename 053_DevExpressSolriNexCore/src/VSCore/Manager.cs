using EnvDTE;
using DevExpress.SolriNex.Menus;
using DevExpress.ZenmeRix.Solution;
using DevExpress.ZenmeRix.VCProjectInfo;
using DevExpress.ZenmeRix.WebProjectInfo;

namespace DevExpress.SolriNex.VSCore
{
  /// <summary>
  /// The host side of the add-in: the add-in instance and the application object it was given, and
  /// the menus and the solution of the host, from Initialize to ShutDown.
  /// </summary>
  public static class Manager
  {
    static AddIn _AddInInstance;
    static DTE _ApplicationObject;
    static MenuManager _Menus;
    static SolutionManager _Solution;
    static readonly WebProjectManager _WebProject = new WebProjectManager90();
    static readonly VCProjectManager _VCProject = new VCProjectManager90();

    public static void Initialize(AddIn addInInstance, DTE applicationObject)
    {
      _AddInInstance = addInInstance;
      _ApplicationObject = applicationObject;
      _Menus = new MenuManager90();
      _Menus.Connect(addInInstance, applicationObject);
      _Solution = new SolutionManager90();
      _Solution.Start(applicationObject);
    }

    public static void ShutDown()
    {
      if (_Solution != null)
        _Solution.Stop();
      _Solution = null;
      if (_Menus != null)
        _Menus.Disconnect();
      _Menus = null;
      _AddInInstance = null;
      _ApplicationObject = null;
    }

    public static AddIn AddInInstance { get { return _AddInInstance; } }
    public static DTE ApplicationObject { get { return _ApplicationObject; } }
    /// <summary>
    /// The host's menus and tool bars, from Initialize to ShutDown.
    /// </summary>
    public static MenuManager Menus { get { return _Menus; } }
    /// <summary>
    /// Tells and reads the host's web site projects.
    /// </summary>
    public static WebProjectManager WebProject { get { return _WebProject; } }
    /// <summary>
    /// Tells and reads the host's C++ projects.
    /// </summary>
    public static VCProjectManager VCProject { get { return _VCProject; } }
  }
}
