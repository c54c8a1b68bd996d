/*
 * Implements the Visual Studio package object. `SetSite` stores the host's service provider and
 * proffers this object as the marker service. `Close` revokes that service and drops the provider,
 * and the object then refuses further `SetSite` or `Close` calls. Command routing works only once
 * SolriNex reports it is loaded: one surround-with command is handled directly, and every other
 * command goes to a `MenuCommandTarget` that `QueryStatus` builds or refreshes while the editor
 * has focus. `Query` is the shared path to host services and needs a site first.
 */
using System;
using Microsoft.Win32;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextManager.Interop;
using DevExpress.Refactor.Core;
using DevExpress.Refactor.Diagnostics;
using System.Drawing.Design;
using System.ComponentModel;
using System.Reflection;
using EnvDTE;
using DevExpress.SolriNex.Core;
using DevExpress.ZenmeRix.Interop;
using DevExpress.ZenmeRix.Win32;
using DevExpress.SolriNex.Common;
using IOleServiceProvider = Microsoft.VisualStudio.OLE.Interop.IServiceProvider;
namespace DevExpress.Refactor.Shell {
	[Guid(Constants.guidRefactorPkg)]
	public class Package : IVsPackage, IVsInstalledProduct, IOleCommandTarget, IOleServiceProvider, IVsTextMarkerTypeProvider {
		/// <summary>
		/// This has three values so that a failed shell query can be told apart from a plain false.
		/// </summary>
		private enum CommandLineModeResult { True, False, Failure }
		/// <summary>
		/// The type is resolved with `throwOnError` set, so a missing type throws here before
		/// anything reaches the toolbox.
		/// </summary>
		private void AddToolboxItem(IToolboxService toolboxService, string category, string typeName, string assemblyName, params ToolboxItemFilterAttribute[] filters) {
			ToolboxItem item		= GetZenmeRixToolboxItem(typeName, assemblyName);
			item.Filter				= filters;
			toolboxService.AddToolboxItem(item, category);
		}
		/// <summary>
		/// Builds an assembly name with the running assembly's version, culture and public key
		/// token but the given simple name. For example, ("X.Y", "A") becomes "X.Y, A, Version=…,
		/// Culture=…, PublicKeyToken=…". `Type.GetType` throws if the type cannot be loaded.
		/// </summary>
		private Type GetZenmeRixType(string typeName, string assemblyName) {
			AssemblyName thisAssemblyName	= Assembly.GetExecutingAssembly().GetName();
			AssemblyName aname				= new AssemblyName();
			if (thisAssemblyName.Version != null)
				aname.Version				= (Version)thisAssemblyName.Version.Clone();
			if (thisAssemblyName.CultureInfo != null)
				aname.CultureInfo			= (System.Globalization.CultureInfo)thisAssemblyName.CultureInfo.Clone();			
			aname.SetPublicKeyToken(thisAssemblyName.GetPublicKeyToken());
			aname.Name						= assemblyName;
			return Type.GetType(string.Format("{0}, {1}", typeName, aname), true);
		}
		private const string STR_ZenmeRixAddInShell					= "DevExpress.SolriNex.Shell.AddInShell";
		private const string STR_ZenmeRix								= "ZenmeRix";
		private const string STR_ZenmeRixExtensionsProviders			= "ZenmeRix: Extensions & Providers";
		private const string STR_DevExpressRefactorCore				= "DevExpress.Refactor.Core";
		private ToolboxItem GetZenmeRixToolboxItem(string typeName, string assemblyName) {
			return new ToolboxItem(GetZenmeRixType(typeName, assemblyName));
		}
		/// <summary>
		/// Returns `E_FAIL` when no toolbox service is available; otherwise it adds the refactoring
		/// provider item under the extensions category.
		/// </summary>
		private int LoadToolboxItems() {
			object serviceObject = VisualStudioServices.Query<IToolboxService, IToolboxService>();
			if (serviceObject == null)
				return HResult.E_FAIL;
			IToolboxService toolboxService	= (IToolboxService)serviceObject;
			AddToolboxItem(toolboxService, STR_ZenmeRixExtensionsProviders, "DevExpress.Refactor.Core.RefactoringProvider", STR_DevExpressRefactorCore);
			return HResult.S_OK;
		}
		/// <summary>
		/// Returns `Failure` when the shell is unavailable, when `GetProperty` fails, or when the
		/// value is not a bool. It calls `Query`, so it must not run before `SetSite`.
		/// </summary>
		private CommandLineModeResult InCommandLineMode() {
			IVsShell shell				= Query<SVsShell, IVsShell>();
			if (shell == null)
				return CommandLineModeResult.Failure;
			object value;
			if (HResult.Failed(shell.GetProperty((int)__VSSPROPID.VSSPROPID_IsInCommandLineMode, out value)))
				return CommandLineModeResult.Failure;
			if (!(value is bool))
				return CommandLineModeResult.Failure;
			if (!(bool)value)
				return CommandLineModeResult.False;
			return CommandLineModeResult.True;
		}
		/// <summary>
		/// This is set by `SetSite` and cleared by `Close`; `Query` throws while it is null.
		/// </summary>
		private IOleServiceProvider m_Provider;
		/// <summary>
		/// After `Close` sets this, `SetSite` and `Close` both return `E_UNEXPECTED`.
		/// </summary>
		private bool m_Zombied;
		/// <summary>
		/// The cookie from `ProfferService` is what `Close` must hand back to `RevokeService`; the
		/// flag records whether the proffer succeeded.
		/// </summary>
		private uint m_MarkerServiceCookie;
		private bool m_MarkerServiceRegistered;
		private const string STR_ProductID							= "1.0";
		private const string STR_CompanyName						= "Example Software Inc.";
		private const string STR_ProductName						= "Refactor! for Visual Studio";
		private const string STR_MinEdition							= "Standard";
		private const string STR_Mscoree							= "mscoree.dll";
		private const string STR_DllName							= "DevExpress.Refactor.UI.dll";
		private const string NAME_Assembly							= "Assembly";
		private const string NAME_Class								= "Class";
		private const string NAME_Packages							= @"Packages\";
		private const string NAME_InprocServer32					= "InprocServer32";
		private const string NAME_CompanyName						= "CompanyName";
		private const string NAME_ProductName						= "ProductName";
		private const string NAME_ProductVersion					= "ProductVersion";
		private const string NAME_MinEdition						= "MinEdition";
		private const string NAME_ID								= "ID";
		private const string NAME_DllName							= "DllName";
		private const string NAME_SatelliteDll						= "SatelliteDll";
		private const string NAME_Path								= "Path";
		private const string NAME_InstallFolder						= "InstallFolder";
		private const string DEFAULT_InstallPath					= @"C:\Addins\bin";
		private const string REG_VSRoot								= @"SOFTWARE\Microsoft\VisualStudio\{0}\";
		private const uint CMDID_SurroundWith						= 8704;
		/// <summary>
		/// `QueryStatus` creates or refreshes this while the editor has focus, and `Exec` clears it
		/// after a delegated command succeeds.
		/// </summary>
		private  DevExpress.Refactor.Core.MenuCommandTarget m_CommandTarget;
		/// <summary>
		/// Asks the site's provider for the service whose id is `TService`'s GUID through the
		/// interface whose id is `TInterface`'s GUID. It returns null on a failed HRESULT (which is
		/// logged), on a null pointer, or when the object does not implement `TInterface`.
		/// </summary>
		private TInterface Query<TService, TInterface>()
			where TService : class
			where TInterface : class {
			if (m_Provider == null)
				throw new InvalidOperationException("Cannot query for service because VisualStudioServices does not have an IOleServiceProvider registered.");
			Guid serviceID				= typeof(TService).GUID;
			Guid interfaceID			= typeof(TInterface).GUID;
			IntPtr pUnknown;			
			int result					= m_Provider.QueryService(ref serviceID, ref interfaceID, out pUnknown);
			if (HResult.Failed(result)) {
				Log.SendErrorWithStackTrace("HRESULT error 0x{0:x8} returned when querying for service '{1:b}' with interface '{2:b}'.", result, serviceID, interfaceID);
				return null;
			}
			if (pUnknown == IntPtr.Zero) return null;
			object resObject;
			try {
				resObject				= Marshal.GetObjectForIUnknown(pUnknown);
			} finally {
				// The runtime wrapper holds its own reference, so the one returned by
				// `QueryService` is released here, even if wrapping throws.
				Marshal.Release(pUnknown);
			}
			return resObject as TInterface;
		}
		/// <summary>
		/// First tries lookup by name, treating any exception as not found. Failing that, it scans
		/// the add-in collection for a case-insensitive GUID match, skipping entries whose lookup
		/// throws. It returns null when the DTE or its add-ins are unavailable.
		/// </summary>
		private AddIn FindZenmeRixAddIn() {
			DTE dte						= Query<DTE, DTE>();
			if (dte == null)
				return null;
			if (dte.AddIns == null)
				return null;
			AddIn res					= null;
			try {
				res						= dte.AddIns.Item("SolriNex");
			}
			catch {
				res						= null;
			}
			if (res == null) {
				const string STR_ZenmeRixGuid						= "{7EB58660-96F1-49CF-B8AF-F47152B8CE29}";
				int count									= dte.AddIns.Count;
				// Automation collections are indexed from 1, so the loop runs from 1 to `Count`
				// inclusive.
				for (int i = 1; i <= count; ++i) {
					AddIn addIn								= null;
					string guid								= string.Empty;
					try {
						addIn								= dte.AddIns.Item(i);
						guid								= addIn.Guid;
					}
					catch {
						continue;
					}
					if (string.Compare(guid, STR_ZenmeRixGuid, true) == 0) {
						res								= addIn;
						break;
					}
				}
			}
			return res;
		}
		/// <summary>
		/// Connects the add-in only when it is found and not already connected.
		/// </summary>
		private void LoadZenmeRixAddIn() {
			AddIn addIn					= FindZenmeRixAddIn();
			if (addIn == null)
				return;
			if (addIn.Connected)
				return;
			addIn.Connected				= true;
		}
		/// <summary>
		/// Revocation happens only if the proffer succeeded and the proffer service can still be
		/// obtained. The provider is dropped last because `Query` needs it for the revoke.
		/// </summary>
		int IVsPackage.Close() {
			if (m_Zombied)
				return HResult.E_UNEXPECTED;
			m_Zombied					= true;
			if (m_MarkerServiceRegistered) {
				IProfferService proffer				= Query<SProfferService, IProfferService>();
				if (proffer != null) {
					int res						  = proffer.RevokeService(m_MarkerServiceCookie);
					if (HResult.Failed(res))
						Log.SendErrorWithStackTrace("Bad HRESULT (0x{0:x8} returned from IProfferService.RevokeService().", res);
					// The cookie and flag are cleared even when `RevokeService` failed, so the
					// revoke is never retried.
					m_MarkerServiceCookie		= 0;
					m_MarkerServiceRegistered	= false;
				}
			}

			m_Provider					= null;
			return HResult.S_OK;
		}
		int IVsPackage.CreateTool(ref Guid rguidPersistenceSlot) {
			return HResult.E_NOTIMPL;
		}
		int IVsPackage.GetAutomationObject(string pszPropName, out object ppDisp) {
			ppDisp						= null;
			return HResult.E_NOTIMPL;
		}
		int IVsPackage.GetPropertyPage(ref Guid rguidPage, VSPROPSHEETPAGE[] ppage) {
			return HResult.E_NOTIMPL;
		}
		/// <summary>
		/// This never vetoes shutdown.
		/// </summary>
		int IVsPackage.QueryClose(out int pfCanClose) {
			pfCanClose					= 1;
			return HResult.S_OK;
		}
		/// <summary>
		/// Re-adds the toolbox items regardless of `grfFlags`.
		/// </summary>
		int IVsPackage.ResetDefaults(uint grfFlags) {
			return LoadToolboxItems();
		}
		/// <summary>
		/// A null provider gives `E_INVALIDARG`, and a closed package gives `E_UNEXPECTED`. A
		/// failed proffer is logged and remembered, but `S_OK` is still returned. Because `this` is
		/// proffered, requests for the marker service id come back to `QueryService` below.
		/// </summary>
		int IVsPackage.SetSite(IOleServiceProvider pSP) {
			if (pSP == null)
				return HResult.E_INVALIDARG;
			if (m_Zombied)
				return HResult.E_UNEXPECTED;				
			
			m_Provider					= pSP;
			IProfferService proffer		= Query<SProfferService, IProfferService>();
			if (proffer != null) {
				Guid serviceID			= Constants.IID_RefactorMarkerService;
				int res					= proffer.ProfferService(ref serviceID, this, out m_MarkerServiceCookie);
				if (HResult.Failed(res))
					Log.SendErrorWithStackTrace("Bad HRESULT (0x{0:x8} returned from IProfferService.ProfferService( {1:b} ).", res, serviceID);
				m_MarkerServiceRegistered	= HResult.Succeeded(res);
			}
			return HResult.S_OK;
		}
		int IVsInstalledProduct.IdBmpSplash(out uint pIdBmp) {
			pIdBmp						= Constants.IDB_LOGO;
			return HResult.S_OK;
		}
		int IVsInstalledProduct.IdIcoLogoForAboutbox(out uint pIdIco) {
			pIdIco						= Constants.IDI_LOGO;
			return HResult.S_OK;
		}
		int IVsInstalledProduct.ProductID(out string pbstrPID) {
			pbstrPID					= Assembly.GetExecutingAssembly().GetName().Version.ToString(2);
			return HResult.S_OK;
		}
		int IVsInstalledProduct.OfficialName(out string pbstrName) {
			pbstrName					= STR_ProductName;
			return HResult.S_OK;
		}
		int IVsInstalledProduct.ProductDetails(out string pbstrProductDetails) {
			pbstrProductDetails			= STR_ProductName;
			return HResult.S_OK;
		}
		int IOleCommandTarget.Exec(ref Guid pguidCmdGroup, uint nCmdID, uint nCmdexecopt, IntPtr pvaIn, IntPtr pvaOut) {
			// Commands report success but do nothing until SolriNex is loaded.
			if (!SolriNex.IsLoaded)
				return HResult.S_OK;
			// `SurroundWith` in the refactor group runs the named command directly. Every other
			// command needs a target that `QueryStatus` has built since the last successful
			// delegated `Exec`, and otherwise gets `E_UNEXPECTED`.
			if (pguidCmdGroup == Guids.CMDID_Refactor) {
				switch (nCmdID) {
					case CMDID_SurroundWith:
						SolriNex.Command.Execute("SurroundWith");
						return HResult.S_OK;
				}
			}

			if (m_CommandTarget == null)
				return HResult.E_UNEXPECTED;

			int result					= m_CommandTarget.Exec(ref pguidCmdGroup, nCmdID, nCmdexecopt, pvaIn, pvaOut);
			// Dropping the target means the next `QueryStatus` with editor focus builds a fresh
			// one from the current refactorings.
			if (HResult.Succeeded(result))
				m_CommandTarget			= null;
			return result;
		}

		int IOleCommandTarget.QueryStatus(ref Guid pguidCmdGroup, uint cCmds, OLECMD[] prgCmds, IntPtr pCmdText) {
			if (!SolriNex.IsLoaded)
				return HResult.S_OK;

			if (pguidCmdGroup == Guids.CMDID_Refactor) {
				// Only the first entry in `prgCmds` is checked. `SurroundWith` is enabled only
				// when its action exists, the Visual Studio version is at least 2005 and the
				// language is Basic; otherwise it is supported but invisible.
				switch (prgCmds[0].cmdID) {
					case CMDID_SurroundWith:
						if ((SolriNex.Actions.Get("SurroundWith") != null) && SolriNex.VSSettings.VersionAtLeast(VisualStudioVersion.VS2005) && SolriNex.Language.IsBasic)
                            prgCmds[0].cmdf = (uint)(OLECMDF.OLECMDF_ENABLED | OLECMDF.OLECMDF_SUPPORTED);
						else
                            prgCmds[0].cmdf = (uint)(OLECMDF.OLECMDF_INVISIBLE | OLECMDF.OLECMDF_SUPPORTED);
						return HResult.S_OK;
				}
			}

			// Ensure our menu commands are hooked in before responding to queries
			if (SolriNex.Editor.HasFocus) {
				// The first creation passes the available refactorings unsorted. Later refreshes
				// sort them through `RefactoringHistory` before handing them to the existing
				// target.
				if (m_CommandTarget == null)
					m_CommandTarget			= new MenuCommandTarget(SolriNex.Refactoring.AvailableRefactorings);
				else {
					RefactoringProviderBase[] sortedRefactorings	= SolriNex.Refactoring.AvailableRefactorings;
					sortedRefactorings								= RefactoringHistory.Instance.SortRefactorings(sortedRefactorings);
					m_CommandTarget.SetRefactorings(sortedRefactorings);
				}
			}

			// With no target, which happens when the editor has never had focus or just after a
			// successful `Exec`, this returns `S_OK` without setting any command flags.
			if (m_CommandTarget != null)
				return m_CommandTarget.QueryStatus(ref pguidCmdGroup, cCmds, prgCmds, pCmdText);

			return HResult.S_OK;
		}
		/// <summary>
		/// Answers only the marker service id, by running `QueryInterface` for `riid` on this
		/// object's own `IUnknown`. This is how callers reach `IVsTextMarkerTypeProvider`. The
		/// temporary `IUnknown` reference is released in `finally`.
		/// </summary>
		int IOleServiceProvider.QueryService(ref Guid guidService, ref Guid riid, out IntPtr ppvObject) {
			ppvObject			= IntPtr.Zero;
			if (guidService != Constants.IID_RefactorMarkerService)
				return HResult.E_INVALIDARG;

			IntPtr unkPtr		= Marshal.GetIUnknownForObject(this);
			try {
				Marshal.QueryInterface(unkPtr, ref riid, out ppvObject);
			} finally {
				Marshal.Release(unkPtr);
			}
			return HResult.S_OK;
		}
		int IVsTextMarkerTypeProvider.GetTextMarkerType(ref Guid pguidMarker, out IVsPackageDefinedTextMarkerType ppMarkerType) {
			// Each call returns a new marker type instance. Any other GUID gets a null result and
			// `E_INVALIDARG`.
			if (pguidMarker == Constants.IID_ToolTipHidingMarkerType)
				ppMarkerType	= new ToolTipHidingMarkerType();
			else {
				ppMarkerType	= null;
				return HResult.E_INVALIDARG;
			}
			return HResult.S_OK;
		}
	}
}
