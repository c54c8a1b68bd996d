/*
 * Keeps the host's OLE service provider in static state and fetches typed services from it on
 * first use. Each service is cached after a successful query and then reused by every caller. A
 * null result is not cached, so the next read queries again. When the last Stop clears the caches,
 * a later Start makes every service be fetched afresh from the new provider.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextManager.Interop;
using IOleServiceProvider = Microsoft.VisualStudio.OLE.Interop.IServiceProvider;

namespace DevExpress.ZenmeRix.Interop
{
  /// <summary>
  /// The host's services, asked for through the OLE service provider handed to Start (the package's
  /// site, or the add-in's application object) and kept until each Start has had its Stop: the
  /// package and the add-in each start and stop them, in either order. A service the host does not
  /// offer comes back null.
  /// </summary>
  public static class VisualStudioServices
  {
    static int _Starts;
    static IOleServiceProvider _Provider;
    static IVsUIShell _VsUIShell;
    static IVsMonitorSelection _VsShellMonitorSelection;
    static IVsRunningDocumentTable _VsRunningDocumentTable;
    static IVsTextManager _VsTextManager;
    static IVsHiddenTextManager _VsHiddenTextManager;
    static IVsTextOut _VsTextOut;
    static IVsLinkedUndoTransactionManager _VsLinkedUndoTransactionManager;

    public static void Start(IOleServiceProvider provider)
    {
      _Starts++;
      // Each Start replaces the provider. Services already cached from an earlier provider are
      // kept and not re-queried from the new one.
      _Provider = provider;
    }

    public static void Stop()
    {
      // Trace: after two Starts, the first Stop drops the count to 1 and returns, and the second
      // drops it to 0 and clears everything. A Stop with the count already at 0 also clears, and
      // the count never goes below zero.
      if (_Starts > 0 && --_Starts > 0)
        return;
      _Provider = null;
      _VsUIShell = null;
      _VsShellMonitorSelection = null;
      _VsRunningDocumentTable = null;
      _VsTextManager = null;
      _VsHiddenTextManager = null;
      _VsTextOut = null;
      _VsLinkedUndoTransactionManager = null;
    }

    public static TInterface Query<TInterface>(Guid serviceID) where TInterface : class
    {
      if (_Provider == null)
        return null;
      Guid interfaceID = typeof(TInterface).GUID;
      IntPtr pointer;
      // On success QueryService hands back an interface pointer that holds a reference of its own;
      // a negative HRESULT means failure.
      if (_Provider.QueryService(ref serviceID, ref interfaceID, out pointer) < 0 || pointer == IntPtr.Zero)
        return null;
      try
      {
        // The runtime callable wrapper holds its own reference, so the reference from QueryService
        // is released in finally whether or not the cast succeeds. An object that lacks TInterface
        // gives null through as.
        return Marshal.GetObjectForIUnknown(pointer) as TInterface;
      }
      finally
      {
        Marshal.Release(pointer);
      }
    }

    public static TInterface Query<TService, TInterface>() where TService : class where TInterface : class
    {
      // The GUID of the TService type names the service, and TInterface's GUID names the interface
      // asked of it, so both types must carry COM GUIDs.
      return Query<TInterface>(typeof(TService).GUID);
    }

    public static IVsUIShell VsUIShell
    {
      get
      {
        if (_VsUIShell == null)
          _VsUIShell = Query<SVsUIShell, IVsUIShell>();
        return _VsUIShell;
      }
    }

    public static IVsMonitorSelection VsShellMonitorSelection
    {
      get
      {
        if (_VsShellMonitorSelection == null)
          _VsShellMonitorSelection = Query<SVsShellMonitorSelection, IVsMonitorSelection>();
        return _VsShellMonitorSelection;
      }
    }

    public static IVsRunningDocumentTable VsRunningDocumentTable
    {
      get
      {
        if (_VsRunningDocumentTable == null)
          _VsRunningDocumentTable = Query<SVsRunningDocumentTable, IVsRunningDocumentTable>();
        return _VsRunningDocumentTable;
      }
    }

    public static IVsTextManager VsTextManager
    {
      get
      {
        if (_VsTextManager == null)
          _VsTextManager = Query<SVsTextManager, IVsTextManager>();
        return _VsTextManager;
      }
    }

    public static IVsHiddenTextManager VsHiddenTextManager
    {
      get
      {
        // Asks the text manager service for a second interface, IVsHiddenTextManager, and caches
        // it apart from VsTextManager.
        if (_VsHiddenTextManager == null)
          _VsHiddenTextManager = Query<SVsTextManager, IVsHiddenTextManager>();
        return _VsHiddenTextManager;
      }
    }

    public static IVsTextOut VsTextOut
    {
      get
      {
        if (_VsTextOut == null)
          _VsTextOut = Query<SVsTextOut, IVsTextOut>();
        return _VsTextOut;
      }
    }

    public static IVsLinkedUndoTransactionManager VsLinkedUndoTransactionManager
    {
      get
      {
        if (_VsLinkedUndoTransactionManager == null)
          _VsLinkedUndoTransactionManager = Query<SVsLinkedUndoTransactionManager, IVsLinkedUndoTransactionManager>();
        return _VsLinkedUndoTransactionManager;
      }
    }
  }
}
