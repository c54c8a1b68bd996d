/*
 * Edits a list of duplicate-line rules, each a DuplicateLineRegex holding a name, match text,
 * new-line text, white-space and comment flags, a context and a comment. PreparePage or
 * LanguageChange loads the rules for one language, adds rules from the older "Editor\Refactoring"
 * storage that the collection does not already contain, and fills the list box. Selecting a rule
 * runs UpdateUI, which copies its fields into the editors under an update counter. Each editor's
 * change handler writes back into Current. CommitChanges rebuilds the collection in list order,
 * numbering Order, and saves it.
 */
using System.Windows.Forms;
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using DevExpress.SolriNex.Core;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using DevExpress.ZenmeRix.Controls.XtraEditors.Controls;
using DevExpress.ZenmeRix.Controls.XtraEditors.Repository;
using Alias = DevExpress.SolriNex.Core.Alias;

namespace CR_DuplicateLine
{
	/// <summary>
	/// Options page whose editors all act on the rule selected in lstDuplicateLines; the list box
	/// holds the DuplicateLineRegex objects themselves, so edits change them in place until
	/// CommitChanges saves.
	/// </summary>
	[UserLevel(UserLevel.NewUser)]
	public class OptDuplicateLine : OptionsPage
	{
	#region Options Page Interface
		/// <summary>
		/// Default name given to both newly added and duplicated rules.
		/// </summary>
		private const string STR_NewDuplicateLine = "New DuplicateLine";
		private DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn tlcName;
		private MemoEdit memoComment;

		private Label lblComment;
		private TextEdit txtMatchWith;
		private Label lblMatchWith;
		private Label lblReplacement;
		private MemoEdit txtReplacement;
		private CheckEdit chkRegularExpression;
		private CheckEdit chkPreserveWhiteSpace;
		private CheckEdit chkStripWhiteSpace;
		private CheckEdit chkStripComments;
		private System.ComponentModel.IContainer components;

		private Label lblUseIn;
		private TextEdit txtUseIn;
		private DevExpress.SolriNex.UserControls.ContextPicker pickContext;

		public OptDuplicateLine()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			// Must follow InitializeComponent, because pickContext is created there.
			SolriNex.Context.PopulateContextPicker(pickContext, LanguageID);
		}

		public static string GetCategory()
		{
			// Category and page name together pick the storage in Storage; GetOldCollection reuses
			// the page name under a different category.
			return @"Editor\Auto Complete";
		}

		public static string GetPageName()
		{
			return "Duplicate Line";
		}

		/// <summary>
		/// Each read asks SolriNex.Options for the storage, and the caller disposes it, as
		/// LanguageChange does.
		/// </summary>
		public static DecoupledStorage Storage
		{
			get { return SolriNex.Options.GetStorage(GetCategory(), GetPageName()); }
		}

		public override string Category { get { return GetCategory(); } }

		public override string PageName { get { return GetPageName(); } }

	#endregion
		private CheckEdit chkEnabled;
		private TextEdit txtName;
		private Label lblName;
		private CheckEdit chkOptionalWhiteSpace;
		private DevExpress.SolriNex.UserControls.OrderableListBoxControl lstDuplicateLines;
		private System.Windows.Forms.ContextMenu cmEditor;
		private System.Windows.Forms.MenuItem menuItem1;
		private System.Windows.Forms.MenuItem menuItem4;
		private System.Windows.Forms.MenuItem menuItem3;
		private System.Windows.Forms.MenuItem miEditorUndo;
		private System.Windows.Forms.MenuItem miEditorCut;
		private System.Windows.Forms.MenuItem miEditorCopy;
		private System.Windows.Forms.MenuItem miEditorPaste;
		private System.Windows.Forms.MenuItem miEditorDelete;
		private System.Windows.Forms.MenuItem miEditorSelectAll;
		private System.Windows.Forms.MenuItem miInsertCommand;
		private System.Windows.Forms.MenuItem miInsertStringProvider;
		private System.Windows.Forms.ContextMenu cmMatch;
		private System.Windows.Forms.MenuItem miMatchUndo;
		private System.Windows.Forms.MenuItem menuItem5;
		private System.Windows.Forms.MenuItem miInsertRegex;
		private System.Windows.Forms.MenuItem menuItem8;
		private System.Windows.Forms.MenuItem miMatchCut;
		private System.Windows.Forms.MenuItem miMatchCopy;
		private System.Windows.Forms.MenuItem miMatchPaste;
		private System.Windows.Forms.MenuItem miMatchDelete;
		private System.Windows.Forms.MenuItem menuItem13;
		private System.Windows.Forms.MenuItem miMatchSelectAll;
		private Hashtable _CommandMenuLookup = new Hashtable();

		/// <summary>
		/// Lays the list box down the left edge (164 by 548) and the editors from x=168, and wires
		/// every change, menu and page event handled below.
		/// </summary>
		private void InitializeComponent()
		{
			tlcName = new DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn();
			memoComment = new DevExpress.ZenmeRix.Controls.XtraEditors.MemoEdit();
			lblComment = new System.Windows.Forms.Label();
			txtMatchWith = new DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit();
			lblMatchWith = new System.Windows.Forms.Label();
			lblReplacement = new System.Windows.Forms.Label();
			pickContext = new DevExpress.SolriNex.UserControls.ContextPicker();
			txtReplacement = new DevExpress.ZenmeRix.Controls.XtraEditors.MemoEdit();
			this.cmEditor = new System.Windows.Forms.ContextMenu();
			this.miEditorUndo = new System.Windows.Forms.MenuItem();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.miInsertCommand = new System.Windows.Forms.MenuItem();
			this.miInsertStringProvider = new System.Windows.Forms.MenuItem();
			this.menuItem4 = new System.Windows.Forms.MenuItem();
			this.miEditorCut = new System.Windows.Forms.MenuItem();
			this.miEditorCopy = new System.Windows.Forms.MenuItem();
			this.miEditorPaste = new System.Windows.Forms.MenuItem();
			this.miEditorDelete = new System.Windows.Forms.MenuItem();
			this.menuItem3 = new System.Windows.Forms.MenuItem();
			this.miEditorSelectAll = new System.Windows.Forms.MenuItem();
			chkRegularExpression = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			chkPreserveWhiteSpace = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			lblUseIn = new System.Windows.Forms.Label();
			chkStripWhiteSpace = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			chkStripComments = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			txtUseIn = new DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit();
			this.lstDuplicateLines = new DevExpress.SolriNex.UserControls.OrderableListBoxControl();
			chkEnabled = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			txtName = new DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit();
			lblName = new System.Windows.Forms.Label();
			chkOptionalWhiteSpace = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.cmMatch = new System.Windows.Forms.ContextMenu();
			this.miMatchUndo = new System.Windows.Forms.MenuItem();
			this.menuItem5 = new System.Windows.Forms.MenuItem();
			this.miInsertRegex = new System.Windows.Forms.MenuItem();
			this.menuItem8 = new System.Windows.Forms.MenuItem();
			this.miMatchCut = new System.Windows.Forms.MenuItem();
			this.miMatchCopy = new System.Windows.Forms.MenuItem();
			this.miMatchPaste = new System.Windows.Forms.MenuItem();
			this.miMatchDelete = new System.Windows.Forms.MenuItem();
			this.menuItem13 = new System.Windows.Forms.MenuItem();
			this.miMatchSelectAll = new System.Windows.Forms.MenuItem();
			((System.ComponentModel.ISupportInitialize)(memoComment.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(txtMatchWith.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(txtReplacement.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(chkRegularExpression.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(chkPreserveWhiteSpace.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(chkStripWhiteSpace.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(chkStripComments.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(txtUseIn.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.lstDuplicateLines)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(chkEnabled.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(txtName.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(chkOptionalWhiteSpace.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			this.SuspendLayout();
			// 
			// tlcName
			// 
			this.tlcName.Caption = "Name";
			this.tlcName.FieldName = "Name";
			this.tlcName.Name = "tlcName";
			this.tlcName.OptionsColumn.AllowMove = false;
			this.tlcName.OptionsColumn.AllowMoveToCustomizationForm = false;
			this.tlcName.Visible = true;
			this.tlcName.VisibleIndex = 0;
			// 
			// chkRegularExpression
			// 
			((System.Windows.Forms.Control)chkRegularExpression).Location = new System.Drawing.Point(264, 46);
			((System.Windows.Forms.Control)chkRegularExpression).Name = "chkRegularExpression";
			((RepositoryItem)chkRegularExpression.Properties).Appearance.ForeColor = System.Drawing.SystemColors.WindowText;
			((RepositoryItem)chkRegularExpression.Properties).Appearance.Options.UseForeColor = true;
			chkRegularExpression.Properties.Caption = " &Regular Expression";
			((System.Windows.Forms.Control)chkRegularExpression).Size = new System.Drawing.Size(164, 18);
			((System.Windows.Forms.Control)chkRegularExpression).TabIndex = 4;
			((BaseControl)chkRegularExpression).ToolTip = "Match includes regular expression elements; if checked, all regex characters (su" +
				"ch as parenthesis) must be escaped. ";
			((System.Windows.Forms.Control)chkRegularExpression).Visible = false;
			// 
			// chkPreserveWhiteSpace
			// 
			((System.Windows.Forms.Control)chkPreserveWhiteSpace).Location = new System.Drawing.Point(188, 252);
			((System.Windows.Forms.Control)chkPreserveWhiteSpace).Name = "chkPreserveWhiteSpace";
			((RepositoryItem)chkPreserveWhiteSpace.Properties).Appearance.ForeColor = System.Drawing.SystemColors.WindowText;
			((RepositoryItem)chkPreserveWhiteSpace.Properties).Appearance.Options.UseForeColor = true;
			chkPreserveWhiteSpace.Properties.Caption = " &Preserve original white space";
			((System.Windows.Forms.Control)chkPreserveWhiteSpace).Size = new System.Drawing.Size(372, 18);
			((System.Windows.Forms.Control)chkPreserveWhiteSpace).TabIndex = 12;
			chkPreserveWhiteSpace.CheckedChanged += new System.EventHandler(chkPreserveWhiteSpace_CheckedChanged);
			// 
			// lblUseIn
			// 
			lblUseIn.AutoSize = true;
			lblUseIn.Location = new System.Drawing.Point(168, 278);
			lblUseIn.Name = "lblUseIn";
			lblUseIn.Size = new System.Drawing.Size(29, 13);
			lblUseIn.TabIndex = 13;
			lblUseIn.Text = "&Use:";
			// 
			// chkStripWhiteSpace
			// 
			((System.Windows.Forms.Control)chkStripWhiteSpace).Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
			((System.Windows.Forms.Control)chkStripWhiteSpace).Location = new System.Drawing.Point(168, 192);
			((System.Windows.Forms.Control)chkStripWhiteSpace).Name = "chkStripWhiteSpace";
			chkStripWhiteSpace.Properties.Caption = " Strip &white space before match";
			((System.Windows.Forms.Control)chkStripWhiteSpace).Size = new System.Drawing.Size(392, 18);
			((System.Windows.Forms.Control)chkStripWhiteSpace).TabIndex = 9;
			chkStripWhiteSpace.CheckedChanged += new System.EventHandler(this.chkStripWhiteSpace_CheckedChanged);
			// 
			// chkStripComments
			// 
			((System.Windows.Forms.Control)chkStripComments).Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
			((System.Windows.Forms.Control)chkStripComments).Location = new System.Drawing.Point(168, 212);
			((System.Windows.Forms.Control)chkStripComments).Name = "chkStripComments";
			chkStripComments.Properties.Caption = " &Strip comments before match";
			((System.Windows.Forms.Control)chkStripComments).Size = new System.Drawing.Size(392, 18);
			((System.Windows.Forms.Control)chkStripComments).TabIndex = 10;
			chkStripComments.CheckedChanged += new System.EventHandler(this.chkStripComments_CheckedChanged);
			// 
			// txtUseIn
			// 
			((System.Windows.Forms.Control)txtUseIn).Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
			((BaseEdit)txtUseIn).EditValue = "";
			((System.Windows.Forms.Control)txtUseIn).Location = new System.Drawing.Point(200, 276);
			((System.Windows.Forms.Control)txtUseIn).Name = "txtUseIn";
			((RepositoryItem)txtUseIn.Properties).Appearance.BackColor = System.Drawing.SystemColors.Control;
			((RepositoryItem)txtUseIn.Properties).Appearance.Options.UseBackColor = true;
			((RepositoryItem)txtUseIn.Properties).BorderStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.NoBorder;
			((RepositoryItem)txtUseIn.Properties).ReadOnly = true;
			((System.Windows.Forms.Control)txtUseIn).Size = new System.Drawing.Size(360, 18);
			((System.Windows.Forms.Control)txtUseIn).TabIndex = 13;
			((BaseEdit)txtUseIn).TabStop = false;
			// 
			// lstDuplicateLines
			// 
			((System.Windows.Forms.Control)this.lstDuplicateLines).Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
			((System.Windows.Forms.Control)this.lstDuplicateLines).Location = new System.Drawing.Point(0, 0);
			((System.Windows.Forms.Control)this.lstDuplicateLines).Name = "lstDuplicateLines";
			this.lstDuplicateLines.SelectedIndex = -1;
			this.lstDuplicateLines.ShowAddButton = true;
			this.lstDuplicateLines.ShowDeleteButton = true;
			((System.Windows.Forms.Control)this.lstDuplicateLines).Size = new System.Drawing.Size(164, 548);
			((System.Windows.Forms.Control)this.lstDuplicateLines).TabIndex = 0;
			this.lstDuplicateLines.ItemAdded += new System.EventHandler(this.lstDuplicateLines_ItemAdded);
			this.lstDuplicateLines.ItemAdding += new DevExpress.SolriNex.UserControls.ItemAddingEventHandler(this.lstDuplicateLines_ItemAdding);
			this.lstDuplicateLines.ItemDuplicating += new DevExpress.SolriNex.UserControls.ItemDuplicatingEventHandler(this.lstDuplicateLines_ItemDuplicating);
			this.lstDuplicateLines.ItemSelected += new DevExpress.SolriNex.UserControls.ItemSelectedEventHandler(this.lstDuplicateLines_ItemSelected);
			this.lstDuplicateLines.ItemDeleting += new DevExpress.SolriNex.UserControls.ItemDeletingEventHandler(this.lstDuplicateLines_ItemDeleting);
			this.lstDuplicateLines.ItemMoved += new DevExpress.SolriNex.UserControls.ItemMovedEventHandler(this.lstDuplicateLines_ItemMoved);
			// 
			// chkEnabled
			// 
			((System.Windows.Forms.Control)chkEnabled).Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			((System.Windows.Forms.Control)chkEnabled).Location = new System.Drawing.Point(472, 2);
			((System.Windows.Forms.Control)chkEnabled).Name = "chkEnabled";
			((RepositoryItem)chkEnabled.Properties).Appearance.ForeColor = System.Drawing.SystemColors.WindowText;
			((RepositoryItem)chkEnabled.Properties).Appearance.Options.UseForeColor = true;
			chkEnabled.Properties.Caption = " &Enabled";
			((System.Windows.Forms.Control)chkEnabled).Size = new System.Drawing.Size(88, 18);
			((System.Windows.Forms.Control)chkEnabled).TabIndex = 1;
			chkEnabled.CheckedChanged += new System.EventHandler(this.chkEnabled_CheckedChanged);
			// 
			// memoComment
			// 
			((System.Windows.Forms.Control)memoComment).Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
			((System.Windows.Forms.Control)memoComment).Location = new System.Drawing.Point(168, 484);
			((System.Windows.Forms.Control)memoComment).Name = "memoComment";
			((System.Windows.Forms.Control)memoComment).Size = new System.Drawing.Size(392, 64);
			((System.Windows.Forms.Control)memoComment).TabIndex = 16;
			memoComment.TextChanged += new System.EventHandler(this.memoComment_TextChanged);
			// 
			// lblComment
			// 
			lblComment.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
			lblComment.AutoSize = true;
			lblComment.Location = new System.Drawing.Point(168, 468);
			lblComment.Name = "lblComment";
			lblComment.Size = new System.Drawing.Size(54, 13);
			lblComment.TabIndex = 15;
			lblComment.Text = "&Comment:";
			// 
			// txtName
			// 
			((System.Windows.Forms.Control)txtName).Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
			((System.Windows.Forms.Control)txtName).Location = new System.Drawing.Point(168, 24);
			((System.Windows.Forms.Control)txtName).Name = "txtName";
			((System.Windows.Forms.Control)txtName).Size = new System.Drawing.Size(392, 20);
			((System.Windows.Forms.Control)txtName).TabIndex = 3;
			((BaseEdit)txtName).TextChanged += new System.EventHandler(this.txtName_TextChanged);
			// 
			// txtMatchWith
			// 
			((System.Windows.Forms.Control)txtMatchWith).Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
			((System.Windows.Forms.Control)txtMatchWith).Location = new System.Drawing.Point(168, 65);
			((System.Windows.Forms.Control)txtMatchWith).Name = "txtMatchWith";
			((RepositoryItem)txtMatchWith.Properties).ContextMenu = this.cmMatch;
			((System.Windows.Forms.Control)txtMatchWith).Size = new System.Drawing.Size(392, 20);
			((System.Windows.Forms.Control)txtMatchWith).TabIndex = 6;
			((BaseEdit)txtMatchWith).TextChanged += new System.EventHandler(this.txtMatchWith_TextChanged);
			// 
			// lblMatchWith
			// 
			lblMatchWith.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
			lblMatchWith.AutoSize = true;
			lblMatchWith.Location = new System.Drawing.Point(168, 50);
			lblMatchWith.Name = "lblMatchWith";
			lblMatchWith.Size = new System.Drawing.Size(65, 13);
			lblMatchWith.TabIndex = 5;
			lblMatchWith.Text = "&Match With:";
			// 
			// lblName
			// 
			lblName.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
			lblName.AutoSize = true;
			lblName.Location = new System.Drawing.Point(168, 8);
			lblName.Name = "lblName";
			lblName.Size = new System.Drawing.Size(38, 13);
			lblName.TabIndex = 2;
			lblName.Text = "&Name:";
			// 
			// lblReplacement
			// 
			lblReplacement.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
			lblReplacement.AutoSize = true;
			lblReplacement.Location = new System.Drawing.Point(168, 91);
			lblReplacement.Name = "lblReplacement";
			lblReplacement.Size = new System.Drawing.Size(55, 13);
			lblReplacement.TabIndex = 7;
			lblReplacement.Text = "New &Line:";
			// 
			// chkOptionalWhiteSpace
			// 
			((System.Windows.Forms.Control)chkOptionalWhiteSpace).Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
			((System.Windows.Forms.Control)chkOptionalWhiteSpace).Location = new System.Drawing.Point(168, 232);
			((System.Windows.Forms.Control)chkOptionalWhiteSpace).Name = "chkOptionalWhiteSpace";
			((RepositoryItem)chkOptionalWhiteSpace.Properties).Appearance.ForeColor = System.Drawing.SystemColors.WindowText;
			((RepositoryItem)chkOptionalWhiteSpace.Properties).Appearance.Options.UseForeColor = true;
			chkOptionalWhiteSpace.Properties.Caption = " &Treat single spaces as optional white space";
			((System.Windows.Forms.Control)chkOptionalWhiteSpace).Size = new System.Drawing.Size(392, 18);
			((System.Windows.Forms.Control)chkOptionalWhiteSpace).TabIndex = 11;
			chkOptionalWhiteSpace.CheckedChanged += new System.EventHandler(this.chkOptionalWhiteSpace_CheckedChanged);
			// 
			// pickContext
			// 
			((System.Windows.Forms.Control)pickContext).Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
			pickContext.HintDisplayTime = 6000;
			pickContext.HintWindowWidth = 200;
			pickContext.LegendBackground = System.Drawing.SystemColors.Window;
			pickContext.LegendFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
			((System.Windows.Forms.Control)pickContext).Location = new System.Drawing.Point(168, 296);
			((System.Windows.Forms.Control)pickContext).Name = "pickContext";
			pickContext.RootContext = "";
			pickContext.ShowHint = true;
			pickContext.ShowLegend = true;
			((System.Windows.Forms.Control)pickContext).Size = new System.Drawing.Size(392, 168);
			((System.Windows.Forms.Control)pickContext).TabIndex = 14;
			pickContext.CheckStateChanged += new System.EventHandler(this.pickContext_CheckStateChanged);
			// 
			// txtReplacement
			// 
			((System.Windows.Forms.Control)txtReplacement).Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
			((BaseEdit)txtReplacement).EditValue = "";
			((System.Windows.Forms.Control)txtReplacement).Location = new System.Drawing.Point(168, 107);
			((System.Windows.Forms.Control)txtReplacement).Name = "txtReplacement";
			((RepositoryItem)txtReplacement.Properties).ContextMenu = this.cmEditor;
			((System.Windows.Forms.Control)txtReplacement).Size = new System.Drawing.Size(392, 76);
			((System.Windows.Forms.Control)txtReplacement).TabIndex = 8;
			txtReplacement.TextChanged += new System.EventHandler(this.txtReplacement_TextChanged);
			// 
			// cmEditor
			// 
			this.cmEditor.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.miEditorUndo,
            this.menuItem1,
            this.miInsertCommand,
            this.miInsertStringProvider,
            this.menuItem4,
            this.miEditorCut,
            this.miEditorCopy,
            this.miEditorPaste,
            this.miEditorDelete,
            this.menuItem3,
            this.miEditorSelectAll});
			this.cmEditor.Popup += new System.EventHandler(this.cmEditor_Popup);
			// 
			// miEditorUndo
			// 
			this.miEditorUndo.Index = 0;
			this.miEditorUndo.Text = "Undo";
			this.miEditorUndo.Click += new System.EventHandler(this.miEditorUndo_Click);
			// 
			// menuItem1
			// 
			this.menuItem1.Index = 1;
			this.menuItem1.Text = "-";
			// 
			// miInsertCommand
			// 
			this.miInsertCommand.Index = 2;
			this.miInsertCommand.Text = "Insert Comand";
			// 
			// miInsertStringProvider
			// 
			this.miInsertStringProvider.Index = 3;
			this.miInsertStringProvider.Text = "Insert StringProvidr";
			// 
			// menuItem4
			// 
			this.menuItem4.Index = 4;
			this.menuItem4.Text = "-";
			// 
			// miEditorCut
			// 
			this.miEditorCut.Index = 5;
			this.miEditorCut.Text = "Cut";
			this.miEditorCut.Click += new System.EventHandler(this.miEditorCut_Click);
			// 
			// miEditorCopy
			// 
			this.miEditorCopy.Index = 6;
			this.miEditorCopy.Text = "Copy";
			this.miEditorCopy.Click += new System.EventHandler(this.miEditorCopy_Click);
			// 
			// miEditorPaste
			// 
			this.miEditorPaste.Index = 7;
			this.miEditorPaste.Text = "Paste";
			this.miEditorPaste.Click += new System.EventHandler(this.miEditorPaste_Click);
			// 
			// miEditorDelete
			// 
			this.miEditorDelete.Index = 8;
			this.miEditorDelete.Text = "Delete";
			this.miEditorDelete.Click += new System.EventHandler(this.miEditorDelete_Click);
			// 
			// menuItem3
			// 
			this.menuItem3.Index = 9;
			this.menuItem3.Text = "-";
			// 
			// miEditorSelectAll
			// 
			this.miEditorSelectAll.Index = 10;
			this.miEditorSelectAll.Text = "Select All";
			this.miEditorSelectAll.Click += new System.EventHandler(this.miEditorSelectAll_Click);
			// 
			// cmMatch
			// 
			this.cmMatch.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.miMatchUndo,
            this.menuItem5,
            this.miInsertRegex,
            this.menuItem8,
            this.miMatchCut,
            this.miMatchCopy,
            this.miMatchPaste,
            this.miMatchDelete,
            this.menuItem13,
            this.miMatchSelectAll});
			this.cmMatch.Popup += new System.EventHandler(this.cmMatch_Popup);
			// 
			// miMatchUndo
			// 
			this.miMatchUndo.Index = 0;
			this.miMatchUndo.Text = "Undo";
			this.miMatchUndo.Click += new System.EventHandler(this.miMatchUndo_Click);
			// 
			// menuItem5
			// 
			this.menuItem5.Index = 1;
			this.menuItem5.Text = "-";
			// 
			// miInsertRegex
			// 
			this.miInsertRegex.Index = 2;
			this.miInsertRegex.Text = "Insert Regex";
			// 
			// menuItem8
			// 
			this.menuItem8.Index = 3;
			this.menuItem8.Text = "-";
			// 
			// miMatchCut
			// 
			this.miMatchCut.Index = 4;
			this.miMatchCut.Text = "Cut";
			this.miMatchCut.Click += new System.EventHandler(this.miMatchCut_Click);
			// 
			// miMatchCopy
			// 
			this.miMatchCopy.Index = 5;
			this.miMatchCopy.Text = "Copy";
			this.miMatchCopy.Click += new System.EventHandler(this.miMatchCopy_Click);
			// 
			// miMatchPaste
			// 
			this.miMatchPaste.Index = 6;
			this.miMatchPaste.Text = "Paste";
			this.miMatchPaste.Click += new System.EventHandler(this.miMatchPaste_Click);
			// 
			// miMatchDelete
			// 
			this.miMatchDelete.Index = 7;
			this.miMatchDelete.Text = "Delete";
			this.miMatchDelete.Click += new System.EventHandler(this.miMatchDelete_Click);
			// 
			// menuItem13
			// 
			this.menuItem13.Index = 8;
			this.menuItem13.Text = "-";
			// 
			// miMatchSelectAll
			// 
			this.miMatchSelectAll.Index = 9;
			this.miMatchSelectAll.Text = "Select All";
			this.miMatchSelectAll.Click += new System.EventHandler(this.miMatchSelectAll_Click);
			// 
			// OptDuplicateLine
			// 
			this.Controls.Add(this.lstDuplicateLines);
			this.Controls.Add(txtUseIn);
			this.Controls.Add(chkStripComments);
			this.Controls.Add(chkStripWhiteSpace);
			this.Controls.Add(lblUseIn);
			this.Controls.Add(chkPreserveWhiteSpace);
			this.Controls.Add(txtReplacement);
			this.Controls.Add(pickContext);
			this.Controls.Add(chkEnabled);
			this.Controls.Add(memoComment);
			this.Controls.Add(lblComment);
			this.Controls.Add(txtName);
			this.Controls.Add(txtMatchWith);
			this.Controls.Add(lblName);
			this.Controls.Add(lblMatchWith);
			this.Controls.Add(lblReplacement);
			this.Controls.Add(chkRegularExpression);
			this.Controls.Add(chkOptionalWhiteSpace);
			this.Name = "OptDuplicateLine";
			this.Size = new System.Drawing.Size(560, 548);
			this.PreparePage += new DevExpress.SolriNex.Core.OptionsPage.PreparePageEventHandler(this.OptDuplicateLine_PreparePage);
			this.CustomInitialization += new DevExpress.SolriNex.Core.OptionsPage.CustomInitializationEventHandler(this.OptDuplicateLine_CustomInitialization);
			this.LanguageChange += new DevExpress.SolriNex.Core.OptionsPage.LanguageChangeEventHandler(this.OptDuplicateLine_LanguageChange);
			this.CommitChanges += new DevExpress.SolriNex.Core.OptionsPage.CommitChangesEventHandler(this.OptDuplicateLine_CommitChanges);
			((System.ComponentModel.ISupportInitialize)(memoComment.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(txtMatchWith.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(txtReplacement.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(chkRegularExpression.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(chkPreserveWhiteSpace.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(chkStripWhiteSpace.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(chkStripComments.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(txtUseIn.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.lstDuplicateLines)).EndInit();
			((System.ComponentModel.ISupportInitialize)(chkEnabled.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(txtName.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(chkOptionalWhiteSpace.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		/// <summary>
		/// Reads the rules kept under the "Editor\Refactoring" category with this page's name, for
		/// the given language; the storage is disposed once the collection is built.
		/// </summary>
		private static DuplicateLineRegexCollection GetOldCollection(string languageId)
		{
			using (DecoupledStorage oldStorage = new DecoupledStorage(@"Editor\Refactoring", GetPageName()))
			{
				oldStorage.LanguageID = languageId;
				return new DuplicateLineRegexCollection(oldStorage);
			}
		}

		/// <summary>
		/// A null collection is left alone; otherwise each old rule is added only when
		/// collection.Contains reports it missing, so loading twice does not duplicate them.
		/// </summary>
		public static void AddOldItems(DuplicateLineRegexCollection collection, string languageId)
		{
			if (collection == null)
				return;
			DuplicateLineRegexCollection oldItems = GetOldCollection(languageId);
			foreach (DuplicateLineRegex swap in oldItems)
				if (!collection.Contains(swap))
					collection.Add(swap);
		}

		/// <summary>
		/// The flag is stored on the current rule, and UpdateUI refreshes the enabled state of the
		/// dependent controls.
		/// </summary>
		private void chkPreserveWhiteSpace_CheckedChanged(object aSender, System.EventArgs e)
		{
			if (Current != null)
				Current.PreserveWhiteSpace = chkPreserveWhiteSpace.Checked;
			UpdateUI();
		}

		/// <summary>
		/// UpdateUI is needed because chkPreserveWhiteSpace is enabled only while this option is
		/// on.
		/// </summary>
		private void chkOptionalWhiteSpace_CheckedChanged(object sender, System.EventArgs e)
		{
			if (Current != null)
				Current.OptionalWhiteSpace = chkOptionalWhiteSpace.Checked;
			UpdateUI();
		}

		private void chkStripComments_CheckedChanged(object aSender, System.EventArgs ea)
		{
			if (Current != null)
				Current.StripComment = chkStripComments.Checked;
		}

		private void chkStripWhiteSpace_CheckedChanged(object aSender, System.EventArgs ea)
		{
			if (Current != null)
				Current.StripWhiteSpace = chkStripWhiteSpace.Checked;
		}
		
		/// <summary>
		/// UpdateUI greys out or re-enables every other editor to match the new Enabled value.
		/// </summary>
		private void chkEnabled_CheckedChanged(object aSender, System.EventArgs ea)
		{
			if (Current != null)
				Current.Enabled = chkEnabled.Checked;
			UpdateUI();
		}

		/// <summary>
		/// Selecting the default name lets the user type over it at once.
		/// </summary>
		private void lstDuplicateLines_ItemAdded(object sender, System.EventArgs e)
		{
			txtName.SelectAll();
			txtName.Focus();
		}

		/// <summary>
		/// The list box adds whatever item is put in e.Item.
		/// </summary>
		private void lstDuplicateLines_ItemAdding(object sender, DevExpress.SolriNex.UserControls.ItemAddingEventArgs e)
		{
			DuplicateLineRegex newItem = new DuplicateLineRegex();
			newItem.Name = STR_NewDuplicateLine;
			e.Item = newItem;
		}

		private void lstDuplicateLines_ItemDeleting(object sender, DevExpress.SolriNex.UserControls.ItemDeletingEventArgs e)
		{
			// Cancels on No, which is also the default button, so pressing Enter keeps the rule;
			// the name shown is that of the selected rule.
			e.Cancel = (MessageBox.Show(String.Format("Are you sure that you want to delete \"{0}\"?", Current.Name), "Confirm Delete", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.No);
		}

		private void lstDuplicateLines_ItemDuplicating(object sender, DevExpress.SolriNex.UserControls.ItemDuplicatingEventArgs e)
		{
			// The copy keeps every field of the source but its name, which is reset to the
			// default.
			e.NewItem = ((DuplicateLineRegex)e.Item).Clone();
			((DuplicateLineRegex)e.NewItem).Name = STR_NewDuplicateLine;
		}

		private void lstDuplicateLines_ItemMoved(object sender, DevExpress.SolriNex.UserControls.ItemMovedEventArgs e)
		{
		}

		/// <summary>
		/// Refills the editors from the newly selected rule.
		/// </summary>
		private void lstDuplicateLines_ItemSelected(object sender, DevExpress.SolriNex.UserControls.ItemSelectedEventArgs e)
		{
			UpdateUI();
		}

		private void memoComment_TextChanged(object aSender, System.EventArgs ea)
		{
			if (Current != null)
				Current.Comment = memoComment.Text;
		}

		private void OptDuplicateLine_CommitChanges(object sender, DevExpress.SolriNex.Core.OptionsPageStorageEventArgs e)
		{
			// Sets the page's current language on the storage first, so the rules are saved under
			// that language.
			e.Storage.LanguageID = LanguageID;
			DuplicateLineRegexCollection collection = GetCollectionFromListBox();
			collection.Save(e.Storage);
		}

		private void OptDuplicateLine_LanguageChange(object aSender, DevExpress.SolriNex.Core.LanguageChangedEventArgs e)
		{
			// Fresh storage is fetched for the new language and disposed once the list is filled.
			using (DecoupledStorage storage = OptDuplicateLine.Storage)
				LoadCollectionAndTransferToListBox(storage, e.LanguageID);
			UpdateUI();
		}

		private void OptDuplicateLine_PreparePage(object sender, DevExpress.SolriNex.Core.OptionsPageStorageEventArgs e)
		{
			// Uses the storage supplied by the page and the page's own LanguageID.
			LoadCollectionAndTransferToListBox(e.Storage, LanguageID);
		}

		private void pickContext_CheckStateChanged(object aSender, System.EventArgs ea)
		{
			if (Current != null)
			{
				// Copies the picker's whole state into the rule, then refreshes the read-only
				// summary line.
				ContextPickerData data = pickContext.GetData();
				Current.Context = data;
				UpdateUseIn();
			}
		}

		private void txtMatchWith_TextChanged(object aSender, System.EventArgs ea)
		{
			if (Current != null)
				Current.MatchWith = txtMatchWith.Text;
		}

		private void txtName_TextChanged(object aSender, System.EventArgs ea)
		{
			if (Current != null)
				Current.Name = txtName.Text;
		}
		
		private void txtReplacement_TextChanged(object aSender, System.EventArgs ea)
		{
			if (Current != null)
				Current.ReplaceWith = txtReplacement.Text;
		}

		/// <summary>
		/// Setting LanguageID before building the collection makes it read that language's rules;
		/// old-storage rules are then merged in.
		/// </summary>
		private DuplicateLineRegexCollection LoadCollectionFromStorage(DecoupledStorage storage, string languageId)
		{
			storage.LanguageID = languageId;
			DuplicateLineRegexCollection collection = new DuplicateLineRegexCollection(storage);
			AddOldItems(collection, languageId);
			return collection;
		}

		private void LoadCollectionAndTransferToListBox(DecoupledStorage storage, string languageId)
		{
			DuplicateLineRegexCollection collection = LoadCollectionFromStorage(storage, languageId);
			TransferCollectionToListBox(collection);
		}

		/// <summary>
		/// Rebuilds the list while keeping the old selection index, clamped to the new count.
		/// Examples: old index -1 with 4 rules selects 0; old index 5 with 3 rules selects 2; with
		/// no rules the index ends at -1.
		/// </summary>
		private void TransferCollectionToListBox(DuplicateLineRegexCollection collection)
		{
			if (collection == null)
				return;

			ListBoxItemCollection items = lstDuplicateLines.Items;
			// BeginUpdate and EndUpdate in try/finally batch the clear and re-add so the list
			// redraws once, even if an add throws.
			items.BeginUpdate();
			try
			{
				int intNewSelectedIndex = lstDuplicateLines.SelectedIndex;
				items.Clear();
				foreach (DuplicateLineRegex duplicateLine in collection)
					items.Add(duplicateLine);
				if ((intNewSelectedIndex == -1)
					&& (collection.Count > 0))
					intNewSelectedIndex = 0;
				else
					if (intNewSelectedIndex >= collection.Count)
						intNewSelectedIndex = collection.Count - 1;
				lstDuplicateLines.SelectedIndex = intNewSelectedIndex;
			}
			finally
			{
				items.EndUpdate();
			}
		}

		/// <summary>
		/// Order is set from list position, so moves made in the list box take effect only here, on
		/// save.
		/// </summary>
		private DuplicateLineRegexCollection GetCollectionFromListBox()
		{
			DuplicateLineRegexCollection list = new DuplicateLineRegexCollection();
			ListBoxItemCollection items = lstDuplicateLines.Items;

			// Set Note Orders:
			for (int i = 0; i < items.Count; i++)
			{
				// The cast keeps the same object, so Order is also written onto the rule held by
				// the list box.
				DuplicateLineRegex DuplicateLineRegex = (DuplicateLineRegex)items[i];
				DuplicateLineRegex.Order = i;
				list.Add(DuplicateLineRegex);
			}

			return list;
		}

		/// <summary>
		/// Builds the summary from the picker's selected and excluded text. With selected S and
		/// excluded E it reads "Use S but not E"; only S gives "Use S"; only E gives "Don't use E";
		/// neither gives an empty line.
		/// </summary>
		private void UpdateUseIn()
		{
			string selectedItems = pickContext.GetSelected();
			string excludedItems = pickContext.GetExcluded();
			string useText;
			if (selectedItems == "")
				if (excludedItems == "")
					useText = "";
				else
					useText = "Don't use " + excludedItems;
			else
				if (excludedItems == "")
				useText = "Use " + selectedItems;
			else
				useText = "Use " + selectedItems + " but not " + excludedItems;
			txtUseIn.Text = useText;
			txtUseIn.ToolTip = useText;
		}

		/// <summary>
		/// Nesting counter; while above zero, UpdateUI returns at once.
		/// </summary>
		private void BeginUpdate()
		{
			_UpdateCount++;
		}
		private void EndUpdate()
		{
			_UpdateCount--;
		}
		private bool Updating
		{
			get { return _UpdateCount > 0; }
		}
		/// <summary>
		/// Setting the editors below raises their change handlers, several of which call UpdateUI
		/// again; the Updating guard makes those nested calls return, and their writes only copy
		/// the same values back into Current.
		/// </summary>
		private void UpdateUI()
		{
			if (Updating)
				return;

			BeginUpdate();
			try
			{
				bool HasSelection = lstDuplicateLines.HasSelection;
				bool HasEnabled = HasSelection;
				// A disabled rule greys out every editor except chkEnabled, which stays usable so
				// the rule can be turned back on.
				if (HasSelection)
					HasEnabled = Current.Enabled;

				if (!HasSelection)
				{
					// With no selection Current is null, so the change handlers raised by these
					// resets write nothing.
					chkEnabled.Checked = false;
					txtName.Text = null;
					chkRegularExpression.Checked = false;
					txtMatchWith.Text = null;
					txtReplacement.Text = null;
					chkStripWhiteSpace.Checked = false;
					chkStripComments.Checked = false;
					chkPreserveWhiteSpace.Checked = false;
					memoComment.Text = null;
					pickContext.Clear();
					txtUseIn.Text = null;
				}
				else
				{
					DuplicateLineRegex item = this.Current;

					chkEnabled.Checked = item.Enabled;
					txtName.Text = item.Name;
					chkRegularExpression.Checked = item.IsRegEx;
					txtMatchWith.Text = item.MatchWith;
					txtReplacement.Text = item.ReplaceWith;
					chkStripWhiteSpace.Checked = item.StripWhiteSpace;
					chkStripComments.Checked = item.StripComment;
					chkPreserveWhiteSpace.Checked = item.PreserveWhiteSpace;
					chkOptionalWhiteSpace.Checked = item.OptionalWhiteSpace;
					memoComment.Text = item.Comment;
					pickContext.SetData(item.Context);
					UpdateUseIn();
				}

				chkEnabled.Enabled = HasSelection;

				lblName.Enabled = HasEnabled;
				txtName.Enabled = HasEnabled;
				lblMatchWith.Enabled = HasEnabled;
				txtMatchWith.Enabled = HasEnabled;
				chkRegularExpression.Enabled = HasEnabled;
				lblReplacement.Enabled = HasEnabled;
				txtReplacement.Enabled = HasEnabled;
				chkStripWhiteSpace.Enabled = HasEnabled;
				chkStripComments.Enabled = HasEnabled;
				chkOptionalWhiteSpace.Enabled = HasEnabled;

				// The && short-circuit keeps Current from being read when nothing is selected.
				chkPreserveWhiteSpace.Enabled = HasEnabled && Current.OptionalWhiteSpace;

				lblComment.Enabled = HasEnabled;
				memoComment.Enabled = HasEnabled;
				lblUseIn.Enabled = HasEnabled;
				txtUseIn.Enabled = HasEnabled;
				pickContext.Enabled = HasEnabled;
			}
			finally
			{
				// In finally so the counter is restored even if filling the editors throws.
				EndUpdate();
			}
		}
		private void InsertText(string text)
		{
			// Replaces the selection in the new-line box, or inserts at the caret when nothing is
			// selected.
			txtReplacement.SelectedText = text;
		}
		/// <summary>
		/// Null when nothing is selected or the selected item is not a DuplicateLineRegex; every
		/// handler checks it before writing.
		/// </summary>
		private DuplicateLineRegex Current { get { return lstDuplicateLines.SelectedItem as DuplicateLineRegex; } }

		/// <summary>
		/// Counter used by BeginUpdate, EndUpdate and Updating.
		/// </summary>
		int _UpdateCount = 0;
		#region IDE Text Box Style Functions
		/// Clean up any resources being used.
		protected override void Dispose(bool disposing)
		{
			if(disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		private void miEditorUndo_Click(object sender, System.EventArgs e)
		{
			txtReplacement.Undo();
		}

		private void miEditorCut_Click(object sender, System.EventArgs e)
		{
			txtReplacement.Cut();
		}

		private void miEditorCopy_Click(object sender, System.EventArgs e)
		{
			txtReplacement.Copy();
		}

		private void miEditorPaste_Click(object sender, System.EventArgs e)
		{
			txtReplacement.Paste();
		}

		private void miEditorDelete_Click(object sender, System.EventArgs e)
		{
			// Replacing the selection with an empty string removes the selected text.
			txtReplacement.SelectedText = "";
		}

		private void miEditorSelectAll_Click(object sender, System.EventArgs e)
		{
			txtReplacement.SelectAll();
		}

		private void cmEditor_Popup(object sender, System.EventArgs e)
		{
			// Menu items are enabled afresh each time the menu opens, from the box's undo state,
			// selection length and the clipboard.
			miEditorUndo.Enabled = txtReplacement.CanUndo;
			bool textSelected = txtReplacement.SelectionLength > 0;
			miEditorCopy.Enabled = textSelected;
			miEditorCut.Enabled = textSelected;
			miEditorPaste.Enabled = SolriNex.Clipboard.HasText;
			miEditorDelete.Enabled = textSelected;
			FillCommandMenu();
			FillStringProviderMenu();
		}

		private void FillCommandMenu()
		{
			// The field is passed by ref so the call can replace the menu item it holds; the
			// submenu is rebuilt on every popup, so the history it lists is current.
			SolriNex.Templates.ExchangeMenus(this.cmEditor.MenuItems, ref this.miInsertCommand, SolriNex.Templates.CommandMenu(new System.EventHandler(this.CommandHistoryClick), new System.EventHandler(this.CommandSelectClick)));
		}

		private void CommandSelectClick(object sender, System.EventArgs e)
		{
			// A chosen command is inserted into the new-line box in formatted form and recorded in
			// history under its CommandName.
			TextCommand textCommand = SolriNex.Templates.SelectTextCommand();
			if (textCommand != null)
			{
				InsertText(SolriNex.TextCommands.Format(textCommand));
				SolriNex.History.TextCommands.Add(textCommand.CommandName, textCommand);
			}
		}

		private void CommandHistoryClick(object sender, System.EventArgs e)
		{
			// History entries are looked up by the clicked menu item's caption text.
			TextCommand textCommand = SolriNex.History.TextCommands[((System.Windows.Forms.MenuItem)sender).Text].Value as TextCommand;
			if (textCommand != null)
				InsertText(SolriNex.TextCommands.Format(textCommand));
		}

		private void FillStringProviderMenu()
		{
			SolriNex.Templates.ExchangeMenus(this.cmEditor.MenuItems, ref this.miInsertStringProvider, SolriNex.Templates.StringProviderMenu(new System.EventHandler(this.StringProviderHistoryClick), new System.EventHandler(this.StringProviderSelectClick)));
		}

		private void StringProviderSelectClick(object sender, System.EventArgs e)
		{
			// The picker is given the page's language; a chosen provider is inserted and added to
			// history under its ProviderName.
			StringProviderBase stringProvider = SolriNex.Templates.SelectStringProvider(LanguageID);
			if (stringProvider != null)
			{
				InsertText(SolriNex.Strings.Format(stringProvider));
				SolriNex.History.StringProviders.Add(stringProvider.ProviderName, stringProvider);
			}
		}

		private void StringProviderHistoryClick(object sender, System.EventArgs e)
		{
			StringProviderBase stringProvider = SolriNex.History.StringProviders[((System.Windows.Forms.MenuItem)sender).Text].Value as StringProviderBase;
			if (stringProvider != null)
				InsertText(SolriNex.Strings.Format(stringProvider));
		}

		private void FillRegexMenu()
		{
			// Same ref exchange as FillCommandMenu, but on the match box's menu.
			SolriNex.Templates.ExchangeMenus(cmMatch.MenuItems, ref miInsertRegex, SolriNex.Templates.RegExAliasMenu(new System.EventHandler(this.RegexAliasHistoryClick), new System.EventHandler(this.RegexAliasSelectClick)));
		}
		private void RegexAliasSelectClick(object sender, System.EventArgs e)
		{
			Alias regExAlias = SolriNex.Templates.SelectRegExAlias(LanguageID);
			if (regExAlias != null)
			{
				// The alias name is inserted into the match box wrapped in percent signs.
				txtMatchWith.SelectedText = "%" + regExAlias.Name + "%";
				SolriNex.History.RegExAliases.Add(regExAlias.Name, regExAlias);
			}
		}
		private void RegexAliasHistoryClick(object sender, System.EventArgs e)
		{
			// The result is cast directly, unlike the other history lookups that use as.
			Alias regExAlias = (Alias)SolriNex.History.RegExAliases[((System.Windows.Forms.MenuItem)sender).Text].Value;
			if (regExAlias != null)
				txtMatchWith.SelectedText = "%" + regExAlias.Name + "%";
		}

		private void cmMatch_Popup(object sender, System.EventArgs e)
		{
			// Same enabling rules as cmEditor_Popup, applied to the match box.
			miMatchUndo.Enabled = txtMatchWith.CanUndo;
			bool textSelected = txtMatchWith.SelectionLength > 0;
			miMatchCopy.Enabled = textSelected;
			miMatchCut.Enabled = textSelected;
			miMatchPaste.Enabled = SolriNex.Clipboard.HasText;
			miMatchDelete.Enabled = textSelected;
			FillRegexMenu();
		}

		private void miMatchUndo_Click(object sender, System.EventArgs e)
		{
			txtMatchWith.Undo();
		}

		private void miMatchCut_Click(object sender, System.EventArgs e)
		{
			txtMatchWith.Cut();
		}

		private void miMatchCopy_Click(object sender, System.EventArgs e)
		{
			txtMatchWith.Copy();
		}

		private void miMatchPaste_Click(object sender, System.EventArgs e)
		{
			txtMatchWith.Paste();
		}

		private void miMatchDelete_Click(object sender, System.EventArgs e)
		{
			txtMatchWith.SelectedText = "";
		}

		private void miMatchSelectAll_Click(object sender, System.EventArgs e)
		{
			txtMatchWith.SelectAll();
		}
		#endregion

		private void OptDuplicateLine_CustomInitialization(object sender, DevExpress.SolriNex.Core.CustomInitializationEventArgs ea)
		{
			// A null or empty init string leaves the selection unchanged; otherwise the first rule
			// whose Name equals it exactly is selected.
			string InitStr = ea.InitStr;
			if (string.IsNullOrEmpty(InitStr))
				return;
			foreach (object listBoxItem in lstDuplicateLines.Items)
			{
				DuplicateLineRegex duplicateWithName = listBoxItem as DuplicateLineRegex;
				if (duplicateWithName != null)
					if (duplicateWithName.Name == InitStr)
					{
						lstDuplicateLines.SelectedItem = listBoxItem;
						break;
					}
			}
		}
	}

}
