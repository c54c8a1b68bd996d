/*
 * Hosts a dockable tool window that finds every reference to the declaration under the editor
 * caret and lists them in an owner-drawn tree, with an optional code preview beside or below it.
 * Editor events and timers lead to ShowReferences, then UpdateViews and
 * DisplayReferencesForElement, which resolves the declaration, runs the search and rebuilds the
 * tree through LoadReferences and TreeListUtils.AddReferenceToList. The CustomDraw handlers then
 * paint each node from the NodeInfo in its Tag. Shared state records the last declaration, the
 * result collection, the cached fonts and line readers, and the search times of slow elements. In
 * live sync mode the search follows the caret automatically; in command mode it runs only on an
 * explicit request. Settings are read and written through DecoupledStorage, and a flag that is set
 * while they load stops the property setters from saving or rebuilding.
 */
namespace CR_References
{
    #region Using
    using DevExpress.SolriNex.Common.Processing;
    using DevExpress.SolriNex.Core;
    using DevExpress.SolriNex.Diagnostics.General;
    using DevExpress.SolriNex.PlugInCore;
    using DevExpress.SolriNex.StructuralParser;
    using DevExpress.SolriNex.UserControls;
    using DevExpress.ZenmeRix.Controls.Utils;
    using DevExpress.ZenmeRix.Controls.XtraBars;
    using DevExpress.ZenmeRix.Controls.XtraEditors;
    using DevExpress.ZenmeRix.Controls.XtraEditors.Controls;
    using DevExpress.ZenmeRix.Controls.XtraTab;
    using DevExpress.ZenmeRix.Controls.XtraTreeList;
    using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;
    using DevExpress.ZenmeRix.Controls.XtraTreeList.ViewInfo;
    using DevExpress.ZenmeRix.PlugInCore;
    using DevExpress.ZenmeRix.TextBuffers;
    using DevExpress.ZenmeRix.Win32;
    using VisualizerType = DevExpress.SolriNex.Common.Processing.VisualizerType;
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Drawing.Imaging;
    using System.Text;
    using System.Windows.Forms;
    #endregion
    [DevExpress.SolriNex.Core.Title("References"), System.Runtime.InteropServices.Guid("aab4c3ca-6698-4109-9584-8adba4defa06")]
    public class ReferencesWindow : ToolWindowPlugIn
    {
#region Constants
        /// <summary>
        /// Format for elapsed seconds in the status texts: up to three decimals with no trailing
        /// zeros, so 1.23456 becomes "1.235" and 2.5 stays "2.5".
        /// </summary>
        private const string STR_TimeFormat = "0.###";
        /// <summary>
        /// Used repeatedly by GetValidKeys to chain the key names, so three bindings A, B and C
        /// build "A or B" and then "A or B or C".
        /// </summary>
        private const string STR_Key1OrKey2 = "{0} or {1}";
        private const string STR_LiveSyncHint = "Toggles between live sync (always showing active references) and command-driven mode.";
        private const string STR_PressToToggleCommandModeAndLiveSync = "{0} to toggle states.";
        private const string STR_RefreshesTheReferencesInTheView = "Refresh";
        private const string STR_PressToShowReferencesForTheActiveIdentifier = "{0} to show references for the active identifier.";
        /// <summary>
        /// Shown in place of a key hint when no key is bound to the named action; {0} receives the
        /// action name, not a key.
        /// </summary>
        private const string STR_NoKeyBinding = "(No shortcut yet for the \"{0}\" command)";
        private const string STR_NoReferences = "(no references)";
        private const string STR_Searching = "searching...";
        private const string STR_PressToShowReferences = "(Press {0} to show references)";
        private const string STR_CommandModeReady = "Command-mode ready.";
        private const string STR_BackgroundParseIsInProgress = "ZenmeRix background parse is in progress...";
        private const string STR_OneReferenceFoundInOneFileInSeconds = "1 reference found in 1 file in {0} seconds.";
        private const string STR_ReferencesFoundInOneFileInSeconds = "{0} references found in 1 file in {1} seconds.";
        private const string STR_ReferencesFoundInFilesInSeconds = "{0} references found in {1} files in {2} seconds.";
        private const string STR_ClickHereToSeeReferencesForSlowElement = "Click here to see references for {0}.";
        private const string STR_ClickHereOrPressToSeeReferencesForSlowElement = "Click here or press {0} to see references for {1}.";
        private const string STR_ClickHereToSeeReferencesForTheNamespace = "Click here to see references for the {0} namespace.";
        private const string STR_ClickHereOrPressToSeeReferencesForTheNamespace = "Click here or press {0} to see references for the {1} namespace.";
        private const string STR_LastSearchTimeInSeconds = "(Last search time was {0} seconds)";
        private const string STR_LoadedInSeconds = " Loaded in {0} seconds.";
        private const string STR_ReferencesFound = "References - {0}: {1} found";
        private const string STR_GroupByLocation = "Group by Location";
        private const string STR_GroupByUsage = "Group by Usage";
        private const string STR_ToolWindowsCategory = "Tool Windows";
        private const string STR_ReferencesOptionsPage = "References";
        private const string STR_LayoutKey = "Layout";
        private const string STR_SplitterPos = "SplitterPos";
        private const string STR_FontKey = "Font";
        private const string STR_ShowKey = "Show";
        private const string STR_Size = "Size";
        private const string STR_Name = "Name";
        private const string STR_CategoryName = "CategoryName";
        private const string STR_Projects = "Projects";
        private const string STR_Files = "Files";
        private const string STR_Classes = "Classes";
        private const string STR_Members = "Members";
        private const string STR_Namespaces = "Namespaces";
        private const string STR_OrientationKey = "Orientation";
        private const string STR_Landscape = "Landscape";
        private const string STR_ColorsKey = "Colors";
        private const string STR_Highlight = "Highlight";
        private const string STR_Summary = "Summary";
        private const string STR_Member = "Member";
        private const string STR_Line = "Line";
        private const string STR_SeparatorLine = "SeparatorLine";
        private const string STR_Type = "Type";
        private const string STR_Namespace = "Namespace";
        private const string STR_Caution = "Caution";
        private const string STR_Status = "Status";
        private const string STR_Scale = "Scale";
        private const string STR_ExpandCollapseButton = "ExpandCollapseButton";
        private const string STR_File = "File";
        private const string STR_Project = "Project";
        private const string STR_Indicator = "Indicator";
        private const string STR_RowHighlight = "Row Highlight";
        private const string STR_LiveSyncKey = "LiveSync";
        private const string STR_Active = "Active";
        private const string STR_ReferencesOnly = "ReferencesOnly";
        private const string STR_Portrait = "Portrait";
        private const string STR_ExpandCollapsePlusMinusLine = "ExpandCollapsePlusMinusLine";
        private const string STR_Behavior = "Behavior";
        private const string STR_IgnorePrimitives = "IgnorePrimitives";
        private const string STR_SortKey = "Sort";
        private const string STR_Alphabetical = "Alphabetical";
        private const string STR_ByRefCount = "ByRefCount";
        private const string STR_VisualizeReferenceSearch = "VisualizeReferenceSearch";
        private const string STR_Processing = "Processing";
        /// <summary>
        /// Horizontal gap in pixels between a category node's text and its grey summary in
        /// DrawSummary.
        /// </summary>
        private const int INT_SummarySpacing = 10;
        private const int INT_IconSpace = 2;
        /// <summary>
        /// Font size multipliers for the category node fonts, applied to ScaledFontSize; with a 10
        /// pt scaled size a project node is 14.5 pt, a member node 11.5 pt and a summary 8 pt.
        /// </summary>
        private const float FLOAT_ProjectScale = 1.45f;
        private const float FLOAT_SourceFileScale = 1.4f;
        private const float FLOAT_NamespaceScale = 1.35f;
        private const float FLOAT_TypeScale = 1.3f;
        private const float FLOAT_MemberScale = 1.15f;
        private const float FLOAT_SummaryScale = 0.8f;
        /// <summary>
        /// Upper and lower bounds that KeepFontScaleInBounds clamps _FontScale to, despite the INT
        /// prefix they are floats.
        /// </summary>
        private const float INT_MaxFontScale = 101f;
        private const float INT_MinFontScale = 0.1f;
        /// <summary>
        /// Stated opacity for parent icons; the matrix built in
        /// InitializeTransparentImageAttributes uses the literal 0.5 itself.
        /// </summary>
        private const float FLOAT_ParentIconOpacity = 0.5f;
        /// <summary>
        /// Interval of tmrUpdateView in milliseconds while a background parse runs;
        /// events_LanguageElementActivated switches it back to the short one.
        /// </summary>
        private const int INT_TimerUpdateLong = 3000;
        /// <summary>
        /// Normal debounce interval for tmrUpdateView, matching the 400 ms set in
        /// InitializeComponent.
        /// </summary>
        private const int INT_TimerUpdateShort = 400;
        /// <summary>
        /// Side length in pixels of the square node and parent icons; also used to widen the
        /// selection rectangle to the left so it covers the icon.
        /// </summary>
        private const int INT_IconSide = 16;
        /// <summary>
        /// Indices into filterImages shown on btnLiveSyncToggle when live sync is switched on and
        /// off.
        /// </summary>
        private const int INT_GreenLightGo = 26;
        private const int INT_RedLightStop = 27;
        /// <summary>
        /// Action name looked up in the key bindings to build every "press {0}" hint; it must match
        /// the command's registered name, or the no-shortcut texts appear.
        /// </summary>
        private const string STR_ShowReferencesAction = "ShowReferences";
        /// <summary>
        /// Seconds above which a finished search is remembered in _SlowElements and above which the
        /// prompt uses the caution colour instead of the status colour.
        /// </summary>
        private const double DBL_SlowSearchTime = 2.4;
        private const bool DEFAULT_VisualizeReferenceSearch = true;
#endregion

#region Private/Protected Attributes
        /// <summary>
        /// Maps a search location (root namespace full name, plus the signature for members) to the
        /// total seconds its last tracked search took; cleared whenever a solution opens.
        /// </summary>
        private Hashtable _SlowElements = new System.Collections.Hashtable();
	    /// <summary>
	    /// Image index painted in pnlIcon for the element that frames the preview; -1 means nothing
	    /// is drawn and the panel shrinks to 4 pixels.
	    /// </summary>
	    private int _ParentIconIndex = -1;
        private DevExpress.SolriNex.StructuralParser.SourcePoint _LastTextStart; // Used to check whether preview has changed.
	    /// <summary>
	    /// Cell bounds of the selected node, written while cells are painted; the top-layer handler
	    /// draws no outline while it is empty, and scrolling or font changes reset it.
	    /// </summary>
	    private Rectangle _SelectionRect = Rectangle.Empty;
	    /// <summary>
	    /// Image attributes that halve the alpha of icons drawn through DrawTransparentImage;
	    /// created in the Load handler, so icons must not be painted before it runs.
	    /// </summary>
	    private ImageAttributes _TransparentImageAttributes;
        /// <summary>
        /// Base colour of the selection outline; DrawSelectionLines draws it at three alpha levels.
        /// </summary>
        private Color _RowHighlightColor = Color.FromArgb(161, 161, 255);
        private Color _HighlightColor = Color.FromArgb(254, 255, 169); // Pale Yellow
	    private Color _ExpandCollapseButtonLineColor = Color.FromArgb(167, 198, 245);
	    private Color _ExpandCollapsePlusMinusLineColor = Color.FromArgb(104, 152, 224);
        private Color _SummaryColor = Color.FromArgb(159, 189, 235);
	    private Color _ProjectNodeColor = Color.FromArgb(168, 195, 236);	
        private Color _SourceFileColor = Color.FromArgb(159, 189, 235);
        private Color _NamespaceNodeColor = Color.FromArgb(127, 167, 228);
        private Color _TypeColor = Color.FromArgb(95, 145, 221);        // Medium Blue
        private Color _CautionColor = Color.FromArgb(222, 96, 96);      // Pale Red
        private Color _StatusColor = Color.FromArgb(95, 145, 221);      // Medium Blue
	    private Color _DottedLineColor = Color.FromArgb(162, 196, 248);
	    private Color _MemberColor = Color.FromArgb(57, 119, 213);
	    private Color _IndicatorColor = Color.FromArgb(131, 131, 253);		
        private Color _LineColor = Color.FromArgb(205, 221, 245);
        private Color _SeparatorLineColor = Color.FromArgb(221, 232, 249);
	    /// <summary>
	    /// Cache of the last preview text and language; together with _LastTextStart it lets
	    /// ShowReferenceInCodeView move only the emphasis when the same code is previewed again.
	    /// </summary>
	    private string    _LastPreviewCode;
	    private string    _LastLanguageID;
	    /// <summary>
	    /// Share of pnlReferences given to the code preview, a width ratio in landscape and a
	    /// height ratio in portrait; 0.25 of a 700 pixel panel is 175 pixels.
	    /// </summary>
	    private double    _LastSplitterPercentage = 0.25f;
	    /// <summary>
	    /// True while the status label invites a click to run the search; lblMainStatus_Click
	    /// ignores clicks otherwise.
	    /// </summary>
	    private bool _ClickToSeeReferences;
        /// <summary>
        /// Static and true only for the duration of ForceShowReferences; while set,
        /// DisplayReferencesForElement skips the repeat and slow-search shortcuts and UpdateViews
        /// skips the editor focus check.
        /// </summary>
        private static bool _ShowingReferencesByCommand;
        private static bool _Visible;
        /// <summary>
        /// Set by OpenFileForNode just before it selects a name in the editor, so the next
        /// UpdateViews passes the selection check once and then clears the flag.
        /// </summary>
        private bool _JustSelectedReferenceInEditor;
        /// <summary>
        /// Loaded from settings; when true, built-in types are not searched automatically in live
        /// sync mode unless a tracked search time under 1.2 seconds exists for them.
        /// </summary>
        private bool _IgnorePrimitiveTypesInLiveSyncMode;
        private GroupingOption _GroupingOption = GroupingOption.ByLocation;
        /// <summary>
        /// Line readers keyed by source file name, reused across all references in one file;
        /// emptied by ClearBeforeDisplay before each rebuild.
        /// </summary>
        private Hashtable    _FileListHelpers = new Hashtable();
        /// <summary>
        /// Declaration whose references are shown; compared by MatchesLastDeclaration to avoid
        /// repeating a search for the same target.
        /// </summary>
        private DevExpress.SolriNex.StructuralParser.IElement _LastDeclaration;
        /// <summary>
        /// Set by any text change in the editor and cleared after a successful search, so an edit
        /// always forces a fresh search even for the same declaration.
        /// </summary>
        private bool         _CodeWasChangedSinceLastLookup;
        private bool		 _LiveSyncActive;
        /// <summary>
        /// True while LoadSettings runs; SaveSettings, UpdateGroupingView, sorting and the repaint
        /// in InvalidateDisplayElements all return early on it.
        /// </summary>
        private bool         _LoadingSettings;
        /// <summary>
        /// Leaf node last sent to the preview; a repeat request for the same node returns at once.
        /// </summary>
        private TreeListNode _LastNodePreviewed;
        private bool         _ShowClasses = true;
        private bool         _ShowMembers = true;
        private bool         _ShowNamespaceNodes = true;
        /// <summary>
        /// Zero means follow the editor font size; FontSize turns zero into the editor size when
        /// read.
        /// </summary>
        private float        _FontSize;
        /// <summary>
        /// Multiplier applied to FontSize, changed by 1.1 per font button click and clamped to
        /// 0.1..101.
        /// </summary>
        private float        _FontScale;
        /// <summary>
        /// Null or empty means follow the editor font family.
        /// </summary>
        private string       _FontFamilyName;
        private string       _CategoryFontFamilyName;
        /// <summary>
        /// Fonts created on first use by their properties and set back to null by
        /// InvalidateDisplayElements, so a size or family change rebuilds them.
        /// </summary>
        private Font         _EditorFont;
        private Font         _EditorBoldFont;
        private Font         _TypeFont;
        private Font         _SummaryFont;
        private Font         _SourceFileFont;
        private Font         _NamespaceFont;
        private Font         _ProjectFont;
        private Font         _MemberFont;
        /// <summary>
        /// Row heights cached from the matching fonts; zero or less means compute again on the next
        /// read.
        /// </summary>
        private int          _ReferenceLineHeight;
        private int          _NamespaceLineHeight;
        private int          _TypeLineHeight;
        private int          _SourceFileHeight;
        private int          _ProjectNodeHeight;
        private int          _MemberHeight;
        /// <summary>
        /// Width of one space in EditorFont, measured on the first reference paint and reset with
        /// the fonts.
        /// </summary>
        private int          _SpaceWidth;
        private DevExpress.ZenmeRix.PlugInCore.ZenmeRixEvents events;
        /// <summary>
        /// Result of the last search with the declaration itself usually inserted at index 0; null
        /// before any search and after clearing.
        /// </summary>
        private IElementCollection _References;
        /// <summary>
        /// True only while the window is shown; language element activations restart the update
        /// timer only then.
        /// </summary>
        private bool         _SearchOnIdle;
        private bool         _WaitingForSolutionOpen;
        /// <summary>
        /// True between the parser's Started and Finished events; element activations and document
        /// switches are ignored meanwhile.
        /// </summary>
        private bool         _WaitingForBackgroundParse;
        private bool         _ShowProjectNodes;
        private bool         _ShowFiles;
        /// <summary>
        /// Results regrouped per file; a node's FileIndex is an index into this object's file list.
        /// </summary>
        private ReferencesInfo _ReferencesInfo;
        private SortOption   _SortOption;
        private bool         _VisualizeReferenceSearch;

        #endregion

#region Controls
        private DevExpress.ZenmeRix.Controls.XtraTreeList.TreeList tlReferences;
        private DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn trLsReferences;
        /// <summary>
        /// Debounces live sync: each activation restarts it, and only the final tick runs a search.
        /// </summary>
        private System.Windows.Forms.Timer tmrUpdateView;
        /// <summary>
        /// Debounces the code preview after the focused node changes, so quick arrow key moves
        /// preview only the last node.
        /// </summary>
        private System.Windows.Forms.Timer tmrUpdateCodeView;
        /// <summary>
        /// Reapplies the stored splitter share shortly after the window is resized.
        /// </summary>
        private System.Windows.Forms.Timer tmrUpdateSplitter;
        private DevExpress.ZenmeRix.Controls.Utils.ToolTipController tipController;
        private DevExpress.ZenmeRix.Controls.XtraBars.BarManager bars;
        private DevExpress.ZenmeRix.Controls.XtraBars.BarDockControl barDockControlTop;
        private DevExpress.ZenmeRix.Controls.XtraBars.BarDockControl barDockControlBottom;
        private DevExpress.ZenmeRix.Controls.XtraBars.BarDockControl barDockControlLeft;
        private DevExpress.ZenmeRix.Controls.XtraBars.BarDockControl barDockControlRight;
        private DevExpress.ZenmeRix.Controls.XtraBars.Bar bar3;
        private DevExpress.ZenmeRix.Controls.XtraBars.BarStaticItem stcStatus;
        private DevExpress.ZenmeRix.Controls.XtraBars.Bar barStandard;
        private DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem btnShowProjectNodes;
        private DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem btnShowClasses;
        private DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem btnShowFiles;
        private DevExpress.ZenmeRix.Controls.XtraEditors.Repository.RepositoryItemComboBox repositoryItemComboBox1;
        private DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem barButtonItem1;
        private DevExpress.SolriNex.UserControls.CodeView codeView1;
        private DevExpress.ZenmeRix.Controls.XtraBars.BarEditItem CmbSortBy;
        private DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem btnShowMembers;
        private System.Windows.Forms.Panel pnlReferences;
        private System.Windows.Forms.Splitter splitter1;
        private DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem btnLandscape;
        private DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem btnPortrait;
        private DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem btnLiveSyncToggle;
        /// <summary>
        /// Delays the width calculation of the single column until layout has settled.
        /// </summary>
        private System.Windows.Forms.Timer tmrCalculateColumnWidth;
        private DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem btnShowNamespaces;
        private DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem btnFontIncrease;
        private DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem btnFontDecrease;
        private DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem btnRefresh;
        private DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem barButtonItem2;
        private DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem btnReferencesOnly;
        private System.Windows.Forms.ContextMenu mnuTreeList;
        private System.Windows.Forms.MenuItem itmCollapseAll;
        private System.Windows.Forms.MenuItem itmExpandAll;
        private System.Windows.Forms.MenuItem itmCollapseChildren;
        private System.Windows.Forms.MenuItem itmLayout;
        private System.Windows.Forms.MenuItem itmPortrait;
        private System.Windows.Forms.MenuItem itmLandscape;
        private System.Windows.Forms.MenuItem itmReferencesOnly;
        private DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl lblMainStatus;
        private DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem btnSortByReference;
        private DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem btnSortAlphabetically;
        private System.Windows.Forms.Panel pnlCodePreview;
        private DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl lblParentName;
        private System.Windows.Forms.Panel pnlParentInfo;
        private System.Windows.Forms.Panel pnlIcon;
        private DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem btnSnapshot;
        private DevExpress.ZenmeRix.Controls.XtraTab.XtraTabPage xtraTabPage1;
        private DevExpress.ZenmeRix.Controls.XtraTab.XtraTabPage xtraTabPage2;
        private DevExpress.ZenmeRix.Controls.XtraTab.XtraTabControl tbsSnapshots;
        private DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem btnVisualize;
        private System.Windows.Forms.ImageList filterImages;
        private System.Windows.Forms.MenuItem menuItem2;
        private System.Windows.Forms.MenuItem itmReferenceColor;
        private System.ComponentModel.IContainer components;
#endregion

        /// <summary>
        /// InitializeComponent must run first because it creates tlReferences, whose state images
        /// are then taken from the shared source model image list.
        /// </summary>
        public ReferencesWindow()
        {
            InitializeComponent();
            tlReferences.StateImageList = SolriNex.Resources.SourceModelImages;
        }
        public override void InitializePlugIn()
        {
            base.InitializePlugIn();
        }
        public override void FinalizePlugIn()
        {
            base.FinalizePlugIn();
        }
        #region Static Public Methods
        /// <summary>
        /// Shows or hides this tool window through the host's window service, keyed by the GUID in
        /// the class attributes.
        /// </summary>
        public static EnvDTE.Window ShowWindow()
        {
            return SolriNex.ToolWindows.Show(typeof(ReferencesWindow).GUID);
        }
        public static EnvDTE.Window HideWindow()
        {
            return SolriNex.ToolWindows.Hide(typeof(ReferencesWindow).GUID);
        }
        /// <summary>
        /// Returns the control the host created for this window type, cast to this class.
        /// </summary>
        static public ReferencesWindow Instance
        {
            get
            {
                return (ReferencesWindow)SolriNex.ToolWindows.GetPlugInControl(typeof(ReferencesWindow));
            }
        }
        #endregion Static Public Methods

#region Component Designer generated code
        /// <summary>
        /// Builds the controls and wires their handlers; the timers get 400, 160, 250 and 900 ms,
        /// and the tree is set to non-editable, with fixed node heights and no column header, since
        /// node heights and column width are computed here.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ReferencesWindow));
            this.events = new DevExpress.ZenmeRix.PlugInCore.ZenmeRixEvents(this.components);
            this.tlReferences = new DevExpress.ZenmeRix.Controls.XtraTreeList.TreeList();
            this.trLsReferences = new DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn();
            this.mnuTreeList = new System.Windows.Forms.ContextMenu();
            this.itmCollapseAll = new System.Windows.Forms.MenuItem();
            this.itmCollapseChildren = new System.Windows.Forms.MenuItem();
            this.itmExpandAll = new System.Windows.Forms.MenuItem();
            this.menuItem2 = new System.Windows.Forms.MenuItem();
            this.itmReferenceColor = new System.Windows.Forms.MenuItem();
            this.itmLayout = new System.Windows.Forms.MenuItem();
            this.itmPortrait = new System.Windows.Forms.MenuItem();
            this.itmLandscape = new System.Windows.Forms.MenuItem();
            this.itmReferencesOnly = new System.Windows.Forms.MenuItem();
            this.tmrUpdateView = new System.Windows.Forms.Timer(this.components);
            this.tmrUpdateCodeView = new System.Windows.Forms.Timer(this.components);
            this.tmrUpdateSplitter = new System.Windows.Forms.Timer(this.components);
            this.tipController = new DevExpress.ZenmeRix.Controls.Utils.ToolTipController(this.components);
            this.barDockControlTop = new DevExpress.ZenmeRix.Controls.XtraBars.BarDockControl();
            this.barDockControlBottom = new DevExpress.ZenmeRix.Controls.XtraBars.BarDockControl();
            this.barDockControlLeft = new DevExpress.ZenmeRix.Controls.XtraBars.BarDockControl();
            this.barDockControlRight = new DevExpress.ZenmeRix.Controls.XtraBars.BarDockControl();
            this.codeView1 = new DevExpress.SolriNex.UserControls.CodeView();
            this.pnlReferences = new System.Windows.Forms.Panel();
            this.lblMainStatus = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
            this.splitter1 = new System.Windows.Forms.Splitter();
            this.pnlCodePreview = new System.Windows.Forms.Panel();
            this.pnlParentInfo = new System.Windows.Forms.Panel();
            this.lblParentName = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
            this.pnlIcon = new System.Windows.Forms.Panel();
            this.filterImages = new System.Windows.Forms.ImageList(this.components);
            this.bars = new DevExpress.ZenmeRix.Controls.XtraBars.BarManager(this.components);
            this.barStandard = new DevExpress.ZenmeRix.Controls.XtraBars.Bar();
            this.btnRefresh = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
            this.btnLiveSyncToggle = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
            this.btnSnapshot = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
            this.btnSortByReference = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
            this.btnSortAlphabetically = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
            this.CmbSortBy = new DevExpress.ZenmeRix.Controls.XtraBars.BarEditItem();
            this.repositoryItemComboBox1 = new DevExpress.ZenmeRix.Controls.XtraEditors.Repository.RepositoryItemComboBox();
            this.btnShowProjectNodes = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
            this.btnShowFiles = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
            this.btnShowNamespaces = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
            this.btnShowClasses = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
            this.btnShowMembers = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
            this.btnFontIncrease = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
            this.btnFontDecrease = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
            this.btnLandscape = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
            this.btnPortrait = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
            this.btnReferencesOnly = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
            this.btnVisualize = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
            this.bar3 = new DevExpress.ZenmeRix.Controls.XtraBars.Bar();
            this.stcStatus = new DevExpress.ZenmeRix.Controls.XtraBars.BarStaticItem();
            this.barButtonItem1 = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
            this.barButtonItem2 = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
            this.tmrCalculateColumnWidth = new System.Windows.Forms.Timer(this.components);
            this.tbsSnapshots = new DevExpress.ZenmeRix.Controls.XtraTab.XtraTabControl();
            this.xtraTabPage1 = new DevExpress.ZenmeRix.Controls.XtraTab.XtraTabPage();
            this.xtraTabPage2 = new DevExpress.ZenmeRix.Controls.XtraTab.XtraTabPage();
            ((System.ComponentModel.ISupportInitialize)(this.events)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.tlReferences)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.codeView1)).BeginInit();
            this.pnlReferences.SuspendLayout();
            this.pnlCodePreview.SuspendLayout();
            this.pnlParentInfo.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.bars)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemComboBox1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.tbsSnapshots)).BeginInit();
            this.tbsSnapshots.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            // 
            // events
            // 
            this.events.OptionsChanged += new DevExpress.SolriNex.Core.OptionsChangedEventHandler(this.events_OptionsChanged);
            this.events.DocumentActivated += new DevExpress.SolriNex.Core.DocumentEventHandler(this.events_DocumentActivated);
            this.events.AfterClosingSolution += new DevExpress.SolriNex.Core.DefaultHandler(this.events_AfterClosingSolution);
            this.events.EditorFontChanged += new DevExpress.SolriNex.Core.SimpleEventHandler(this.events_EditorFontChanged);
            this.events.TextChanged += new DevExpress.SolriNex.Core.TextChangedEventHandler(this.events_TextChanged);
            // 
            // tlReferences
            // 
            this.tlReferences.BorderStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.Flat;
            this.tlReferences.Columns.AddRange(new DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn[] {
            this.trLsReferences});
            this.tlReferences.ContextMenu = this.mnuTreeList;
            this.tlReferences.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tlReferences.Location = new System.Drawing.Point(0, 0);
            this.tlReferences.Name = "tlReferences";
            this.tlReferences.OptionsBehavior.AutoNodeHeight = false;
            this.tlReferences.OptionsBehavior.Editable = false;
            this.tlReferences.OptionsView.AutoWidth = false;
            this.tlReferences.OptionsView.ShowColumns = false;
            this.tlReferences.OptionsView.ShowVertLines = false;
            this.tlReferences.Size = new System.Drawing.Size(524, 231);
            this.tlReferences.TabIndex = 0;
            this.tlReferences.CustomDrawNodeIndicator += new DevExpress.ZenmeRix.Controls.XtraTreeList.CustomDrawNodeIndicatorEventHandler(this.tlReferences_CustomDrawNodeIndicator);
            this.tlReferences.CalcNodeHeight += new DevExpress.ZenmeRix.Controls.XtraTreeList.CalcNodeHeightEventHandler(this.tlReferences_CalcNodeHeight);
            this.tlReferences.TopVisibleNodeIndexChanged += new System.EventHandler(this.tlReferences_TopVisibleNodeIndexChanged);
            this.tlReferences.CompareNodeValues += new DevExpress.ZenmeRix.Controls.XtraTreeList.CompareNodeValuesEventHandler(this.tlReferences_CompareNodeValues);
            this.tlReferences.CustomDrawNodeCell += new DevExpress.ZenmeRix.Controls.XtraTreeList.CustomDrawNodeCellEventHandler(this.tlReferences_CustomDrawNodeCell);
            this.tlReferences.KeyDown += new System.Windows.Forms.KeyEventHandler(this.tlReferences_KeyDown);
            this.tlReferences.AfterCollapse += new DevExpress.ZenmeRix.Controls.XtraTreeList.NodeEventHandler(this.tlReferences_AfterCollapseOrExpand);
            this.tlReferences.AfterExpand += new DevExpress.ZenmeRix.Controls.XtraTreeList.NodeEventHandler(this.tlReferences_AfterCollapseOrExpand);
            this.tlReferences.FocusedNodeChanged += new DevExpress.ZenmeRix.Controls.XtraTreeList.FocusedNodeChangedEventHandler(this.tlReferences_FocusedNodeChanged);
            this.tlReferences.CustomDrawNodeImages += new DevExpress.ZenmeRix.Controls.XtraTreeList.CustomDrawNodeImagesEventHandler(this.tlReferences_CustomDrawNodeImages);
            this.tlReferences.CustomDrawNodeButton += new DevExpress.ZenmeRix.Controls.XtraTreeList.CustomDrawNodeButtonEventHandler(this.tlReferences_CustomDrawNodeButton);
            this.tlReferences.Enter += new System.EventHandler(this.tlReferences_EnterOrLeave);
            this.tlReferences.CustomDrawEmptyArea += new DevExpress.ZenmeRix.Controls.XtraTreeList.CustomDrawEmptyAreaEventHandler(this.tlReferences_CustomDrawTopLayer);
            this.tlReferences.SizeChanged += new System.EventHandler(this.tlReferences_SizeChanged);
            this.tlReferences.DoubleClick += new System.EventHandler(this.tlReferences_DoubleClick);
            this.tlReferences.Leave += new System.EventHandler(this.tlReferences_EnterOrLeave);
            // 
            // trLsReferences
            // 
            this.trLsReferences.Caption = "Reference";
            this.trLsReferences.FieldName = "Reference";
            this.trLsReferences.Name = "trLsReferences";
            this.trLsReferences.OptionsColumn.AllowMove = false;
            this.trLsReferences.OptionsColumn.AllowMoveToCustomizationForm = false;
            this.trLsReferences.OptionsColumn.AllowSort = false;
            this.trLsReferences.OptionsColumn.ReadOnly = true;
            this.trLsReferences.OptionsColumn.ShowInCustomizationForm = false;
            this.trLsReferences.Visible = true;
            this.trLsReferences.VisibleIndex = 0;
            // 
            // mnuTreeList
            // 
            this.mnuTreeList.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.itmCollapseAll,
            this.itmCollapseChildren,
            this.itmExpandAll,
            this.menuItem2,
            this.itmReferenceColor,
            this.itmLayout});
            this.mnuTreeList.Popup += new System.EventHandler(this.mnuTreeList_Popup);
            // 
            // itmCollapseAll
            // 
            this.itmCollapseAll.Index = 0;
            this.itmCollapseAll.Text = "Collapse All";
            this.itmCollapseAll.Click += new System.EventHandler(this.itmCollapseAll_Click);
            // 
            // itmCollapseChildren
            // 
            this.itmCollapseChildren.Index = 1;
            this.itmCollapseChildren.Text = "Collapse Children";
            this.itmCollapseChildren.Click += new System.EventHandler(this.itmCollapseChildren_Click);
            // 
            // itmExpandAll
            // 
            this.itmExpandAll.Index = 2;
            this.itmExpandAll.Text = "Expand All";
            this.itmExpandAll.Click += new System.EventHandler(this.itmExpandAll_Click);
            // 
            // menuItem2
            // 
            this.menuItem2.Index = 3;
            this.menuItem2.Text = "-";
            // 
            // itmReferenceColor
            // 
            this.itmReferenceColor.Index = 4;
            this.itmReferenceColor.Text = "Reference Highlight Color…";
            this.itmReferenceColor.Click += new System.EventHandler(this.itmReferenceColor_Click);
            // 
            // itmLayout
            // 
            this.itmLayout.Index = 5;
            this.itmLayout.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.itmPortrait,
            this.itmLandscape,
            this.itmReferencesOnly});
            this.itmLayout.Text = "Layout";
            this.itmLayout.Popup += new System.EventHandler(this.itmLayout_Popup);
            // 
            // itmPortrait
            // 
            this.itmPortrait.Index = 0;
            this.itmPortrait.RadioCheck = true;
            this.itmPortrait.Text = "Portrait";
            this.itmPortrait.Click += new System.EventHandler(this.itmPortrait_Click);
            // 
            // itmLandscape
            // 
            this.itmLandscape.Index = 1;
            this.itmLandscape.RadioCheck = true;
            this.itmLandscape.Text = "Landscape";
            this.itmLandscape.Click += new System.EventHandler(this.itmLandscape_Click);
            // 
            // itmReferencesOnly
            // 
            this.itmReferencesOnly.Index = 2;
            this.itmReferencesOnly.RadioCheck = true;
            this.itmReferencesOnly.Text = "References Only";
            this.itmReferencesOnly.Click += new System.EventHandler(this.itmReferencesOnly_Click);
            // 
            // tmrUpdateView
            // 
            this.tmrUpdateView.Interval = 400;
            this.tmrUpdateView.Tick += new System.EventHandler(this.tmrUpdateView_Tick);
            // 
            // tmrUpdateCodeView
            // 
            this.tmrUpdateCodeView.Interval = 160;
            this.tmrUpdateCodeView.Tick += new System.EventHandler(this.tmrUpdateCodeView_Tick);
            // 
            // tmrUpdateSplitter
            // 
            this.tmrUpdateSplitter.Interval = 250;
            this.tmrUpdateSplitter.Tick += new System.EventHandler(this.tmrUpdateSplitter_Tick);
            // 
            // tipController
            // 
            this.tipController.AutoPopDelay = 2500;
            this.tipController.GetActiveObjectInfo += new DevExpress.ZenmeRix.Controls.Utils.ToolTipControllerGetActiveObjectInfoEventHandler(this.tipController_GetActiveObjectInfo);
            this.tipController.BeforeShow += new DevExpress.ZenmeRix.Controls.Utils.ToolTipControllerBeforeShowEventHandler(this.tipController_BeforeShow);
            // 
            // barDockControlTop
            // 
            this.tipController.SetSuperTip(this.barDockControlTop, null);
            // 
            // barDockControlBottom
            // 
            this.tipController.SetSuperTip(this.barDockControlBottom, null);
            // 
            // barDockControlLeft
            // 
            this.tipController.SetSuperTip(this.barDockControlLeft, null);
            // 
            // barDockControlRight
            // 
            this.tipController.SetSuperTip(this.barDockControlRight, null);
            // 
            // codeView1
            // 
            this.codeView1.BorderColor = System.Drawing.Color.Empty;
            this.codeView1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.codeView1.EmphasisRange = ((DevExpress.SolriNex.StructuralParser.SourceRange)(resources.GetObject("codeView1.EmphasisRange")));
            this.codeView1.LanguageID = "CSharp";
            this.codeView1.LeftPixel = 0;
            this.codeView1.Location = new System.Drawing.Point(0, 26);
            this.codeView1.Name = "codeView1";
            this.codeView1.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.codeView1.Size = new System.Drawing.Size(170, 205);
            this.tipController.SetSuperTip(this.codeView1, null);
            this.codeView1.TabIndex = 5;
            this.codeView1.TextChangeEffect = DevExpress.SolriNex.UserControls.TextChangeEffect.Fade;
            this.codeView1.TopLine = 0;
            this.codeView1.TransitionTime = 450;
            this.codeView1.DoubleClick += new System.EventHandler(this.codeView1_DoubleClick);
            // 
            // pnlReferences
            // 
            this.pnlReferences.Controls.Add(this.tlReferences);
            this.pnlReferences.Controls.Add(this.lblMainStatus);
            this.pnlReferences.Controls.Add(this.splitter1);
            this.pnlReferences.Controls.Add(this.pnlCodePreview);
            this.pnlReferences.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlReferences.Location = new System.Drawing.Point(0, 48);
            this.pnlReferences.Name = "pnlReferences";
            this.pnlReferences.Size = new System.Drawing.Size(700, 231);
            this.tipController.SetSuperTip(this.pnlReferences, null);
            this.pnlReferences.TabIndex = 6;
            // 
            // lblMainStatus
            // 
            this.lblMainStatus.Appearance.BackColor = System.Drawing.Color.White;
            this.lblMainStatus.Appearance.Options.UseBackColor = true;
            this.lblMainStatus.Appearance.Options.UseTextOptions = true;
            this.lblMainStatus.Appearance.TextOptions.HAlignment = DevExpress.ZenmeRix.Controls.Utils.HorzAlignment.Center;
            this.lblMainStatus.Appearance.TextOptions.VAlignment = DevExpress.ZenmeRix.Controls.Utils.VertAlignment.Center;
            this.lblMainStatus.Appearance.TextOptions.WordWrap = DevExpress.ZenmeRix.Controls.Utils.WordWrap.NoWrap;
            this.lblMainStatus.BorderStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.Flat;
            this.lblMainStatus.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblMainStatus.LineLocation = DevExpress.ZenmeRix.Controls.XtraEditors.LineLocation.Bottom;
            this.lblMainStatus.Location = new System.Drawing.Point(0, 0);
            this.lblMainStatus.Name = "lblMainStatus";
            this.lblMainStatus.Size = new System.Drawing.Size(124, 17);
            this.lblMainStatus.TabIndex = 7;
            this.lblMainStatus.Text = "(no references available)";
            this.lblMainStatus.Visible = false;
            this.lblMainStatus.Click += new System.EventHandler(this.lblMainStatus_Click);
            // 
            // splitter1
            // 
            this.splitter1.Dock = System.Windows.Forms.DockStyle.Right;
            this.splitter1.Location = new System.Drawing.Point(524, 0);
            this.splitter1.Name = "splitter1";
            this.splitter1.Size = new System.Drawing.Size(6, 231);
            this.tipController.SetSuperTip(this.splitter1, null);
            this.splitter1.TabIndex = 8;
            this.splitter1.TabStop = false;
            this.splitter1.SplitterMoved += new System.Windows.Forms.SplitterEventHandler(this.splitter1_SplitterMoved);
            // 
            // pnlCodePreview
            // 
            this.pnlCodePreview.Controls.Add(this.codeView1);
            this.pnlCodePreview.Controls.Add(this.pnlParentInfo);
            this.pnlCodePreview.Dock = System.Windows.Forms.DockStyle.Right;
            this.pnlCodePreview.Location = new System.Drawing.Point(530, 0);
            this.pnlCodePreview.Name = "pnlCodePreview";
            this.pnlCodePreview.Size = new System.Drawing.Size(170, 231);
            this.tipController.SetSuperTip(this.pnlCodePreview, null);
            this.pnlCodePreview.TabIndex = 9;
            // 
            // pnlParentInfo
            // 
            this.pnlParentInfo.Controls.Add(this.lblParentName);
            this.pnlParentInfo.Controls.Add(this.pnlIcon);
            this.pnlParentInfo.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlParentInfo.Location = new System.Drawing.Point(0, 0);
            this.pnlParentInfo.Name = "pnlParentInfo";
            this.pnlParentInfo.Size = new System.Drawing.Size(170, 26);
            this.tipController.SetSuperTip(this.pnlParentInfo, null);
            this.pnlParentInfo.TabIndex = 6;
            // 
            // lblParentName
            // 
            this.lblParentName.Appearance.BackColor = System.Drawing.SystemColors.InactiveCaption;
            this.lblParentName.Appearance.Font = new System.Drawing.Font("Arial", 13.5F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblParentName.Appearance.ForeColor = System.Drawing.SystemColors.InactiveCaptionText;
            this.lblParentName.Appearance.Options.UseBackColor = true;
            this.lblParentName.Appearance.Options.UseFont = true;
            this.lblParentName.Appearance.Options.UseForeColor = true;
            this.lblParentName.Appearance.Options.UseTextOptions = true;
            this.lblParentName.Appearance.TextOptions.HAlignment = DevExpress.ZenmeRix.Controls.Utils.HorzAlignment.Near;
            this.lblParentName.Appearance.TextOptions.Trimming = DevExpress.ZenmeRix.Controls.Utils.Trimming.EllipsisCharacter;
            this.lblParentName.Appearance.TextOptions.VAlignment = DevExpress.ZenmeRix.Controls.Utils.VertAlignment.Center;
            this.lblParentName.Appearance.TextOptions.WordWrap = DevExpress.ZenmeRix.Controls.Utils.WordWrap.Wrap;
            this.lblParentName.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblParentName.Location = new System.Drawing.Point(20, 0);
            this.lblParentName.Name = "lblParentName";
            this.lblParentName.Size = new System.Drawing.Size(159, 21);
            this.lblParentName.TabIndex = 0;
            this.lblParentName.Text = "Class name {(My)}";
            // 
            // pnlIcon
            // 
            this.pnlIcon.BackColor = System.Drawing.SystemColors.InactiveCaption;
            this.pnlIcon.Dock = System.Windows.Forms.DockStyle.Left;
            this.pnlIcon.Location = new System.Drawing.Point(0, 0);
            this.pnlIcon.Name = "pnlIcon";
            this.pnlIcon.Size = new System.Drawing.Size(20, 26);
            this.tipController.SetSuperTip(this.pnlIcon, null);
            this.pnlIcon.TabIndex = 0;
            this.pnlIcon.Paint += new System.Windows.Forms.PaintEventHandler(this.pnlIcon_Paint);
            // 
            // filterImages
            // 
            this.filterImages.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("filterImages.ImageStream")));
            this.filterImages.TransparentColor = System.Drawing.Color.Lime;
            this.filterImages.Images.SetKeyName(0, "");
            this.filterImages.Images.SetKeyName(1, "");
            this.filterImages.Images.SetKeyName(2, "");
            this.filterImages.Images.SetKeyName(3, "");
            this.filterImages.Images.SetKeyName(4, "");
            this.filterImages.Images.SetKeyName(5, "");
            this.filterImages.Images.SetKeyName(6, "");
            this.filterImages.Images.SetKeyName(7, "");
            this.filterImages.Images.SetKeyName(8, "");
            this.filterImages.Images.SetKeyName(9, "");
            this.filterImages.Images.SetKeyName(10, "");
            this.filterImages.Images.SetKeyName(11, "");
            this.filterImages.Images.SetKeyName(12, "");
            this.filterImages.Images.SetKeyName(13, "");
            this.filterImages.Images.SetKeyName(14, "");
            this.filterImages.Images.SetKeyName(15, "");
            this.filterImages.Images.SetKeyName(16, "");
            this.filterImages.Images.SetKeyName(17, "");
            this.filterImages.Images.SetKeyName(18, "");
            this.filterImages.Images.SetKeyName(19, "");
            this.filterImages.Images.SetKeyName(20, "");
            this.filterImages.Images.SetKeyName(21, "");
            this.filterImages.Images.SetKeyName(22, "");
            this.filterImages.Images.SetKeyName(23, "");
            this.filterImages.Images.SetKeyName(24, "");
            this.filterImages.Images.SetKeyName(25, "");
            this.filterImages.Images.SetKeyName(26, "");
            this.filterImages.Images.SetKeyName(27, "");
            this.filterImages.Images.SetKeyName(28, "");
            this.filterImages.Images.SetKeyName(29, "");
            this.filterImages.Images.SetKeyName(30, "");
            this.filterImages.Images.SetKeyName(31, "");
            this.filterImages.Images.SetKeyName(32, "");
            this.filterImages.Images.SetKeyName(33, "");
            this.filterImages.Images.SetKeyName(34, "");
            this.filterImages.Images.SetKeyName(35, "");
            // 
            // bars
            // 
            this.bars.Bars.AddRange(new DevExpress.ZenmeRix.Controls.XtraBars.Bar[] {
            this.barStandard,
            this.bar3});
            this.bars.DockControls.Add(this.barDockControlTop);
            this.bars.DockControls.Add(this.barDockControlBottom);
            this.bars.DockControls.Add(this.barDockControlLeft);
            this.bars.DockControls.Add(this.barDockControlRight);
            this.bars.Form = this;
            this.bars.Images = this.filterImages;
            this.bars.Items.AddRange(new DevExpress.ZenmeRix.Controls.XtraBars.BarItem[] {
            this.stcStatus,
            this.btnShowProjectNodes,
            this.btnShowClasses,
            this.btnShowFiles,
            this.CmbSortBy,
            this.barButtonItem1,
            this.btnReferencesOnly,
            this.btnShowMembers,
            this.btnLandscape,
            this.btnPortrait,
            this.btnLiveSyncToggle,
            this.btnShowNamespaces,
            this.btnFontIncrease,
            this.btnFontDecrease,
            this.btnRefresh,
            this.barButtonItem2,
            this.btnSortByReference,
            this.btnSortAlphabetically,
            this.btnSnapshot,
            this.btnVisualize});
            this.bars.MaxItemId = 22;
            this.bars.RepositoryItems.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Repository.RepositoryItem[] {
            this.repositoryItemComboBox1});
            this.bars.StatusBar = this.bar3;
            // 
            // barStandard
            // 
            this.barStandard.BarName = "Standard";
            this.barStandard.CanDockStyle = ((DevExpress.ZenmeRix.Controls.XtraBars.BarCanDockStyle)((DevExpress.ZenmeRix.Controls.XtraBars.BarCanDockStyle.Top | DevExpress.ZenmeRix.Controls.XtraBars.BarCanDockStyle.Bottom)));
            this.barStandard.DockCol = 0;
            this.barStandard.DockRow = 0;
            this.barStandard.DockStyle = DevExpress.ZenmeRix.Controls.XtraBars.BarDockStyle.Top;
            this.barStandard.LinksPersistInfo.AddRange(new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo[] {
            new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.btnRefresh),
            new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.btnLiveSyncToggle),
            new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.btnSnapshot),
            new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.btnSortByReference, true),
            new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.btnSortAlphabetically),
            new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(DevExpress.ZenmeRix.Controls.XtraBars.BarLinkUserDefines.Width, this.CmbSortBy, "", true, true, true, 116),
            new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.btnShowProjectNodes, true),
            new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.btnShowFiles),
            new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.btnShowNamespaces),
            new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.btnShowClasses),
            new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.btnShowMembers),
            new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.btnFontIncrease, true),
            new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.btnFontDecrease),
            new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.btnLandscape, true),
            new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.btnPortrait),
            new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.btnReferencesOnly),
            new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.btnVisualize, true)});
            this.barStandard.OptionsBar.AllowQuickCustomization = false;
            this.barStandard.OptionsBar.DisableClose = true;
            this.barStandard.OptionsBar.DrawDragBorder = false;
            this.barStandard.OptionsBar.UseWholeRow = true;
            this.barStandard.Text = "Standard";
            // 
            // btnRefresh
            // 
            this.btnRefresh.Id = 15;
            this.btnRefresh.ImageIndex = 30;
            this.btnRefresh.Name = "btnRefresh";
            this.btnRefresh.ItemClick += new DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventHandler(this.btnRefresh_ItemClick);
            // 
            // btnLiveSyncToggle
            // 
            this.btnLiveSyncToggle.Caption = "On Command";
            this.btnLiveSyncToggle.Hint = "Toggles between live sync (always showing active references) and command-driven mode.";
            this.btnLiveSyncToggle.Id = 11;
            this.btnLiveSyncToggle.ImageIndex = 27;
            this.btnLiveSyncToggle.Name = "btnLiveSyncToggle";
            this.btnLiveSyncToggle.PaintStyle = DevExpress.ZenmeRix.Controls.XtraBars.BarItemPaintStyle.CaptionGlyph;
            this.btnLiveSyncToggle.ItemClick += new DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventHandler(this.btnLiveSyncToggle_ItemClick);
            // 
            // btnSnapshot
            // 
            this.btnSnapshot.Hint = "Take a snapshot of these results";
            this.btnSnapshot.Id = 19;
            this.btnSnapshot.ImageIndex = 34;
            this.btnSnapshot.Name = "btnSnapshot";
            this.btnSnapshot.Visibility = DevExpress.ZenmeRix.Controls.XtraBars.BarItemVisibility.Never;
            this.btnSnapshot.ItemClick += new DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventHandler(this.btnSnapshot_ItemClick);
            // 
            // btnSortByReference
            // 
            this.btnSortByReference.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraBars.BarButtonStyle.Check;
            this.btnSortByReference.Hint = "Sort by reference count";
            this.btnSortByReference.Id = 17;
            this.btnSortByReference.ImageIndex = 32;
            this.btnSortByReference.Name = "btnSortByReference";
            this.btnSortByReference.DownChanged += new DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventHandler(this.btnSortOptionChanged);
            // 
            // btnSortAlphabetically
            // 
            this.btnSortAlphabetically.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraBars.BarButtonStyle.Check;
            this.btnSortAlphabetically.Down = true;
            this.btnSortAlphabetically.Hint = "Sort alphabetically";
            this.btnSortAlphabetically.Id = 18;
            this.btnSortAlphabetically.ImageIndex = 33;
            this.btnSortAlphabetically.Name = "btnSortAlphabetically";
            this.btnSortAlphabetically.DownChanged += new DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventHandler(this.btnSortOptionChanged);
            // 
            // CmbSortBy
            // 
            this.CmbSortBy.Edit = this.repositoryItemComboBox1;
            this.CmbSortBy.EditValue = "Group by Location";
            this.CmbSortBy.Id = 5;
            this.CmbSortBy.Name = "CmbSortBy";
            this.CmbSortBy.Visibility = DevExpress.ZenmeRix.Controls.XtraBars.BarItemVisibility.Never;
            this.CmbSortBy.EditValueChanged += new System.EventHandler(this.CmbSortBy_EditValueChanged);
            // 
            // repositoryItemComboBox1
            // 
            this.repositoryItemComboBox1.AutoHeight = false;
            this.repositoryItemComboBox1.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
            new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton(DevExpress.ZenmeRix.Controls.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.repositoryItemComboBox1.Items.AddRange(new object[] {
            "Group by Usage",
            "Group by Location"});
            this.repositoryItemComboBox1.Name = "repositoryItemComboBox1";
            this.repositoryItemComboBox1.TextEditStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.TextEditStyles.HideTextEditor;
            // 
            // btnShowProjectNodes
            // 
            this.btnShowProjectNodes.AllowAllUp = true;
            this.btnShowProjectNodes.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraBars.BarButtonStyle.Check;
            this.btnShowProjectNodes.Hint = "Show parenting project nodes";
            this.btnShowProjectNodes.Id = 1;
            this.btnShowProjectNodes.ImageIndex = 22;
            this.btnShowProjectNodes.Name = "btnShowProjectNodes";
            this.btnShowProjectNodes.DownChanged += new DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventHandler(this.btnShowProjectNodes_DownChanged);
            // 
            // btnShowFiles
            // 
            this.btnShowFiles.AllowAllUp = true;
            this.btnShowFiles.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraBars.BarButtonStyle.Check;
            this.btnShowFiles.Hint = "Show parenting file nodes";
            this.btnShowFiles.Id = 3;
            this.btnShowFiles.ImageIndex = 20;
            this.btnShowFiles.Name = "btnShowFiles";
            this.btnShowFiles.DownChanged += new DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventHandler(this.btnShowFiles_DownChanged);
            // 
            // btnShowNamespaces
            // 
            this.btnShowNamespaces.AllowAllUp = true;
            this.btnShowNamespaces.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraBars.BarButtonStyle.Check;
            this.btnShowNamespaces.Down = true;
            this.btnShowNamespaces.Hint = "Show parenting namespace nodes";
            this.btnShowNamespaces.Id = 12;
            this.btnShowNamespaces.ImageIndex = 1;
            this.btnShowNamespaces.Name = "btnShowNamespaces";
            this.btnShowNamespaces.DownChanged += new DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventHandler(this.btnShowNamespaces_DownChanged);
            // 
            // btnShowClasses
            // 
            this.btnShowClasses.AllowAllUp = true;
            this.btnShowClasses.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraBars.BarButtonStyle.Check;
            this.btnShowClasses.Down = true;
            this.btnShowClasses.Hint = "Show parenting class nodes";
            this.btnShowClasses.Id = 2;
            this.btnShowClasses.ImageIndex = 3;
            this.btnShowClasses.Name = "btnShowClasses";
            this.btnShowClasses.DownChanged += new DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventHandler(this.btnShowClasses_DownChanged);
            // 
            // btnShowMembers
            // 
            this.btnShowMembers.AllowAllUp = true;
            this.btnShowMembers.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraBars.BarButtonStyle.Check;
            this.btnShowMembers.Down = true;
            this.btnShowMembers.Hint = "Show parenting member nodes";
            this.btnShowMembers.Id = 8;
            this.btnShowMembers.ImageIndex = 7;
            this.btnShowMembers.Name = "btnShowMembers";
            this.btnShowMembers.DownChanged += new DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventHandler(this.btnShowMembers_DownChanged);
            // 
            // btnFontIncrease
            // 
            this.btnFontIncrease.Id = 13;
            this.btnFontIncrease.ImageIndex = 29;
            this.btnFontIncrease.Name = "btnFontIncrease";
            this.btnFontIncrease.ItemClick += new DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventHandler(this.btnFontIncrease_ItemClick);
            // 
            // btnFontDecrease
            // 
            this.btnFontDecrease.Id = 14;
            this.btnFontDecrease.ImageIndex = 28;
            this.btnFontDecrease.Name = "btnFontDecrease";
            this.btnFontDecrease.ItemClick += new DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventHandler(this.btnFontDecrease_ItemClick);
            // 
            // btnLandscape
            // 
            this.btnLandscape.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraBars.BarButtonStyle.Check;
            this.btnLandscape.Down = true;
            this.btnLandscape.Hint = "Landscape layout (code preview on right)";
            this.btnLandscape.Id = 9;
            this.btnLandscape.ImageIndex = 24;
            this.btnLandscape.Name = "btnLandscape";
            this.btnLandscape.DownChanged += new DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventHandler(this.OrientationButton_DownChanged);
            // 
            // btnPortrait
            // 
            this.btnPortrait.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraBars.BarButtonStyle.Check;
            this.btnPortrait.Hint = "Portrait layout (code preview below)";
            this.btnPortrait.Id = 10;
            this.btnPortrait.ImageIndex = 25;
            this.btnPortrait.Name = "btnPortrait";
            this.btnPortrait.DownChanged += new DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventHandler(this.OrientationButton_DownChanged);
            // 
            // btnReferencesOnly
            // 
            this.btnReferencesOnly.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraBars.BarButtonStyle.Check;
            this.btnReferencesOnly.Hint = "References only (no code preview)";
            this.btnReferencesOnly.Id = 7;
            this.btnReferencesOnly.ImageIndex = 31;
            this.btnReferencesOnly.Name = "btnReferencesOnly";
            this.btnReferencesOnly.DownChanged += new DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventHandler(this.OrientationButton_DownChanged);
            // 
            // btnVisualize
            // 
            this.btnVisualize.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraBars.BarButtonStyle.Check;
            this.btnVisualize.Caption = "Visualize";
            this.btnVisualize.Down = true;
            this.btnVisualize.Hint = "Visualize references search";
            this.btnVisualize.Id = 21;
            this.btnVisualize.ImageIndex = 35;
            this.btnVisualize.Name = "btnVisualize";
            this.btnVisualize.DownChanged += new DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventHandler(this.btnVisualize_DownChanged);
            // 
            // bar3
            // 
            this.bar3.BarName = "Custom 4";
            this.bar3.CanDockStyle = DevExpress.ZenmeRix.Controls.XtraBars.BarCanDockStyle.Bottom;
            this.bar3.DockCol = 0;
            this.bar3.DockRow = 0;
            this.bar3.DockStyle = DevExpress.ZenmeRix.Controls.XtraBars.BarDockStyle.Bottom;
            this.bar3.LinksPersistInfo.AddRange(new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo[] {
            new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.stcStatus)});
            this.bar3.OptionsBar.AllowQuickCustomization = false;
            this.bar3.OptionsBar.DrawDragBorder = false;
            this.bar3.OptionsBar.UseWholeRow = true;
            this.bar3.Text = "Custom 4";
            // 
            // stcStatus
            // 
            this.stcStatus.AutoSize = DevExpress.ZenmeRix.Controls.XtraBars.BarStaticItemSize.Spring;
            this.stcStatus.Id = 0;
            this.stcStatus.Name = "stcStatus";
            this.stcStatus.TextAlignment = System.Drawing.StringAlignment.Near;
            this.stcStatus.Width = 32;
            // 
            // barButtonItem1
            // 
            this.barButtonItem1.Caption = "btnShowMembers";
            this.barButtonItem1.Id = 6;
            this.barButtonItem1.Name = "barButtonItem1";
            // 
            // barButtonItem2
            // 
            this.barButtonItem2.Caption = "barButtonItem2";
            this.barButtonItem2.Id = 16;
            this.barButtonItem2.Name = "barButtonItem2";
            // 
            // tmrCalculateColumnWidth
            // 
            this.tmrCalculateColumnWidth.Interval = 900;
            this.tmrCalculateColumnWidth.Tick += new System.EventHandler(this.tmrCalculateColumnWidth_Tick);
            // 
            // tbsSnapshots
            // 
            this.tbsSnapshots.Dock = System.Windows.Forms.DockStyle.Top;
            this.tbsSnapshots.HeaderButtons = ((DevExpress.ZenmeRix.Controls.XtraTab.TabButtons)((DevExpress.ZenmeRix.Controls.XtraTab.TabButtons.Close | DevExpress.ZenmeRix.Controls.XtraTab.TabButtons.Default)));
            this.tbsSnapshots.Location = new System.Drawing.Point(0, 26);
            this.tbsSnapshots.Name = "tbsSnapshots";
            this.tbsSnapshots.SelectedTabPage = this.xtraTabPage1;
            this.tbsSnapshots.Size = new System.Drawing.Size(700, 22);
            this.tbsSnapshots.TabIndex = 7;
            this.tbsSnapshots.TabPages.AddRange(new DevExpress.ZenmeRix.Controls.XtraTab.XtraTabPage[] {
            this.xtraTabPage1,
            this.xtraTabPage2});
            this.tbsSnapshots.Visible = false;
            this.tbsSnapshots.CloseButtonClick += new System.EventHandler(this.tbsSnapshots_CloseButtonClick);
            // 
            // xtraTabPage1
            // 
            this.xtraTabPage1.Name = "xtraTabPage1";
            this.xtraTabPage1.Size = new System.Drawing.Size(691, 0);
            this.xtraTabPage1.Text = "xtraTabPage1";
            // 
            // xtraTabPage2
            // 
            this.xtraTabPage2.Name = "xtraTabPage2";
            this.xtraTabPage2.Size = new System.Drawing.Size(691, 0);
            this.xtraTabPage2.Text = "xtraTabPage2";
            // 
            // ReferencesWindow
            // 
            this.Controls.Add(this.pnlReferences);
            this.Controls.Add(this.tbsSnapshots);
            this.Controls.Add(this.barDockControlLeft);
            this.Controls.Add(this.barDockControlRight);
            this.Controls.Add(this.barDockControlBottom);
            this.Controls.Add(this.barDockControlTop);
            this.Image = ((System.Drawing.Bitmap)(resources.GetObject("$this.Image")));
            this.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(254)))), ((int)(((byte)(0)))));
            this.Name = "ReferencesWindow";
            this.Size = new System.Drawing.Size(700, 304);
            this.tipController.SetSuperTip(this, null);
            this.Load += new System.EventHandler(this.ReferencesWindow_Load);
            this.WindowHide += new System.EventHandler(this.ReferencesWindow_WindowHide);
            this.WindowShow += new System.EventHandler(this.ReferencesWindow_WindowShow);
            this.Resize += new System.EventHandler(this.ReferencesWindow_Resize);
            ((System.ComponentModel.ISupportInitialize)(this.events)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.tlReferences)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.codeView1)).EndInit();
            this.pnlReferences.ResumeLayout(false);
            this.pnlReferences.PerformLayout();
            this.pnlCodePreview.ResumeLayout(false);
            this.pnlParentInfo.ResumeLayout(false);
            this.pnlParentInfo.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.bars)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemComboBox1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.tbsSnapshots)).EndInit();
            this.tbsSnapshots.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);
        }
        /// <summary>
        /// Disposes the timers, event hub, image list, bar manager and tool tip controller that
        /// were added to the components container.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
#endregion

#region Event Callbacks

        /// <summary>
        /// Runs for each activated language element in live sync mode; it does nothing during a
        /// background parse, drops the long parse interval back to the short one, and restarts the
        /// debounce timer only while the window is shown.
        /// </summary>
        private void events_LanguageElementActivated(LanguageElementActivatedEventArgs ea)
        {
            if (_WaitingForBackgroundParse)
                return;

            if (tmrUpdateView.Interval == ReferencesWindow.INT_TimerUpdateLong)
                tmrUpdateView.Interval = INT_TimerUpdateShort;

            if (_SearchOnIdle)
                ResetUpdateViewTimer();
        }
        /// <summary>
        /// Returns true when there is no selection, no active element, or a selection exactly
        /// covering the active element's name; any other selection returns false, which stops an
        /// update.
        /// </summary>
        private bool IdentifierSelected(TextView activeView)
        {
            TextViewSelection selection = activeView.Selection;

            if (selection == null)
                return true;

            if (!selection.Exists)
                return true;

            LanguageElement currentNode = SolriNex.Source.CodeActive;

            if (currentNode == null)
                return true;

            if (selection.Range == currentNode.NameRange)
                return true;

            return false;
        }
        private string GetPreviewCode(LineReaderBase lineReader, int startLine, int endLine)
        {
            if (lineReader == null)
                return string.Empty;

            string text = lineReader.GetLines(startLine, endLine);

            if (startLine > 1)
                text = Environment.NewLine + text + Environment.NewLine;
            else
                text = text + Environment.NewLine;

            return text;
        }
        /// <summary>
        /// Prefers the full declaration block of a parsed element, falls back to the element's
        /// first range, and returns an empty range when it has none.
        /// </summary>
        private TextRange GetTextRange(IElement element)
        {
            LanguageElement linguistic = element.ToLanguageElement();

            if (linguistic != null)
                return (TextRange)linguistic.GetFullBlockRange(BlockElements.Declaration);
            else if (element.Ranges.Count > 0)
                return element.Ranges[0];
            else
                return (TextRange)SourceRange.Empty;
        }
        /// <summary>
        /// The preview and splitter stay hidden in references-only layout even when shouldShow is
        /// true; when shown, the stored splitter share is reapplied and the focused node is
        /// previewed.
        /// </summary>
        private void ShowCodeView(bool shouldShow)
        {
            bool shouldShowCodeView = shouldShow && !btnReferencesOnly.Down;

            pnlCodePreview.Visible = shouldShowCodeView;
            splitter1.Visible = shouldShowCodeView;

            if (!shouldShowCodeView)
                return;

            SplitterPercentage = _LastSplitterPercentage;
            ShowReferenceInCodeView(tlReferences.FocusedNode);
        }
        /// <summary>
        /// Any node is first reduced to its deepest first descendant, so focusing a category node
        /// previews its first reference.
        /// </summary>
        private void ShowReferenceInCodeView(TreeListNode node)
        {
            if (node == null)
            {
                ClearCodeView();
                return;
            }

            TreeListNode referenceNode = GetReferenceNode(node);

            if (_LastNodePreviewed == referenceNode)
                return;

            _LastNodePreviewed = referenceNode;

            NodeInfo nodeInfo = GetNodeInfo(referenceNode);
            
            if (nodeInfo == null)
                return;

            ShowReferenceInCodeView(nodeInfo);
        }
        /// <summary>
        /// Shows the code that encloses a reference, emphasising the reference's name range, and
        /// fills in the parent name label and icon; does nothing in references-only layout.
        /// </summary>
        public void ShowReferenceInCodeView(NodeInfo nodeInfo)
        {
            if (btnReferencesOnly.Down)
                return;

            if (nodeInfo == null)
                return;

            IElement referenceElement = nodeInfo.Element;

            if (referenceElement == null)
                return;

            LanguageElement linguistic = referenceElement.ToLanguageElement();
            SourceRange referenceRange = SourceRange.Empty;
            
            if (linguistic != null)
                referenceRange = linguistic.NameRange;

            // If we couldn't get a name range from the language elemnet, try referenceElement.Ranges.
            if (referenceRange == SourceRange.Empty)
                referenceRange = GetTextRange(referenceElement).ToSourceRange();

            // Climbs from the reference to the nearest enclosing block, class, declaration, local
            // declaration, method or statement; the climb also stops at the root or just below a
            // project element.
            IElement previewRoot = linguistic ?? referenceElement;

            while (true)
            {
                if (previewRoot.ElementType == LanguageElementType.Block ||
                     previewRoot.ElementType == LanguageElementType.Class ||
                     previewRoot.ElementType == LanguageElementType.Declaration ||
                     previewRoot.ElementType == LanguageElementType.LocalVariableDeclaration ||
                     previewRoot.ElementType == LanguageElementType.Method ||
                     previewRoot.ElementType == LanguageElementType.Statement)
                {       
                    IElement parent = previewRoot.Parent;

                    // A block whose parent is a method is replaced by that method so the preview
                    // begins with the method signature.
                    if (previewRoot.ElementType == LanguageElementType.Block && 
                            parent != null && parent.ElementType == LanguageElementType.Method)
                    {
                        previewRoot = parent;
                    }

                    break;
                }

                if (previewRoot.Parent == null)
                    break;

                if (previewRoot.Parent is IProjectElement)
                    break;

                previewRoot = previewRoot.Parent;
            }

            if (previewRoot == null)
                previewRoot = referenceElement;

            TextRange previewRange = GetTextRange(previewRoot);
            int previewRangeLineCount = previewRange.LineCount;

            int startLine = previewRange.Start.Line;
            int endLine = startLine + previewRangeLineCount - 1;

            // The file comes from the node's FileIndex, not from the element, so it matches the
            // grouping built in DisplayReferences.
            SourceFile file = _ReferencesInfo.GetFile(nodeInfo.FileIndex);

            if (file == null)
                return;

            string text = GetPreviewCode(GetLineReader(file), startLine, endLine);
            int previewStartLine = startLine - 1;

            if (previewStartLine < 1)
                previewStartLine = 1;

            DevExpress.SolriNex.StructuralParser.SourcePoint textStart = new DevExpress.SolriNex.StructuralParser.SourcePoint(previewStartLine, 1);

            // BeginViewAdjust and EndViewAdjust bracket the update; the finally block keeps them
            // paired even if showing the code throws.
            codeView1.BeginViewAdjust();

            try
            {
                // If nothing has changed, don't repaint the preview.
                if (_LastTextStart == textStart && 
                    _LastPreviewCode == text && 
                    _LastLanguageID == nodeInfo.LanguageID)
                {
                    // Same code as last time: only the emphasis moves, and the previous emphasis
                    // range is passed along when scrolling the new one into view.
                    DevExpress.SolriNex.StructuralParser.SourceRange oldEmphasis = codeView1.EmphasisRange;
                    codeView1.EmphasisRange = referenceRange;
                    codeView1.MakeSureEmphasisIsVisible(oldEmphasis);
                }
                else
                {
                    // Prepare for possible painting next time.
                    _LastTextStart = textStart;
                    _LastPreviewCode = text;
                    _LastLanguageID = nodeInfo.LanguageID;

                    codeView1.ShowCode(textStart, text, nodeInfo.LanguageID, referenceRange);
                    codeView1.MakeSureEmphasisIsVisible();
                }
            }
            finally
            {
                codeView1.EndViewAdjust();
            }

            lblParentName.Text = previewRoot.Name;
            lblParentName.ToolTip = previewRoot.RootNamespaceFullName;

            _ParentIconIndex = previewRoot.ImageIndex;

            // 4 pixels leave a thin coloured edge when there is no icon; otherwise the panel is
            // the icon side plus 6 pixels of padding.
            if (_ParentIconIndex == -1)
                pnlIcon.Width = 4;
            else
                pnlIcon.Width = ReferencesWindow.INT_IconSide + 6;

            pnlIcon.Invalidate();
        }
        /// <summary>
        /// Both the newly focused and the previously focused reference cells are invalidated
        /// because the selection outline is drawn around them; the preview update is deferred
        /// through its timer.
        /// </summary>
        void tlReferences_FocusedNodeChanged(object sender, FocusedNodeChangedEventArgs e)
        {
            InvalidateChildNode(e.Node);
            InvalidateChildNode(e.OldNode);

            ResetUpdateCodeViewTimer();
        }

#endregion

#region Color Properties
        /// <summary>
        /// Reapplies the background colour and the dotted tree line colour; called after settings
        /// load and after editor font changes.
        /// </summary>
        private void ColorsChanged()
        {
            SetBackColor();
            tlReferences.Appearance.TreeLine.BackColor = _DottedLineColor;
        }
        /// <summary>
        /// The setter also pushes the colour to the tree's horizontal lines, which is why
        /// LoadSettings assigns this property rather than the field.
        /// </summary>
        private Color LineColor
        {
            get
            {
                return _LineColor;
            }
            set
            {
                _LineColor = value;
                tlReferences.Appearance.HorzLine.BackColor = _LineColor;
            }
        }
        /// <summary>
        /// Uses the editor background colour for the panels and the tree, keeping the splitter in
        /// the system control colour.
        /// </summary>
        private void SetBackColor()
        {
            Color backColor = DevExpress.SolriNex.Core.SolriNex.VSSettings.BackgroundColor;
            lblMainStatus.BackColor = backColor;
            pnlReferences.BackColor = backColor;
            splitter1.BackColor = SystemColors.Control;
            SetTreeListBackColor(backColor);
        }
        /// <summary>
        /// Selected and focused rows get the plain background too, because selection is shown by
        /// the custom outline and indicator rather than by a row fill.
        /// </summary>
        private void SetTreeListBackColor(Color backColor)
        {
            tlReferences.BackColor = backColor;
            TreeListAppearanceCollection appearance = tlReferences.Appearance;

            appearance.Empty.BackColor = backColor;
            appearance.Row.BackColor = backColor;
            appearance.SelectedRow.BackColor = backColor;
            appearance.FocusedCell.BackColor = backColor;
            appearance.FocusedRow.BackColor = backColor;
        }
#endregion

#region Display support
        private ReferencesInfo CollectReferences(IElementCollection references)
        {
            ReferencesInfo referencesInfo = new ReferencesInfo();
            referencesInfo.AddReferences(references);
            return referencesInfo;
        }
        /// <summary>
        /// Prefers a text buffer for the file when one is found and otherwise reads from the file
        /// itself; a null file gives a null reader.
        /// </summary>
        private LineReaderBase CreateLineTextHelper(SourceFile file)
        {
            if (file == null)
                return null;

            ITextBuffer textBuffer = GetTextBuffer(file);

            if (textBuffer != null)
                return new TextBufferLineReader(textBuffer);

            return new FileLineReader(file);
        }
        /// <summary>
        /// Regroups the results per file; the loop index passed on is the same index later resolved
        /// with _ReferencesInfo.GetFile(nodeInfo.FileIndex), so both orders must agree.
        /// </summary>
        private void DisplayReferences(IElementCollection allReferences)
        {
            _ReferencesInfo = CollectReferences(allReferences);

            if (_ReferencesInfo == null)
                return;

            int fileCount = _ReferencesInfo.FileCount;

            for (int i = 0; i < fileCount; i++)
            {
                SourceFile file = _ReferencesInfo.GetFile(i);
                IElementCollection references = _ReferencesInfo.GetReferences(file);
                DisplayReferences(file, references, i);
            }
        }
        /// <summary>
        /// Adds one node path per reference, honouring the current show flags and grouping option;
        /// the reader is shared by all references of the file.
        /// </summary>
        private void DisplayReferences(SourceFile file, IElementCollection references, int index)
        {
            if (file == null || references == null)
                return;

            LineReaderBase lineReader = GetLineReader(file);
            int count = references.Count;

            for (int i = 0; i < count; i++)
			{
                TreeListUtils.AddReferenceToList(tlReferences, lineReader, references[i], _ShowProjectNodes, _ShowNamespaceNodes, _ShowFiles, _ShowClasses, _ShowMembers, _GroupingOption, index);
			}
        }
        /// <summary>
        /// Resolves the element to its first declaration, following aliases.
        /// </summary>
        private IElement GetDeclaration(LanguageElement element)
        {
            SourceTreeResolver resolver = new SourceTreeResolver();
            resolver.Options.ResolveAliases = true;
            return resolver.FindFirstElementDeclaration(element);
        }
        /// <summary>
        /// Core of a search: resolves the declaration, decides whether to search or only prompt,
        /// runs and times the search, fills the tree and updates status, title and sort.
        /// </summary>
        private ShowReferencesResult DisplayReferencesForElement(LanguageElement element)
        {
            IElement newDeclaration = GetDeclaration(element);
            
            // In automatic mode the same declaration is not searched again; the current tree is
            // kept and the outcome depends only on whether references are held.
            if (MatchesLastDeclaration(newDeclaration) && !_ShowingReferencesByCommand)
            {
                if (ReferencesExist)
                    return ShowReferencesResult.Success;
                else
                    return ShowReferencesResult.Failure;
            }

            // The tree is cleared before the caret check, so a caret outside the name leaves an
            // empty tree and a failure.
            tlReferences.ClearNodes();

            if (!element.NameRange.Contains(SolriNex.Caret.Line, SolriNex.Caret.Offset))
                return ShowReferencesResult.Failure;

            _LastDeclaration = newDeclaration;
            _References = null;

            if (_LastDeclaration == null)
                return ShowReferencesResult.Failure;

            // Key for _SlowElements; members add their signature so overloads are timed
            // separately.
            string searchLocation = _LastDeclaration.RootNamespaceFullName;
            Member methodElement = _LastDeclaration as Member;
            
            if (methodElement != null)
                searchLocation += methodElement.Signature;

            // Decide whether to search:
            if (!_ShowingReferencesByCommand)
            {
                // Automatic searches are skipped when no time is recorded (-1) or the recorded
                // time is at least 1.2 s. Namespaces and, when set, built-in types then get a
                // prompt; other elements only get one when a time is recorded, which happens only
                // above 2.4 s, so they are searched when untracked.
                double searchTime = GetSearchTime(searchLocation);

                if (searchTime < 0 || 
                     searchTime >= 1.2) // Was slow, don't auto-update.
                {
                    if (_LastDeclaration.ElementType == LanguageElementType.Namespace)
                    {
                        PressKeyToSeeReferencesForNamespace(_LastDeclaration.FullName, searchTime);
                        return ShowReferencesResult.WaitingForShowReferencesCommand;
                    }
                    else if (_IgnorePrimitiveTypesInLiveSyncMode &&
                               SolriNex.Language.IsBuiltInType(_LastDeclaration.FullName))
                    {
                        PressKeyToSeeReferencesForPrimitives(_LastDeclaration.FullName, searchTime);
                        return ShowReferencesResult.WaitingForShowReferencesCommand;
                    }

                    if (_SlowElements.Contains(searchLocation))
                    {
                        PressKeyToSeeReferencesForSlowElement(_LastDeclaration.FullName, searchTime);
                        return ShowReferencesResult.WaitingForShowReferencesCommand;
                    }
                }
            }

            // A search is about to run, so clicks on the status label no longer start one.
            ClickToSeeReferences = false;
            DevExpress.SolriNex.StructuralParser.IElement scope = element.Solution;
            if (scope == null)
                return ShowReferencesResult.Failure;

            int referencesCount = 0;
            HighResolutionTimer searchTimer;
            Cursor oldCursor = Cursor.Current;

            try
            {
                // The wait cursor is shown only for explicit requests; the previous cursor is
                // restored in the finally block.
                if (_ShowingReferencesByCommand)
                    Cursor.Current = Cursors.WaitCursor;

                searchTimer = new HighResolutionTimer();

                searchTimer.Start();
                _References = GetReferencesFromScope(scope, _LastDeclaration);
                if (_References != null)
                    referencesCount = _References.Count;
                searchTimer.Stop();
            }
            finally
            {
                Cursor.Current = oldCursor;
            }

            // No references also counts as failure; ShowReferences then shows the "(no
            // references)" status.
            if (referencesCount <= 0)
                return ShowReferencesResult.Failure;

            HighResolutionTimer loadTimer = new HighResolutionTimer();
            loadTimer.Start();

            // When the project's source model has a snapshot copy of the declaration, that copy is
            // placed first in the list instead of the resolved declaration.
            IElement projectCachedDeclaration = null;
            
            ProjectElement project = _LastDeclaration.Project as ProjectElement;
            
            if (project != null)
            {
                ProjectSourceModelCache sourceModel = project.SourceModel;
                
                if (sourceModel != null)
                    projectCachedDeclaration = sourceModel.FindElementInSnapshotStructure(_LastDeclaration);
            }

            // An alias declaration is not inserted, and it is also not counted below.
            bool alreadyIncludedSelection = (_LastDeclaration is AliasDeclaration);

            if (!alreadyIncludedSelection)
            {
                if (projectCachedDeclaration != null)
                    _References.Insert(0, projectCachedDeclaration);
                else
                    _References.Insert(0, _LastDeclaration);
            }

            LoadReferences(_References);
            loadTimer.Stop();

            double totalSearchTime = searchTimer.Duration + loadTimer.Duration;

            // A search is remembered when it took over 2.4 s, targets a namespace, or targets a
            // built-in type on an explicit request; otherwise any old record is dropped, so e.g. a
            // namespace searched on command in 0.5 s is later searched automatically.
            if (totalSearchTime > ReferencesWindow.DBL_SlowSearchTime ||
                _LastDeclaration.ElementType == LanguageElementType.Namespace ||
                ( _ShowingReferencesByCommand && SolriNex.Language.IsBuiltInType(_LastDeclaration.FullName)))
            {
                TrackSearchTime(searchLocation, totalSearchTime);
            }
            else
            {
                StopTrackingSearchTime(searchLocation);
            }

            // The count includes the inserted declaration except when it lies in a referenced
            // assembly; 4 references plus a source declaration show "5 found".
            int currCount = referencesCount;

            if (!_LastDeclaration.InReferencedAssembly && !alreadyIncludedSelection)
                currCount++;

            string strStatusBarText = GetStatusBarText(currCount, _References, searchTimer.Duration, loadTimer.Duration);
            SetStatusBarText(strStatusBarText);

            // Hidden views mean the status label is showing, so the tree and preview are brought
            // back.
            if (ReferencesAreHidden)
                ShowReferenceViews(true);

            CalculateColumnWidth();
            base.Title = string.Format("References - {0}: {1} found", element.Name, currCount);

            SortResults();
            UpdateUI();            
            _CodeWasChangedSinceLastLookup = false;
            return ShowReferencesResult.Success;
        }
        /// <summary>
        /// Any edit makes the next lookup search again even for the same declaration.
        /// </summary>
        private void events_TextChanged(TextChangedEventArgs ea)
        {
            _CodeWasChangedSinceLastLookup = true;
        }
        /// <summary>
        /// Counts distinct file names, taking each element's first file only; references in a.cs,
        /// a.cs and b.cs give 2.
        /// </summary>
        private int GetFileCount(IElementCollection references)
        {
            if (references == null)
                return 0;

            int numElements = references.Count;
            Hashtable hashtable = new Hashtable();

            for (int i = 0; i < numElements; i++)
            {
                IElement element = references[i];

                if ( element.Files != null && element.Files.Count != 0)
                {
                    ISourceFile file = element.Files[0];
                    object htObject = hashtable[file.Name];

                    if (htObject == null)
                        hashtable.Add(file.Name, file);
                }
            }
            return hashtable.Count;
        }
        /// <summary>
        /// Returns an empty collection when scope or declaration is null, and null when the
        /// searcher throws, since the exception is swallowed; callers treat null as zero
        /// references.
        /// </summary>
        private IElementCollection GetReferencesFromScope(IElement scope, IElement declaration)
        {
            if (scope == null || declaration == null)
                return new IElementCollection();

            IElementCollection references = null;

            try
            {
                ReferenceSearcher searcher = new ReferenceSearcher();
                searcher.CheckOverriden = false;
                IProgressVisualizer progressVisualizer = null;
                
                // A progress visualizer is requested only while the Visualize button is down.
                if (btnVisualize.Down)
                    progressVisualizer = SolriNex.ProgressService.GetProgressVisualizer(VisualizerType.Search, true, true);

                references = searcher.FindLiteReferences(scope, declaration, 0, progressVisualizer);
            }
            catch
            {
            }

            return references;
        }
        /// <summary>
        /// Rebuilds the tree from a result collection inside an unbound load, then expands every
        /// node and focuses and previews the first leaf; a null collection leaves the tree cleared.
        /// </summary>
        private void LoadReferences(IElementCollection references)
        {
            ClearBeforeDisplay();

            if (references == null)
                return;

            Cursor oldCursor = System.Windows.Forms.Cursor.Current;
            tlReferences.BeginUnboundLoad();

            try
            {
                System.Windows.Forms.Cursor.Current = Cursors.WaitCursor;
                // The node cache is cleared before rebuilding so that nodes from the previous tree
                // are not reused.
                NodeCache.Clear();
                DisplayReferences(references);
            }
            finally
            {
                System.Windows.Forms.Cursor.Current = oldCursor;
                tlReferences.EndUnboundLoad();
                tlReferences.ExpandAll();
            }
            TreeListNode rootNode = tlReferences.Nodes.FirstNode;
            TreeListNode referenceNode = GetReferenceNode(rootNode);

            if (referenceNode != null)
            {
                tlReferences.FocusedNode = referenceNode;
                ShowReferenceInCodeView(referenceNode);
            }
        }
        /// <summary>
        /// Two declarations match when they are the same object, or when no edit happened since the
        /// last search, both are members or both are not, member signatures agree, and the root
        /// namespace full names are equal.
        /// </summary>
        private bool MatchesLastDeclaration(IElement newDeclaration)
        {
            if (newDeclaration == _LastDeclaration)
                return true;
			
            if (newDeclaration == null || _LastDeclaration == null)
                return false;

            if (_CodeWasChangedSinceLastLookup)
                return false;

            IMemberElement newMember = newDeclaration as IMemberElement;
            IMemberElement oldMember = _LastDeclaration as IMemberElement;

            if (newMember == null && oldMember != null)
                return false;

            if (newMember != null && oldMember == null)
                return false;

            bool matchesSignature;
            
            if (newMember == null)
                matchesSignature = true;
            else
            {
                string oldSig = SignatureBuilder.GetSignature(oldMember);
                string newSig = SignatureBuilder.GetSignature(newMember);
                matchesSignature = (oldSig == newSig);
            }

            return (matchesSignature && newDeclaration.RootNamespaceFullName == _LastDeclaration.RootNamespaceFullName);
        }
        /// <summary>
        /// Includes the declaration inserted at index 0, so it is 0 only when nothing was found or
        /// nothing has been searched.
        /// </summary>
        public int ReferenceCount
        {
            get
            {
                if (_References == null)
                    return 0;
                return _References.Count;
            }
        }
        private bool ReferencesExist
        {
            get
            {
                return (ReferenceCount > 0);
            }
        }
        /// <summary>
        /// Runs an update and maps its outcome: success focuses the tree on explicit requests and
        /// enables snapshots, failure shows the no-references status, and no change leaves the
        /// display untouched.
        /// </summary>
        public void ShowReferences()
        {
            ShowReferencesResult result = UpdateViews();

            switch (result)
            {
                case ShowReferencesResult.Success:
                    if (_ShowingReferencesByCommand)
                        tlReferences.Focus();

                    btnSnapshot.Enabled = true;
                    break;
                case ShowReferencesResult.Failure:
                    NoReferences();
                    break;
                case ShowReferencesResult.NoChange:
                    // (Nothing to do...)
                    break;
            }
        }
        /// <summary>
        /// A generic modifier is replaced by its parent so that the search targets the generic
        /// element itself.
        /// </summary>
        private LanguageElement GetParentGenericIfNeeded(LanguageElement active)
        {
            if (active == null)
                return null;
            
            if (active is GenericModifier)
                return active.Parent;

            return active;
        }
        /// <summary>
        /// The checks run in order: an active view, a selection on the identifier or a jump just
        /// made from this window, then editor focus in automatic mode; losing focus returns
        /// NoChange so the current list stays, and any exception from the search is logged and
        /// reported as failure.
        /// </summary>
        private ShowReferencesResult UpdateViews()
        {
            TextView activeView = SolriNex.TextViews.Active;

            if (activeView == null)
                return ShowReferencesResult.Failure;

            if (!IdentifierSelected(activeView) && !_JustSelectedReferenceInEditor)
                return ShowReferencesResult.Failure;

            _JustSelectedReferenceInEditor = false;

            if (!_ShowingReferencesByCommand && !SolriNex.Editor.HasFocus)
                return ShowReferencesResult.NoChange;

            LanguageElement currentElement = SolriNex.Source.CodeActive;

            if (currentElement == null)
                return ShowReferencesResult.Failure;

            currentElement = GetParentGenericIfNeeded(currentElement);

            try
            {
                return DisplayReferencesForElement(currentElement);
            }
            catch (Exception ex)
            {
                Log.SendException("Exception thrown in call to DisplayReferencesForElement.", ex);
                return ShowReferencesResult.Failure;
            } 
        }
#endregion

#region Font Properties
        /// <summary>
        /// Each click divides the scale by 1.1, so 1.0 becomes about 0.909; the fonts are rebuilt
        /// and the new scale saved.
        /// </summary>
        private void btnFontDecrease_ItemClick(object sender, ItemClickEventArgs e)
        {
            FontScale /= 1.1f;
            InvalidateDisplayElements();
            SaveSettings();
        }
        private void btnFontIncrease_ItemClick(object sender, ItemClickEventArgs e)
        {
            FontScale *= 1.1f;
            InvalidateDisplayElements();
            SaveSettings();
        }

        /// <summary>
        /// An empty name falls back to Arial; the setter rebuilds fonts only when the value
        /// changes.
        /// </summary>
        public string CategoryFontFamilyName
        {
            get
            {
                if (_CategoryFontFamilyName == null || _CategoryFontFamilyName == "")
                    _CategoryFontFamilyName = "Arial";

                return _CategoryFontFamilyName;
            }
            set
            {
                if (_CategoryFontFamilyName == value)
                    return;

                _CategoryFontFamilyName = value;
                InvalidateDisplayElements();
            }
        }
        /// <summary>
        /// When a family lacks the requested style the Font constructor throws, so bold, regular
        /// and italic are tried in turn; an exception from the last attempt reaches the caller.
        /// </summary>
        private Font CreateFont(string familyName, float fontSize, FontStyle idealFontStyle)
        {
            try
            {
                return new Font(familyName, fontSize, idealFontStyle);
            }
            catch
            {
                try
                {
                    return new Font(familyName, fontSize, FontStyle.Bold);
                }
                catch
                {
                    try
                    {
                        return new Font(familyName, fontSize, FontStyle.Regular);
                    }
                    catch
                    {
                        return new Font(familyName, fontSize, FontStyle.Italic);
                    }
                }
            }
        }
        /// <summary>
        /// Overrides that now equal the editor's new font are dropped so they follow the editor
        /// again, then fonts and colours are rebuilt.
        /// </summary>
        private void events_EditorFontChanged(EventArgs ea)
        {
            UseEditorFontSizeIfNecessary();
            UseEditorFontNameIfNecessary();
            InvalidateDisplayElements();
            ColorsChanged();
        }
        /// <summary>
        /// Created once from the scaled family and size; if that fails it falls back to the editor
        /// font in bold and then to the editor font itself.
        /// </summary>
        public Font EditorBoldFont
        {
            get
            {
                if (_EditorBoldFont == null)
                {
                    try
                    {
                        _EditorBoldFont = new Font(FontFamilyName, ScaledFontSize, FontStyle.Bold);
                    }
                    catch
                    {
                        try
                        {
                            _EditorBoldFont = new Font(SolriNex.VSSettings.FontName, SolriNex.VSSettings.FontSize, FontStyle.Bold);
                        }
                        catch
                        {
                            _EditorBoldFont = SolriNex.VSSettings.Font;
                        }
                    }
                }
                return _EditorBoldFont;
            }
        }
        public Font EditorFont
        {
            get
            {
                if (_EditorFont == null)
                {
                    try
                    {
                        _EditorFont = new Font(FontFamilyName, ScaledFontSize, FontStyle.Regular);
                    }
                    catch
                    {
                        _EditorFont = SolriNex.VSSettings.Font;
                    }
                }
                return _EditorFont;
            }
        }
        /// <summary>
        /// The getter turns zero or negative values into 1 and clamps to 0.1..101; the setter
        /// clamps and decides whether the preview keeps the editor font.
        /// </summary>
        public float FontScale
        {
            get
            {
                if (_FontScale <= 0)
                    _FontScale = 1f;

                KeepFontScaleInBounds();
                return _FontScale;
            }
            set
            {
                _FontScale = value;
                KeepFontScaleInBounds();
                SetCodeViewFont();
            }
        }
        /// <summary>
        /// Empty means the editor's font name is returned; the setter stores the value and clears
        /// it again when it equals the editor's, so only real overrides are kept.
        /// </summary>
        public string FontFamilyName
        {
            get
            {
                if (_FontFamilyName == null || _FontFamilyName == "")
                    return SolriNex.VSSettings.FontName;

                return _FontFamilyName;
            }
            set
            {
                if (_FontFamilyName == value)
                    return;

                _FontFamilyName = value;

                UseEditorFontNameIfNecessary();
                SetCodeViewFont();
                InvalidateDisplayElements();
            }
        }
        /// <summary>
        /// Zero returns the editor size; any other value below 1 is raised to 1 and stored.
        /// </summary>
        public float FontSize
        {
            get
            {
                if (_FontSize == 0)
                    return SolriNex.VSSettings.FontSize;

                if (_FontSize < 1)
                    _FontSize = 1;

                return _FontSize;
            }
            set
            {
                if (_FontSize == value)
                    return;

                _FontSize = value;

                UseEditorFontSizeIfNecessary();
                SetCodeViewFont();
                InvalidateDisplayElements();
            }
        }
        private void KeepFontScaleInBounds()
        {
            if (_FontScale > ReferencesWindow.INT_MaxFontScale)
                _FontScale = ReferencesWindow.INT_MaxFontScale;

            if (_FontScale < ReferencesWindow.INT_MinFontScale)
                _FontScale = ReferencesWindow.INT_MinFontScale;
        }
        /// <summary>
        /// Each category font is created on first use at ScaledFontSize times its scale, e.g. 10 pt
        /// times 1.15 gives an 11.5 pt member font, and kept until InvalidateDisplayElements resets
        /// it.
        /// </summary>
        public Font MemberFont
        {
            get
            {
                if (_MemberFont == null)
                {
                    float memberFontSize = ScaledFontSize * ReferencesWindow.FLOAT_MemberScale;
                    _MemberFont = CreateFont(CategoryFontFamilyName, memberFontSize, FontStyle.Regular);
                }
                return _MemberFont;
            }
        }
        public Font NamespaceFont
        {
            get
            {
                if (_NamespaceFont == null)
                {
                    float namespaceFontSize = ScaledFontSize * ReferencesWindow.FLOAT_NamespaceScale;
                    _NamespaceFont = CreateFont(CategoryFontFamilyName, namespaceFontSize, FontStyle.Regular);
                }
                return _NamespaceFont;
            }
        }
        public Font ProjectFont
        {
            get
            {
                if (_ProjectFont == null)
                {
                    float projectFontSize = ScaledFontSize * ReferencesWindow.FLOAT_ProjectScale;
                    _ProjectFont = CreateFont(CategoryFontFamilyName, projectFontSize, FontStyle.Regular);
                }
                return _ProjectFont;
            }
        }
        /// <summary>
        /// Scale times base size; a 9 pt editor font at scale 1.21 gives about 10.9 pt.
        /// </summary>
        public float ScaledFontSize
        {
            get
            {
                return FontScale * FontSize;
            }
        }
        private void SetCodeViewFont()
        {
            codeView1.UseEditorFont = ShouldUseEditorFont;
        }
        /// <summary>
        /// True only when family and size match the editor and the scale is exactly 1, so any
        /// custom setting makes the preview use this window's own font.
        /// </summary>
        private bool ShouldUseEditorFont
        {
            get
            {
                return (FontFamilyName == SolriNex.VSSettings.FontName &&
                        FontSize == SolriNex.VSSettings.FontSize &&
                        FontScale == 1f);
            }
        }
        public Font SourceFileFont
        {
            get
            {
                if (_SourceFileFont == null)
                {
                    float sourceFileFontSize = ScaledFontSize * ReferencesWindow.FLOAT_SourceFileScale;
                    _SourceFileFont = CreateFont(CategoryFontFamilyName, sourceFileFontSize, FontStyle.Regular);
                }
                return _SourceFileFont;
            }
        }
        public Font SummaryFont
        {
            get
            {
                if (_SummaryFont == null)
                {
                    float summaryFontSize = ScaledFontSize * ReferencesWindow.FLOAT_SummaryScale;
                    _SummaryFont = CreateFont(CategoryFontFamilyName, summaryFontSize, FontStyle.Regular);
                }
                return _SummaryFont;
            }
        }
        public Font TypeFont
        {
            get
            {
                if (_TypeFont == null)
                {
                    float typeFontSize = ScaledFontSize * ReferencesWindow.FLOAT_TypeScale;
                    _TypeFont = CreateFont(CategoryFontFamilyName, typeFontSize, FontStyle.Regular);
                }
                return _TypeFont;
            }
        }
        /// <summary>
        /// Dropping overrides that equal the editor's values lets later editor font changes flow
        /// through.
        /// </summary>
        private void UseEditorFontNameIfNecessary()
        {
            if (_FontFamilyName == SolriNex.VSSettings.FontName)
                _FontFamilyName = "";
        }
        private void UseEditorFontSizeIfNecessary()
        {
            if (_FontSize == SolriNex.VSSettings.FontSize)
                _FontSize = 0;
        }
#endregion

#region Grouping/Filtering support
        /// <summary>
        /// Each toggle updates its show property, which rebuilds the grouping, and then saves all
        /// settings.
        /// </summary>
        private void btnShowClasses_DownChanged(object sender, ItemClickEventArgs e)
        {
            ShowClasses = btnShowClasses.Down;
            SaveSettings();
        }
        private void btnShowFiles_DownChanged(object sender, ItemClickEventArgs e)
        {
            ShowFiles = btnShowFiles.Down;
            SaveSettings();
        }
        private void btnShowMembers_DownChanged(object sender, ItemClickEventArgs e)
        {
            ShowMembers = btnShowMembers.Down;
            SaveSettings();
        }
        private void btnShowNamespaces_DownChanged(object sender, ItemClickEventArgs e)
        {
            ShowNamespaceNodes = btnShowNamespaces.Down;
            SaveSettings();
        }
        private void btnShowProjectNodes_DownChanged(object sender, ItemClickEventArgs e)
        {
            ShowProjectNodes = btnShowProjectNodes.Down;
            SaveSettings();
        }
        /// <summary>
        /// Changing the grouping clears the tree and reloads the held results.
        /// </summary>
        public GroupingOption GroupingOption
        {
            get { return _GroupingOption; }
            set
            {
                if (_GroupingOption == value)
                    return;

                _GroupingOption = value;
                tlReferences.ClearNodes();
                LoadReferences(_References);
            }
        }
        /// <summary>
        /// The show properties rebuild only on real changes; UpdateGroupingView further limits that
        /// to location grouping outside settings load.
        /// </summary>
        public bool ShowClasses
        {
            get
            {
                return _ShowClasses;
            }
            set
            {
                if (_ShowClasses == value)
                    return;
                _ShowClasses = value;
                UpdateGroupingView();
            }
        }
        public bool ShowFiles
        {
            get
            {
                return _ShowFiles;
            }
            set
            {
                if (_ShowFiles == value)
                    return;
                _ShowFiles = value;
                UpdateGroupingView();
            }
        }
        public bool ShowMembers
        {
            get
            {
                return _ShowMembers;
            }
            set
            {
                if (_ShowMembers == value)
                    return;
                _ShowMembers = value;
                UpdateGroupingView();
            }
        }
        public bool ShowNamespaceNodes
        {
            get
            {
                return _ShowNamespaceNodes;
            }
            set
            {
                if (_ShowNamespaceNodes == value)
                    return;
                _ShowNamespaceNodes = value;
                UpdateGroupingView();
            }
        }
        public bool ShowProjectNodes
        {
            get
            {
                return _ShowProjectNodes;
            }
            set
            {
                if (_ShowProjectNodes == value)
                    return;

                _ShowProjectNodes = value;
                UpdateGroupingView();
            }
        }
        /// <summary>
        /// Skipped while settings load; in location grouping the tree is rebuilt from the held
        /// results and sorted again.
        /// </summary>
        private void UpdateGroupingView()
        {
            if (_LoadingSettings)
                return;

            if (_GroupingOption == GroupingOption.ByLocation)
            {
                tlReferences.ClearNodes();
                LoadReferences(_References);
                SortResults();
            }
        }
#endregion

#region Life span management
        /// <summary>
        /// Subscribes the parser events on each show; if a parse is already running, the parse
        /// state is entered at once so no search starts before it finishes.
        /// </summary>
        private void HookIfActive()
        {
            if (_LiveSyncActive)
                HookLiveSyncEvents();

            DevExpress.SolriNex.StructuralParser.ParseWorkerThread.Instance.Started += ParserInstance_Started;
            DevExpress.SolriNex.StructuralParser.ParseWorkerThread.Instance.Finished += ParserInstance_Finished;

            if (DevExpress.SolriNex.StructuralParser.ParseWorkerThread.Instance.IsParsing)
                AsyncBackgroundParseStarted();

            events.SolutionOpened += events_SolutionOpened;
        }
        private void HookLiveSyncEvents()
        {
            EventNexus.LanguageElementActivated += events_LanguageElementActivated;
        }
        private void InitializeGroupByCombo()
        {
            this.repositoryItemComboBox1.Items.Clear();
            this.repositoryItemComboBox1.Items.AddRange(new object[] { STR_GroupByUsage, STR_GroupByLocation });
        }
        /// <summary>
        /// The matrix copies red, green and blue and multiplies alpha by 0.5, so an opaque pixel is
        /// drawn at about half opacity.
        /// </summary>
        private void InitializeTransparentImageAttributes()
        {
            _TransparentImageAttributes = new ImageAttributes();

            float one = 1f;
            float zero = 0f;
            float[][] ptsArray ={ new float[] {one, zero, zero, zero, zero},
                                new float[] {zero, one, zero, zero, zero},
                                new float[] {zero, zero, one, zero, zero},
                                new float[] {zero, zero, zero, 0.5f, zero},
                                new float[] {zero, zero, zero, zero, one}};
            ColorMatrix clrMatrix = new ColorMatrix(ptsArray);
            _TransparentImageAttributes.SetColorMatrix(clrMatrix, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);
        }
        /// <summary>
        /// Reverses the subscriptions made when the window is shown.
        /// </summary>
        private void UnhookIfActive()
        {
            if (_LiveSyncActive)
                UnhookLiveSyncEvents();

            DevExpress.SolriNex.StructuralParser.ParseWorkerThread.Instance.Started -= ParserInstance_Started;
            DevExpress.SolriNex.StructuralParser.ParseWorkerThread.Instance.Finished -= ParserInstance_Finished;
            events.SolutionOpened -= events_SolutionOpened;
        }
        private void UnhookLiveSyncEvents()
        {
            EventNexus.LanguageElementActivated -= events_LanguageElementActivated;
        }
#endregion

#region Event handlers
        /// <summary>
        /// Image attributes are built before any icon paint; settings load before the hints and
        /// splitter use them; the status "(no references)" is skipped when a parse is in progress,
        /// as that state already shows its own message.
        /// </summary>
        private void ReferencesWindow_Load(object sender, EventArgs e)
        {
            InitializeTransparentImageAttributes();

            if (!_WaitingForBackgroundParse)
                NoReferences();

            LoadSettings();
            RebuildShortcutHints();
            SplitterPercentage = _LastSplitterPercentage;
            InitializeGroupByCombo();
        }
        /// <summary>
        /// Hiding stops idle searching and unsubscribes; ClearAll(false) only clears in live sync
        /// mode, so command mode results survive hiding.
        /// </summary>
        private void ReferencesWindow_WindowHide(object sender, EventArgs e)
        {
            _Visible = false;
            _SearchOnIdle = false;
            UnhookIfActive();
            ClearAll(false);
        }
        private void ReferencesWindow_WindowShow(object sender, EventArgs e)
        {
            _Visible = true;
            _SearchOnIdle = true;
            HookIfActive();
            UpdateUI();
        }
        /// <summary>
        /// Without force nothing happens outside live sync; the status then reads "searching..."
        /// during an explicit request or "(no references)" otherwise.
        /// </summary>
        private void ClearAll(bool force)
        {
            if (!force && !_LiveSyncActive)
                return;

            tlReferences.ClearNodes();

            if (_ShowingReferencesByCommand)
                Searching();
            else
                NoReferences();

            UpdateUI();
        }
#endregion

#region Private/Protected Methods
        /// <summary>
        /// Resets per-display caches before a rebuild so stale nodes and line readers are not
        /// reused.
        /// </summary>
        private void ClearBeforeDisplay()
        {
            _LastNodePreviewed = null;
            tlReferences.ClearNodes();
            _FileListHelpers.Clear();
        }
        /// <summary>
        /// Also resets the preview cache, so the next preview always redraws the whole code.
        /// </summary>
        private void ClearCodeView()
        {
            codeView1.Text = "";
            _LastTextStart = DevExpress.SolriNex.StructuralParser.SourcePoint.Empty;
            _LastPreviewCode = "";
            _LastLanguageID = "";
            lblParentName.Text = "";
	    _ParentIconIndex = -1;
        }
        private void ClearReferenceFields()
        {
            _LastDeclaration = null;
            _References = null;
	    _SelectionRect = Rectangle.Empty;
        }
        /// <summary>
        /// Clears the declaration, results, preview and status bar and restores the plain title;
        /// used whenever a status or caution message replaces the tree.
        /// </summary>
        private void ClearSupportControls()
        {
            ClearReferenceFields();
            ClearCodeView();
            SetStatusBarText("");
            base.Title = "References";
        }
        /// <summary>
        /// The rectangle is inflated by 3 pixels because the selection outline is drawn up to 3
        /// pixels outside the cell.
        /// </summary>
        private void InvalidateChildNode(TreeListNode node)
        {
            if (node == null)
                return;
            Rectangle rect = GetCellRect(GetReferenceNode(node), 0);
            rect.Inflate(3, 3);
            tlReferences.Invalidate(rect);
        }
        /// <summary>
        /// Drops every cached font, height and width; outside settings load it then recalculates
        /// rows, repaints, gives the preview the new font and schedules a column width calculation.
        /// </summary>
        private void InvalidateDisplayElements()
        {
            _ReferenceLineHeight = 0;
            _NamespaceLineHeight = 0;
            _TypeLineHeight = 0;
            _SourceFileHeight = 0;
            _ProjectNodeHeight = 0;
            _MemberHeight = 0;

            _MemberFont = null;
            _SourceFileFont = null;
            _NamespaceFont = null;
            _ProjectFont = null;
            _TypeFont = null;
            _SummaryFont = null;
            
            _SpaceWidth = 0;
            _EditorFont = null;
            _EditorBoldFont = null;
            
            _SelectionRect = System.Drawing.Rectangle.Empty;

            if (_LoadingSettings)
                return;

            tlReferences.ViewInfo.BriefCalcRowsInfo();
            tlReferences.Refresh();

            codeView1.UseEditorFont = false;
            codeView1.Font = EditorFont;

            if (pnlCodePreview.Visible)
                codeView1.Invalidate();

            NeedToCalculateColumnWidth = true;
        }
        /// <summary>
        /// Fills the key names into the phrase, or returns the no-shortcut text naming the action
        /// when none is bound.
        /// </summary>
        private string GetKeyPhrase(string phraseWithFormatStr, string actionName)
        {
            string possibleKeys = GetValidKeys(actionName);
            string phrase;

            if (possibleKeys.Length == 0)
                phrase = string.Format(ReferencesWindow.STR_NoKeyBinding, actionName);
            else
                phrase = string.Format(phraseWithFormatStr, possibleKeys);

            return phrase;
        }
        /// <summary>
        /// Joins every bound key; ["Ctrl+R", "F12"] gives "Ctrl+R or F12", and no bindings give an
        /// empty string.
        /// </summary>
        private string GetValidKeys(string actionName)
        {
            string[] validKeys = SolriNex.Key.ActionToKeyNames(actionName);
            string possibleKeys;

            if (validKeys == null || validKeys.Length == 0)
                possibleKeys = string.Empty;
            else
            {
                possibleKeys = validKeys[0];

                for (int i = 1; i < validKeys.Length; i++)
                {
                    possibleKeys = string.Format(ReferencesWindow.STR_Key1OrKey2, possibleKeys, validKeys[i]);
                }
            }
            return possibleKeys;
        }
        /// <summary>
        /// Enter opens the reference of the focused node and Space toggles expansion of a node with
        /// children; both mark the key as handled.
        /// </summary>
        private void ProcessKeyDown(KeyEventArgs e)
        {
            TreeListNode focusedNode = tlReferences.FocusedNode;

            if (focusedNode == null)
                return;

            if (e.KeyCode == Keys.Return)
            {
                OpenFileForFocusedNode();
                e.Handled = true;
            }
            if (e.KeyCode == Keys.Space)
            {
                if (focusedNode.HasChildren)
                    focusedNode.Expanded = !focusedNode.Expanded;
                e.Handled = true;
            }
        }
        private void tlReferences_KeyDown(object sender, KeyEventArgs e)
        {
            ProcessKeyDown(e);
        }
        private void btnLiveSyncToggle_ItemClick(object sender, ItemClickEventArgs e)
        {
            ToggleLiveSync();
        }
        private void btnRefresh_ItemClick(object sender, ItemClickEventArgs e)
        {
            ForceShowReferences();
        }
        /// <summary>
        /// Setting the flag also switches the status label cursor so a clickable prompt shows a
        /// hand.
        /// </summary>
        public bool ClickToSeeReferences
        {
            get
            {
                return _ClickToSeeReferences;
            }
            set
            {
                _ClickToSeeReferences = value;

                if (value)
                    lblMainStatus.Cursor = Cursors.Hand;
                else
                    lblMainStatus.Cursor = Cursors.Default;
            }
        }
        /// <summary>
        /// Marks the search as explicit for its whole duration; the finally block resets the static
        /// flag even if the search throws.
        /// </summary>
        private void ForceShowReferences()
        {
            _ShowingReferencesByCommand = true;
            
            try
            {
                ShowReferences();
            }
            finally
            {
                _ShowingReferencesByCommand = false;
            }
        }
        /// <summary>
        /// Only a clickable prompt starts a search, and the prompt is disarmed first.
        /// </summary>
        private void lblMainStatus_Click(object sender, EventArgs e)
        {
            if (!ClickToSeeReferences)
                return;

            ClickToSeeReferences = false;
            ForceShowReferences();
        }
        /// <summary>
        /// Turning live sync on hides Refresh, subscribes to element activations and searches at
        /// once; turning it off stops the pending update and unsubscribes.
        /// </summary>
        private bool LiveSyncActive
        {
            get
            {
                return _LiveSyncActive;
            }
            set
            {
                if (_LiveSyncActive == value)
                    return;

                _LiveSyncActive = value;

                if (_LiveSyncActive)
                {
                    btnRefresh.Visibility = BarItemVisibility.Never;
                    btnLiveSyncToggle.ImageIndex = ReferencesWindow.INT_GreenLightGo;
                    btnLiveSyncToggle.Caption = "Live Sync";

                    HookLiveSyncEvents();
                    ShowReferences();
                }
                else
                {
                    btnRefresh.Visibility = BarItemVisibility.Always;
                    tmrUpdateView.Enabled = false;

                    btnLiveSyncToggle.ImageIndex = ReferencesWindow.INT_RedLightStop;
                    btnLiveSyncToggle.Caption = "On Command";

                    UnhookLiveSyncEvents();
                }
            }
        }
        public static bool ShowingReferencesByCommand
        {
            get
            {
                return _ShowingReferencesByCommand;
            }
            set
            {
                _ShowingReferencesByCommand = value;
            }
        }
        public void ToggleLiveSync()
        {
            LiveSyncActive = !LiveSyncActive;
            SaveSettings();
        }
#endregion

#region Node Painting Support

        /// <summary>
        /// Chooses the width measurement by node kind; namespace nodes and unknown elements return
        /// 0.
        /// </summary>
        private int GetCellWidth(Graphics graphics, NodeInfo nodeInfo)
        {
            if (nodeInfo.IsReference)
                return GetReferenceWidth(graphics, nodeInfo);

            if (nodeInfo.Element is ITypeElement)
                return GetTypeWidth(graphics, nodeInfo);

            if (nodeInfo.Element is ISourceFile)
                return GetSourceFileWidth(graphics, nodeInfo);

            if (nodeInfo.Element is IMemberElement)
                return GetMemberWidth(graphics, nodeInfo);

            if (nodeInfo.Element is IProjectElement)
                return GetProjectNodeWidth(graphics, nodeInfo);

            return 0;
        }
        /// <summary>
        /// Returns the first cell's bounds widened 18 pixels to the left to include the indicator,
        /// or an empty rectangle when the row or cell is missing.
        /// </summary>
        private Rectangle GetCellRect(TreeListNode node, int cellIndex)
        {
            RowInfo nodeRow = tlReferences.ViewInfo.RowsInfo[node];

            if (nodeRow == null)
                return Rectangle.Empty;

            if (nodeRow.Cells == null)
                return Rectangle.Empty;

            if (cellIndex > nodeRow.Cells.Count - 1)
                return Rectangle.Empty;

            if (cellIndex < 0)
                return Rectangle.Empty;

            CellInfo column0Cell = (CellInfo)nodeRow.Cells[cellIndex];

            if (column0Cell == null)
                return Rectangle.Empty;

            Rectangle bounds = column0Cell.Bounds;
            int indicatorWidth = 18;
            return new Rectangle(bounds.X - indicatorWidth, bounds.Y, bounds.Width + indicatorWidth, bounds.Height);
        }
        private int GetMemberWidth(Graphics graphics, NodeInfo nodeInfo)
        {
            return GetTextWidth(graphics, nodeInfo.Text, MemberFont);
        }
        private int GetProjectNodeWidth(Graphics graphics, NodeInfo nodeInfo)
        {
            return GetTextWidth(graphics, nodeInfo.Text, ProjectFont);
        }
        /// <summary>
        /// Measured with the editor font and tabbed format so it matches the way PaintReference
        /// lays out the text.
        /// </summary>
        private int GetReferenceWidth(Graphics graphics, NodeInfo nodeInfo)
        {
            return (int)SyntaxPainter.GetTextWidth(graphics, nodeInfo.Text, EditorFont, SyntaxPainter.TabbedFormat);
        }
        private int GetSourceFileWidth(Graphics graphics, NodeInfo nodeInfo)
        {
            return GetTextWidth(graphics, System.IO.Path.GetFileName(nodeInfo.Text), SourceFileFont);
        }
        /// <summary>
        /// Rounds the measured width up so a fractional width never clips the last character.
        /// </summary>
        private int GetTextWidth(Graphics graphics, string text, Font font)
        {
            return (int)Math.Ceiling(graphics.MeasureString(text, font).Width);
        }
        private int GetTypeWidth(Graphics graphics, NodeInfo nodeInfo)
        {
            return GetTextWidth(graphics, nodeInfo.Text, TypeFont);
        }
        /// <summary>
        /// Each row height is the height of the matching font, cached until the fonts are
        /// invalidated.
        /// </summary>
        public int MemberHeight
        {
            get
            {
                if (_MemberHeight <= 0)
                    _MemberHeight = MemberFont.Height;

                return _MemberHeight;
            }
        }
        public int NamespaceLineHeight
        {
            get
            {
                if (_NamespaceLineHeight <= 0)
                    _NamespaceLineHeight = NamespaceFont.Height;

                return _NamespaceLineHeight;
            }
        }
        public int ProjectNodeHeight
        {
            get
            {
                if (_ProjectNodeHeight <= 0)
                    _ProjectNodeHeight = ProjectFont.Height;

                return _ProjectNodeHeight;
            }
        }
        public int ReferenceLineHeight
        {
            get
            {
                if (_ReferenceLineHeight <= 0)
                    _ReferenceLineHeight = EditorFont.Height;

                return _ReferenceLineHeight;
            }
        }
        public int SourceFileHeight
        {
            get
            {
                if (_SourceFileHeight <= 0)
                    _SourceFileHeight = SourceFileFont.Height;

                return _SourceFileHeight;
            }
        }
        public int TypeLineHeight
        {
            get
            {
                if (_TypeLineHeight <= 0)
                    _TypeLineHeight = TypeFont.Height;

                return _TypeLineHeight;
            }
        }
        /// <summary>
        /// Row height follows the node's font: references use the editor font, category nodes their
        /// own, and unknown kinds also use the editor font.
        /// </summary>
        void tlReferences_CalcNodeHeight(object sender, CalcNodeHeightEventArgs e)
        {
            NodeInfo nodeInfo = GetNodeInfo(e.Node);
            
            if (nodeInfo == null)
                return;

            if (nodeInfo.IsReference)
            {
                e.NodeHeight = ReferenceLineHeight;
                return;
            }

            if (nodeInfo.Element is IMemberElement)
            {
                e.NodeHeight = MemberHeight;
                return;
            }

            if (nodeInfo.Element is ITypeElement)
            {
                e.NodeHeight = TypeLineHeight;
                return;
            }

            if (nodeInfo.Element is INamespaceElement)
            {
                e.NodeHeight = NamespaceLineHeight;
                return;
            }

            if (nodeInfo.Element is ISourceFile)
            {
                e.NodeHeight = SourceFileHeight;
                return;
            }

            if (nodeInfo.Element is IProjectElement)
            {
                e.NodeHeight = ProjectNodeHeight;
                return;
            }

            e.NodeHeight = ReferenceLineHeight;
        }

        /// <summary>
        /// Character bounds of the highlighted part of the reference being painted; PaintReference
        /// sets them just before painting tokens, and GetEmphasis reads them during that call.
        /// </summary>
        int _StartNormalHighlight;
        int _StopNormalHighlight;

        /// <summary>
        /// Strict comparisons: with LeftText of 4 characters, 20 in total and RightText of 10, the
        /// bounds are 4 and 11, so columns 5 to 10 are painted normal and the rest muted.
        /// </summary>
        public CodeEmphasis GetEmphasis(int column)
        {
            if (column > _StartNormalHighlight && 
                column < _StopNormalHighlight)
                return CodeEmphasis.Normal;
            else
                return CodeEmphasis.Muted;
        }

        /// <summary>
        /// The status label and the tree views are shown alternately, so a visible label means the
        /// views are hidden.
        /// </summary>
        private bool ReferencesAreHidden
        {
            get
            {
                return lblMainStatus.Visible;
            }
        }
        /// <summary>
        /// Shows the tree, status bar and preview together and hides the message label, or the
        /// reverse.
        /// </summary>
        private void ShowReferenceViews(bool shouldShow)
        {
            tlReferences.Visible = shouldShow;

            if (shouldShow)
                stcStatus.Visibility = BarItemVisibility.Always;
            else
                stcStatus.Visibility = BarItemVisibility.Never;

            ShowCodeView(shouldShow);

            lblMainStatus.Visible = !shouldShow;
        }
        private void UpdateUI()
        {
        }
#endregion

#region Column sizing

        public static bool IsVisible
        {
            get { return _Visible; }
        }
        /// <summary>
        /// Sets the single column to the wider of the visible area minus 12 pixels and the widest
        /// visible row, left offset plus content; the finally block applies the width even when
        /// there are no rows.
        /// </summary>
        private void CalculateColumnWidth()
        {
            Rectangle emptyRect = tlReferences.ViewInfo.EmptyArea;
            int maxWidth = emptyRect.Width - 12;

            Graphics graphics = Graphics.FromHwnd(tlReferences.Handle);

            try
            {
                ArrayList rowsInfo = tlReferences.ViewInfo.RowsInfo.Rows;

                if (rowsInfo.Count < 1)
                    return;

                RowInfo firstNode = rowsInfo[0] as RowInfo;

                if (firstNode == null)
                    return;


                foreach (RowInfo rowInfo in rowsInfo)
                {
                    NodeInfo nodeInfo = rowInfo.Node.Tag as NodeInfo;

                    if (nodeInfo == null)
                        continue;

                    ArrayList cells = rowInfo.Cells;

                    if (cells == null || cells.Count == 0)
                    {
                        Log.SendError("ReferencesWindow - CalculateColumnWidth can't access cells array.");
                        continue;
                    }

                    CellInfo firstColumnCell = rowInfo.Cells[0] as CellInfo;
                    int currentWidth = firstColumnCell.Bounds.Left + GetCellWidth(graphics, nodeInfo);

                    if (currentWidth > maxWidth)
                        maxWidth = currentWidth;
                }
            }
            finally
            {
                trLsReferences.Width = maxWidth;
            }
        }
        private bool InLandscapeMode
        {
            get
            {
                return btnLandscape.Down;
            }
        }
        /// <summary>
        /// Reads as whether the width timer is pending; setting true restarts the 900 ms countdown
        /// and false stops it.
        /// </summary>
        public bool NeedToCalculateColumnWidth
        {
            get
            {
                return tmrCalculateColumnWidth.Enabled;
            }
            set
            {
                tmrCalculateColumnWidth.Enabled = false;

                if (tmrCalculateColumnWidth.Enabled)
                    tmrCalculateColumnWidth = RecreateTimer(new EventHandler(tmrCalculateColumnWidth_Tick), tmrCalculateColumnWidth.Interval);

                if (value)
                    tmrCalculateColumnWidth.Enabled = true;
            }
        }
        /// <summary>
        /// Emulates a radio group: only the button going down acts, and clearing the others raises
        /// this handler again for them, where it returns at once.
        /// </summary>
        private void OrientationButton_DownChanged(object sender, ItemClickEventArgs e)
        {
            BarButtonItem btn = sender as BarButtonItem;

            if (btn == null)
                return;

            if (btn.Down)
            {
                btnPortrait.Down = (sender == btnPortrait);
                btnLandscape.Down = (sender == btnLandscape);
                btnReferencesOnly.Down = (sender == btnReferencesOnly);
                SaveSettings();
                OrientationChanged();
            }
        }
        /// <summary>
        /// Reshows the preview if results exist, redocks it for the layout and reapplies the stored
        /// share.
        /// </summary>
        private void OrientationChanged()
        {
            ShowCodeView(_References != null && _References.Count > 0);
            SetOrientation(_LastSplitterPercentage);
            SplitterPercentage = _LastSplitterPercentage;
        }
        private void ReferencesWindow_Resize(object sender, EventArgs e)
        {
            ResetUpdateSplitterTimer();
        }
        /// <summary>
        /// Docks the preview and splitter on the right in landscape and at the bottom otherwise.
        /// </summary>
        public void SetOrientation(double splitterPercentage)
        {
            if (InLandscapeMode)
            {
                splitter1.Dock = DockStyle.Right;
                pnlCodePreview.Dock = DockStyle.Right;
            }
            else
            {
                splitter1.Dock = DockStyle.Bottom;
                pnlCodePreview.Dock = DockStyle.Bottom;
            }
        }
        /// <summary>
        /// Stores the share the user dragged to, so it survives layout changes and resizes.
        /// </summary>
        private void splitter1_SplitterMoved(object sender, SplitterEventArgs e)
        {
            _LastSplitterPercentage = SplitterPercentage;
            SaveSettings();
        }
        /// <summary>
        /// Converts between a share and pixels along the current axis; 0.25 of a 700 pixel wide
        /// panel sets the preview to 175 pixels.
        /// </summary>
        public double SplitterPercentage
        {
            get
            {
                if (InLandscapeMode)
                    return (double)pnlCodePreview.Width / (double)pnlReferences.Width;

                return (double)pnlCodePreview.Height / (double)pnlReferences.Height;
            }
            set
            {
                if (InLandscapeMode)
                    pnlCodePreview.Width = (int)Math.Round(value * pnlReferences.Width);
                else
                    pnlCodePreview.Height = (int)Math.Round(value * pnlReferences.Height);
            }
        }
        /// <summary>
        /// Expanding or collapsing changes which rows are visible, so the column width is
        /// recalculated at once.
        /// </summary>
        void tlReferences_AfterCollapseOrExpand(object sender, NodeEventArgs e)
        {
            CalculateColumnWidth();
        }
        private void tlReferences_SizeChanged(object sender, EventArgs e)
        {
            tlReferences.LayoutChanged();
            NeedToCalculateColumnWidth = true;
        }

#endregion

#region Support

        /// <summary>
        /// Looks only at the first child; a node with no children gives Unknown.
        /// </summary>
        private NodeType GetChildNodeType(TreeListNode node)
        {
            if (node == null)
                return NodeType.Unknown;

            NodeInfo nodeInfo = GetNodeInfo(node.FirstNode);
            
            if (nodeInfo == null)
                return NodeType.Unknown;

            return nodeInfo.NodeType;
        }
        private NodeInfo GetNodeInfo(TreeListNode node)
        {
            if (node == null)
                return null;

            return node.Tag as NodeInfo;
        }
        /// <summary>
        /// Follows the first child down to a leaf; a leaf is returned as is.
        /// </summary>
        private TreeListNode GetReferenceNode(TreeListNode node)
        {
            if (node == null)
                return null;

            TreeListNode childNode = node;
            while (childNode.FirstNode != null)
            {
                childNode = childNode.FirstNode;
            }
            return childNode;
        }
#endregion

#region Drawing Support

        /// <summary>
        /// Fills the button with the editor background and draws a blended border, then redraws
        /// each side in the full colour one pixel short of the corners, so the corners keep the
        /// blended tone.
        /// </summary>
        private void DrawButtonBackground(CustomDrawNodeButtonEventArgs e)
        {
            Rectangle rect = e.Bounds;
            rect.Width -= 1;
            rect.Height -= 1;

            Color backgroundColor = SolriNex.VSSettings.BackgroundColor;
            SolidBrush brush = new SolidBrush(backgroundColor);
            e.Graphics.FillRectangle(brush, rect);
            brush.Dispose();

            Pen pen = new Pen(SolriNex.Color.Blend(_ExpandCollapseButtonLineColor, backgroundColor, 33));
            e.Graphics.DrawRectangle(pen, rect);
            pen.Dispose();

            // Now, have to draw the line again.
            pen = new Pen(_ExpandCollapseButtonLineColor);
            e.Graphics.DrawLine(pen, rect.Left + 1, rect.Top, rect.Right - 1, rect.Top);
            e.Graphics.DrawLine(pen, rect.Left + 1, rect.Bottom, rect.Right - 1, rect.Bottom);
            e.Graphics.DrawLine(pen, rect.Left, rect.Top + 1, rect.Left, rect.Bottom - 1);
            e.Graphics.DrawLine(pen, rect.Right, rect.Top + 1, rect.Right, rect.Bottom - 1);
            pen.Dispose();
        }
        /// <summary>
        /// Draws the horizontal bar always and adds the vertical bar only for collapsed nodes, 2
        /// pixels inside the button.
        /// </summary>
        private void DrawButtonPlusOrMinus(CustomDrawNodeButtonEventArgs e)
        {
            Rectangle rect = e.Bounds;
            rect.Inflate(-2, -2);

            int verticalMiddle = rect.Top + (rect.Height / 2);

            Pen pen = new Pen(_ExpandCollapsePlusMinusLineColor);
            e.Graphics.DrawLine(pen, rect.Left, verticalMiddle, rect.Right - 1, verticalMiddle);

            if (!e.Expanded)
            {
                int horizontalMiddle = rect.Left + (rect.Width / 2);
                e.Graphics.DrawLine(pen, horizontalMiddle, rect.Top, horizontalMiddle, rect.Bottom - 1);
            }

            pen.Dispose();
        }
        /// <summary>
        /// Clears the cell, draws the text and appends the summary when one exists.
        /// </summary>
        private void DrawNode(CustomDrawNodeCellEventArgs e, string text, string summary, Font font, Color color)
        {
            PaintBackground(e);
            SolidBrush brush = new SolidBrush(color);
            e.Graphics.DrawString(text, font, brush, e.Bounds);
            brush.Dispose();

            if (SolriNex.StrUtil.IsNullOrEmpty(summary))
                return;

            DrawSummary(e, text, summary, font);
        }
        /// <summary>
        /// Fills the indicator shape in full colour when the tree is focused; otherwise it uses a
        /// blend with the background plus a full-colour outline.
        /// </summary>
        private void DrawNodeIndicator(CustomDrawNodeIndicatorEventArgs e, bool isFocused)
        {
            Rectangle rect = e.Bounds;
            rect.Width -= 1;
            GraphicsPath path = GetIndicatorGraphicsPath(rect);
            Color color;

            if (isFocused)
                color = _IndicatorColor;
            else
                color = SolriNex.Color.Blend(_IndicatorColor, SolriNex.VSSettings.BackgroundColor, 25);

            SolidBrush brush = new SolidBrush(color);

            SmoothingMode smoothingMode = e.Graphics.SmoothingMode;
            e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;

            e.Graphics.FillPath(brush, path);

            if (!isFocused)
            {
                Pen pen = new Pen(_IndicatorColor);
                e.Graphics.DrawPath(pen, path);
                pen.Dispose();
            }

            e.Graphics.SmoothingMode = smoothingMode;
            brush.Dispose();
        }
        /// <summary>
        /// Clears the indicator column and draws a separator line on its right edge.
        /// </summary>
        private void DrawNodeIndicatorBackground(CustomDrawNodeIndicatorEventArgs e)
        {
            Rectangle rect = e.Bounds;
            SolidBrush brush = new SolidBrush(SolriNex.VSSettings.BackgroundColor);
            e.Graphics.FillRectangle(brush, rect);
            brush.Dispose();

            int x = rect.Right - 1;

            Pen pen = new Pen(_SeparatorLineColor);
            e.Graphics.DrawLine(pen, x, rect.Top, x, rect.Bottom);
            pen.Dispose();
        }

        /// <summary>
        /// Draws one outline ring around rect expanded by offset pixels at the given alpha; an edge
        /// is left open when its side is clipped, so a clipped outline continues past the view
        /// border.
        /// </summary>
        private void DrawSelectionLines(Graphics graphics, Rectangle rect, int alpha, int offset, bool drawLeftEdge, bool drawRightEdge)
        {
            Pen pen = new Pen(Color.FromArgb(alpha, _RowHighlightColor));

            int rightDrift = 0;

            if (drawRightEdge)
            {
                rightDrift = offset;
                graphics.DrawLine(pen, rect.Right + rightDrift + 1, rect.Y - offset - 1, rect.Right + rightDrift + 1, rect.Bottom + offset);
            }

            int left;

            if (drawLeftEdge)
                left = rect.X - offset;
            else
                left = rect.X;

            graphics.DrawLine(pen, left, rect.Y - offset - 1, rect.Right + rightDrift, rect.Y - offset - 1);

            if (drawLeftEdge)
                graphics.DrawLine(pen, left - 1, rect.Y - offset - 1, left - 1, rect.Bottom + offset);

            graphics.DrawLine(pen, left, rect.Bottom + offset, rect.Right + rightDrift, rect.Bottom + offset);

            pen.Dispose();
        }
        /// <summary>
        /// Places the summary after the text plus the spacing and aligns its bottom with the cell's
        /// bottom, so a smaller summary font sits on the same line.
        /// </summary>
        private void DrawSummary(CustomDrawNodeCellEventArgs e, string parentText, string summary, Font parentFont)
        {
            SizeF parentSize = e.Graphics.MeasureString(parentText, parentFont, int.MaxValue);
            int parentTextWidth = (int)Math.Ceiling(parentSize.Width);
            int summaryHeight = (int)Math.Ceiling(e.Graphics.MeasureString(summary, SummaryFont, int.MaxValue).Height);
            SolidBrush brush = new SolidBrush(_SummaryColor);
            e.Graphics.DrawString(summary, SummaryFont, brush, e.Bounds.X + parentTextWidth + ReferencesWindow.INT_SummarySpacing, e.Bounds.Bottom - summaryHeight);
            brush.Dispose();
        }
        /// <summary>
        /// Centres a 16 pixel icon in the target, e.g. a 22 by 26 panel draws it 3 pixels in and 5
        /// down; an index outside the list draws nothing and returns false.
        /// </summary>
        private bool DrawTransparentImage(Graphics graphics, int imageIndex, Rectangle targetRect, ImageList imageList)
        {
            int y = targetRect.Y + (targetRect.Height - ReferencesWindow.INT_IconSide) / 2;
            int x = targetRect.X + (targetRect.Width - ReferencesWindow.INT_IconSide) / 2;
            Rectangle destinationRect = new Rectangle(x, y, ReferencesWindow.INT_IconSide, ReferencesWindow.INT_IconSide);

            if (imageIndex < 0 || imageIndex >= imageList.Images.Count)
                return false;

            graphics.DrawImage(imageList.Images[imageIndex], destinationRect, 0, 0, ReferencesWindow.INT_IconSide, ReferencesWindow.INT_IconSide, GraphicsUnit.Pixel, _TransparentImageAttributes);
            return true;
        }
        private bool DrawTransparentSourceModelIcon(Graphics graphics, int imageIndex, Rectangle targetRect)
        {
            return DrawTransparentImage(graphics, imageIndex, targetRect, SolriNex.Resources.SourceModelImages);
        }
        /// <summary>
        /// Scales a fixed shape by the smaller of the width and height ratios so it keeps its
        /// proportions, then centres it vertically; ten points give three cubic Bezier segments. A
        /// 17 by 20 rectangle gives a scale of about 0.1015.
        /// </summary>
        private GraphicsPath GetIndicatorGraphicsPath(Rectangle bounds)
        {
            float width = bounds.Width;
            float height = bounds.Height;

            float xPointOnePosition = 165.99995f, yPointOnePosition = 98.59569f;
            float xPointTwoPosition = 0f, yPointTwoPosition = 197.00000f;
            float xPointThreePosition = 0f, yPointThreePosition = 0f;
            float xPointFourPosition = 50.22157f, yPointFourPosition = 150.38391f;
            float xPointFivePosition = 52.40054f, yPointFivePosition =  52.00901f;

            PointF[] points = new PointF[]
                {
                    new PointF(xPointOnePosition,  yPointOnePosition),  // Right Middle
                    new PointF(xPointOnePosition,  yPointOnePosition),  // Right Middle
                    new PointF(xPointTwoPosition,  yPointTwoPosition),  // Bottom Left
                    new PointF(xPointTwoPosition,  yPointTwoPosition),  // bottom Left
                    new PointF(xPointFourPosition, yPointFourPosition), // Middle

                    new PointF(xPointFivePosition, yPointFivePosition), // Middle
                    new PointF(xPointThreePosition,yPointThreePosition),// Top Left

                    new PointF(xPointThreePosition,yPointThreePosition),// Top Left
                    new PointF(xPointOnePosition,  yPointOnePosition),  // Right Middle
                    new PointF(xPointOnePosition,  yPointOnePosition)   // Right Middle
                };

            float boundsWidth = xPointOnePosition - xPointThreePosition;
            float boundsHeight = yPointTwoPosition - yPointThreePosition;

            GraphicsPath graphicsPath = new GraphicsPath();

            Matrix matrix = new Matrix();

            float widthScale = width / boundsWidth;
            float heightScale = height / boundsHeight;
            float minScale = Math.Min(widthScale, heightScale);

            matrix.Scale(minScale, minScale);
            graphicsPath.AddBeziers(points);
            graphicsPath.Transform(matrix);
            matrix.Dispose();

            Matrix translateMatrix = new Matrix();
            translateMatrix.Translate(bounds.Left, bounds.Top + (height - (minScale*boundsHeight))/2 - 1);

            graphicsPath.Transform(translateMatrix);
            translateMatrix.Dispose();

            return graphicsPath;
        }
        /// <summary>
        /// Fills the cell with the tree appearance's own back brush.
        /// </summary>
        private void PaintBackground(CustomDrawNodeCellEventArgs e)
        {
            e.Graphics.FillRectangle(e.Appearance.GetBackBrush(e.Cache), e.Bounds);
        }
        /// <summary>
        /// Paints the line background with the emphasis band between the two x positions in the
        /// highlight colour.
        /// </summary>
        private void PaintBackground(CustomDrawNodeCellEventArgs e, int emphasisStartX, int emphasisEndX, int leftPixel)
        {
            SolidBrush backBrush = new SolidBrush(SolriNex.VSSettings.BackgroundColor);
            SolidBrush emphasisBrush = new SolidBrush(_HighlightColor);
            
            SyntaxPainter.PaintLineBackground(e.Graphics, e.Bounds, leftPixel, LineEmphasis.Normal, emphasisStartX, emphasisEndX, backBrush, emphasisBrush);
            
            backBrush.Dispose();
            emphasisBrush.Dispose();
        }
        private void PaintMember(CustomDrawNodeCellEventArgs e, NodeInfo nodeInfo)
        {
            DrawNode(e, nodeInfo.Text, nodeInfo.Summary, MemberFont, _MemberColor);
        }
        private void PaintNamespaceNode(CustomDrawNodeCellEventArgs e, NodeInfo nodeInfo)
        {
            DrawNode(e, nodeInfo.Text, nodeInfo.Summary, NamespaceFont, _NamespaceNodeColor);
        }
        /// <summary>
        /// Paints a reference line: with no tokens the text is drawn plainly with a band measured
        /// from LeftText and CenterText; otherwise the painter draws tokens and the band it
        /// computed, and GetEmphasis mutes the text outside the highlight.
        /// </summary>
        private void PaintReference(CustomDrawNodeCellEventArgs e, NodeInfo nodeInfo)
        {
            string languageID = nodeInfo.LanguageID;
            string fullText = nodeInfo.Text;
            string leftText = nodeInfo.LeftText;
            int fullTextLength = fullText.Length;

            if (_SpaceWidth == 0)
                _SpaceWidth = (int)SyntaxPainter.GetTextWidth(e.Graphics, " ", EditorFont, SyntaxPainter.TabbedFormat);

            TokenCollection tokens = nodeInfo.Tokens;

            _StartNormalHighlight = leftText.Length;
            _StopNormalHighlight = fullTextLength - nodeInfo.RightText.Length + 1;

            int emphasisStartX;
            int emphasisEndX;

            SyntaxPainter.GetEmphasisCoordinates(e.Graphics, tokens, fullText, languageID, _StartNormalHighlight, _StopNormalHighlight, EditorFont, EditorBoldFont, SyntaxPainter.TabbedFormat, _SpaceWidth, out emphasisStartX, out emphasisEndX);

            int leftPixel = 0;

            if (tokens.Count == 0)
            {
                int startOfEmphasis = (int)Math.Ceiling(e.Graphics.MeasureString(nodeInfo.LeftText, EditorFont, int.MaxValue, SyntaxPainter.TabbedFormat).Width);
                int lengthOfEmphasis = (int)Math.Ceiling(e.Graphics.MeasureString(nodeInfo.CenterText, EditorFont, int.MaxValue, SyntaxPainter.TabbedFormat).Width);
                
                PaintBackground(e, startOfEmphasis, startOfEmphasis + lengthOfEmphasis, leftPixel);
            
                SolidBrush drawingBrush = new SolidBrush(SolriNex.VSSettings.PlainText.ForegroundColor);
                e.Graphics.DrawString(fullText, EditorFont, drawingBrush, e.Bounds.X, e.Bounds.Y, SyntaxPainter.TabbedFormat);
                drawingBrush.Dispose();
            }
            else
            {
                PaintBackground(e, emphasisStartX, emphasisEndX, leftPixel);
                SyntaxPainter.PaintForegroundTokens(e.Graphics, e.Bounds, tokens, fullText, languageID, EditorFont, EditorBoldFont, _SpaceWidth, false, 0, SyntaxPainter.TabbedFormat, GetEmphasis);
            }
        }
        private void PaintProjectNode(CustomDrawNodeCellEventArgs e, NodeInfo nodeInfo)
        {
            DrawNode(e, nodeInfo.Text, nodeInfo.Summary, ProjectFont, _ProjectNodeColor);
        }
        private void PaintSourceFile(CustomDrawNodeCellEventArgs e, NodeInfo nodeInfo)
        {
            DrawNode(e, System.IO.Path.GetFileName(nodeInfo.Text), nodeInfo.Summary, SourceFileFont, _SourceFileColor);
        }
        private void PaintType(CustomDrawNodeCellEventArgs e, NodeInfo nodeInfo)
        {
            DrawNode(e, nodeInfo.Text, nodeInfo.Summary, TypeFont, _TypeColor);
        }

        /// <summary>
        /// Uses the highlight image list, unlike the tree icons, and draws nothing when no parent
        /// icon is set.
        /// </summary>
        private void pnlIcon_Paint(object sender, PaintEventArgs e)
        {
	    if (_ParentIconIndex < 0)
		    return;

            DrawTransparentImage(e.Graphics, _ParentIconIndex, pnlIcon.ClientRectangle, DevExpress.SolriNex.Core.SolriNex.Resources.SourceModelHighlightImages);
        }
        /// <summary>
        /// Replaces the default expand button drawing entirely.
        /// </summary>
        private void tlReferences_CustomDrawNodeButton(object sender, CustomDrawNodeButtonEventArgs e)
        {
            DrawButtonBackground(e);
            DrawButtonPlusOrMinus(e);
            e.Handled = true;
        }
        /// <summary>
        /// Paints every node itself; category nodes compute their summary once, store it on the
        /// NodeInfo, then use the painter for their kind; unknown kinds fall back to default
        /// drawing.
        /// </summary>
        private void tlReferences_CustomDrawNodeCell(object sender, CustomDrawNodeCellEventArgs e)
        {
            TreeListNode node = e.Node;
            NodeInfo nodeInfo = GetNodeInfo(node);

            if (nodeInfo == null)
                return;

            if (nodeInfo.IsReference)
            {
                PaintReference(e, nodeInfo);
            }
            else
            {
                if (nodeInfo.Summary == null)
                {
                    string summary = string.Empty;
                    NodeType nodeType = nodeInfo.NodeType;
                    NodeType childNodeType = GetChildNodeType(node);
                    int childCount = node.Nodes.Count;
                    string refText = string.Empty;
                    int refCount = nodeInfo.GetTotalRefCount(node);

                    // The suffix depends on the children: "in N files" over files, "in N types"
                    // over types, "in N members" for a type node over other nodes, and none
                    // directly above references; e.g. "(3 refs in 2 files)".
                    if (childNodeType != NodeType.Reference)
                    {
                        if (childNodeType == NodeType.File)
                        {
                            if (childCount == 1)
                                refText = " in 1 file";
                            else
                                refText = string.Format(" in {0} files", childCount);
                        }
                        else if (childNodeType == NodeType.Type)
                        {
                            if (childCount == 1)
                                refText = " in 1 type";
                            else
                                refText = string.Format(" in {0} types", childCount);
                        }
                        else if (nodeType == NodeType.Type)
                        {
                            if (childCount == 1)
                                refText = " in 1 member";
                            else
                                refText = string.Format(" in {0} members", childCount);
                        }
                    }

                    string strReferences;
                    
                    if (refCount == 1)
                        strReferences = "1 ref";
                    else
                        strReferences = string.Format("{0} refs", refCount);

                    summary = string.Format("({0}{1})", strReferences, refText);
                    nodeInfo.SetSummary(summary);
                }

                switch (nodeInfo.NodeType)
                {
                    case NodeType.Member:
                        PaintMember(e, nodeInfo);
                        break;
                    case NodeType.Type:
                        PaintType(e, nodeInfo);
                        break;
                    case NodeType.Namespace:
                        PaintNamespaceNode(e, nodeInfo);
                        break;
                    case NodeType.File:
                        PaintSourceFile(e, nodeInfo);
                        break;
                    case NodeType.Project:
                        PaintProjectNode(e, nodeInfo);
                        break;
                    default:
                        return;
                }
            }
            
            // Records the bounds widened by the icon side so the top-layer pass can outline the
            // selected row.
            if (node.Selected)
            {
                _SelectionRect = new Rectangle(e.Bounds.X - ReferencesWindow.INT_IconSide,
                                   e.Bounds.Y - 1,
                                   e.Bounds.Width + ReferencesWindow.INT_IconSide - 1,
                                   e.Bounds.Height + 1);
            }

            e.Handled = true;
        }
        /// <summary>
        /// Category icons are drawn at half opacity; reference nodes return without handling,
        /// leaving their image to the tree.
        /// </summary>
        private void tlReferences_CustomDrawNodeImages(object sender, CustomDrawNodeImagesEventArgs e)
        {
            NodeInfo nodeInfo = GetNodeInfo(e.Node);

            if (nodeInfo == null)
                return;

            if (nodeInfo.IsReference)
                return;

            e.Handled = DrawTransparentSourceModelIcon(e.Graphics, e.StateImageIndex, e.Bounds);
        }
        /// <summary>
        /// Always clears the indicator column and draws the indicator only on selected rows,
        /// brighter when the tree has focus.
        /// </summary>
        private void tlReferences_CustomDrawNodeIndicator(object sender, CustomDrawNodeIndicatorEventArgs e)
        {
            DrawNodeIndicatorBackground(e);

            if (e.Node.Selected)
                DrawNodeIndicator(e, tlReferences.Focused);

            e.Handled = true;
        }
        /// <summary>
        /// Draws three outline rings around the selected leaf with alpha 223, 96 and 42, each 32
        /// higher when the tree is focused; the rectangle is clipped to the visible area and
        /// clipped sides are left open.
        /// </summary>
        private void tlReferences_CustomDrawTopLayer(object sender, DevExpress.ZenmeRix.Controls.XtraTreeList.CustomDrawEmptyAreaEventArgs e)
        {
            if (_SelectionRect == Rectangle.Empty)
                return;

            if (tlReferences.Selection == null)
                return;

            if (tlReferences.Selection.Count != 1)
                return;
            
            TreeListNode selectedItem = tlReferences.Selection[0];
            
            if (selectedItem == null)
                return;

            TreeListNode referenceNode = GetReferenceNode(selectedItem);

            if (referenceNode == null)
                return;

            Rectangle cellRect = GetCellRect(referenceNode, 0);

            if (cellRect == Rectangle.Empty)
                return;

            Graphics graphics = e.Graphics;
            int referenceWidth = GetReferenceWidth(graphics, GetNodeInfo(referenceNode)) + ReferencesWindow.INT_IconSide + 2;
            cellRect.Width = referenceWidth;
            bool drawRightEdge = true;

            Rectangle emptyAreaRect = tlReferences.ViewInfo.EmptyArea;
            int emptyAreaLeft = emptyAreaRect.Left + tlReferences.ViewInfo.ViewRects.IndicatorWidth;

            if (cellRect.Right > emptyAreaRect.Right)
            {
                drawRightEdge = false;
                cellRect.Width = emptyAreaRect.Right - cellRect.Left;
            }
            else if (cellRect.Right < emptyAreaLeft)
            {
                drawRightEdge = false;
            }

            bool drawLeftEdge = true;

            if (cellRect.Left < emptyAreaLeft)
            {
                drawLeftEdge = false;
                cellRect = new Rectangle(emptyAreaLeft, cellRect.Y, cellRect.Right - emptyAreaLeft, cellRect.Height);
            }
            else if (cellRect.Left > emptyAreaRect.Width)
            {
                drawLeftEdge = false;
            }

            int extra = 0;
            if (tlReferences.Focused)
                extra = 32;

            DrawSelectionLines(graphics, cellRect, 223 + extra, 0, drawLeftEdge, drawRightEdge);
            DrawSelectionLines(graphics, cellRect, 96 + extra, 1, drawLeftEdge, drawRightEdge);
            DrawSelectionLines(graphics, cellRect, 42 + extra, 2, drawLeftEdge, drawRightEdge);
        }

#endregion

#region Time Tracking Support
        /// <summary>
        /// Returns the stored seconds, or -1 when the location is not tracked.
        /// </summary>
        private double GetSearchTime(string elementLocation)
        {
            if (_SlowElements.Contains(elementLocation))
            {
                return (double)_SlowElements[elementLocation];
            }

            return -1;
        }
        private void StopTrackingSearchTime(string elementLocation)
        {
            if (_SlowElements.Contains(elementLocation))
            {
                _SlowElements.Remove(elementLocation);
            }
        }
        /// <summary>
        /// The old entry is removed first because Hashtable.Add throws on a duplicate key.
        /// </summary>
        private void TrackSearchTime(string elementLocation, double totalSearchTime)
        {
            StopTrackingSearchTime(elementLocation);
            _SlowElements.Add(elementLocation, totalSearchTime);
        }
#endregion
#region Settings


        private DevExpress.SolriNex.Core.DecoupledStorage GetStorage()
        {
            return SolriNex.Options.GetStorage(ReferencesWindow.STR_ToolWindowsCategory, ReferencesWindow.STR_ReferencesOptionsPage);
        }
        /// <summary>
        /// Reads every setting with a default; the loading flag stops setters and handlers from
        /// saving or rebuilding partway, and colours are applied in the finally block even if
        /// reading fails.
        /// </summary>
        public void LoadSettings()
        {
            _LoadingSettings = true;

            try
            {
                using (DevExpress.SolriNex.Core.DecoupledStorage storage = GetStorage())
                {
                    _IgnorePrimitiveTypesInLiveSyncMode = storage.ReadBoolean(ReferencesWindow.STR_Behavior, ReferencesWindow.STR_IgnorePrimitives, true);

                    _LastSplitterPercentage = storage.ReadDouble(ReferencesWindow.STR_LayoutKey, ReferencesWindow.STR_SplitterPos, 0.25);

                    FontSize = (float)storage.ReadDouble(ReferencesWindow.STR_FontKey, ReferencesWindow.STR_Size, 0);
                    FontFamilyName = storage.ReadString(ReferencesWindow.STR_FontKey, ReferencesWindow.STR_Name, "");
                    FontScale = (float)storage.ReadDouble(ReferencesWindow.STR_FontKey, ReferencesWindow.STR_Scale, 1);
                    CategoryFontFamilyName = storage.ReadString(ReferencesWindow.STR_FontKey, ReferencesWindow.STR_CategoryName, "Arial");

                    btnShowProjectNodes.Down = storage.ReadBoolean(ReferencesWindow.STR_ShowKey, ReferencesWindow.STR_Projects, false);
                    btnShowFiles.Down = storage.ReadBoolean(ReferencesWindow.STR_ShowKey, ReferencesWindow.STR_Files, false);
                    btnShowNamespaces.Down = storage.ReadBoolean(ReferencesWindow.STR_ShowKey, ReferencesWindow.STR_Namespaces, true);
                    btnShowClasses.Down = storage.ReadBoolean(ReferencesWindow.STR_ShowKey, ReferencesWindow.STR_Classes, true);
                    btnShowMembers.Down = storage.ReadBoolean(ReferencesWindow.STR_ShowKey, ReferencesWindow.STR_Members, true);

                    btnLandscape.Down = storage.ReadBoolean(ReferencesWindow.STR_OrientationKey, ReferencesWindow.STR_Landscape, true);
                    btnPortrait.Down = storage.ReadBoolean(ReferencesWindow.STR_OrientationKey, ReferencesWindow.STR_Portrait, false);
                    btnReferencesOnly.Down = storage.ReadBoolean(ReferencesWindow.STR_OrientationKey, ReferencesWindow.STR_ReferencesOnly, false);

                    btnSortAlphabetically.Down = storage.ReadBoolean(ReferencesWindow.STR_SortKey, ReferencesWindow.STR_Alphabetical, true);
                    btnSortByReference.Down = storage.ReadBoolean(ReferencesWindow.STR_SortKey, ReferencesWindow.STR_ByRefCount, false);

                    _HighlightColor = storage.ReadColor(ReferencesWindow.STR_ColorsKey, ReferencesWindow.STR_Highlight, Color.FromArgb(254, 255, 169));
                    _MemberColor = storage.ReadColor(ReferencesWindow.STR_ColorsKey, ReferencesWindow.STR_Member, Color.FromArgb(57, 119, 213));
                    _TypeColor = storage.ReadColor(ReferencesWindow.STR_ColorsKey, ReferencesWindow.STR_Type, Color.FromArgb(95, 145, 221));
                    _StatusColor = storage.ReadColor(ReferencesWindow.STR_ColorsKey, ReferencesWindow.STR_Status, Color.FromArgb(95, 145, 221));
                    _CautionColor = storage.ReadColor(ReferencesWindow.STR_ColorsKey, ReferencesWindow.STR_Caution, Color.FromArgb(222, 96, 96));
                    _SourceFileColor = storage.ReadColor(ReferencesWindow.STR_ColorsKey, ReferencesWindow.STR_File, Color.FromArgb(159, 189, 235));
                    _NamespaceNodeColor = storage.ReadColor(ReferencesWindow.STR_ColorsKey, ReferencesWindow.STR_Namespace, Color.FromArgb(127, 167, 228));
                    _SummaryColor = storage.ReadColor(ReferencesWindow.STR_ColorsKey, ReferencesWindow.STR_Summary, Color.FromArgb(159, 189, 235));
                    _ExpandCollapseButtonLineColor = storage.ReadColor(ReferencesWindow.STR_ColorsKey, ReferencesWindow.STR_ExpandCollapseButton, Color.FromArgb(167, 198, 245));
                    _ExpandCollapsePlusMinusLineColor = storage.ReadColor(ReferencesWindow.STR_ColorsKey, ReferencesWindow.STR_ExpandCollapsePlusMinusLine, Color.FromArgb(104, 152, 224));
                    _ProjectNodeColor = storage.ReadColor(ReferencesWindow.STR_ColorsKey, ReferencesWindow.STR_Project, Color.FromArgb(168, 195, 236));
                    _IndicatorColor = storage.ReadColor(ReferencesWindow.STR_ColorsKey, ReferencesWindow.STR_Indicator, Color.FromArgb(131, 131, 253));
                    _SeparatorLineColor = storage.ReadColor(ReferencesWindow.STR_ColorsKey, ReferencesWindow.STR_SeparatorLine, Color.FromArgb(221, 232, 249));
                    LineColor = storage.ReadColor(ReferencesWindow.STR_ColorsKey, ReferencesWindow.STR_Line, Color.FromArgb(205, 221, 245));
                    _RowHighlightColor = storage.ReadColor(ReferencesWindow.STR_ColorsKey, ReferencesWindow.STR_RowHighlight, Color.FromArgb(161, 161, 255));

                    // Switching live sync on here also subscribes and runs a search immediately.
                    LiveSyncActive = storage.ReadBoolean(ReferencesWindow.STR_LiveSyncKey, ReferencesWindow.STR_Active, false);
                    codeView1.UseEditorFont = false;
                    codeView1.Font = EditorFont;

                    // Guarantees one layout and one sort button are down even with missing or
                    // conflicting stored values.
                    if (!btnReferencesOnly.Down && !btnPortrait.Down && !btnLandscape.Down)
                        btnLandscape.Down = true;

                    if (!btnSortAlphabetically.Down && !btnSortByReference.Down)
                        btnSortAlphabetically.Down = true;

                    btnVisualize.Down = storage.ReadBoolean(ReferencesWindow.STR_Processing, ReferencesWindow.STR_VisualizeReferenceSearch, true);
                }
            }
            finally
            {
                ColorsChanged();
                _LoadingSettings = false;
            }
        }
        /// <summary>
        /// Size and family are stored as 0 and "" when they equal the editor's, so a later editor
        /// font change is followed instead of being pinned.
        /// </summary>
        public void SaveSettings()
        {   
            if (_LoadingSettings)
                return;

            using (DevExpress.SolriNex.Core.DecoupledStorage storage = GetStorage())
            {
                storage.WriteDouble(ReferencesWindow.STR_LayoutKey, ReferencesWindow.STR_SplitterPos, _LastSplitterPercentage);
                storage.WriteDouble(ReferencesWindow.STR_FontKey, ReferencesWindow.STR_Scale, FontScale);

                if (FontSize == SolriNex.VSSettings.FontSize)
                    storage.WriteDouble(ReferencesWindow.STR_FontKey, ReferencesWindow.STR_Size, 0);
                else
                    storage.WriteDouble(ReferencesWindow.STR_FontKey, ReferencesWindow.STR_Size, FontSize);

                if (FontFamilyName == SolriNex.VSSettings.FontName)
                    storage.WriteString(ReferencesWindow.STR_FontKey, ReferencesWindow.STR_Name, "");
                else
                    storage.WriteString(ReferencesWindow.STR_FontKey, ReferencesWindow.STR_Name, FontFamilyName);

                storage.WriteString(ReferencesWindow.STR_FontKey, ReferencesWindow.STR_CategoryName, CategoryFontFamilyName);

                storage.WriteBoolean(ReferencesWindow.STR_ShowKey, ReferencesWindow.STR_Projects, btnShowProjectNodes.Down);
                storage.WriteBoolean(ReferencesWindow.STR_ShowKey, ReferencesWindow.STR_Namespaces, btnShowNamespaces.Down);
                storage.WriteBoolean(ReferencesWindow.STR_ShowKey, ReferencesWindow.STR_Files, btnShowFiles.Down);
                storage.WriteBoolean(ReferencesWindow.STR_ShowKey, ReferencesWindow.STR_Classes, btnShowClasses.Down);
                storage.WriteBoolean(ReferencesWindow.STR_ShowKey, ReferencesWindow.STR_Members, btnShowMembers.Down);

                storage.WriteBoolean(ReferencesWindow.STR_OrientationKey, ReferencesWindow.STR_Landscape, btnLandscape.Down);
                storage.WriteBoolean(ReferencesWindow.STR_OrientationKey, ReferencesWindow.STR_Portrait, btnPortrait.Down);
                storage.WriteBoolean(ReferencesWindow.STR_OrientationKey, ReferencesWindow.STR_ReferencesOnly, btnReferencesOnly.Down);

                storage.WriteBoolean(ReferencesWindow.STR_SortKey, ReferencesWindow.STR_Alphabetical, btnSortAlphabetically.Down);
                storage.WriteBoolean(ReferencesWindow.STR_SortKey, ReferencesWindow.STR_ByRefCount, btnSortByReference.Down);

                storage.WriteColor(ReferencesWindow.STR_ColorsKey, ReferencesWindow.STR_Highlight, _HighlightColor);
                storage.WriteColor(ReferencesWindow.STR_ColorsKey, ReferencesWindow.STR_Member, _MemberColor);
                storage.WriteColor(ReferencesWindow.STR_ColorsKey, ReferencesWindow.STR_Type, _TypeColor);
                storage.WriteColor(ReferencesWindow.STR_ColorsKey, ReferencesWindow.STR_Status, _StatusColor);
                storage.WriteColor(ReferencesWindow.STR_ColorsKey, ReferencesWindow.STR_Caution, _CautionColor);
                storage.WriteColor(ReferencesWindow.STR_ColorsKey, ReferencesWindow.STR_File, _SourceFileColor);
                storage.WriteColor(ReferencesWindow.STR_ColorsKey, ReferencesWindow.STR_Namespace, _NamespaceNodeColor);
                storage.WriteColor(ReferencesWindow.STR_ColorsKey, ReferencesWindow.STR_Summary, _SummaryColor);
                storage.WriteColor(ReferencesWindow.STR_ColorsKey, ReferencesWindow.STR_ExpandCollapseButton, _ExpandCollapseButtonLineColor);
                storage.WriteColor(ReferencesWindow.STR_ColorsKey, ReferencesWindow.STR_ExpandCollapsePlusMinusLine, _ExpandCollapsePlusMinusLineColor);
                storage.WriteColor(ReferencesWindow.STR_ColorsKey, ReferencesWindow.STR_Project, _ProjectNodeColor);
                storage.WriteColor(ReferencesWindow.STR_ColorsKey, ReferencesWindow.STR_Indicator, _IndicatorColor);
                storage.WriteColor(ReferencesWindow.STR_ColorsKey, ReferencesWindow.STR_Line, _LineColor);
                storage.WriteColor(ReferencesWindow.STR_ColorsKey, ReferencesWindow.STR_SeparatorLine, _SeparatorLineColor);
                storage.WriteColor(ReferencesWindow.STR_ColorsKey, ReferencesWindow.STR_RowHighlight, _RowHighlightColor);
                storage.WriteBoolean(ReferencesWindow.STR_LiveSyncKey, ReferencesWindow.STR_Active, LiveSyncActive);

                storage.WriteBoolean(ReferencesWindow.STR_Processing, ReferencesWindow.STR_VisualizeReferenceSearch, btnVisualize.Down);
            }
        }
#endregion
#region Solution/Project Support

        /// <summary>
        /// Marks the window as waiting for a solution, stops any pending update and clears
        /// regardless of mode.
        /// </summary>
        private void AfterClosingSolution()
        {
            WaitingForSolutionOpen = true;
            tmrUpdateView.Enabled = false;
            ClearAll(true);
        }
        /// <summary>
        /// Parser events may come from a non-UI thread, so the state change is posted to the
        /// control's thread when needed.
        /// </summary>
        private void AsyncBackgroundParseFinished()
        {
            if (this.InvokeRequired)
                this.BeginInvoke(new VoidNoArgs(BackgroundParseFinished));
            else
                BackgroundParseFinished();
        }
        private void AsyncBackgroundParseStarted()
        {
            if (this.InvokeRequired)
                this.BeginInvoke(new VoidNoArgs(BackgroundParseStarted));
            else
                BackgroundParseStarted();
        }
        /// <summary>
        /// Live sync forgets the last declaration so the next search is not skipped as a repeat and
        /// schedules one; command mode shows the ready prompt.
        /// </summary>
        private void BackgroundParseFinished()
        {
            _WaitingForBackgroundParse = false;

            if (_LiveSyncActive)
            {
                ClearReferenceFields();
                ResetUpdateViewTimer();
            }
            else
            {
                CommandModeReady();
            }
        }
        /// <summary>
        /// Lengthens the update interval, hides the views and shows the parse message until the
        /// parse finishes.
        /// </summary>
        private void BackgroundParseStarted()
        {
            tmrUpdateView.Interval = ReferencesWindow.INT_TimerUpdateLong;
            ShowReferenceViews(false);
            _WaitingForBackgroundParse = true;
            StatusMsg = ReferencesWindow.STR_BackgroundParseIsInProgress;
        }
        private void events_AfterClosingSolution()
        {
            if (this.InvokeRequired)
                this.BeginInvoke(new VoidNoArgs(AfterClosingSolution));
            else
                AfterClosingSolution();
        }
        /// <summary>
        /// Search times belong to a solution, so they are dropped when one opens.
        /// </summary>
        private void events_SolutionOpened()
        {
            _SlowElements.Clear();
        }
        void ParserInstance_Finished(object sender, EventArgs e)
        {
            AsyncBackgroundParseFinished();
        }
        void ParserInstance_Started(object sender, DevExpress.ZenmeRix.Threading.ProcessingStartedEventArgs e)
        {
            AsyncBackgroundParseStarted();
        }
        /// <summary>
        /// Entering the waiting state shows "(no references)"; leaving it shows the views again.
        /// </summary>
        public bool WaitingForSolutionOpen
        {
            get { return _WaitingForSolutionOpen; }
            set
            {
                if (_WaitingForSolutionOpen == value)
                    return;

                _WaitingForSolutionOpen = value;

                if (_WaitingForSolutionOpen)
                    NoReferences();
                else
                    ShowReferenceViews(true);
            }
        }
#endregion
#region Sort Option Support

        /// <summary>
        /// Keeps the two sort buttons exclusive; a button being released is ignored, and sorting is
        /// skipped while settings load.
        /// </summary>
        private void btnSortOptionChanged(object sender, ItemClickEventArgs e)
        {
            if (sender == btnSortAlphabetically && btnSortAlphabetically.Down)
            {
                btnSortByReference.Down = false;
                _SortOption = SortOption.Alphabetically;
            }
            else if (sender == btnSortByReference && btnSortByReference.Down)
            {
                btnSortAlphabetically.Down = false;
                _SortOption = SortOption.ByReferenceCount;
            }
            else
            {
                return;
            }

            if (_LoadingSettings)
                return;

            SortResults();
        }
        private int ComparePosition(NodeInfo nodeInfo1, NodeInfo nodeInfo2)
        {
            if (nodeInfo1.Line == nodeInfo2.Line)
                return nodeInfo1.Offset - nodeInfo2.Offset;
            else
                return nodeInfo1.Line - nodeInfo2.Line;
        }
        /// <summary>
        /// Resetting the sort order before setting ascending forces the tree to sort again even
        /// when ascending was already set.
        /// </summary>
        private void SortResults()
        {
            trLsReferences.SortOrder = SortOrder.None; // have to "bump" the node order
            trLsReferences.SortOrder = SortOrder.Ascending;
        }
        /// <summary>
        /// References come before category nodes and sort by position; category nodes sort by text
        /// or by descending total count, so counts 2 and 7 give 5 and the node with 7 comes first.
        /// </summary>
        void tlReferences_CompareNodeValues(object sender, CompareNodeValuesEventArgs e)
        {
            NodeInfo nodeInfo1 = GetNodeInfo(e.Node1);
            NodeInfo nodeInfo2 = GetNodeInfo(e.Node2);

            if (nodeInfo1.IsReference)
            {
                if (!nodeInfo2.IsReference)
                {
                    e.Result = -1;
                    return;
                }

                e.Result = ComparePosition(nodeInfo1, nodeInfo2);
                return;
            }

            if (nodeInfo2.IsReference)
            {
                e.Result = 1;
                return;
            }

            if (_SortOption == SortOption.Alphabetically)
            {
                e.Result = string.Compare(nodeInfo1.Text, nodeInfo2.Text);
                return;
            }

            e.Result = nodeInfo2.GetTotalRefCount(e.Node2) - nodeInfo1.GetTotalRefCount(e.Node1);
        }
#endregion

#region Status/Caution Support
        /// <summary>
        /// Both show a message in place of the tree, in the status or caution colour, and clear the
        /// previous results.
        /// </summary>
        private void ClearStatus(string msg)
        {
            StatusMsg = msg;
            ClearSupportControls();
        }
        private void ClearCaution(string msg)
        {
            CautionMsg = msg;
            ClearSupportControls();
        }
        /// <summary>
        /// Combines the ready text with the key hint, or with the no-shortcut text when none is
        /// bound.
        /// </summary>
        private void CommandModeReady()
        {
            string showRefsKeybinding = GetKeysBoundToShowReferences();
            string msgWithWhichKey;

            if (showRefsKeybinding.Length == 0)
                msgWithWhichKey = string.Format(ReferencesWindow.STR_NoKeyBinding, ReferencesWindow.STR_ShowReferencesAction);
            else
                msgWithWhichKey = string.Format(ReferencesWindow.STR_PressToShowReferences, showRefsKeybinding);


            ClearStatus(ReferencesWindow.STR_CommandModeReady + Environment.NewLine + Environment.NewLine + msgWithWhichKey);
        }
        private string GetKeysBoundToShowReferences()
        {
            return GetValidKeys(ReferencesWindow.STR_ShowReferencesAction);
        }
        /// <summary>
        /// Chooses singular or plural wording from the reference and file counts and appends the
        /// load time; 4 references in 2 files found in 0.5 s read "4 references found in 2 files in
        /// 0.5 seconds."
        /// </summary>
        private string GetStatusBarText(int referencesCount, IElementCollection references, double searchTime, double loadTime)
        {
            if (references == null)
                return string.Empty;

            StringBuilder sb = new StringBuilder();

            int fileCount = GetFileCount(references);
            string searchTimeStr = searchTime.ToString(ReferencesWindow.STR_TimeFormat);

            if (referencesCount == 1 && fileCount == 1)
                sb.AppendFormat(ReferencesWindow.STR_OneReferenceFoundInOneFileInSeconds, searchTimeStr);
            else if (referencesCount > 1 && fileCount == 1)
                sb.AppendFormat(ReferencesWindow.STR_ReferencesFoundInOneFileInSeconds, referencesCount, searchTimeStr);
            else
                sb.AppendFormat(ReferencesWindow.STR_ReferencesFoundInFilesInSeconds, referencesCount, fileCount, searchTimeStr);

            string loadTimeStr = loadTime.ToString(ReferencesWindow.STR_TimeFormat);

            sb.AppendFormat(ReferencesWindow.STR_LoadedInSeconds, loadTimeStr);
            return sb.ToString();
        }
        /// <summary>
        /// Snapshots need results, so the button is disabled along with the cleared display.
        /// </summary>
        private void NoReferences()
        {
            btnSnapshot.Enabled = false;
            ClearStatus(ReferencesWindow.STR_NoReferences);
        }
        /// <summary>
        /// Any positive time is appended, and times of 2.4 s or more switch to the caution colour;
        /// -1 for an untracked element shows the plain prompt.
        /// </summary>
        private void PressKeyMessageWithSearchTime(string msg, double lastSearchTime)
        {
            if (lastSearchTime <= 0)
                ClearStatus(msg);
            else
            {
                string timeTakenLastTimeStr = lastSearchTime.ToString(ReferencesWindow.STR_TimeFormat);
                string lastSearchTimeMsgPart = Environment.NewLine + Environment.NewLine + string.Format(ReferencesWindow.STR_LastSearchTimeInSeconds, timeTakenLastTimeStr);

                string msg2 = msg + lastSearchTimeMsgPart;

                if (lastSearchTime < ReferencesWindow.DBL_SlowSearchTime)
                    ClearStatus(msg2);
                else
                    ClearCaution(msg2);
            }

            ClickToSeeReferences = true;
        }
        /// <summary>
        /// Offers a click, or a key when one is bound, to search a namespace, which is never
        /// searched automatically until it has a recorded time under 1.2 s.
        /// </summary>
        private void PressKeyToSeeReferencesForNamespace(string namespaceName, double lastSearchTime)
        {
            string actionName = ReferencesWindow.STR_ShowReferencesAction;
            string validKeys = GetValidKeys(actionName);
            string msgWithWhichKey;

            if (validKeys.Length == 0)
                msgWithWhichKey = string.Format(ReferencesWindow.STR_ClickHereToSeeReferencesForTheNamespace, namespaceName);
            else
                msgWithWhichKey = string.Format(ReferencesWindow.STR_ClickHereOrPressToSeeReferencesForTheNamespace, validKeys, namespaceName);

            PressKeyMessageWithSearchTime(msgWithWhichKey, lastSearchTime);
            ClickToSeeReferences = true;
        }
        private void PressKeyToSeeReferencesForPrimitives(string primitiveName, double lastSearchTime)
        {
            string showRefsKeybinding = GetKeysBoundToShowReferences();
            string msgWithWhichKey;

            if (showRefsKeybinding.Length == 0)
                msgWithWhichKey = string.Format("Click here to see references for this {0} primitive", primitiveName);
            else
                msgWithWhichKey = string.Format("Click here or press {0} to see references for this {1} primitive.", showRefsKeybinding, primitiveName);

            PressKeyMessageWithSearchTime(msgWithWhichKey, lastSearchTime);
        }
        /// <summary>
        /// Always shown in the caution colour with the recorded time, since such elements are
        /// tracked only above 2.4 s.
        /// </summary>
        private void PressKeyToSeeReferencesForSlowElement(string fullName, double searchTime)
        {
            string showRefsKeybinding = GetKeysBoundToShowReferences();
            string msgWithWhichKey;
            
            if (showRefsKeybinding.Length == 0)
                msgWithWhichKey = string.Format(ReferencesWindow.STR_ClickHereToSeeReferencesForSlowElement, fullName);
            else
                msgWithWhichKey = string.Format(ReferencesWindow.STR_ClickHereOrPressToSeeReferencesForSlowElement, showRefsKeybinding, fullName);

            string searchTimeStr = searchTime.ToString(ReferencesWindow.STR_TimeFormat);
            string cautionMsg = msgWithWhichKey + Environment.NewLine + Environment.NewLine + string.Format(ReferencesWindow.STR_LastSearchTimeInSeconds, searchTimeStr);
            
            ClearCaution(cautionMsg);
            ClickToSeeReferences = true;
        }
        private void Searching()
        {
            ClearStatus(ReferencesWindow.STR_Searching);
        }
        private void SetStatusBarText(string msg)
        {
            stcStatus.Caption = msg;
        }
        /// <summary>
        /// Both setters hide the tree and preview and show the text in the label with their colour.
        /// </summary>
        private string StatusMsg
        {
            set
            {
                ShowReferenceViews(false);
                lblMainStatus.ForeColor = _StatusColor;
                lblMainStatus.Text = value;
            }
        }
        private string CautionMsg
        {
            set
            {
                ShowReferenceViews(false);
                lblMainStatus.ForeColor = _CautionColor;
                lblMainStatus.Text = value;
            }
        }
#endregion
#region File Support

        private string GetElementFileName(IElement element)
        {
            if (element == null || element.Files == null || element.Files.Count == 0)
                return string.Empty;

            SourceFile file = element.Files[0] as SourceFile;
			TextDocument document = (TextDocument)file.Document;

			if (document != null)
                return document.FullName;

            SourceFile proxy = SourceModelUtils.GetSourceFileProxy(file);

            if (proxy != null)
                return proxy.Name;
            else
                return string.Empty;
        }
        private static string GetFileText(string fileName)
        {
            if (fileName == null)
                return string.Empty;

            if (!System.IO.File.Exists(fileName))
                return string.Empty;

            using (System.IO.StreamReader reader = new System.IO.StreamReader(fileName))
            {
                return reader.ReadToEnd();
            }
        }
        /// <summary>
        /// Creates one reader per file name and reuses it for every later reference in the same
        /// file.
        /// </summary>
        private LineReaderBase GetLineReader(SourceFile file)
        {
            LineReaderBase lineReader;
            
            if (_FileListHelpers.ContainsKey(file.Name))
                lineReader = (LineReaderBase)_FileListHelpers[file.Name];
            else
            {
                lineReader = CreateLineTextHelper(file);
                _FileListHelpers.Add(file.Name, lineReader);
            }

            return lineReader;
        }
        /// <summary>
        /// Prefers the file's open document and otherwise looks up a buffer by file name.
        /// </summary>
        private ITextBuffer GetTextBuffer(SourceFile file)
        {
            if (file == null)
                return null;

            if (file.Document != null)
                return file.Document as ITextBuffer;

            return SolriNex.TextBuffers[file.Name];
        }
        private void OpenFileForFocusedNode()
        {
            TreeListNode focusedNode = GetReferenceNode(tlReferences.FocusedNode);
            OpenFileForNode(focusedNode);
        }
        /// <summary>
        /// Opens only leaf nodes: drops a bookmark at the current position, activates the file,
        /// checks the active document really is that file, then selects the first name range;
        /// failures are logged rather than thrown.
        /// </summary>
        private void OpenFileForNode(TreeListNode node)
        {
            try
            {
                if (node == null)
                    return;

                if (node.HasChildren)
                    return;

                NodeInfo nodeInfo = GetNodeInfo(node);

                if (nodeInfo == null)
                    return;

                SourceFile file = _ReferencesInfo.GetFile(nodeInfo.FileIndex);

                if (file == null)
                    return;

				if (SolriNex.Documents.ActiveTextDocument != null)
					SolriNex.Markers.Drop(MarkerStyle.Bookmark);

                SolriNex.File.Activate(file.FilePath);
                TextDocument document = SolriNex.Documents.ActiveTextDocument;

                if (document == null)
                    return;

                if (document.FullName != file.FilePath)
                    return;

                TextView view = document.ActiveView;

                if (view == null)
                    return;

                ITextRangeCollection nameRanges = nodeInfo.Element.NameRanges;

                if (nameRanges == null)
                    return;
                
                if (nameRanges.Count <= 0)
                    return;

                // Set before selecting so the selection change is accepted by UpdateViews as a
                // jump from this window.
                _JustSelectedReferenceInEditor = true;
                view.Selection.Set(nameRanges[0]);
            }
            catch (Exception ex)
            {
                Log.SendException(ex);
            }
        }
#endregion
#region Support for Update Timers

        /// <summary>
        /// Makes a fresh timer owned by the components container with the given interval and
        /// handler.
        /// </summary>
        private System.Windows.Forms.Timer RecreateTimer(EventHandler tickHandler, int interval)
        {
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer(components);
            timer.Interval = interval;
            timer.Tick += tickHandler;
            return timer;
        }
        /// <summary>
        /// Disabling and re-enabling restarts the countdown, so a burst of calls yields one tick
        /// after the last.
        /// </summary>
        private void ResetUpdateCodeViewTimer()
        {
            tmrUpdateCodeView.Enabled = false;
            tmrUpdateCodeView.Enabled = true; // cumulative effect of multiple 
        }
        /// <summary>
        /// Restarts the debounce only in live sync mode; in command mode the timer stays off.
        /// </summary>
        private void ResetUpdateViewTimer()
        {
            tmrUpdateView.Enabled = false;

            if (_LiveSyncActive)
            {
                if (tmrUpdateView.Enabled)
                    tmrUpdateView = RecreateTimer(new EventHandler(tmrUpdateView_Tick), tmrUpdateView.Interval);

                tmrUpdateView.Enabled = true; // cumulative effect of multiple 'Resets'.
            }
        }
        private void ResetUpdateSplitterTimer()
        {
            tmrUpdateSplitter.Enabled = false;
            tmrUpdateSplitter.Enabled = true;
        }
        /// <summary>
        /// Rows are recalculated first when the view info is stale, since the width comes from row
        /// bounds.
        /// </summary>
        private void tmrCalculateColumnWidth_Tick(object sender, EventArgs e)
        {
            NeedToCalculateColumnWidth = false;

            if (!tlReferences.ViewInfo.IsValid)
                tlReferences.ViewInfo.CalcRowsInfo();

            CalculateColumnWidth();
        }
        /// <summary>
        /// One-shot: the timer stops before searching so it fires once per burst.
        /// </summary>
        private void tmrUpdateView_Tick(object sender, EventArgs e)
        {
            tmrUpdateView.Enabled = false;
            ShowReferences();
        }
        /// <summary>
        /// Previews the leaf under the focused node or clears the preview when nothing is focused.
        /// </summary>
        private void tmrUpdateCodeView_Tick(object sender, EventArgs e)
        {
            tmrUpdateCodeView.Enabled = false;

            TreeListNode focusedNode = GetReferenceNode(tlReferences.FocusedNode);

            if (focusedNode != null)
                ShowReferenceInCodeView(focusedNode);
            else
                ClearCodeView();
        }
        private void tmrUpdateSplitter_Tick(object sender, EventArgs e)
        {
            tmrUpdateSplitter.Enabled = false;
            SplitterPercentage = _LastSplitterPercentage;
        }
        #endregion

        /// <summary>
        /// Tool tip text naming the kind of the searched declaration; member nodes and an unset
        /// declaration give null, which shows no tip.
        /// </summary>
        private string GetReferenceDescription(IElement reference)
        {
            if (reference == null)
                return null;

            if (MemberFilter.IsMember(reference))
                return null;

            if (_LastDeclaration == null)
                return null;

            if (ElementFilters.Type.Apply(_LastDeclaration))
                return "Type reference";

            if (ElementFilters.Method.Apply(_LastDeclaration))
                return "Method reference";

            if (ElementFilters.Property.Apply(_LastDeclaration))
                return "Property reference";

            if (ElementFilters.Event.Apply(_LastDeclaration))
                return "Event reference";

            if (ElementFilters.Constructor.Apply(_LastDeclaration))
                return "Constructor reference";

            if (_LastDeclaration is IFieldElement)
                return "Field reference";

            if (_LastDeclaration is IVariableDeclarationStatement)
                return "Local reference";

            if (_LastDeclaration is IParameterElement)
                return "Parameter reference";

            return null;
        }
        /// <summary>
        /// Rebuilds the button hints from current key bindings; called at load and after shortcut
        /// options change.
        /// </summary>
        public void RebuildShortcutHints()
        {
            string toggleLiveSyncHint = GetKeyPhrase(ReferencesWindow.STR_PressToToggleCommandModeAndLiveSync, "ReferencesToggleLiveSync");
            btnLiveSyncToggle.Hint = ReferencesWindow.STR_LiveSyncHint + Environment.NewLine + toggleLiveSyncHint;

            string showRefsHint = GetKeyPhrase(ReferencesWindow.STR_PressToShowReferencesForTheActiveIdentifier, ReferencesWindow.STR_ShowReferencesAction);
            btnRefresh.Hint = ReferencesWindow.STR_RefreshesTheReferencesInTheView + Environment.NewLine + showRefsHint;
        }
        private void tipController_BeforeShow(object sender, ToolTipControllerShowEventArgs e)
        {
            e.Show = true;
        }
        /// <summary>
        /// Shows a tip for any node whose NodeInfo yields a description, using the NodeInfo as the
        /// tip's object.
        /// </summary>
        private void tipController_GetActiveObjectInfo(object sender, ToolTipControllerGetActiveObjectInfoEventArgs e)
        {
            Point controlMousePosition = e.ControlMousePosition;
            TreeListHitInfo hitInfo = tlReferences.CalcHitInfo(controlMousePosition);
            TreeListNode node = hitInfo.Node;

            if (node == null)
                return;

            NodeInfo nodeInfo = node.Tag as NodeInfo;
            
            if (nodeInfo == null)
                return;

            string typeName = GetReferenceDescription(nodeInfo.Element);
            
            if (typeName != null)
                e.Info = new ToolTipControlInfo(nodeInfo, typeName);
        }

        /// <summary>
        /// Case-sensitive: only the exact "Group by Location" text selects location grouping,
        /// anything else groups by usage.
        /// </summary>
        private void CmbSortBy_EditValueChanged(object sender, EventArgs e)
        {
            if (string.Compare((string)CmbSortBy.EditValue, STR_GroupByLocation, false) == 0)
                GroupingOption = GroupingOption.ByLocation;
            else
                GroupingOption = GroupingOption.ByUsage;
        }

        private void codeView1_DoubleClick(object sender, EventArgs e)
        {
            OpenFileForFocusedNode();
        }

        /// <summary>
        /// A document switch schedules an update unless a parse is running.
        /// </summary>
        void events_DocumentActivated(DocumentEventArgs ea)
        {
            if (!_WaitingForBackgroundParse)
                ResetUpdateViewTimer();
        }

        void events_OptionsChanged(OptionsChangedEventArgs ea)
        {
            if (ea.OptionsPages.Contains(@"IDE\Shortcuts"))
            {
                RebuildShortcutHints();
            }
        }

        /// <summary>
        /// Opens only when the point under the cursor hits the focused node, so double clicks on
        /// empty space do nothing.
        /// </summary>
        private void tlReferences_DoubleClick(object sender, EventArgs e)
        {
            TreeListNode node = tlReferences.FocusedNode;

            Point cursorLocation = Cursor.Position;
            Point controlLocation = this.tlReferences.PointToClient(cursorLocation);
            TreeListHitTest hitTest = tlReferences.ViewInfo.GetHitTest(controlLocation);

            if (hitTest.Node == node)
                OpenFileForNode(node);
        }

        /// <summary>
        /// Repaints the focused cell so the outline and indicator reflect the focus change.
        /// </summary>
        private void tlReferences_EnterOrLeave(object sender, EventArgs e)
        {
            TreeListNode focusedNode = tlReferences.FocusedNode;

            if (focusedNode != null)
                InvalidateChildNode(focusedNode);
        }

        /// <summary>
        /// Scrolling moves rows, so the saved selection rectangle is dropped and the width
        /// recalculated.
        /// </summary>
        private void tlReferences_TopVisibleNodeIndexChanged(object sender, EventArgs e)
        {
            TreeList treeList = sender as TreeList;

            if (treeList != null)
                treeList.CloseEditor();

            _SelectionRect = System.Drawing.Rectangle.Empty;
            NeedToCalculateColumnWidth = true;
        }

        /// <summary>
        /// Mirrors the layout buttons in the menu check marks before it opens.
        /// </summary>
        private void itmLayout_Popup(object sender, EventArgs e)
        {
            itmPortrait.Checked = btnPortrait.Down;
            itmLandscape.Checked = btnLandscape.Down;
            itmReferencesOnly.Checked = btnReferencesOnly.Down;
        }

        private void itmCollapseAll_Click(object sender, EventArgs e)
        {
            tlReferences.CollapseAll();
        }

        private void itmExpandAll_Click(object sender, EventArgs e)
        {
            tlReferences.ExpandAll();
        }

        /// <summary>
        /// Collapses only the direct children of the focused node, batched into one update.
        /// </summary>
        private void itmCollapseChildren_Click(object sender, EventArgs e)
        {
            TreeListNode node = tlReferences.FocusedNode;

            tlReferences.BeginUpdate();
            try
            {
                if (node != null && node.HasChildren)
                {
                    foreach (TreeListNode childNode in node.Nodes)
                        childNode.Expanded = false;
                }
            }
            finally
            {
                tlReferences.EndUpdate();
            }
        }

        private void mnuTreeList_Popup(object sender, EventArgs e)
        {
            TreeListNode focusedNode = tlReferences.FocusedNode;
            itmCollapseChildren.Enabled = focusedNode != null && focusedNode.HasChildren;
        }

        /// <summary>
        /// Setting Down raises OrientationButton_DownChanged, which releases the other layout
        /// buttons, saves and applies the layout.
        /// </summary>
        private void itmPortrait_Click(object sender, EventArgs e)
        {
            btnPortrait.Down = true;
        }

        private void itmLandscape_Click(object sender, EventArgs e)
        {
            btnLandscape.Down = true;
        }

        private void itmReferencesOnly_Click(object sender, EventArgs e)
        {
            btnReferencesOnly.Down = true;
        }

        /// <summary>
        /// Adds a tab named after the last declaration, with its full name as tool tip, and selects
        /// it.
        /// </summary>
        private XtraTabPage CreateTabPage(IElement element)
        {
            if (tbsSnapshots.TabPages.Count == 0)
                tbsSnapshots.Visible = true;

            XtraTabPage page = tbsSnapshots.TabPages.Add(_LastDeclaration.Name);
            page.Tooltip = _LastDeclaration.FullName;
            page.Size = new Size(674, 0);
            tbsSnapshots.SelectedTabPage = page;
            return page;
        }

        private void btnSnapshot_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (_LastDeclaration == null)
                return;

            CreateTabPage(_LastDeclaration);
        }

        /// <summary>
        /// Removes the selected tab and hides the strip when no tabs remain.
        /// </summary>
        private void tbsSnapshots_CloseButtonClick(object sender, EventArgs e)
        {
            XtraTabPage selectedTabPage = tbsSnapshots.SelectedTabPage;

            if (selectedTabPage == null)
                return;

            tbsSnapshots.TabPages.Remove(selectedTabPage);

            if (tbsSnapshots.TabPages.Count == 0)
                tbsSnapshots.Visible = false;
        }

        private void btnVisualize_DownChanged(object sender, ItemClickEventArgs e)
        {
            SaveSettings();
        }

        /// <summary>
        /// Opens the options page where the code preview highlight colours are edited.
        /// </summary>
        private void itmReferenceColor_Click(object sender, EventArgs e)
        {
            SolriNex.Options.Show("Editor\\Painting", "Code Previews");
        }

        /// <summary>
        /// Signature for the parameterless methods posted with BeginInvoke.
        /// </summary>
        public delegate void VoidNoArgs();
    }
}
