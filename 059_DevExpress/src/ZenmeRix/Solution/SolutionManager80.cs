/*
 * Solution manager for the Visual Studio shell that receives build and configuration notifications
 * by implementing IVsUpdateSolutionEvents2. Initialize obtains the OLE service provider from the
 * DTE object, queries the solution build manager service through it, and registers this object for
 * update events, keeping the returned cookie. ShutDown unregisters with that cookie. Solution
 * build start and finish are forwarded to EventNexus, and active configuration changes go to the
 * base class handlers.
 */
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Diagnostics.Core;
using DevExpress.SolriNex.StructuralParser;
using EnvDTE;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell.Interop;
using System;
using System.Runtime.InteropServices;

namespace DevExpress.ZenmeRix.Solution
{
    public class SolutionManager80 : SolutionManager, Microsoft.VisualStudio.Shell.Interop.IVsUpdateSolutionEvents2
    {
        /// <summary>
        /// Set by Initialize; while it is null, QueryService throws ObjectDisposedException.
        /// </summary>
        private Microsoft.VisualStudio.OLE.Interop.IServiceProvider _ServiceProvider;
        /// <summary>
        /// Cookie returned by AdviseUpdateSolutionEvents, which ShutDown needs to unregister.
        /// </summary>
        private uint _UpdateSolutionEventsCookie;
        private IVsSolutionBuildManager _SolutionBuildManager;

        #region QueryService(Guid serviceId, Guid interfaceId)
        private object QueryService(Guid serviceId, Guid interfaceId)
        {
            if (_ServiceProvider == null)
                throw new ObjectDisposedException("OleServiceProvider");

            IntPtr service;
            // A successful query returns a pointer that carries its own COM reference. After
            // GetObjectForIUnknown builds the runtime callable wrapper, Release drops that raw
            // reference, so only the wrapper holds the object. A failed HRESULT or a zero pointer
            // gives null.
            int result = _ServiceProvider.QueryService(ref serviceId, ref interfaceId, out service);
            if (result == VSConstants.S_OK)
            {
                object service_object = null;
                if (service != IntPtr.Zero)
                {
                    service_object = Marshal.GetObjectForIUnknown(service);
                    Marshal.Release(service);
                }
                return service_object;
            }
            return null;
        }
        #endregion
        #region QueryService(Type serviceType, Type interfaceType)
        private object QueryService(Type serviceType, Type interfaceType)
        {
            if (serviceType == null)
                throw new ArgumentNullException("serviceType");
            if (interfaceType == null)
                throw new ArgumentNullException("interfaceType");
            // Uses the GUIDs taken from the types' Guid attributes.
            return QueryService(serviceType.GUID, interfaceType.GUID);
        }
        #endregion

        /// <summary>
        /// Each failure is logged and ends setup early, leaving the later fields null. ShutDown
        /// handles a null build manager by logging instead of unregistering.
        /// </summary>
        protected override void Initialize(_DTE dte)
        {
            base.Initialize(dte);
            _ServiceProvider = dte as Microsoft.VisualStudio.OLE.Interop.IServiceProvider;
            if (_ServiceProvider == null)
            {
                Log.SendErrorWithStackTrace("Could not QI IOleServiceProvider from DTE.");
                return;
            }
            // The same type supplies both the service GUID and the interface GUID, and the as-cast
            // gives null if the result does not implement IVsSolutionBuildManager.
            _SolutionBuildManager = QueryService(typeof(SVsSolutionBuildManager), typeof(SVsSolutionBuildManager)) as IVsSolutionBuildManager;
            if (_SolutionBuildManager == null)
            {
                Log.SendErrorWithStackTrace("Could not query IVsSolutionBuildManager service.");
                return;
            }
            _SolutionBuildManager.AdviseUpdateSolutionEvents(this, out _UpdateSolutionEventsCookie);
        }
        protected override void ShutDown()
        {
            if (_SolutionBuildManager != null)
                _SolutionBuildManager.UnadviseUpdateSolutionEvents(_UpdateSolutionEventsCookie);
            else
                Log.SendErrorWithStackTrace("Could not query IVsSolutionBuildManager service.");
            base.ShutDown();
       }
       /// <summary>
       /// A null hierarchy means a solution-level change, reported by the active solution
       /// configuration's name when one can be read; a non-null hierarchy is a project-level
       /// change. When the hierarchy is null and DTE.Solution is also null, the else branch passes
       /// the null hierarchy to OnProjectConfigurationChanged.
       /// </summary>
       public int OnActiveProjectCfgChange(IVsHierarchy pIVsHierarchy)
        {
            if (pIVsHierarchy == null && DTE.Solution != null)
            {
                SolutionBuild solutionBuild = DTE.Solution.SolutionBuild;
                if (solutionBuild != null && solutionBuild.ActiveConfiguration != null)
                    OnActiveConfigurationChanged(solutionBuild.ActiveConfiguration.Name);
            }
            else
                OnProjectConfigurationChanged(pIVsHierarchy);
            return VSConstants.S_OK;
        }
        #region Update Solution Events
        /// <summary>
        /// The per-project notifications, StartUpdate and Cancel only return S_OK.
        /// </summary>
        public int UpdateProjectCfg_Begin(IVsHierarchy pHierProj, IVsCfg pCfgProj, IVsCfg pCfgSln, uint dwAction, ref int pfCancel) 
        {
            return VSConstants.S_OK;
        }
        public int UpdateProjectCfg_Done(IVsHierarchy pHierProj, IVsCfg pCfgProj, IVsCfg pCfgSln, uint dwAction, int fSuccess, int fCancel) 
        {
            return VSConstants.S_OK;
        }
        /// <summary>
        /// Raises the build-starting event and leaves pfCancelUpdate unchanged, so this listener
        /// never cancels the build.
        /// </summary>
        public int UpdateSolution_Begin(ref int pfCancelUpdate)
        {
            EventNexus.OnSolutionBuildStarting(new SolutionBuildStartingEventArgs());
            return VSConstants.S_OK;
        }
        public int UpdateSolution_Cancel()
        {
            return VSConstants.S_OK;
        }
        /// <summary>
        /// Raises the build-done event for every outcome, since fSucceeded, fModified and
        /// fCancelCommand are not examined.
        /// </summary>
        public int UpdateSolution_Done(int fSucceeded, int fModified, int fCancelCommand)
        {
            EventNexus.OnSolutionBuildDone(new SolutionBuildDoneEventArgs());
            return VSConstants.S_OK;
        }
        public int UpdateSolution_StartUpdate(ref int pfCancelUpdate)
        {
            return VSConstants.S_OK;
        }
        #endregion
    }
}
