/*
 * Adds component classes from versioned assemblies to the Visual Studio 2005, 2008 and 2010
 * toolboxes, or removes them, and writes the matching WPF and Silverlight toolbox registry
 * entries. Main parses the switches into instance fields (app names, tab override, assembly path,
 * notify window handle, log file), then calls Run once per selected Visual Studio version; Run
 * sets vsVersion and calls Execute. ExecuteNonWpf loads the assemblies, collects and sorts the
 * types that qualify for the toolbox, and temporarily registers ToolBoxPackage. It then drives a
 * DTE instance to clean tabs and add items by raising a command in the ToolBoxPackage.menuGuid
 * group, while ExecuteWpf writes ToolboxControlsInstaller keys. The static platforms and products
 * tables map app names to platforms, tab names and assembly name patterns. hasErrors collects
 * failures into the exit code, and progress goes to the log, the console, the small status form or
 * a WM_COPYDATA message.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Text;
using Microsoft.Win32;
using System.Drawing.Design;
using System.Runtime.Serialization.Formatters.Binary;
using System.Web.UI.Design;
using System.Web.UI;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Web;
using EnvDTE;
using System.Drawing;

namespace ToolBoxCreator {
    public class toolBoxForm : Form {
        private PictureBox pictureBox1;
        private Label label1;
        private Label label2;
        /// <summary>
        /// Set by any logged failure and read at the end of Main, where true makes the exit code 1;
        /// most failures set it and processing continues.
        /// </summary>
        bool hasErrors = false;
        /// <summary>
        /// Absolute Environment.TickCount deadline used by the wait loop in CloseForm.
        /// </summary>
        int tick;
        /// <summary>
        /// Window handle from /HANDLE:; when nonzero, Notify sends WM_COPYDATA messages to it
        /// instead of updating the labels, and IsSilent keeps the form off-screen.
        /// </summary>
        int notifyHandle;
        /// <summary>
        /// Opened by /LOG:; while it is null, Log writes only to the console. It is static because
        /// Main and the static log helpers share it.
        /// </summary>
        static TextWriter log;
        /// <summary>
        /// Folder that holds the assemblies, taken from /PATH: with trailing spaces, quotes and
        /// backslashes removed; when it stays empty, autoDetectPath is set and the folder comes
        /// from the registry per app.
        /// </summary>
        string path = "";
        /// <summary>
        /// Version being processed (80, 90 or 100); Run sets it before each Execute call, and
        /// ExecuteNonWpf, ExecuteWpf and SendMessage read it.
        /// </summary>
        int vsVersion;
        /// <summary>
        /// True only when an argument equals /REMOVE in any case; it switches every pass from
        /// registering to unregistering.
        /// </summary>
        bool removeAction;
        bool showApps;
        /// <summary>
        /// True when no /PATH: was given; GetDllPath and the add loop in ExecuteNonWpf then resolve
        /// the folder through GetPath for each app.
        /// </summary>
        bool autoDetectPath;
        /// <summary>
        /// Set by /PLATFORM: or by an app list rewritten to it. It lets GetComponents fall back to
        /// Assembly.Load when a file is missing under an explicit path, and it suppresses
        /// per-component error notifications in RegisterComponent.
        /// </summary>
        bool processingPlatform = false;
        /// <summary>
        /// Set by /LEAVEPACKAGE; keeps the ToolBoxPackage registration in place after the DTE
        /// instance has been created.
        /// </summary>
        bool leavePackage = false;

        internal const int WM_USER = 0x0400;
        internal const int WM_NOTIFYTOOLBOX = WM_USER + 555;
        /// <summary>
        /// Win32 message that carries a COPYDATASTRUCT to another process; SendMessage uses it for
        /// every notification.
        /// </summary>
        internal const int WM_COPYDATA = 0x4A;
        /// <summary>
        /// App name that ParseArgs treats as a whole platform: an /APP: argument starting with it,
        /// or an /INI: first line equal to it (ignoring case), is rewritten to /PLATFORM:. Several
        /// platforms entries are built with it as their first argument.
        /// </summary>
        const string ExpressAppFrameworkAppName = "eXpressAppFramework";
        /// <summary>
        /// GUID of the AutoLoadPackages subkey where RegisterPackage adds the package GUID as a
        /// value and UnRegisterPackage removes it.
        /// </summary>
        static Guid loadGuid = new Guid("ADFC4E64-0397-11D1-9F4E-00A0C911004F");

        /// <summary>
        /// P/Invoke to user32 SendMessage with the COPYDATASTRUCT passed by reference, so the
        /// receiver gets a pointer to it in lParam. The call returns only after the target window
        /// has processed the message.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Ansi)]
        static extern IntPtr SendMessage(IntPtr hWnd, int msg, int wParam, ref COPYDATASTRUCT lParam);

        /// <summary>
        /// Notification kinds; SendMessage passes their ordinal values (Add 0, Delete 1, Error 2,
        /// Info 3) as wParam.
        /// </summary>
        enum NotifyAction {
            Add,
            Delete,
            Error,
            Info
        }

        /// <summary>
        /// Value of /TAB:; when non-empty it overrides every other tab choice in
        /// GetTabName(ComponentInfo), and it is the prefix used when a component has no platform.
        /// </summary>
        string tabName = "";
        /// <summary>
        /// App names gathered from /APP:, /INI: and /PLATFORM:. Duplicates are kept, and names that
        /// GetProduct cannot find are skipped later; CheckApp only needs one known name.
        /// </summary>
        ArrayList appNames = new ArrayList();
        /// <summary>
        /// Suffix that FormatAssemblyName puts in place of {0} in every product assembly pattern.
        /// It is also appended to "DX:" tab names and names the Silverlight registry key and the
        /// registry folder that GetRootPath reads.
        /// </summary>
        string dllSuffix = "v9.3";

        /// <summary>
        /// Platform table. ParseArgs matches /PLATFORM: names against PlatformName, and GetPlatform
        /// returns the first entry that lists an app directly or through a listed product's
        /// sub-products, so table order decides which platform an app belongs to when more than one
        /// could match. GetWebPlatform likewise returns the first entry flagged IsWeb.
        /// </summary>
        static Platform[] platforms = {
            new Platform("General", "DX: General", "XPO", "Linq"),
            new Platform("Win", "DX: Win", 
                "XtraGrid", "XtraBars", "XtraNavBar", "XtraPivotGrid", "XtraTreeList",
                "XtraPrintingSystem", "XtraReports", "XtraVerticalGrid", "XtraCharts", 
                "XtraLayout", "XtraSpellChecker", 
                "XtraWizard", "XtraGauges"),
            new Platform("WinCommon", "DX: WinLib", "XtraEditors"),
            new Platform("WinScheduler", "DX: WinScheduler", "XtraScheduler"),
            new Platform("SchedulerCore", "DX: SchedulerReporting", "XtraSchedulerCore"),
            new Platform("WinRichEdit", "DX: WinRichEdit", "XtraRichEdit"),
            new Platform("Web", "DX: Web", new string[] {
                "ASPxperience", "ASPxGauges", "ASPxGridView", "ASPxHtmlEditor", "ASPxPivotGrid",
                "ASPxSpellChecker", "ASPxTreeList" }, true
            ),
            new Platform("Web.GridView", "DX: Web.Editors", new string[] { "ASPxEditors" }, true ),
            new Platform("Web.Scheduler", "DX: Web.Scheduler", new string[] { "ASPxScheduler" , "ASPxEditors" }, true),
            new Platform(ExpressAppFrameworkAppName, "DX: XAF.General", ExpressAppFrameworkAppName),
            new Platform(ExpressAppFrameworkAppName, "DX: XAF.Web", new string[] { "eXpressAppFrameworkWeb" }, true),
            new Platform(ExpressAppFrameworkAppName, "DX: XAF.Win", "eXpressAppFrameworkWin"),
            new Platform(ExpressAppFrameworkAppName, "DX: XAF.Modules", "eXpressAppFrameworkModules"),
            new Platform(ExpressAppFrameworkAppName, "Connections", "eXpressAppFrameworkConnections"),
            new Platform(ExpressAppFrameworkAppName, "DX: XAF.Security", "eXpressAppFrameworkSecurity"),
            new Platform("Wpf", "DX: WPF", new string[] { "DXCharts", "DXGrid", "DXCarousel", "DXNavBar", "DXBars", "DXEditors",
                "DXDocking", "DXPrinting", "DXPivotGrid" }, false, true)
        };

        /// <summary>
        /// Product table: an AppName plus an assembly name pattern whose {0} FormatAssemblyName
        /// replaces with dllSuffix; nested entries are sub-products that GetComponents and
        /// ProcessWpfItem walk after their parent. GetProduct searches only this top level, so a
        /// name that exists only as a sub-product, such as XtraUtils, is skipped when listed in
        /// /APP:. Entries given IDE flags, such as the Linq ones, are skipped by GetComponents for
        /// other IDEs.
        /// </summary>
        static ProductItem[] products = new ProductItem[] {
            new ProductItem(ExpressAppFrameworkAppName, "DevExpress.ExpressApp.{0}"),
            new ProductItem("eXpressAppFrameworkWeb", "DevExpress.ExpressApp.Web.{0}"),
            new ProductItem("eXpressAppFrameworkWin", "DevExpress.ExpressApp.Win.{0}"),
            new ProductItem("eXpressAppFrameworkWWF", "DevExpress.Workflow.Base.{0}"),	
            new ProductItem("eXpressAppFrameworkModules", "DevExpress.ExpressApp.AuditTrail.{0}",
                new ProductItem("eXpressAppFrameworkModules", "DevExpress.ExpressApp.CloneObject.{0}"),
                new ProductItem("eXpressAppFrameworkModules", "DevExpress.ExpressApp.FileAttachment.Web.{0}"),
                new ProductItem("eXpressAppFrameworkModules", "DevExpress.ExpressApp.FileAttachment.Win.{0}"),
				new ProductItem("eXpressAppFrameworkModules", "DevExpress.ExpressApp.Objects.{0}"),
				new ProductItem("eXpressAppFrameworkModules", "DevExpress.ExpressApp.Printing.Win.{0}"),
				new ProductItem("eXpressAppFrameworkModules", "DevExpress.ExpressApp.Reports.{0}"),
                new ProductItem("eXpressAppFrameworkModules", "DevExpress.ExpressApp.Reports.Web.{0}"),
                new ProductItem("eXpressAppFrameworkModules", "DevExpress.ExpressApp.Reports.Win.{0}"),
                new ProductItem("eXpressAppFrameworkModules", "DevExpress.ExpressApp.Scheduler.Web.{0}"),
                new ProductItem("eXpressAppFrameworkModules", "DevExpress.ExpressApp.Scheduler.Win.{0}"),
                new ProductItem("eXpressAppFrameworkModules", "DevExpress.ExpressApp.TreeListEditors.Win.{0}"),
				new ProductItem("eXpressAppFrameworkModules", "DevExpress.ExpressApp.TreeListEditors.Web.{0}"),
                new ProductItem("eXpressAppFrameworkModules", "DevExpress.ExpressApp.Validation.{0}"),
                new ProductItem("eXpressAppFrameworkModules", "DevExpress.ExpressApp.Validation.Win.{0}"),
				new ProductItem("eXpressAppFrameworkModules", "DevExpress.ExpressApp.ConditionalEditorState.Web.{0}"),
                new ProductItem("eXpressAppFrameworkModules", "DevExpress.ExpressApp.ConditionalEditorState.Win.{0}"),
                new ProductItem("eXpressAppFrameworkModules", "DevExpress.ExpressApp.ConditionalFormatting.{0}"),
				new ProductItem("eXpressAppFrameworkModules", "DevExpress.ExpressApp.ViewVariantsModule.{0}"),
				new ProductItem("eXpressAppFrameworkModules", "DevExpress.ExpressApp.PivotChart.Web.{0}"),
                new ProductItem("eXpressAppFrameworkModules", "DevExpress.ExpressApp.PivotChart.Win.{0}"),
				new ProductItem("eXpressAppFrameworkModules", "DevExpress.ExpressApp.RibbonUI.Win.{0}"),
				new ProductItem("eXpressAppFrameworkModules", "DevExpress.ExpressApp.HtmlPropertyEditor.Web.{0}"),
                new ProductItem("eXpressAppFrameworkModules", "DevExpress.ExpressApp.HtmlPropertyEditor.Win.{0}")),
            new ProductItem("eXpressAppFrameworkConnections", 
                "System.Data, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089",
                "System.Data.Odbc.OdbcConnection;System.Data.OleDb.OleDbConnection;System.Data.SqlClient.SqlConnection", 
                new ProductItem("eXpressAppFrameworkConnections", 
                    "System.Data.OracleClient, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089",
                    "System.Data.OracleClient.OracleConnection")),
            new ProductItem("eXpressAppFrameworkSecurity", "DevExpress.ExpressApp.Security.{0}"),
            new ProductItem("XtraGrid", "DevExpress.XtraGrid.{0}",
                new ProductItem("Linq", "DevExpress.Data.{0}.Linq", "DevExpress.Data.Linq.LinqServerModeSource", IDE.VS2008 | IDE.VS2010)),
            new ProductItem("XtraBars", "DevExpress.XtraBars.{0}"),
            new ProductItem("XtraNavBar", "DevExpress.XtraNavBar.{0}"),
            new ProductItem("XtraTreeList", "DevExpress.XtraTreeList.{0}"),
            new ProductItem("XtraPrintingSystem", "DevExpress.XtraPrinting.{0}"),
            new ProductItem("XtraReports", "DevExpress.XtraReports.{0}",
                new ProductItem("XtraReports", "DevExpress.XtraReports.{0}.Web")),
            new ProductItem("XtraVerticalGrid", "DevExpress.XtraVerticalGrid.{0}"),
            new ProductItem("XtraEditors", "DevExpress.XtraEditors.{0}",
                new ProductItem("XtraUtils", "DevExpress.Utils.{0}")),
            new ProductItem("ASPxperience", "DevExpress.Web.{0}"),
            new ProductItem("ASPxEditors", "DevExpress.Web.ASPxEditors.{0}"),
            new ProductItem("ASPxGridView", "DevExpress.Web.ASPxGridView.{0}",
                new ProductItem("ASPxGridViewExport", "DevExpress.Web.ASPxGridView.{0}.Export"),
                new ProductItem("Linq", "DevExpress.Data.{0}.Linq", "DevExpress.Data.Linq.LinqServerModeDataSource", IDE.VS2008 | IDE.VS2010)),
            new ProductItem("ASPxScheduler", "DevExpress.Web.ASPxScheduler.{0}"),
            new ProductItem("ASPxHtmlEditor", "DevExpress.Web.ASPxHtmlEditor.{0}"),
            new ProductItem("ASPxPivotGrid", "DevExpress.Web.ASPxPivotGrid.{0}",
                new ProductItem("ASPxPivotGridExport", "DevExpress.Web.ASPxPivotGrid.{0}.Export")),
            new ProductItem("ASPxSpellChecker", "DevExpress.Web.ASPxSpellChecker.{0}"),
            new ProductItem("ASPxTreeList", "DevExpress.Web.ASPxTreeList.{0}",
                new ProductItem("ASPxTreeListExport", "DevExpress.Web.ASPxTreeList.{0}.Export")),
            new ProductItem("XPO", "DevExpress.Xpo.{0}"),
            new ProductItem("XtraPivotGrid", "DevExpress.XtraPivotGrid.{0}"),
            new ProductItem("XtraScheduler", "DevExpress.XtraScheduler.{0}",
                new ProductItem("XtraSchedulerExtensions", "DevExpress.XtraScheduler.{0}.Extensions")
                ), 
            new ProductItem("XtraSchedulerCore", "DevExpress.XtraScheduler.{0}.Reporting"),
            new ProductItem("XtraRichEdit", "DevExpress.XtraRichEdit.{0}",
                new ProductItem("XtraRichEditExtensions", "DevExpress.XtraRichEdit.{0}.Extensions")),
            new ProductItem("XtraCharts", "DevExpress.XtraCharts.{0}.UI",
                new ProductItem("XtraCharts", "DevExpress.XtraCharts.{0}.Web")),
            new ProductItem("XtraSpellChecker", "DevExpress.XtraSpellChecker.{0}",
                new ProductItem("XtraSpellCheckerCore", "DevExpress.XtraSpellChecker.{0}.Core")),
            new ProductItem("XtraLayout", "DevExpress.XtraLayout.{0}"),
            new ProductItem("DXCharts", "DevExpress.Wpf.Charts.{0}"),
            new ProductItem("DXGrid", "DevExpress.Wpf.Grid.{0}"),
            new ProductItem("DXPivotGrid", "DevExpress.Wpf.PivotGrid.{0}"),
            new ProductItem("XtraWizard", "DevExpress.XtraWizard.{0}"),
            new ProductItem("XtraGauges", "DevExpress.XtraGauges.{0}.Win"),
            new ProductItem("ASPxGauges", "DevExpress.Web.ASPxGauges.{0}"),
            new ProductItem("DXCarousel", "DevExpress.Wpf.Carousel.{0}"),
            new ProductItem("DXNavBar", "DevExpress.Wpf.NavBar.{0}"),
            new ProductItem("DXBars", "DevExpress.Wpf.Bars.{0}"),
            new ProductItem("DXDocking", "DevExpress.Wpf.Docking.{0}"),
            new ProductItem("DXEditors", "DevExpress.Wpf.Editors.{0}"),
            new ProductItem("DXPrinting", "DevExpress.Wpf.Printing.{0}"),
            new ProductItem("AgLayoutControl", "DevExpress.AgLayoutControl.{0}")
        };

        /// <summary>
        /// Pairs a discovered type with the product it came from and the tab name read from its tab
        /// name attribute, which is null when the attribute is absent; GetTabName(ComponentInfo)
        /// prefers that tab name to the platform's.
        /// </summary>
        internal class ComponentInfo {
            public ProductItem Item;
            public Type Component;
            public string TabName;

            public ComponentInfo(ProductItem item, Type component, string tabName)
            {
                Item = item;
                Component = component;
                TabName = tabName;
            }

            /// <summary>
            /// Taken from the product, so the comparer and GetPath work per product rather than per
            /// type.
            /// </summary>
            public string AppName {
                get { return Item.AppName; }
            }
        }

        /// <summary>
        /// Orders components for registration: by resolved tab name, then listed components first
        /// in list order, then listed apps first, then app name, then type name. For example,
        /// within one tab GridControl (index 0) sorts before SimpleButton (index 1), and both sort
        /// before any unlisted type, which gets rank 1000 from CheckIndex.
        /// </summary>
        private class ComponentComparer : IComparer {
            private static string[] mustBeFirstComponents = new string[] {"GridControl", "SimpleButton", "BarManager", 
                                                                         "DockManager", "BarAndDockingController", 
                                                                         "DefaultLookAndFeel", "PopupMenu",
                                                                         "SchedulerControl", "RichEditControl",
                                                                         "PivotGridControl", "TreeList", "NavBarControl",
                                                                         "XtraTabControl", "XtraVerticalGrid", "ASPxScheduler"};
            /// <summary>
            /// Apps whose components come first among the components not named in
            /// mustBeFirstComponents: XtraEditors (0) before XtraGrid (2) before an unlisted app
            /// (1000).
            /// </summary>
            private static string[] mustBeFirstApps = new string[] {"XtraEditors", "XtraUtils", "XtraGrid", "XtraBars"};
            
            /// <summary>
            /// Needed because tab names depend on form state (/TAB: and dllSuffix) through
            /// GetTabName.
            /// </summary>
            private toolBoxForm form;
            
            public ComponentComparer(toolBoxForm form)
            {
                this.form = form;
            }

            /// <summary>
            /// The casts assume the list holds only ComponentInfo objects, which is what
            /// GetAllComponents puts in it.
            /// </summary>
            int IComparer.Compare(object a, object b)
            {
                ComponentInfo x = (ComponentInfo) a;
                ComponentInfo y = (ComponentInfo) b;

                // Compare by tab name
                int r = Comparer.Default.Compare(form.GetTabName(x), form.GetTabName(y));
                // Different tabs decide the order, so the components of one tab stay together for
                // the add loop.
                if (r != 0) return r;
                // Compare by MustBeFirstComponents
                int i = Array.IndexOf(mustBeFirstComponents, x.Component.Name);
                int j = Array.IndexOf(mustBeFirstComponents, y.Component.Name);
                // When neither type is listed, or both have the same index, the app rank decides;
                // otherwise the listed type, or the one with the lower index, comes first.
                if (((i == -1) && (j == -1)) || (i == j))
                {
                    i = CheckIndex(Array.IndexOf(mustBeFirstApps, x.AppName));
                    j = CheckIndex(Array.IndexOf(mustBeFirstApps, y.AppName));
                    r = Comparer.Default.Compare(i, j);
                    // Compare by app name
                    if (r == 0) r = Comparer.Default.Compare(x.AppName, y.AppName);
                    // Compare by component name
                    if (r == 0) r = Comparer.Default.Compare(x.Component.Name, y.Component.Name); 
                    return r;
                }
                // Here at least one type is listed and the indexes differ; for example, i = 3 and
                // j = -1 compares 3 with 1000 and puts x first.
                return Comparer.Default.Compare(CheckIndex(i), CheckIndex(j));
            }
            private int CheckIndex(int index)
            {
                // Maps "not found" (-1) to 1000 so that unlisted names rank after every listed one
                // instead of before them.
                return (index < 0) ? 1000 : index;
            }
        }


        /// <summary>
        /// Sequential layout keeps the field order of the native COPYDATASTRUCT, so the marshalled
        /// struct can be passed by reference to SendMessage.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct COPYDATASTRUCT {
            public int dwData;
            public int cbData;
            public IntPtr lpData;
        }

        /// <summary>
        /// The arguments are parsed later by Main through ParseArgs, not here.
        /// </summary>
        public toolBoxForm(string[] args) {
            InitializeComponent();
        }
        protected override void Dispose(bool disposing) {
            base.Dispose(disposing);
        }
        /// <summary>
        /// Builds the status dialog: the resource image on the left and two labels for status text,
        /// fixed border with no control box, centered, topmost and not in the taskbar.
        /// </summary>
        private void InitializeComponent() {
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(toolBoxForm));
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            this.pictureBox1.Image = ((System.Drawing.Bitmap)(resources.GetObject("pictureBox1.Image")));
            this.pictureBox1.Location = new System.Drawing.Point(5, 5);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(61, 52);
            this.pictureBox1.TabIndex = 0;
            this.pictureBox1.TabStop = false;
            // 
            // label1
            //
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.0F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(1)));
            this.label1.Location = new System.Drawing.Point(79, 9);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(379, 24);
            this.label1.TabIndex = 1;
            this.label2.Location = new System.Drawing.Point(79, 37);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(379, 24);
            this.label2.TabIndex = 2;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(464, 62);
            this.ControlBox = false;
            this.Controls.AddRange(new System.Windows.Forms.Control[] { this.label2, this.label1, this.pictureBox1 });
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "toolBoxForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.TopMost = true;
            this.Load += new System.EventHandler(this.Form1_Load);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Runs the main thread in a single-threaded apartment, which the Windows Forms calls and
        /// the EnvDTE COM calls run on.
        /// </summary>
        [STAThread]
        static int Main(string[] args) {
            toolBoxForm form = new toolBoxForm(args);
            try {
                // ParseArgs runs first because every later step uses the log file, handle and app
                // lists it fills, including the logging just below.
                form.ParseArgs(args);

                Log("Version - " + form.dllSuffix);

                // Each version is probed by looking up its DTE ProgID; no COM object is created
                // here.
                bool notVS80 = form.IsNotExistVS(80);
                if (notVS80) Log("VS 2005 not found");

                bool notVS90 = form.IsNotExistVS(90);
                if (notVS90) Log("VS 2008 not found");

                bool notVS100 = form.IsNotExistVS(100);
                if (notVS100) Log("VS 2010 not found");

                // Nothing to do when none of the three versions is installed; the exit code is 0.
                if (notVS80 && notVS90 && notVS100) return 0;

                // Waits while any devenv process exists; Cancel ends with exit code 0 and no
                // changes.
                if (form.CloseVSQuestion()) {
                    Log("Cancel");
                    return 0;
                }

                // In silent mode (/Q or a notify handle) the form is never shown; otherwise it is
                // shown without a message loop, and ShowHelp repaints it.
                if (!form.IsSilent(args))
                {
                    form.Show();
                    Log("Form shown");
                }

                // /SHOWAPPS only lists products and exits with 0, before the app names are
                // validated.
                if (form.ShowApps) {
                    Log("Print supported apps");
                    form.PrintHelp(2);
                    return 0;
                }
                // Fails with 1 when no app name was collected or there were no arguments at all.
                if (form.AppNames.Count == 0 || args.Length == 0) {
                    Log("Supported apps not found");
                    form.PrintHelp(0);
                    return 1;
                }
                // Fails with 1 only when none of the names matches a product; see CheckApp.
                if (!form.CheckApp(form.AppNames)) {
                    Log("Wrong app names");
                    form.PrintHelp(1);
                    return 1;
                }

                // Explicit /80, /90 and /100 switches limit the passes; Run catches per-version
                // failures, so later versions still run.
                int[] vs = form.GetVSVersion(args);
                for(int i = 0; i < vs.Length; i++) {
                    Log("Registering items for {0}", vs[i]);
                    Run(form, args, vs[i]);
                }

                // Silverlight registration runs once after all passes and does not depend on
                // vsVersion.
                try {
                    form.ExecuteSL();
                } catch(Exception e) {
                    form.hasErrors = true;
                    LogException(e);
                }

                Log("Form closing");
                form.CloseForm();
                Log("Form closed");
            } catch(Exception e) {
                form.hasErrors = true;
                LogException(e);
            }
            // The exit code is 1 when any step set hasErrors, otherwise 0.
            if (log != null) log.Close();
            return form.hasErrors ? 1 : 0;
        }

        /// <summary>
        /// Isolates one version's pass: an exception sets hasErrors and returns, so Main continues
        /// with the next version.
        /// </summary>
        static void Run(toolBoxForm form, string[] args, int version) {
            try {
                form.vsVersion = version;
                form.Execute(args);
            } catch (Exception e) {
                Log("Failed registering for {0}", version);
                form.hasErrors = true;
                LogException(e);
            }
        }

        /// <summary>
        /// MakeTransparent with no color argument uses the color of the bitmap's lower-left pixel
        /// as the transparent color.
        /// </summary>
        private void Form1_Load(object sender, System.EventArgs e) {
            ((System.Drawing.Bitmap)pictureBox1.Image).MakeTransparent();
        }

        /// <summary>
        /// An empty string leaves its label unchanged, so callers can update one line at a time;
        /// Refresh repaints at once because Main shows the form without running a message loop.
        /// </summary>
        private void ShowHelp(string s1, string s2){
            if (s1 != "") label1.Text = s1;
            if (s2 != "") label2.Text = s2;
            Refresh();
        }

        /// <summary>
        /// Returns the text after the last dot: "A.B.C" gives "C", and a string with no dot comes
        /// back unchanged.
        /// </summary>
        private string ShortName(string s){
            int n = s.LastIndexOf(".") + 1;
            if (n > 0) return s.Substring(n, s.Length - n);
            return s;
        }

        /// <summary>
        /// Default two-second pause so the last status message stays visible before the form
        /// closes.
        /// </summary>
        private void CloseForm() {
            CloseForm(2000);
        }
        private void CloseForm(int i) {
            try {
                // Busy-waits until TickCount passes the deadline; the thread does nothing else
                // during the wait, so the form keeps its last painted state.
                tick = Environment.TickCount + i;
                do {
                } while (tick - Environment.TickCount > 0);
                Close();
            } catch(Exception e) {
                Log("Error on form close");
                hasErrors = true;
                LogException(e);
            }
        }

        /// <summary>
        /// Writes to the log file when one is open, flushing after each line so the file is
        /// complete even if the process ends abruptly, and always writes to the console.
        /// </summary>
        private static void Log(string s) {
            if (log != null) {
                log.WriteLine(s);
                log.Flush();
            }
            Console.WriteLine(s);
        }
        /// <summary>
        /// Composite-format variant: braces in s are placeholders for arg.
        /// </summary>
        private static void Log(string s, params object[] arg) {
            if (log != null) {
                log.WriteLine(s, arg);
                log.Flush();
            }
            Console.WriteLine(s, arg);
        }
        /// <summary>
        /// Logs the message and stack of the exception and of every inner exception. For a
        /// ReflectionTypeLoadException it also logs the first four loader exceptions, because the
        /// counter breaks once it passes 3. It ends with the full name and code base of every
        /// assembly loaded in the domain.
        /// </summary>
        private static void LogException(Exception e) {
            do {
                Log("Error - {0}", e.Message);
                Log("Stack - {0}", e.StackTrace);

                ReflectionTypeLoadException t = e as ReflectionTypeLoadException;
                if (t != null) {
                    int i = 0;
                    foreach(Exception x in t.LoaderExceptions) {
                        Log("  LoaderException - {0}", x.Message);
                        i++;
                        if (i > 3) break;
                    }
                }
                e = e.InnerException;
            } while (e != null);
            Log("Loaded Modules");
            foreach(Assembly item in AppDomain.CurrentDomain.GetAssemblies()) {
                Log("\n\t{0}\n\t\t{1}", item.FullName, item.CodeBase);
            }
        }

        public bool ShowApps {
            get { return showApps; }
        }

        public bool RemoveAction {
            get { return removeAction; }
        }
        public string TabName {
            get { return tabName; }
        }
        public ArrayList AppNames {
            get { return appNames; }
        }
        public string Path {
            get { return path; }
        }
        /// <summary>
        /// Collects /80, /90 and /100 in argument order. With none of them, all three are
        /// processed: "/90 /APP:X" yields [90], and "/APP:X" yields [80, 90, 100].
        /// </summary>
        private int[] GetVSVersion(string[] args) {
            ArrayList list = new ArrayList();
            foreach(string arg in args) {
                if (arg == "/80") list.Add(80);
                if (arg == "/90") list.Add(90);
                if (arg == "/100") list.Add(100);
            }
            if (list.Count == 0) {
                 list.Add(80);
                 list.Add(90);
                 list.Add(100);
            }
            return list.ToArray(typeof(int)) as int[];
        }
        /// <summary>
        /// Each argument is tested on an uppercased copy, but values are cut from the original, so
        /// paths and names keep their case. The checks are not exclusive, and a rewritten str is
        /// seen by the checks that follow it.
        /// </summary>
        private void ParseArgs(string[] args) {
            foreach(string s in args) {
                string str = s.ToUpper();
                // A file that cannot be opened is ignored and logging stays console-only.
                // Arguments are processed in order, so the file receives only what is logged after
                // the /LOG: argument.
                if (str.StartsWith("/LOG:")) {
                    try {
                        log = new StreamWriter(s.Substring(5));
                    } catch {
                    }
                }
                if (str.StartsWith("/TAB:")) {
                    tabName = s.Substring(5);
                    Log("Tab Name = {0}", tabName);
                }
                if (str.StartsWith("/PATH:")) {
                    path = s.Substring(6);
                    // Trailing spaces, quotes and backslashes are stripped, so a value ending in
                    // C:\Lib\" becomes C:\Lib; GetDllPath adds its own backslash.
                    path = path.TrimEnd(" \"\\".ToCharArray());
                    Log("Assembly Path = {0}", path);
                }
                // A non-numeric value is logged and sets hasErrors, and notifyHandle stays 0.
                if (str.StartsWith("/HANDLE:")) {
                    try {
                        notifyHandle = Convert.ToInt32(s.Substring(8));
                        Log("Handle = {0}", notifyHandle);
                    } catch (Exception e) {
                        Log("Wrong handle - {0}", s.Substring(8));
                        hasErrors = true;
                        LogException(e);
                    }
                }
                // str is rewritten, not s, so the framework name becomes a platform request and
                // the /APP: check below no longer matches. Other names in the same argument, as in
                // "/APP:<framework name>;XtraGrid", are therefore dropped.
                if (str.StartsWith("/APP:" + ExpressAppFrameworkAppName.ToUpper())) {
                    str = "/PLATFORM:" + ExpressAppFrameworkAppName.ToUpper();
                }
                // Only the first line of the file is read as the app list; the same platform
                // rewrite applies when that line equals the framework name. The local path
                // variable here shadows the field.
                if (str.StartsWith("/INI:")) {
                    string path = s.Substring(5);
                    try {
                        StreamReader reader = new StreamReader(path);
                        string appStr = reader.ReadLine();
                        Log("App Names - {0}", appStr);
                        if (appStr.ToUpper() == ExpressAppFrameworkAppName.ToUpper()) {
                            str = "/PLATFORM:" + ExpressAppFrameworkAppName.ToUpper();
                        } else {
                            appNames.AddRange(appStr.Split(';'));
                        }

                    } catch (Exception e) {
                        Log("Wrong ini path - {0}", path);
                        hasErrors = true;
                        LogException(e);
                    }
                }
                if (str.StartsWith("/PLATFORM:")) {
                    processingPlatform = true;
                    // A trailing ';' makes each name match whole: "/PLATFORM:WIN;WEB" gives
                    // "WIN;WEB;", which contains "WIN;" and "WEB;" but not "WINCOMMON;" or
                    // "WEB.GRIDVIEW;". Every platform whose name matches adds all its product
                    // names, so a name shared by several entries adds all of them.
                    string pl = str.Substring(10) + ";";
                    foreach(Platform platformItem in platforms) {
                        Log("Platforms");
                        if (pl.IndexOf(platformItem.PlatformName.ToUpper() + ";") != -1) {
                            foreach(string productName in platformItem.ProductNames) {
                                appNames.Add(productName);
                                Log("\t{0}", productName);
                            }
                        }
                    }
                }

                // Names are split on ';' with their case kept; a trailing ';' adds an empty name,
                // which matches no product.
                if (str.StartsWith("/APP:")) {
                    string appStr = s.Substring(5);
                    Log("App Names - {0}", appStr);
                    appNames.AddRange(appStr.Split(';'));
                }
                if (str.StartsWith("/SHOWAPPS")) {
                    showApps = true;
                }
                if (str.StartsWith("/LEAVEPACKAGE")) {
                    leavePackage = true;
                }

                // Logs "Removing" or "Adding" once per argument, so the log has one of these lines
                // for every switch.
                if (str == "/REMOVE") {
                    removeAction = true; Log("Removing");
                } else Log("Adding");
            }
            // Without /PATH:, the folder is resolved later for each app through GetPath.
            if (path == "") {
                autoDetectPath = true;
                Log("Autodetect path");
            }
        }

        /// <summary>
        /// Returns true when the user cancels; after each OK it checks again and keeps asking until
        /// no devenv process remains.
        /// </summary>
        private bool CloseVSQuestion() {
            while (IsOpenVS()) {
                Log("Close VS");
                if (MessageBox.Show(this, "Setup has found that MS Visual Studio .NET is running.\r\nPlease close it and click the OK button to continue the installation process.\r\nTo skip this operation click Cancel.", "Setup Wizard", MessageBoxButtons.OKCancel,
                    MessageBoxIcon.Warning) == DialogResult.Cancel)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Matches any process named devenv, whatever Visual Studio version it belongs to.
        /// </summary>
        private bool IsOpenVS() {
            System.Diagnostics.Process[] p = System.Diagnostics.Process.GetProcesses();
            foreach (System.Diagnostics.Process pr in p) {
                if (pr.ProcessName == "devenv") {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// These three helpers map the version codes to the DTE ProgID, the IDE flag and the
        /// registry version folder; any other code throws ArgumentException.
        /// </summary>
        private string VisualStudioID(int version) {
            switch (version) {
                case 80: return "VisualStudio.DTE.8.0";
                case 90: return "VisualStudio.DTE.9.0";
                case 100: return "VisualStudio.DTE.10.0";
                default: throw new ArgumentException();
            }
        }
        private IDE GetIde(int version) {
            switch (version) {
                case 80: return IDE.VS2005;
                case 90: return IDE.VS2008;
                case 100: return IDE.VS2010;
                default: throw new ArgumentException();
            }
        }
        /// <summary>
        /// Folder name under Software\Microsoft\VisualStudio; for example, 90 gives "9.0".
        /// </summary>
        private string VisualStudioNumber(int version) {
            switch (version) {
                case 80: return "8.0";
                case 90: return "9.0";
                case 100: return "10.0";
                default: throw new ArgumentException();
            }
        }

        /// <summary>
        /// A missing ProgID means that version's DTE is not registered; passing false makes
        /// GetTypeFromProgID return null instead of throwing.
        /// </summary>
        private bool IsNotExistVS(int version) {
            Type type = Type.GetTypeFromProgID(VisualStudioID(version),false);
            return type == null;
        }

        /// <summary>
        /// Any argument starting with /Q, or a nonzero notify handle, moves the unshown form to
        /// -10000,-10000 with zero size and reports silent mode. An exception during this also
        /// counts as silent.
        /// </summary>
        protected bool IsSilent(string[] args) {
            try {
                foreach(string s in args) {
                    string str = s.ToUpper();
                    if (str.StartsWith("/Q") || notifyHandle != 0) {
                        this.StartPosition = FormStartPosition.Manual;
                        this.Left = -10000;
                        this.Top = -10000;
                        this.Width = 0;
                        this.Height = 0;
                        return true;
                    }
                }
                return false;
            } catch {
                return true;
            }
        }

        /// <summary>
        /// Code 0 reports missing arguments and code 1 an unknown product. Code 2 lists the
        /// supported products, enlarging the form and the second label by 150 pixels and showing
        /// them for 7 seconds instead of 2.
        /// </summary>
        protected virtual void PrintHelp(int code){
            switch(code){
                case 0:
                    ShowHelp(
                        "Error: ",
                        "Command line arguments is empty...");
                    CloseForm();
                    break;
                case 1:
                    ShowHelp("Error:",
                        "Wrong ProductName!");
                    CloseForm();
                    break;
                case 2:
                    Height += 150;
                    label2.Height += 150;
                    PrintApps();
                    CloseForm(7000);
                    break;
            }
        }

        /// <summary>
        /// Hashtable keys remove duplicate top-level AppNames; the sorted names go into the second
        /// label, one per line with a three-space indent. Sub-product names are not listed.
        /// </summary>
        protected virtual void PrintApps(){
            Hashtable ht = new Hashtable();
            foreach(ProductItem pi in products){
                ht[pi.AppName] = 1;
            }
            ArrayList al = new ArrayList();
            al.AddRange(ht.Keys);
            al.Sort();

            string s = "";
            foreach(string str in al){
                s += "   " + str + "\r\n";
            }

            ShowHelp("Supported products:", s);
        }

        /// <summary>
        /// Returns true as soon as any collected name equals a top-level AppName, so a list that
        /// mixes valid and unknown names passes; GetProduct skips the unknown ones later.
        /// </summary>
        protected virtual bool CheckApp(ArrayList appNames){
            foreach(ProductItem pi in products){
                foreach(string appName in appNames){
                   if(pi.AppName == appName){
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Writes three HKLM entries for the version: a Packages\{package GUID} key describing
        /// ToolBoxPackage (class, this assembly's file path as CodeBase, mscoree.dll as in-process
        /// server), a value under AutoLoadPackages\{loadGuid}, and a Menus value. The Packages,
        /// AutoLoadPackages and Menus keys must already exist, and writing under HKLM needs
        /// administrative rights.
        /// </summary>
        private void RegisterPackage(int vs) {

            RegistryKey root;
            RegistryKey regKey;

            // {0} receives null and is not used in the pattern; only {1}, the version folder, is
            // filled in, so 90 gives Software\Microsoft\VisualStudio\9.0\Packages.
            string name = string.Format(@"Software\Microsoft\VisualStudio\{1}\Packages", null, VisualStudioNumber(vs));
            root = Registry.LocalMachine.OpenSubKey(name, true);
            regKey = root.CreateSubKey(typeof(ToolBoxPackage).GUID.ToString("B"));

            regKey.SetValue("", "DX Toolbox Package", RegistryValueKind.String);
            regKey.SetValue("Class", typeof(ToolBoxPackage).FullName, RegistryValueKind.String);
            regKey.SetValue("CodeBase", new Uri(typeof(ToolBoxPackage).Assembly.CodeBase).LocalPath, RegistryValueKind.String);
            regKey.SetValue("InprocServer32", System.IO.Path.Combine(Environment.SystemDirectory, "mscoree.dll"), RegistryValueKind.String);
            regKey.SetValue("ID", vs, RegistryValueKind.DWord);
            regKey.SetValue("MinEdition", "Standard", RegistryValueKind.String);
            regKey.SetValue("ProductVersion", "2.0", RegistryValueKind.String);
            regKey.SetValue("ProductName", "Toolbox Installer", RegistryValueKind.String);
            regKey.SetValue("CompanyName", "Developer Express Inc.", RegistryValueKind.String);

            name = string.Format(@"Software\Microsoft\VisualStudio\{1}\AutoLoadPackages", null, VisualStudioNumber(vs));
            root = Registry.LocalMachine.OpenSubKey(name, true);
            regKey = root.CreateSubKey(loadGuid.ToString("B"));
            regKey.SetValue(typeof(ToolBoxPackage).GUID.ToString("B"), 0, RegistryValueKind.DWord);

            name = string.Format(@"Software\Microsoft\VisualStudio\{1}\Menus", null, VisualStudioNumber(vs));
            root = Registry.LocalMachine.OpenSubKey(name, true);
            root.SetValue(typeof(ToolBoxPackage).GUID.ToString("B"), ",1000,1", RegistryValueKind.String);
        }
        /// <summary>
        /// Undoes the three entries written by RegisterPackage: the package key is deleted with its
        /// subtree, while AutoLoadPackages and Menus only lose the value named by the package GUID.
        /// </summary>
        private void UnRegisterPackage(int vs) {
            RegistryKey root;
            RegistryKey regKey;

            string name = string.Format(@"Software\Microsoft\VisualStudio\{1}\Packages", null, VisualStudioNumber(vs));
            root = Registry.LocalMachine.OpenSubKey(name, true);
            root.DeleteSubKeyTree(typeof(ToolBoxPackage).GUID.ToString("B"));

            name = string.Format(@"Software\Microsoft\VisualStudio\{1}\AutoLoadPackages", null, VisualStudioNumber(vs));
            // The parent key is opened read-only; only the subkey is opened writable, which is
            // enough to delete a value in it.
            root = Registry.LocalMachine.OpenSubKey(name);
            regKey = root.OpenSubKey(loadGuid.ToString("B"),true);
            regKey.DeleteValue(typeof(ToolBoxPackage).GUID.ToString("B"));

            name = string.Format(@"Software\Microsoft\VisualStudio\{1}\Menus", null, VisualStudioNumber(vs));
            root = Registry.LocalMachine.OpenSubKey(name, true);
            root.DeleteValue(typeof(ToolBoxPackage).GUID.ToString("B"));
        }

        /// <summary>
        /// For the version in vsVersion: toolbox items through DTE first, then the WPF registry
        /// entries.
        /// </summary>
        public void Execute(string[] args) {
            ExecuteNonWpf(args);
            ExecuteWpf(args);
        }

        /// <summary>
        /// Runs only when AgLayoutControl is among the app names. Removing deletes the suffix-named
        /// subkey under the Silverlight toolbox key; adding creates it with a default value
        /// pointing at Components\Bin\Silverlight under the install root. Nothing happens when that
        /// toolbox key is absent.
        /// </summary>
        public void ExecuteSL() {
            if (!HasSLApp()) return;
            RegistryKey blend = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Expression\Blend\3.0\Toolbox\Silverlight\v3.0\", true);
            if (blend == null) {
                Log("Blend not installed");
                return;
            }
            string keyName = "DXperience." + dllSuffix;
            if (RemoveAction) {
                Log("Blend unregisering");
                if (blend.OpenSubKey(keyName) != null) {
                    blend.DeleteSubKeyTree(keyName);
                    Log("Blend unregistered");
                }
            } else {
                Log("Blend regisering");
                // The install root comes from GetRootPath; failing that, it is cut from an
                // explicit Path that ends with the Components\Sources tail, so C:\X\ followed by
                // that tail gives C:\X\. An index of 0 is not accepted, so a Path that starts with
                // the tail yields no root.
                string rootPath = GetRootPath();
                if (string.IsNullOrEmpty(rootPath)) {
                    int index = 0;
                    if (Path != null)
                        if ((index = Path.IndexOf("Components\\Sources\\DevExpress.DLL")) > 0)
                            rootPath = Path.Remove(index);
                    if (string.IsNullOrEmpty(rootPath)) {
                        Log("Installation path not found");
                        return;
                    }
                }
                Log("Intall path - {0}", rootPath);

                RegistryKey key = blend.CreateSubKey(keyName);
                key.SetValue(string.Empty, System.IO.Path.Combine(rootPath, "Components\\Bin\\Silverlight"));
                Log("Blend registered");
            }
        }

        bool HasSLApp() {
            foreach (string str in AppNames)
                if (str == "AgLayoutControl")
                    return true;
            return false;
        }


        /// <summary>
        /// Runs only for 90 and 100, and returns quietly when the version's registry root or the
        /// toolbox package key is missing. Entries per app go under ToolboxControlsInstaller, which
        /// is created if needed; then the toolbox key's Default Items value goes up by one when
        /// adding or down by one when removing, so 5 becomes 6 on add.
        /// </summary>
        public void ExecuteWpf(string[] args) {
            if (vsVersion != 90 && vsVersion != 100)
                return;
            RegistryKey rootKey = Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\VisualStudio\" + VisualStudioNumber(vsVersion), true);
            if (rootKey == null)
                return;
            Log("Regisering WPF components for visual studio {0}", vsVersion);
            RegistryKey toolboxKey = rootKey.OpenSubKey(@"Packages\{2c298b35-07da-45f1-96a3-be55d91c8d7a}\Toolbox", true);
            if (toolboxKey == null)
                return;
            Log("Toolbox package found");
            RegistryKey regKey = rootKey.OpenSubKey("ToolboxControlsInstaller", true);
            if (regKey == null)
                regKey = rootKey.CreateSubKey("ToolboxControlsInstaller");

            ProcessWpfItems(regKey);
            
            // The value must exist as a DWORD because it is unboxed directly to int.
            int items = (int)toolboxKey.GetValue("Default Items");
            Log("Default items {0}", items);
            toolboxKey.SetValue("Default Items", RemoveAction ? (items - 1) : (items + 1));
        }
        /// <summary>
        /// Only apps that resolve to a top-level product and to a platform flagged IsWpf are
        /// written.
        /// </summary>
        void ProcessWpfItems(RegistryKey reg) {
            foreach (string name in AppNames) {
                ProductItem item = GetProduct(name);
                Platform platform = GetPlatform(name);
                if (item != null && platform != null && platform.IsWpf) {
                    ProcessWpfItem(reg, item);
                }
            }
        }
        /// <summary>
        /// Writes one subkey per assembly, named by the formatted assembly name, so a pattern
        /// "X.{0}" with suffix v9.3 gives "X.v9.3". Adding sets the default value to the tab name,
        /// CodeBase to the dll path and WPFControls to "1"; removing deletes the subkey when it
        /// exists. Sub-products are handled the same way, recursively.
        /// </summary>
        void ProcessWpfItem(RegistryKey reg, ProductItem item) {
            string assemblyName = FormatAssemblyName(item);
            Log("AssemblyName {0}", assemblyName);
           if (RemoveAction) {
                Log("Removing assembly {0}", item.Assembly);
                // The key is opened only to test that it exists, and it is closed before its tree
                // is deleted.
                RegistryKey key = reg.OpenSubKey(assemblyName);
                if (key != null) {
                    key.Close();
                    reg.DeleteSubKeyTree(assemblyName);
                }
            } else {
                Log("Registring {0}", item.Assembly);
                RegistryKey key = reg.CreateSubKey(assemblyName);
                key.SetValue("", GetTabName(item));
                key.SetValue("CodeBase", GetDllPath(item));
                key.SetValue("WPFControls", "1");
            }
            if (item.SubProducts == null) return;
            foreach (ProductItem subitem in item.SubProducts)
                ProcessWpfItem(reg, subitem);
        }

        /// <summary>
        /// Runs the toolbox pass for one version. It collects the non-WPF components, registers
        /// ToolBoxPackage and starts a DTE instance. It then removes this run's items from every
        /// target tab, adds them again unless removing, and clears the fixed-name tab; finally it
        /// quits DTE and runs the WinForms controls step. Every exception ends in the outer catch,
        /// so a failed version only sets hasErrors.
        /// </summary>
        public void ExecuteNonWpf(string[] args) {
            try {
                Type type = Type.GetTypeFromProgID(VisualStudioID(vsVersion), false);
                if (type == null) {
                    Log("Cannot find DTE");
                    return;
                }

                // Without components there is nothing to do: no package is registered and no DTE
                // instance is started.
                ArrayList list = GetAllComponents(GetIde(vsVersion), false);
                if (list.Count == 0)
                    return;
                // The status line names the version: 90 shows 2008, 100 shows 2010 and anything
                // else 2005.
                Notify(NotifyAction.Info, (RemoveAction ? "Removing" : "Registering")
                    + " MS VS " + ((vsVersion == 90) ? "2008" : ((vsVersion == 100) ? "2010" : "2005")) + " Toolbox items...");
                // The package is registered before the DTE instance is created. Unless
                // /LEAVEPACKAGE is given, it is removed in the finally right after the creation
                // attempt, whether or not the attempt succeeded.
                RegisterPackage(vsVersion);
                DTE dte = null;
                // Register is paired with Revoke in the outer finally, so the two bracket all DTE
                // calls.
                MessageFilter.Register();
                try {
                    try {
                        dte = Activator.CreateInstance(type) as DTE;
                    }
                    finally {
                        if (!leavePackage)
                            UnRegisterPackage(vsVersion);
                    }
                    if (dte == null) {
                        hasErrors = true;
                        Log("Cannot open DTE {0}", vsVersion);
                        ShowHelp("*** Error:",
                            "Can't create dte instance : VS.NET version - " + vsVersion.ToString());
                        return;
                    }
                    // The toolbox window's object supplies the tab collection that every later
                    // step uses.
                    Window win_toolbox = dte.Windows.Item(Constants.vsWindowKindToolbox);
                    ToolBox ctb = win_toolbox.Object as ToolBox;
                    ToolBoxTabs tabs = ctb.ToolBoxTabs;

                    // Cleanup runs for both adding and removing; matching items are deleted first,
                    // so adding again replaces them instead of duplicating them.
                    foreach (string s1 in GetTabNames(list))
                    {
                        Log("Cleaning tab {0}", s1);
                        ToolBoxTab tab = FindOrCreateTab(tabs, s1, false);
                        if (tab == null)
                            continue;
                        try {

                            tab.Activate();
                            DestroyItems(tab, list);
                            // A tab left with a single item is deleted; the add loop and the
                            // fixed-name tab use the same test.
                            if (tab.ToolBoxItems.Count == 1) tab.Delete();
                        } catch (Exception te) {
                            Log("Tab {0} cannot be deleted", s1);
                            hasErrors = true;
                            LogException(te);
                        }
                    }

                    // The list is sorted by tab, so each tab is created once and filled in order.
                    if (!RemoveAction)
                        foreach (ComponentInfo info in list)
                        {
                            string tabName = GetTabName(info);
                            Log("Processing component {0} On tab {1}", info.Component.Name, tabName);
                            // With autodetection, the path field is rewritten for each component's
                            // app before RegisterComponent builds its strings from Path.
                            if (autoDetectPath) path = GetPath(info.AppName);

                            // With create set to true, a missing tab is added; a null result ends
                            // the whole pass, and the finally still quits DTE.
                            ToolBoxTab tab = FindOrCreateTab(tabs, tabName, true);
                            if (tab == null) {
                                Log("Tab {0} not found", tabName);
                                return;
                            }
                            tab.Activate();

                            // With an empty Path nothing is added. A failure is logged and
                            // rethrown to the outer catch, which ends this version's pass.
                            if (!RemoveAction && this.Path != "")
                                try {
                                    RegisterComponent(tab, info);
                                } catch {
                                    Log("Failed while creating component: {0}", info.Component.Name);
                                    throw;
                                }
                            try {
                                if (tab.ToolBoxItems.Count == 1) tab.Delete();
                            } catch (Exception te) {
                                Log("Tab {0} cannot be deleted", tabName);
                                hasErrors = true;
                                LogException(te);
                            }
                        }
                    // Unless /TAB: already named that tab, items that match this run's components
                    // are also removed from the tab with the fixed name in the literal, and that
                    // tab is deleted if one item remains.
                    if (TabName != "Developer Express") {
                        ToolBoxTab tab = FindOrCreateTab(tabs, "Developer Express", false);
                        if (tab != null) {
                            Log("Removing old tab");
                            tab.Activate();
                            DestroyItems(tab, list);
                            if (tab.ToolBoxItems.Count == 1) tab.Delete();
                        }
                    }
                } finally {
                    // DTE is quit only when it was created; the WinForms controls step runs after
                    // quitting, and only in that case.
                    if (dte != null) {
                        Log("Quiting DTE");
                        dte.Quit();
                        Log("DTE Quit");
                        Log("Registering winform controls");
                        RunWinFormControlsCreator(RemoveAction);
                        
                    }
                    MessageFilter.Revoke();
                }
            } catch (Exception e) {
                Log("Failed registering for {0}", vsVersion);
                hasErrors = true;
                LogException(e);
            }
        }

        /// <summary>
        /// Constructs a WinFormControlsCreator with one argument, "RemoveDXControls" when removing
        /// and an empty string otherwise, plus the collected app names; the object is not kept.
        /// </summary>
        private void RunWinFormControlsCreator(bool removeAction) {
            string[] args = new string[] {removeAction ? "RemoveDXControls" : ""};
            WinFormControlsCreator creator = new WinFormControlsCreator(args, appNames);
        }

        /// <summary>
        /// Toolbox collections are 1-based, hence 1..Count. Returns the first tab whose name
        /// matches exactly; it adds a tab only when create is true and otherwise returns null.
        /// </summary>
        private ToolBoxTab FindOrCreateTab(ToolBoxTabs tabs, string name, bool create) {
            if (tabs == null) return null;
            for (int i = 1; i <= tabs.Count; i++) {
                ToolBoxTab x = tabs.Item(i);
                if (x.Name == name)
                    return x;
            }
            if (create) {
                Log("Creating tab {0}", name);
                return tabs.Add(name);
            }
            return null;
        }
        
        /// <summary>
        /// Distinct tab names in first-seen order; since the list is sorted by tab, this follows
        /// the sort order.
        /// </summary>
        private string[] GetTabNames(ArrayList components) {
            List<string> names = new List<string>();
            foreach (ComponentInfo info in components) {
                string name = GetTabName(info);
                if (!names.Contains(name)) names.Add(name);
            }
            return names.ToArray();
        }

        /// <summary>
        /// Builds the component list for one IDE, keeping only apps whose platform has IsWpf equal
        /// to isWpf, then sorts it with ComponentComparer.
        /// </summary>
        private ArrayList GetAllComponents(IDE ide, bool isWpf) {
            ArrayList list = new ArrayList();
            foreach (string name in AppNames) {
                ProductItem item = GetProduct(name);
                Platform platform = GetPlatform(name);
                if (item != null && platform != null && platform.IsWpf == isWpf) {
                    GetComponents(item, ide, list);
                }
            }
            // The comparer resolves tab names through GetTabName, so /TAB: and dllSuffix affect
            // the order.
            list.Sort(new ComponentComparer(this));
            return list;
        }

        /// <summary>
        /// Open generic type definitions are treated like abstract types because they cannot be
        /// instantiated for the toolbox.
        /// </summary>
        bool IsAbstract(Type type) {
            return type.IsAbstract || type.IsGenericTypeDefinition;
        }

        /// <summary>
        /// Loads one product's assembly, appends a ComponentInfo for each type that qualifies for
        /// the toolbox, then recurses into the sub-products. FullPath is set on the item because
        /// RegisterComponent uses it as the code base.
        /// </summary>
        protected void GetComponents(ProductItem item, IDE ide, ArrayList list) {
            // check if ide is aceptable
            if ((item.Ide & ide) == 0) {
                // An IDE mismatch also skips the item's sub-products, because the recursion comes
                // after this check.
                return;
            }
            string assemblyName;
            string path = GetDllPath(item, out assemblyName);
            item.FullPath = path;
            Log("Dll - {0}", path);

            Assembly asm = null;
            // With /PLATFORM: and an explicit path, a missing file is not an error: the assembly
            // is loaded by name, and FullPath becomes its CodeBase. If that load also fails, the
            // product and its sub-products are skipped without setting hasErrors.
            if (processingPlatform && Path.Length > 0 && !File.Exists(path)) {
                Log("File was not found:" + path);
                try {
                    asm = Assembly.Load(assemblyName);
                    item.FullPath = asm.CodeBase;
                } catch {
                }
                if (asm == null) return;
            }
            // Otherwise the assembly is loaded from the computed file path; a load failure sets
            // hasErrors and skips the sub-products.
            if (asm == null) {
                try {
                    asm = Assembly.LoadFrom(path);
                } catch (Exception e) {
                    Log("Assembly load failure");
                    hasErrors = true;
                    LogException(e);
                    return;
                }
            }

            // An explicit ';'-separated type list bypasses scanning. A name the assembly lacks
            // leaves type null; GetCustomAttributes then throws, and the entry is logged and
            // skipped without setting hasErrors.
            if (!String.IsNullOrEmpty(item.Components)) {
                foreach (string name in item.Components.Split(';')) {
                    try {
                        Type type = asm.GetType(name);
                        string tabName = GetTabName(System.Attribute.GetCustomAttributes(type, false));
                        list.Add(new ComponentInfo(item, type, tabName));
                    } catch (Exception e) {
                        Log("GetType failed - {0}", name);
                        LogException(e);
                    }
                }
            } else {
                // Scanning needs every type; a ReflectionTypeLoadException or any other failure is
                // logged and rethrown, which ends this version's pass in ExecuteNonWpf.
                Type[] types;
                try {
                    types = asm.GetTypes();
                } catch (Exception e) {
                    Log("GetTypes failed - {0}", asm.FullName);
                    LogException(e);
                    throw;
                }
                for (int i = 0; i < types.Length; i++) {
                    Type type = types[i];
                    try {
                        // Candidates are public, concrete, and either a Component subclass, an
                        // IComponent implementer or a web Control subclass.
                        if (type.IsPublic && !IsAbstract(type) && (type.IsSubclassOf(typeof(Component)) ||
                            typeof(System.ComponentModel.IComponent).IsAssignableFrom(type) || type.IsSubclassOf(typeof(System.Web.UI.Control)))) {

                            // TypeDescriptor includes inherited attributes, so a base class's
                            // ToolboxItemAttribute counts; a missing attribute or an empty item
                            // type name, as ToolboxItem(false) gives, excludes the type.
                            System.ComponentModel.AttributeCollection attributes = TypeDescriptor.GetAttributes(type);
                            ToolboxItemAttribute attribute = (ToolboxItemAttribute)attributes[typeof(ToolboxItemAttribute)];

                            if (attribute == null || attribute.ToolboxItemTypeName == "")
                                continue;
                            System.Attribute[] attrs = System.Attribute.GetCustomAttributes(type, false);

                            int j;
                            for (j = 0; j < attrs.Length; j++) {
                                // The hidden marker is matched by full type name, only among
                                // attributes declared on the type itself, so its assembly need not
                                // be referenced.
                                if (attrs[j].GetType().FullName == "DevExpress.Utils.HiddenToolboxItemAttribute")
                                    break;
                            }
                            if (j != attrs.Length) continue;

                            // A public parameterless constructor is required.
                            if (type.GetConstructor(new Type[] { }) == null)
                                continue;

                            // Tab name from a tab name attribute declared directly on the type, or
                            // null.
                            string tabName = GetTabName(attrs);
                            list.Add(new ComponentInfo(item, type, tabName));
                        }
                    } catch (Exception e) {
                        Log("Type analysing failure - {0}", type.Name);
                        hasErrors = true;
                        LogException(e);
                        // Any failure while inspecting one type sets hasErrors and abandons the
                        // rest of this assembly and its sub-products.
                        return;
                    }
                }
            }

            if (item.SubProducts != null)
                foreach (ProductItem subItem in item.SubProducts)
                    GetComponents(subItem, ide, list);
        }

        /// <summary>
        /// Overload for callers that do not need the assembly name.
        /// </summary>
        string GetDllPath(ProductItem item) {
            string assemblyName;
           return GetDllPath(item, out assemblyName);
        }

        /// <summary>
        /// The result is "&lt;folder&gt;\&lt;assembly&gt;.dll": with path C:\Lib, pattern "X.{0}"
        /// and suffix v9.3 it is C:\Lib\X.v9.3.dll. With autodetection, the registry folder for the
        /// item's app replaces the path field.
        /// </summary>
        string GetDllPath(ProductItem item, out string assemblyName) {
            string productPath = path;
            if (autoDetectPath)
                productPath = GetPath(item.AppName);
            assemblyName = FormatAssemblyName(item);
            return String.Format(@"{0}\{1}.dll", productPath, assemblyName);
        }

        /// <summary>
        /// string.Format puts dllSuffix in place of {0}; a pattern without a placeholder, such as a
        /// full assembly display name, comes back unchanged.
        /// </summary>
        string FormatAssemblyName(ProductItem item) {
            return string.Format(item.Assembly, dllSuffix);
        }

        /// <summary>
        /// Adds one component to a tab by raising a command in the ToolBoxPackage.menuGuid group.
        /// The ToolboxItem is binary-serialized, hex-encoded and sent as "&lt;tab
        /// name&gt;;&lt;hex&gt;". Success means the tab's item count grew and the result is empty;
        /// a non-empty result holds a hex-encoded serialized exception, which is decoded and
        /// logged.
        /// </summary>
        private void RegisterComponent(ToolBoxTab tab, ComponentInfo info) {
#pragma warning disable 219
            if (info.Component == null) {
                Log("info.Component is null");
            }
            Type type = info.Component;
            string assemblyString = String.Format("{0}, {1}\\{2}.dll", type.FullName, Path, FormatAssemblyName(info.Item));

            int its = tab.ToolBoxItems.Count;
            string componentName = type.Name;

            // Web controls get a WebControlToolboxItem; other types get a plain ToolboxItem.
            bool isWebControlToolboxItem = type.IsSubclassOf(typeof(System.Web.UI.Control));
            ToolboxItem toolboxItemNew = isWebControlToolboxItem ? new WebControlToolboxItem(type) : new ToolboxItem(type);
            AssemblyName assembly = toolboxItemNew.AssemblyName;
            assembly.CodeBase = new Uri(info.Item.FullPath).AbsoluteUri;
            toolboxItemNew.AssemblyName = assembly;
            MemoryStream stream = new MemoryStream();
            BinaryFormatter formatter = new BinaryFormatter();
            formatter.Serialize(stream, toolboxItemNew);
            stream.Close();
            byte[] array = stream.ToArray();

            // The capacity allows two hex digits per byte plus the tab name and the ';'.
            StringBuilder builder = new StringBuilder(array.Length * 2 + tab.Name.Length + 1);
            builder.Append(tab.Name);
            builder.Append(';');
            for (int i = 0; i < array.Length; i++) {
                // Each byte becomes two uppercase hex digits: the bytes 0x0A and 0xFF give "0AFF".
                builder.Append(array[i].ToString("X2"));
            }

            object data = builder.ToString();
            object result = string.Empty;

            // The command group is ToolBoxPackage.menuGuid and the ID is 256; data is passed in,
            // and result, which starts as an empty string, comes back by reference.
            tab.DTE.Commands.Raise(ToolBoxPackage.menuGuid.ToString("B"), 256, ref data, ref result);

            // Both conditions are needed: the tab grew and there is no error text. An unchanged
            // count with an empty result falls through to the error notification.
            if (its < tab.ToolBoxItems.Count && string.IsNullOrEmpty(result as String)) {
                Notify(NotifyAction.Add, componentName);
                return;
            } else if (!string.IsNullOrEmpty(result as String)) {
                string res = result as String;
                // Two hex characters make one byte, high digit first: "1F" gives 1*16 + 15 = 31,
                // with GetHex yielding each digit's value.
                array = new byte[res.Length / 2];
                for (int i = 0; i < array.Length; i++) {
                    array[i] = (byte)(ToolBoxPackage.GetHex(res[i * 2]) * 16 + ToolBoxPackage.GetHex(res[i * 2 + 1]));
                }
                stream = new MemoryStream(array, false);
                formatter = new BinaryFormatter();
                // A payload that is not an Exception becomes null here.
                Exception e = formatter.Deserialize(stream) as Exception;
                LogException(e);
            }
#pragma warning restore 219
            // In platform mode a failure is only logged, not reported as an error link.
            if (processingPlatform) return;
            Notify(NotifyAction.Error, componentName);
        }

        /// <summary>
        /// Add and Delete texts are prefixed with the version, as in "90,GridControl", and the
        /// action ordinal goes in wParam. cbData is the character count, so no terminating zero is
        /// counted. The ANSI copy is freed after the call, which returns only once the receiver has
        /// handled the message.
        /// </summary>
        private void SendMessage(NotifyAction action, string text) {
            if (action == NotifyAction.Add || action == NotifyAction.Delete) {
                text = string.Format("{0},{1}", vsVersion, text);
            }
            IntPtr ptr = Marshal.StringToHGlobalAnsi(text);
            COPYDATASTRUCT d = new COPYDATASTRUCT();
            d.dwData = 0;
            d.cbData = text.Length;
            d.lpData = ptr;
            toolBoxForm.SendMessage(new IntPtr(notifyHandle), WM_COPYDATA, (int)action, ref d);
            Marshal.FreeHGlobal(ptr);
        }

        /// <summary>
        /// Always logs. With a notify handle, the event goes only to that window; otherwise it goes
        /// to the labels, where Info replaces the first line and the other actions replace the
        /// second.
        /// </summary>
        private void Notify(NotifyAction action, string component) {
            Log("Action - {0} on {1}", action, component);
            if (notifyHandle != 0) {
                SendMessage(action, component);
                return;
            }
            switch (action) {
                case NotifyAction.Add:
                    ShowHelp("", "created link: " + component);
                    break;
                case NotifyAction.Delete:
                    ShowHelp("", "deleted link: " + component);
                    break;
                case NotifyAction.Error:
                    ShowHelp("", "error link: " + component);
                    break;
                case NotifyAction.Info:
                    ShowHelp(component, String.Empty);
                    break;
            }
        }

        /// <summary>
        /// Walks items from last to first because a deletion shifts the later indexes; Math.Min
        /// pulls i back into range if the count dropped by more than one. An item is deleted when
        /// its Name equals any component's type name, so same-named items from elsewhere are
        /// deleted too. A failure on one item moves on to the next index; a failure outside that
        /// stops the whole tab.
        /// </summary>
        private void DestroyItems(ToolBoxTab tab, ArrayList list) {
            try {
                for (int i = tab.ToolBoxItems.Count; i > 0; --i) {
                    i = Math.Min(i, tab.ToolBoxItems.Count);
                    ToolBoxItem item = tab.ToolBoxItems.Item(i);
                    foreach (ComponentInfo info in list) {
                        Type type = info.Component;
                        try {
                            if (item.Name == type.Name) {
                                item.Delete();
                                Notify(NotifyAction.Delete, type.Name);
                                break;
                            }
                        } catch (Exception e) {
                            Log("Failed to destroy {0}", type.Name);
                            hasErrors = true;
                            LogException(e);
                            break;
                        }
                    }
                }
            } catch (Exception e) {
                Log("Destroy failure");
                hasErrors = true;
                LogException(e);
            }
        }

        /// <summary>
        /// Returns "" when the key for this suffix is missing, and null when the key has no string
        /// RootDirectory value.
        /// </summary>
        private string GetRootPath() {
            RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\DevExpress\Components\" + dllSuffix);
            if (key == null) return "";
            return key.GetValue("RootDirectory") as string;
        }

        /// <summary>
        /// Returns "" for an app without a platform; otherwise it returns the same
        /// Components\Sources folder under the install root for every app.
        /// </summary>
        private string GetPath(string appName) {
            Platform pl = GetPlatform(appName);
            if (pl == null) return "";
            string root = GetRootPath();
            return System.IO.Path.Combine(root, @"Components\Sources\DevExpress.DLL");
        }

        /// <summary>
        /// First platform flagged IsWeb, in table order.
        /// </summary>
        private Platform GetWebPlatform() {
            foreach (Platform pl in platforms) {
                if (pl.IsWeb) return pl;
            }
            return null;
        }

        /// <summary>
        /// Returns the first platform that lists the name directly or lists a top-level product
        /// whose sub-products include it; for example, "XtraUtils" is found through XtraEditors.
        /// Returns null when nothing matches.
        /// </summary>
        private Platform GetPlatform(string appName) {
            foreach (Platform pl in platforms) {
                foreach (string name in pl.ProductNames) {
                    if (name == appName) return pl;
                    ProductItem pi = GetProduct(name);
                    if (pi != null) {
                        if (pi.GetSubProduct(appName) != null) return pl;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Finds the tab name attribute by its full type name and reads its TabName property
        /// through reflection, so no compile-time reference is needed; returns null when it is
        /// absent.
        /// </summary>
        private string GetTabName(IList attributes) {
            foreach (System.Attribute attr in attributes) {
                if (attr.GetType().FullName == "DevExpress.Utils.ToolboxTabNameAttribute") {
                    return (string) attr.GetType().GetProperty("TabName").GetValue(attr, null);
                }
            }
            return null;
        }

        /// <summary>
        /// Priority: the /TAB: value, then the type's own tab attribute, then the app's platform. A
        /// web control whose app has no platform, or a platform without IsWeb, goes to the first
        /// web platform's tab instead.
        /// </summary>
        internal string GetTabName(ComponentInfo info) {
            string appName = info.AppName;
            if (TabName != "") return TabName;
            if (!string.IsNullOrEmpty(info.TabName)) return info.TabName;
            Platform platform = GetPlatform(appName);
            if (info.Component != null && info.Component.IsSubclassOf(typeof(System.Web.UI.Control))) {
                Platform webPlatform = GetWebPlatform();
                if (webPlatform != null) {
                    if (platform == null || !platform.IsWeb)
                        platform = webPlatform;
                }
            }
            return GetTabName(platform);
        }

        /// <summary>
        /// Prefers a tab name attribute on the product's assembly, loaded from its dll path; any
        /// load or lookup failure falls back to the tab of the app's platform.
        /// </summary>
        string GetTabName(ProductItem item) {
            try {
                string assemblyName;
                string path = GetDllPath(item, out assemblyName);
                Assembly asm = Assembly.LoadFrom(path);
                string result = GetTabName(asm.GetCustomAttributes(false));
                if (!string.IsNullOrEmpty(result)) return result;
            } catch {
            }
            return GetTabName(GetPlatform(item.AppName));
        }

        /// <summary>
        /// Page names that start with "DX:" get the suffix, so "DX: Win" becomes "DX: Win.v9.3",
        /// while "Connections" stays as it is. With no platform, the result is TabName plus the
        /// suffix, which is ".v9.3" when no /TAB: was given.
        /// </summary>
        string GetTabName(Platform platform) {
            if (platform != null) {
                if (platform.ToolBoxPageName.StartsWith("DX:"))
                    return platform.ToolBoxPageName + "." + dllSuffix;
                return platform.ToolBoxPageName;
            }
            return TabName + "." + dllSuffix;
        }

        /// <summary>
        /// Linear search of the top-level table only; the first matching AppName wins, and null
        /// means the name is unknown or exists only as a sub-product.
        /// </summary>
        protected ProductItem GetProduct(string name) {
            for (int i = 0; i < products.Length; i++) {
                if (products[i].AppName == name) return products[i];
            }
            return null;
        }
    }
}
