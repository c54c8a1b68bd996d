/*
 * Tool-window plug-in that shows the shared MasterLog messages as a tree with an optional data
 * panel. InitializePlugIn sets up styles and restores settings and word wrap; FinalizePlugIn saves
 * settings and clears the nodes and styles. The tree is bound to MasterLog.Items when the window
 * handle is created and on every WindowShow, and unbound on WindowHide, which also detaches the
 * ListChanged status handler.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.Diagnostics;

namespace WeldaNor
{
    [Title("Messages"), GuidAttribute("aa5dcf3c-a348-44c0-a0f8-38db6679144c"), SubMenu("&Diagnostics")]
    public partial class MessageWindow : ToolWindowPlugIn
    {
        #region Constants
        private const System.String STR_MessagesLogLayoutFileName = "Tool Windows\\Messages Log Layout.xml";
        #endregion

        DevExpress.ZenmeRix.PlugInCore.ZenmeRixEvents events;

        private Hashtable _Styles;
        private Control _Viewer;

        #region Constructors
        public MessageWindow()
        {
            InitializeComponent();
        }
        #endregion

        #region Methods

        #region InitializePlugIn()
        public override void InitializePlugIn()
        {
            if (!DesignMode)
            {
                // The memo starts as the current viewer, so UpdateData's check against memDataView
                // recognises it and skips reparenting.
                _Viewer = memDataView;

                // CreateStyles must run before EnableWordWrap, which walks every value in _Styles.
                CreateStyles();

                LoadSettings();

                EnableWordWrap();

                tlLogItems.SelectImageList = DevExpress.SolriNex.Diagnostics.MasterLog.Images;
            }
        }
        #endregion
        #region FinalizePlugIn()
        public override void FinalizePlugIn()
        {
            if (!DesignMode)
            {
                SaveSettings();

                // The image list and nodes are released here, and the category styles are emptied,
                // before the plug-in goes away.
                tlLogItems.SelectImageList = null;
                tlLogItems.ClearNodes();
                _Styles.Clear();
            }
        }
        #endregion

        private void EventLogWindow_HandleCreated(object sender, EventArgs e)
        {
            WindowShow += EventLogWindow_WindowShow;
            WindowHide += EventLogWindow_WindowHide;

            SetDataSource();
        }

        private void EventLogWindow_WindowHide(object sender, EventArgs e)
        {
            DevExpress.SolriNex.Diagnostics.MasterLog.Items.ListChanged -= ehListChanged;
            tlLogItems.DataSource = null;
        }

        private void EventLogWindow_WindowShow(object sender, EventArgs e)
        {
            SetDataSource();
        }

        #endregion
    }
}
