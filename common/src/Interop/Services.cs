using System;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextManager.Interop;
using IOleServiceProvider = Microsoft.VisualStudio.OLE.Interop.IServiceProvider;

namespace DevExpress.SolriNex.Interop
{
  /// <summary>
  /// The host's services, asked for once at Start from the application object: through
  /// System.IServiceProvider where the host is managed, else through the OLE service provider.
  /// A service the host does not offer stays null. Start also hands the OLE service provider to
  /// VisualStudioServices, so that the core reaches the host's services from the add-in too.
  /// </summary>
  public static class Services
  {
    static object _ApplicationObject;
    static IVsStatusbar _VsStatusbar;
    static IVsCmdNameMapping _VsCmdNameMapping;
    static IVsRunningDocumentTable _VsRunningDocumentTable;
    static IVsTextManager _VsTextManager;

    static object GetService(Type serviceType, Type interfaceType)
    {
      System.IServiceProvider managed = _ApplicationObject as System.IServiceProvider;
      if (managed != null)
        return managed.GetService(serviceType);
      return QueryService(serviceType.GUID, interfaceType.GUID);
    }

    /// <summary>
    /// The host's service by its id, asked for the interface through the OLE service provider;
    /// null when the host does not offer it.
    /// </summary>
    public static object QueryService(Guid service, Guid iid)
    {
      IOleServiceProvider provider = _ApplicationObject as IOleServiceProvider;
      if (provider == null)
        return null;
      IntPtr pointer;
      if (provider.QueryService(ref service, ref iid, out pointer) < 0 || pointer == IntPtr.Zero)
        return null;
      try
      {
        return Marshal.GetObjectForIUnknown(pointer);
      }
      finally
      {
        Marshal.Release(pointer);
      }
    }

    public static void Start(object applicationObject)
    {
      _ApplicationObject = applicationObject;
      DevExpress.ZenmeRix.Interop.VisualStudioServices.Start(applicationObject as IOleServiceProvider);
      _VsStatusbar = GetService(typeof(SVsStatusbar), typeof(IVsStatusbar)) as IVsStatusbar;
      _VsCmdNameMapping = GetService(typeof(SVsCmdNameMapping), typeof(IVsCmdNameMapping)) as IVsCmdNameMapping;
      _VsRunningDocumentTable = GetService(typeof(SVsRunningDocumentTable), typeof(IVsRunningDocumentTable)) as IVsRunningDocumentTable;
      _VsTextManager = GetService(typeof(SVsTextManager), typeof(IVsTextManager)) as IVsTextManager;
    }

    /// <summary>
    /// Lets go of the host's services but the status bar, whose progress the unload's feedback
    /// clears once the services have stopped.
    /// </summary>
    public static void Stop()
    {
      _VsCmdNameMapping = null;
      _VsRunningDocumentTable = null;
      _VsTextManager = null;
      _ApplicationObject = null;
      DevExpress.ZenmeRix.Interop.VisualStudioServices.Stop();
    }

    public static IVsStatusbar VsStatusbar { get { return _VsStatusbar; } }
    public static IVsCmdNameMapping VsCmdNameMapping { get { return _VsCmdNameMapping; } }
    public static IVsRunningDocumentTable VsRunningDocumentTable { get { return _VsRunningDocumentTable; } }
    public static IVsTextManager VsTextManager { get { return _VsTextManager; } }
    public static ILocalRegistry LocalRegistry { get { return GetService(typeof(SLocalRegistry), typeof(ILocalRegistry)) as ILocalRegistry; } }
  }
}
