/*
 * The COM package object Visual Studio loads for this product. SetSite must come first: it hands
 * the host service provider to the static Services class and proffers this package as the marker
 * service, so QueryService and GetTextMarkerType can serve marker objects by GUID. Close revokes
 * that registration, clears Services and marks the package as closed, so a second Close or a later
 * SetSite fails. The package also reports about-box information and adds the navigation provider
 * to the toolbox on ResetDefaults.
 */
using System;
using System.Drawing.Design;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Runtime.InteropServices;
using System.Reflection;
using System.Globalization;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextManager.Interop;
using DevExpress.ZenmeRix.Interop;
using DevExpress.ZenmeRix.Win32;
using DevExpress.SolriNex.Diagnostics.Interop;
using System.Runtime.CompilerServices;
using IServiceProvider = Microsoft.VisualStudio.OLE.Interop.IServiceProvider;

namespace DevExpress.SolriNex.Shell
{
	[Guid(Constants.PackageId)]
	public class Package : IVsPackage, IVsInstalledProduct, IServiceProvider, IVsTextMarkerTypeProvider
	{
		#region Fields

		/// <summary>
		/// Set by Close and never cleared; once it is true, SetSite and Close return E_UNEXPECTED.
		/// </summary>
		private bool m_Zombied;

		private uint m_MarkerServiceCookie;
		/// <summary>
		/// True only when ProfferService succeeded, so Close revokes the cookie only for a real
		/// registration.
		/// </summary>
		private bool m_MarkerServiceRegistered;

		private const string STR_ZenmeRix                         = "ZenmeRix";
		private const string STR_DevExpressSolriNexLibrary      = "DevExpress.SolriNex.Library";
		private const string STR_ZenmeRixExtensionsProviders      = "ZenmeRix: Extensions & Providers";

		private const int S_OK                                  = 0;
		private const int E_FAIL                                = unchecked((int)0x80004005);
		private const int E_NOTIMPL                             = unchecked((int)0x80004001);
		private const int E_UNEXPECTED                          = unchecked((int)0x8000FFFF);
		private const int E_INVALIDARG                          = unchecked((int)0x80070057);

		#endregion
		#region Private Methods

		/// <summary>
		/// Assigns the filters to the item before adding it under the given toolbox category;
		/// type-resolution errors from GetZenmeRixType propagate out.
		/// </summary>
		private void AddToolboxItem(IToolboxService toolboxService, string category, string typeName, string assemblyName, params ToolboxItemFilterAttribute[] filters)
		{
			ToolboxItem item = GetZenmeRixToolboxItem(typeName, assemblyName);
			item.Filter = filters;
			toolboxService.AddToolboxItem(item, category);
		}

		private ToolboxItem GetZenmeRixToolboxItem(string typeName, string assemblyName)
		{
			return new ToolboxItem(GetZenmeRixType(typeName, assemblyName));
		}

		/// <summary>
		/// Builds an assembly-qualified name that borrows version, culture and public key token
		/// from this assembly and swaps in the given simple name, so the target must share that
		/// identity. Type.GetType is told to throw when it cannot load the type.
		/// </summary>
		private Type GetZenmeRixType(string typeName, string assemblyName)
		{
			// Get ZenmeRix DLL AssemblyName
			AssemblyName zenmeRixAssemblyName = Assembly.GetExecutingAssembly().GetName();

			// Target AssemblyName
			AssemblyName assemblyNameObject = new AssemblyName();
			if (zenmeRixAssemblyName.Version != null)
				assemblyNameObject.Version = (Version)zenmeRixAssemblyName.Version.Clone();
			if (zenmeRixAssemblyName.CultureInfo != null)
				assemblyNameObject.CultureInfo = (CultureInfo)zenmeRixAssemblyName.CultureInfo.Clone();
			assemblyNameObject.SetPublicKeyToken(zenmeRixAssemblyName.GetPublicKeyToken());
			assemblyNameObject.Name = assemblyName;
			return Type.GetType(string.Format("{0}, {1}", typeName, assemblyNameObject), true);
		}

		private int LoadToolboxItems()
		{
			// Without a toolbox service nothing is added and ResetDefaults reports E_FAIL.
			object service = VisualStudioServices.Query<IToolboxService, IToolboxService>();
			if (service == null)
				return E_FAIL;
			IToolboxService toolboxService = (IToolboxService)service;

			// An empty filter array, so the item carries no toolbox filters.
			AddToolboxItem(toolboxService, STR_ZenmeRixExtensionsProviders, STR_DevExpressSolriNexLibrary + ".NavigationProvider", STR_DevExpressSolriNexLibrary, new ToolboxItemFilterAttribute[] { });

			return S_OK;
		}

		#endregion Private Methods

		#region IVsPackage Members

		int IVsPackage.Close()
		{
			if (m_Zombied)
				return E_UNEXPECTED;

			m_Zombied = true;

			// The revoke must run before Services.TearDown below, because GetService needs the
			// provider that TearDown clears.
			if (m_MarkerServiceRegistered)
			{
				IProfferService pProfferService = Services.GetService<SProfferService, IProfferService>();
				if (pProfferService != null)
				{
					int hr = pProfferService.RevokeService(m_MarkerServiceCookie);
					if (HResult.Failed(hr))
						Log.SendErrorWithStackTrace(
							"Bad HRESULT (0x{0:x8} returned from IProfferService.RevokeService().",
							hr);
					m_MarkerServiceCookie = 0;
					m_MarkerServiceRegistered = false;
				}
			}

			Services.TearDown();

			return S_OK;
		}

		int IVsPackage.CreateTool(ref Guid rguidPersistenceSlot)
		{
			return E_NOTIMPL;
		}

		int IVsPackage.GetAutomationObject(string pszPropName, out object ppDisp)
		{
			ppDisp = null;
			return E_NOTIMPL;
		}

		int IVsPackage.GetPropertyPage(ref Guid rguidPage, VSPROPSHEETPAGE[] ppage)
		{
			return E_NOTIMPL;
		}

		int IVsPackage.QueryClose(out int pfCanClose)
		{
			// Never blocks shutdown.
			pfCanClose = 1;
			return S_OK;
		}

		int IVsPackage.ResetDefaults(uint grfFlags)
		{
			// Re-adds the toolbox item regardless of grfFlags.
			return LoadToolboxItems();
		}

		int IVsPackage.SetSite(IServiceProvider psp)
		{
			if (psp == null)
				return E_INVALIDARG;

			if (m_Zombied)
				return E_UNEXPECTED;

			Services.SetUp(psp);

			IProfferService pProfferService = Services.GetService<SProfferService, IProfferService>();
			if (pProfferService != null)
			{
				// Copied to a local because a static readonly field cannot be passed by ref.
				Guid guid = Constants.IID_MarkerServiceId;
				int hr = pProfferService.ProfferService(ref guid, this, out m_MarkerServiceCookie);
				// A failed proffer is only logged; SetSite still returns S_OK and the package
				// loads without the marker service.
				if (HResult.Failed(hr))
					Log.SendErrorWithStackTrace(
										"Bad HRESULT (0x{0:x8} returned from IProfferService.ProfferService( {1:b} ).",
										hr, guid);
				m_MarkerServiceRegistered = HResult.Succeeded(hr);
			}

			return S_OK;
		}

		#endregion
		#region IVsInstalledProduct Members

		int IVsInstalledProduct.IdBmpSplash(out uint pIdBmp)
		{
			pIdBmp = 0;
			return E_NOTIMPL;
		}

		int IVsInstalledProduct.IdIcoLogoForAboutbox(out uint pIdIco)
		{
			pIdIco = 101;
			return S_OK;
		}

		int IVsInstalledProduct.OfficialName(out string pbstrName)
		{
			pbstrName = Constants.OfficialName;
			return S_OK;
		}

		int IVsInstalledProduct.ProductDetails(out string pbstrProductDetails)
		{
			pbstrProductDetails = null;
			return E_NOTIMPL;
		}

		int IVsInstalledProduct.ProductID(out string pbstrPID)
		{
			// Reports the first two components of this assembly's version, major.minor, rather
			// than Constants.ProductId.
			pbstrPID = Assembly.GetExecutingAssembly().GetName().Version.ToString(2);
			return S_OK;
		}

		#endregion
		#region IServiceProvider Members

		int IServiceProvider.QueryService(ref Guid guidService, ref Guid riid, out IntPtr ppvObject)
		{
			ppvObject = System.IntPtr.Zero;
			// Only the marker service GUID is answered; the requested interface is taken from this
			// package object through its COM identity.
			if (guidService != Constants.IID_MarkerServiceId)
				return E_INVALIDARG;
			IntPtr pUnkOuter = Marshal.GetIUnknownForObject(this);
			Marshal.QueryInterface(pUnkOuter, ref riid, out ppvObject);
			return S_OK;
		}

		#endregion
		#region IVsTextMarkerTypeProvider Members

		/// <summary>
		/// Returns a fresh marker object on every call; an unknown GUID gives null and
		/// E_INVALIDARG.
		/// </summary>
		public int GetTextMarkerType(ref Guid pguidMarker, out IVsPackageDefinedTextMarkerType ppMarkerType)
		{
			if (pguidMarker == Constants.IID_OnTheFlyErrorMarkerId)
				ppMarkerType = new OnTheFlyErrorMarkerType();
			else if (pguidMarker == Constants.IID_OnTheFlyWarningMarkerId)
				ppMarkerType = new OnTheFlyWarningMarkerType();
			else if (pguidMarker == Constants.IID_OnTheFlyHintMarkerId)
				ppMarkerType = new OnTheFlyHintMarkerType();
			else if (pguidMarker == Constants.IID_CodeSmellLightMarkerId)
				ppMarkerType = new LightCodeSmellMarkerType();
			else if (pguidMarker == Constants.IID_CodeSmellModerateMarkerId)
				ppMarkerType = new ModerateCodeSmellMarkerType();
			else if (pguidMarker == Constants.IID_CodeSmellSevereMarkerId)
				ppMarkerType = new SevereCodeSmellMarkerType();
			else if (pguidMarker == Constants.IID_DeadCodeMarkerId)
				ppMarkerType = new DeadCodeMarkerType();
			else
			{
				ppMarkerType = null;
				return E_INVALIDARG;
			}
			return S_OK;
		}

		#endregion
	}
}
