/*
 * Keeps a registry of tool windows keyed by the braced GUID string of their plug-in type and
 * exposes lookup, show and hide by string, Guid, Type or generic type. InitializeService creates
 * the registry and hooks three IDE events: on load it sorts the tool-window menu, on startup
 * completion it reopens the windows that were visible last session, and on shutdown it saves the
 * visible set. The saved set lives in an options storage named after the service, under a key that
 * includes the Visual Studio version, so each version keeps its own list. FinalizeService disposes
 * every registered window and drops the registry.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using DevExpress.SolriNex.Menus;
using DevExpress.ZenmeRix.Utils;
using Diag = DevExpress.SolriNex.Diagnostics;
using EnvDTE;
using Microsoft.VisualStudio.Shell.Interop;
using DevExpress.ZenmeRix.Controls.XtraEditors.Controls;

namespace DevExpress.SolriNex.Core
{
    public sealed class ToolWindowsServices : Service, IEnumerable<ToolWindow>
    {
        private Dictionary<string, ToolWindow> _ToolWindows;

        /// <summary>
        /// Not read or written in this class; it is internal and static, so any code in the
        /// assembly can set it.
        /// </summary>
        internal static bool LogToolWindowInfo;

        protected internal override void InitializeService(InitializeCause cause)
        {
            // Must exist before any Register call or lookup, since every member reads this
            // dictionary without a null check.
            _ToolWindows = new Dictionary<string, ToolWindow>();

            // Captured by the handlers below. When loaded at startup, windows are restored on
            // StartupComplete, which may also show the start page. When loaded later, they are
            // restored as soon as ZenmeRixLoaded fires.
            bool loadingAtStartUp = cause == InitializeCause.Startup;

            EventNexus.ZenmeRixLoaded +=
                new ZenmeRixLoadedEventHandler(
                    delegate(ZenmeRixLoadedEventArgs a)
                    {
                        SortMenus();
                        if (!loadingAtStartUp)
                        {
                            ShowStartUpWindows(false);
                        }
                    }
                    );
            EventNexus.StartupComplete +=
                new DefaultHandler(
                    delegate
                    {
                        // At startup the flag is true, which also allows the start page to open; a
                        // late load has already restored windows in the ZenmeRixLoaded handler.
                        ShowStartUpWindows(loadingAtStartUp);
                    }
                    );

            EventNexus.BeginShutdown +=
                new DefaultHandler(
                    delegate
                    {
                        StoreStartUpWindows();
                    }
                    );
        }

        protected internal override void FinalizeService(FinalizeCause cause)
        {
            // Each window is disposed, then the dictionary is dropped, so lookups after this point
            // fail rather than returning disposed windows.
            foreach (ToolWindow toolWindow in _ToolWindows.Values)
            {
                toolWindow.Dispose();
            }
            _ToolWindows = null;
        }

        protected internal override string Name
        {
            get { return "ToolWindows"; }
        }

        private DecoupledStorage GetStorage()
        {
            // Resolves to the storage named "ToolWindows Service"; callers dispose it after each
            // read or write.
            return SolriNex.Options.GetStorage(string.Format("{0} Service", Name));
        }

        private static bool IsVisible(KeyValuePair<string, ToolWindow> pair)
        {
            return pair.Value.Visible;
        }

        private List<string> GetVisibleWindowsIds()
        {
            // Collects the keys whose window is currently visible, in the dictionary's enumeration
            // order.
            return DictionaryUtils.FindAllKeys(_ToolWindows, IsVisible);
        }

        private IEnumerable<string> LoadStartUpWindows()
        {
            // The key includes the VS version, for example "ToolWindows_" followed by the version
            // string, so a window left open in one version is not reopened in another.
            string settingsStoreName = string.Format("ToolWindows_{0}", SolriNex.VSSettings.VisualStudioVersion);
            using (DecoupledStorage s = GetStorage())
                return s.ReadStrings(settingsStoreName, "Visible");
        }

        private void ShowStartUpWindows(bool startup)
        {
            ToolWindow toolWindow;
            foreach (string id in LoadStartUpWindows())
            {
                // Ids saved last time but no longer registered are skipped silently.
                if (_ToolWindows.TryGetValue(id, out toolWindow))
                    toolWindow.Show();
            }
            // The start page opens only on the startup path and only when the IDE's at-startup
            // option asks for it.
            if (startup && SolriNex.VSSettings.GetAtStartUpValue() == AtStartUpValue.ShowStartPage)
                SolriNex.Windows.ShowStartPage();
        }

        private void StoreStartUpWindows()
        {
            string settingsStoreName = string.Format("ToolWindows_{0}", SolriNex.VSSettings.VisualStudioVersion);
            using (DecoupledStorage s = GetStorage())
                s.WriteStrings(settingsStoreName, "Visible", GetVisibleWindowsIds().ToArray());
        }

        /// <summary>
        /// Orders plain items before headings, then by caption. For example, a button "Zeta"
        /// (weight 0) against a heading "Alpha" (weight 1) returns -1, so the button comes first
        /// despite its caption; two buttons fall through to String.Compare, which is
        /// culture-sensitive.
        /// </summary>
        private static int CompareMenuControls(IMenuControl x, IMenuControl y)
        {
            int xWeight = (x.Type == ControlType.MenuHeading) ? 1 : 0;
            int yWeight = (y.Type == ControlType.MenuHeading) ? 1 : 0;

            if (xWeight < yWeight)
            {
                return -1;
            }
            if (xWeight > yWeight)
            {
                return 1;
            }

            return String.Compare(x.Caption, y.Caption);
        }

        private void SortMenu(IMenuPopup menu)
        {
            // Copies the items so the sort does not change the menu while it is read; null entries
            // are dropped before sorting because the comparer dereferences both arguments.
            List<IMenuControl> items = new List<IMenuControl>(menu);
            items.RemoveAll(Predicates.IsNull);
            items.Sort(CompareMenuControls);
            // Moving each item to index 0 from last to first leaves them in sorted order: with
            // sorted [A, B, C], moving C, then B, then A to the front yields A, B, C at the top.
            for (int i = items.Count - 1; i >= 0; i--)
            {
                items[i].MoveTo(0);
            }
        }

        private void SortMenus()
        {
            try
            {
                IMenuPopup menu = SolriNex.Menus.ToolWindows;
                if (menu == null)
                {
                    return;
                }

                SortMenu(menu);

                // Each submenu popup is sorted on its own after the top level; walking backwards
                // uses the indexes left by the top-level sort.
                for (int i = menu.Count - 1; i >= 0; --i)
                {
                    IMenuPopup popup = menu[i] as IMenuPopup;
                    if (popup != null)
                    {
                        SortMenu(popup);
                    }
                }

                // Sets BeginGroup on the first heading only, which draws one separator between the
                // plain items and the headings that the sort placed after them.
                for (int i = 0; i < menu.Count; i++)
                {
                    if (menu[i] != null && menu[i].Type == ControlType.MenuHeading)
                    {
                        menu[i].BeginGroup = true;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure is logged and swallowed so a menu problem cannot stop the loaded
                // event handler.
                Diag.ToolWindows.Log.SendException(ex);
            }
        }

        private ToolWindow GetToolWindow(string guid)
        {
            ToolWindow toolWindow;
            return _ToolWindows.TryGetValue(guid, out toolWindow) ? toolWindow : null;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public IToolWindowPlugIn GetPlugIn(string guid)
        {
            ToolWindow toolWindow = GetToolWindow(guid);
            return (toolWindow == null) ? null : toolWindow.PlugIn;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public IToolWindowPlugIn GetPlugIn(Guid guid)
        {
            // Format "B" gives the 32 hex digits in braces, the same form used as dictionary keys,
            // so every overload ends up at the string lookup.
            return GetPlugIn(guid.ToString("B"));
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public IToolWindowPlugIn GetPlugIn(Type type)
        {
            if (type == null)
                throw new ArgumentNullException("type");
            return GetPlugIn(type.GUID);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public IToolWindowPlugIn GetPlugIn<T>() where T : UserControl, IToolWindowPlugIn
        {
            return GetPlugIn(typeof(T).GUID);
        }

        public UserControl GetPlugInControl(string guid)
        {
            ToolWindow toolWindow = GetToolWindow(guid);
            return (toolWindow == null) ? null : toolWindow.PlugInControl;
        }

        public UserControl GetPlugInControl(Guid guid)
        {
            return GetPlugInControl(guid.ToString("B"));
        }

        public UserControl GetPlugInControl(Type type)
        {
            if (type == null)
                throw new ArgumentNullException("type");
            return GetPlugInControl(type.GUID);
        }

        public UserControl GetPlugInControl<T>() where T : UserControl, IToolWindowPlugIn
        {
            // Casts with as, so a registered control that is not of type T comes back as null.
            return GetPlugInControl(typeof(T).GUID) as T;
        }

        /// <summary>
        /// Returns null for an unknown id; otherwise hides the window and returns its DTE window.
        /// </summary>
        public EnvDTE.Window Hide(string guid)
        {
            ToolWindow toolWindow = GetToolWindow(guid);
            if (toolWindow == null)
                return null;

            toolWindow.Hide();
            return toolWindow.Window;
        }

        public EnvDTE.Window Hide(Guid guid)
        {
            return Hide(guid.ToString("B"));
        }

        public EnvDTE.Window Hide(Type type)
        {
            return Hide(type.GUID);
        }

        public EnvDTE.Window Hide<T>() where T : UserControl, IToolWindowPlugIn
        {
            return Hide(typeof(T).GUID);
        }

        public EnvDTE.Window Show(string guid)
        {
            ToolWindow toolWindow = GetToolWindow(guid);
            if (toolWindow == null)
                return null;

            toolWindow.Show();
            return toolWindow.Window;
        }

        public EnvDTE.Window Show(Guid guid)
        {
            return Show(guid.ToString("B"));
        }

        public EnvDTE.Window Show(Type type)
        {
            return Show(type.GUID);
        }

        public EnvDTE.Window Show<T>() where T : UserControl, IToolWindowPlugIn
        {
            return Show(typeof(T).GUID);
        }

        /// <summary>
        /// Three cases: a new GUID creates a window, adds a menu button when the tool-window menu
        /// exists, and hands it to the loader engine; an existing proxy entry receives the real
        /// type; any other existing entry is left alone and a warning is logged.
        /// </summary>
        internal void Register(Type type)
        {
            Guid guid = type.GUID;
            // Looks up by type.GUID, so two types sharing a GUID count as the same window.
            ToolWindow toolWindow = this[guid];

            if (toolWindow == null)
            {
                ToolWindow newOne = new ToolWindow(type);
                _ToolWindows.Add(guid.ToString("B"), newOne);
                if (SolriNex.Menus.ToolWindows != null)
                {
                    newOne.CreateMenuButton(SolriNex.Menus.ToolWindows);
                }
                SolriNex.LoaderEngine.RegisterToolWindow(newOne);
            }
            else if (toolWindow.IsProxy())
            {
                toolWindow.SetType(type);
            }
            else
            {
                Diag.ToolWindows.Log.SendWarning("ToolWindow \"{0:B}\" already registered.", guid);
            }
        }

        /// <summary>
        /// Registers by GUID with display data only and does not call the loader engine; a later
        /// Register(Type) with the same GUID takes the proxy branch if IsProxy reports true.
        /// </summary>
        internal void Register(Guid guid, TransparentBitmap image, string subMenu, string title)
        {
            if (this[guid] == null)
            {
                ToolWindow newOne = new ToolWindow(guid, image, subMenu, title);
                _ToolWindows.Add(guid.ToString("B"), newOne);
                if (SolriNex.Menus.ToolWindows != null)
                {
                    newOne.CreateMenuButton(SolriNex.Menus.ToolWindows);
                }
            }
            else
            {
                Diag.ToolWindows.Log.SendWarning("ToolWindow \"{0:B}\" already registered.", guid);
            }
        }

        /// <summary>
        /// Returns null rather than throwing when the GUID is not registered.
        /// </summary>
        public ToolWindow this[Guid guid]
        {
            get
            {
                ToolWindow toolWindow;
                return _ToolWindows.TryGetValue(guid.ToString("B"), out toolWindow) ? toolWindow : null;
            }
        }

        public ToolWindow this[Type type]
        {
            get
            {
                if (type == null)
                    throw new ArgumentNullException("type");
                ToolWindow toolWindow;
                return _ToolWindows.TryGetValue(type.GUID.ToString("B"), out toolWindow) ? toolWindow : null;
            }
        }

        /// <summary>
        /// Both enumerators walk the dictionary's values directly, so registering a window during
        /// enumeration would make the enumerator throw.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            return _ToolWindows.Values.GetEnumerator();
        }

        IEnumerator<ToolWindow> IEnumerable<ToolWindow>.GetEnumerator()
        {
            return _ToolWindows.Values.GetEnumerator();
        }
    }
}
