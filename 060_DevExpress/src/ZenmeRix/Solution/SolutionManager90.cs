/*
 * Listens for Visual Studio solution build events and turns them into SolutionManager
 * notifications. Initialize obtains the OLE service provider from the DTE object, queries it for
 * the solution build manager, and registers this object as an IVsUpdateSolutionEvents2 sink,
 * keeping the returned cookie. ShutDown unregisters with that cookie. Build start and finish are
 * forwarded to EventNexus, and active configuration changes go to the solution-level or
 * project-level handler.
 */
using System;
using System.Runtime.InteropServices;
using EnvDTE;
using DevExpress.SolriNex.Core;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.OLE.Interop;
using _Diagnostics = DevExpress.SolriNex.Diagnostics.Core;

namespace DevExpress.ZenmeRix.Solution
{
    public class SolutionManager90 : SolutionManager, IVsUpdateSolutionEvents2
    {
        /// <summary>
        /// The COM success HRESULT, returned by every callback below.
        /// </summary>
        private const int S_OK = 0;

        private Microsoft.VisualStudio.OLE.Interop.IServiceProvider _ServiceProvider;
        /// <summary>
        /// Cookie from AdviseUpdateSolutionEvents; ShutDown passes it back to unregister.
        /// </summary>
        uint _UpdateSolutionEventsCookie;
        IVsSolutionBuildManager _SolutionBuildManager;

        private object QueryService(Guid serviceId, Guid interfaceId)
        {
            if (_ServiceProvider == null)
                throw new System.ObjectDisposedException("OleServiceProvider");

            IntPtr pservice;
            int hr = _ServiceProvider.QueryService(ref serviceId, ref interfaceId, out pservice);

            if (hr == S_OK)
            {
                object result = null;
                if (pservice != IntPtr.Zero)
                {
                    // The runtime callable wrapper holds its own reference, so the reference
                    // handed out by QueryService is released at once to keep the count balanced.
                    result = Marshal.GetObjectForIUnknown(pservice);
                    Marshal.Release(pservice);
                }
                return result;
            }

            // A failed HRESULT and a null pointer both come back as null rather than as an
            // exception.
            return null;
        }
        private object QueryService(Type serviceType, Type interfaceType)
        {
            if (serviceType == null)
                throw new ArgumentNullException("serviceType");

            if (interfaceType == null)
                throw new ArgumentNullException("interfaceType");

            // Both GUIDs come from the interop types through Type.GUID.
            return QueryService(serviceType.GUID, interfaceType.GUID);
        }

        protected override void Initialize(DTE dte)
        {
            base.Initialize(dte);
            _ServiceProvider = dte as Microsoft.VisualStudio.OLE.Interop.IServiceProvider;
            if (_ServiceProvider == null)
            {
                _Diagnostics.Log.SendErrorWithStackTrace("Could not QI IOleServiceProvider from DTE.");
                // Each failure is logged and stops setup. The events are then never advised, and
                // ShutDown logs instead of unadvising.
                return;
            }

            _SolutionBuildManager = QueryService(typeof(SVsSolutionBuildManager), typeof(IVsSolutionBuildManager)) as IVsSolutionBuildManager;
            if (_SolutionBuildManager == null)
            {
                _Diagnostics.Log.SendErrorWithStackTrace("Could not query IVsSolutionBuildManager service.");
                return;
            }
            _SolutionBuildManager.AdviseUpdateSolutionEvents(this, out _UpdateSolutionEventsCookie);
        }
        protected override void ShutDown()
        {
            if (_SolutionBuildManager != null)
                _SolutionBuildManager.UnadviseUpdateSolutionEvents(_UpdateSolutionEventsCookie);
            else
                _Diagnostics.Log.SendErrorWithStackTrace("Could not query IVsSolutionBuildManager service.");
            base.ShutDown();
        }

        public int OnActiveProjectCfgChange(IVsHierarchy pIVsHierarchy)
        {
            // A null hierarchy with a non-null DTE.Solution counts as a solution configuration
            // change and reports the active configuration's name. Any other case, including a null
            // hierarchy with a null Solution, goes to OnProjectConfigurationChanged.
            if (pIVsHierarchy == null && ((_DTE)DTE).Solution != null)
            {
                SolutionBuild solutionBuild = ((_DTE)DTE).Solution.SolutionBuild;
                if (solutionBuild != null 
                    && solutionBuild.ActiveConfiguration != null)
                    OnActiveConfigurationChanged(solutionBuild.ActiveConfiguration.Name);
            }
            else
                OnProjectConfigurationChanged(pIVsHierarchy);

            return S_OK;
        }
        public int UpdateProjectCfg_Begin(IVsHierarchy pHierProj, IVsCfg pCfgProj, IVsCfg pCfgSln, uint dwAction, ref int pfCancel)
        {
            // Project-level update callbacks are acknowledged without any action.
            return S_OK;
        }
        public int UpdateProjectCfg_Done(IVsHierarchy pHierProj, IVsCfg pCfgProj, IVsCfg pCfgSln, uint dwAction, int fSuccess, int fCancel)
        {
            return S_OK;
        }
        public int UpdateSolution_Begin(ref int pfCancelUpdate)
        {
            // pfCancelUpdate is left unchanged, so the build is never cancelled from here.
            EventNexus.OnSolutionBuildStarting(new SolutionBuildStartingEventArgs());
            return S_OK;
        }

        public int UpdateSolution_Cancel()
        {
            return S_OK;
        }

        public int UpdateSolution_Done(int fSucceeded, int fModified, int fCancelCommand)
        {
            // The args carry none of the succeeded, modified or cancel flags received here.
            EventNexus.OnSolutionBuildDone(new SolutionBuildDoneEventArgs());
            return S_OK;
        }

        public int UpdateSolution_StartUpdate(ref int pfCancelUpdate)
        {
            return S_OK;
        }
    }
}
