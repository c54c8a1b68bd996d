/*
 * Hosts option pages in a dialog: a tree of page paths on the left and the chosen page docked in a
 * panel on the right. Paths come from SolriNex.Options.CollectFullNames for the current user level
 * and are split on backslashes into tree nodes. Choosing a node resolves it to its first leaf,
 * fetches a new page or reuses one cached in ViewedPages, prepares it for the selected language
 * and docks it. Apply and OK commit every modified cached page, and closing without OK cancels
 * them. Window geometry, hint state, language, user level and the last two selected paths are read
 * from the "OptionsDialog" storage in the constructor and written back while closing, which also
 * clears that storage first.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Text;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.Diagnostics.General;
using DevExpress.ZenmeRix.Controls.Utils;
using DevExpress.ZenmeRix.Controls.XtraBars;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using DevExpress.ZenmeRix.Controls.XtraTreeList;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;
using DevExpress.ZenmeRix.Controls.XtraEditors.Controls;
using DevExpress.ZenmeRix.Controls.XtraEditors.Repository;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Columns;

namespace ValbeTix {
	public class IntegratedOptionsForm : System.Windows.Forms.Form {
		/// <summary>
		/// Shown as the first item of the language combo; SelectedLanguage maps it, and null, to an
		/// empty string, which pages receive as the neutral language ID.
		/// </summary>
		private const string STR_LanguageNeutral = "*Neutral*";

		/// <summary>
		/// Delegates with an empty page path, so the first page comes from the stored last or prior
		/// selection, or the first tree node.
		/// </summary>
		public IntegratedOptionsForm()
			: this(string.Empty, string.Empty) {
		}

		public IntegratedOptionsForm(string initializationString)
			: this(string.Empty, initializationString) {
		}
		/// <summary>
		/// Initial window caption; SetDialogCaption replaces it once a page is shown.
		/// </summary>
		private const string STR_SolriNexOptionsPage = "Options";
		/// <summary>
		/// Indices into both the cbLevel items and the imgsUserLevel images, so their order must
		/// stay "New User", "Advanced", "Expert" in both.
		/// </summary>
		private const int INT_NewUser = 0;
	private const int INT_Advanced = 1;
	private const int INT_Expert = 2;

	private const string STR_NewUser = "This is a new user options page.";
	private const string STR_Advanced = "This is an advanced options page.";
	private const string STR_Expert = "This is an expert options page.";

	/// <summary>
	/// {0} is the page's level name and {1} the levels that show it, joined with " or "; for an
	/// Advanced page this gives "Advanced or Expert".
	/// </summary>
	private const string STR_UserLevelHintFormat = "This page level is {0}, and will only be visible if the Level combo on the lower-left of the Options dialog is set to {1}.";

	/// <summary>
	/// Section and keys for form geometry; the screen size is stored alongside so LoadFormPosition
	/// can ignore bounds saved at another resolution.
	/// </summary>
	private const string SECTION_POSITION = "Position";
	private const string KEY_SCREENHEIGHT = "ScreenHeight";
	private const string KEY_SCREENWIDTH = "ScreenWidth";
	private const string KEY_WINDOWSTATE = "WindowState";
	private const string KEY_TOP = "Top";
	private const string KEY_LEFT = "Left";
	private const string KEY_WIDTH = "Width";
	private const string KEY_HEIGHT = "Height";

	/// <summary>
	/// Back/forward history of tree nodes; selecting an item activates that node's page, and
	/// clearing it refreshes the navigation buttons.
	/// </summary>
	private HistoryList _HistoryList = new HistoryList();
	/// <summary>
	/// True while the tree and search box are shown; flipped by clicking the splitter strip and
	/// used to choose the arrow image drawn there.
	/// </summary>
	private bool _SplitterIsOpen = true;

	/// <summary>
	/// Order matters here: InitializeComponent must run before the handlers are attached and before
	/// control bounds are read, and LoadOptionsForm runs last because it needs the tree, the combos
	/// and the storage.
	/// </summary>
	public IntegratedOptionsForm(string pagePath, string initializationString) {
		_ClosingFromOkButton = false;
		// Null and empty strings are kept as they are; anything else loses surrounding white space
		// before being stored for the first prepared page.
		if (initializationString != null && initializationString.Length > 0) {
			initializationString = initializationString.Trim();
		}
		_InitStr = initializationString;
		InitializeComponent();
		_HistoryList.Cleared += new EventHandler(ehHistoryList_Cleared);
		_HistoryList.ItemSelected += new ItemSelectedEventHandler(ehHistoryList_ItemSelected);
		// Both subscriptions are removed again in OnClosed, so a closed form no longer reacts to
		// page requests or option changes.
		EventNexus.SetNewOptionPage += new SetNewOptionPageEventHandler(EventNexus_SetNewOptionPage);
		EventNexus.OptionsChanged += new OptionsChangedEventHandler(EventNexus_OptionsChanged);

		// The gap between tree and page panel becomes the splitter strip width; with the designer
		// layout this is 223 - (5 + 212) = 6 pixels.
		_SplitterWidth = pnlOptionsPageContainer.Left - tlCategories.Right;

		// The designer size becomes the smallest allowed size, before LoadFormPosition may enlarge
		// the form from stored values.
		this.MinimumSize = this.Size;
		// Slashes in the requested path are turned into backslashes first, so "Editor/Colors" is
		// looked up as "Editor\Colors".
		LoadOptionsForm(PreparePagePath(pagePath));
	}
	#region Windows Component Designer generated code
	private System.Windows.Forms.ImageList ilTree;

	private DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit txtSearch;
	private System.Windows.Forms.Label lblSearch;
	private DevExpress.ZenmeRix.Controls.XtraTreeList.TreeList tlCategories;
	private DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn tlcCategory;
	private System.ComponentModel.IContainer components;
	private System.Windows.Forms.Panel pnlOptionsPageContainer;
	private System.Windows.Forms.Label lblOptionsTitle;
	private System.Windows.Forms.Button btnDefaultSettings;
	private System.Windows.Forms.Button btnOK;
	private System.Windows.Forms.Button btnCancel;
	private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit ceShowHints;
	private System.Windows.Forms.ImageList ilSmall;
	private System.Windows.Forms.Button btnBack;
	private System.Windows.Forms.Button btnForward;
	private System.Windows.Forms.Button btnApply;
	private DevExpress.ZenmeRix.Controls.XtraEditors.ComboBoxEdit cmbLanguagePicker;
	private System.Windows.Forms.Label lblLanguage;
	private System.Windows.Forms.Label label1;
	private DevExpress.ZenmeRix.Controls.XtraEditors.ComboBoxEdit cmbStorageSource;
	private System.Windows.Forms.ImageList imgsTriangles;
	/// <summary>
	/// A System.Timers.Timer whose SynchronizingObject is the form, so Elapsed is raised on the UI
	/// thread; it only runs while the splitter strip is drawn.
	/// </summary>
	private System.Timers.Timer tmrClearSplitter;
	private DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn treeListColumn1;
	private DevExpress.ZenmeRix.Controls.XtraBars.PopupMenu pmOptionsPage;
	private DevExpress.ZenmeRix.Controls.XtraBars.BarManager barManager;
	private DevExpress.ZenmeRix.Controls.XtraBars.BarDockControl barDockControlTop;
	private DevExpress.ZenmeRix.Controls.XtraBars.BarDockControl barDockControlBottom;
	private DevExpress.ZenmeRix.Controls.XtraBars.BarDockControl barDockControlLeft;
	private DevExpress.ZenmeRix.Controls.XtraBars.BarDockControl barDockControlRight;
	private DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem btnCopyPathfortechsupport;
	private DevExpress.ZenmeRix.Controls.XtraBars.BarSubItem subUserLevel;
	private DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem btnAdvanced;
	private DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem btnExpert;
	private DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem btnFullExpand;
	private DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem btnFullCollapse;
	private DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem btnNewUser;
	private System.Windows.Forms.ImageList imgsUserLevel;
	private System.Windows.Forms.Panel pnlUserLevel;
	private DevExpress.ZenmeRix.Controls.Utils.ToolTipController toolTips;
	private System.Windows.Forms.Label lblLevel;
	private DevExpress.ZenmeRix.Controls.XtraEditors.ComboBoxEdit cbLevel;

	/// <summary> 
	/// Clean up any resources being used.
	/// </summary>
	protected override void Dispose(bool disposing) {
		// Every page ever shown stays cached in ViewedPages, including those no longer parented to
		// the panel, so each is disposed here explicitly.
		if (disposing) {
			foreach (OptionsPage page in ViewedPages.Values) {
				page.Dispose();
			}
			if (components != null) {
				components.Dispose();
			}
		}
		base.Dispose(disposing);
	}

	/// <summary> 
	/// Required method for Designer support - do not modify 
	/// the contents of this method with the code editor.
	/// </summary>
	private void InitializeComponent() {
		this.components = new System.ComponentModel.Container();
		System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(IntegratedOptionsForm));
		this.ilTree = new System.Windows.Forms.ImageList(this.components);
		this.txtSearch = new DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit();
		this.lblSearch = new System.Windows.Forms.Label();
		this.tlCategories = new DevExpress.ZenmeRix.Controls.XtraTreeList.TreeList();
		this.treeListColumn1 = new DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn();
		this.barManager = new DevExpress.ZenmeRix.Controls.XtraBars.BarManager(this.components);
		this.barDockControlTop = new DevExpress.ZenmeRix.Controls.XtraBars.BarDockControl();
		this.barDockControlBottom = new DevExpress.ZenmeRix.Controls.XtraBars.BarDockControl();
		this.barDockControlLeft = new DevExpress.ZenmeRix.Controls.XtraBars.BarDockControl();
		this.barDockControlRight = new DevExpress.ZenmeRix.Controls.XtraBars.BarDockControl();
		this.btnCopyPathfortechsupport = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
		this.subUserLevel = new DevExpress.ZenmeRix.Controls.XtraBars.BarSubItem();
		this.btnNewUser = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
		this.btnAdvanced = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
		this.btnExpert = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
		this.btnFullExpand = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
		this.btnFullCollapse = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
		this.pmOptionsPage = new DevExpress.ZenmeRix.Controls.XtraBars.PopupMenu(this.components);
		this.tlcCategory = new DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn();
		this.pnlOptionsPageContainer = new System.Windows.Forms.Panel();
		this.lblOptionsTitle = new System.Windows.Forms.Label();
		this.btnDefaultSettings = new System.Windows.Forms.Button();
		this.btnCancel = new System.Windows.Forms.Button();
		this.btnOK = new System.Windows.Forms.Button();
		this.ceShowHints = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
		this.ilSmall = new System.Windows.Forms.ImageList(this.components);
		this.btnBack = new System.Windows.Forms.Button();
		this.btnForward = new System.Windows.Forms.Button();
		this.btnApply = new System.Windows.Forms.Button();
		this.cmbLanguagePicker = new DevExpress.ZenmeRix.Controls.XtraEditors.ComboBoxEdit();
		this.lblLanguage = new System.Windows.Forms.Label();
		this.label1 = new System.Windows.Forms.Label();
		this.cmbStorageSource = new DevExpress.ZenmeRix.Controls.XtraEditors.ComboBoxEdit();
		this.imgsTriangles = new System.Windows.Forms.ImageList(this.components);
		this.tmrClearSplitter = new System.Timers.Timer();
		this.imgsUserLevel = new System.Windows.Forms.ImageList(this.components);
		this.pnlUserLevel = new System.Windows.Forms.Panel();
		this.toolTips = new DevExpress.ZenmeRix.Controls.Utils.ToolTipController(this.components);
		this.lblLevel = new System.Windows.Forms.Label();
		this.cbLevel = new DevExpress.ZenmeRix.Controls.XtraEditors.ComboBoxEdit();
		this.tmrUserLevelHint = new System.Windows.Forms.Timer(this.components);
		this.bhUserLevel = new DevExpress.SolriNex.PlugInCore.BigHint(this.components);
		this.bhLanguageInfo = new DevExpress.SolriNex.PlugInCore.BigHint(this.components);
		this.tmrLanguageHint = new System.Windows.Forms.Timer(this.components);
		((System.ComponentModel.ISupportInitialize)(this.txtSearch.Properties)).BeginInit();
		((System.ComponentModel.ISupportInitialize)(this.tlCategories)).BeginInit();
		((System.ComponentModel.ISupportInitialize)(this.barManager)).BeginInit();
		((System.ComponentModel.ISupportInitialize)(this.pmOptionsPage)).BeginInit();
		((System.ComponentModel.ISupportInitialize)(this.ceShowHints.Properties)).BeginInit();
		((System.ComponentModel.ISupportInitialize)(this.cmbLanguagePicker.Properties)).BeginInit();
		((System.ComponentModel.ISupportInitialize)(this.cmbStorageSource.Properties)).BeginInit();
		((System.ComponentModel.ISupportInitialize)(this.tmrClearSplitter)).BeginInit();
		((System.ComponentModel.ISupportInitialize)(this.cbLevel.Properties)).BeginInit();
		((System.ComponentModel.ISupportInitialize)(this.bhUserLevel)).BeginInit();
		((System.ComponentModel.ISupportInitialize)(this.bhLanguageInfo)).BeginInit();
		this.SuspendLayout();
		// 
		// ilTree
		// 
		this.ilTree.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ilTree.ImageStream")));
		this.ilTree.TransparentColor = System.Drawing.Color.Lime;
		this.ilTree.Images.SetKeyName(0, "");
		this.ilTree.Images.SetKeyName(1, "");
		this.ilTree.Images.SetKeyName(2, "");
		this.ilTree.Images.SetKeyName(3, "");
		// 
		// txtSearch
		// 
		this.txtSearch.Location = new System.Drawing.Point(56, 5);
		this.txtSearch.Name = "txtSearch";
		this.txtSearch.Properties.BorderStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.HotFlat;
		this.txtSearch.Size = new System.Drawing.Size(161, 22);
		this.txtSearch.TabIndex = 1;
		this.txtSearch.TextChanged += new System.EventHandler(this.txtSearch_TextChanged);
		// 
		// lblSearch
		// 
		this.lblSearch.AutoSize = true;
		this.lblSearch.Location = new System.Drawing.Point(5, 9);
		this.lblSearch.Name = "lblSearch";
		this.lblSearch.Size = new System.Drawing.Size(44, 13);
		this.lblSearch.TabIndex = 0;
		this.lblSearch.Text = "&Search:";
		// 
		// tlCategories
		// 
		this.tlCategories.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
					| System.Windows.Forms.AnchorStyles.Left)));
		this.tlCategories.Columns.AddRange(new DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn[] {
            this.treeListColumn1});
		this.tlCategories.Location = new System.Drawing.Point(5, 35);
		this.tlCategories.MenuManager = this.barManager;
		this.tlCategories.Name = "tlCategories";
		this.tlCategories.OptionsBehavior.Editable = false;
		this.tlCategories.OptionsBehavior.KeepSelectedOnClick = false;
		this.tlCategories.OptionsBehavior.ShowToolTips = false;
		this.tlCategories.OptionsBehavior.SmartMouseHover = false;
		this.tlCategories.OptionsView.ShowColumns = false;
		this.tlCategories.OptionsView.ShowHorzLines = false;
		this.tlCategories.OptionsView.ShowIndicator = false;
		this.tlCategories.OptionsView.ShowVertLines = false;
		this.tlCategories.SelectImageList = this.ilTree;
		this.tlCategories.Size = new System.Drawing.Size(212, 476);
		this.tlCategories.TabIndex = 2;
		this.tlCategories.MouseDown += new System.Windows.Forms.MouseEventHandler(this.tlCategories_MouseDown);
		this.tlCategories.MouseUp += new System.Windows.Forms.MouseEventHandler(this.tlCategories_MouseUp);
		this.tlCategories.CustomDrawNodeCell += new DevExpress.ZenmeRix.Controls.XtraTreeList.CustomDrawNodeCellEventHandler(this.tlCategories_CustomDrawNodeCell);
		this.tlCategories.AfterFocusNode += new DevExpress.ZenmeRix.Controls.XtraTreeList.NodeEventHandler(this.tlCategories_AfterFocusNode);
		this.tlCategories.FocusedNodeChanged += new DevExpress.ZenmeRix.Controls.XtraTreeList.FocusedNodeChangedEventHandler(this.tlCategories_FocusedNodeChanged);
		this.tlCategories.BeforeCollapse += new DevExpress.ZenmeRix.Controls.XtraTreeList.BeforeCollapseEventHandler(this.tlCategories_BeforeCollapse);
		this.tlCategories.CustomDrawNodeButton += new DevExpress.ZenmeRix.Controls.XtraTreeList.CustomDrawNodeButtonEventHandler(this.tlCategories_CustomDrawNodeButton);
		this.tlCategories.GetSelectImage += new DevExpress.ZenmeRix.Controls.XtraTreeList.GetSelectImageEventHandler(this.tlCategories_GetSelectImage);
		// 
		// treeListColumn1
		// 
		this.treeListColumn1.Caption = "treeListColumn1";
		this.treeListColumn1.FieldName = "treeListColumn1";
		this.treeListColumn1.MinWidth = 27;
		this.treeListColumn1.Name = "treeListColumn1";
		this.treeListColumn1.SortOrder = System.Windows.Forms.SortOrder.Ascending;
		this.treeListColumn1.Visible = true;
		this.treeListColumn1.VisibleIndex = 0;
		this.treeListColumn1.Width = 91;
		// 
		// barManager
		// 
		this.barManager.Categories.AddRange(new DevExpress.ZenmeRix.Controls.XtraBars.BarManagerCategory[] {
            new DevExpress.ZenmeRix.Controls.XtraBars.BarManagerCategory("pmOptionsPage", new System.Guid("2787738c-2d15-4bd5-8654-b44843f87f9a"))});
		this.barManager.DockControls.Add(this.barDockControlTop);
		this.barManager.DockControls.Add(this.barDockControlBottom);
		this.barManager.DockControls.Add(this.barDockControlLeft);
		this.barManager.DockControls.Add(this.barDockControlRight);
		this.barManager.Form = this;
		this.barManager.Items.AddRange(new DevExpress.ZenmeRix.Controls.XtraBars.BarItem[] {
            this.btnCopyPathfortechsupport,
            this.subUserLevel,
            this.btnNewUser,
            this.btnAdvanced,
            this.btnExpert,
            this.btnFullExpand,
            this.btnFullCollapse});
		this.barManager.MaxItemId = 7;
		// 
		// btnCopyPathfortechsupport
		// 
		this.btnCopyPathfortechsupport.Caption = "Copy Path (for tech support)";
		this.btnCopyPathfortechsupport.CategoryGuid = new System.Guid("2787738c-2d15-4bd5-8654-b44843f87f9a");
		this.btnCopyPathfortechsupport.Id = 0;
		this.btnCopyPathfortechsupport.Name = "btnCopyPathfortechsupport";
		this.btnCopyPathfortechsupport.ItemClick += new DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventHandler(this.btnCopyPathfortechsupport_ItemClick);
		// 
		// subUserLevel
		// 
		this.subUserLevel.Caption = "User Level";
		this.subUserLevel.CategoryGuid = new System.Guid("2787738c-2d15-4bd5-8654-b44843f87f9a");
		this.subUserLevel.Id = 1;
		this.subUserLevel.LinksPersistInfo.AddRange(new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo[] {
            new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.btnNewUser),
            new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.btnAdvanced),
            new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.btnExpert)});
		this.subUserLevel.Name = "subUserLevel";
		// 
		// btnNewUser
		// 
		this.btnNewUser.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraBars.BarButtonStyle.Check;
		this.btnNewUser.Caption = "NewUser";
		this.btnNewUser.CategoryGuid = new System.Guid("2787738c-2d15-4bd5-8654-b44843f87f9a");
		this.btnNewUser.Down = true;
		this.btnNewUser.GroupIndex = 1;
		this.btnNewUser.Id = 2;
		this.btnNewUser.Name = "btnNewUser";
		this.btnNewUser.ItemClick += new DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventHandler(this.btnBegginer_ItemClick);
		// 
		// btnAdvanced
		// 
		this.btnAdvanced.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraBars.BarButtonStyle.Check;
		this.btnAdvanced.Caption = "Advanced";
		this.btnAdvanced.CategoryGuid = new System.Guid("2787738c-2d15-4bd5-8654-b44843f87f9a");
		this.btnAdvanced.GroupIndex = 1;
		this.btnAdvanced.Id = 3;
		this.btnAdvanced.Name = "btnAdvanced";
		this.btnAdvanced.ItemClick += new DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventHandler(this.btnAdvanced_ItemClick);
		// 
		// btnExpert
		// 
		this.btnExpert.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraBars.BarButtonStyle.Check;
		this.btnExpert.Caption = "Expert";
		this.btnExpert.CategoryGuid = new System.Guid("2787738c-2d15-4bd5-8654-b44843f87f9a");
		this.btnExpert.GroupIndex = 1;
		this.btnExpert.Id = 4;
		this.btnExpert.Name = "btnExpert";
		this.btnExpert.ItemClick += new DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventHandler(this.btnExpert_ItemClick);
		// 
		// btnFullExpand
		// 
		this.btnFullExpand.Caption = "Full Expand";
		this.btnFullExpand.Id = 5;
		this.btnFullExpand.Name = "btnFullExpand";
		this.btnFullExpand.ItemClick += new DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventHandler(this.btnFullExpand_ItemClick);
		// 
		// btnFullCollapse
		// 
		this.btnFullCollapse.Caption = "Full Collapse";
		this.btnFullCollapse.Id = 6;
		this.btnFullCollapse.Name = "btnFullCollapse";
		this.btnFullCollapse.ItemClick += new DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventHandler(this.btnFullCollapse_ItemClick);
		// 
		// pmOptionsPage
		// 
		this.pmOptionsPage.LinksPersistInfo.AddRange(new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo[] {
            new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.btnFullExpand),
            new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.btnFullCollapse),
            new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.btnCopyPathfortechsupport, true),
            new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.subUserLevel, true)});
		this.pmOptionsPage.Manager = this.barManager;
		this.pmOptionsPage.Name = "pmOptionsPage";
		// 
		// tlcCategory
		// 
		this.tlcCategory.Caption = "Category";
		this.tlcCategory.FieldName = "Category";
		this.tlcCategory.Name = "tlcCategory";
		this.tlcCategory.OptionsColumn.AllowMove = false;
		this.tlcCategory.OptionsColumn.AllowMoveToCustomizationForm = false;
		this.tlcCategory.OptionsColumn.AllowSize = false;
		this.tlcCategory.OptionsColumn.AllowSort = false;
		this.tlcCategory.OptionsColumn.ShowInCustomizationForm = false;
		this.tlcCategory.Visible = true;
		this.tlcCategory.VisibleIndex = 0;
		this.tlcCategory.Width = 91;
		// 
		// pnlOptionsPageContainer
		// 
		this.pnlOptionsPageContainer.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
					| System.Windows.Forms.AnchorStyles.Left)
					| System.Windows.Forms.AnchorStyles.Right)));
		this.pnlOptionsPageContainer.Location = new System.Drawing.Point(223, 35);
		this.pnlOptionsPageContainer.Name = "pnlOptionsPageContainer";
		this.pnlOptionsPageContainer.Size = new System.Drawing.Size(574, 476);
		this.pnlOptionsPageContainer.TabIndex = 4;
		// 
		// lblOptionsTitle
		// 
		this.lblOptionsTitle.AutoSize = true;
		this.lblOptionsTitle.Font = new System.Drawing.Font("Arial Black", 15.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
		this.lblOptionsTitle.ForeColor = System.Drawing.SystemColors.GrayText;
		this.lblOptionsTitle.Location = new System.Drawing.Point(218, -1);
		this.lblOptionsTitle.Name = "lblOptionsTitle";
		this.lblOptionsTitle.Size = new System.Drawing.Size(161, 30);
		this.lblOptionsTitle.TabIndex = 3;
		this.lblOptionsTitle.Text = "Options Title";
		this.lblOptionsTitle.UseMnemonic = false;
		// 
		// btnDefaultSettings
		// 
		this.btnDefaultSettings.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
		this.btnDefaultSettings.Enabled = false;
		this.btnDefaultSettings.FlatStyle = System.Windows.Forms.FlatStyle.System;
		this.btnDefaultSettings.Location = new System.Drawing.Point(475, 522);
		this.btnDefaultSettings.Name = "btnDefaultSettings";
		this.btnDefaultSettings.Size = new System.Drawing.Size(110, 25);
		this.btnDefaultSettings.TabIndex = 11;
		this.btnDefaultSettings.Text = "&Default Settings...";
		this.btnDefaultSettings.Click += new System.EventHandler(this.btnDefaultSettings_Click);
		// 
		// btnCancel
		// 
		this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
		this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
		this.btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
		this.btnCancel.Location = new System.Drawing.Point(726, 522);
		this.btnCancel.Name = "btnCancel";
		this.btnCancel.Size = new System.Drawing.Size(68, 25);
		this.btnCancel.TabIndex = 14;
		this.btnCancel.Text = "&Cancel";
		this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
		// 
		// btnOK
		// 
		this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
		this.btnOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
		this.btnOK.Location = new System.Drawing.Point(657, 522);
		this.btnOK.Name = "btnOK";
		this.btnOK.Size = new System.Drawing.Size(68, 25);
		this.btnOK.TabIndex = 13;
		this.btnOK.Text = "&OK";
		this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
		// 
		// ceShowHints
		// 
		this.ceShowHints.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
		this.ceShowHints.Location = new System.Drawing.Point(62, 465);
		this.ceShowHints.Name = "ceShowHints";
		this.ceShowHints.Properties.Appearance.ForeColor = System.Drawing.SystemColors.WindowText;
		this.ceShowHints.Properties.Appearance.Options.UseForeColor = true;
		this.ceShowHints.Properties.Caption = " Show Hints";
		this.ceShowHints.Size = new System.Drawing.Size(95, 18);
		this.ceShowHints.TabIndex = 5;
		this.ceShowHints.Visible = false;
		this.ceShowHints.CheckStateChanged += new System.EventHandler(this.ceShowHints_ValueChanged);
		// 
		// ilSmall
		// 
		this.ilSmall.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ilSmall.ImageStream")));
		this.ilSmall.TransparentColor = System.Drawing.Color.Magenta;
		this.ilSmall.Images.SetKeyName(0, "");
		this.ilSmall.Images.SetKeyName(1, "");
		this.ilSmall.Images.SetKeyName(2, "");
		this.ilSmall.Images.SetKeyName(3, "");
		// 
		// btnBack
		// 
		this.btnBack.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
		this.btnBack.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
		this.btnBack.ImageIndex = 0;
		this.btnBack.ImageList = this.ilSmall;
		this.btnBack.Location = new System.Drawing.Point(739, 2);
		this.btnBack.Name = "btnBack";
		this.btnBack.Size = new System.Drawing.Size(28, 28);
		this.btnBack.TabIndex = 15;
		this.btnBack.Click += new System.EventHandler(this.btnBack_Click);
		// 
		// btnForward
		// 
		this.btnForward.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
		this.btnForward.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
		this.btnForward.ImageIndex = 1;
		this.btnForward.ImageList = this.ilSmall;
		this.btnForward.Location = new System.Drawing.Point(767, 2);
		this.btnForward.Name = "btnForward";
		this.btnForward.Size = new System.Drawing.Size(28, 28);
		this.btnForward.TabIndex = 16;
		this.btnForward.Click += new System.EventHandler(this.btnForward_Click);
		// 
		// btnApply
		// 
		this.btnApply.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
		this.btnApply.FlatStyle = System.Windows.Forms.FlatStyle.System;
		this.btnApply.Location = new System.Drawing.Point(586, 522);
		this.btnApply.Name = "btnApply";
		this.btnApply.Size = new System.Drawing.Size(71, 25);
		this.btnApply.TabIndex = 12;
		this.btnApply.Text = "&Apply";
		this.btnApply.Click += new System.EventHandler(this.btnApply_Click);
		// 
		// cmbLanguagePicker
		// 
		this.cmbLanguagePicker.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
		this.cmbLanguagePicker.Location = new System.Drawing.Point(213, 523);
		this.cmbLanguagePicker.Name = "cmbLanguagePicker";
		this.cmbLanguagePicker.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
            new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton(DevExpress.ZenmeRix.Controls.XtraEditors.Controls.ButtonPredefines.Combo)});
		this.cmbLanguagePicker.Properties.DropDownRows = 15;
		this.cmbLanguagePicker.Properties.TextEditStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
		this.cmbLanguagePicker.Size = new System.Drawing.Size(97, 20);
		this.cmbLanguagePicker.TabIndex = 8;
		this.cmbLanguagePicker.SelectedIndexChanged += new System.EventHandler(this.cmbLanguagePicker_SelectedIndexChanged);
		this.cmbLanguagePicker.ButtonPressed += new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.ButtonPressedEventHandler(this.cmbLanguagePicker_ButtonPressed);
		// 
		// lblLanguage
		// 
		this.lblLanguage.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
		this.lblLanguage.AutoSize = true;
		this.lblLanguage.Location = new System.Drawing.Point(142, 524);
		this.lblLanguage.Name = "lblLanguage";
		this.lblLanguage.Size = new System.Drawing.Size(58, 13);
		this.lblLanguage.TabIndex = 7;
		this.lblLanguage.Text = "L&anguage:";
		// 
		// label1
		// 
		this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
		this.label1.AutoSize = true;
		this.label1.Location = new System.Drawing.Point(314, 524);
		this.label1.Name = "label1";
		this.label1.Size = new System.Drawing.Size(44, 13);
		this.label1.TabIndex = 9;
		this.label1.Text = "S&ource:";
		this.label1.Visible = false;
		// 
		// cmbStorageSource
		// 
		this.cmbStorageSource.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
		this.cmbStorageSource.EditValue = "Local";
		this.cmbStorageSource.Location = new System.Drawing.Point(360, 523);
		this.cmbStorageSource.Name = "cmbStorageSource";
		this.cmbStorageSource.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
            new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton(DevExpress.ZenmeRix.Controls.XtraEditors.Controls.ButtonPredefines.Combo)});
		this.cmbStorageSource.Properties.Items.AddRange(new object[] {
            "Local",
            "Team Read-only",
            "Team Read/Write"});
		this.cmbStorageSource.Properties.TextEditStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
		this.cmbStorageSource.Size = new System.Drawing.Size(111, 20);
		this.cmbStorageSource.TabIndex = 10;
		this.cmbStorageSource.Visible = false;
		// 
		// imgsTriangles
		// 
		this.imgsTriangles.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imgsTriangles.ImageStream")));
		this.imgsTriangles.TransparentColor = System.Drawing.Color.Lime;
		this.imgsTriangles.Images.SetKeyName(0, "");
		this.imgsTriangles.Images.SetKeyName(1, "");
		// 
		// tmrClearSplitter
		// 
		this.tmrClearSplitter.SynchronizingObject = this;
		this.tmrClearSplitter.Elapsed += new System.Timers.ElapsedEventHandler(this.tmrClearSplitter_Elapsed);
		// 
		// imgsUserLevel
		// 
		this.imgsUserLevel.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imgsUserLevel.ImageStream")));
		this.imgsUserLevel.TransparentColor = System.Drawing.Color.Lime;
		this.imgsUserLevel.Images.SetKeyName(0, "");
		this.imgsUserLevel.Images.SetKeyName(1, "");
		this.imgsUserLevel.Images.SetKeyName(2, "");
		// 
		// pnlUserLevel
		// 
		this.pnlUserLevel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
		this.pnlUserLevel.Location = new System.Drawing.Point(717, 8);
		this.pnlUserLevel.Name = "pnlUserLevel";
		this.pnlUserLevel.Size = new System.Drawing.Size(16, 16);
		this.pnlUserLevel.TabIndex = 17;
		this.toolTips.SetToolTip(this.pnlUserLevel, "Test");
		this.pnlUserLevel.Paint += new System.Windows.Forms.PaintEventHandler(this.pnlUserLevel_Paint);
		// 
		// toolTips
		// 
		this.toolTips.ImageList = this.imgsUserLevel;
		this.toolTips.BeforeShow += new DevExpress.ZenmeRix.Controls.Utils.ToolTipControllerBeforeShowEventHandler(this.toolTips_BeforeShow);
		// 
		// lblLevel
		// 
		this.lblLevel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
		this.lblLevel.AutoSize = true;
		this.lblLevel.Location = new System.Drawing.Point(4, 524);
		this.lblLevel.Name = "lblLevel";
		this.lblLevel.Size = new System.Drawing.Size(36, 13);
		this.lblLevel.TabIndex = 5;
		this.lblLevel.Text = "&Level:";
		// 
		// cbLevel
		// 
		this.cbLevel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
		this.cbLevel.EditValue = "New User";
		this.cbLevel.Location = new System.Drawing.Point(47, 523);
		this.cbLevel.Name = "cbLevel";
		this.cbLevel.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
            new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton(DevExpress.ZenmeRix.Controls.XtraEditors.Controls.ButtonPredefines.Combo)});
		this.cbLevel.Properties.DropDownRows = 15;
		this.cbLevel.Properties.Items.AddRange(new object[] {
            "New User",
            "Advanced",
            "Expert"});
		this.cbLevel.Properties.TextEditStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
		this.cbLevel.Size = new System.Drawing.Size(92, 20);
		this.cbLevel.TabIndex = 6;
		this.cbLevel.DrawItem += new DevExpress.ZenmeRix.Controls.XtraEditors.ListBoxDrawItemEventHandler(this.cbLevel_DrawItem);
		this.cbLevel.SelectedIndexChanged += new System.EventHandler(this.cbLevel_SelectedIndexChanged);
		// 
		// tmrUserLevelHint
		// 
		this.tmrUserLevelHint.Interval = 500;
		this.tmrUserLevelHint.Tick += new System.EventHandler(this.tmrUserLevelHint_Tick);
		// 
		// bhUserLevel
		// 
		this.bhUserLevel.Color = System.Drawing.Color.DarkGray;
		this.bhUserLevel.Feature = "SolriNex Options";
		this.bhUserLevel.IsSingleton = true;
		this.bhUserLevel.OptionsPath = null;
		this.bhUserLevel.ResetDisplayCountOnStartup = false;
		this.bhUserLevel.Text = null;
		this.bhUserLevel.Title = "Information";
		this.bhUserLevel.UserGuidePage = null;
		// 
		// bhLanguageInfo
		// 
		this.bhLanguageInfo.Color = System.Drawing.Color.DarkGray;
		this.bhLanguageInfo.DisableOnDismiss = false;
		this.bhLanguageInfo.Feature = "SolriNex Options";
		this.bhLanguageInfo.IsSingleton = true;
		this.bhLanguageInfo.OptionsPath = null;
		this.bhLanguageInfo.ResetDisplayCountOnStartup = false;
		this.bhLanguageInfo.Text = null;
		this.bhLanguageInfo.Title = "Information";
		this.bhLanguageInfo.UserGuidePage = null;
		// 
		// tmrLanguageHint
		// 
		this.tmrLanguageHint.Interval = 500;
		this.tmrLanguageHint.Tick += new System.EventHandler(this.tmrLanguageHint_Tick);
		// 
		// IntegratedOptionsForm
		// 
		this.AcceptButton = this.btnOK;
		this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
		this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		this.CancelButton = this.btnCancel;
		this.ClientSize = new System.Drawing.Size(800, 552);
		this.Controls.Add(this.lblSearch);
		this.Controls.Add(this.lblLevel);
		this.Controls.Add(this.lblLanguage);
		this.Controls.Add(this.label1);
		this.Controls.Add(this.lblOptionsTitle);
		this.Controls.Add(this.pnlOptionsPageContainer);
		this.Controls.Add(this.cmbStorageSource);
		this.Controls.Add(this.cmbLanguagePicker);
		this.Controls.Add(this.cbLevel);
		this.Controls.Add(this.pnlUserLevel);
		this.Controls.Add(this.btnForward);
		this.Controls.Add(this.btnBack);
		this.Controls.Add(this.btnOK);
		this.Controls.Add(this.btnCancel);
		this.Controls.Add(this.btnDefaultSettings);
		this.Controls.Add(this.tlCategories);
		this.Controls.Add(this.txtSearch);
		this.Controls.Add(this.btnApply);
		this.Controls.Add(this.ceShowHints);
		this.Controls.Add(this.barDockControlLeft);
		this.Controls.Add(this.barDockControlRight);
		this.Controls.Add(this.barDockControlBottom);
		this.Controls.Add(this.barDockControlTop);
		this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
		this.MinimizeBox = false;
		this.Name = "IntegratedOptionsForm";
		this.ShowInTaskbar = false;
		this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
		this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
		this.Text = STR_SolriNexOptionsPage;
		this.Deactivate += new System.EventHandler(this.IntegratedOptionsForm_Deactivate);
		this.Activated += new System.EventHandler(this.IntegratedOptionsForm_Activated);
		this.VisibleChanged += new System.EventHandler(this.IntegratedOptionsForm_VisibleChanged);
		this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.IntegratedOptionsForm_MouseDown);
		this.Closing += new System.ComponentModel.CancelEventHandler(this.IntegratedOptionsForm_Closing);
		this.Resize += new System.EventHandler(this.IntegratedOptionsForm_Resize);
		this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.IntegratedOptionsForm_MouseMove);
		((System.ComponentModel.ISupportInitialize)(this.txtSearch.Properties)).EndInit();
		((System.ComponentModel.ISupportInitialize)(this.tlCategories)).EndInit();
		((System.ComponentModel.ISupportInitialize)(this.barManager)).EndInit();
		((System.ComponentModel.ISupportInitialize)(this.pmOptionsPage)).EndInit();
		((System.ComponentModel.ISupportInitialize)(this.ceShowHints.Properties)).EndInit();
		((System.ComponentModel.ISupportInitialize)(this.cmbLanguagePicker.Properties)).EndInit();
		((System.ComponentModel.ISupportInitialize)(this.cmbStorageSource.Properties)).EndInit();
		((System.ComponentModel.ISupportInitialize)(this.tmrClearSplitter)).EndInit();
		((System.ComponentModel.ISupportInitialize)(this.cbLevel.Properties)).EndInit();
		((System.ComponentModel.ISupportInitialize)(this.bhUserLevel)).EndInit();
		((System.ComponentModel.ISupportInitialize)(this.bhLanguageInfo)).EndInit();
		this.ResumeLayout(false);
		this.PerformLayout();
	}
	#endregion

		/// <summary>
		/// _CurrentPage is the page last requested for display; _ActivePageNode is the leaf node
		/// whose page it is and the one drawn with the active image.
		/// </summary>
		private OptionsPage _CurrentPage = null;
		private TreeListNode _ActivePageNode = null;

		protected override void OnClosed(EventArgs e) {
			base.OnClosed(e);
			EventNexus.SetNewOptionPage -= new SetNewOptionPageEventHandler(EventNexus_SetNewOptionPage);
			EventNexus.OptionsChanged -= new OptionsChangedEventHandler(EventNexus_OptionsChanged);
		}

		/// <summary>
		/// Created on first use; entries are added under the page's FullName in
		/// PrepareOptionsPageIfNeeded but looked up by tree path in RequestNewOptionsPage, so reuse
		/// depends on the two being equal.
		/// </summary>
		private Hashtable ViewedPages {
			get {
				if (_ViewedPages == null) {
					_ViewedPages = new Hashtable();
				}
				return _ViewedPages;
			}
		}

		private bool _StartingMaximized = false;
		/// <summary>
		/// Set only by the OK button after ApplyChanges accepted; while false, closing cancels
		/// every modified page.
		/// </summary>
		private bool _ClosingFromOkButton = false;
		/// <summary>
		/// Passed to the first page that gets prepared and then emptied, so later pages never see
		/// it.
		/// </summary>
		private string _InitStr;
		private UserLevel _UserLevel;

		private string _UserLevelHint;
		/// <summary>
		/// Full tree paths of the current and previous focused nodes, written to storage on closing
		/// and used on the next open to expand and select.
		/// </summary>
		private string _LastSelectedNode;
		private string _PriorSelectedNode;
		private UserLevel _PageUserLevel;
		private int _PageUserLevelIndex;
		private System.Windows.Forms.Timer tmrUserLevelHint;

		private BigHint bhUserLevel;
		private BigHint bhLanguageInfo;

		private DevExpress.SolriNex.Core.MessageHintBase _MessageHint;
		private System.Windows.Forms.Timer tmrLanguageHint;
		/// <summary>
		/// True while SetUserLevel runs, so the SelectedIndexChanged raised by RefreshLevelCombo
		/// does not call SetUserLevel again.
		/// </summary>
		private bool _SettingUserLevel;
		private Hashtable _ViewedPages;
		/// <summary>
		/// _SupressFocusedNodeChanged skips one focus change raised by a collapse;
		/// _InsideFocusNodeChanged stops the handler from re-entering when it sets FocusedNode
		/// itself.
		/// </summary>
		private bool _SupressFocusedNodeChanged = false;
		private bool _InsideFocusNodeChanged = false;
		/// <summary>
		/// Walks the backslash-separated pieces from the root, reusing a node whose text equals the
		/// piece and appending one otherwise, and returns the deepest node; for "Editor\Colors"
		/// with "Editor" present only "Colors" is added under it.
		/// </summary>
		private TreeListNode AddPath(string aPath) {
			string[] PathPieces; // Array of strings 
			int i, j;
			TreeListNode tmpNode, tmpParent;

			PathPieces = aPath.Split('\\');
			if (PathPieces.Length == 0)
				return null;
			tmpNode = null;
			tmpParent = null;
			// Root nodes are compared by exact, case-sensitive text in column 0.
			for (j = 0; j < tlCategories.Nodes.Count; j++)
				if ((string)tlCategories.Nodes[j].GetValue(0) == PathPieces[0]) {
					tmpNode = tlCategories.Nodes[j];
					break;
				}
			// If creating the root fails the exception is only logged and tmpNode stays null.
			if (tmpNode == null) {
				try {
					tmpNode = tlCategories.AppendNode(new object[] { PathPieces[0] }, tmpParent);
				} catch (Exception ex) {
					Log.SendException(ex);
				}
			}

			tmpParent = tmpNode;
			// GetUpperBound(0) is the last index, so every piece after the root is visited once,
			// each one level deeper.
			for (i = 1; i <= PathPieces.GetUpperBound(0); i++) {
				tmpNode = null;
				for (j = 0; j < tmpParent.Nodes.Count; j++)
					if ((string)tmpParent.Nodes[j].GetValue(0) == PathPieces[i]) {
						tmpNode = tmpParent.Nodes[j];
						break;
					}
				if (tmpNode == null)
					tmpNode = tlCategories.AppendNode(new object[] { PathPieces[i] }, tmpParent);
				tmpParent = tmpNode;
			}
			return tmpParent;
		}

		/// <summary>
		/// Depth-first, checking a node before its children, and returns the first node whose
		/// uppercased text contains aSearchText; the caller must pass the search text already
		/// uppercased, and an empty search text matches the first node visited.
		/// </summary>
		private TreeListNode SearchNodeForText(string aSearchText, DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes.TreeListNode aNode) {
			string nodeName = (string)aNode.GetValue(0);
			if (nodeName.ToUpper().IndexOf(aSearchText) != -1) {
				return aNode;
			} else {
				TreeListNode foundNode = null;
				for (int j = 0; j < aNode.Nodes.Count; j++) {
					foundNode = SearchNodeForText(aSearchText, aNode.Nodes[j]);
					if (foundNode != null) {
						return foundNode;
					}
				}
				return foundNode;
			}
		}

		protected void FillCategories() {
			// Without a level only New User pages are listed.
			FillCategories(UserLevel.NewUser);
		}

		/// <summary>
		/// Rebuilds the tree from scratch; BeginUpdate/EndUpdate batch the node changes, and the
		/// finally block ends the update even if AddPath throws.
		/// </summary>
		protected void FillCategories(UserLevel level) {
			tlCategories.BeginUpdate();
			try {

				tlCategories.ClearNodes();

				string[] categories = SolriNex.Options.CollectFullNames(level);
				ArrayList arr = new ArrayList(categories);
				foreach (string s in arr) {
					AddPath(s);
				}
			} finally {
				tlCategories.EndUpdate();
			}
		}

		/// <summary>
		/// Adds names registered since the tree was filled without clearing it, so expansion and
		/// focus survive; names equal to a root node's path are blanked first, and for deeper names
		/// AddPath reuses existing nodes, so only missing nodes are appended.
		/// </summary>
		protected void InsertNodes(UserLevel level) {
			string[] categories = SolriNex.Options.CollectFullNames(level);
			for (int ii = 0; ii < categories.Length; ii++) {
				for (int j = 0; j < tlCategories.Nodes.Count; j++) {
					if (PathFromNode(tlCategories.Nodes[j]) == categories[ii]) {
						categories[ii] = string.Empty;
					}
				}
			}
			tlCategories.BeginUpdate();
			try {
				ArrayList arr = new ArrayList(categories);
				foreach (string s in arr) {
					AddPath(s);
				}
			} finally {
				tlCategories.EndUpdate();
			}
		}

		#region LoadOptionsForm
		/// <summary>
		/// Reads the stored state and builds the tree; if the requested page needs a higher level
		/// than the stored one, the dialog opens at the page's level so the page is listed, e.g.
		/// stored NewUser and an Expert page give Expert.
		/// </summary>
		protected void LoadOptionsForm(string pagePath) {
			using (DecoupledStorage tempStorage = CreateOptionsStorage()) {
				LoadFormPosition(tempStorage);

				_StartingMaximized = this.WindowState == FormWindowState.Maximized;

				UserLevel userLevel = (UserLevel)tempStorage.ReadEnum("Preferences", "UserLevel", typeof(UserLevel), UserLevel.NewUser);
				if (!string.IsNullOrEmpty(pagePath)) {
					OptionsPage page = SolriNex.Options.GetPage(pagePath);
					if (page != null) {
						UserLevel pageLevel = SolriNex.Options.GetLevel(page.GetType());
						if (pageLevel > userLevel) {
							userLevel = pageLevel;
						}
					}
				}
				// selectPage is false because ManageExpandedNodes below picks the page from the
				// requested or stored paths.
				SetUserLevel(userLevel, false);

				// Set before any page is selected so the first page is prepared in the last used
				// language.
				cmbLanguagePicker.Text = tempStorage.ReadString("Preferences", "LastLanguage", SolriNex.Options.DefaultLanguage);

				//Read settings that influence user interface
				//Show Hints UI state
				bool DoShowHints = tempStorage.ReadBoolean("Preferences", "ShowHints", false);
				if (DoShowHints) {
					ceShowHints.CheckState = CheckState.Checked;
				} else {
					ceShowHints.CheckState = CheckState.Unchecked;
				}

				ManageExpandedNodes(tempStorage, pagePath);

				// The history restarts with the page shown at startup as its only entry.
				_HistoryList.Clear();
				_HistoryList.Add(_ActivePageNode);
			}
		}
		#endregion

		#region FocusNodeByPath
		/// <summary>
		/// A path missing from the tree is added to it when the level is below Expert, which lets a
		/// page above the current level still be shown; setting FocusedNode raises the tree's
		/// focus-change handling.
		/// </summary>
		protected void FocusNodeByPath(string aPath) {
			TreeListNode tmp = NodeFromPath(aPath);
			if (tmp == null && UserLevel < UserLevel.Expert) {
				tmp = AddPath(aPath);
			}
			if (tmp != null) {
				tlCategories.FocusedNode = tmp;
				_ActivePageNode = tmp;
			}
		}
		#endregion

		#region GetFirstLeafNode
		/// <summary>
		/// Follows first children down to a leaf; a leaf returns itself and null returns null.
		/// </summary>
		public TreeListNode GetFirstLeafNode(TreeListNode aNode) {
			TreeListNode Result = aNode;
			while (Result != null && Result.HasChildren) {
				Result = Result.Nodes.FirstNode;
			}
			return Result;
		}
		#endregion

		#region IsActivePageNode
		protected bool IsActivePageNode(TreeListNode aNode) {
			return aNode == _ActivePageNode;
		}
		#endregion

		#region NodeFromPath
		/// <summary>
		/// Same walk as AddPath but read-only: returns null as soon as one piece has no matching
		/// child.
		/// </summary>
		protected TreeListNode NodeFromPath(string aPath) {
			string[] PathPieces; // Array of strings 
			int i, j;
			TreeListNode tmpNode, tmpParent;

			PathPieces = aPath.Split('\\');
			if (PathPieces.Length == 0)
				return null;
			tmpNode = null;
			tmpParent = null;
			for (j = 0; j < tlCategories.Nodes.Count; j++)
				if ((string)tlCategories.Nodes[j].GetValue(0) == PathPieces[0]) {
					tmpNode = tlCategories.Nodes[j];
					break;
				}
			if (tmpNode == null)
				return null;

			tmpParent = tmpNode;
			for (i = 1; i <= PathPieces.GetUpperBound(0); i++) {
				tmpNode = null;
				for (j = 0; j < tmpParent.Nodes.Count; j++)
					if ((string)tmpParent.Nodes[j].GetValue(0) == PathPieces[i]) {
						tmpNode = tmpParent.Nodes[j];
						break;
					}
				if (tmpNode == null)
					return null;   // couldn't find matching node
				tmpParent = tmpNode;
			}
			return tmpParent;
		}
		#endregion

		#region PathFromNode
		/// <summary>
		/// Joins node texts from the root down with backslashes, the inverse of NodeFromPath; a
		/// node "Colors" under "Editor" gives "Editor\Colors".
		/// </summary>
		protected string PathFromNode(TreeListNode aNode) {
			if (aNode == null)
				return "";
			string Result = "";
			Result = (string)aNode.GetValue(0);
			aNode = aNode.ParentNode;
			while (aNode != null) {
				Result = (string)aNode.GetValue(0) + "\\" + Result;
				aNode = aNode.ParentNode;
			}
			return Result;
		}
		#endregion

		#region SetActivePageNode
		/// <summary>
		/// Activates the page behind the first leaf under aNode; when that leaf is already active
		/// nothing happens, and when its path is not registered the old node only gets its inactive
		/// image.
		/// </summary>
		protected void SetActivePageNode(TreeListNode aNode) {
			TreeListNode FirstLeafNode = GetFirstLeafNode(aNode);

			if (FirstLeafNode != _ActivePageNode) {
				// Leaf image indices: 3 marks an inactive leaf and 2 the active one, the same
				// values tlCategories_GetSelectImage hands out.
				if (_ActivePageNode != null) _ActivePageNode.SelectImageIndex = 3;

				string path = PathFromNode(FirstLeafNode);
				if (!SolriNex.Options.IsRegistered(path))
					return;	// exit now if this page is not yet registered

				// The old page is detached before the new one is requested and docked, so only one
				// page is parented to the panel at a time.
				if (_CurrentPage != null) {
					_CurrentPage.OnShowHints(false);
					_CurrentPage.Parent = null;
				}

				_ActivePageNode = FirstLeafNode;
				_ActivePageNode.SelectImageIndex = 2;

				RequestNewOptionsPage(path);

				// GetPage may return null, in which case the panel and controls are left as they
				// were.
				if (_CurrentPage != null) NewPageSelected();

				// Focusing the node raises FocusedNodeChanged, which finds its first leaf already
				// active and so adds no history entry.
				tlCategories.FocusedNode = _ActivePageNode;

				InitiateLanguageHintIfNeeded();
			}
		}
		#endregion

		#region EventNexus_OptionsChanged
		private void EventNexus_OptionsChanged(OptionsChangedEventArgs ea) {
			// Adds newly registered page names for the current level without rebuilding the tree.
			this.InsertNodes(_UserLevel);
		}
		#endregion

		#region SetFirstActivePageNode
		protected void SetFirstActivePageNode() {
			if (tlCategories.Nodes.Count == 0)
				return;
			SetActivePageNode(tlCategories.Nodes[0]);
		}
		#endregion

		#region RequestNewOptionsPage
		/// <summary>
		/// Reuses a cached page when the path was shown before, so its unsaved edits survive
		/// navigation; otherwise SolriNex creates a fresh page.
		/// </summary>
		private void RequestNewOptionsPage(string path) {
			if (ViewedPages.ContainsKey(path)) {
				//If we've been there before, the just use the previously created options page.
				_CurrentPage = (OptionsPage)ViewedPages[path];
			} else {
				//Ask SolriNex to create an options page to use
				_CurrentPage = SolriNex.Options.GetPage(path);
			}
		}

		#region PrepareOptionsPageIfNeeded
		/// <summary>
		/// A page seen for the first time is prepared in the selected language and cached even if
		/// preparing throws; a cached page is only told about a language change when its LanguageID
		/// differs.
		/// </summary>
		private void PrepareOptionsPageIfNeeded() {
			string desiredLanguageID = SelectedLanguage;

			if (!ViewedPages.ContainsKey(_CurrentPage.FullName)) {
				try {
					_CurrentPage.OnPreparePage(desiredLanguageID);
				} catch (Exception ex) {
					Log.SendException(ex);
				}
				if (!ViewedPages.ContainsKey(_CurrentPage.FullName)) {
					ViewedPages.Add(_CurrentPage.FullName, _CurrentPage);
				}
			} else if (_CurrentPage.LanguageID != desiredLanguageID) {
				_CurrentPage.OnLanguageChange(desiredLanguageID);
			}

			// AutoModify pages are always flagged as modified, so ApplyChanges commits them even
			// without user edits.
			if (_CurrentPage.AutoModify) {
				_CurrentPage.Modified = true;
			}

			// The initialization string is delivered once and then emptied.
			if (_InitStr != null && _InitStr.Length > 0) {
				_CurrentPage.OnCustomInitialization(_InitStr);
				_InitStr = string.Empty;
			}
		}
		#endregion

		#region PlaceOptionsPageInPanel
		private void PlaceOptionsPageInPanel() {
			_CurrentPage.Parent = pnlOptionsPageContainer;
			_CurrentPage.Dock = DockStyle.Fill;
		}
		#endregion

		#region ConfigureOptionsControls
		/// <summary>
		/// Title falls back to the registered page name when the page has none; the language list
		/// is rebuilt on each page change, with the neutral entry first.
		/// </summary>
		private void ConfigureOptionsControls() {
			string title;

			title = _CurrentPage.Title;			// First try the page instance
			if (title == null || title == "") {
				title = SolriNex.Options.GetPageName(_CurrentPage.GetType());	// Try the page name
			}
			lblOptionsTitle.Text = title;

			btnDefaultSettings.Enabled = _CurrentPage.CanRestoreDefaults;

			bool languageCanBeSet = _CurrentPage.HasMultipleLanguageSupport;
			lblLanguage.Enabled = languageCanBeSet;
			cmbLanguagePicker.Enabled = languageCanBeSet;

			object[] languages = SolriNex.Language.AllKnownLanguages.ToArray();

			cmbLanguagePicker.Properties.Items.Clear();
			cmbLanguagePicker.Properties.Items.Add(STR_LanguageNeutral);
			cmbLanguagePicker.Properties.Items.AddRange(languages);
		}
		#endregion

		#region NewPageSelected
		/// <summary>
		/// Preparation comes first because hints, placement and the caption all depend on the
		/// page's prepared state and LanguageID.
		/// </summary>
		private void NewPageSelected() {
			PrepareOptionsPageIfNeeded();

			ShowOrHideHints(ceShowHints.CheckState == CheckState.Checked);

			PlaceOptionsPageInPanel();

			ConfigureOptionsControls();

			SetDialogCaption();
		}
		#endregion

		/// <summary>
		/// Attempts to show or hide the current page's hints based on the given state.
		/// </summary>
		public void ShowOrHideHints(bool aHintsEnabled) {
			// Any exception a page throws while toggling hints is logged and ignored.
			if (_CurrentPage == null)
				return;
			try {
				_CurrentPage.OnShowHints(aHintsEnabled);
			} catch (Exception ex) {
				Log.SendException(ex);
			}
		}
		#endregion
		/// <summary>
		/// Only pages that support several languages get a suffix: an empty LanguageID gives "
		/// [Language Neutral]", otherwise the ID in brackets, e.g. "Options - Editor\Colors
		/// [CSharp]".
		/// </summary>
		private void SetDialogCaption() {
			string Language = "";
			if (_CurrentPage.HasMultipleLanguageSupport) {
				if (_CurrentPage.LanguageID == string.Empty)
					Language = " [Language Neutral]";
				else
					Language = " [" + _CurrentPage.LanguageID + "]";
			}
			this.Text = "Options - " + _CurrentPage.FullName + Language;
		}

		public string FullName {
			get {
				if (_CurrentPage != null)
					return SolriNex.Options.GetFullName(_CurrentPage);
				else
					return string.Empty;
			}
			// Slashes in the new value become backslashes before the node is looked up and
			// focused.
			set {
				FocusNodeByPath(PreparePagePath(value));
			}
		}

		public string InitStr {
			// Consumed by the next page that PrepareOptionsPageIfNeeded prepares for the first
			// time.
			set {
				_InitStr = value;
			}
		}

		public UserLevel UserLevel {
			get {
				return _UserLevel;
			}
			// Setting the level rebuilds the tree and reselects the current page or its nearest
			// remaining ancestor.
			set {
				SetUserLevel(value);
			}
		}
		#region ApplyChanges
		/// <summary>
		/// Commits every modified cached page, passing accepted by reference so any page can veto;
		/// a page that throws is logged and not counted.
		/// </summary>
		private bool ApplyChanges() {
			bool accepted = true;

			//Count modified pages
			int modified = 0;
			foreach (OptionsPage page in ViewedPages.Values) {
				if (page.Modified) {
					try {
						page.OnCommitChanges(ref accepted);
						++modified;
					} catch (Exception ex) {
						Log.SendException(ex);
					}
				}
			}
			//Create a string array of the full-name of each page.
			if (modified > 0) {
				ArrayList arr = new ArrayList();
				foreach (OptionsPage page in ViewedPages.Values) {
					if (page.Modified) {
						arr.Add(page.FullName);
					}
				}
				string[] fullNames = new string[arr.Count];
				arr.CopyTo(fullNames);
				SolriNex.Options.Reload(fullNames);
			}

			// btnOK_Click closes the dialog only when this is true; Apply ignores it.
			return accepted;
		}
		#endregion

		#region CancelChanges
		/// <summary>
		/// Unmodified pages are skipped, and an exception from one page is logged so the rest are
		/// still cancelled.
		/// </summary>
		private void CancelChanges() {
			foreach (OptionsPage page in ViewedPages.Values) {
				if (page.Modified) {
					try {
						page.OnCancelChanges();
					} catch (Exception ex) {
						Log.SendException(ex);
					}
				}
			}
		}
		#endregion

		#region GetFolderPath
		/// <summary>
		/// Drops the last path piece: "A\B\C" gives "A\B", and "A" or an empty path gives an empty
		/// string.
		/// </summary>
		private string GetFolderPath(string nodePath) {
			if (nodePath == null || nodePath == string.Empty)
				return string.Empty;
			int slashPos = nodePath.LastIndexOf("\\");
			if (slashPos >= 0)
				return nodePath.Substring(0, slashPos);
			else
				return string.Empty;
		}
		#endregion

		#region SelectNearestPage
		/// <summary>
		/// Climbs toward the root until a node exists, then shows that node's first leaf; for a
		/// missing "A\B\C" with "A\B" present the first leaf under "A\B" is chosen, and if no
		/// ancestor exists the first root's page is shown.
		/// </summary>
		private void SelectNearestPage(string nodePath) {
			if ((nodePath == null) || (nodePath == string.Empty)) {
				SetFirstActivePageNode();
				return;
			}
			string newPath = nodePath;
			TreeListNode tempNode = NodeFromPath(nodePath);
			// GetFolderPath shortens the path every pass, so the loop ends once it becomes empty.
			while ((tempNode == null) && (newPath != string.Empty)) {
				newPath = GetFolderPath(newPath);
				tempNode = NodeFromPath(newPath);
			}
			if (tempNode == null) {
				SetFirstActivePageNode();
				return;
			}
			tempNode = GetFirstLeafNode(tempNode);
			if (tempNode != null) {
				SetActivePageNode(tempNode);
			} else {
				SetFirstActivePageNode();
			}
		}
		#endregion

		#region SetUserLevel

		private void SetUserLevel(UserLevel level) {
			SetUserLevel(level, true);
		}

		/// <summary>
		/// The history is cleared because FillCategories discards every node it refers to; the
		/// finally block resets the guard even if rebuilding throws.
		/// </summary>
		private void SetUserLevel(UserLevel level, bool selectPage) {
			_SettingUserLevel = true;
			try {
				_UserLevel = level;
				RefreshLevelPopupMenu(level);
				RefreshLevelCombo(level);
				_HistoryList.Clear();
				FillCategories(level);
				if (selectPage) {
					string path = string.Empty;
					// Remembers the page being shown so the same page, or its nearest ancestor
					// that still exists at the new level, is reselected.
					if (_CurrentPage != null)
						path = SolriNex.Options.GetFullName(_CurrentPage);
					SelectNearestPage(path);
				}
			} finally {
				_SettingUserLevel = false;
			}
		}
		#endregion

		#region CopyPathForTechSupport
		/// <summary>
		/// Builds numbered steps on the clipboard: three fixed steps, then one per line from
		/// OnGetTechSupportText, so two such lines become steps 4 and 5; pages above New User also
		/// get the level hint text.
		/// </summary>
		private void CopyPathForTechSupport() {
			if (_CurrentPage == null)
				return;

			int i = 1;
			StringBuilder builder = new StringBuilder();
			builder.AppendFormat("Follow these steps to get to the {0} options page:\r\n\r\n", _CurrentPage.PageName);
			builder.AppendFormat("{0}. From the DevExpress menu, select \"Options...\".\r\n", i++);
			builder.AppendFormat("{0}. In the tree view on the left, navigate to this folder:\r\n\r\n", i++);
			builder.Append("    " + _CurrentPage.Category + "\r\n\r\n");
			builder.AppendFormat("{0}. Select the \"{1}\" options page.\r\n", i++, _CurrentPage.PageName);
			// Tech support text
			StringCollection instructionList = _CurrentPage.OnGetTechSupportText();
			for (int j = 0; j < instructionList.Count; j++) {
				builder.AppendFormat("{0}. {1}\r\n", i++, instructionList[j]);
			}

			UserLevel level = SolriNex.Options.GetLevel(_CurrentPage.GetType());
			if (level != UserLevel.NewUser) {
				string hintText = GetUserLevelHintText(level);
				if (hintText != null && hintText != string.Empty) {
					builder.Append(hintText);
				}
			}

			// Passing true keeps the text on the clipboard after the application exits.
			Clipboard.SetDataObject(builder.ToString(), true);
		}

		#endregion

		private void ceShowHints_ValueChanged(object sender, EventArgs e) {
			ShowOrHideHints(ceShowHints.CheckState == CheckState.Checked);
		}

		/// <summary>
		/// Draws only the focused cell: fills the background, then a gradient box sized to the
		/// measured text, then the text; Handled stops the tree's own drawing of that cell.
		/// </summary>
		private void tlCategories_CustomDrawNodeCell(object aSender, CustomDrawNodeCellEventArgs e) {
			if (e.Focused) {
				Graphics g = e.Graphics;
				Rectangle rectText = e.Bounds;
				g.FillRectangle(e.Appearance.GetBackBrush(e.Cache), rectText);
				string text = e.CellText;
				SizeF size = g.MeasureString(text, e.Appearance.GetFont());
				Size textSize = new Size((int)size.Width, (int)size.Height);
				// Centres the text box vertically; for an 18 pixel row and 13 pixel text, (18 -
				// 13) / 2 - 1 = 1.
				int yOffset = ((rectText.Height - textSize.Height) / 2) - 1;
				rectText = new Rectangle(rectText.X + 1, rectText.Y + yOffset, textSize.Width + 2, textSize.Height + 2);
				Brush gradientBrush = new LinearGradientBrush(rectText, SolriNex.Color.Blend(SystemColors.Highlight, e.Appearance.GetBackColor(), 3), SolriNex.Color.Blend(SystemColors.Highlight, e.Appearance.GetBackColor(), 15), 180);
				try {
					g.FillRectangle(gradientBrush, rectText);
				} finally {
					// The gradient brush is created per paint and disposed in finally even if
					// filling throws.
					if (gradientBrush != null)
						((IDisposable)gradientBrush).Dispose();
				}
				g.DrawString(text, e.Appearance.GetFont(), SystemBrushes.WindowText, rectText.X, rectText.Y + 1);
				e.Handled = true;
			}
		}

		private void tlCategories_AfterFocusNode(object sender, NodeEventArgs e) {
			UpdateUserLevelUI();
		}

		private void tlCategories_FocusedNodeChanged(object sender, FocusedNodeChangedEventArgs e) {
			// The flag set in BeforeCollapse skips exactly one focus change and is reset here
			// either way.
			if (!_SupressFocusedNodeChanged)
				this.tlCategories_FocusedNodeChanged(e.Node, e.OldNode);
			_SupressFocusedNodeChanged = false;
		}

		/// <summary>
		/// Also called directly from EventNexus_SetNewOptionPage; the guard returns early when
		/// setting FocusedNode below raises this handler again.
		/// </summary>
		private void tlCategories_FocusedNodeChanged(TreeListNode node, TreeListNode oldNode) {
			if (node == null || _InsideFocusNodeChanged)
				return;
			_InsideFocusNodeChanged = true;
			try {
				TreeListNode firstLeaf = GetFirstLeafNode(node);
				// A history entry is added only when the node leads to a different page; the last
				// and prior paths are updated on every change.
				if (_ActivePageNode != firstLeaf) {
					_HistoryList.Add(node);
					tlCategories.FocusedNode = node;
				}
				_PriorSelectedNode = PathFromNode(oldNode);
				_LastSelectedNode = PathFromNode(node);
			} finally {
				_InsideFocusNodeChanged = false;
			}
		}

		/// <summary>
		/// Folders get 0 or 1 by expanded state; leaves get 2 when they hold the active page and 3
		/// otherwise.
		/// </summary>
		private void tlCategories_GetSelectImage(object sender, GetSelectImageEventArgs e) {
			if (e.Node.HasChildren) {
				if (e.Node.Expanded) {
					e.NodeImageIndex = 1;
				} else {
					e.NodeImageIndex = 0;
				}
			} else {
				if (IsActivePageNode(e.Node)) {
					e.NodeImageIndex = 2;
				} else {
					e.NodeImageIndex = 3;
				}
			}
		}

		/// <summary>
		/// Draws an 8 by 8 box with a minus sign, plus a vertical bar when collapsed to make a
		/// plus; with XP themes active the tree draws its own button.
		/// </summary>
		private void tlCategories_CustomDrawNodeButton(object aSender, CustomDrawNodeButtonEventArgs ea) {
			TreeList tl = (TreeList)aSender;
			if (!tl.LookAndFeel.UseWindowsXPTheme || !WXPaint.Painter.ThemesEnabled) {
				Rectangle bounds = ea.Bounds;
				bounds.X = bounds.X + 1;
				bounds.Y = bounds.Y + 1;
				bounds.Height = 8;
				bounds.Width = 8;

				Pen p = SystemPens.ControlDark;
				Pen p2 = SystemPens.WindowFrame;
				Brush b = SystemBrushes.Window;

				ea.Graphics.FillRectangle(b, bounds);
				ea.Graphics.DrawRectangle(p, bounds);
				ea.Graphics.DrawLine(p2, bounds.X + 2, bounds.Y + 4, bounds.X + 6, bounds.Y + 4);
				if (!ea.Expanded)
					ea.Graphics.DrawLine(p2, bounds.X + 4, bounds.Y + 2, bounds.X + 4, bounds.Y + 6);

				ea.Handled = true;
			}
		}

		/// <summary>
		/// Case-insensitive because both sides are uppercased; roots are searched in order, the
		/// first match in any root is focused, and no match leaves the focus unchanged.
		/// </summary>
		private void txtSearch_TextChanged(object sender, EventArgs e) {
			string SearchText = txtSearch.Text;
			if (SearchText == null) return;
			SearchText = SearchText.ToUpper();
			TreeListNode FoundNode = null;
			for (int j = 0; j < tlCategories.Nodes.Count; j++) {
				FoundNode = SearchNodeForText(SearchText, tlCategories.Nodes[j]);
				if (FoundNode != null) {
					break;
				}
			}
			if (FoundNode != null) {
				tlCategories.FocusedNode = FoundNode;
			}
		}

		/// <summary>
		/// Hints and the page are released first and the timers stopped so no hint appears after
		/// closing; the stored dialog state is then rewritten, and pages are cancelled unless OK
		/// closed the dialog.
		/// </summary>
		private void IntegratedOptionsForm_Closing(object sender, System.ComponentModel.CancelEventArgs e) {
			//Close any dialogs that might be open
			ShowOrHideHints(false);

			//Close any hints that may be open
			if (_CurrentPage != null)
				_CurrentPage.Parent = null;
			tmrClearSplitter.Stop();
			tmrUserLevelHint.Stop();
			tmrLanguageHint.Stop();
			DevExpress.SolriNex.Core.MessageHintBase hintWindow = bhUserLevel.ActiveHint;
			if (hintWindow != null && !hintWindow.IsDisposed) {
				hintWindow.Close();
			}
			hintWindow = bhLanguageInfo.ActiveHint;
			if (hintWindow != null && !hintWindow.IsDisposed) {
				hintWindow.Close();
			}

			//Store the form state
			using (DecoupledStorage tempStorage = CreateOptionsStorage()) {
				//Clear out the preferences and position information
				tempStorage.Clear();

				StoreFormPosition(tempStorage);

				//Store the 'Show Hints' state, so we're not annoyed by the dialog again
				tempStorage.WriteBoolean("Preferences", "ShowHints", ceShowHints.CheckState == CheckState.Checked);
				tempStorage.WriteString("Preferences", "LastLanguage", cmbLanguagePicker.Text);
				tempStorage.WriteEnum("Preferences", "UserLevel", UserLevel);

				//Store the last selected node text
				StoreSelectedNode(tempStorage);
			}

			//If we're not closing with an affirmational clause (e.g. btnOK), then cancel any changes
			//that might have been made.
			if (!_ClosingFromOkButton) {
				CancelChanges();
			}
		}

		#region CreateOptionsStorage
		/// <summary>
		/// Every read and write of dialog state goes through this one named storage.
		/// </summary>
		private DecoupledStorage CreateOptionsStorage() {
			return SolriNex.Options.GetStorage("OptionsDialog");
		}
		#endregion

		/// <summary>
		/// The splitter rectangle is marked stale because layout may have changed while hidden, and
		/// the delayed hints are started for the page now shown.
		/// </summary>
		private void IntegratedOptionsForm_VisibleChanged(object sender, System.EventArgs e) {
			_NeedToCalculateSplitter = true;

			if (_ActivePageNode != null) {
				tlCategories.FocusedNode = _ActivePageNode;
			}

			InitiateUserLevelBigHintIfNeeded();

			InitiateLanguageHintIfNeeded();
		}

		#region RefreshLevelPopupMenu
		/// <summary>
		/// Only one of the three check-style menu items is down, matching the active level.
		/// </summary>
		private void RefreshLevelPopupMenu(UserLevel level) {
			btnNewUser.Down = (level == UserLevel.NewUser);
			btnAdvanced.Down = (level == UserLevel.Advanced);
			btnExpert.Down = (level == UserLevel.Expert);
		}
		#endregion

		/// <summary>
		/// Scales a pixel value to 96 DPI: 240 pixels at 120 DPI gives 240 / 120 * 96 = 192.
		/// </summary>
		private int ConvertWidthDpi(int value) {
			Graphics g = this.CreateGraphics();
			return (int)((value / g.DpiX) * 96F);
		}

		private int ConvertHeightDpi(int value) {
			Graphics g = this.CreateGraphics();
			return (int)((value / g.DpiY) * 96F);
		}

		#region History

		#region HistoryList
		private void ehHistoryList_Cleared(object sender, System.EventArgs e) {
			UpdateHistoryListUI();
		}

		/// <summary>
		/// A history item is a tree node; it becomes the active page and the level icon and
		/// navigation buttons are updated.
		/// </summary>
		public void ehHistoryList_ItemSelected(object aSender, ItemSelectedEventArgs e) {
			SetActivePageNode((TreeListNode)e.Item);
			UpdateUserLevelUI();
			UpdateHistoryListUI();
		}
		#endregion
		#endregion

		private void StoreSelectedNode(DecoupledStorage storage) {
			storage.WriteString("Preferences", "LastSelectedNode", _LastSelectedNode);
			storage.WriteString("Preferences", "PriorSelectedNode", _PriorSelectedNode);
		}

		#region LoadLastNodes
		/// <summary>
		/// Both paths default to empty, also when no storage is passed.
		/// </summary>
		private void LoadLastNodes(DecoupledStorage storage) {
			_LastSelectedNode = string.Empty;
			_PriorSelectedNode = string.Empty;
			if (storage != null) {
				_LastSelectedNode = storage.ReadString("Preferences", "LastSelectedNode", string.Empty);
				_PriorSelectedNode = storage.ReadString("Preferences", "PriorSelectedNode", string.Empty);
			}
		}
		#endregion

		#region GetFocusedNode
		/// <summary>
		/// Priority order: the requested page, then the last selected path, then the prior one,
		/// otherwise the path of the node that already has focus.
		/// </summary>
		private string GetFocusedNode(string currentPage) {
			string lastFocusedNode = PathFromNode(tlCategories.FocusedNode);
			string nextFocusedNode = lastFocusedNode;
			if (currentPage != null && currentPage.Length > 0) {
				nextFocusedNode = currentPage;
			} else if (_LastSelectedNode != null && _LastSelectedNode.Length > 0) {
				nextFocusedNode = _LastSelectedNode;
			} else if (_PriorSelectedNode != null && _PriorSelectedNode.Length > 0) {
				nextFocusedNode = _PriorSelectedNode;
			}
			return nextFocusedNode;
		}
		#endregion

		#region ExpandNode
		/// <summary>
		/// MakeNodeVisible expands the ancestors of the node; paths missing from the tree are
		/// ignored.
		/// </summary>
		private void ExpandNode(string pagePath) {
			if (pagePath != null && pagePath.Length > 0) {
				DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes.TreeListNode tempNode = NodeFromPath(pagePath);
				if (tempNode != null)
					tlCategories.MakeNodeVisible(tempNode);
			}
		}
		#endregion

		#region ExpandLastNodes
		private void ExpandLastNodes() {
			ExpandNode(_LastSelectedNode);
			ExpandNode(_PriorSelectedNode);
		}
		#endregion

		#region ManageExpandedNodes
		/// <summary>
		/// With no path to show the whole tree is expanded and no page is selected here.
		/// </summary>
		private void ManageExpandedNodes(DecoupledStorage storage, string currentPage) {
			LoadLastNodes(storage);
			ExpandLastNodes();
			string nextFocusedNode = GetFocusedNode(currentPage);
			if (nextFocusedNode != null && nextFocusedNode.Length > 0) {
				SelectNearestPage(nextFocusedNode);
			} else {
				tlCategories.ExpandAll();
			}
		}
		#endregion

		#region LoadFormPosition
		/// <summary>
		/// Stored bounds are used only when the primary screen has the same size as when they were
		/// saved, so a resolution change keeps the designer size.
		/// </summary>
		private void LoadFormPosition(DecoupledStorage storage) {
			//Retrieve the storage state.  If the screen resolution has changed, don't read the form state
			int lastScreenHeight = storage.ReadInt32(SECTION_POSITION, KEY_SCREENHEIGHT);
			int lastScreenWidth = storage.ReadInt32(SECTION_POSITION, KEY_SCREENWIDTH);
			if (lastScreenHeight != Screen.PrimaryScreen.Bounds.Height ||
						lastScreenWidth != Screen.PrimaryScreen.Bounds.Width) {
				return;
			}

			//Suspend the layout
			this.SuspendLayout();
			try {

				//Disable scaling - it messes up our initialized dialog size read from the storage.
				AutoScale = false;

				//Obtain the last known location for the window from the storage
				this.Top = storage.ReadInt32(SECTION_POSITION, KEY_TOP, this.Top);
				this.Left = storage.ReadInt32(SECTION_POSITION, KEY_LEFT, this.Left);
				int height = storage.ReadInt32(SECTION_POSITION, KEY_HEIGHT, this.ClientSize.Height);
				int width = storage.ReadInt32(SECTION_POSITION, KEY_WIDTH, this.ClientSize.Width);
				// ClientSize is stored rather than Size, so restoring does not depend on border
				// and caption sizes.
				this.ClientSize = new Size(width, height);

				//Obtain the previous window state (normal, maximized)
				this.WindowState = (FormWindowState)storage.ReadInt32(SECTION_POSITION,
							KEY_WINDOWSTATE, (int)FormWindowState.Normal);
			} finally {
				//Resume the layout
				this.ResumeLayout();
			}
		}
		#endregion

		#region StoreFormPosition
		/// <summary>
		/// The window state is always written, but bounds only in Normal state, so a maximized
		/// dialog keeps the last restore-size bounds.
		/// </summary>
		private void StoreFormPosition(DecoupledStorage storage) {
			//Store the current screen resolution, so we know whether the stored sizes apply to the next screen
			storage.WriteInt32(SECTION_POSITION, KEY_SCREENHEIGHT, Screen.PrimaryScreen.Bounds.Height);
			storage.WriteInt32(SECTION_POSITION, KEY_SCREENWIDTH, Screen.PrimaryScreen.Bounds.Width);

			//Store the current window state (we want to be maximized like the last time we showed the dialog.
			storage.WriteInt32(SECTION_POSITION, KEY_WINDOWSTATE, (int)WindowState);

			//Store the form bounds, but only if the window is in Normal mode.
			if (WindowState == FormWindowState.Normal) {
				storage.WriteInt32(SECTION_POSITION, KEY_TOP, this.Top);
				storage.WriteInt32(SECTION_POSITION, KEY_LEFT, this.Left);
				storage.WriteInt32(SECTION_POSITION, KEY_WIDTH, this.ClientSize.Width);
				storage.WriteInt32(SECTION_POSITION, KEY_HEIGHT, this.ClientSize.Height);
			}
		}
		#endregion

		/// <summary>
		/// Null and empty give an empty string; otherwise every "/" becomes "\", e.g.
		/// "Editor/Colors" gives "Editor\Colors".
		/// </summary>
		private string PreparePagePath(string path) {
			if (path == null || path.Length == 0) {
				return string.Empty;
			}
			if (path != null)
				path = path.Replace("/", "\\");
			return path;
		}

		#region RefreshLevelCombo
		private void RefreshLevelCombo(UserLevel level) {
			int levelIndex = GetIndexFromUserLevel(level);
			cbLevel.SelectedIndex = levelIndex;
		}
		#endregion

		#region UpdateUserLevelUI
		/// <summary>
		/// Reads the level registered for the current page's type and repaints the level icon with
		/// it.
		/// </summary>
		private void UpdateUserLevelUI() {
			if (_CurrentPage == null) {
				return;
			}
			_PageUserLevel = SolriNex.Options.GetLevel(_CurrentPage.GetType());
			_PageUserLevelIndex = GetIndexFromUserLevel(_PageUserLevel);
			RefreshUserLevelIcon();
		}
		#endregion

		#region RefreshUserLevelIcon
		/// <summary>
		/// The repaint draws image _PageUserLevelIndex, and the tooltip text is updated for the
		/// same level.
		/// </summary>
		private void RefreshUserLevelIcon() {
			pnlUserLevel.Refresh();
			if (_CurrentPage != null) {
				_UserLevelHint = GetUserLevelIconHint(_PageUserLevel);
			}
		}
		#endregion

		#region GetUserLevelIconHint
		private string GetUserLevelIconHint(UserLevel level) {
			switch (level) {
				case UserLevel.Advanced:
					return STR_Advanced;
				case UserLevel.Expert:
					return STR_Expert;
				default:
					return STR_NewUser;
			}
		}
		#endregion

		#region GetIndexFromUserLevel
		/// <summary>
		/// Any level other than Advanced or Expert maps to index 0.
		/// </summary>
		private int GetIndexFromUserLevel(UserLevel level) {
			switch (level) {
				case UserLevel.Advanced:
					return INT_Advanced;
				case UserLevel.Expert:
					return INT_Expert;
				default:
					return INT_NewUser;
			}
		}
		#endregion

		#region GetUserLevelFromIndex
		/// <summary>
		/// Any index other than 1 or 2, including -1 for no selection, maps to NewUser.
		/// </summary>
		private UserLevel GetUserLevelFromIndex(int index) {
			switch (index) {
				case INT_Advanced:
					return UserLevel.Advanced;
				case INT_Expert:
					return UserLevel.Expert;
				default:
					return UserLevel.NewUser;
			}
		}
		#endregion

		#region ShowBigHint
		/// <summary>
		/// Places the hint just above the control: its screen top-left moved up by the hint height
		/// plus 10, so a combo at y = 600 with an 80 pixel hint puts the hint at y = 510; the hint
		/// is kept in _MessageHint so CloseMessageHint can close it.
		/// </summary>
		private void ShowBigHint(BigHint hint, Control control, string text) {
			if (hint == null || control == null)
				return;
			hint.Text = text;
			Point hintPoint = control.PointToScreen(new Point(0, 0));
			_MessageHint = hint.RequestHint();
			if (_MessageHint != null) {
				int delta = _MessageHint.Height + 10;
				hintPoint.Offset(0, -delta);
				_MessageHint.Location = hintPoint;

				_MessageHint.Show();
			}
		}
		#endregion

		#region GetUserLevelHintText
		/// <summary>
		/// Lists the levels at which the page is shown: Advanced gives "Advanced or Expert", Expert
		/// gives "Expert", and any other level an empty list.
		/// </summary>
		private string GetUserLevelHintText(UserLevel level) {
			string currentLevel = level.ToString();

			StringCollection levels = new StringCollection();
			switch (level) {
				case UserLevel.Advanced:
					levels.Add(UserLevel.Advanced.ToString());
					levels.Add(UserLevel.Expert.ToString());
					break;
				case UserLevel.Expert:
					levels.Add(UserLevel.Expert.ToString());
					break;
			}
			string levelList = SolriNex.StrUtil.SeparateValues(levels, " or ");
			return string.Format(STR_UserLevelHintFormat, currentLevel, levelList);
		}
		#endregion

		#region ShowUserLevelHint
		private void ShowUserLevelHint(UserLevel pageLevel) {
			ShowBigHint(bhUserLevel, cbLevel, GetUserLevelHintText(pageLevel));
		}
		#endregion

		#region ShowUserLevelHintIfNeeded
		/// <summary>
		/// Shows the hint only while visible and only for a registered page whose level is above
		/// the dialog's current level.
		/// </summary>
		private void ShowUserLevelHintIfNeeded() {
			if (!Visible)
				return;
			if (_CurrentPage == null)
				return;
			Type pageType = _CurrentPage.GetType();
			if (!SolriNex.Options.IsRegistered(pageType))
				return;
			UserLevel pageLevel = SolriNex.Options.GetLevel(pageType);
			if (pageLevel <= UserLevel)
				return;
			ShowUserLevelHint(pageLevel);
		}
		#endregion

		#region InitiateUserLevelBigHintIfNeeded
		/// <summary>
		/// The hint itself is shown 500 ms later by tmrUserLevelHint_Tick, which checks the
		/// conditions again.
		/// </summary>
		private void InitiateUserLevelBigHintIfNeeded() {
			if (!Visible) {
				return;
			}
			if (_CurrentPage == null) {
				return;
			}
			tmrUserLevelHint.Start();
		}
		#endregion

		#region LanguageHint
		#region GetLanguageHintText
		/// <summary>
		/// Built from the active document language and the language selected in the combo.
		/// </summary>
		private string GetLanguageHintText() {
			string Result = "";
			string currentLanguage = SolriNex.Language.Active;
			string pageLanguage = SelectedLanguage;
			StringBuilder messageBuilder = new StringBuilder("");
			messageBuilder.AppendFormat("This page affects options for {0} files. ", pageLanguage);
			messageBuilder.AppendFormat("However the active file is a {0} document. ", currentLanguage);
			messageBuilder.AppendFormat("If you want to change options for {0} documents, ", currentLanguage);
			messageBuilder.Append("you may select that language from the combobox below.");

			Result = messageBuilder.ToString();
			return Result;
		}
		#endregion

		#region ShowLanguageHint
		/// <summary>
		/// No hint for the neutral or an empty selection.
		/// </summary>
		private void ShowLanguageHint() {
			string pageLanguage = SelectedLanguage;
			if (pageLanguage == null || pageLanguage == string.Empty || pageLanguage == STR_LanguageNeutral)
				return;
			ShowBigHint(bhLanguageInfo, cmbLanguagePicker, GetLanguageHintText());
		}
		#endregion

		#region CloseMessageHint
		/// <summary>
		/// Only a hint that is still visible is closed, and the reference is dropped then.
		/// </summary>
		private void CloseMessageHint() {
			if (_MessageHint != null && !_MessageHint.IsDisposed && _MessageHint.Visible) {
				_MessageHint.Close();
				_MessageHint = null;
			}
		}
		#endregion

		#region InitiateLanguageHintIfNeeded
		/// <summary>
		/// Any open language hint is closed first; a new one is scheduled only for multi-language
		/// pages when the active language is set and differs from the selected one.
		/// </summary>
		private void InitiateLanguageHintIfNeeded() {
			if (!Visible)
				return;
			if (bhLanguageInfo.ActiveHint != null)
				bhLanguageInfo.ActiveHint.Close();
			if (_CurrentPage == null)
				return;
			if (!_CurrentPage.HasMultipleLanguageSupport)
				return;
			string currentLanguage = SolriNex.Language.Active;
			if (currentLanguage == string.Empty || currentLanguage == SelectedLanguage)
				return;
			tmrLanguageHint.Start();
		}
		#endregion

		/// <summary>
		/// The combo text, with the neutral entry and null mapped to an empty string.
		/// </summary>
		private string SelectedLanguage {
			get {
				string Result = cmbLanguagePicker.Text;
				if (Result == null || Result == STR_LanguageNeutral) Result = string.Empty;
				return Result;
			}
		}
		#endregion

		private Rectangle _SplitterRect;
		/// <summary>
		/// Set on a right-button press in the tree and checked on release, so the popup needs both
		/// press and release with the right button.
		/// </summary>
		private bool m_RightButtonDown = false;

		/// <summary>
		/// The strip _SplitterWidth pixels wide left of the page panel, from the form top to the
		/// panel bottom; with the panel at x = 223 and width 6 it spans x 217 to 223, recomputed
		/// only after resize, visibility change or toggle.
		/// </summary>
		private Rectangle SplitterRect {
			get {
				if (_NeedToCalculateSplitter) {
					_NeedToCalculateSplitter = false;
					// Calculates the rectangle for the splitter.  located in the left side of the pnlOptionsPageContainer's area
					_SplitterRect = new Rectangle(pnlOptionsPageContainer.Left - _SplitterWidth, 0, _SplitterWidth, pnlOptionsPageContainer.Bottom);
				}
				return _SplitterRect;
			}
		}

		/// <summary>
		/// Draws or erases only on a change of state, so mouse moves within or outside the strip do
		/// not repaint each time.
		/// </summary>
		private void MouseOverSplitter(bool aIsOverSplitter) {
			if (aIsOverSplitter) {
				if (!_JustDrewSplitter)
					DrawSplitter();
			} else {
				if (_JustDrewSplitter)
					EraseSplitter();
			}
		}

		/// <summary>
		/// Paints the strip back in the control colour; since drawing goes straight to the window
		/// handle, the form's own painting does not restore or remove it.
		/// </summary>
		private void EraseSplitter() {
			tmrClearSplitter.Enabled = false;
			_JustDrewSplitter = false;
			using (Graphics g = Graphics.FromHwnd(this.Handle)) {
				Brush brush = new SolidBrush(SystemColors.Control);
				g.FillRectangle(brush, SplitterRect);
			}
		}

		/// <summary>
		/// Fills the strip with a tint and stacks the arrow image every 32 pixels from 14 pixels
		/// below its top to 7 pixels above its bottom; image 0 is used while open and 1 while
		/// closed.
		/// </summary>
		private void DrawSplitter() {
			// Marks that the image has been drawn and no timer is required to keep erasing it
			_JustDrewSplitter = true;
			using (Graphics g = Graphics.FromHwnd(this.Handle)) {
				int yPos, xPos, yIncrement, yEnd, arrowType;
				Brush brush;

				yPos = SplitterRect.Top + 14;
				xPos = SplitterRect.Left + 1;
				yIncrement = 32;
				yEnd = SplitterRect.Bottom - 7;
				if (_SplitterIsOpen)
					arrowType = 0;
				else
					arrowType = 1;
				brush = new SolidBrush(SolriNex.Color.Blend(SystemColors.Control, SystemColors.ControlLightLight, 45));
				g.FillRectangle(brush, SplitterRect);
				while (yPos < yEnd) {
					imgsTriangles.Draw(g, xPos, yPos, arrowType);
					yPos += yIncrement;
				}
			}

			// Start timer to erase image in case the mouse doesn't ever exit the splitter area.
			tmrClearSplitter.Enabled = true;
		}

		private void CheckMousePos(Point aMousePos) {
			if (SplitterRect.Contains(aMousePos)) {
				MouseOverSplitter(true);
			} else {
				MouseOverSplitter(false);
			}
		}

		#region Splitter
		private const string SECTION_EXPANDED_SPLITTTER = "Splitter";
		private const string KEY_SPLITTER = "IsOpen";

		private void IntegratedOptionsForm_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e) {
			// Capture mouse position for drawing and erasing splitter control
			CheckMousePos(new Point(e.X, e.Y));
		}

		private void IntegratedOptionsForm_Resize(object sender, System.EventArgs e) {
			_NeedToCalculateSplitter = true;
		}

		/// <summary>
		/// Runs while the strip is drawn; if the cursor has left the strip it is erased and the
		/// timer disabled, otherwise it stays drawn.
		/// </summary>
		private void tmrClearSplitter_Elapsed(object sender, System.Timers.ElapsedEventArgs e) {
			// Erase drawn splitter if cursor has been outside that area for a while.
			CheckMousePos(this.PointToClient(Control.MousePosition));
		}

		/// <summary>
		/// A click anywhere inside the strip shows or hides the category tree.
		/// </summary>
		private void IntegratedOptionsForm_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e) {
			Point MousePos = new Point(e.X, e.Y);
			if (SplitterRect.Contains(MousePos)) {
				ToggleSplitter();
			}
		}

		/// <summary>
		/// Hides the tree and search box and moves the panel and title left edge to _SplitterWidth
		/// while keeping their right edges; a panel spanning 223 to 797 becomes 6 to 797, width
		/// 791.
		/// </summary>
		private void CloseSplitter() {
			_SplitterIsOpen = false;
			tlCategories.Visible = false;
			lblSearch.Visible = false;
			txtSearch.Visible = false;
			pnlOptionsPageContainer.Bounds =
				new Rectangle(_SplitterWidth, pnlOptionsPageContainer.Top, pnlOptionsPageContainer.Right - _SplitterWidth, pnlOptionsPageContainer.Height);
			lblOptionsTitle.Bounds =
				new Rectangle(_SplitterWidth, lblOptionsTitle.Top, lblOptionsTitle.Right - _SplitterWidth, lblOptionsTitle.Height);
		}

		/// <summary>
		/// Moves the left edges back to the tree right plus the gap, 217 + 6 = 223 with the
		/// designer layout, before showing the tree again.
		/// </summary>
		private void OpenSplitter() {
			_SplitterIsOpen = true;
			int tlLeft = tlCategories.Right + _SplitterWidth;
			pnlOptionsPageContainer.Bounds =
				new Rectangle(tlLeft, pnlOptionsPageContainer.Top, pnlOptionsPageContainer.Right - tlLeft, pnlOptionsPageContainer.Height);
			lblOptionsTitle.Bounds =
				new Rectangle(tlLeft, lblOptionsTitle.Top, lblOptionsTitle.Right - tlLeft, lblOptionsTitle.Height);
			this.tlCategories.Visible = true;
			this.lblSearch.Visible = true;
			this.txtSearch.Visible = true;
		}

		private bool _JustDrewSplitter = false;
		private bool _NeedToCalculateSplitter = false;
		private int _SplitterWidth;

		/// <summary>
		/// The strip is erased before controls move, since its pixels would otherwise stay behind
		/// at the old place.
		/// </summary>
		private void ToggleSplitter() {
			// It's important to ensure that an 'erased' splitter doesn't remain.
			//   Usually this is enough, but the screen may be moved before the 
			//   timer gets a chance to erase something that would have remained.
			EraseSplitter();

			// Toggle open and close states
			if (_SplitterIsOpen) {
				CloseSplitter();
			} else {
				OpenSplitter();
			}
			_NeedToCalculateSplitter = true;
		}

		#endregion

		/// <summary>
		/// The page is told about every selection change; the caption and language hint are updated
		/// only for pages supporting several languages.
		/// </summary>
		private void cmbLanguagePicker_SelectedIndexChanged(object sender, System.EventArgs e) {
			if (_CurrentPage != null) {
				_CurrentPage.OnLanguageChange(SelectedLanguage);
				if (_CurrentPage.HasMultipleLanguageSupport) {
					SetDialogCaption();
					InitiateLanguageHintIfNeeded();
				}
			}
		}

		#region Navigation
		/// <summary>
		/// After the history moves back, focus is put back on the active page node.
		/// </summary>
		private void btnBack_Click(object sender, System.EventArgs e) {
			if (_HistoryList.CanGoBack) {
				_HistoryList.GoBack();
				if (_ActivePageNode != null) {
					tlCategories.FocusedNode = _ActivePageNode;
				}
			}
		}

		private void btnForward_Click(object sender, System.EventArgs e) {
			if (_HistoryList.CanGoForward) {
				_HistoryList.GoForward();
				if (_ActivePageNode != null) {
					tlCategories.FocusedNode = _ActivePageNode;
				}
			}
		}
		#endregion

		#region UpdateHistoryListUI
		/// <summary>
		/// Image indices 0 and 1 are the enabled arrows, 2 and 3 their disabled forms.
		/// </summary>
		private void UpdateHistoryListUI() {
			btnBack.Enabled = _HistoryList.CanGoBack;
			btnForward.Enabled = _HistoryList.CanGoForward;
			btnBack.ImageIndex = btnBack.Enabled ? 0 : 2;
			btnForward.ImageIndex = btnForward.Enabled ? 1 : 3;
		}
		#endregion

		#region Okay / Cancel
		private void btnApply_Click(object sender, System.EventArgs e) {
			ApplyChanges();
		}

		/// <summary>
		/// The flag is set before Close so the Closing handler does not cancel the changes just
		/// committed; a vetoed commit keeps the dialog open.
		/// </summary>
		private void btnOK_Click(object sender, System.EventArgs ea) {
			if (ApplyChanges()) {
				_ClosingFromOkButton = true;
				this.Close();
			}
		}

		/// <summary>
		/// The button's DialogResult closes the dialog after this handler runs.
		/// </summary>
		private void btnCancel_Click(object sender, System.EventArgs e) {
			CancelChanges();
		}

		#endregion

		#region btnDefaultSettings_Click
		/// <summary>
		/// Restores defaults only after the user confirms; an exception from the page is logged.
		/// </summary>
		private void btnDefaultSettings_Click(object sender, EventArgs ea) {
			DialogResult Result = MessageBox.Show("Restore default settings for this page?", "Confirm", MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
			if (Result == DialogResult.Yes) {
				try {
					_CurrentPage.OnRestoreDefaults();
				} catch (Exception ex) {
					Log.SendException(ex);
				}
			}
		}
		#endregion

		#region btnCopyPathfortechsupport_Click
		private void btnCopyPathfortechsupport_ItemClick(object sender, ItemClickEventArgs e) {
			CopyPathForTechSupport();
		}
		#endregion

		#region UserLevel Menu
		/// <summary>
		/// Each menu item sets the level through the property, which rebuilds the tree and
		/// reselects a page.
		/// </summary>
		private void btnBegginer_ItemClick(object sender, DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventArgs e) {
			UserLevel = UserLevel.NewUser;
		}

		private void btnAdvanced_ItemClick(object sender, DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventArgs e) {
			UserLevel = UserLevel.Advanced;
		}

		private void btnExpert_ItemClick(object sender, DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventArgs e) {
			UserLevel = UserLevel.Expert;
		}
		#endregion

		#region Tree Menu
		private void btnFullExpand_ItemClick(object sender, DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventArgs e) {
			tlCategories.ExpandAll();
		}

		private void btnFullCollapse_ItemClick(object sender, DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventArgs e) {
			tlCategories.CollapseAll();
		}
		#endregion

		#region pnlUserLevel_Paint
		private void pnlUserLevel_Paint(object sender, System.Windows.Forms.PaintEventArgs e) {
			// The level icon is stretched to the panel size, 16 by 16 in the designer layout.
			imgsUserLevel.Draw(e.Graphics, 0, 0, pnlUserLevel.Width, pnlUserLevel.Height, _PageUserLevelIndex);
		}
		#endregion

		#region toolTips_BeforeShow
		/// <summary>
		/// Uses the icon and text prepared by RefreshUserLevelIcon for the current page's level.
		/// </summary>
		private void toolTips_BeforeShow(object sender, ToolTipControllerShowEventArgs e) {
			e.AutoHide = true;
			e.ImageList = imgsUserLevel;
			e.ImageIndex = _PageUserLevelIndex;
			e.ToolTip = _UserLevelHint;
		}
		#endregion

		#region cbLevel_DrawItem
		/// <summary>
		/// Draws a 10 by 10 level icon centred vertically, taken from imgsUserLevel by item index,
		/// then the item text after it; an 18 pixel row puts the icon 4 pixels below its top.
		/// </summary>
		private void cbLevel_DrawItem(object sender, ListBoxDrawItemEventArgs e) {
			SolidBrush bgBrush;
			SolidBrush txtBrush;
			if (e.State == DrawItemState.Selected) {
				bgBrush = new SolidBrush(SystemColors.Highlight);
				txtBrush = new SolidBrush(SystemColors.HighlightText);
			} else {
				bgBrush = new SolidBrush(cbLevel.BackColor);
				txtBrush = new SolidBrush(cbLevel.ForeColor);
			}
			try {
				int iconTop = e.Bounds.Y + (int)((e.Bounds.Height - 10) / 2.0);
				e.Graphics.FillRectangle(bgBrush, e.Bounds);
				Rectangle iconRect = new Rectangle(e.Bounds.X, iconTop, 10, 10);
				e.Graphics.DrawImage(imgsUserLevel.Images[e.Index], iconRect);
				Rectangle textRect = new Rectangle(e.Bounds.X + 10, e.Bounds.Y + 1, e.Bounds.Width - 10, e.Bounds.Height);
				e.Graphics.DrawString(((object)e.Item).ToString(), cbLevel.Font, txtBrush, new RectangleF(textRect.Left, textRect.Top, textRect.Width, textRect.Height));
				e.Handled = true;
			} finally {
				txtBrush.Dispose();
				bgBrush.Dispose();
			}
		}
		#endregion

		#region cbLevel_SelectedIndexChanged
		/// <summary>
		/// Ignored while SetUserLevel updates the combo itself.
		/// </summary>
		private void cbLevel_SelectedIndexChanged(object sender, System.EventArgs e) {
			if (!_SettingUserLevel) {
				int index = cbLevel.SelectedIndex;
				UserLevel = GetUserLevelFromIndex(index);
			}
		}
		#endregion

		#region tmrUserLevelHint_Tick
		/// <summary>
		/// One-shot: the timer stops on its first tick before the hint is considered.
		/// </summary>
		private void tmrUserLevelHint_Tick(object sender, EventArgs e) {
			tmrUserLevelHint.Stop();
			ShowUserLevelHintIfNeeded();
		}
		#endregion

		#region tmrLanguageHint_Tick
		private void tmrLanguageHint_Tick(object sender, System.EventArgs e) {
			tmrLanguageHint.Stop();
			ShowLanguageHint();
		}
		#endregion

		#region cmbLanguagePicker_ButtonPressed
		/// <summary>
		/// Pressing the combo button closes the open hint.
		/// </summary>
		private void cmbLanguagePicker_ButtonPressed(object sender, DevExpress.ZenmeRix.Controls.XtraEditors.Controls.ButtonPressedEventArgs e) {
			CloseMessageHint();
		}
		#endregion

		private void tlCategories_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e) {
			this.m_RightButtonDown = e.Button == MouseButtons.Right;
		}

		/// <summary>
		/// The node under the cursor is focused before the menu opens, so its items act on that
		/// node; clicks outside a cell show no menu.
		/// </summary>
		private void tlCategories_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e) {
			if (!m_RightButtonDown)
				return;
			TreeListHitInfo hitInfo = tlCategories.CalcHitInfo(new Point(e.X, e.Y));
			if (hitInfo.HitInfoType == HitInfoType.Cell) {
				tlCategories.FocusedNode = hitInfo.Node;
				pmOptionsPage.ShowPopup(tlCategories.PointToScreen(new Point(e.X, e.Y)));
			}
			m_RightButtonDown = false;
		}

		#region IntegratedOptionsForm_Deactivate
		/// <summary>
		/// An open hint is closed when the dialog loses activation and may be scheduled again on
		/// reactivation.
		/// </summary>
		private void IntegratedOptionsForm_Deactivate(object sender, System.EventArgs e) {
			CloseMessageHint();
		}
		#endregion

		#region IntegratedOptionsForm_Activated
		private void IntegratedOptionsForm_Activated(object sender, System.EventArgs e) {
			InitiateLanguageHintIfNeeded();
		}
		#endregion

		#region EventNexus_SetNewOptionPage
		/// <summary>
		/// An empty path is ignored; a path with no tree node gives a null node, which the handler
		/// returns on without changing anything.
		/// </summary>
		private void EventNexus_SetNewOptionPage(SetNewOptionPageEventArgs ea) {
			if (ea.NewOptionPagePath == string.Empty) {
				return;
			}
			TreeListNode FirstNode = NodeFromPath(ea.NewOptionPagePath);
			TreeListNode SecondNode = NodeFromPath(this._LastSelectedNode);
			this.tlCategories_FocusedNodeChanged(FirstNode, SecondNode);
		}
		#endregion

		/// <summary>
		/// When the focused node lies under the node being collapsed, its path starts with the
		/// collapsing node's path, and the focus change the collapse raises is skipped so the page
		/// does not change.
		/// </summary>
		private void tlCategories_BeforeCollapse(object sender, DevExpress.ZenmeRix.Controls.XtraTreeList.BeforeCollapseEventArgs e) {
			TreeListNode tempNode = this.tlCategories.FocusedNode;
			TreeListNode testNode = e.Node;
			if (tempNode != null && testNode != null) {
				string testPath = PathFromNode(tempNode);
				string nodePath = PathFromNode(testNode);
				if (testPath.StartsWith(nodePath)) {
					this._SupressFocusedNodeChanged = true;
				}
			}
		}
	}
}
