/*
 * Implements the Visual Studio package and installed-product COM interfaces so the shell can load
 * the extension and list it in its About information. SetSite hands the shell's service provider
 * to Services, and Close clears it again. After Close the instance counts as closed, and further
 * SetSite or Close calls fail with E_UNEXPECTED. Members the package does not support return
 * E_NOTIMPL.
 */
using System;

using System.Runtime.InteropServices;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell.Interop;
using IServiceProvider = Microsoft.VisualStudio.OLE.Interop.IServiceProvider;

namespace DevExpress.SolriNex.Express {
  [Guid("28782936-E99D-4ff4-866E-4FF06447D693")]
  public class Package : IVsPackage, IVsInstalledProduct, IServiceProvider {
    /// <summary>
    /// Set once by Close and never reset, so an instance cannot be sited again after closing.
    /// </summary>
    bool m_Zombied = false;

    int IVsPackage.Close() {
      if(m_Zombied)
        return VSConstants.E_UNEXPECTED;
      // Marked before tearing down so that a repeated Close returns E_UNEXPECTED instead of
      // clearing the services a second time.
      m_Zombied = true;
      Services.TearDown();
      return VSConstants.S_OK;
    }

    int IVsPackage.CreateTool(ref Guid rguidPersistenceSlot) {
      return VSConstants.E_NOTIMPL;
    }

    int IVsPackage.GetAutomationObject(string pszPropName, out object ppDisp) {
      ppDisp = null;
      return VSConstants.E_NOTIMPL;
    }

    int IVsPackage.GetPropertyPage(ref Guid rguidPage, VSPROPSHEETPAGE[] ppage) {
      return VSConstants.E_NOTIMPL;
    }

    int IVsPackage.QueryClose(out int pfCanClose) {
      // A value of 1 lets closing proceed; the package never vetoes a shutdown.
      pfCanClose = 1;
      return VSConstants.S_OK;
    }

    int IVsPackage.ResetDefaults(uint grfFlags) {
      return VSConstants.E_NOTIMPL;
    }

    int IVsPackage.SetSite(IServiceProvider psp) {
      // Rejecting null here returns E_INVALIDARG, where Services.SetUp would instead throw
      // ArgumentNullException.
      if(psp == null)
        return VSConstants.E_INVALIDARG;
      if(m_Zombied)
        return VSConstants.E_UNEXPECTED;
      Services.SetUp(psp);
      return VSConstants.S_OK;
    }

    int IVsInstalledProduct.IdBmpSplash(out uint pIdBmp) {
      pIdBmp = 0;
      return VSConstants.E_NOTIMPL;
    }

    int IVsInstalledProduct.IdIcoLogoForAboutbox(out uint pIdIco) {
      // Unlike the splash bitmap, an icon id is supplied, so this call reports S_OK.
      pIdIco = 101;
      return VSConstants.S_OK;
    }

    int IVsInstalledProduct.OfficialName(out string pbstrName) {
      pbstrName = Constants.OfficialName;
      return VSConstants.S_OK;
    }

    int IVsInstalledProduct.ProductDetails(out string pbstrProductDetails) {
      pbstrProductDetails = null;
      return VSConstants.E_NOTIMPL;
    }

    int IVsInstalledProduct.ProductID(out string pbstrPID) {
      pbstrPID = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString(2);
      return VSConstants.S_OK;
    }

    int IServiceProvider.QueryService(ref Guid guidService, ref Guid riid, out IntPtr ppvObject) {
      // The package offers no services of its own, so every request fails with a null pointer.
      ppvObject = IntPtr.Zero;
      return VSConstants.E_NOTIMPL;
    }
  }
}
