/*
 * Runs a help tool window that pairs a topic tree (tlPages) with an HTML browser pane. Focusing a
 * topic reads its HTML source, expands %placeholders% and the custom tags registered in
 * LoadUserGuideTagHandlers, writes the result to a temporary file and points the browser at it.
 * Links clicked in the browser come back through ProcessLink, which focuses a topic, runs a
 * SolriNex command, opens a class or command page, or loads a local file. The back and forward
 * lists hold UserGuideHistoryItem objects with their rendered text, and _HistorySources maps each
 * one to its source file so reloads and the file watcher follow the right page. Content is loaded
 * by the Load event; tree edits and storages are saved or released when the window is hidden.
 */
using System;
using System.IO;
using System.Web;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using System.Collections.Specialized;
using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.Diagnostics;
using DevExpress.SolriNex.Extensions;
using EnvDTE;
using DevExpress.SolriNex.UserControls;
using DevExpress.SolriNex.Menus;
using DevExpress.ZenmeRix.PlugInCore;
using DevExpress.ZenmeRix.Controls.Utils;
using DevExpress.ZenmeRix.Controls.XtraBars;
using DevExpress.ZenmeRix.Controls.XtraTreeList;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;
using DevExpress.ZenmeRix.Controls.XtraTreeList.ViewInfo;
using Action = DevExpress.SolriNex.Core.Action;

namespace BriteLio {
    /// <summary>
    /// COM-visible tool window with a fixed class GUID; changing the GUID makes the host see it as
    /// a different window.
    /// </summary>
    [Title("Guide")]
    [ComVisible(true)]
    [Guid("012AFA4E-96DC-4431-8067-2760374D5741")]
    public class UserGuideWindow : ToolWindowPlugIn {
        /// <summary>
        /// Category and page name under which SettingsStorage opens its options storage.
        /// </summary>
        private const string STR_Category = "Tool Windows";
        private const string STR_Topics = "User Guide";
        /// <summary>
        /// Separate storage page that holds only the read/unread marks, keyed by topic path.
        /// </summary>
        private const string STR_PagesStatus = "User Guide Pages Status";
        private const string STR_TutorialPage = "TutorialPage";
        /// <summary>
        /// Backslash-separated tree paths searched by LoadDynamicTopics; the Templates node is
        /// created under Reference when only Reference exists.
        /// </summary>
        private const string STR_Reference = @"Reference";
        private const string STR_Templates = @"Reference\Templates";
        /// <summary>
        /// Page file given to a Templates node that LoadDynamicTopics has to create.
        /// </summary>
        private const string STR_TemplatesHTML = "Reference_Templates.htm";
        /// <summary>
        /// Indices into ilTree chosen by SetStateImage: nodes with children use 0 or 1, leaf pages
        /// use 2 or 3, and the "Old" index of each pair marks a topic as already read.
        /// </summary>
        private const int INT_PagesImgIdx = 0;
        private const int INT_PagesImgIdxOld = 1;
        private const int INT_PageImgIdx = 2;
        private const int INT_PageImgIdxOld = 3;
        /// <summary>
        /// Set by CorrectTitleVisibility from the width that is free for the logo and the title.
        /// </summary>
        private bool _DrawSolriNexLogo = true;
        /// <summary>
        /// Pixel width of the current title in _TitleFont, recomputed by the Title setter and
        /// compared in CorrectTitleVisibility.
        /// </summary>
        private int _TitleWidth;
        /// <summary>
        /// Tree panel height and width saved by MoveSplitter before it collapses the panel, so that
        /// Position.Normal can restore them.
        /// </summary>
        private int _OldHeight;
        private int _OldWidth;
        /// <summary>
        /// Left edge of edtSearch saved when CorrectButtonsVisibility hides the label, and used
        /// again when the label comes back.
        /// </summary>
        private int _OldLeft;
        private string _LastFileNavigated = "";
        /// <summary>
        /// URL-decoded source path of the page on display; stays null until the first DisplayPage.
        /// Reloads, Edit Page and Copy page link all read it.
        /// </summary>
        private string _LastFileLoaded;
        /// <summary>
        /// Source file each history item was rendered from, so Back and Forward can restore it.
        /// </summary>
        private Hashtable _HistorySources = new Hashtable();
        /// <summary>
        /// Values substituted for %LastClassName%, %LastSimpleClassName% and %LastCommandName% by
        /// ReplaceParamsHTML; they are set when a class or command link is followed.
        /// </summary>
        private string _LastClassName;
        private string _LastSimpleClassName;
        private string _LastCommandName;
        private string _Title;
        /// <summary>
        /// Language name picked from the Filter by submenu; HandleFilter uses it only while
        /// _FilterOption is Selected.
        /// </summary>
        private string _FilterLanguage = "";
        /// <summary>
        /// True only during the second, fallback pass of HandleFilterGroup, where it lets
        /// lang="default" blocks through.
        /// </summary>
        private bool _AllowDefaultLang;
        /// <summary>
        /// Static because GetKeyCommandHtml is static and reads it for every link it builds.
        /// </summary>
        private static string _CustomKeyBindingTopic;
        private bool _AutomaticLayout;
        /// <summary>
        /// Dirty flag for the tree structure; SaveStaticTopics writes the tree only while it is
        /// set.
        /// </summary>
        private bool _ChangesWereMade;
        /// <summary>
        /// Back and forward lists of rendered pages; GetTutorialText clears the forward list on
        /// every render, reloads included.
        /// </summary>
        private UserGuideHistoryList _TutorialHistory = new UserGuideHistoryList();
        private UserGuideHistoryList _TutorialHistoryFwd = new UserGuideHistoryList();
        private FilterOption _FilterOption;
        private Font _TitleFont;
        /// <summary>
        /// Name/value pairs taken from a "$(...)$" block in a command link and substituted as
        /// %name% in the next rendered page.
        /// </summary>
        private Hashtable _PageParameters;
        /// <summary>
        /// Suppresses tlPages_FocusedNodeChanged while the tree is bulk-loaded or a history item
        /// refocuses its node, so these focus changes neither render a page nor push history.
        /// </summary>
        private bool _IsLoading;
        /// <summary>
        /// Node whose page is being rendered; the subtopics, nexttopic and prevtopic handlers read
        /// it instead of the focused node.
        /// </summary>
        private TreeListNode _CurrentNode;
        /// <summary>
        /// Node focused when tmrAge was last started; tmrAge_Tick marks a topic read only if the
        /// same node is still focused.
        /// </summary>
        private TreeListNode _BeingReadNode;
        /// <summary>
        /// Same blue as the split and pnlLogo backgrounds; the back and forward buttons take it
        /// whenever they sit on that band.
        /// </summary>
        private System.Drawing.Color _SplitBackColor = Color.FromArgb(41, 87, 165);
        private const int INT_LogoTop = 1;
        private const int INT_LogoLeft = 1;
        private const int INT_LogoTitleSpace = 4;
        private const int INT_LogoControlHeight = 27;
        private const int INT_SplitWidth = 5;
        /// <summary>
        /// Top offset of the back and forward buttons; several layout methods also use it as a
        /// 2-pixel horizontal gap.
        /// </summary>
        private const int INT_ToolButtonsTop = 2;
        private const int INT_ToolButtonsSpace = 2;
        private System.ComponentModel.IContainer components;
        private MenuItem miCopyTopicTechSupportMessage;
        private MenuItem miCopyTopicLink;
        private MenuItem miCopyPageLink;
        private MenuItem miAddRootTopic;
        private MenuItem miAddTopic;
        private MenuItem miEditPage;
        private MenuItem miActiveLanguage;
        private MenuItem miAllLanguages;
        private MenuItem menuItem6;
        private MenuItem miFilterBy;
        private MenuItem miSep2;
        private MenuItem miMoveTopicUp;
        private MenuItem miMoveTopicDown;
        private MenuItem miDeleteTopic;
        private Action cmdBrowseBack;
        private Action cmdBrowseForward;
        private ImageList ilTree;
        private ContextMenu mnuTree;
        private System.IO.FileSystemWatcher fileWatcher;
        private ImageList ilBars;
        private CRWebBrowser Browser;
        /// <summary>
        /// 5000 ms timer; a topic that stays focused for one interval is marked read.
        /// </summary>
        private System.Windows.Forms.Timer tmrAge;
        /// <summary>
        /// 250 ms debounce timer restarted on every edit of the search box.
        /// </summary>
        private System.Windows.Forms.Timer tmrSearch;
        private MenuItem miMarkTopicRead;
        private MenuItem miMarkSubTopicsRead;
        private MenuItem miSep6;
        private MenuItem miMarkTopicUnread;
        private MenuItem miMarkSubTopicsUnread;
        private MenuItem miSep7;
        private MenuItem miOptions;
        /// <summary>
        /// Side of the window that holds the topic tree in landscape layout.
        /// </summary>
        private Position _ContentsPosition = Position.Right;
        private DescriptionHint _Hint;
        private UserGuideSettings _Settings;
        private ToolWindowLayout _Layout;
        /// <summary>
        /// Opened lazily by the SettingsStorage and PagesStatusStorage properties and disposed in
        /// SaveChanges, after which the properties open them again.
        /// </summary>
        private DevExpress.SolriNex.Core.DecoupledStorage _SettingsStorage;
        private DevExpress.SolriNex.Core.DecoupledStorage _PagesStatusStorage;
        /// <summary>
        /// History item for the page currently on screen; PushHistory moves it to the back list
        /// before a new page replaces it.
        /// </summary>
        private UserGuideHistoryItem _ThisPageHistory;
        private UserGuideTags _UserGuideTags;
        private ImageList ilSolriNexLogo;
        private MenuItem miEditTopicHint;
        private MenuItem miEditTopicProduct;
        private Action actMoveTopicUp;
        private Action actMoveTopicDown;
        private ZenmeRixEvents crEvents;
        private DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn treeListColumn1;
        private Splitter split;
        private Panel pnlBrowser;
        private DevExpress.ZenmeRix.Controls.XtraTreeList.TreeList tlPages;
        private ButtonEdit edtSearch;
        private DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn colTutorials;
        private Panel pnlLogo;
        private Panel pnlTreeList;
        private Panel pnlTool;
        private MenuItem miBack;
        private MenuItem miForward;
        private MenuItem miSep3;
        private MenuItem miSep4;
        private MenuItem miSep5;
        private SimpleButton btnSearch;
        private Label lblSearch;
        private SimpleButton btnForward;
        private SimpleButton btnBack;
        private MenuItem miSep1;
        private Action actSetUserGuideOption;

        /// <summary>
        /// Builds the controls and the tag handler table only; settings, the tree and the first
        /// page load later, when the Load event calls LoadUserGuideContents.
        /// </summary>
        public UserGuideWindow() {
            InitializeComponent();
            Initialize();
        }

        /// <summary>
        /// components holds the timers, image lists, actions and crEvents created with it; child
        /// controls such as Browser are released by the base class.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary>
        /// Designer-built layout and wiring. The Filter by submenu starts with three fixed items
        /// (All languages, Active language, a separator), and GetFilter relies on that by scanning
        /// from index 3. fileWatcher has SynchronizingObject set to this window, so its Changed
        /// handler runs on the UI thread. The tree and the browser share mnuTree, and mnuTree_Popup
        /// chooses which items to show from the control that opened it.
        /// </summary>
        private void InitializeComponent() {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UserGuideWindow));
            DevExpress.SolriNex.Core.Parameter par1 = new DevExpress.SolriNex.Core.Parameter(new DevExpress.SolriNex.Core.StringParameterType());
            DevExpress.SolriNex.Core.Parameter par2 = new DevExpress.SolriNex.Core.Parameter(new DevExpress.SolriNex.Core.StringParameterType());
            mnuTree = new ContextMenu();
            miBack = new MenuItem();
            miForward = new MenuItem();
            miSep1 = new MenuItem();
            miFilterBy = new MenuItem();
            miAllLanguages = new MenuItem();
            miActiveLanguage = new MenuItem();
            menuItem6 = new MenuItem();
            miSep2 = new MenuItem();
            miEditPage = new MenuItem();
            miAddTopic = new MenuItem();
            miAddRootTopic = new MenuItem();
            miDeleteTopic = new MenuItem();
            miEditTopicProduct = new MenuItem();
            miEditTopicHint = new MenuItem();
            miSep3 = new MenuItem();
            miCopyTopicTechSupportMessage = new MenuItem();
            miCopyTopicLink = new MenuItem();
            miCopyPageLink = new MenuItem();
            miSep4 = new MenuItem();
            miMoveTopicUp = new MenuItem();
            miMoveTopicDown = new MenuItem();
            miSep5 = new MenuItem();
            miMarkTopicRead = new MenuItem();
            miMarkSubTopicsRead = new MenuItem();
            miSep6 = new MenuItem();
            miMarkTopicUnread = new MenuItem();
            miMarkSubTopicsUnread = new MenuItem();
            miSep7 = new MenuItem();
            miOptions = new MenuItem();
            ilTree = new ImageList(components);
            tmrAge = new System.Windows.Forms.Timer(components);
            fileWatcher = new System.IO.FileSystemWatcher();
            ilBars = new ImageList(components);
            tmrSearch = new System.Windows.Forms.Timer(components);
            ilSolriNexLogo = new ImageList(components);
            crEvents = new ZenmeRixEvents(components);
            cmdBrowseBack = new Action(components);
            cmdBrowseForward = new Action(components);
            Browser = new CRWebBrowser();
            treeListColumn1 = new DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn();
            split = new Splitter();
            pnlBrowser = new Panel();
            pnlLogo = new Panel();
            tlPages = new TreeList();
            colTutorials = new DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn();
            btnSearch = new SimpleButton();
            lblSearch = new Label();
            edtSearch = new ButtonEdit();
            pnlTreeList = new Panel();
            pnlTool = new Panel();
            btnForward = new SimpleButton();
            btnBack = new SimpleButton();
            actSetUserGuideOption = new Action(components);
            actMoveTopicUp = new Action(components);
            actMoveTopicDown = new Action(components);
            ((System.ComponentModel.ISupportInitialize)(fileWatcher)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(crEvents)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(cmdBrowseBack)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(cmdBrowseForward)).BeginInit();
            pnlBrowser.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(tlPages)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(edtSearch.Properties)).BeginInit();
            pnlTreeList.SuspendLayout();
            pnlTool.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(actSetUserGuideOption)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(actMoveTopicUp)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(actMoveTopicDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            SuspendLayout();
            // 
            // mnuTree
            // 
            mnuTree.MenuItems.AddRange(new MenuItem[] {
            miBack,
            miForward,
            miSep1,
            miFilterBy,
            miSep2,
            miEditPage,
            miAddTopic,
            miAddRootTopic,
            miDeleteTopic,
            miEditTopicProduct,
            miEditTopicHint,
            miSep3,
            miCopyTopicTechSupportMessage,
            miCopyTopicLink,
            miCopyPageLink,
            miSep4,
            miMoveTopicUp,
            miMoveTopicDown,
            miSep5,
            miMarkTopicRead,
            miMarkSubTopicsRead,
            miSep6,
            miMarkTopicUnread,
            miMarkSubTopicsUnread,
            miSep7,
            miOptions});
            mnuTree.Popup += new System.EventHandler(this.mnuTree_Popup);
            // 
            // miBack
            // 
            miBack.Index = 0;
            miBack.Text = "Back";
            miBack.Click += new System.EventHandler(this.miBack_Click);
            // 
            // miForward
            // 
            miForward.Index = 1;
            miForward.Text = "Forward";
            miForward.Click += new System.EventHandler(this.miForward_Click);
            // 
            // miSep1
            // 
            miSep1.Index = 2;
            miSep1.Text = "-";
            // 
            // miFilterBy
            // 
            miFilterBy.Index = 3;
            miFilterBy.MenuItems.AddRange(new MenuItem[] {
            miAllLanguages,
            miActiveLanguage,
            menuItem6});
            miFilterBy.Text = "Filter by...";
            // 
            // miAllLanguages
            // 
            miAllLanguages.Checked = true;
            miAllLanguages.Index = 0;
            miAllLanguages.Text = "All languages";
            miAllLanguages.Click += new System.EventHandler(this.miAllLanguages_Click);
            // 
            // miActiveLanguage
            // 
            miActiveLanguage.Index = 1;
            miActiveLanguage.Text = "Active language";
            miActiveLanguage.Click += new System.EventHandler(this.miActiveLanguage_Click);
            // 
            // menuItem6
            // 
            menuItem6.Index = 2;
            menuItem6.Text = "-";
            // 
            // miSep2
            // 
            miSep2.Index = 4;
            miSep2.Text = "-";
            // 
            // miEditPage
            // 
            miEditPage.Index = 5;
            miEditPage.Text = "Edit Page";
            miEditPage.Click += new System.EventHandler(this.miEditPage_Click);
            // 
            // miAddTopic
            // 
            miAddTopic.Index = 6;
            miAddTopic.Text = "Add Topic";
            miAddTopic.Click += new System.EventHandler(this.miAddTopic_Click);
            // 
            // miAddRootTopic
            // 
            miAddRootTopic.Index = 7;
            miAddRootTopic.Text = "Add Root Topic";
            miAddRootTopic.Click += new System.EventHandler(this.miAddRootTopic_Click);
            // 
            // miDeleteTopic
            // 
            miDeleteTopic.Index = 8;
            miDeleteTopic.Text = "Delete Topic";
            miDeleteTopic.Click += new System.EventHandler(this.miDeleteTopic_Click);
            // 
            // miEditTopicProduct
            // 
            miEditTopicProduct.Index = 9;
            miEditTopicProduct.Text = "Edit Topic Product";
            miEditTopicProduct.Click += new System.EventHandler(this.miEditTopicProduct_Click);
            // 
            // miEditTopicHint
            // 
            miEditTopicHint.Index = 10;
            miEditTopicHint.Text = "Edit Topic Hint";
            miEditTopicHint.Visible = false;
            miEditTopicHint.Click += new System.EventHandler(this.miEditTopicHint_Click);
            // 
            // miSep3
            // 
            miSep3.Index = 11;
            miSep3.Text = "-";
            // 
            // miCopyTopicTechSupportMessage
            // 
            miCopyTopicTechSupportMessage.Index = 12;
            miCopyTopicTechSupportMessage.Text = "Copy topic path (for technical support)";
            miCopyTopicTechSupportMessage.Click += new System.EventHandler(this.miCopyTopicTechSupportMessage_Click);
            // 
            // miCopyTopicLink
            // 
            miCopyTopicLink.Index = 13;
            miCopyTopicLink.Text = "Copy topic link";
            miCopyTopicLink.Click += new System.EventHandler(this.miCopyTopicLink_Click);
            // 
            // miCopyPageLink
            // 
            miCopyPageLink.Index = 14;
            miCopyPageLink.Text = "Copy page link";
            miCopyPageLink.Click += new System.EventHandler(this.miCopyPageLink_Click);
            // 
            // miSep4
            // 
            miSep4.Index = 15;
            miSep4.Text = "-";
            // 
            // miMoveTopicUp
            // 
            miMoveTopicUp.Index = 16;
            miMoveTopicUp.Text = "Move topic up";
            miMoveTopicUp.Click += new System.EventHandler(this.miMoveTopicUp_Click);
            // 
            // miMoveTopicDown
            // 
            miMoveTopicDown.Index = 17;
            miMoveTopicDown.Text = "Move topic down";
            miMoveTopicDown.Click += new System.EventHandler(this.miMoveTopicDown_Click);
            // 
            // miSep5
            // 
            miSep5.Index = 18;
            miSep5.Text = "-";
            // 
            // miMarkTopicRead
            // 
            miMarkTopicRead.Index = 19;
            miMarkTopicRead.Text = "Mark topic as read";
            miMarkTopicRead.Click += new System.EventHandler(this.miMarkTopicRead_Click);
            // 
            // miMarkSubTopicsRead
            // 
            miMarkSubTopicsRead.Index = 20;
            miMarkSubTopicsRead.Text = "Mark topic and children as read";
            miMarkSubTopicsRead.Click += new System.EventHandler(this.miMarkSubTopicsRead_Click);
            // 
            // miSep6
            // 
            miSep6.Index = 21;
            miSep6.Text = "-";
            // 
            // miMarkTopicUnread
            // 
            miMarkTopicUnread.Index = 22;
            miMarkTopicUnread.Text = "Mark topic as unread";
            miMarkTopicUnread.Click += new System.EventHandler(this.miMarkTopicUnread_Click);
            // 
            // miMarkSubTopicsUnread
            // 
            miMarkSubTopicsUnread.Index = 23;
            miMarkSubTopicsUnread.Text = "Mark topic and children as unread";
            miMarkSubTopicsUnread.Click += new System.EventHandler(this.miMarkSubTopicsUnread_Click);
            // 
            // miSep7
            // 
            miSep7.Index = 24;
            miSep7.Text = "-";
            // 
            // miOptions
            // 
            miOptions.Index = 25;
            miOptions.Text = "Options...";
            miOptions.Click += new System.EventHandler(this.miOptions_Click);
            // 
            // ilTree
            // 
            ilTree.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ilTree.ImageStream")));
            ilTree.TransparentColor = System.Drawing.Color.Magenta;
            ilTree.Images.SetKeyName(0, "");
            ilTree.Images.SetKeyName(1, "");
            ilTree.Images.SetKeyName(2, "");
            ilTree.Images.SetKeyName(3, "");
            // 
            // tmrAge
            // 
            tmrAge.Interval = 5000;
            tmrAge.Tick += new System.EventHandler(this.tmrAge_Tick);
            // 
            // fileWatcher
            // 
            fileWatcher.EnableRaisingEvents = true;
            fileWatcher.NotifyFilter = System.IO.NotifyFilters.LastWrite;
            fileWatcher.SynchronizingObject = this;
            fileWatcher.Changed += new System.IO.FileSystemEventHandler(this.fileWatcher_Changed);
            // 
            // ilBars
            // 
            ilBars.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ilBars.ImageStream")));
            ilBars.TransparentColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(254)))), ((int)(((byte)(0)))));
            ilBars.Images.SetKeyName(0, "");
            ilBars.Images.SetKeyName(1, "");
            ilBars.Images.SetKeyName(2, "");
            // 
            // tmrSearch
            // 
            tmrSearch.Interval = 250;
            tmrSearch.Tick += new System.EventHandler(this.tmrSearch_Tick);
            // 
            // ilSolriNexLogo
            // 
            ilSolriNexLogo.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ilSolriNexLogo.ImageStream")));
            ilSolriNexLogo.TransparentColor = System.Drawing.Color.Transparent;
            ilSolriNexLogo.Images.SetKeyName(0, "");
            // 
            // crEvents
            // 
            crEvents.BeginShutdown += new DevExpress.SolriNex.Core.DefaultHandler(this.crEvents_BeginShutdown);
            crEvents.OptionsChanged += new DevExpress.SolriNex.Core.OptionsChangedEventHandler(this.crEvents_OptionsChanged);
            crEvents.DocumentLanguageChanged += new DevExpress.SolriNex.Core.DocumentLanguageChangedHandler(this.crEvents_DocumentLanguageChanged);
            // 
            // cmdBrowseBack
            // 
            cmdBrowseBack.ActionName = "TutorialBrowseBack";
            cmdBrowseBack.ButtonText = "Browse Back";
            cmdBrowseBack.CommonMenu = DevExpress.SolriNex.Menus.VsCommonBar.None;
            cmdBrowseBack.Description = "Moves backward through the history of pages displayed in the User Guide";
            cmdBrowseBack.Image = ((System.Drawing.Bitmap)(resources.GetObject("cmdBrowseBack.Image")));
            cmdBrowseBack.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            cmdBrowseBack.Execute += new DevExpress.SolriNex.Core.CommandExecuteEventHandler(this.cmdBrowseBack_Execute);
            // 
            // cmdBrowseForward
            // 
            cmdBrowseForward.ActionName = "TutorialBrowseForward";
            cmdBrowseForward.ButtonText = "Browse Forward";
            cmdBrowseForward.CommonMenu = DevExpress.SolriNex.Menus.VsCommonBar.None;
            cmdBrowseForward.Description = "Moves forward through the history of pages displayed in the User Guide";
            cmdBrowseForward.Image = ((System.Drawing.Bitmap)(resources.GetObject("cmdBrowseForward.Image")));
            cmdBrowseForward.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            cmdBrowseForward.Execute += new DevExpress.SolriNex.Core.CommandExecuteEventHandler(this.cmdBrowseForward_Execute);
            // 
            // Browser
            // 
            Browser.BorderStyle = BorderStyle.Fixed3D;
            Browser.ContextMenu = mnuTree;
            Browser.Dock = DockStyle.Fill;
            Browser.HTML = "<P></P>";
            Browser.Location = new System.Drawing.Point(0, 27);
            Browser.Name = "Browser";
            Browser.Size = new System.Drawing.Size(719, 228);
            Browser.TabIndex = 7;
            Browser.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Browser_MouseDown);
            Browser.WebBrowserElementEvent += new DevExpress.SolriNex.UserControls.WebBrowserElementEventHandler(this.Browser_WebBrowserElementEvent);
            // 
            // treeListColumn1
            // 
            treeListColumn1.Caption = "Tutorials";
            treeListColumn1.FieldName = "Tutorials";
            treeListColumn1.Name = "treeListColumn1";
            treeListColumn1.SortOrder = System.Windows.Forms.SortOrder.Ascending;
            treeListColumn1.Visible = true;
            treeListColumn1.VisibleIndex = 0;
            treeListColumn1.Width = 91;
            // 
            // split
            // 
            split.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(41)))), ((int)(((byte)(87)))), ((int)(((byte)(165)))));
            split.Dock = DockStyle.Top;
            split.Location = new System.Drawing.Point(0, 158);
            split.MinSize = 0;
            split.Name = "split";
            split.Size = new System.Drawing.Size(719, 27);
            split.TabIndex = 6;
            split.TabStop = false;
            split.SplitterMoving += new System.Windows.Forms.SplitterEventHandler(this.split_SplitterMoving);
            split.DoubleClick += new System.EventHandler(this.split_DoubleClick);
            split.MouseMove += new System.Windows.Forms.MouseEventHandler(this.split_MouseMove);
            split.SplitterMoved += new System.Windows.Forms.SplitterEventHandler(this.split_SplitterMoved);
            split.Paint += new System.Windows.Forms.PaintEventHandler(this.split_Paint);
            split.SizeChanged += new System.EventHandler(this.split_SizeChanged);
            // 
            // pnlBrowser
            // 
            pnlBrowser.Controls.Add(Browser);
            pnlBrowser.Controls.Add(pnlLogo);
            pnlBrowser.Dock = DockStyle.Fill;
            pnlBrowser.Location = new System.Drawing.Point(0, 185);
            pnlBrowser.Name = "pnlBrowser";
            pnlBrowser.Size = new System.Drawing.Size(719, 255);
            pnlBrowser.TabIndex = 10;
            // 
            // pnlLogo
            // 
            pnlLogo.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(41)))), ((int)(((byte)(87)))), ((int)(((byte)(165)))));
            pnlLogo.Dock = DockStyle.Top;
            pnlLogo.Location = new System.Drawing.Point(0, 0);
            pnlLogo.Name = "pnlLogo";
            pnlLogo.Size = new System.Drawing.Size(719, 27);
            pnlLogo.TabIndex = 13;
            pnlLogo.Visible = false;
            pnlLogo.DoubleClick += new System.EventHandler(this.pnlLogo_DoubleClick);
            pnlLogo.Paint += new System.Windows.Forms.PaintEventHandler(this.pnlLogo_Paint);
            pnlLogo.SizeChanged += new System.EventHandler(this.pnlLogo_SizeChanged);
            // 
            // tlPages
            // 
            tlPages.AllowDrop = true;
            tlPages.Columns.AddRange(new DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn[] {
            colTutorials});
            tlPages.ContextMenu = mnuTree;
            tlPages.Dock = DockStyle.Fill;
            tlPages.Location = new System.Drawing.Point(0, 27);
            tlPages.Name = "tlPages";
            tlPages.OptionsBehavior.DragNodes = true;
            tlPages.OptionsBehavior.Editable = false;
            tlPages.OptionsBehavior.MoveOnEdit = false;
            tlPages.OptionsBehavior.ShowToolTips = false;
            tlPages.OptionsView.ShowColumns = false;
            tlPages.OptionsView.ShowHorzLines = false;
            tlPages.OptionsView.ShowIndicator = false;
            tlPages.OptionsView.ShowVertLines = false;
            tlPages.Size = new System.Drawing.Size(719, 131);
            tlPages.StateImageList = ilTree;
            tlPages.TabIndex = 5;
            tlPages.AfterDragNode += new DevExpress.ZenmeRix.Controls.XtraTreeList.NodeEventHandler(this.tlPages_AfterDragNode);
            tlPages.CompareNodeValues += new DevExpress.ZenmeRix.Controls.XtraTreeList.CompareNodeValuesEventHandler(this.tlPages_CompareNodeValues);
            tlPages.MouseLeave += new System.EventHandler(this.tlPages_MouseLeave);
            tlPages.MouseDown += new System.Windows.Forms.MouseEventHandler(this.tlPages_MouseDown);
            tlPages.CustomDrawNodeCell += new DevExpress.ZenmeRix.Controls.XtraTreeList.CustomDrawNodeCellEventHandler(this.tlPages_CustomDrawNodeCell);
            tlPages.AfterCollapse += new DevExpress.ZenmeRix.Controls.XtraTreeList.NodeEventHandler(this.tlPages_AfterCollapse);
            tlPages.AfterExpand += new DevExpress.ZenmeRix.Controls.XtraTreeList.NodeEventHandler(this.tlPages_AfterExpand);
            tlPages.FocusedNodeChanged += new DevExpress.ZenmeRix.Controls.XtraTreeList.FocusedNodeChangedEventHandler(this.tlPages_FocusedNodeChanged);
            tlPages.BeforeDragNode += new DevExpress.ZenmeRix.Controls.XtraTreeList.BeforeDragNodeEventHandler(this.tlPages_BeforeDragNode);
            tlPages.CustomDrawNodeButton += new DevExpress.ZenmeRix.Controls.XtraTreeList.CustomDrawNodeButtonEventHandler(this.tlPages_CustomDrawNodeButton);
            tlPages.MouseHover += new System.EventHandler(this.tlPages_MouseHover);
            tlPages.MouseMove += new System.Windows.Forms.MouseEventHandler(this.tlPages_MouseMove);
            // 
            // colTutorials
            // 
            colTutorials.Caption = "Tutorials";
            colTutorials.FieldName = "Tutorials";
            colTutorials.MinWidth = 27;
            colTutorials.Name = "colTutorials";
            colTutorials.SortOrder = System.Windows.Forms.SortOrder.Ascending;
            colTutorials.Visible = true;
            colTutorials.VisibleIndex = 0;
            colTutorials.Width = 91;
            // 
            // btnSearch
            // 
            btnSearch.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
            btnSearch.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.UltraFlat;
            btnSearch.Image = ((System.Drawing.Image)(resources.GetObject("btnSearch.Image")));
            btnSearch.ImageIndex = 0;
            btnSearch.ImageList = ilBars;
            btnSearch.ImageLocation = DevExpress.ZenmeRix.Controls.XtraEditors.ImageLocation.MiddleCenter;
            btnSearch.Location = new System.Drawing.Point(643, 2);
            btnSearch.Name = "btnSearch";
            btnSearch.Size = new System.Drawing.Size(22, 22);
            btnSearch.TabIndex = 2;
            btnSearch.TabStop = false;
            btnSearch.Click += new System.EventHandler(this.btnSearch_Click);
            // 
            // lblSearch
            // 
            lblSearch.AutoSize = true;
            lblSearch.Location = new System.Drawing.Point(4, 7);
            lblSearch.Name = "lblSearch";
            lblSearch.Size = new System.Drawing.Size(74, 13);
            lblSearch.TabIndex = 0;
            lblSearch.Text = "Topic Search:";
            // 
            // edtSearch
            // 
            edtSearch.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right)));
            edtSearch.Location = new System.Drawing.Point(84, 4);
            edtSearch.Name = "edtSearch";
            edtSearch.Size = new System.Drawing.Size(551, 22);
            edtSearch.TabIndex = 1;
            edtSearch.EditValueChanged += new System.EventHandler(this.edtSearch_EditValueChanged);
            // 
            // pnlTreeList
            // 
            pnlTreeList.Controls.Add(tlPages);
            pnlTreeList.Controls.Add(pnlTool);
            pnlTreeList.Dock = DockStyle.Top;
            pnlTreeList.Location = new System.Drawing.Point(0, 0);
            pnlTreeList.Name = "pnlTreeList";
            pnlTreeList.Size = new System.Drawing.Size(719, 158);
            pnlTreeList.TabIndex = 8;
            // 
            // pnlTool
            // 
            pnlTool.Controls.Add(btnSearch);
            pnlTool.Controls.Add(edtSearch);
            pnlTool.Controls.Add(lblSearch);
            pnlTool.Dock = DockStyle.Top;
            pnlTool.Location = new System.Drawing.Point(0, 0);
            pnlTool.Name = "pnlTool";
            pnlTool.Size = new System.Drawing.Size(719, 27);
            pnlTool.TabIndex = 12;
            pnlTool.SizeChanged += new System.EventHandler(this.pnlTool_SizeChanged);
            // 
            // btnForward
            // 
            btnForward.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
            btnForward.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.UltraFlat;
            btnForward.Image = ((System.Drawing.Image)(resources.GetObject("btnForward.Image")));
            btnForward.ImageIndex = 2;
            btnForward.ImageList = ilBars;
            btnForward.Location = new System.Drawing.Point(692, 2);
            btnForward.Name = "btnForward";
            btnForward.Size = new System.Drawing.Size(22, 22);
            btnForward.TabIndex = 4;
            btnForward.TabStop = false;
            btnForward.Click += new System.EventHandler(this.btnForward_Click);
            // 
            // btnBack
            // 
            btnBack.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
            btnBack.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.UltraFlat;
            btnBack.Image = ((System.Drawing.Image)(resources.GetObject("btnBack.Image")));
            btnBack.ImageIndex = 1;
            btnBack.ImageList = ilBars;
            btnBack.ImageLocation = DevExpress.ZenmeRix.Controls.XtraEditors.ImageLocation.MiddleCenter;
            btnBack.Location = new System.Drawing.Point(668, 2);
            btnBack.Name = "btnBack";
            btnBack.Size = new System.Drawing.Size(22, 22);
            btnBack.TabIndex = 3;
            btnBack.TabStop = false;
            btnBack.Click += new System.EventHandler(this.btnBack_Click);
            // 
            // actSetUserGuideOption
            // 
            actSetUserGuideOption.ActionName = "SetGuideOption";
            actSetUserGuideOption.CommonMenu = DevExpress.SolriNex.Menus.VsCommonBar.None;
            actSetUserGuideOption.Description = "Sets options for the User Guide. Used internally by SolriNex to configure the Us" +
                "er Guide from within its content pages.";
            actSetUserGuideOption.Image = ((System.Drawing.Bitmap)(resources.GetObject("actSetUserGuideOption.Image")));
            actSetUserGuideOption.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            par1.DefaultValue = "";
            par1.Description = "The name of the user guide option to set.";
            par1.Name = "optionName";
            par1.Optional = false;
            par2.DefaultValue = "";
            par2.Description = "The new value for the guide option.";
            par2.Name = "value";
            par2.Optional = false;
            actSetUserGuideOption.Parameters.Add(par1);
            actSetUserGuideOption.Parameters.Add(par2);
            actSetUserGuideOption.Execute += new DevExpress.SolriNex.Core.CommandExecuteEventHandler(this.actSetUserGuideOption_Execute);
            // 
            // actMoveTopicUp
            // 
            actMoveTopicUp.ActionName = "MoveTopicUp";
            actMoveTopicUp.CommonMenu = DevExpress.SolriNex.Menus.VsCommonBar.None;
            actMoveTopicUp.Description = "Moves the active topic up.";
            actMoveTopicUp.Image = ((System.Drawing.Bitmap)(resources.GetObject("actMoveTopicUp.Image")));
            actMoveTopicUp.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            actMoveTopicUp.VisibleToUsers = false;
            actMoveTopicUp.Execute += new DevExpress.SolriNex.Core.CommandExecuteEventHandler(this.actMoveTopicUp_Execute);
            // 
            // actMoveTopicDown
            // 
            actMoveTopicDown.ActionName = "MoveTopicDown";
            actMoveTopicDown.CommonMenu = DevExpress.SolriNex.Menus.VsCommonBar.None;
            actMoveTopicDown.Description = "Moves the active topic down.";
            actMoveTopicDown.Image = ((System.Drawing.Bitmap)(resources.GetObject("actMoveTopicDown.Image")));
            actMoveTopicDown.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            actMoveTopicDown.VisibleToUsers = false;
            actMoveTopicDown.Execute += new DevExpress.SolriNex.Core.CommandExecuteEventHandler(this.actMoveTopicDown_Execute);
            // 
            // UserGuideWindow
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            Controls.Add(btnForward);
            Controls.Add(btnBack);
            Controls.Add(pnlBrowser);
            Controls.Add(split);
            Controls.Add(pnlTreeList);
            Image = ((System.Drawing.Bitmap)(resources.GetObject("$this.Image")));
            ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(254)))), ((int)(((byte)(0)))));
            Name = "UserGuideWindow";
            Size = new System.Drawing.Size(719, 440);
            Load += new System.EventHandler(this.UserGuideWindow_Load);
            WindowHide += new System.EventHandler(this.UserGuideWindow_WindowHide);
            SizeChanged += new System.EventHandler(this.UserGuideWindow_SizeChanged);
            ((System.ComponentModel.ISupportInitialize)(fileWatcher)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(crEvents)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(cmdBrowseBack)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(cmdBrowseForward)).EndInit();
            pnlBrowser.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(tlPages)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(edtSearch.Properties)).EndInit();
            pnlTreeList.ResumeLayout(false);
            pnlTool.ResumeLayout(false);
            pnlTool.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(actSetUserGuideOption)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(actMoveTopicUp)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(actMoveTopicDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            ResumeLayout(false);
        }
        #endregion

        /// <summary>
        /// Creates the bold 14-point title font used by GetTitleWidth and PaintLogo, the page
        /// parameter table, a hint limited to 300 pixels wide, and the tag handler table.
        /// </summary>
        private void Initialize() {
            _TitleFont = new Font("Microsoft Sans Serif",14,FontStyle.Bold,GraphicsUnit.Point,0);
            _PageParameters = new Hashtable();

            _Hint = new DescriptionHint();
            _Hint.MaxWidth = 300;
            LoadUserGuideTagHandlers();
        }

        /// <summary>
        /// Copies the stored options into Settings and then into the window's layout properties,
        /// and reloads the current page so text clips and prompts pick up new values. Runs on Load
        /// and again whenever the options dialog for OptUserGuide closes.
        /// </summary>
        private void LoadUserGuideSettings() {
            using(DevExpress.SolriNex.Core.DecoupledStorage storage = OptUserGuide.Storage)
                Settings.LoadFrom(storage);
            _CustomKeyBindingTopic = Settings.CustomKeyBindingTopic;
            // AutomaticLayout is assigned before the Portrait and Landscape flags because their
            // setters do nothing while automatic layout is on.
            AutomaticLayout = Settings.AutomaticLayout;
            PortraitLayout = Settings.PortraitLayout;
            LandscapeLayout = Settings.LandscapeLayout;
            RightLayout = Settings.RightLayout;
            LeftLayout = Settings.LeftLayout;
            
            // Disable topics/templates editing
            DisableTopicsEditing(!Settings.ShowEditMenus);
            
            // Nothing is reloaded on the first call from LoadUserGuideContents, because no page
            // has been shown yet.
            if (_LastFileLoaded != null) DisplayPage(_LastFileLoaded);
        }

        private void LoadStaticTopics() {
            UserGuideStorage.Load(tlPages, UserGuidePaths.DocumentationPath);
            // Loading from disk is not an edit, so the dirty flag is cleared and an unchanged tree
            // is not written back on hide.
            _ChangesWereMade = false;
        }

        private void SaveStaticTopics() {
            if (_ChangesWereMade) {
                // Writes the whole tree only after an add, delete, move or drag has set
                // _ChangesWereMade, then clears the flag.
                UserGuideStorage.Save(tlPages, UserGuidePaths.DocumentationPath);
                _ChangesWereMade = false;
            }
        }

        private void LoadDocumentation() {
            // Static topics are loaded first because LoadDynamicTopics looks for the Reference
            // node among them. State images are set after both loads so every node gets one, and
            // the tree is sorted last. _IsLoading and EndUnboundLoad are reset in finally so a
            // failed load does not leave focus events muted.
            _IsLoading = true;
            tlPages.BeginUnboundLoad();
            try{
                LoadStaticTopics();
                LoadDynamicTopics();
                SetStates(tlPages.Nodes);
                Resort();
            }finally{
                tlPages.EndUnboundLoad();
                _IsLoading = false;
            }
        }

        /// <summary>
        /// Load all user guide's needed contents
        /// </summary>
        private void LoadUserGuideContents() {
            LoadUserGuideSettings();                        // Settings (initialize internal settings)
            FillFilterMenu();                               // Fill filter's languages menu
            // Must follow FillFilterMenu: for the Selected option it looks for a menu item whose
            // text equals the stored language, and that item exists only after the language items
            // are appended.
            GetFilter();                                    // Select active language
            LoadDocumentation();                            // Load user guide documentation
            LoadHTML();                                     // Load the focused topic's page
            // Runs last because it measures rows of the loaded tree; with an empty tree it returns
            // at once.
            AutoSize(null);                                    // Adjust splitter
        }

        /// <summary>
        /// Maps each custom tag name used in topic pages to the handler that produces its
        /// replacement. filtergroup and filter are registered as content tags. img and link are
        /// registered as HTML tags whose handlers return an attribute name and new value rather
        /// than replacement markup.
        /// </summary>
        private void LoadUserGuideTagHandlers() {
            _UserGuideTags = new UserGuideTags();

            _UserGuideTags.AddTag("content", new HandleTagDelegate(HandleContent));
            _UserGuideTags.AddTag("textclip", new HandleTagDelegate(HandleTextClip));

            _UserGuideTags.AddContentTag("filtergroup", new HandleTagDelegate(HandleFilterGroup));
            _UserGuideTags.AddContentTag("filter", new HandleTagDelegate(HandleFilter));

            _UserGuideTags.AddTag("subtopics", new HandleTagDelegate(HandleSubList));

            _UserGuideTags.AddTag("nexttopic", new HandleTagDelegate(HandleNextPage));
            _UserGuideTags.AddTag("prevtopic", new HandleTagDelegate(HandlePrevPage));

            _UserGuideTags.AddTag("keycmd", new HandleTagDelegate(HandleKeyCmd));

            _UserGuideTags.AddTag("classdoc", new HandleTagDelegate(HandleClassDoc));
            _UserGuideTags.AddTag("products", new HandleTagDelegate(HandleProducts));

            _UserGuideTags.AddHtmlTag("img", new HandleTagDelegate(HandleImageTag));
            _UserGuideTags.AddHtmlTag("link", new HandleTagDelegate(HandleStyleSheetLink));
        }

        /// <summary>
        /// Thin forwards to UserGuideLogHelper; each LogIncreaseLevel needs a matching
        /// LogDecreaseLevel, which ProcessLink pairs with try/finally.
        /// </summary>
        private void LogIncreaseLevel(string msg) {
            UserGuideLogHelper.LogIncreaseLevel(msg);
        }
        private void LogDecreaseLevel() {
            UserGuideLogHelper.LogDecreaseLevel();
        }
        private void LogMessage(string msg) {
            UserGuideLogHelper.LogMessage(msg);
        }
        private void LogMessage(string format, params object[] args) {
            UserGuideLogHelper.LogMessage(format, args);
        }
        private void LogException(string msg, Exception exception) {
            UserGuideLogHelper.LogException(msg, exception);
        }
        
        #region HTML tag handlers

        /// <summary>
        /// Turns a classdoc tag into a "!C~" link that ProcessLastClassLink later splits on "~".
        /// For class="Foo" fullclass="Ns.Foo" the result is &lt;a
        /// href="!C~Ns.Foo~classdoc.htm"&gt;Foo&lt;/a&gt;.
        /// </summary>
        private TagHandleResult HandleClassDoc(TagArguments ta) {
            string shortClassName = ta.Attributes["class"];
            string fullClassName = ta.Attributes["fullclass"];
            return new TagHandleResult(String.Format("<a href=\"!C~{1}~{2}\">{0}</a>", shortClassName, fullClassName, "classdoc.htm"));
        }

        /// <summary>
        /// Replaces a keycmd tag with the key bindings of the named command, built by
        /// GetKeyCommandHtml.
        /// </summary>
        private TagHandleResult HandleKeyCmd(TagArguments ta) {
            return new TagHandleResult(GetKeyCommandHtml(ta.Attributes["command"]));
        }

        /// <summary>
        /// Looks the named clip up in Settings.TextClips and inserts its text as it stands.
        /// </summary>
        private TagHandleResult HandleTextClip(TagArguments ta) {
            return new TagHandleResult(Settings.TextClips[ta.Attributes["name"]]);
        }

        /// <summary>
        /// Builds a bulleted list of links to the direct children of _CurrentNode, each as
        /// "!~TOPIC(path)" so that ProcessTopicCommand focuses it when clicked. A node with no
        /// children yields an empty string.
        /// </summary>
        private TagHandleResult HandleSubList(TagArguments ta) {
            if (_CurrentNode.HasChildren)
            {
                StringBuilder list = new StringBuilder();
                list.Append("<ul>");
                for (int topic = 0; topic < _CurrentNode.Nodes.Count; topic++)
                {
                    TreeListNode topicNode = _CurrentNode.Nodes[topic];
                    list.Append("<li><a href=\"!~TOPIC(");
                    list.Append(NodeToPath(topicNode));
                    list.Append(")\">");
                    // Internal-path topics use the tree caption. Others read the child's HTML file
                    // on every render to take its <title>.
                    if (IsPathWithInternal(topicNode))
                        list.Append(topicNode.GetDisplayText(0));
                    else
                    {
                        string title = GetTitle(ReadFile(RootedHtmlPath(topicNode)));
                        // ReadFile returns "" for an unreadable file and GetTitle then gives null,
                        // so the tree caption is used instead.
                        if ((title != null) && (title.Length > 0))
                            list.Append(title);
                        else
                            list.Append(topicNode.GetDisplayText(0));
                    }
                    list.Append("</a></li>");
                }
                list.Append("</ul>");
                return new TagHandleResult(list.ToString());
            }
            else
                return new TagHandleResult("");
        }

        /// <summary>
        /// Finds correct filter group and return only its content when filters are ok.
        /// </summary>
        private TagHandleResult HandleFilterGroup(TagArguments ta) {
            // Runs the filter handler over the group's contents. If every filter in the group
            // renders to nothing but whitespace, it runs again with lang="default" blocks allowed.
            // Example: with Selected language "Basic" and blocks for "CSharp" and "default", the
            // first pass is empty and the second shows the default block.
            string result = ta.Contents;
            TagHandler th = KnownUserGudeTags.CreateContentTagHandler("filter", new HandleTagDelegate(HandleFilter));
            result = Replacer.Run(result, th);

            if (result.Trim() == "") {
                _AllowDefaultLang = true; // Allow show default contents!
                try {
                    result = ta.Contents;
                    result = Replacer.Run(result, th);
                }
                finally {
                    _AllowDefaultLang = false;
                }
            }

            return new TagHandleResult(result);
        }

        /// <summary>
        /// Checks if selected language matches with active language.
        /// </summary>
        private TagHandleResult HandleFilter(TagArguments ta) {
            // Selected mode compares lang with the language chosen in the menu, Active mode with
            // the host's active language, and All mode shows every block. A lang="default" block
            // shows only in All mode or during the fallback pass of HandleFilterGroup.
            bool showAll = _FilterOption == FilterOption.All;
            string filterLanguage = _FilterLanguage;
            if (_FilterOption == FilterOption.Active)
                filterLanguage = SolriNex.Language.Active;

            string lang = ta.Attributes["lang"];
            if (lang == "default")
                if (_AllowDefaultLang || showAll)
                    return new TagHandleResult(ta.Contents);
                else
                    return new TagHandleResult("");
            
            if (lang == filterLanguage || showAll)
                return new TagHandleResult(ta.Contents);
            else
                return new TagHandleResult("");
        }
        /// <summary>
        /// Finds the first plug-in extension registered under "TutorialContent" whose ContentName
        /// equals the tag's name attribute, ignoring case, and hands it all of the tag's
        /// attributes. An unknown name renders as an empty string.
        /// </summary>
        private TagHandleResult HandleContent(TagArguments ta) {
            string name = ta.Attributes["name"].ToLower();
            PlugInExtension[] extensions = SolriNex.PlugInExtensions["TutorialContent"];
            TutorialContentProvider extension = null;
            for (int i = 0; i < extensions.Length; i++) {
                if (((TutorialContentProvider)extensions[i]).ContentName.ToLower() == name) {
                    extension = (TutorialContentProvider)extensions[i];
                    break;
                }
            }
            if (extension != null) {
                TutorialContentEventArgs eea = new TutorialContentEventArgs(ta.Attributes);
                extension.DoGetContent(eea);
                return new TagHandleResult(eea.Result);
            }
            else
                return new TagHandleResult(String.Empty);
        }
        /// <summary>
        /// Links to the next sibling of _CurrentNode, with the settings prompt's %title% replaced
        /// by that page's &lt;title&gt;. With parent="1" a last child climbs ancestors until one
        /// has a next sibling: for A(A1, A2) followed by B, the next topic after A2 is B. With no
        /// next topic the tag renders empty.
        /// </summary>
        private TagHandleResult HandleNextPage(TagArguments ta) {
            int index = GetNodeIndex(tlPages.FocusedNode);
            TreeListNode next = GetNextSibling(_CurrentNode, ta.Attributes["parent"] == "1");
            if (next != null) {
                string prompt = Settings.NextTopicPrompt.Replace("%title%", GetTitle(ReadFile(RootedHtmlPath(next))));
                return new TagHandleResult("<a href=\"!~TOPIC(" + NodeToPath(next) + ")\">" + prompt + "</a>");
            }
            else
                return new TagHandleResult("");
        }

        /// <summary>
        /// Mirror of HandleNextPage, except that with parent="1" a first child links to its parent
        /// itself rather than to the parent's previous sibling.
        /// </summary>
        private TagHandleResult HandlePrevPage(TagArguments ta) {
            int index = GetNodeIndex(tlPages.FocusedNode);
            TreeListNode prev = GetPrevSibling(_CurrentNode, ta.Attributes["parent"] == "1");
            if (prev != null) {
                string prompt = Settings.PrevTopicPrompt.Replace("%title%", GetTitle(ReadFile(RootedHtmlPath(prev))));
                return new TagHandleResult("<a href=\"!~TOPIC(" + NodeToPath(prev) + ")\">" + prompt + "</a>");
            }
            else
                return new TagHandleResult("");
        }

        /// <summary>
        /// Sorts the product array from ProductManager in place with ZenmeRixProductComparer and
        /// writes one table row per product, title then description. iRow goes by reference so
        /// Html.Row can update it from row to row.
        /// </summary>
        private TagHandleResult HandleProducts(TagArguments ta) {
            ZenmeRixProduct[] products = ProductManager.Products;
            Array.Sort(products, new ZenmeRixProductComparer());

            StringBuilder sb = new StringBuilder();
            sb.Append(Html.TableStart());
            int iRow = 0;
            for (int i = 0, produceCount = products.Length; i < produceCount; i++) {
                ZenmeRixProduct product = products[i];
                sb.Append(Html.Row(ref iRow, product.Title, product.Description));
            }
            sb.Append(Html.TableEnd());

            return new TagHandleResult(sb.ToString());
        }

        /// <summary>
        /// Replaces only the src attribute, using UserGuidePaths.CompleteMediaPath, because the
        /// rendered page is loaded from a temporary file rather than from the folder its source
        /// lives in.
        /// </summary>
        private TagHandleResult HandleImageTag(TagArguments ta) {
            string src = ta.Attributes["src"];
            string path = UserGuidePaths.CompleteMediaPath(src);
            return new TagHandleResult("src", path);
        }

        /// <summary>
        /// Only link tags with at least two attributes and rel="stylesheet" (any case) get a new
        /// href; other link tags yield null.
        /// </summary>
        private TagHandleResult HandleStyleSheetLink(TagArguments ta) {
            if (ta.Attributes.Count < 2)
                return null;
            
            string rel = ta.Attributes["rel"];
            if (rel.ToLower() != "stylesheet")
                return null;
            
            string href = ta.Attributes["href"];
            string path = UserGuidePaths.CompleteMediaPath(href);
            return new TagHandleResult("href", path);
                
        }

        #endregion

        #region Storage Methods

        /// <summary>
        /// Called when the window is hidden. It writes the tree if it changed and disposes both
        /// storages; the SettingsStorage and PagesStatusStorage properties reopen them on next use.
        /// </summary>
        private void SaveChanges() {
            SaveStaticTopics();
            
            if((_SettingsStorage != null) && (!_SettingsStorage.IsDisposed))
            {
                _SettingsStorage.Dispose();
                _SettingsStorage = null;
            }

            if((_PagesStatusStorage != null) && (!_PagesStatusStorage.IsDisposed))
            {
                _PagesStatusStorage.Dispose();
                _PagesStatusStorage = null;
            }
        }

        private void DisableTopicsEditing(bool aDisable) {
            // Node dragging is the only tree edit switched here; the edit menu items are hidden
            // separately in mnuTree_Popup.
            tlPages.OptionsBehavior.DragNodes = !aDisable;
        }
        
        #endregion

        #region Languages Filter Methods

        /// <summary>
        /// Appends one item per known language after the three fixed items of the Filter by
        /// submenu; a click on any of them goes to Language_Click with the item's text as the
        /// language.
        /// </summary>
        private void FillFilterMenu() {
            foreach (string key in SolriNex.Language.AllKnownLanguages) {
                MenuItem langItem = new MenuItem(key, new EventHandler(Language_Click));
                miFilterBy.MenuItems.Add(langItem);
            }
        }

        /// <summary>
        /// Reads the stored filter option (All when nothing is stored) and language, then checks
        /// the matching menu item. For Selected it scans from index 3 to skip the fixed items; if
        /// the stored language is no longer listed, no item ends up checked.
        /// </summary>
        private void GetFilter() {
            _FilterOption = (FilterOption)SettingsStorage.ReadEnum("config", "filteroption", typeof(FilterOption), FilterOption.All);
            _FilterLanguage = SettingsStorage.ReadString("config", "filterlanguage", string.Empty);
            ClearFilterMenu();
            switch (_FilterOption) {
                case FilterOption.Active:
                    miActiveLanguage.Checked = true;
                    break;
                case FilterOption.All:
                    miAllLanguages.Checked = true;
                    break;
                case FilterOption.Selected:
                    for (int i = 3; i < miFilterBy.MenuItems.Count; i++) {
                        MenuItem menu = miFilterBy.MenuItems[i];
                        if (menu.Text == _FilterLanguage) {
                            menu.Checked = true;
                            break;
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// The caller sets _FilterOption and _FilterLanguage first; they are persisted before the
        /// page reloads so the reload's filter tags use the new choice.
        /// </summary>
        private void SetFilter(MenuItem aMenu) {
            SettingsStorage.WriteString("config", "filteroption", _FilterOption.ToString());
            SettingsStorage.WriteString("config", "filterlanguage", _FilterLanguage);
            SettingsStorage.UpdateStorage();
            ClearFilterMenu();
            aMenu.Checked = true;
            InternalReloadPage();
        }

        private void ClearFilterMenu() {
            foreach (MenuItem item in miFilterBy.MenuItems) {
                item.Checked = false;
            }
        }
        #endregion

        #region TreeList & TreeView Functions

        /// <summary>
        /// Walks a backslash path from the roots, reusing a node whose caption matches each part
        /// and appending one where none does, and returns the deepest node. For
        /// "Reference\Templates" with only Reference present, a Templates node is appended under
        /// it.
        /// </summary>
        private TreeListNode AddToTree(string aPath) {
            string topics = aPath;
            string[] parts = topics.Split('\\');

            TreeListNodes nodes = tlPages.Nodes;
            TreeListNode parent = null;
            TreeListNode node = null;

            for (int i = 0; i < parts.Length; i++) {
                node = FindNode(nodes, parts[i]);
                if (node == null)
                    node = tlPages.AppendNode(new object[] {parts[i]}, parent);
                parent = node;
                nodes = parent.Nodes;
            }
            return node;
        }

        /// <summary>
        /// Linear, case-sensitive scan over one level of captions; the first match wins and null
        /// means none.
        /// </summary>
        private TreeListNode FindNode(TreeListNodes aNodes, string aName) {
            TreeListNode result = null;

            for (int i = 0; i < aNodes.Count; i++) {
                if (aNodes[i].GetDisplayText(0) == aName) {
                    result = aNodes[i];
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Four icons: topics with children and leaf pages each have an unread and a read form.
        /// </summary>
        private void SetStateImage(TreeListNode aNode) {
            if (aNode.HasChildren)
            {
                if (IsRead(aNode))
                    aNode.StateImageIndex = INT_PagesImgIdxOld;
                else
                    aNode.StateImageIndex = INT_PagesImgIdx;
            }
            else
            {
                if (IsRead(aNode))
                    aNode.StateImageIndex = INT_PageImgIdxOld;
                else
                    aNode.StateImageIndex = INT_PageImgIdx;
            }
        }

        /// <summary>
        /// Recurses through the whole subtree, so one call on tlPages.Nodes refreshes every icon.
        /// </summary>
        private void SetStates(TreeListNodes aNodes) {
            foreach (TreeListNode node in aNodes)
            {
                SetStateImage(node);
                if (node.HasChildren) 
                    SetStates(node.Nodes);
            }
        }

        #endregion

        #region Some tree utilities

        private TreeListNode GetNextSibling(TreeListNode aTreeListNode) {
            return GetNextSibling(aTreeListNode, false);
        }

        /// <summary>
        /// Returns the following node at the same level. With aToParent, a last child recurses into
        /// its ancestors until one has a following sibling; null at the end of the tree or for a
        /// null node.
        /// </summary>
        private TreeListNode GetNextSibling(TreeListNode aTreeListNode, bool aToParent) {
            if (aTreeListNode == null)
                return null;
            
            TreeListNodes nodes = GetNodeContainer(aTreeListNode);
            if (nodes != null) {
                int index = GetNodeIndex(aTreeListNode);
                if (index < nodes.Count - 1)
                    return nodes[index + 1];
            }
            if (aToParent && (aTreeListNode.ParentNode != null))
                return GetNextSibling(aTreeListNode.ParentNode, true);
             
            return null;
        }

        private TreeListNode GetPrevSibling(TreeListNode aTreeListNode) {
            return GetPrevSibling(aTreeListNode, false);
        }

        /// <summary>
        /// With aToParent a first child returns its parent, not the parent's previous sibling.
        /// </summary>
        private TreeListNode GetPrevSibling(TreeListNode aTreeListNode, bool aToParent) {
            if (aTreeListNode == null)
                return null;

            TreeListNodes nodes = GetNodeContainer(aTreeListNode);
            if (nodes != null) {
                int index = GetNodeIndex(aTreeListNode);
                if (index > 0)
                    return nodes[index - 1];
            }
            if (aToParent && (aTreeListNode.ParentNode != null))
                return aTreeListNode.ParentNode;

            return null;
        }

        /// <summary>
        /// Pre-order step through expanded nodes only: the first child of an expanded node, else
        /// the next sibling, else the next sibling of the nearest ancestor that has one; null after
        /// the last row.
        /// </summary>
        private TreeListNode GetNextVisibleNode(TreeListNode aTreeListNode) {
            if (aTreeListNode == null)
                return null;

            if (aTreeListNode.Expanded && aTreeListNode.HasChildren)
                return aTreeListNode.Nodes[0];

            TreeListNode terminator = GetNextSibling(aTreeListNode);
            while (terminator == null) {
                aTreeListNode = aTreeListNode.ParentNode;
                if (aTreeListNode == null)
                    return null;
                else
                    terminator = GetNextSibling(aTreeListNode);
            }
            return terminator;
        }

        /// <summary>
        /// Returns the text between the first "&lt;tag&gt;" and the next "&lt;/tag&gt;", matched
        /// exactly, so tags with attributes or different case are not found. Null for empty HTML
        /// and "" when the tag is absent. For "&lt;title&gt;Intro&lt;/title&gt;", start = offset +
        /// 5 + 2 skips "&lt;title&gt;" and gives "Intro".
        /// </summary>
        private string GetTagContents(String aHTMLStream, String aTag) {
            if (aHTMLStream == null || aHTMLStream.Length == 0)
                return null;

            if (aTag == null || aTag.Length == 0)
                return string.Empty;

            int offset = aHTMLStream.IndexOf("<" + aTag + ">");
            if (offset < 0)
                return string.Empty;

            int endtag = aHTMLStream.IndexOf("</" + aTag + ">", offset);
            if (offset < 0 || endtag < 0)
                return string.Empty;

            int start = offset + aTag.Length + 2;
            int len = endtag - start;
            if (len > 0)
                return aHTMLStream.Substring(start,len);
            else
                return string.Empty;
        }

        private string GetTitle(string aContent) {
            // Entities in the title are decoded, so "A &amp; B" becomes "A & B"; a null from
            // GetTagContents stays null.
            return HttpUtility.HtmlDecode(GetTagContents(aContent, "title"));
        }

        /// <summary>
        /// Counts the rows reachable from the first root through GetNextVisibleNode, that is, the
        /// nodes not hidden inside collapsed parents.
        /// </summary>
        private int VisibleNodeCount {
            get {
                int result = 0;
                TreeListNode node = tlPages.Nodes.FirstNode;
                while (node != null) {
                    result++;
                    node = GetNextVisibleNode(node);
                }
                return result;
            }
        }

        /// <summary>
        /// A relative _LastFileLoaded is replaced by the focused node's documentation path. When an
        /// "editor" command is configured it is run with spaces in the path written as %20, and
        /// failures are shown in a message box; otherwise the file opens in the IDE through EnvDTE
        /// ItemOperations.OpenFile.
        /// </summary>
        private void EditCurrentFile() {
            string fileName = _LastFileLoaded;
            if (!Path.IsPathRooted(fileName)) {
                TreeListNode node = tlPages.FocusedNode;
                fileName = GetDocumentationFilePath(node);
            }
            string editCmdPrefix = SettingsStorage.ReadString("config", "editor", null);
            if (editCmdPrefix != null) {
                try {
                    fileName = fileName.Replace(" ", "%20");
                    ProcessRunner runner = new ProcessRunner(editCmdPrefix, fileName, true);
                    runner.Execute();
                } catch(Exception cre){
                    MessageBox.Show("Error editing page: " + cre.Message);
                }
            }
            else {
                ((_DTE)SolriNex.ApplicationObject).ItemOperations.OpenFile(fileName, EnvDTE.Constants.vsViewKindPrimary);
            }
        }

        private TreeListNode AddTopic(TreeListNode parent, String topic, String fileName) {
            string path = NodeToPath(parent, topic);
            // Marks the tree dirty so the new topic is saved on hide; the node's Tag carries the
            // topic name and page file.
            _ChangesWereMade = true;
            TreeListNode node = tlPages.AppendNode(new object[] {topic}, parent);
            node.Tag = new UserGuideWrapper(new UserGuideEntry(topic, fileName));

            return node;
        }

        private TreeListNode AddRootTopic(string topic, string fileName, string product) {
            // Root topics also record their product, which decides the documentation folder for
            // their pages.
            _ChangesWereMade = true;
            TreeListNode node = tlPages.AppendNode(new object[] { topic }, null);
            node.Tag = new UserGuideWrapper(new UserGuideEntry(topic, fileName, product));

            return node;
        }
        
        /// <summary>
        /// Returns quietly if the dialog is cancelled. Otherwise it copies the template page into
        /// the product's documentation folder, adds the node, refreshes icons, focuses the node
        /// (which renders it through tlPages_FocusedNodeChanged) and opens the new page in the
        /// editor.
        /// </summary>
        private void CreateRootTopic() {
            string topic = string.Empty;
            string path = string.Empty;
            string product = string.Empty;

            if (!frmNewRootTopic.Show(ref topic, ref path, ref product))
                return;

            string productDocumentationFolder = UserGuidePaths.GetProductDocumentationFolder(product);
            CreateTopicFile(productDocumentationFolder, path);
            TreeListNode result = AddRootTopic(topic, path, product);

            SetStates(tlPages.Nodes);
            tlPages.SetFocusedNode(result);
            EditCurrentFile();
        }

        private void CreateTopic(TreeListNode aParent) {
            string topic = string.Empty;
            string path = string.Empty;

            // A parent without a documentation folder falls back to the ZenmeRix folder.
            string docFolder = GetDocumentationFolderPath(aParent);
            // A parent without a documentation folder makes GetDocumentationFolderPath return an
            // empty string, so ZenmeRixPath is used.
            if (docFolder == string.Empty)
                docFolder = UserGuidePaths.ZenmeRixPath;

            if (!NewTopicForm.Show(ref topic, ref path, docFolder))
                return;

            CreateTopicFile(docFolder, path);
            TreeListNode result = AddTopic(aParent, topic, path);

            SetStates(tlPages.Nodes);
            tlPages.SetFocusedNode(result);
            EditCurrentFile();
        }

        /// <summary>
        /// Seeds a new topic page from tutorialtemplate.htm, overwriting any file already at the
        /// target. A failed copy is only logged, and the caller still adds the node.
        /// </summary>
        private void CreateTopicFile(string folder, string file) {
            if (folder == null || file == null)
                return;

            string source = Path.Combine(UserGuidePaths.ZenmeRixPath, "tutorialtemplate.htm");
            string target = Path.Combine(folder, file);

            try {
                File.Copy(source, target, true);
            } catch (Exception e) {
                DevExpress.SolriNex.Diagnostics.General.Log.SendException(e);
            }
        }

        /// <summary>
        /// A null parent means a new root topic; miAddTopic passes the focused node, so with
        /// nothing focused it too creates a root topic.
        /// </summary>
        private void NewTopic(TreeListNode aParent) {
            if (aParent == null) {
                CreateRootTopic();
            } else {
                CreateTopic(aParent);
            }
        }

        private void Resort() {
            treeListColumn1.SortOrder = System.Windows.Forms.SortOrder.None;
            treeListColumn1.SortOrder = System.Windows.Forms.SortOrder.Ascending;
        }

        #endregion
        
        #region Make temporary files
        private string MakeTemp() {
            return UserGuidePaths.GetTempFilePath();
        }

        #endregion

        /// <summary>
        /// Joins every key bound to the action with " or ", so keys "Ctrl+A" and "F2" give "Ctrl+A
        /// or F2".
        /// </summary>
        private string GetKeyCmd(string actionName) {
            string[] keyNames = SolriNex.Key.ActionToKeyNames(actionName);
            return SolriNex.StrUtil.SeparateValues(keyNames, " or ", false);
        }
        #region Read HTML file Utilities

        private string NodeToPath(TreeListNode aNode, string aStartWith) {
            return TreeListUtils.NodeToPath(aNode, aStartWith);
        }

        private string NodeToPath(TreeListNode aNode) {
            return TreeListUtils.NodeToPath(aNode);
        }

        /// <summary>
        /// Any failure to open or read yields "" instead of an exception; title lookups treat that
        /// as a page with no title.
        /// </summary>
        private string ReadFile(string aFileName) {
            try {
                using (FileStream fileStream = new FileStream(aFileName, FileMode.Open, FileAccess.Read)) {
                    using (StreamReader stream = new StreamReader(fileStream)) {
                        return stream.ReadToEnd();
                    }
                }
            } catch {
                return "";
            }
        }

        /// <summary>
        /// The node must carry a wrapper, which is dereferenced without a check.
        /// </summary>
        private bool IsPathWithInternal(TreeListNode node) {

            string result = "";
            UserGuideWrapper wrapper = GetWrapper(node);

            result = wrapper.HtmlFile;

            return UserGuidePaths.IsPathWithInternal(result);
        }



        /// <summary>
        /// Nodes without a wrapper give an empty path, which DisplayPage ignores.
        /// </summary>
        private string RootedHtmlPath(TreeListNode aNode) {
            UserGuideWrapper wrapper = GetWrapper(aNode);
            if (wrapper != null) {
                return UserGuidePaths.RootedHtmlPath(wrapper.HtmlFile);
            }
            return string.Empty;
        }
        #endregion

        #region "Node Utilities"

        private ArrayList GetRootNodesByProduct(string name) {
            return TreeListUtils.GetRootNodesByProduct(tlPages, name);
        }

        private bool IsPathTopic(TreeListNode node) {
            return TreeListUtils.IsPathTopic(node);
        }

        private bool IsPathTopic(TreeListNode node, string name) {
            return TreeListUtils.IsPathTopic(node, name);
        }

        private void CollectPathNodesByProduct(ArrayList result, TreeListNodes nodes, string name) {
            TreeListUtils.CollectPathNodesByProduct(result, nodes, name);
        }

        private ArrayList GetPathNodesByProduct(string name) {
            return TreeListUtils.GetPathNodesByProduct(tlPages, name);
        }

        private TreeListNode GetRootParentNode(TreeListNode node) {
            return TreeListUtils.GetRootParentNode(node);
        }

        private string GetDocumentationFolderPath(TreeListNode node) {
            return TreeListUtils.GetDocumentationFolderPath(node);
        }

        private string GetProduct(TreeListNode node) {
            return TreeListUtils.GetProduct(node);
        }

        private string GetDocumentationFilePath(TreeListNode node) {
            return TreeListUtils.GetDocumentationFilePath(node);
        }

        /// <summary>
        /// Find node by it's path separated by '\'
        /// </summary>
        public TreeListNode FindNodeByTreePath(string path) {
            return TreeListUtils.FindNodeByTreePath(tlPages, path);
        }

        /// <summary>
        /// Retreive a node's wrapper
        /// </summary>
        public static UserGuideWrapper GetWrapper(TreeListNode node) {
            return TreeListUtils.ToWrapper(node); 
        }

        /// <summary>
        /// Find node from path (path is: NewTopic\OtherTopic)
        /// </summary>
        public static TreeListNode FindNodeByPath(TreeListNodes nodes, string path) {
            return TreeListUtils.FindNodeByPath(nodes, path);
        }

        /// <summary>
        /// Find node by it's path separated by '\'
        /// </summary>
        public static TreeListNode FindNodeByTreePath(TreeListNodes nodes, string path) {
            return TreeListUtils.FindNodeByTreePath(nodes, path);
        }
        #endregion

        #region File Processing
        /// <summary>
        /// Decodes HTML entities and turns forward slashes into backslashes, so
        /// "Reference/Templates" and "Reference\Templates" find the same node.
        /// </summary>
        private TreeListNode TopicPathToNode(string aPath) {
            aPath = HttpUtility.HtmlDecode(aPath);
            aPath = aPath.Replace("/", @"\");
            return FindNodeByTreePath(aPath);
        }
        private void AddParam(string paramName, string paramValue) {
            _PageParameters[paramName] = paramValue;
        }

        /// <summary>
        /// Removes a "$...$" block from command, keeping only the text before the first "$", and
        /// stores each name=value pair found between the first "(" and the last ")" inside it.
        /// "Foo$(A=1,B=2)$" leaves command "Foo" with A=1 and B=2. Entries without "=" are ignored,
        /// and the table is cleared even when no block is present.
        /// </summary>
        private void RetreivePageParameters(ref string command) {
            _PageParameters.Clear();
            int p;
            int openParenPos = command.IndexOf("$");
            int closeParensPos = command.LastIndexOf("$");
            if (openParenPos > -1 && closeParensPos > openParenPos) {
                string paramStr = command.Substring(openParenPos + 1, (closeParensPos - openParenPos) - 1);
                string c = command.Substring(0, openParenPos);
                string d = command.Substring(closeParensPos + 1);
                command = c;
                openParenPos = paramStr.IndexOf("(");
                closeParensPos = paramStr.LastIndexOf(")");
                if (openParenPos > -1 && closeParensPos > openParenPos) {
                    string paramName = "";
                    string paramValue = "";
                    paramStr = paramStr.Substring(openParenPos + 1, (closeParensPos - openParenPos) - 1);
                    string[] pageParams = SolriNex.StrUtil.ParseCSV(paramStr);
                    for (int pagesCount = pageParams.Length, i = 0; i < pagesCount; i++) {
                        string pageParam = pageParams[i];
                        p = pageParam.IndexOf("=");
                        if (p > -1) {
                            paramName = pageParam.Substring(0, p);
                            paramValue = pageParam.Substring(p + 1);
                            AddParam(paramName, paramValue);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Tries each link form in order and returns true once one handles the link, which makes
        /// the caller cancel the browser's own navigation. The local-file handler comes last
        /// because it accepts almost anything. An exception is logged and gives false, so the
        /// browser then follows the link itself.
        /// </summary>
        private bool ProcessLink(string fileName) {
            LogIncreaseLevel(string.Format("Processing link: {0}.", fileName));
            try{
                try {
                    if (ProcessInternalCommand(fileName)) return true; // Process internal commands like stylesheet, topic etc.
                    if (ProcessLastClassLink(fileName)) return true; // Process class documentation link
                    if (ProcessLastCommandLink(fileName)) return true; // Process command documentation link
                    if (ProcessLocalFile(fileName)) return true; // Process local HTML/image/whatever file
                }
                catch(Exception e) {
                    LogException("Exception has been raised while processing user guide link!", e);
                }
            }
            finally {
                LogDecreaseLevel();
            }
            return false;
        }
        /// <summary>
        /// Takes the text after "!~URL(" up to the first ")" and starts it with Process.Start,
        /// which hands it to the system's default handler.
        /// </summary>
        private bool ProcessURL(string fileName) {
            int p = fileName.IndexOf("!~URL(");
            if (p > -1) {
                fileName = fileName.Substring(p + 6);
                p = fileName.IndexOf(")");
                if (p > -1) fileName = fileName.Substring(0, p);
                LogMessage("Starting default browser with URL: {0}.", fileName);
                System.Diagnostics.Process process = new System.Diagnostics.Process();
                process.StartInfo.FileName = fileName;
                process.Start();
                return true;
            }
            return false;
        }

        /// <summary>
        /// UrlDecode turns "%5c" back into "\" and "+" into a space, matching the UrlEncode used by
        /// Copy topic link. Focusing the node renders it through tlPages_FocusedNodeChanged, and
        /// the read timer restarts. The link counts as handled even when no node matches, so the
        /// browser never follows it.
        /// </summary>
        private bool ProcessTopicCommand(string fileName) {
            int p = fileName.IndexOf("!~TOPIC(");
            if (p > -1) {
                string topicPath = fileName.Substring(p + 8);
                p = topicPath.IndexOf(")");
                if (p > -1) topicPath = topicPath.Substring(0, p);
                string topic = HttpUtility.UrlDecode(topicPath);
                LogMessage("Topic command: {0}. Decoded: {1}", topicPath, topic);
                TreeListNode node = TopicPathToNode(topic);
                if (node != null) {
                    tlPages.SetFocusedNode(node);
                    tmrAge.Start();
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Splits "!~Name(params)" into a command name and its parameters, turns %20 into spaces
        /// and expands placeholders and tags in the parameters before executing the command.
        /// </summary>
        private bool ProcessSolriNexCommand(string fileName) {
            int p = fileName.IndexOf("!~");
            if (p > -1) {
                fileName = fileName.Substring(p + 2);
                string parameters; SolriNex.StrUtil.SeparateParams(ref fileName, out parameters);
                parameters = parameters.Replace("%20", " ");
                parameters = ReplaceTutorialHTML(parameters).Trim();
                LogMessage("Executing SolriNex command: {0}({1})", fileName, parameters); 
                DevExpress.SolriNex.Core.SolriNex.Command.Execute(fileName, parameters);
                return true;
            }
            return false;
        }

        /// <summary>
        /// URL and TOPIC links are tried before the generic command. Otherwise "URL(...)" or
        /// "TOPIC(...)" would be passed to SolriNex as a command name. Every "!~" link counts as
        /// handled, even one whose command fails.
        /// </summary>
        private bool ProcessInternalCommand(string fileName) {
            int p = fileName.IndexOf("!~");
            if (p > -1) {
                if (ProcessURL(fileName)) return true;
                if (ProcessTopicCommand(fileName)) return true;
                ProcessSolriNexCommand(fileName);
                return true;
            }
            return false;
        }

        private bool ProcessLastClassLink(string fileName) {
            int p = fileName.IndexOf("!C~");
            if (p > -1) {
                fileName = fileName.Substring(p + 3);
                p = fileName.IndexOf("~");
                if (p > -1) {
                    _LastClassName = fileName.Substring(0, p);
                    fileName = "file://" + fileName.Substring(p + 1);
                    _LastSimpleClassName = SolriNex.Language.GetSimpleTypeName(_LastClassName);
                    LogMessage("Processing class documentation link: {0}", fileName);
                    return ProcessLocalFile(fileName);
                }
            }
            return false;
        }

        /// <summary>
        /// Text before the first "(", or the whole command without one: "Foo(1)" gives "Foo", null
        /// or "" gives "".
        /// </summary>
        private string GetLastCommandName(string command) {
            if (command == null || command.Length == 0) return string.Empty;
            int p = command.IndexOf("(");
            if (p < 0) return command;
            return command.Substring(0, p);
        }

        private bool ProcessLastCommandLink(string fileName) {
            int p = fileName.IndexOf("!L~");
            if (p > -1) {
                fileName = fileName.Substring(p + 3);
                p = fileName.LastIndexOf("~");
                if (p > -1) {
                    _LastCommandName = fileName.Substring(0, p).Replace("%20", " ");
                    RetreivePageParameters(ref _LastCommandName);
                    _LastCommandName = GetLastCommandName(_LastCommandName);
                    fileName = "file://" + fileName.Substring(p + 1);
                    LogMessage("Processing command link: {0}", fileName);
                    return ProcessLocalFile(fileName);
                }
            }
            return false;
        }

        private bool ProcessLocalFile(string fileName) {
            string processedFileName = fileName;
            if (fileName.StartsWith("file://")) {
                if (fileName.StartsWith("file:///"))
                    processedFileName = fileName.Substring(8);
                else
                    processedFileName = fileName.Substring(7);
                // A file link with a "#" anchor returns false so the browser scrolls within the
                // page itself.
                if (processedFileName.LastIndexOf("#") > 0) // Is anchor
                    return false;
            }
            LogMessage("Loading content: {0}", processedFileName);
            TreeListNode linkedNode = FindNodeByPath(tlPages.Nodes, processedFileName);
            if (linkedNode != null) {
                LoadHTML(linkedNode);
            } else {
                PushHistory();
                _ThisPageHistory = new UserGuideHistoryItem(null, string.Empty);
                string fixedFileName = UserGuidePaths.RootedPath(processedFileName);
                // When the full path cannot be resolved, RootedPath is tried again with the bare
                // file name.
                if (fixedFileName == string.Empty)
                    fixedFileName = UserGuidePaths.RootedPath(Path.GetFileName(processedFileName));
                DisplayPage(fixedFileName);
            }

            return true;
        }

        #endregion
        #region "Old 'Utilities', should be moved to utility class"
        private TreeListNodes GetNodeContainer(TreeListNode aNode) {
            return TreeListUtils.GetNodeContainer(aNode);
        }

        private int GetNodeIndex(TreeListNode aNode) {
            return TreeListUtils.GetNodeIndex(aNode);
        }

        /// <summary>
        /// Depth-first, pre-order search starting at aStartAt, descending into the children of
        /// non-matching nodes whether or not they are expanded. The first caption whose upper-case
        /// form contains aSearchText wins, so the caller must pass upper-case text.
        /// </summary>
        private TreeListNode SearchTreeFrom(TreeListNodes aNodes, int aStartAt, string aSearchText) 
        {
            TreeListNode result = null;

            for (int i = aStartAt; i < aNodes.Count; i++)
            {
                string text = aNodes[i].GetDisplayText(0);
                if (text.ToUpper().IndexOf(aSearchText) == -1)
                {
                    result = SearchTreeFrom(aNodes[i].Nodes, 0, aSearchText);
                    if (result != null) 
                        break;
                    else
                        continue;
                }
                else 
                {
                    result = aNodes[i];
                    break;
                }
            }
            return result;
        }
        #endregion

        /// <summary>
        /// Works as "find next". It searches the focused node's later siblings and their subtrees,
        /// then moves up a level and continues after each ancestor, and finally wraps to search the
        /// whole tree from the top. Descendants of the focused node are reached only by the
        /// wrap-around pass.
        /// </summary>
        private void DoSearch() {
            if (edtSearch.EditValue == null)
                return;

            string srchtext = ((string)edtSearch.EditValue).ToUpper();
            if (srchtext.Length == 0)
                return;

            TreeListNode node = null;
            TreeListNode currentNode = tlPages.FocusedNode;
            while (currentNode != null) 
            {
                TreeListNodes nodes;
                if (currentNode.ParentNode == null)
                    nodes = tlPages.Nodes;
                else
                    nodes = currentNode.ParentNode.Nodes;

                int startAt = GetNodeIndex(currentNode) + 1;
                node = SearchTreeFrom(nodes, startAt, srchtext);
                if (node != null) 
                    break;

                currentNode = currentNode.ParentNode;
            }
            if (node == null) 
                node = SearchTreeFrom(tlPages.Nodes, 0, srchtext);

            if (node != null)
            {
                // Only the direct parent is expanded before the match is focused and rendered.
                if (node.ParentNode != null)
                    node.ParentNode.Expanded = true;

                tlPages.SetFocusedNode(node);
                LoadHTML(node);
                tmrAge.Start();
            }
        }

        #region Navigation History

        /// <summary>
        /// Puts the page on screen onto the back list unless that same item is already on top, so
        /// re-rendering one item does not stack duplicates. Before the first page, _ThisPageHistory
        /// is null and nothing is pushed.
        /// </summary>
        private void PushHistory() {
            if (_ThisPageHistory != null)
            {
                if (_TutorialHistory.Count > 0)
                {
                    var item = (UserGuideHistoryItem)_TutorialHistory.Peek();
                    if (item != null && _ThisPageHistory != item)
                        _TutorialHistory.Push(_ThisPageHistory);
                }
                else
                    _TutorialHistory.Push(_ThisPageHistory);
            }
        }
        
        /// <summary>
        /// Back and forward buttons and menu items are enabled exactly when their list has items.
        /// </summary>
        private void CheckHistoryButtons() {
            btnBack.Enabled = (_TutorialHistory.Count > 0);
            btnForward.Enabled = (_TutorialHistoryFwd.Count > 0);

            miBack.Enabled = (_TutorialHistory.Count > 0);
            miForward.Enabled = (_TutorialHistoryFwd.Count > 0);
        }
        
        /// <summary>
        /// Shows the rendered text saved in the item, not a fresh render of its source, and writes
        /// it back to the item's temp file first. It restores the source path and watcher from
        /// _HistorySources and refocuses the node with _IsLoading set, so the focus change neither
        /// renders nor pushes history. Items without a FileName are skipped entirely.
        /// </summary>
        private void LoadHistory(UserGuideHistoryItem aItem) {
            if (aItem.FileName != null) {
                using (StreamWriter stream = new StreamWriter(aItem.FileName)) {
                    stream.Write(aItem.Text);
                }

                string sourceFile = (string)_HistorySources[aItem];
                if (sourceFile != null) {
                    _LastFileLoaded = sourceFile;
                    WatchSourceFile(sourceFile);
                }

                Title = GetTitle(aItem.Text);
                if ((aItem.Node != null) && (aItem.Node != tlPages.FocusedNode))
                {
                    _IsLoading = true;
                    tlPages.SetFocusedNode(aItem.Node);
                    _IsLoading = false;
                }

                CheckHistoryButtons();
                Browser.Navigate(aItem.FileName, false);
            }
        }
        
        #endregion
        #region Back & Forward methods
        /// <summary>
        /// The page on screen moves to the forward list before the item from Last() takes its
        /// place, so Forward can return to it; a null item does nothing.
        /// </summary>
        public void Back() {
            UserGuideHistoryItem item = _TutorialHistory.Last();
            if (item != null){
                if(_ThisPageHistory != null)
                    _TutorialHistoryFwd.Push(_ThisPageHistory);
                _ThisPageHistory = item;
                LoadHistory(item);
            }
        }
        
        /// <summary>
        /// Mirror of Back. LoadHistory does not render, so the forward list survives the move.
        /// </summary>
        public void Forward() {
            UserGuideHistoryItem item = _TutorialHistoryFwd.Last();
            if (item != null){
                if(_ThisPageHistory != null)
                    _TutorialHistory.Push(_ThisPageHistory);
                _ThisPageHistory = item;
                LoadHistory(item);
            }
        }
        #endregion
        
        #region Load Document

        private void LoadHTML() {
            LoadHTML(tlPages.FocusedNode);
        }

        private void LoadHTML(TreeListNode aTreeListNode) {
            // _CurrentNode must be set before rendering because the subtopic and next/previous tag
            // handlers read it. The new history item must exist before DisplayPage, which records
            // its source and fills in its text and file.
            _CurrentNode = aTreeListNode;
            PushHistory();
            _ThisPageHistory = new UserGuideHistoryItem(aTreeListNode, "");
            DisplayPage(RootedHtmlPath(aTreeListNode));
        }
        
        /// <summary>
        /// Re-renders the current source into the current history item without pushing history;
        /// used after filter, language and file changes.
        /// </summary>
        private void InternalReloadPage() {
            if (_LastFileLoaded != null)
                DisplayPage(_LastFileLoaded);
        }

        private void InternalReloadPage(bool aFreshPage) {
            if (_LastFileLoaded != null)
                DisplayPage(_LastFileLoaded, aFreshPage);
        }

        /// <summary>
        /// The watcher is pointed at the source file, not at the expanded temporary copy, so
        /// saving the topic in an editor reloads the page through fileWatcher_Changed. A bare file
        /// name has no directory part, so it is resolved with RootedPath before the watcher can be
        /// given a folder to watch.
        /// </summary>
        private void WatchSourceFile(string fileName) {
            string directoryName = Path.GetDirectoryName(fileName);
            if (directoryName == null || directoryName == string.Empty)
                directoryName = Path.GetDirectoryName(UserGuidePaths.RootedPath(fileName));
            fileWatcher.Path = directoryName;
            fileWatcher.Filter = Path.GetFileName(fileName);
        }

        private void DisplayPage(string fileName) {
            DisplayPage(fileName, true);
        }

        /// <summary>
        /// Throws for null and ignores blank names. The name is URL-decoded ("%20" becomes a space)
        /// before being watched, recorded and rendered. _ThisPageHistory must already exist,
        /// because GetTutorialText writes into it. With freshPage false and text equal to
        /// _LastFileNavigated, the browser reloads instead of navigating.
        /// </summary>
        private void DisplayPage(string fileName, bool freshPage) {
            if (fileName == null)
                throw new ArgumentNullException("fileName");
            string processedFileName = fileName.Trim();
            if (processedFileName == null || processedFileName == string.Empty)
                return;
            string decodedFileName = HttpUtility.UrlDecode(processedFileName);
            LogMessage("Trying to display page: {0}, Decoded: {1}.", processedFileName, decodedFileName);
            WatchSourceFile(decodedFileName);
            // Re-enabled on every display so that a change to the newly watched source file
            // triggers a reload.
            fileWatcher.EnableRaisingEvents = true;
            _LastFileLoaded = decodedFileName;
            if (_ThisPageHistory != null)
                _HistorySources[_ThisPageHistory] = decodedFileName;
            string text = GetTutorialText(decodedFileName);
            if (text != _LastFileNavigated || freshPage)
                Browser.Navigate(text, false);
            else 
                Browser.Reload();
            CheckHistoryButtons();
        }

        /// <summary>
        /// Splits off a "#anchor", renders the source with ReplaceTutorialHTML into a new temp file
        /// and appends the anchor again so the browser scrolls to it. "C:\docs\intro.htm#setup"
        /// returns the temp path plus "#setup". A missing file produces an error page, leaves Title
        /// unchanged and does not set the item's FileName.
        /// </summary>
        private string GetTutorialText(string aFileName) {
            string result = "";

            string aParameters = "";
            int aParam = aFileName.IndexOf("#");
            if (aParam != -1) 
            {
                aParameters = aFileName.Substring(aParam);
                aFileName = aFileName.Substring(0, aParam);
            }

            // Every render starts a new branch of history, so forward entries are discarded even
            // on a reload.
            _TutorialHistoryFwd.Clear();
            if (File.Exists(aFileName)) 
            {
                string text = ReadFile(aFileName);

                result = MakeTemp();
                using (StreamWriter stream = new StreamWriter(result)) 
                {
                    _ThisPageHistory.Text = ReplaceTutorialHTML(text);
                    _ThisPageHistory.FileName = result;
                    stream.Write(_ThisPageHistory.Text);
                }

                Title = GetTitle(_ThisPageHistory.Text);
                result += aParameters;
            }
            else 
            {
                result = MakeTemp();
                using (StreamWriter stream = new StreamWriter(result)) 
                {
                    _ThisPageHistory.Text = string.Format("<html><body><H1>Error</H1><p>File not found {0}</p></body></html>", aFileName);
                    stream.Write(_ThisPageHistory.Text);
                }
            }

            return result;
        }
        
        /// <summary>
        /// Plain text replacement of %name% tokens. A name never set has a null value, and
        /// String.Replace with null removes the token, so %LastClassName% disappears from pages
        /// shown before any class link.
        /// </summary>
        private string ReplaceParamsHTML(string aContent) 
        {
            string result = aContent;
            result = result.Replace("%LastClassName%", _LastClassName);
            result = result.Replace("%LastSimpleClassName%", _LastSimpleClassName);
            result = result.Replace("%LastCommandName%", _LastCommandName);
            foreach (string pName in _PageParameters.Keys) {
                result = result.Replace("%" + pName + "%", (string)_PageParameters[pName]);
            }
            return result;
        }
        
        private string ReplaceTutorialHTML(string aContent) 
        {
            string result = aContent;
            // Placeholders are expanded before tags, so a tag attribute such as
            // command="%LastCommandName%" reaches its handler with the real value.
            result = ReplaceParamsHTML(result);
            result = _UserGuideTags.Process(result);
            return result;
        }

        // Converts a character to a numeric HTML character reference
        private static string ConvertToHtmlHex(char ch)
        {
            // Decimal code of the character. For example, 'A' gives "&#65;".
            return String.Format("&#{0};", (UInt16)ch);
        }

        //  This is the main conversion function - we convert the string one character
        //  at a time, since not every character will need to be converted.
        //
        //  Note we use a StringBuilder for improved performance over the traditional
        //  concatenation method.
        private static string ConvertToHtmlHex(string str)
        {
            if (str == null || str.Length == 0)
                return string.Empty;

            // Example: "A+" becomes "&#65;&#43;". Every UTF-16 code unit is converted separately,
            // and null or empty input gives "".
            StringBuilder sb = new StringBuilder(str.Length);

            for (int loop = 0; loop < str.Length; loop++)
            {
                sb.Append(ConvertToHtmlHex(str[loop]));
            }

            return sb.ToString();
        }

        /// <summary>
        /// With no bindings it returns a single link labelled "(no binding)". Otherwise it builds
        /// one link per binding entry, using the first value of the entry (or "" if it has none)
        /// and the entry's key written as numeric character references. The links are joined with "
        /// or ".
        /// </summary>
        internal static string GetKeyCommandHtml(string commandName) {
            System.Collections.Specialized.NameValueCollection keyEntries = SolriNex.Key.GetAllBindings(commandName);
            StringCollection commandList = new StringCollection();

            if ((keyEntries == null) || (keyEntries.Count == 0))
                return Html.CommandLink(commandName, _CustomKeyBindingTopic, "(no binding)");

            for (int index = 0; index < keyEntries.Count; index++)
            {
                string[] keysArray = keyEntries.GetValues(index);
                string scKeyName;
                if (keysArray.Length > 0)
                    scKeyName = keysArray[0];
                else
                    scKeyName = "";
                string scName = keyEntries.GetKey(index);
                scName = ConvertToHtmlHex(scName);
                commandList.Add(Html.CommandLink(scKeyName, _CustomKeyBindingTopic, scName));
            }
            return SolriNex.StrUtil.SeparateValues(commandList, " or ", false);
        }
        #endregion
        #region "Properties"

        /// <summary>
        /// Public reload that passes freshPage false, letting DisplayPage call Browser.Reload when
        /// the text matches _LastFileNavigated.
        /// </summary>
        public void ReloadPage() {
            InternalReloadPage(false);
        }

        /// <summary>
        /// Paths ending in ".htm" or ".html" (case-sensitive) render straight into the current
        /// history item. Anything else is treated as a backslash tree path, and focusing the found
        /// node renders it.
        /// </summary>
        public void ShowPage(string path) {
            if (path.EndsWith(".htm") || path.EndsWith(".html"))
            {
                DisplayPage(path);
            }
            else
            {
                TreeListNode node = FindNodeByTreePath(path);
                if (node != null)
                   tlPages.SetFocusedNode(node);
            }
        }

        #endregion
        #region Read Status

        /// <summary>
        /// A topic is read when any value is stored under "oldpages" for its tree path, so renaming
        /// or moving a topic changes the key its mark is stored under. Nodes without a wrapper
        /// never count as read.
        /// </summary>
        private bool IsRead(TreeListNode aNode) {
            UserGuideWrapper wrapper = GetWrapper(aNode);
            if (wrapper != null) {
                string topicPath = NodeToPath(aNode);
                if (PagesStatusStorage.ReadString("oldpages", topicPath, null) != null)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Written and flushed at once; the icon is refreshed even for a node without a wrapper.
        /// </summary>
        private void MarkTopicRead(TreeListNode aNode) {
            UserGuideWrapper wrapper = GetWrapper(aNode);
            if (wrapper != null) {
                string topicPath = NodeToPath(aNode);
                PagesStatusStorage.WriteString("oldpages", topicPath, "true");
                PagesStatusStorage.UpdateStorage();
            }
            SetStateImage(aNode);
        }

        private void MarkTopicUnread(TreeListNode aNode) {
            UserGuideWrapper wrapper = GetWrapper(aNode);
            if (wrapper != null) {
                string topicPath = NodeToPath(aNode);
                PagesStatusStorage.DeleteKey("oldpages", topicPath);
                PagesStatusStorage.UpdateStorage();
            }
            SetStateImage(aNode);
        }

        /// <summary>
        /// Marks the node and then every descendant recursively, collapsed ones included.
        /// </summary>
        private void MarkTopicsRead(TreeListNode aNode) {
            MarkTopicRead(aNode);
            if (aNode.HasChildren)
                foreach (TreeListNode child in aNode.Nodes)
                    MarkTopicsRead(child);
        }

        private void MarkTopicsUnread(TreeListNode aNode) {
            MarkTopicUnread(aNode);
            if (aNode.HasChildren)
                foreach (TreeListNode child in aNode.Nodes)
                    MarkTopicsUnread(child);
        }

        #endregion
        #region "Properties"
        /// <summary>
        /// Created empty on first use; LoadUserGuideSettings fills it from storage.
        /// </summary>
        private UserGuideSettings Settings {
            get {
                if (_Settings == null)
                    _Settings = new UserGuideSettings();
                return _Settings;
            }
        }

        /// <summary>
        /// The getter prefixes "- " to a non-empty title. The setter remeasures the title and
        /// repaints both title bands only when the value changes.
        /// </summary>
        public string Title {
            get {
                if (_Title != "")
                    return "- " + _Title;
                else
                    return "";
            }
            set {
                if (_Title != value)
                {
                    _Title = value;
                    _TitleWidth = GetTitleWidth();
                    split.Invalidate();
                    pnlLogo.Invalidate();
                }
            }
        }
        
        /// <summary>
        /// Reopens the storage whenever SaveChanges has disposed it, so callers never see a
        /// disposed instance.
        /// </summary>
        public DevExpress.SolriNex.Core.DecoupledStorage SettingsStorage {
            get {
                if ((_SettingsStorage == null) || (_SettingsStorage.IsDisposed))
                    _SettingsStorage = SolriNex.Options.GetStorage(STR_Category, STR_Topics);
                return _SettingsStorage;
            }
        }

        public DevExpress.SolriNex.Core.DecoupledStorage PagesStatusStorage {
            get {
                if ((_PagesStatusStorage == null) || (_PagesStatusStorage.IsDisposed))
                    _PagesStatusStorage = SolriNex.Options.GetStorage(STR_Category, STR_PagesStatus);
                return _PagesStatusStorage;
            }
        }

        /// <summary>
        /// Language stored by crEvents_DocumentLanguageChanged; LoadActiveTemplates falls back to
        /// it when no language is active.
        /// </summary>
        public string LastLanguage {
            get {
                return SettingsStorage.ReadString("config", "lastlanguage", null);
            }
        }

        public bool DrawSolriNexLogo {
            get {
                return false;
            }
            set {
                if (_DrawSolriNexLogo != value || !value) {
                    _DrawSolriNexLogo = value;
                    split.Invalidate();
                    pnlLogo.Invalidate();
                }
            }
        }

        /// <summary>
        /// Re-lays out only when the value actually changes.
        /// </summary>
        public bool AutomaticLayout {
            get {
                return _AutomaticLayout;
            }
            set {
                if (_AutomaticLayout == value)
                    return;
                _AutomaticLayout = value;
                DoLayout();
            }
        }
        
        public ToolWindowLayout TutorialLayout {
            get {
                return _Layout;
            }
            set {
                if (_Layout == value)
                    return;
                _Layout = value;
                DoLayout();
            }
        }
        
        /// <summary>
        /// Only a true value switches the layout, and only while automatic layout is off; false is
        /// ignored.
        /// </summary>
        public bool PortraitLayout {
            get {
                return TutorialLayout == ToolWindowLayout.Portrait;
            }
            set {
                if(value && !AutomaticLayout)
                    TutorialLayout = ToolWindowLayout.Portrait;
            }
        }
        
        public bool LandscapeLayout {
            get {
                return TutorialLayout == ToolWindowLayout.Landscape;
            }
            set {
                if(value && !AutomaticLayout)
                    TutorialLayout = ToolWindowLayout.Landscape;
            }
        }
        
        /// <summary>
        /// ReLayout chooses landscape or portrait from the window's current shape, not from
        /// TutorialLayout.
        /// </summary>
        public Position ContentsPosition {
            get {
                return _ContentsPosition;
            }
            set {
                if (_ContentsPosition == value)
                    return;
                _ContentsPosition = value;
                ReLayout();
            }
        }
        
        /// <summary>
        /// Only true is acted on; false leaves the side unchanged.
        /// </summary>
        public bool LeftLayout {
            get {
                return ContentsPosition == Position.Left;
            }
            set {
                if (value && ContentsPosition != Position.Left)
                    ContentsPosition = Position.Left;
            }
        }
        
        public bool RightLayout {
            get {
                return ContentsPosition == Position.Right;
            }
            set {
                if (value && ContentsPosition != Position.Right)
                    ContentsPosition = Position.Right;
            }
        }
        #endregion

        #region "Command Handlers"
        /// <summary>
        /// Command with optionName and value parameters, reachable from a content page through a
        /// "!~" link that names SetGuideOption. Layout accepts Auto, Top, Landscape, Left, Right,
        /// AutoLeft and AutoRight; Splitter accepts Auto and Manual. An unknown option, or an
        /// unknown Layout value, returns without saving.
        /// </summary>
        private void actSetUserGuideOption_Execute(DevExpress.SolriNex.Core.ExecuteEventArgs ea) {
            string optionName = actSetUserGuideOption.Parameters["optionName"].ValueAsStr;
            string optionValue = actSetUserGuideOption.Parameters["value"].ValueAsStr;
            if (optionName == "Layout")
            {
                if (optionValue == "Auto")
                {
                    AutomaticLayout = true;
                }
                else if (optionValue == "Top")
                {
                    AutomaticLayout = false;
                    PortraitLayout = true;
                }
                else if (optionValue == "Landscape")
                {
                    AutomaticLayout = false;
                    LandscapeLayout = true;
                }
                else if (optionValue == "Left")
                {
                    // LandscapeLayout only takes effect while automatic layout is off; the side is
                    // applied either way.
                    LandscapeLayout = true;
                    LeftLayout = true;
                }
                else if (optionValue == "Right")
                {
                    LandscapeLayout = true;
                    RightLayout = true;
                }
                else if (optionValue == "AutoLeft")
                {
                    AutomaticLayout = true;
                    LeftLayout = true;
                }
                else if (optionValue == "AutoRight")
                {
                    AutomaticLayout = true;
                    RightLayout = true;
                }
                else
                    return;
            }
            else if (optionName == "Splitter")
            {
                if (optionValue == "Auto")
                    Settings.AdjustSplitter = true;
                else if (optionValue == "Manual")
                    Settings.AdjustSplitter = false;
            }
            else
                return;

            // Settings are written back to the options storage, which is disposed after the write.
            using (DevExpress.SolriNex.Core.DecoupledStorage storage = OptUserGuide.Storage)
                Settings.SaveTo(storage);
        }
        #endregion

        #region "Event Handlers"
        #region Browser Control Related
        /// <summary>
        /// Mouse side buttons navigate history like the back and forward buttons.
        /// </summary>
        private void Browser_MouseDown(object sender, MouseEventArgs e) {
            if (e.Button == MouseButtons.XButton1)
                    Back();
            else if (e.Button == MouseButtons.XButton2)
                    Forward();
        }

        private void Browser_WebBrowserElementEvent(object sender, WebBrowserElementEventArgs ea) {
            LogMessage("User Guide element event: {0}.", ea.EventType);
            // Only clicks on anchor elements are handled; setting ReturnValue to false keeps the
            // browser from following a link that ProcessLink has already handled.
            if (ea.EventType != "click" || ea.SrcElement == null || ea.SrcElement.TagName.ToLower() != "a")
                return;
            string fileName = ea.SrcElement.GetAttribute("href").ToString();
            if (ProcessLink(fileName))
                ea.ReturnValue = false;
        }
        #endregion

        private void btnBack_Click(object sender, EventArgs e) {
            Back();
            // Focus returns to the browser so keyboard scrolling works on the restored page.
            Browser.Focus();
        }

        private void btnForward_Click(object sender, EventArgs e) {
            Forward();
            Browser.Focus();
        }
        
        private void btnSearch_Click(object sender, EventArgs e) {
            DoSearch();
            tlPages.Focus();
        }

        private void btnSearch_ItemClick(object sender, ItemClickEventArgs e) {
            DoSearch();
        }
        
        private void cmdBrowseBack_Execute(DevExpress.SolriNex.Core.ExecuteEventArgs ea) {
            Back();
        }

        private void cmdBrowseForward_Execute(DevExpress.SolriNex.Core.ExecuteEventArgs ea) {
            Forward();
        }

        /// <summary>
        /// Remembers the language, rebuilds the Templates entries so their captions and parameters
        /// name it, and re-renders so Active-language filters follow the change.
        /// </summary>
        private void crEvents_DocumentLanguageChanged(DevExpress.SolriNex.Core.DocumentLanguageChangedEventArgs ea) {
            SettingsStorage.WriteString("config", "lastlanguage", ea.NewLanguage);
            SettingsStorage.UpdateStorage();
            LoadDynamicTopics();
            InternalReloadPage();
        }

        private void crEvents_OptionsChanged(OptionsChangedEventArgs ea) {
            if (ea.OptionsPages.Contains(typeof(OptUserGuide))) // Settings Dialog closed
                LoadUserGuideSettings();
        }

        /// <summary>
        /// Stops the read timer and detaches browser events before disposing the browser, so no
        /// handler runs against a disposed control during shutdown.
        /// </summary>
        private void crEvents_BeginShutdown() {
            tmrAge.Stop();
            Browser.WebBrowserElementEvent -= new DevExpress.SolriNex.UserControls.WebBrowserElementEventHandler(Browser_WebBrowserElementEvent);
            Browser.MouseDown -= new System.Windows.Forms.MouseEventHandler(Browser_MouseDown);
            Browser.Dispose();
        }

        private void edtSearch_EditValueChanged(object sender, System.EventArgs e) {
            // Turning the timer off and on restarts its 250 ms countdown, so the search runs only
            // after typing pauses.
            tmrSearch.Enabled = false;
            tmrSearch.Enabled = true;
        }

        /// <summary>
        /// Runs on the UI thread through SynchronizingObject; the watcher covers only the current
        /// source file.
        /// </summary>
        void fileWatcher_Changed(object sender, FileSystemEventArgs e) {
            InternalReloadPage();
        }

        private void Language_Click(object sender, EventArgs e) {
            _FilterOption = FilterOption.Selected;
            // The menu item's text is the language name compared by HandleFilter.
            _FilterLanguage = ((MenuItem)sender).Text;
            SetFilter((MenuItem)sender);
        }

        private void miEditPage_Click(object sender, EventArgs e) {
            EditCurrentFile();
        }

        private void miAddTopic_Click(object sender, EventArgs e) {
            NewTopic(tlPages.FocusedNode);
        }

        private void miAddRootTopic_Click(object sender, EventArgs e) {
            NewTopic(null);
        }

        private void miCopyTopicTechSupportMessage_Click(object sender, EventArgs e) {
            string techSupportMessage = string.Format(
                "To learn more, see this section of the SolriNex User Guide:\n\n{0}\n\nYou can bring up the Guide by selecting \"User Guide\" from the DevExpress menu.",
                NodeToPath(tlPages.FocusedNode));
            Clipboard.SetDataObject(techSupportMessage, true);
        }

        /// <summary>
        /// The path is URL-encoded inside the href and shown plainly as the link text;
        /// "Reference\Templates" becomes href "!~TOPIC(Reference%5cTemplates)", which
        /// ProcessTopicCommand decodes back.
        /// </summary>
        private void miCopyTopicLink_Click(object sender, EventArgs e) {
            string nodePath = NodeToPath(tlPages.FocusedNode);
            string nodePathUrlEncoded = HttpUtility.UrlEncode(nodePath);
            const string htmlReferenceFormat = "<a href=\"!~TOPIC({0})\">{1}</a>";
            string htmlReference = string.Format(htmlReferenceFormat, nodePathUrlEncoded, nodePath);
            Clipboard.SetDataObject(htmlReference, true);
        }

        /// <summary>
        /// Only the file name of the source goes into the href; ProcessLocalFile resolves such bare
        /// names with RootedPath. The title is URL-encoded, so spaces show as "+".
        /// </summary>
        private void miCopyPageLink_Click(object sender, EventArgs e) {
            string title = HttpUtility.UrlEncode(_Title);
            const string htmlReferenceFormat = "<a href=\"{0}\">{1}</a>";
            string htmlReference = string.Format(htmlReferenceFormat, Path.GetFileName(_LastFileLoaded), title);
            Clipboard.SetDataObject(htmlReference, true);
        }

        /// <summary>
        /// Swaps the focused node with its previous sibling and marks the tree dirty; a first child
        /// stays put. A focused node is required, which also holds when actMoveTopicUp calls this
        /// with null arguments.
        /// </summary>
        private void miMoveTopicUp_Click(object sender, EventArgs e) {
            TreeListNode node = tlPages.FocusedNode;
            TreeListNodes nodes;
            if (node.ParentNode == null)
                nodes = tlPages.Nodes;
            else
                nodes = node.ParentNode.Nodes;
            int index = nodes.IndexOf(node) - 1;
            if (index >= 0) 
            {
                tlPages.BeginUpdate();
                try 
                {
                    TreeListNode otherNode = nodes[index];
                    tlPages.SetNodeIndex(node,  index);
                    tlPages.SetNodeIndex(otherNode, index + 1);
                    _ChangesWereMade = true;
                } 
                finally 
                {
                    tlPages.EndUpdate();
                }
            }
        }

        /// <summary>
        /// Swaps the focused node with its next sibling; a last child stays put.
        /// </summary>
        private void miMoveTopicDown_Click(object sender, EventArgs e) {
            TreeListNode node = tlPages.FocusedNode;
            TreeListNodes nodes;
            if (node.ParentNode == null)
                nodes = tlPages.Nodes;
            else
                nodes = node.ParentNode.Nodes;
            int index = nodes.IndexOf(node) + 1;
            if (index < nodes.Count) 
            {
                tlPages.BeginUpdate();
                try 
                {
                    TreeListNode otherNode = nodes[index];
                    tlPages.SetNodeIndex(node, index);
                    tlPages.SetNodeIndex(otherNode, index - 1);
                    _ChangesWereMade = true;
                    Refresh();
                } 
                finally 
                {
                    tlPages.EndUpdate();
                }
            }
        }

        /// <summary>
        /// Only nodes whose wrapper carries an entry can be deleted, and only after confirmation;
        /// icons are refreshed because the parent may now be a leaf.
        /// </summary>
        private void miDeleteTopic_Click(object sender, EventArgs e) {
            TreeListNode node = tlPages.FocusedNode;
            UserGuideWrapper wrapper = GetWrapper(node);
            if (wrapper.Entry == null)
                return;
            string topic = NodeToPath(node);
            if (MessageBox.Show(string.Format("Are you sure you want to delete the topic \"{0}\"?", topic), "Delete topic", MessageBoxButtons.YesNo) == DialogResult.Yes) {
                tlPages.DeleteNode(node);
                _ChangesWereMade = true;
                SetStates(tlPages.Nodes);
            }
        }

        /// <summary>
        /// The new hint is stored on the wrapper only if the dialog is confirmed.
        /// </summary>
        private void miEditTopicHint_Click(object sender, EventArgs e) {
            TreeListNode node = tlPages.FocusedNode;
            UserGuideWrapper wrapper = GetWrapper(node);
            if (wrapper.Entry == null) 
                return;
            string topic = wrapper.Entry.Name;
            string hint = wrapper.Hint;
            if (!frmEditTopicHint.Show(topic, ref hint))
                return;
            wrapper.Hint = hint;
        }

        private void miOptions_Click(object sender, EventArgs e) {
            // Opens the User Guide options page; closing it raises OptionsChanged, which reloads
            // the settings.
            SolriNex.Command.Execute("Options", "Tool Windows\\User Guide");
        }

        private void miBack_Click(object sender, EventArgs e) {
            Back();
        }

        private void miForward_Click(object sender, EventArgs e) {
            Forward();
        }

        private void miAllLanguages_Click(object sender, EventArgs e) {
            _FilterOption = FilterOption.All;
            SetFilter((MenuItem)sender);

        }

        private void miActiveLanguage_Click(object sender, EventArgs e) {
            _FilterOption = FilterOption.Active;
            SetFilter((MenuItem)sender);
        }

        private void miMarkTopicRead_Click(object sender, EventArgs e) {
            TreeListNode node = tlPages.FocusedNode;
            MarkTopicRead(node);
        }

        private void miMarkSubTopicsRead_Click(object sender, EventArgs e) {
            TreeListNode node = tlPages.FocusedNode;
            MarkTopicsRead(node);
        }

        private void miMarkTopicUnread_Click(object sender, EventArgs e) {
            TreeListNode node = tlPages.FocusedNode;
            MarkTopicUnread(node);
        }

        private void miMarkSubTopicsUnread_Click(object sender, EventArgs e) {
            TreeListNode node = tlPages.FocusedNode;
            MarkTopicsUnread(node);
        }

        /// <summary>
        /// Back, Forward and their separator appear only when the menu opens over the browser, and
        /// editing items follow ShowEditMenus. The read timer is stopped, so opening the menu
        /// before five seconds keeps the topic unread. Read and unread items are mutually
        /// exclusive, the subtopic variants need children, and Delete is enabled only for nodes
        /// with an entry.
        /// </summary>
        private void mnuTree_Popup(object sender, EventArgs e) {
            miBack.Visible = (mnuTree.SourceControl == Browser);
            miForward.Visible = (mnuTree.SourceControl == Browser);
            miSep1.Visible = (mnuTree.SourceControl == Browser);
            bool editPage = Settings.ShowEditMenus;
            miSep2.Visible = editPage;
            miEditPage.Visible = editPage;
            miAddTopic.Visible = editPage;
            miAddRootTopic.Visible = editPage;
            miDeleteTopic.Visible = editPage;
            miEditTopicProduct.Visible = editPage;
            miSep3.Visible = editPage;
            miCopyPageLink.Visible = editPage;
            miCopyTopicLink.Visible = editPage;
            miCopyTopicTechSupportMessage.Visible = editPage;
            miSep4.Visible = editPage;
            miMoveTopicUp.Visible = editPage;
            miMoveTopicDown.Visible = editPage;
            tmrAge.Stop();
            TreeListNode node = tlPages.FocusedNode;
            UserGuideWrapper wrapper = GetWrapper(node);
            // Without a wrapper the read/unread items keep whatever visibility they had last time.
            if (wrapper == null)
                return;
            bool isRead = IsRead(node);
            bool hasSubTopics = node.HasChildren;
            miSep5.Visible = true;
            miMarkTopicRead.Visible = !isRead;
            miMarkSubTopicsRead.Visible = isRead ? false : hasSubTopics;
            miSep6.Visible = false;
            miMarkTopicUnread.Visible = isRead;
            miMarkSubTopicsUnread.Visible = !isRead ? false : hasSubTopics;
            if (Settings.ShowEditMenus)
                miDeleteTopic.Enabled = (wrapper.Entry != null);
        }
        #endregion

        #region Paint Events

        /// <summary>
        /// The title band lives in pnlLogo in landscape and in the split bar in portrait, so each
        /// paints only in its own layout.
        /// </summary>
        private void pnlLogo_Paint(object sender, PaintEventArgs e) {
            if (TutorialLayout == ToolWindowLayout.Landscape)
                PaintLogo(e.Graphics, pnlLogo.ClientRectangle);
        }

        private void pnlLogo_SizeChanged(object sender, EventArgs e) {
            CorrectTitleVisibility();
            CorrectButtonsVisibility();
            pnlLogo.Refresh();
        }

        /// <summary>
        /// When the search box gets narrower than the search button, the label is hidden and the
        /// box moves left, remembering its old position; it moves back once there is room again.
        /// Back and forward hide when their left edge falls left of the browser panel.
        /// </summary>
        private void CorrectButtonsVisibility() {
            // Move toolbuttons if it needed
            if (edtSearch.Width < btnSearch.Width && lblSearch.Visible) {
                _OldLeft = edtSearch.Left;
                // INT_ToolButtonsTop doubles here as a 2-pixel left margin.
                edtSearch.Left = INT_ToolButtonsTop;
                edtSearch.Width = btnSearch.Left - 4;
                lblSearch.Visible = false;
            } else if (edtSearch.Right > (_OldLeft + btnSearch.Width) && !lblSearch.Visible) {
                edtSearch.Left = _OldLeft;
                edtSearch.Width = btnSearch.Left - 4 - _OldLeft;
                lblSearch.Visible = true;
            }

            if (btnBack.Left < pnlBrowser.Left) {
                btnBack.Visible = false;
                btnForward.Visible = false;
            } else {
                btnBack.Visible = true;
                btnForward.Visible = true;
            }
        }

        private void pnlTool_SizeChanged(object sender, EventArgs e) {
            CorrectButtonsVisibility();
        }
        #endregion

        #region Splitter Handlers

        private void pnlLogo_DoubleClick(object sender, EventArgs e) {
            ShowHideSplitter();
        }

        private void split_SplitterMoving(object sender, SplitterEventArgs e) {
            // While dragging, the tree area cannot shrink below the tool strip unless the splitter
            // is already at the top.
            if (e.SplitY < pnlTool.Height && split.Top != 0) {
                e.SplitY = pnlTool.Height;
            }
        }

        private void split_SplitterMoved(object sender, SplitterEventArgs e) {
            // A height that is not zero but below the tool strip snaps up to it. Button colours
            // then follow whether the splitter is at the top.
            if ((pnlTreeList.Height != 0) && (pnlTreeList.Height < pnlTool.Height))
                pnlTreeList.Height = pnlTool.Height;
            CorrectButtonsBackColor();
        }

        private void split_DoubleClick(object sender, EventArgs e) {
            ShowHideSplitter();
        }

        private void split_MouseMove(object sender, MouseEventArgs e) {
            if (TutorialLayout == ToolWindowLayout.Portrait) {
                // With the tree collapsed in portrait, the cursor over the button area is a plain
                // arrow rather than a resize cursor.
                if (split.Top == 0 && e.X > btnBack.Left)
                    split.Cursor = Cursors.Default;
                else
                    split.Cursor = Cursors.HSplit;
            }
            else
                split.Cursor = Cursors.VSplit;
        }

        private void split_SizeChanged(object sender, EventArgs e) {
            CorrectTitleVisibility();
            split.Refresh();
        }

        private void split_Paint(object sender, PaintEventArgs e) {
            if (TutorialLayout == ToolWindowLayout.Portrait)
                PaintLogo(e.Graphics, split.ClientRectangle);
        }
        #endregion
        #region Tree List Events
        #region AfterCollapse

        /// <summary>
        /// Expanding or collapsing a node resizes the tree panel through AutoSize.
        /// </summary>
        private void tlPages_AfterCollapse(object sender, NodeEventArgs e) {
            AutoSize(e.Node);
        }
        #endregion
        
        private void tlPages_AfterDragNode(object sender, NodeEventArgs e) {
            _ChangesWereMade = true;
        }

        private void tlPages_AfterExpand(object sender, NodeEventArgs e) {
            AutoSize(e.Node);
        }

        /// <summary>
        /// Only nodes whose wrapper carries an entry can be dragged.
        /// </summary>
        private void tlPages_BeforeDragNode(object sender, BeforeDragNodeEventArgs e) {
            UserGuideWrapper wrapper = GetWrapper(e.Node);
            if (wrapper.Entry == null)
                e.CanDrag = false;
        }

        /// <summary>
        /// Nodes are ordered by their Order values when both are non-negative; otherwise by current
        /// index, so nodes without an order keep their relative positions.
        /// </summary>
        private void tlPages_CompareNodeValues(object sender, CompareNodeValuesEventArgs e) {
            if (e.Node1 == null)
                return;
            UserGuideWrapper wrapper1 = GetWrapper(e.Node1);
            UserGuideWrapper wrapper2 = GetWrapper(e.Node2);
            if (wrapper1 != null && wrapper1.Order >= 0 && wrapper2 != null && wrapper2.Order >= 0) {
                e.Result = wrapper1.Order.CompareTo(wrapper2.Order);
            } else {
                int i1 = GetNodeIndex(e.Node1);
                int i2 = GetNodeIndex(e.Node2);
                e.Result = i1.CompareTo(i2);
            }
        }

        /// <summary>
        /// Draws a classic expand box unless XP themes are active. The 8x8 rectangle sits one pixel
        /// in from the bounds, a horizontal bar from x+2 to x+6 always makes a minus, and a
        /// vertical bar is added for collapsed nodes to make a plus.
        /// </summary>
        private void tlPages_CustomDrawNodeButton(object sender, CustomDrawNodeButtonEventArgs e) {
            TreeList list = (TreeList)sender;
            if (list.LookAndFeel.UseWindowsXPTheme && DevExpress.ZenmeRix.Controls.Utils.WXPaint.Painter.ThemesEnabled)
                return;
            Rectangle rect = e.Bounds;
            rect.X += 1;
            rect.Y += 1;
            rect.Height = 8;
            rect.Width = 8;
            Pen darkPen = SystemPens.ControlDark;
            Pen windowPen = SystemPens.WindowFrame;
            Brush brush = SystemBrushes.Window;
            e.Graphics.FillRectangle(brush, rect);
            e.Graphics.DrawRectangle(darkPen, rect);
            e.Graphics.DrawLine(windowPen, rect.X + 2, rect.Y + 4, rect.X + 6, rect.Y + 4);
            if (!e.Expanded) {
                e.Graphics.DrawLine(windowPen, rect.X + 4, rect.Y + 2, rect.X + 4, rect.Y + 6);
            }
            e.Handled = true;
        }

        /// <summary>
        /// Only the focused cell is drawn here. It is cleared to the window colour, then a gradient
        /// box just larger than the text is centered vertically: a row of 18 and text of 14 give
        /// offset (18-14)/2-1 = 1.
        /// </summary>
        private void tlPages_CustomDrawNodeCell(object sender, CustomDrawNodeCellEventArgs ea) {
            if (ea.Column != tlPages.FocusedColumn || ea.Node != tlPages.FocusedNode)
                return;
            Graphics graphics = ea.Graphics;
            Rectangle rect = ea.Bounds;
            graphics.FillRectangle(SystemBrushes.Window, rect);
            string text = ea.CellText;
            Size size = graphics.MeasureString(text, ea.Appearance.GetFont()).ToSize();
            int offset = (rect.Height - size.Height) / 2 - 1;
            rect = new Rectangle(rect.X + 1, rect.Y + offset, size.Width + 2, size.Height + 2);
            Brush brush = new System.Drawing.Drawing2D.LinearGradientBrush(rect, SolriNex.Color.Blend(System.Drawing.SystemColors.Highlight, System.Drawing.SystemColors.Window, 3), SolriNex.Color.Blend(System.Drawing.SystemColors.Highlight, System.Drawing.SystemColors.Window, 15), 180.0f);
            graphics.FillRectangle(brush, rect);
            graphics.DrawString(text, ea.Appearance.GetFont(), SystemBrushes.WindowText, rect.X, rect.Y + 1);
            ea.Handled = true;
        }

        /// <summary>
        /// Ignored while loading. Nodes whose page entry is a "!L~" command link render through
        /// ProcessLastCommandLink and return early, without starting the read timer; other nodes
        /// render through LoadHTML and restart it.
        /// </summary>
        private void tlPages_FocusedNodeChanged(object sender, FocusedNodeChangedEventArgs e) {
            if (_IsLoading)
                return;

            UserGuideWrapper node = GetWrapper(e.Node);
            if (node != null) {
                string nodeFileName = GetDocumentationFilePath(e.Node);
                if (ProcessLastCommandLink(nodeFileName))
                    return;
            }
            LoadHTML();
            _BeingReadNode = e.Node;
            tmrAge.Stop();
            tmrAge.Start();
        }

        /// <summary>
        /// A right click on a node's row indicator focuses that node so the context menu acts on
        /// it; nodes without a Tag are ignored.
        /// </summary>
        private void tlPages_MouseDown(object sender, MouseEventArgs e) {
            TreeListHitTest info = tlPages.ViewInfo.GetHitTest(new Point(e.X, e.Y));
            if (info == null)
                return;
            if (info.HitInfoType == HitInfoType.RowIndicator || info.HitInfoType == HitInfoType.Cell) {
                TreeListNode node = info.RowInfo.Node;
                if (node == null || node.Tag == null)
                    return;
                if (info.HitInfoType == HitInfoType.RowIndicator && e.Button == MouseButtons.Right) {
                    tlPages.SetFocusedNode(node);
                }
            }
        }

        private void tlPages_MouseHover(object sender, EventArgs e) {
        }

        private void tlPages_MouseLeave(object sender, EventArgs e) {
        }

        private void tlPages_MouseMove(object sender, MouseEventArgs e) {
        }
        #endregion

        #region Timer Handlers
        private void tmrSearch_Tick(object sender, EventArgs e) {
            // The timer is one-shot: it disables itself before searching.
            tmrSearch.Enabled = false;
            DoSearch();
        }

        private void tmrAge_Tick(object sender, EventArgs e) {
            tmrAge.Stop();
            TreeListNode node = tlPages.FocusedNode;
            // The mark applies only if the node focused when the timer started is still focused.
            if (_BeingReadNode == node && !IsRead(node))
                MarkTopicRead(node);
        }
        #endregion

        #region Designer Event Handlers
        private void UserGuideWindow_Load(object sender, EventArgs e) {
            LoadUserGuideContents();
        }

        private void UserGuideWindow_WindowHide(object sender, EventArgs e) {
            SaveChanges();
        }
        #endregion

        #region Layout Event Handlers
        /// <summary>
        /// With automatic layout, every resize rechecks the window's shape.
        /// </summary>
        private void UserGuideWindow_SizeChanged(object sender, EventArgs e) {
            if (_AutomaticLayout)
                BestLayout();
            Refresh();
        }
        #endregion

        #region Dynamic templates/commands
        /// <summary>
        /// Unlike AddTopic it leaves _ChangesWereMade alone, so regenerated template nodes do not
        /// by themselves trigger a save.
        /// </summary>
        private TreeListNode AddDynamicTopic(TreeListNode parent, string topic, string fileName) {
            TreeListNode node = tlPages.AppendNode(new object[] { topic }, parent);
            node.Tag = new UserGuideWrapper(new UserGuideEntry(topic, fileName));
            return node;
        }

        private void RemoveDynamicTopic(TreeListNode parent, string topic) {
            TreeListNode node = FindNodeByTreePath(parent.Nodes, topic);
            if (node != null)
                parent.Nodes.Remove(node);
        }

        /// <summary>
        /// Finds or creates Reference\Templates and rebuilds its children for the current language.
        /// Focus on one of those children moves to Templates first, so the focused node is never
        /// removed. Without a Reference node nothing is added.
        /// </summary>
        public void LoadDynamicTopics() {
            TreeListNode templates = FindNodeByTreePath(tlPages.Nodes, STR_Templates);
            if (templates == null) {
                TreeListNode reference = FindNodeByTreePath(tlPages.Nodes, STR_Reference);
                if (reference != null)
                    templates = AddDynamicTopic(reference, "Templates", STR_TemplatesHTML);
            }
            if (templates != null) {
                if (templates.Nodes.IndexOf(tlPages.FocusedNode) > -1)
                    tlPages.FocusedNode = templates;
                templates.Nodes.Clear();
                LoadActiveTemplates(templates);
                LoadGlobalTemplates(templates);
                SetStates(templates.Nodes);
            }
        }

        /// <summary>
        /// The global entry passes an empty Language parameter to the shared templates page.
        /// </summary>
        public void LoadGlobalTemplates(TreeListNode node) {
            string caption = "Global Templates";
            string command = "!L~$(Language=)$~Reference_LanguageTemplates.htm";
            AddDynamicTopic(node, caption, command);
        }

        /// <summary>
        /// Uses the active language, else the last stored one, else adds nothing. For "CSharp" it
        /// adds "CSharp Templates" with "!L~$(Language=CSharp)$~Reference_LanguageTemplates.htm",
        /// so %Language% on that page becomes CSharp.
        /// </summary>
        public void LoadActiveTemplates(TreeListNode node) {
            string language = SolriNex.Language.Active;
            if (language == null || language == "")
                language = LastLanguage;
            if ((language != null) && (language != "")) {
                string caption = string.Format("{0} Templates", language);
                string command = "!L~$(Language=" + language + ")$~Reference_LanguageTemplates.htm";
                AddDynamicTopic(node, caption, command);
            }
        }
        #endregion
        #region "Layout"
        /// <summary>
        /// Automatic layout defers to BestLayout; otherwise the stored layout is applied.
        /// </summary>
        protected void DoLayout() {
            if (AutomaticLayout) {
                BestLayout();
                return;
            }
            if (TutorialLayout == ToolWindowLayout.Landscape)
                DoLandscapeLayout();
            else if (TutorialLayout == ToolWindowLayout.Portrait)
                DoPortraitLayout();
        }

        /// <summary>
        /// Wider than tall gives landscape, otherwise portrait (a square counts as portrait); the
        /// layout is redone only when the orientation changes.
        /// </summary>
        public void BestLayout() {
            if (this.Width > this.Height && TutorialLayout != ToolWindowLayout.Landscape) {
                DoLandscapeLayout();
            } else if (this.Width <= this.Height && TutorialLayout != ToolWindowLayout.Portrait) {
                DoPortraitLayout();
            }
        }

        /// <summary>
        /// Like BestLayout but always reapplies, which ContentsPosition needs to move the tree to
        /// the other side.
        /// </summary>
        public void ReLayout() {
            if (this.Width > this.Height) {
                DoLandscapeLayout();
            } else if (this.Width <= this.Height) {
                DoPortraitLayout();
            }
        }

        /// <summary>
        /// Reparents both buttons and right-aligns them with a 4-pixel margin: on a 719-wide
        /// control with 22-pixel buttons, back sits at 671 and forward at 695.
        /// </summary>
        private void PlaceButtonsOn(Control control) {
            control.Controls.Add(btnBack);
            control.Controls.Add(btnForward);
            btnBack.BringToFront();
            btnForward.BringToFront();
            btnBack.Top = INT_ToolButtonsTop;
            btnBack.Left = control.Width - btnBack.Width - btnForward.Width - 4;
            btnForward.Top = INT_ToolButtonsTop;
            btnForward.Left = btnBack.Right + INT_ToolButtonsTop;
        }

        /// <summary>
        /// Portrait puts the buttons on the window and squeezes the search button and box to their
        /// left. Landscape puts them on the window when the tree is on the left, and on the logo
        /// panel when it is on the right.
        /// </summary>
        private void LayoutButtons() {
            if (TutorialLayout == ToolWindowLayout.Portrait) {
                PlaceButtonsOn(this);
                btnSearch.Left = pnlTreeList.Width - btnSearch.Width - btnBack.Width - btnForward.Width - 4;
                edtSearch.Width = btnSearch.Left - INT_ToolButtonsTop - edtSearch.Left;
            } else if (TutorialLayout == ToolWindowLayout.Landscape) {
                if (ContentsPosition == Position.Left) {
                    PlaceButtonsOn(this);
                } else if (ContentsPosition == Position.Right) {
                    PlaceButtonsOn(pnlLogo);
                }
            }
        }

        /// <summary>
        /// A tree collapsed in portrait (height 0) stays collapsed with width 0; otherwise it takes
        /// half the window. Tree, splitter and browser are brought to front in that order because
        /// docking follows z-order: the tree docks at the edge, the splitter next to it, and the
        /// browser fills the rest.
        /// </summary>
        public void DoLandscapeLayout() {
            _Layout = ToolWindowLayout.Landscape;
            bool split = pnlTreeList.Height == 0;
            pnlTreeList.BringToFront();
            if (ContentsPosition == Position.Left) {
                pnlTreeList.Dock = DockStyle.Left;
                this.split.Dock = DockStyle.Left;
            } else if (ContentsPosition == Position.Right) {
                pnlTreeList.Dock = DockStyle.Right;
                this.split.Dock = DockStyle.Right;
            }
            if (!split) {
                pnlTreeList.Width = this.Width / 2;
            } else {
                pnlTreeList.Width = 0;
            }
            this.split.BringToFront();
            this.split.Cursor = Cursors.VSplit;
            this.split.Width = INT_SplitWidth;
            pnlBrowser.BringToFront();
            pnlBrowser.Dock = DockStyle.Fill;

            pnlLogo.Visible = true;
            btnBack.BringToFront();
            btnForward.BringToFront();
            // The search button sits 2 pixels in from the tool strip's right edge, and the search
            // box grows or shrinks to end 2 pixels before it.
            btnSearch.Left = (pnlTool.Right - btnSearch.Width - btnSearch.Top);
            edtSearch.Width += btnSearch.Left - INT_ToolButtonsTop - edtSearch.Right;
            LayoutButtons();
            CorrectButtonsBackColor();
        }

        /// <summary>
        /// A tree collapsed in landscape (width 0) stays collapsed with height 0; otherwise
        /// AutoSize picks its height.
        /// </summary>
        public void DoPortraitLayout() {
            _Layout = ToolWindowLayout.Portrait;
            bool split = pnlTreeList.Width == 0;
            pnlLogo.Visible = false;
            pnlTreeList.BringToFront();
            pnlTreeList.Dock = DockStyle.Top;
            if (!split) {
                AutoSize(null);
            } else {
                pnlTreeList.Height = 0;
            }
            this.split.BringToFront();
            this.split.Dock = DockStyle.Top;
            this.split.Cursor = Cursors.HSplit;
            this.split.Height = INT_LogoControlHeight;
            pnlBrowser.BringToFront();
            pnlBrowser.Dock = DockStyle.Fill;
            btnBack.BringToFront();
            btnForward.BringToFront();
            btnSearch.Left = btnBack.Left - btnSearch.Width - INT_ToolButtonsTop;
            edtSearch.Width += btnSearch.Left - INT_ToolButtonsTop - edtSearch.Right;
            LayoutButtons();
            CorrectButtonsBackColor();
        }

        /// <summary>
        /// Portrait only, with AdjustSplitter on and the tree visible. The panel first fits all
        /// rows from the top visible node to the last shown row; if they exceed the tree's current
        /// height, it tries just through the last shown row under the expanded or collapsed node,
        /// growing up to 60% of the window or scrolling instead. Example: 10 rows of 18 pixels in a
        /// 440-high window give min(180, 264) + 27 = 207.
        /// </summary>
        private void AutoSize(TreeListNode node) {

            if (tlPages.Nodes.Count == 0)
                return;

            if (Settings.AdjustSplitter && pnlTreeList.Height > 0 && PortraitLayout) {
                int newHeight = GetNodesDistance(GetTopVisibleNode(), GetLastCollapsedNode(null));
                if (!IsVisibleHeight(newHeight)) {
                    TreeListNode lastNode = GetLastCollapsedNode(node);
                    newHeight = GetNodesDistance(GetTopVisibleNode(), lastNode);
                    if (!IsVisibleHeight(newHeight)) {
                        if (IsAllowedHeight(newHeight)) {
                            pnlTreeList.Height = Math.Min(newHeight, GetAllowedHeight()) + pnlTool.Height;
                        } else {
                            DoScrollWithMouseMove(node, lastNode);
                        }
                    }
                } else {
                    pnlTreeList.Height = Math.Min(newHeight, GetAllowedHeight()) + pnlTool.Height;
                }
            }
        }

        /// <summary>
        /// Scrolls lastNode into view, then moves the mouse pointer up by the pixels the clicked
        /// node moved, so it stays over the same row. Six rows of distance before and three after,
        /// with 18-pixel rows, move the pointer up 108 - 54 = 54 pixels.
        /// </summary>
        private void DoScrollWithMouseMove(TreeListNode node, TreeListNode lastNode) {
            int startDistance = GetNodesDistance(GetTopVisibleNode(), node);
            ScrollToNode(lastNode);
            int distanceAfterScrolling = GetNodesDistance(GetTopVisibleNode(), node);
            int scroolingDistance = startDistance - distanceAfterScrolling;
            if (scroolingDistance > 0) {
                Point pt = Cursor.Position;
                Cursor.Position = new Point(pt.X, Cursor.Position.Y - scroolingDistance);
            }
        }

        /// <summary>
        /// Shifts the top row by the gap between the node and the last visible index, plus one more
        /// step if they still differ. With top 0, 10 visible rows and the node at index 14, the top
        /// becomes 4.
        /// </summary>
        private void ScrollToNode(TreeListNode node) {
            int lastVisible = GetLastVisibleNodeIndex();
            int nodeIndex = tlPages.GetVisibleIndexByNode(node);
            tlPages.TopVisibleNodeIndex += nodeIndex - lastVisible;
            if (GetLastVisibleNodeIndex() != nodeIndex) {
                tlPages.TopVisibleNodeIndex += 1;
            }
        }

        private bool IsAllowedHeight(int newHeight) {
            if (newHeight <= GetAllowedHeight())
                return true;
            return false;
        }

        private bool IsVisibleHeight(int newHeight) {
            if (newHeight <= tlPages.Height)
                return true;
            return false;
        }

        /// <summary>
        /// The tree may take up to 60% of the window height: 264 pixels for a 440-pixel window.
        /// </summary>
        private int GetAllowedHeight() {
            return (int)(this.Height * 0.6);
        }

        private TreeListNode GetTopVisibleNode() {
            return tlPages.GetNodeByVisibleIndex(tlPages.TopVisibleNodeIndex);
        }

        /// <summary>
        /// Counts rows inclusively: visible indices 2 and 6 give 5 rows times the row height.
        /// </summary>
        private int GetNodesDistance(TreeListNode first, TreeListNode last) {
            int distance = Math.Abs(tlPages.GetVisibleIndexByNode(last) - tlPages.GetVisibleIndexByNode(first));
            return ((distance + 1) * tlPages.ViewInfo.RowHeight);
        }

        private TreeListNode GetLastVisibleNode() {
            return tlPages.GetNodeByVisibleIndex(GetLastVisibleNodeIndex());
        }

        /// <summary>
        /// Follows the last child of each expanded node down to the last row the subtree shows;
        /// null means the last root.
        /// </summary>
        private TreeListNode GetLastCollapsedNode(TreeListNode node) {
            TreeListNode childNode = node == null ? tlPages.Nodes.LastNode : node;
            while (childNode.Expanded) {
                childNode = childNode.Nodes.LastNode;
            }
            return childNode;
        }

        private int GetLastVisibleNodeIndex() {
            return tlPages.ViewInfo.VisibleRowCount + tlPages.TopVisibleNodeIndex;

        }
        #endregion

        #region "Helper Functions"

        #region Graphic Functions

        /// <summary>
        /// Measures the bounds of the whole string as laid out in the rectangle, using a copy of
        /// the format so the caller's object is not changed. An empty string gives a zero-size
        /// rectangle at the rectangle's origin.
        /// </summary>
        private RectangleF StringRectF(Graphics aGraphics, string aStr, Font aFont, Rectangle aRectangle, StringFormat aStringFormat) 
        {
            RectangleF rect = new RectangleF(aRectangle.X, aRectangle.Y, aRectangle.Width, aRectangle.Height);
            if (aStr == "")
            {
                rect.Width  = 0;
                rect.Height = 0;
                return rect;
            }

            CharacterRange[] charRanges = new CharacterRange[] { new CharacterRange(0, aStr.Length) };
            StringFormat thisStringFormat = new StringFormat(aStringFormat);
            thisStringFormat.SetMeasurableCharacterRanges(charRanges);
            Region[] arrRegions = new Region[1]; 
            arrRegions = aGraphics.MeasureCharacterRanges(aStr, aFont, rect, thisStringFormat);
            return arrRegions[0].GetBounds(aGraphics);
        }

        /// <summary>
        /// Measures the title without wrapping against the band that shows it, the split in
        /// portrait or the logo panel in landscape, rounded up to whole pixels.
        /// </summary>
        private int GetTitleWidth() {
            StringFormat format = StringFormat.GenericDefault;
            format.FormatFlags = StringFormatFlags.NoWrap;
            format.Trimming = StringTrimming.EllipsisCharacter;

            Graphics g = split.CreateGraphics();
            Rectangle r = split.ClientRectangle;
            if (TutorialLayout == ToolWindowLayout.Landscape) {
                g = pnlLogo.CreateGraphics();
                r = pnlLogo.ClientRectangle;
            }

            return (int)Math.Ceiling(StringRectF(g, Title, _TitleFont, r, format).Width);
        }

        /// <summary>
        /// Shortens the band so the title stops before the back and forward buttons: a portrait
        /// band 719 wide with back at 671 loses 719 - 671 + 5 = 53 pixels. With DrawSolriNexLogo
        /// false only the title is drawn from x = 1; otherwise the logo goes at (1,1) and the title
        /// starts past the image width plus 4.
        /// </summary>
        private void PaintLogo(Graphics g, Rectangle r) {
            bool FALSE = true;
            Rectangle r1 = r;
            if (TutorialLayout == ToolWindowLayout.Portrait) {
                if (split.Top == 0) {
                    r1.Width -= (r1.Right - btnBack.Left + INT_SplitWidth);
                } else {
                    r1.Width -= INT_SplitWidth;
                }
            } else if (TutorialLayout == ToolWindowLayout.Landscape) {
                if (ContentsPosition == Position.Left) {
                    r1.Width -= (Width - btnBack.Left + INT_SplitWidth);
                } else if (ContentsPosition == Position.Right) {
                    r1.Width -= (r1.Right - btnBack.Left + INT_SplitWidth);
                }
            }
            string title = Title.Replace("-", "");
            StringFormat format = StringFormat.GenericDefault;
            format.FormatFlags = StringFormatFlags.NoWrap;
            format.Trimming = StringTrimming.EllipsisCharacter;
            bool drawLogo = DrawSolriNexLogo;
            if (!drawLogo) {
                // There's not enough space to draw the full logo, so just draw the text.
                r1.X = INT_LogoLeft;
                r1.Width -= INT_LogoLeft;
                g.DrawString(title, _TitleFont, Brushes.White, r1, format);
            } else if (drawLogo == FALSE) {
                // There's enough space to draw the logo.  Draw it before the title.
                r1.X = INT_LogoLeft + ilSolriNexLogo.ImageSize.Width + INT_LogoTitleSpace;
                r1.Width = r1.Width - (INT_LogoLeft + ilSolriNexLogo.ImageSize.Width + INT_LogoTitleSpace);
                ilSolriNexLogo.Draw(g, INT_LogoLeft, INT_LogoTop, 0);
                g.DrawString(Title, _TitleFont, Brushes.White, r1, format);
            }
        }

        private void SetBFBackColor(Color color)
        {
            btnBack.BackColor = color;
            btnForward.BackColor = color;
        }

        /// <summary>
        /// The buttons take the band colour whenever they sit on the blue band, which is in
        /// landscape or with the portrait tree collapsed, and the control colour otherwise.
        /// </summary>
        private void CorrectButtonsBackColor() {
            if (TutorialLayout == ToolWindowLayout.Landscape) {
                SetBFBackColor(_SplitBackColor);
            } else if (TutorialLayout == ToolWindowLayout.Portrait) {
                if (split.Top == 0) {
                    SetBFBackColor(_SplitBackColor);
                } else {
                    SetBFBackColor(SystemColors.Control);
                }
            }
        }
        #endregion
        #region Visibility Functions

        /// <summary>
        /// Works out the width free for the title in the current layout and switches the logo off
        /// when 1 + image width + 4 + title width does not fit; a 16-pixel logo and a 200-pixel
        /// title need 221 pixels.
        /// </summary>
        public void CorrectTitleVisibility() {
            int placeForTitle = 0;
            if (TutorialLayout == ToolWindowLayout.Landscape) {
                if (ContentsPosition == Position.Right)
                    // TreeList is at right -> there is space under buttons
                    placeForTitle = btnBack.Left;
                else if (ContentsPosition == Position.Left)
                    // TreeList is at left -> there is space under toolbuttons
                    placeForTitle = btnBack.Left - pnlTreeList.Width;
            } else if (split.Top == 0) {
                // Topics is not visible -> there is space under buttons
                placeForTitle = btnBack.Left;
            } else {
                // Topics is visible -> the whole width is available
                placeForTitle = this.Width;
            }

            if ((INT_LogoLeft + ilSolriNexLogo.ImageSize.Width + INT_LogoTitleSpace + _TitleWidth) > placeForTitle)
                DrawSolriNexLogo = false;
            else
                DrawSolriNexLogo = true;
        }

        /// <summary>
        /// Top collapses the tree's height and Left or Right its width, saving the old size; Normal
        /// restores the saved size, never below the tool strip height in portrait.
        /// </summary>
        private void MoveSplitter(Position splitterMoving) {
            switch (splitterMoving) {
                case Position.Top:
                    _OldHeight = pnlTreeList.Height;
                    pnlTreeList.Height = 0;
                    SetBFBackColor(_SplitBackColor);
                    break;
                case Position.Left:
                case Position.Right:
                    _OldWidth = pnlTreeList.Width;
                    pnlTreeList.Width = 0;
                    break;
                case Position.Normal:
                    if (TutorialLayout == ToolWindowLayout.Landscape) {
                        pnlTreeList.Width = _OldWidth;
                    } else {
                        if (_OldHeight < pnlTool.Height)
                            _OldHeight = pnlTool.Height;
                        pnlTreeList.Height = _OldHeight;
                        SetBFBackColor(SystemColors.Control);
                    }
                    break;
            }
            pnlTreeList.PerformLayout();
        }

        /// <summary>
        /// Toggles the tree based on where the splitter is: at the top in portrait, at the left
        /// edge or at the window's right edge in landscape; there it restores the tree, elsewhere
        /// it collapses it.
        /// </summary>
        private void ShowHideSplitter() {
            if (TutorialLayout == ToolWindowLayout.Portrait) {
                if (split.Top != 0) {
                    MoveSplitter(Position.Top);
                } else {
                    MoveSplitter(Position.Normal);
                }
            } else if (TutorialLayout == ToolWindowLayout.Landscape) {
                if (ContentsPosition == Position.Left) {
                    if (split.Left != 0) {
                        MoveSplitter(Position.Left);
                    } else {
                        MoveSplitter(Position.Normal);
                    }
                } else if (ContentsPosition == Position.Right) {
                    if (split.Right != this.Width) {
                        MoveSplitter(Position.Right);
                    } else {
                        MoveSplitter(Position.Normal);
                    }
                }
            }
        }
        #endregion
        #endregion

        private void miEditTopicProduct_Click(object sender, EventArgs e) {
            frmEditProduct.Show(tlPages.FocusedNode);
        }
        #region ActionHandlers

        /// <summary>
        /// Both actions reuse the menu handlers, which ignore their arguments, so null is passed.
        /// </summary>
        private void actMoveTopicUp_Execute(DevExpress.SolriNex.Core.ExecuteEventArgs ea) {
            miMoveTopicUp_Click(null, null);
        }

        private void actMoveTopicDown_Execute(DevExpress.SolriNex.Core.ExecuteEventArgs ea) {
            miMoveTopicDown_Click(null, null);
        }
        #endregion

    }
}
