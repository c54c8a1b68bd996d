/*
 * Keeps the shell's service provider in a static field and turns its QueryService calls into typed
 * managed interfaces. Package.SetSite must call SetUp before any GetService call; before that and
 * after TearDown, lookups log an error and return null. The service and interface GUIDs come from
 * the Guid attributes of the two type arguments.
 */
using System;
using System.Runtime.InteropServices;
using DevExpress.SolriNex.Diagnostics.Interop;
using DevExpress.ZenmeRix.Win32;
using Microsoft.VisualStudio.OLE.Interop;
using IServiceProvider = Microsoft.VisualStudio.OLE.Interop.IServiceProvider;

namespace DevExpress.SolriNex.Express {
  public static class Services {
    /// <summary>
    /// Shared by all callers in the process; it is null before SetUp and after TearDown.
    /// </summary>
    static IServiceProvider g_ServiceProvider;

    static TInterface QueryService<TService, TInterface>() where TService : class where TInterface : class {
      if(g_ServiceProvider == null) {
        Log.SendErrorWithStackTrace("Cannot query for service '{0}' because IOleServiceProvider is not set.", typeof(TService).FullName);
        return null;
      }
      // typeof(T).GUID reads the Guid attribute of the interop type, so TService names the service
      // and TInterface names the interface requested from it.
      Guid service = typeof(TService).GUID;
      Guid riid = typeof(TInterface).GUID;
      IntPtr pService;
      int hr = g_ServiceProvider.QueryService(ref service, ref riid, out pService);

      if(HResult.Failed(hr)) {
        Log.SendErrorWithStackTrace("Bad HRESULT (0x{0:x8}) returned from IOleServiceProvider.QueryService( {1}, {2} ).", hr, typeof(TService), typeof(TInterface));
        return null;
      }
      // A success HRESULT that still comes with a zero pointer is treated as a failure.
      if(pService == IntPtr.Zero) {
        Log.SendErrorWithStackTrace("Nil pointer returned from IOleServiceProvider.QueryService( {0}, {1} ).", typeof(TService), typeof(TInterface));
        return null;
      }
      try {
        // The as cast yields null instead of throwing when the object lacks TInterface; the
        // finally block releases the reference QueryService added, since the runtime wrapper keeps
        // its own.
        return Marshal.GetObjectForIUnknown(pService) as TInterface;
      }
      finally {
        Marshal.Release(pService);
      }
    }
    internal static void SetUp(IServiceProvider serviceProvider) {
      if(serviceProvider == null)
        throw new ArgumentNullException("serviceProvider");
      g_ServiceProvider = serviceProvider;
    }

    internal static void TearDown() {
      g_ServiceProvider = null;
    }

    /// <summary>
    /// Public entry point; it returns null on any failure, so callers must check the result.
    /// </summary>
    public static TInterface GetService<TService, TInterface>() where TService : class where TInterface : class {
      return Services.QueryService<TService, TInterface>();
    }
  }
}
