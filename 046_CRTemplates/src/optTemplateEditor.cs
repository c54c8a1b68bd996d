/*
 * Declares an options page registered under the "Editor" category and the "Templates" page name,
 * along with its fields: image index constants, flags, history stacks, lookup tables, string
 * constants and designer-created controls. The constructor first builds the controls through
 * InitializeComponent. It then creates a description hint, clears the hint flag, resets the cursor
 * position and prepares a mouse-tracking request structure. Two static methods return the fixed
 * names. The Category and PageName overrides and the static Storage property all read those two
 * methods, so the page's identity and its stored options are keyed by the same pair of strings.
 */
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.UserControls;
using DevExpress.ZenmeRix.Controls.Compona.SourceCode;
using DevExpress.ZenmeRix.Controls.Compona.Windows.Forms;
using DevExpress.ZenmeRix.Controls.Utils;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Columns;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes.Operations;
using DevExpress.ZenmeRix.Controls.XtraTreeList.ViewInfo;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using DevExpress.ZenmeRix.Controls.XtraEditors.Repository;
using DevExpress.ZenmeRix.Controls.XtraEditors.Drawing;
using DevExpress.ZenmeRix.Controls.XtraEditors.Filtering;
using DevExpress.ZenmeRix.Controls.XtraEditors.ViewInfo;
using DevExpress.ZenmeRix.Controls;

namespace CR_Templates
{
    public partial class optTemplateEditor : OptionsPage
    {
        /// <summary>
        /// Eight constants with the distinct values 0 through 7. Each hover index is its plain
        /// folder counterpart plus 4: FolderClosed 0 pairs with FolderClosedHover 4, and FolderOpen
        /// 1 pairs with FolderOpenHover 5.
        /// </summary>
        private const int IMG_FolderClosed              = 0;
        private const int IMG_FolderOpen                = 1;
        /// <summary>
        /// The template pair puts the selected value first (2) and the plain value next (3), and
        /// the alternate-expansions pair below repeats that order at 6 and 7.
        /// </summary>
        private const int IMG_TemplateNodeSelected      = 2;
        private const int IMG_TemplateNode              = 3;
        private const int IMG_FolderClosedHover         = 4;
        private const int IMG_FolderOpenHover           = 5;
        private const int IMG_ParentOfAlternateExpansionsSelected = 6;
        private const int IMG_ParentOfAlternateExpansions = 7;

        /// <summary>
        /// All four flags start false, and the constructor leaves them unchanged.
        /// </summary>
        private bool _UpdatingInternally = false;
        private bool _FocusingNodeManually = false;
        private bool _ChangingSplitterInternally = false;
        private bool _ResizingOnOpen = false;
        
        /// <summary>
        /// Both stacks are empty when the page is constructed. They are the non-generic Stack type,
        /// so they hold object references, and anything popped from them must be cast before typed
        /// use.
        /// </summary>
        private Stack       _BackHistory = new Stack();
        private Stack       _ForwardHistory = new Stack();

        private TemplateLanguages _AllTemplates;
        /// <summary>
        /// Starts null, so any member that reads it before it is assigned must allow for there
        /// being no current wrapper.
        /// </summary>
        private TemplateWrapper    _Current = null;
        /// <summary>
        /// Starts at DialogResult.None, a value distinct from Yes, No or any other button result a
        /// message box returns.
        /// </summary>
        private System.Windows.Forms.DialogResult _OverwriteAll = System.Windows.Forms.DialogResult.None;
        /// <summary>
        /// Every tree-node field in this group starts null until something assigns it.
        /// </summary>
        private DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes.TreeListNode _LastCategoryHinted = null;
        private DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes.TreeListNode lastHighlightedCategoryNode = null;
        private DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes.TreeListNode _LastEditedNode = null;
        private DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes.TreeListNode _FocusedNode = null;
        private DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes.TreeListNode _LastFocusedNode = null;
        private DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes.TreeListNode _CanExpandNode = null;
        /// <summary>
        /// Starts null rather than holding a path, so "no path requested" can be told apart from
        /// any actual string.
        /// </summary>
        private string _SelectNodePath = null;
        /// <summary>
        /// Static, so a value stored here is shared by every instance of this page class rather
        /// than kept per page.
        /// </summary>
        private static Template _SelectTemplate = null;
        private TreeListColumn tlcName;
        private ContextPicker ContextPicker1;
        /// <summary>
        /// Created together with the page, so each page instance has its own HistoryList.
        /// </summary>
        private HistoryList _LastMoveTo = new HistoryList();
        private ToolTip toolTip1;
        private DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes.TreeListNode _NodeToSelect;
        /// <summary>
        /// Set to (-1, -1) here and set again to the same value in the constructor, after
        /// InitializeComponent has run.
        /// </summary>
        private Point _CursorPos = new Point(-1, -1);
        /// <summary>
        /// 0x100 and 0x101 are the standard Win32 identifiers for the key-down and key-up window
        /// messages.
        /// </summary>
        private const int WM_KEYDOWN = 0x100;
        private const int WM_KEYUP = 0x101;
        /// <summary>
        /// Only declared here; the constructor creates it and initializes it in place.
        /// </summary>
        private DevExpress.SolriNex.Win32.TRACKMOUSEEVENT _TrackMouseEventRequestArgs;
        private bool _HintIsShown;
        /// <summary>
        /// The two extension constants include their leading dot, so each can be appended directly
        /// to a base file name, and the "_" separator is a single character.
        /// </summary>
        private const string STR_MiscCategory = "{Misc}";
        private const string STR_NoBinding = "(no binding)";
        private const string STR_FileNameSeparator = "_";
        private const string STR_BakExtension = ".bak";
        private const string STR_XmlExtension = ".xml";
        /// <summary>
        /// The components container used by designer-generated code; the controls declared below
        /// are created in InitializeComponent.
        /// </summary>
        private System.ComponentModel.IContainer components;

        private System.Windows.Forms.GroupBox grpTrigger;
        private System.Windows.Forms.RadioButton rbnEitherTrigger;
        private System.Windows.Forms.RadioButton rbnSecondaryTrigger;
        private System.Windows.Forms.RadioButton rbnPrimaryTrigger;
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkAutomaticDoubleEquals;
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkAutoSemiColon;
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkCaseSensitiveTemplateName;
        private System.Windows.Forms.Label lblCommand;
        private DevExpress.SolriNex.UserControls.TreeListWithInsideMargins tlTemplates;
        private System.Windows.Forms.ImageList SelectImages;
        private System.Windows.Forms.ImageList StateImages;
        private System.Windows.Forms.ImageList BarImages;
        private System.Windows.Forms.Label lblTemplateComment;
        private System.Windows.Forms.Label lblUseIn1;
        private System.Windows.Forms.Label lblExpansion;
        private DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton btnNewCategory;
        private DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton btnNewTemplate;
        private DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton btnDeleteNode;
        private DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton btnSearch;
        private DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton btnPrevExpansion;
        private DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton btnNextExpansion;
        private DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton btnNewExpansion;
        private DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton btnDeleteExpansion;
        private DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton btnRaisePriority;
        private DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton btnLowerPriority;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Panel panel3;
        private System.Windows.Forms.Splitter splitter1;
        private System.Windows.Forms.ContextMenu cmTreeview;
        private System.Windows.Forms.MenuItem miNewCategory;
        private System.Windows.Forms.MenuItem miNewTemplate;
        private System.Windows.Forms.MenuItem miEnabled;
        private System.Windows.Forms.MenuItem miCreateAlias;
        private System.Windows.Forms.MenuItem miDuplicate;
        private System.Windows.Forms.MenuItem miRename;
        private System.Windows.Forms.MenuItem miInsertAlias0;
        private System.Windows.Forms.Label lblTemplate;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label lblCategory;
        private System.Windows.Forms.Label label2;
        private DevExpress.ZenmeRix.Controls.XtraEditors.MemoEdit memoCategoryComment;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Panel pnlTemplate;
        private System.Windows.Forms.Panel pnlCategory;
        private DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit edTemplateComment;
        private System.Windows.Forms.Label label6;
        private DevExpress.ZenmeRix.Controls.XtraEditors.ColorEdit cbActionHintColor;
        private DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit edActionHint;
        private System.Windows.Forms.MenuItem miNewRootCategory;
        private DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton btnCmdPaste;
        private DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton btnCmdCursor;
        private DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton btnCmdMarker;
        private System.Windows.Forms.MenuItem miMoveTo;
        private System.Windows.Forms.MenuItem menuItem2;
        private System.Windows.Forms.Button btnTestActionHint;
        private DevExpress.SolriNex.PlugInCore.ActionHint actHntTest;
        private DevExpress.ZenmeRix.Controls.XtraTreeList.TreeList tlCatTemplates;
        private DevExpress.ZenmeRix.Controls.XtraEditors.Repository.RepositoryItemTextEdit repositoryItemTextEdit2;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.MenuItem miCopyContext;
        private System.Windows.Forms.MenuItem miPasteContext;
        private System.Windows.Forms.MenuItem menuItem5;
        private DevExpress.ZenmeRix.Controls.XtraEditors.ComboBoxEdit cmbCommand;
        private System.Windows.Forms.MenuItem miInsertAlias;
        private DevExpress.SolriNex.PlugInCore.ActionHint actionHint1;
        private System.Windows.Forms.MenuItem miExpansionUndo;
        private System.Windows.Forms.MenuItem miExpansionCut;
        private System.Windows.Forms.MenuItem miExpansionCopy;
        private System.Windows.Forms.MenuItem miExpansionPaste;
        private System.Windows.Forms.MenuItem menuItem1;
        private System.Windows.Forms.MenuItem menuItem3;
        private System.Windows.Forms.MenuItem miExpansionDelete;
        private System.Windows.Forms.MenuItem miExpansionSelectAll;
        private System.Windows.Forms.Timer SearchTimer;
        private DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit edSearch;
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkSuppressLast;
        private DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn treeListColumn1;
        private DevExpress.ZenmeRix.Controls.XtraEditors.MemoEdit edDependentNamespaces;
        private DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit lblUseIn;
        private System.Windows.Forms.MenuItem miMoveToRoot;
        private System.Windows.Forms.MenuItem miDelete;
        private DevExpress.ZenmeRix.Controls.Compona.SourceCode.SyntaxDocument sdExpansion;
        private System.Windows.Forms.Panel pnlExpansionBorder;
        private DevExpress.ZenmeRix.Controls.Compona.Windows.Forms.SyntaxBoxControl edExpansion;
        private System.Windows.Forms.MenuItem menuItem4;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Panel panel4;
        private System.Windows.Forms.Splitter splitter2;
        private System.Windows.Forms.MenuItem _miJumpTo;
        private System.Windows.Forms.MenuItem miInsertCommand;
        private System.Windows.Forms.MenuItem miInsertStringProvider;
        private System.Windows.Forms.ContextMenu cmEditor;
        private System.Windows.Forms.Label lblSearch;
        private DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton btnBlockAnchor;
        private System.Windows.Forms.MenuItem miExport;
        private System.Windows.Forms.MenuItem miImport;
        private System.Windows.Forms.SaveFileDialog dlgSave;
        private System.Windows.Forms.OpenFileDialog dlgOpen;
        private System.Windows.Forms.MenuItem miEISeparator;
        private DevExpress.SolriNex.Core.DescriptionHint _DescriptionHint;
        private DevExpress.SolriNex.Core.TemplateCategory _CorrectedCategory;
        private DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton btnBrowseBack;
        private DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton btnBrowseForward;
        private DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton btnSearchDeep;
        private System.Windows.Forms.MenuItem miCollapseNodes;
        private System.Windows.Forms.MenuItem miCNSeparator;
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkIsMultiFile;
        /// <summary>
        /// Defaults to false, and nothing in the constructor sets it.
        /// </summary>
        private bool _TemplatesBackupExists;
        /// <summary>
        /// Both Hashtables start empty and are non-generic, so keys and values are stored as object
        /// and need casts when read back.
        /// </summary>
        private Hashtable _CommandMenuLookup = new Hashtable();
        private string _SingleJumpTo = "";
        private Hashtable MoveToItems = new Hashtable();

        /// <summary>
        /// Construction order matters here: the controls must be built before the hint and
        /// mouse-tracking fields are set up.
        /// </summary>
        public optTemplateEditor()
        {
            // Runs first so that every designer-declared control exists before the rest of the
            // constructor runs.
            InitializeComponent();

            // Each page instance gets its own DescriptionHint.
            _DescriptionHint = new DevExpress.SolriNex.Core.DescriptionHint();
            // Set to false explicitly, which matches the field's default, so the page always
            // starts with no hint shown.
            _HintIsShown = false;
            // Repeats the field initializer's (-1, -1) value, so the position is known to be that
            // value after InitializeComponent has run.
            _CursorPos = new Point(-1, -1);
            _TrackMouseEventRequestArgs = new DevExpress.SolriNex.Win32.TRACKMOUSEEVENT();
            // Initialize is called directly on the field rather than on a local copy. If
            // TRACKMOUSEEVENT is a struct, this is what lets the stored value keep the change;
            // calling it on a copied local would change only the copy.
            _TrackMouseEventRequestArgs.Initialize();
        }
        /// <summary>
        /// Returns the fixed category name. Category and Storage both call this method, so changing
        /// the string moves the page and its stored options together.
        /// </summary>
        public static string GetCategory()
        {
            return "Editor";
        }
        /// <summary>
        /// Returns the fixed page name that PageName and Storage use. Together with GetCategory, it
        /// forms the ("Editor", "Templates") key.
        /// </summary>
        public static string GetPageName()
        {
            return "Templates";
        }
        /// <summary>
        /// Static, so the stored options can be reached without creating a page instance.
        /// </summary>
        public static DecoupledStorage Storage
        {
            get
            {
                // Calls SolriNex.Options.GetStorage on every read with the pair ("Editor",
                // "Templates"). This class caches no result, so each access repeats the lookup.
                return SolriNex.Options.GetStorage(optTemplateEditor.GetCategory(), optTemplateEditor.GetPageName());
            }
        }
        /// <summary>
        /// Forwards to the static GetCategory, so an instance reports the same category string that
        /// the static Storage lookup uses.
        /// </summary>
        public override string Category
        {
            get { return GetCategory(); }
        }
        /// <summary>
        /// Forwards to the static GetPageName, keeping the instance's page name and the Storage key
        /// identical.
        /// </summary>
        public override string PageName
        {
            get { return GetPageName(); }
        }
    }
}
