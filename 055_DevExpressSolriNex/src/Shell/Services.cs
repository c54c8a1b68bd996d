/*
 * Holds the host's OLE service provider in one static field between Package.SetSite and
 * Package.Close, and turns it into typed service lookups. GetService resolves a service by the
 * GUID attributes of two types, one naming the service and one the interface. It returns null with
 * a logged error when the provider is unset, the call fails or the returned pointer is zero.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio.OLE.Interop;
using DevExpress.ZenmeRix.Win32;
using DevExpress.SolriNex.Diagnostics.Interop;
using IServiceProvider = Microsoft.VisualStudio.OLE.Interop.IServiceProvider;

namespace DevExpress.SolriNex.Shell
{
	public static class Services
	{
		#region Static Fields

		static IServiceProvider g_ServiceProvider;

		#endregion Static Fields

		#region Private Methods

		private static TInterface QueryService<TService, TInterface>() where TService : class where TInterface : class
		{
			if (g_ServiceProvider == null)
			{
				Log.SendErrorWithStackTrace(
						"Cannot query for service '{0}' because IOleServiceProvider is not set.",
						typeof(TService).FullName);
				return default(TInterface);
			}

			Guid iidService = typeof(TService).GUID,
				riid = typeof(TInterface).GUID;
			IntPtr ppvObject;
			int hr = g_ServiceProvider.QueryService(ref iidService, ref riid, out ppvObject);

			if (HResult.Failed(hr))
			{
				Log.SendErrorWithStackTrace(
						"Bad HRESULT (0x{0:x8}) returned from IOleServiceProvider.QueryService( {1}, {2} ).",
						hr, typeof(TService), typeof(TInterface));
				return default(TInterface);
			}

			if (ppvObject == IntPtr.Zero)
			{
				Log.SendErrorWithStackTrace(
						"Nil pointer returned from IOleServiceProvider.QueryService( {0}, {1} ).",
						typeof(TService), typeof(TInterface));
				return default(TInterface);
			}

			TInterface target;
			try
			{
				// The as cast yields null when the object does not implement TInterface; the
				// finally releases the raw reference QueryService added, while the runtime wrapper
				// holds its own.
				target = Marshal.GetObjectForIUnknown(ppvObject) as TInterface;
			}
			finally
			{
				Marshal.Release(ppvObject);
			}

			return target;
		}

		#endregion Private Methods

		#region Internal Methods

		internal static void SetUp(IServiceProvider serviceProvider)
		{
			// Null is refused here, so a missing provider shows up at setup instead of as logged
			// failures on every later query.
			if (serviceProvider == null)
				throw new ArgumentNullException("serviceProvider");
			g_ServiceProvider = serviceProvider;
		}

		internal static void TearDown()
		{
			g_ServiceProvider = null;
		}

		#endregion Internal Methods

		#region Public Methods

		public static TInterface GetService<TService, TInterface>() where TService : class where TInterface : class { return QueryService<TService, TInterface>(); }

		#endregion Public Methods

	}
}
