/*
 * Implements the Visual Studio package that hosts the add-in. SetSite starts the service wrapper,
 * gets cookies for the loaded and unloaded UI contexts, and hooks the Connect lifecycle events so
 * those contexts follow the add-in's state. It also reads auto-load context GUIDs from the
 * registry and registers for selection events. When one of those contexts becomes active, or
 * command 261 or 262 in the package's command group is executed, the add-in is found through the
 * DTE automation model and connected. ResetDefaults fills the toolbox, and Close undoes the hooks
 * and marks the package a zombie so later IVsPackage and IOleCommandTarget calls return
 * E_UNEXPECTED.
 */
#region Imports...
using System;
using System.ComponentModel;
using System.Collections;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.IO;
using System.Windows.Forms;
using System.Drawing.Design;
using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.Diagnostics.Core;
using DevExpress.SolriNex.Core;
using DevExpress.ZenmeRix.Common;
using DevExpress.ZenmeRix.Interop;
using DevExpress.ZenmeRix.Win32;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell.Interop;
using EnvDTE;
using Microsoft.Win32;
using DevExpress.ZenmeRix.Controls.Utils;
using DevExpress.ZenmeRix.Controls.XtraBars;
using DevExpress.ZenmeRix.Controls.LookAndFeel;
using Version = System.Version;
#endregion

namespace DevExpress.ZenmeRix.Shell {
   using SolriNex = DevExpress.SolriNex.Core.SolriNex;
   /// <summary>
   /// COM identity of the package class; registration entries that refer to this GUID would no
   /// longer match if it changed.
   /// </summary>
   [Guid("BD359A86-BF88-4c4e-A7D2-6CDDA36C3B79")]
   public sealed class Package : IVsPackage, IVsInstalledProduct, IOleCommandTarget, IVsSelectionEvents {
      #region Nested Definitions...
      /// <summary>
      /// Three-way result, so a failed shell query (Failure) stays distinct from a real answer of
      /// not being in command-line mode (False).
      /// </summary>
      enum CommandLineModeResult {
         True,
         False,
         Failure
      }
      #endregion

      #region Constants...
      /// <summary>
      /// Used both as a toolbox tab name and as the name of the default Allow filter attached to
      /// each toolbox item.
      /// </summary>
      const string STR_ZenmeRix = "ZenmeRix";
      /// <summary>
      /// Toolbox tab names, passed as the category argument of AddToolboxItem.
      /// </summary>
      const string STR_ZenmeRixExtensionsProviders = "ZenmeRix: Extensions & Providers";
      const string STR_ZenmeRixControlsWinLib = "ZenmeRix: Controls - DX WinLib";
      const string STR_ZenmeRixControlsWin = "ZenmeRix: Controls - DX Win";
      /// <summary>
      /// Simple assembly names; GetZenmeRixType combines each with this assembly's version, culture
      /// and public key token to form a full assembly-qualified name.
      /// </summary>
      const string STR_DevExpressSolriNexCore = "DevExpress.SolriNex.Core";
      const string STR_DevExpressSolriNexPlugInCore = "DevExpress.SolriNex.PlugInCore";
      const string STR_DevExpressSolriNexUserControls = "DevExpress.SolriNex.UserControls";
      const string STR_DevExpressSolriNexExtensions = "DevExpress.SolriNex.Extensions";
      #endregion

      #region Fields...
      /// <summary>
      /// Set by Close and never cleared; once true, the IVsPackage and IOleCommandTarget members
      /// reject calls with E_UNEXPECTED, so SetSite cannot restart the package.
      /// </summary>
      bool m_Zombie;
      /// <summary>
      /// Cookie from AdviseSelectionEvents in SetSite, handed back to UnadviseSelectionEvents in
      /// Close.
      /// </summary>
      uint m_SelectionEventsCookie;
      /// <summary>
      /// Each context cookie has a flag recording whether its lookup succeeded. SetLoadedContext
      /// and SetUnloadedContext do nothing while the matching flag is false, so a cookie that was
      /// never obtained is never used.
      /// </summary>
      uint m_LoadedContextCookie;
      bool m_HasLoadedContext;
      uint m_UnloadedContextCookie;
      bool m_HasUnloadedContext;
      private DefaultLookAndFeel m_LookAndFeel;
      private DefaultBarAndDockingController m_BarAndDockingController;
      /// <summary>
      /// Cookies of the contexts read by LoadAutoLoadContexts, stored as boxed uint values.
      /// ArrayList.Contains compares these by value, which is what lets OnCmdUIContextChanged match
      /// an incoming cookie.
      /// </summary>
      private ArrayList m_AutoLoadContextCookies = new ArrayList();
      #endregion

      #region Construction...
      /// <summary>
      /// Registers the executing assembly with AssemblyManager as soon as the shell creates the
      /// package, before SetSite runs.
      /// </summary>
      public Package() {
         AssemblyManager.RegisterAssembly(Assembly.GetExecutingAssembly());
      }
      #endregion

      #region Event handlers...
      /// <summary>
      /// These handlers keep the two UI contexts in step: loading clears unloaded, loaded sets
      /// loaded, unloading clears loaded, and unloaded sets unloaded. Neither context is switched
      /// on until the operation in progress completes.
      /// </summary>
      void Connect_Loading(LoadingEventArgs ea) {
         SetUnloadedContext(false);
      }
      void Connect_Loaded(LoadedEventArgs ea) {
         SetLoadedContext(true);
      }
      void Connect_Unloading(UnloadingEventArgs ea) {
         SetLoadedContext(false);
      }
      void Connect_Unloaded(UnloadedEventArgs ea) {
         SetUnloadedContext(true);
      }
      #endregion

      #region Methods...
      /// <summary>
      /// Reads a shell property through IVsShell.GetProperty and treats it as a bool. Failure comes
      /// back when the shell service cannot be obtained or the call returns a failed HRESULT;
      /// otherwise True or False follows the property value.
      /// </summary>
      CommandLineModeResult InCommandLineMode() {
         object oVsShell = VisualStudioServices.Query<SVsShell, IVsShell>();
         if (oVsShell == null) {
            return CommandLineModeResult.Failure;
         }
         IVsShell vsShell = (IVsShell)oVsShell;
         object oInCommandLineMode;
         if (HResult.Failed(vsShell.GetProperty(-9022, out oInCommandLineMode))) {
            return CommandLineModeResult.Failure;
         }
         if (!((bool)oInCommandLineMode)) {
            return CommandLineModeResult.False;
         }
         return CommandLineModeResult.True;
      }
      /// <summary>
      /// Switches the loaded context through SetCmdUIContext, passing 1 for active and 0 for
      /// inactive. A failed HRESULT is only logged as a warning with a stack trace, so callers such
      /// as the Connect handlers never see the failure.
      /// </summary>
      void SetLoadedContext(bool active) {
         if (!m_HasLoadedContext) {
            return;
         }
         int result = VisualStudioServices.VsShellMonitorSelection.SetCmdUIContext(m_LoadedContextCookie, active ? 1 : 0);
         if (HResult.Failed(result)) {
            Log.SendWarningWithStackTrace("Bad HRESULT (0x{0:x8} returned from IVsMonitorSelection.SetCmdUIContext() for UICONTEXT_ZenmeRixLoaded with value of {1}.", result, active);
         }
      }
      /// <summary>
      /// Same as SetLoadedContext, but for the unloaded context with its own cookie and flag.
      /// </summary>
      void SetUnloadedContext(bool active) {
         if (!m_HasUnloadedContext) {
            return;
         }
         int result = VisualStudioServices.VsShellMonitorSelection.SetCmdUIContext(m_UnloadedContextCookie, active ? 1 : 0);
         if (HResult.Failed(result)) {
            Log.SendWarningWithStackTrace("Bad HRESULT (0x{0:x8} returned from IVsMonitorSelection.SetCmdUIContext() for UICONTEXT_ZenmeRixUnloaded with value of {1}.", result, active);
         }
      }
      /// <summary>
      /// Builds a "major.minor" string from the host process's main module product version; for
      /// example, ProductMajorPart 9 and ProductMinorPart 0 give "9.0". Returns an empty string if
      /// the process, module or version info is null.
      /// </summary>
      string GetVersion() {
         System.Diagnostics.Process currentProcess = System.Diagnostics.Process.GetCurrentProcess();
         if (currentProcess == null) {
            return string.Empty;
         }
         ProcessModule mainModule = currentProcess.MainModule;
         if (mainModule == null) {
            return string.Empty;
         }
         FileVersionInfo fileVersionInfo = mainModule.FileVersionInfo;
         if (fileVersionInfo == null) {
            return string.Empty;
         }
         return string.Concat(fileVersionInfo.ProductMajorPart, ".", fileVersionInfo.ProductMinorPart);
      }
      /// <summary>
      /// Opens parentKey\path read-only after demanding registry read permission on the combined
      /// name. A null parent, a null or empty path, a missing subkey, a denied demand or any
      /// exception from OpenSubKey all yield null.
      /// </summary>
      RegistryKey OpenKey(RegistryKey parentKey, string path) {
         if (parentKey == null) {
            return null;
         }
         if (path == null || path.Length == 0) {
            return null;
         }
         try {
            new RegistryPermission(RegistryPermissionAccess.Read, System.IO.Path.Combine(parentKey.Name, path)).Demand();
            return parentKey.OpenSubKey(path);
         }
         catch {
            return null;
         }
      }
      /// <summary>
      /// Auto-load contexts are ignored whenever ZenmeRixPaths reports IsFullProductsInstalled as
      /// true.
      /// </summary>
      bool IsAutoLoadDisabled() {
         return ZenmeRixPaths.GetInstance().IsFullProductsInstalled();
      }
      /// <summary>
      /// Reads the subkey AutoLoadContexts-&lt;version&gt; under the product registry root, so
      /// version "9.0" gives AutoLoadContexts-9.0. The local machine hive is tried only when the
      /// current user hive lacks the key, so a per-user key fully replaces the machine one. Only
      /// value names are used; value data is never read.
      /// </summary>
      void LoadAutoLoadContexts() {
         if (IsAutoLoadDisabled()) {
            return;
         }
         string path = System.IO.Path.Combine(ZenmeRixPaths.GetInstance().RegistryRoot, string.Format("AutoLoadContexts-{0}", GetVersion()));
         RegistryKey registryKey = OpenKey(Microsoft.Win32.Registry.CurrentUser, path);
         if (registryKey == null) {
            registryKey = OpenKey(Microsoft.Win32.Registry.LocalMachine, path);
         }
         if (registryKey == null) {
            return;
         }
         string[] valueNames = registryKey.GetValueNames();
         if (valueNames == null || valueNames.Length == 0) {
            return;
         }
         for (int i = 0; i < valueNames.Length; i++) {
            // Each value name must be a GUID string. Any other name, including the default
            // value, is skipped so later contexts are still added.
            Guid rguidContext;
            try {
               rguidContext = new Guid(valueNames[i]);
            }
            catch {
               continue;
            }
            uint currentContextCookie;
            // A GUID whose cookie lookup fails is skipped without logging.
            if (HResult.Succeeded(VisualStudioServices.VsShellMonitorSelection.GetCmdUIContextCookie(ref rguidContext, out currentContextCookie))) {
               m_AutoLoadContextCookies.Add(currentContextCookie);
            }
         }

      }
      /// <summary>
      /// Looks up the add-in first by the name "SolriNex". If that yields null, it scans for an
      /// entry whose Guid matches the fixed GUID string, ignoring case. Returns null when DTE or
      /// its AddIns collection is unavailable or nothing matches.
      /// </summary>
      AddIn FindZenmeRixAddIn() {
         DTE dte = VisualStudioServices.Query<SDTE, DTE>();
         if (dte == null) {
            return null;
         }
         if (dte.AddIns == null) {
            return null;
         }
         AddIn addIn = dte.AddIns.Item("SolriNex");
         if (addIn == null) {
            string addInGuid = "{7EB58660-96F1-49CF-B8AF-F47152B8CE29}";
            int count = dte.AddIns.Count;
            // AddIns is indexed from 1 through Count inclusive. An entry that throws while its
            // item or Guid is read is skipped, so the scan goes on.
            for (int i = 1; i <= count; i++) {
               AddIn current = null;
               string currentGuid = string.Empty;
               try {
                  current = dte.AddIns.Item(i);
                  currentGuid = current.Guid;
               }
               catch {
                  continue;
               }
               if (string.Compare(currentGuid, addInGuid, true) == 0) {
                  addIn = current;
                  break;
               }
            }
         }
         return addIn;
      }
      /// <summary>
      /// Connects the add-in by setting Connected to true. It does nothing when the add-in is not
      /// found or already connected, so repeated calls from Exec and OnCmdUIContextChanged do not
      /// reconnect it.
      /// </summary>
      void LoadZenmeRixAddIn() {
         AddIn zenmerixAddIn = FindZenmeRixAddIn();
         if (zenmerixAddIn == null) {
            return;
         }
         if (zenmerixAddIn.Connected) {
            return;
         }
         zenmerixAddIn.Connected = true;
      }
      /// <summary>
      /// Copies this assembly's version, culture and public key token into a new AssemblyName whose
      /// simple name is assemblyName, then resolves typeName with throwOnError true. For example,
      /// typeName X and assemblyName Y give "X, Y, Version=…, Culture=…, PublicKeyToken=…". The
      /// target assembly must therefore share this assembly's version and key.
      /// </summary>
      private Type GetZenmeRixType(string typeName, string assemblyName) {
         AssemblyName executingAssemblyName = Assembly.GetExecutingAssembly().GetName();
         AssemblyName assemblyNameObject = new AssemblyName();
         if (executingAssemblyName.Version != null) {
            assemblyNameObject.Version = (Version)executingAssemblyName.Version.Clone();
         }
         if (executingAssemblyName.CultureInfo != null) {
            assemblyNameObject.CultureInfo = (System.Globalization.CultureInfo)executingAssemblyName.CultureInfo.Clone();
         }
         assemblyNameObject.SetPublicKeyToken(executingAssemblyName.GetPublicKeyToken());
         assemblyNameObject.Name = assemblyName;
         return Type.GetType(string.Format("{0}, {1}", typeName, assemblyNameObject), true);
      }
      private ToolboxItem GetZenmeRixToolboxItem(string typeName, string assemblyName) {
         return new ToolboxItem(GetZenmeRixType(typeName, assemblyName));
      }
      private ToolboxItemFilterAttribute GetDefaultFilter() {
         return new System.ComponentModel.ToolboxItemFilterAttribute(STR_ZenmeRix, System.ComponentModel.ToolboxItemFilterType.Allow);
      }
      /// <summary>
      /// Overload that attaches only the default Allow filter for STR_ZenmeRix.
      /// </summary>
      private void AddToolboxItem(IToolboxService toolboxService, string category, string typeName, string assemblyName) {
         AddToolboxItem(toolboxService, category, typeName, assemblyName, new ToolboxItemFilterAttribute[] { GetDefaultFilter() });
      }
      /// <summary>
      /// Any exception, such as a type that does not resolve in GetZenmeRixType, is swallowed. A
      /// failure drops only that item, and LoadToolboxItems goes on adding the rest.
      /// </summary>
      private void AddToolboxItem(IToolboxService toolboxService, string category, string typeName, string assemblyName, params ToolboxItemFilterAttribute[] filters) {
         try {
            ToolboxItem toolboxItem = GetZenmeRixToolboxItem(typeName, assemblyName);
            toolboxItem.Filter = filters;
            toolboxService.AddToolboxItem(toolboxItem, category);
         } catch (Exception) {
         }
      }
      /// <summary>
      /// Returns E_FAIL only when the toolbox service is unavailable; otherwise it returns S_OK,
      /// even if some items failed, because AddToolboxItem hides per-item errors.
      /// </summary>
      int LoadToolboxItems() {
         // Add toolbox items to the global toolbox

         object oToolboxService = VisualStudioServices.Query<IToolboxService, IToolboxService>();
         if (oToolboxService == null) {
            return HResult.E_FAIL;
         }
         IToolboxService toolboxService = (IToolboxService)oToolboxService;

         // Extension and provider types go to the providers tab and are resolved from the
         // Extensions and Core assemblies.
         AddToolboxItem(toolboxService, STR_ZenmeRixExtensionsProviders, "DevExpress.SolriNex.Extensions.CodeMetricProvider", STR_DevExpressSolriNexExtensions);
         AddToolboxItem(toolboxService, STR_ZenmeRixExtensionsProviders, "DevExpress.SolriNex.Extensions.ContextProvider", STR_DevExpressSolriNexExtensions);
         AddToolboxItem(toolboxService, STR_ZenmeRixExtensionsProviders, "DevExpress.SolriNex.Extensions.DuplicateLineExtension", STR_DevExpressSolriNexExtensions);
         AddToolboxItem(toolboxService, STR_ZenmeRixExtensionsProviders, "DevExpress.SolriNex.Extensions.IntellassistExtension", STR_DevExpressSolriNexExtensions);
         AddToolboxItem(toolboxService, STR_ZenmeRixExtensionsProviders, "DevExpress.SolriNex.Extensions.LanguageExtension", STR_DevExpressSolriNexExtensions);
         AddToolboxItem(toolboxService, STR_ZenmeRixExtensionsProviders, "DevExpress.SolriNex.Extensions.SelectionInversionExtension", STR_DevExpressSolriNexExtensions);
         AddToolboxItem(toolboxService, STR_ZenmeRixExtensionsProviders, "DevExpress.SolriNex.Extensions.SmartPasteExtension", STR_DevExpressSolriNexExtensions);
         AddToolboxItem(toolboxService, STR_ZenmeRixExtensionsProviders, "DevExpress.SolriNex.Extensions.StringProvider", STR_DevExpressSolriNexExtensions);
         AddToolboxItem(toolboxService, STR_ZenmeRixExtensionsProviders, "DevExpress.SolriNex.Extensions.TutorialContentProvider", STR_DevExpressSolriNexExtensions);
         AddToolboxItem(toolboxService, STR_ZenmeRixExtensionsProviders, "DevExpress.SolriNex.Extensions.TutorialPageProvider", STR_DevExpressSolriNexExtensions);
         AddToolboxItem(toolboxService, STR_ZenmeRixExtensionsProviders, "DevExpress.SolriNex.Core.CodeProvider", STR_DevExpressSolriNexCore);
         AddToolboxItem(toolboxService, STR_ZenmeRixExtensionsProviders, "DevExpress.SolriNex.Core.IssueProvider", STR_DevExpressSolriNexCore);
         // From here on, items go to the ZenmeRix tab and are resolved from the Core, PlugInCore
         // and UserControls assemblies.
         AddToolboxItem(toolboxService, STR_ZenmeRix, "DevExpress.SolriNex.Core.Action", STR_DevExpressSolriNexCore);
         AddToolboxItem(toolboxService, STR_ZenmeRix, "DevExpress.SolriNex.PlugInCore.ActionHint", STR_DevExpressSolriNexPlugInCore);
         AddToolboxItem(toolboxService, STR_ZenmeRix, "DevExpress.SolriNex.PlugInCore.AnimatedArrow", STR_DevExpressSolriNexPlugInCore);
         AddToolboxItem(toolboxService, STR_ZenmeRix, "DevExpress.SolriNex.PlugInCore.AnimationFrame", STR_DevExpressSolriNexPlugInCore);
         AddToolboxItem(toolboxService, STR_ZenmeRix, "DevExpress.SolriNex.Core.BigFeedback", STR_DevExpressSolriNexCore);
         AddToolboxItem(toolboxService, STR_ZenmeRix, "DevExpress.SolriNex.UserControls.CodeView", STR_DevExpressSolriNexUserControls);
         AddToolboxItem(toolboxService, STR_ZenmeRix, "DevExpress.SolriNex.UserControls.ContextPicker", STR_DevExpressSolriNexUserControls);
         // This type also gets a Prevent filter named "ZenmeRixEvents" in addition to the default
         // Allow filter for "ZenmeRix".
         AddToolboxItem(toolboxService, STR_ZenmeRix, "DevExpress.ZenmeRix.PlugInCore.ZenmeRixEvents", STR_DevExpressSolriNexPlugInCore, new ToolboxItemFilterAttribute[2] { GetDefaultFilter(), new ToolboxItemFilterAttribute("ZenmeRixEvents", ToolboxItemFilterType.Prevent) });
         AddToolboxItem(toolboxService, STR_ZenmeRix, "DevExpress.SolriNex.PlugInCore.LocatorBeacon", STR_DevExpressSolriNexPlugInCore);
         AddToolboxItem(toolboxService, STR_ZenmeRix, "DevExpress.SolriNex.Core.ShortcutsHint", STR_DevExpressSolriNexCore);
         AddToolboxItem(toolboxService, STR_ZenmeRix, "DevExpress.SolriNex.PlugInCore.SourceRangeHighlight", STR_DevExpressSolriNexPlugInCore);
         AddToolboxItem(toolboxService, STR_ZenmeRix, "DevExpress.SolriNex.Core.TextCommand", STR_DevExpressSolriNexCore);

         return HResult.S_OK;
      }
      #endregion

      #region IVsPackage Members...
      /// <summary>
      /// Rejects a null provider with E_INVALIDARG and a closed package with E_UNEXPECTED. Start
      /// receives the service provider before any other VisualStudioServices member is used. Both
      /// context cookies are fetched before the Connect handlers, which toggle those contexts, are
      /// attached.
      /// </summary>
      int IVsPackage.SetSite(Microsoft.VisualStudio.OLE.Interop.IServiceProvider pSP) {
         if (pSP == null) {
            return HResult.E_INVALIDARG;
         }
         if (m_Zombie) {
            return HResult.E_UNEXPECTED;
         }
         VisualStudioServices.Start(pSP);

         // Each lookup's success is kept in its flag, so a context without a cookie is simply
         // never toggled later.
         Guid loadedContext = Constants.ZenmeRixLoadedContext;
         m_HasLoadedContext = HResult.Succeeded(VisualStudioServices.VsShellMonitorSelection.GetCmdUIContextCookie(ref loadedContext, out m_LoadedContextCookie));

         Guid unloadedContext = Constants.ZenmeRixUnloadedContext;
         m_HasUnloadedContext = HResult.Succeeded(VisualStudioServices.VsShellMonitorSelection.GetCmdUIContextCookie(ref unloadedContext, out m_UnloadedContextCookie));
         
         // This should not be needed, but we'll do it anyway...
         SetUnloadedContext(false);
         // After these two calls the unloaded context is active and the loaded context has not
         // been touched.
         SetUnloadedContext(true);

         Connect.Loading += new LoadingEventHandler(Connect_Loading);
         Connect.Loaded += new LoadedEventHandler(Connect_Loaded);
         Connect.Unloading += new UnloadingEventHandler(Connect_Unloading);
         Connect.Unloaded += new UnloadedEventHandler(Connect_Unloaded);

         // Runs before AdviseSelectionEvents, so the auto-load cookie list is filled before any
         // OnCmdUIContextChanged callback can check it.
         LoadAutoLoadContexts();

         // Registers this package as the IVsSelectionEvents sink whose callbacks drive
         // auto-loading.
         VisualStudioServices.VsShellMonitorSelection.AdviseSelectionEvents(this, out m_SelectionEventsCookie);

			// Sets the controls library's default look and feel and its bar and docking paint
			// style. These fields keep the objects referenced until Close sets them to null.
			m_LookAndFeel = new DefaultLookAndFeel();
			m_LookAndFeel.LookAndFeel.SetWindowsXPStyle();

			m_BarAndDockingController = new DefaultBarAndDockingController();
			m_BarAndDockingController.Controller.LookAndFeel.UseDefaultLookAndFeel = false;
			m_BarAndDockingController.Controller.PaintStyleName = "OfficeXP";

			ToolTipController.DefaultController.ToolTipType = ToolTipType.SuperTip;

         return HResult.S_OK;
      }
      /// <summary>
      /// Answers the shell's reset request by repopulating the toolbox. grfFlags is ignored, and
      /// the result is LoadToolboxItems' HRESULT.
      /// </summary>
      int IVsPackage.ResetDefaults(uint grfFlags) {
         if (m_Zombie) {
            return HResult.E_UNEXPECTED;
         }
         return LoadToolboxItems();
      }
      /// <summary>
      /// CreateTool, GetAutomationObject and GetPropertyPage all report E_NOTIMPL on a live
      /// package.
      /// </summary>
      int IVsPackage.CreateTool(ref Guid rguidPersistenceSlot) {
         if (m_Zombie) {
            return HResult.E_UNEXPECTED;
         }
         return HResult.E_NOTIMPL;
      }
      /// <summary>
      /// A second Close returns E_UNEXPECTED before touching anything. m_Zombie is set before
      /// VisualStudioServices.Stop, and the auto-load cookie list is left as it is.
      /// </summary>
      int IVsPackage.Close() {
         if (m_Zombie) {
            return HResult.E_UNEXPECTED;
         }
         // Detaching with new delegates works because delegate equality compares target and
         // method, so these remove the handlers added in SetSite.
         Connect.Loading -= new LoadingEventHandler(Connect_Loading);
         Connect.Loaded -= new LoadedEventHandler(Connect_Loaded);
         Connect.Unloading -= new UnloadingEventHandler(Connect_Unloading);
         Connect.Unloaded -= new UnloadedEventHandler(Connect_Unloaded);
         VisualStudioServices.VsShellMonitorSelection.UnadviseSelectionEvents(m_SelectionEventsCookie);
			m_BarAndDockingController = null;
			m_LookAndFeel = null;
			m_Zombie = true;
         VisualStudioServices.Stop();
         return HResult.S_OK;
      }
      int IVsPackage.GetAutomationObject(string pszPropName, out object ppDisp) {
         // ppDisp is assigned before the zombie check because an out parameter must be set on
         // every return path.
         ppDisp = null;
         if (m_Zombie) {
            return HResult.E_UNEXPECTED;
         }
         return HResult.E_NOTIMPL;
      }
      int IVsPackage.GetPropertyPage(ref Guid rguidPage, VSPROPSHEETPAGE[] ppage) {
         if (m_Zombie) {
            return HResult.E_UNEXPECTED;
         }
         return HResult.E_NOTIMPL;
      }
      int IVsPackage.QueryClose(out int pfCanClose) {
         // Set before the zombie check for the same out-parameter rule, so even a closed package
         // reports that it can close.
         pfCanClose = 1; // TRUE
         if (m_Zombie) {
            return HResult.E_UNEXPECTED;
         }
         return HResult.S_OK;
      }
      #endregion

      #region IVsInstalledProduct Members...
      /// <summary>
      /// IVsInstalledProduct members have no zombie check and return fixed values.
      /// </summary>
      int IVsInstalledProduct.IdBmpSplash(out uint pIdBmp) {
         pIdBmp = 101;
         return HResult.S_OK;
      }
      int IVsInstalledProduct.IdIcoLogoForAboutbox(out uint pIdIco) {
         pIdIco = 102;
         return HResult.S_OK;
      }
      int IVsInstalledProduct.ProductID(out string pbstrPID) {
         pbstrPID = Assembly.GetExecutingAssembly().GetName().Version.ToString(2);
         return HResult.S_OK;
      }
      int IVsInstalledProduct.OfficialName(out string pbstrName) {
         pbstrName = "ZenmeRix for Visual Studio";
         return HResult.S_OK;
      }
      int IVsInstalledProduct.ProductDetails(out string pbstrProductDetails) {
         pbstrProductDetails = "ZenmeRix for Visual Studio";
         return HResult.S_OK;
      }
      #endregion

      #region IOleCommandTarget Members...
      /// <summary>
      /// Only commands 261 and 262 in Constants.CommandGroup do anything, and what they do is
      /// connect the add-in. Every command on a live package, handled or not, gets S_OK.
      /// </summary>
      int IOleCommandTarget.Exec(ref Guid pguidCmdGroup, uint nCmdID, uint nCmdexecopt, IntPtr pvaIn, IntPtr pvaOut) {
         if (m_Zombie) {
            return HResult.E_UNEXPECTED;
         }

         if (nCmdID == 261 || nCmdID == 262) {
            if (pguidCmdGroup == Constants.CommandGroup) {
               LoadZenmeRixAddIn();
            }
         }

         return HResult.S_OK;
      }
      /// <summary>
      /// Returns S_OK without touching prgCmds or pCmdText, so command flags and text stay as the
      /// caller passed them.
      /// </summary>
      int IOleCommandTarget.QueryStatus(ref Guid pguidCmdGroup, uint cCmds, OLECMD[] prgCmds, IntPtr pCmdText) {
         if (m_Zombie) {
            return HResult.E_UNEXPECTED;
         }
         return HResult.S_OK;
      }
      #endregion

      #region IVsSelectionEvents Members...
      /// <summary>
      /// Selection and element-value changes are acknowledged without action; only UI context
      /// changes lead to work.
      /// </summary>
      int IVsSelectionEvents.OnSelectionChanged(IVsHierarchy pHierOld, uint itemidOld, IVsMultiItemSelect pMISOld, ISelectionContainer pSCOld, IVsHierarchy pHierNew, uint itemidNew, IVsMultiItemSelect pMISNew, ISelectionContainer pSCNew) {
         return HResult.S_OK;
      }
      int IVsSelectionEvents.OnCmdUIContextChanged(uint dwCmdUICookie, int fActive) {
         // Four conditions must all hold: the core is unloaded, the context became active (fActive
         // 1), its cookie is one read from the registry, and manual loading is off.
         // LoadedAsAutoLoadContext is set before LoadZenmeRixAddIn runs.
         if (SolriNex.IsUnloaded && fActive == 1 && m_AutoLoadContextCookies.Contains(dwCmdUICookie) && !ZenmeRixPaths.GetInstance().LoadManually) {
            Log.SendMsg(ImageType.Info, "Auto-load context activated. Loading ZenmeRix...");
            SolriNex.LoadedAsAutoLoadContext = true;
            LoadZenmeRixAddIn();
         }
         return HResult.S_OK;
      }
      int IVsSelectionEvents.OnElementValueChanged(uint elementid, object varValueOld, object varValueNew) {
         return HResult.S_OK;
      }
      #endregion
   }
}
