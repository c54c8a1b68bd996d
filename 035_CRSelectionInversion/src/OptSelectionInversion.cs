/*
 * Provides an options page that edits an ordered list of selection inversions, each with a name,
 * match pattern, replacement, comment, test lines and an enabled flag. PreparePage and
 * LanguageChange load a stored collection into the orderable list, and CommitChanges writes the
 * list back in its displayed order. Selecting an item runs UpdateUI, which copies the selected
 * item (Current) into the editors, and each editor's change handler writes back into Current. A
 * shared update counter keeps these two directions apart, so values pushed by UpdateUI are not
 * written back. Context menus on the match and replacement boxes offer clipboard actions and
 * insert regex aliases, text commands and string providers.
 */
using System;
using DevExpress.SolriNex.Core;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.SolriNex.UserControls;
using DevExpress.SolriNex.Extensions;
using DevExpress.ZenmeRix.Controls.XtraEditors;

namespace CR_SelectionInversion
{
    /// <summary>
    /// Options page registered under the category and page name below; all editing goes through the
    /// object returned by Current, so the editors only act on whichever list item is selected.
    /// </summary>
    [UserLevel(UserLevel.NewUser)]
    public class OptSelectionInversion : OptionsPage
    {
        private DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit txtName;
        private System.Windows.Forms.Label lblName;
        private DevExpress.ZenmeRix.Controls.XtraEditors.MemoEdit memoComment;
        private DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit txtMatchWith;
        private DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit txtReplacement;
        private DevExpress.ZenmeRix.Controls.XtraEditors.MemoEdit memoTests;
        private DevExpress.ZenmeRix.Controls.XtraEditors.MemoEdit memoTestResults;
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit ceEnabled;
        private System.Windows.Forms.Label lblComment;
        private System.Windows.Forms.Label lblMatchWith;
        private System.Windows.Forms.Label lblReplacement;
        private System.Windows.Forms.ContextMenu cmEditor;
        private System.Windows.Forms.MenuItem miEditorUndo;
        private System.Windows.Forms.MenuItem menuItem1;
        private System.Windows.Forms.MenuItem menuItem4;
        private System.Windows.Forms.MenuItem miEditorCut;
        private System.Windows.Forms.MenuItem miEditorCopy;
        private System.Windows.Forms.MenuItem miEditorPaste;
        private System.Windows.Forms.MenuItem miEditorDelete;
        private System.Windows.Forms.MenuItem menuItem3;
        private System.Windows.Forms.MenuItem miEditorSelectAll;
        private System.Windows.Forms.ContextMenu cmTreelist;
        private System.Windows.Forms.MenuItem miDuplicate;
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
        /// <summary>
        /// Holds the SelectionInversion objects themselves, so edits made through Current change
        /// the same objects that SaveInversions later collects.
        /// </summary>
        private DevExpress.SolriNex.UserControls.OrderableListBoxControl lstItems;
        private System.Windows.Forms.MenuItem miMatchSelectAll;
        /// <summary>
        /// Nesting counter behind Updating; BeginUpdate and EndUpdate must always be paired, which
        /// the try/finally blocks below guarantee even when an assignment throws.
        /// </summary>
        private int _UpdateCount;
        private DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton btnTest;

        private Hashtable _CommandMenuLookup = new Hashtable();

        public OptSelectionInversion()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Static so storage can be reached without a page instance; it is keyed by the same
        /// category and page name the instance properties report, and the language handler disposes
        /// what it gets with using.
        /// </summary>
        public static DecoupledStorage Storage
        {
            get { return SolriNex.Options.GetStorage(GetCategory(), GetPageName()); }
        }

        /// <summary>
        /// Verbatim string, so the backslash is a literal separator between the two category
        /// levels.
        /// </summary>
        public static string GetCategory()
        {
            return @"Editor\Selections";
        }
        public static string GetPageName()
        {
            return "Inversion";
        }

        public override string Category
        {
            get { return GetCategory(); }
        }

        public override string PageName
        {
            get { return GetPageName(); }
        }

        /// <summary>
        /// Builds the layout with the list on the left (164 pixels wide) and the editors from
        /// x=168. The Insert Regex, Insert Command and Insert StringProvider items get no Click
        /// handler here because the popup handlers swap them for generated menus each time a menu
        /// opens.
        /// </summary>
        private void InitializeComponent()
        {
            this.cmTreelist = new System.Windows.Forms.ContextMenu();
            this.miDuplicate = new System.Windows.Forms.MenuItem();
            this.memoComment = new DevExpress.ZenmeRix.Controls.XtraEditors.MemoEdit();
            this.lblComment = new System.Windows.Forms.Label();
            this.txtName = new DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit();
            this.txtMatchWith = new DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit();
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
            this.lblName = new System.Windows.Forms.Label();
            this.lblMatchWith = new System.Windows.Forms.Label();
            this.txtReplacement = new DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit();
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
            this.lblReplacement = new System.Windows.Forms.Label();
            this.memoTests = new DevExpress.ZenmeRix.Controls.XtraEditors.MemoEdit();
            this.memoTestResults = new DevExpress.ZenmeRix.Controls.XtraEditors.MemoEdit();
            this.ceEnabled = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.lstItems = new DevExpress.SolriNex.UserControls.OrderableListBoxControl();
            this.btnTest = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
            ((System.ComponentModel.ISupportInitialize)(this.memoComment.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtName.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtMatchWith.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtReplacement.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.memoTests.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.memoTestResults.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ceEnabled.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lstItems)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            // 
            // cmTreelist
            // 
            this.cmTreelist.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.miDuplicate});
            // 
            // miDuplicate
            // 
            this.miDuplicate.Index = 0;
            this.miDuplicate.Text = "Duplicate";
            this.miDuplicate.Click += new System.EventHandler(this.miDuplicate_Click);
            // 
            // memoComment
            // 
            this.memoComment.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | ((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)))));
            this.memoComment.Location = new System.Drawing.Point(168, 168);
            this.memoComment.Name = "memoComment";
            this.memoComment.Size = new System.Drawing.Size(328, 88);
            this.memoComment.TabIndex = 9;
            this.memoComment.TextChanged += new System.EventHandler(this.memoComment_TextChanged);
            // 
            // lblComment
            // 
            this.lblComment.AutoSize = true;
            this.lblComment.Location = new System.Drawing.Point(168, 152);
            this.lblComment.Name = "lblComment";
            this.lblComment.Size = new System.Drawing.Size(56, 16);
            this.lblComment.TabIndex = 8;
            this.lblComment.Text = "&Comment:";
            // 
            // txtName
            // 
            this.txtName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtName.Location = new System.Drawing.Point(168, 24);
            this.txtName.Name = "txtName";
            this.txtName.Size = new System.Drawing.Size(328, 19);
            this.txtName.TabIndex = 3;
            this.txtName.TextChanged += new System.EventHandler(this.txtName_TextChanged);
            // 
            // txtMatchWith
            // 
            this.txtMatchWith.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtMatchWith.Location = new System.Drawing.Point(168, 72);
            this.txtMatchWith.Name = "txtMatchWith";
            this.txtMatchWith.Properties.ContextMenu = this.cmMatch;
            this.txtMatchWith.Size = new System.Drawing.Size(328, 19);
            this.txtMatchWith.TabIndex = 5;
            this.txtMatchWith.TextChanged += new System.EventHandler(this.txtMatchWith_TextChanged);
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
            // lblName
            // 
            this.lblName.AutoSize = true;
            this.lblName.Location = new System.Drawing.Point(168, 8);
            this.lblName.Name = "lblName";
            this.lblName.Size = new System.Drawing.Size(38, 16);
            this.lblName.TabIndex = 2;
            this.lblName.Text = "&Name:";
            // 
            // lblMatchWith
            // 
            this.lblMatchWith.AutoSize = true;
            this.lblMatchWith.Location = new System.Drawing.Point(168, 56);
            this.lblMatchWith.Name = "lblMatchWith";
            this.lblMatchWith.Size = new System.Drawing.Size(64, 16);
            this.lblMatchWith.TabIndex = 4;
            this.lblMatchWith.Text = "&Match With:";
            // 
            // txtReplacement
            // 
            this.txtReplacement.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtReplacement.Location = new System.Drawing.Point(168, 120);
            this.txtReplacement.Name = "txtReplacement";
            this.txtReplacement.Properties.ContextMenu = this.cmEditor;
            this.txtReplacement.Size = new System.Drawing.Size(328, 19);
            this.txtReplacement.TabIndex = 7;
            this.txtReplacement.TextChanged += new System.EventHandler(this.txtReplacement_TextChanged);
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
            // lblReplacement
            // 
            this.lblReplacement.AutoSize = true;
            this.lblReplacement.Location = new System.Drawing.Point(168, 104);
            this.lblReplacement.Name = "lblReplacement";
            this.lblReplacement.Size = new System.Drawing.Size(74, 16);
            this.lblReplacement.TabIndex = 6;
            this.lblReplacement.Text = "&Replacement:";
            // 
            // memoTests
            // 
            this.memoTests.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.memoTests.Location = new System.Drawing.Point(168, 288);
            this.memoTests.Name = "memoTests";
            this.memoTests.Size = new System.Drawing.Size(328, 80);
            this.memoTests.TabIndex = 11;
            this.memoTests.TextChanged += new System.EventHandler(this.memoTests_TextChanged);
            // 
            // memoTestResults
            // 
            this.memoTestResults.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.memoTestResults.Location = new System.Drawing.Point(168, 372);
            this.memoTestResults.Name = "memoTestResults";
            this.memoTestResults.Properties.ReadOnly = true;
            this.memoTestResults.Size = new System.Drawing.Size(328, 80);
            this.memoTestResults.TabIndex = 10;
            this.memoTestResults.TabStop = false;
            // 
            // ceEnabled
            // 
            this.ceEnabled.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.ceEnabled.Location = new System.Drawing.Point(404, 2);
            this.ceEnabled.Name = "ceEnabled";
            this.ceEnabled.Properties.Caption = " Enabled";
            this.ceEnabled.Size = new System.Drawing.Size(92, 19);
            this.ceEnabled.TabIndex = 1;
            this.ceEnabled.CheckStateChanged += new System.EventHandler(this.ceEnabled_ValueChanged);
            // 
            // lstItems
            // 
            this.lstItems.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.lstItems.Location = new System.Drawing.Point(0, 0);
            this.lstItems.Name = "lstItems";
            this.lstItems.SelectedIndex = -1;
            this.lstItems.ShowAddButton = true;
            this.lstItems.ShowDeleteButton = true;
            this.lstItems.Size = new System.Drawing.Size(164, 452);
            this.lstItems.TabIndex = 0;
            this.lstItems.ItemAdding += new DevExpress.SolriNex.UserControls.ItemAddingEventHandler(this.lstItems_ItemAdding);
            this.lstItems.ItemAdded += new System.EventHandler(this.lstItems_ItemAdded);
            this.lstItems.ItemMoved += new DevExpress.SolriNex.UserControls.ItemMovedEventHandler(this.lstItems_ItemMoved);
            this.lstItems.ItemDeleting += new DevExpress.SolriNex.UserControls.ItemDeletingEventHandler(this.lstItems_ItemDeleting);
            this.lstItems.ItemSelected += new DevExpress.SolriNex.UserControls.ItemSelectedEventHandler(this.lstItems_ItemSelected);
            this.lstItems.ItemDuplicating += new DevExpress.SolriNex.UserControls.ItemDuplicatingEventHandler(this.lstItems_ItemDuplicating);
            // 
            // btnTest
            // 
            this.btnTest.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnTest.Location = new System.Drawing.Point(168, 260);
            this.btnTest.Name = "btnTest";
            this.btnTest.TabIndex = 10;
            this.btnTest.Text = "&Test";
            this.btnTest.Click += new System.EventHandler(this.btnTest_Click);
            // 
            // OptSelectionInversion
            // 
            this.Controls.Add(this.btnTest);
            this.Controls.Add(this.lstItems);
            this.Controls.Add(this.ceEnabled);
            this.Controls.Add(this.memoTestResults);
            this.Controls.Add(this.memoTests);
            this.Controls.Add(this.memoComment);
            this.Controls.Add(this.lblComment);
            this.Controls.Add(this.txtName);
            this.Controls.Add(this.txtMatchWith);
            this.Controls.Add(this.lblName);
            this.Controls.Add(this.lblMatchWith);
            this.Controls.Add(this.txtReplacement);
            this.Controls.Add(this.lblReplacement);
            this.Name = "OptSelectionInversion";
            this.Size = new System.Drawing.Size(496, 452);
            this.LanguageChange += new DevExpress.SolriNex.Core.OptionsPage.LanguageChangeEventHandler(this.OptionsSelectionInversion_LanguageChange);
            this.PreparePage += new DevExpress.SolriNex.Core.OptionsPage.PreparePageEventHandler(this.OptionsSelectionInversion_PreparePage);
            this.CustomInitialization += new DevExpress.SolriNex.Core.OptionsPage.CustomInitializationEventHandler(this.OptSelectionInversion_CustomInitialization);
            this.CommitChanges += new DevExpress.SolriNex.Core.OptionsPage.CommitChangesEventHandler(this.OptionsSelectionInversion_CommitChanges);
            ((System.ComponentModel.ISupportInitialize)(this.memoComment.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtName.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtMatchWith.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtReplacement.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.memoTests.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.memoTestResults.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ceEnabled.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lstItems)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Runs the selected inversion over the lines in the tests memo and shows the joined,
        /// expanded result lines in the read-only results memo. Any exception is only logged, so a
        /// failing test leaves the previous results text in place.
        /// </summary>
        private void btnTest_Click(object sender, EventArgs e)
        {
            try
            {
                SelectionInversionEventArgs ea = new SelectionInversionEventArgs(memoTests.Lines);
                SelectionInversionPlugIn.GetInversionResult(Current, ea.Result);
                memoTestResults.Text = SolriNex.Strings.Expand(SolriNex.StrUtil.JoinLines(ea.Result.GetLines()));
            }
            catch (Exception ex)
            {
                DevExpress.SolriNex.Diagnostics.General.Log.SendException("Exception raised while testing selection inversion.", ex);
            }
        }

        /// <summary>
        /// Not guarded by Updating. When UpdateUI sets the check box, this writes the same value
        /// back and its nested UpdateUI call returns at once because the counter is raised.
        /// </summary>
        private void ceEnabled_ValueChanged(object sender, EventArgs e)
        {
            Current.Enabled = ceEnabled.Checked;
            UpdateUI();
        }

        /// <summary>
        /// Recomputes item states on every popup: Undo follows the box's undo state, Cut, Copy and
        /// Delete need a non-empty selection, and Paste needs text on the clipboard.
        /// </summary>
        private void cmEditor_Popup(object sender, EventArgs e)
        {
            miEditorUndo.Enabled = txtReplacement.CanUndo;
            bool hasSelection = txtReplacement.SelectionLength > 0;
            miEditorCopy.Enabled = hasSelection;
            miEditorCut.Enabled = hasSelection;
            miEditorPaste.Enabled = SolriNex.Clipboard.HasText;
            miEditorDelete.Enabled = hasSelection;
            // Rebuilds both insert submenus each time, so history added since the last popup shows
            // up.
            FillCommandMenu();
            FillStringProviderMenu();
        }

        /// <summary>
        /// Selects the default name of the freshly added item so typing replaces it at once.
        /// </summary>
        private void lstItems_ItemAdded(object sender, EventArgs e)
        {
            txtName.SelectAll();
            txtName.Focus();
        }

        /// <summary>
        /// Supplies the object the list inserts; the only field set is the placeholder name, which
        /// ItemAdded then selects for editing.
        /// </summary>
        private void lstItems_ItemAdding(object sender, ItemAddingEventArgs e)
        {
            SelectionInversion newItem = new SelectionInversion();
            newItem.Name = "New Inversion";
            e.Item = newItem;
        }

        /// <summary>
        /// The question names Current, so it relies on the item being deleted being the selected
        /// one. No is the default button, and answering No cancels the deletion.
        /// </summary>
        private void lstItems_ItemDeleting(object sender, ItemDeletingEventArgs e)
        {
            e.Cancel = MessageBox.Show(String.Format("Are you sure that you want to delete \"{0}\"?", Current.Name), "Confirm Delete",
                MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.No;
        }

        /// <summary>
        /// Clones the source item and resets the clone's name, so the copy keeps its pattern,
        /// replacement and other settings but can be told apart in the list.
        /// </summary>
        private void lstItems_ItemDuplicating(object sender, ItemDuplicatingEventArgs e)
        {
            e.NewItem = ((SelectionInversion)e.Item).Clone();
            ((SelectionInversion)e.NewItem).Name = "New Inversion";
        }

        private void lstItems_ItemMoved(object sender, ItemMovedEventArgs e)
        {
        }

        private void lstItems_ItemSelected(object sender, ItemSelectedEventArgs e)
        {
            UpdateUI();
        }

        /// <summary>
        /// The Updating check keeps text pushed by UpdateUI from being written back into Current;
        /// this matters most when nothing is selected and Current is null.
        /// </summary>
        private void memoComment_TextChanged(object sender, EventArgs e)
        {
            if (Updating)
                return;

            BeginUpdate();
            try
            {
                Current.Comment = memoComment.Text;
            }
            finally
            {
                EndUpdate();
            }
        }

        /// <summary>
        /// Stores the memo's lines array rather than its text, matching how UpdateUI restores them
        /// through Lines.
        /// </summary>
        private void memoTests_TextChanged(object sender, EventArgs e)
        {
            if (Updating)
                return;

            BeginUpdate();
            try
            {
                Current.Tests = memoTests.Lines;
            }
            finally
            {
                EndUpdate();
            }
        }

        private void miEditorCopy_Click(object sender, EventArgs e)
        {
            txtReplacement.Copy();
        }

        private void miEditorCut_Click(object sender, EventArgs e)
        {
            txtReplacement.Cut();
        }

        private void miEditorDelete_Click(object sender, EventArgs e)
        {
            txtReplacement.SelectedText = string.Empty;
        }

        private void miEditorPaste_Click(object sender, EventArgs e)
        {
            txtReplacement.Paste();
        }

        private void miEditorSelectAll_Click(object sender, EventArgs e)
        {
            txtReplacement.SelectAll();
        }

        private void miEditorUndo_Click(object sender, EventArgs e)
        {
            txtReplacement.Undo();
        }

        /// <summary>
        /// The language ID is set before saving so the collection is written under the page's
        /// current language. SaveInversions stamps each item's Order from its list position first.
        /// </summary>
        private void OptionsSelectionInversion_CommitChanges(object sender, OptionsPageStorageEventArgs e)
        {
            e.Storage.LanguageID = LanguageID;
            SelectionInversionCollection items = new SelectionInversionCollection();
            SaveInversions(items);
            items.Save(e.Storage);
        }

        /// <summary>
        /// Reloads from a fresh storage opened with the new language ID, then refreshes the
        /// editors. PreparePage does not call UpdateUI itself and relies on the selection change to
        /// do so.
        /// </summary>
        private void OptionsSelectionInversion_LanguageChange(object sender, DevExpress.SolriNex.Core.LanguageChangedEventArgs ea)
        {
            using (DecoupledStorage storage = Storage)
            {
                storage.LanguageID = ea.LanguageID;
                SelectionInversionCollection items = new SelectionInversionCollection();
                items.Load(storage);
                LoadInversions(items);
            }
            UpdateUI();
        }

        private void OptionsSelectionInversion_PreparePage(object sender, OptionsPageStorageEventArgs e)
        {
            e.Storage.LanguageID = LanguageID;
            SelectionInversionCollection items = new SelectionInversionCollection();
            items.Load(e.Storage);
            LoadInversions(items);
        }

        private void txtMatchWith_TextChanged(object sender, EventArgs e)
        {
            if (Updating)
                return;

            BeginUpdate();
            try
            {
                Current.MatchWith = txtMatchWith.Text;
            }
            finally
            {
                EndUpdate();
            }
        }

        private void txtName_TextChanged(object sender, EventArgs e)
        {
            if (Updating)
                return;

            BeginUpdate();
            try
            {
                Current.Name = txtName.Text;
            }
            finally
            {
                EndUpdate();
            }
        }

        private void txtReplacement_TextChanged(object sender, EventArgs e)
        {
            if (Updating)
                return;

            BeginUpdate();
            try
            {
                Current.ReplaceWith = txtReplacement.Text;
            }
            finally
            {
                EndUpdate();
            }
        }

        /// <summary>
        /// Rebuilds the list while trying to keep the previous selection position. With no prior
        /// selection the first item is chosen; an index past the end is clamped. For example, index
        /// 5 with 3 loaded items becomes 2, and index -1 with 0 items stays -1.
        /// </summary>
        private void LoadInversions(SelectionInversionCollection inversions)
        {
            lstItems.Items.BeginUpdate();
            try
            {
                int index = lstItems.SelectedIndex;
                lstItems.Items.Clear();
                for (int i = 0; i < inversions.Count; i++)
                {
                    lstItems.Items.Add(inversions[i]);
                }

                if (index == -1 && inversions.Count > 0)
                    index = 0;
                else if (index >= inversions.Count)
                    index = inversions.Count - 1;
                lstItems.SelectedIndex = index;
            }
            finally
            {
                lstItems.Items.EndUpdate();
            }
        }

        private void SaveInversions(SelectionInversionCollection inversions)
        {
            // Clears the target first, so calling this twice never duplicates items.
            inversions.Clear();
            for (int i = 0; i < lstItems.Items.Count; i++)
            {
                SelectionInversion inversion = (SelectionInversion)lstItems.Items[i];
                // Order is the item's list position, 0 for the first row, so the order the user
                // set with the list's move buttons is the order that gets saved.
                inversion.Order = i;
                inversions.Add(inversion);
            }
        }

        private void BeginUpdate()
        {
            _UpdateCount++;
        }

        private void EndUpdate()
        {
            _UpdateCount--;
        }

        /// <summary>
        /// Copies the selected item into the editors and sets which controls are enabled. The
        /// fields are enabled only when an item is selected and that item is enabled. The check box
        /// stays enabled whenever there is a selection, so a disabled item can be switched back on.
        /// </summary>
        private void UpdateUI()
        {
            if (Updating)
                return;

            BeginUpdate();
            try
            {
                bool haveSelection = lstItems.HasSelection;
                bool enabled = haveSelection;
                if (haveSelection)
                    enabled = Current.Enabled;

                if (!haveSelection)
                {
                    txtName.Text = null;
                    txtMatchWith.Text = null;
                    txtReplacement.Text = null;
                    memoComment.Text = null;
                    memoTests.Text = null;
                    // Stale results are cleared here and below on every refresh, so results never
                    // appear next to a different item's tests.
                    memoTestResults.Text = null;
                }
                else
                {
                    SelectionInversion inversion = Current;
                    ceEnabled.Checked = inversion.Enabled;
                    txtName.Text = inversion.Name;
                    txtMatchWith.Text = inversion.MatchWith;
                    txtReplacement.Text = inversion.ReplaceWith;
                    memoComment.Text = inversion.Comment;
                    memoTests.Lines = inversion.Tests;
                    memoTestResults.Text = null;
                }

                ceEnabled.Enabled = haveSelection;
                lblName.Enabled = enabled;
                txtName.Enabled = enabled;
                lblMatchWith.Enabled = enabled;
                txtMatchWith.Enabled = enabled;
                lblReplacement.Enabled = enabled;
                txtReplacement.Enabled = enabled;
                lblComment.Enabled = enabled;
                memoComment.Enabled = enabled;
                btnTest.Enabled = enabled;
                memoTests.Enabled = enabled;
                memoTestResults.Enabled = enabled;
            }
            finally
            {
                EndUpdate();
            }
        }

        /// <summary>
        /// Replaces the replacement box's current selection, or inserts at the caret when nothing
        /// is selected.
        /// </summary>
        private void InsertText(string text)
        {
            txtReplacement.SelectedText = text;
        }

        /// <summary>
        /// Null when nothing is selected or the selected entry is not a SelectionInversion.
        /// </summary>
        private SelectionInversion Current { get { return lstItems.SelectedItem as SelectionInversion; } }

        private bool Updating { get { return _UpdateCount > 0; } }
        private void miDuplicate_Click(object sender, EventArgs e)
        {

        }

        private void FillCommandMenu()
        {
            // The item field is passed by reference, so the call can change which menu item the
            // field holds; the next popup then exchanges that newer item.
            SolriNex.Templates.ExchangeMenus(cmEditor.MenuItems, ref miInsertCommand, 
                SolriNex.Templates.CommandMenu(new EventHandler(CommandHistoryClick), new EventHandler(CommandSelectClick)));
        }

        /// <summary>
        /// A null result from the picker inserts nothing and adds no history. A chosen command is
        /// inserted in its formatted text form and recorded in history under its command name.
        /// </summary>
        private void CommandSelectClick(object sender, EventArgs e)
        {
            TextCommand command = SolriNex.Templates.SelectTextCommand();
            if (command != null)
            {
                InsertText(SolriNex.TextCommands.Format(command));
                SolriNex.History.TextCommands.Add(command.CommandName, command);
            }
        }

        private void CommandHistoryClick(object sender, EventArgs e)
        {
            // The clicked item's caption is the history key; the as cast gives null when the
            // stored value is not a TextCommand, in which case nothing is inserted.
            TextCommand command = SolriNex.History.TextCommands[((MenuItem)sender).Text].Value as TextCommand;
            if (command != null)
            {
                InsertText(SolriNex.TextCommands.Format(command));
            }
        }

        private void FillStringProviderMenu()
        {
            SolriNex.Templates.ExchangeMenus(cmEditor.MenuItems, ref miInsertStringProvider,
               SolriNex.Templates.StringProviderMenu(new EventHandler(StringProviderHistoryClick), new EventHandler(StringProviderSelectClick)));
        }

        /// <summary>
        /// Same flow as CommandSelectClick, but for string providers, which are recorded in history
        /// under their provider name.
        /// </summary>
        private void StringProviderSelectClick(object sender, EventArgs e)
        {
            StringProviderBase stringProvider = SolriNex.Templates.SelectStringProvider("");
            if (stringProvider != null)
            {
                InsertText(SolriNex.Strings.Format(stringProvider));
                SolriNex.History.StringProviders.Add(stringProvider.ProviderName, stringProvider);
            }
        }

        /// <summary>
        /// Looks up history by the clicked item's caption and inserts nothing when the value is not
        /// a StringProviderBase.
        /// </summary>
        private void StringProviderHistoryClick(object sender, EventArgs e)
        {
            StringProviderBase stringProvider = SolriNex.History.StringProviders[((MenuItem)sender).Text].Value as StringProviderBase;
            if (stringProvider != null)
            {
                InsertText(SolriNex.Strings.Format(stringProvider));
            }
        }

        /// <summary>
        /// Builds the regex-alias submenu for the match box and exchanges it into the item held by
        /// miInsertRegex.
        /// </summary>
        private void FillRegexMenu()
        {
            SolriNex.Templates.ExchangeMenus(cmMatch.MenuItems, ref miInsertRegex, 
                SolriNex.Templates.RegExAliasMenu(new EventHandler(RegexAliasHistoryClick), new EventHandler(RegexAliasSelectClick)));
        }

        /// <summary>
        /// The picker is given the page's language ID. A chosen alias is inserted by name between
        /// percent signs, so an alias named Ident becomes %Ident% at the caret in the match box.
        /// </summary>
        private void RegexAliasSelectClick(object sender, EventArgs e)
        {
            Alias alias = SolriNex.Templates.SelectRegExAlias(LanguageID);
            if (alias != null)
            {
                txtMatchWith.SelectedText = "%" + alias.Name + "%";
                SolriNex.History.RegExAliases.Add(alias.Name, alias);
            }
        }

        private void RegexAliasHistoryClick(object sender, EventArgs e)
        {
            Alias stringProvider = (Alias)SolriNex.History.RegExAliases[((MenuItem)sender).Text].Value;
            if (stringProvider != null)
            {
                txtMatchWith.SelectedText = "%" + stringProvider.Name + "%";
            }
        }

        /// <summary>
        /// Applies the same enabling rules as cmEditor_Popup to the match box, then rebuilds the
        /// regex-alias submenu.
        /// </summary>
        private void cmMatch_Popup(object sender, EventArgs e)
        {
            miMatchUndo.Enabled = txtMatchWith.CanUndo;
            bool hasSelection = txtMatchWith.SelectionLength > 0;
            miMatchCopy.Enabled = hasSelection;
            miMatchCut.Enabled = hasSelection;
            miMatchPaste.Enabled = SolriNex.Clipboard.HasText;
            miMatchDelete.Enabled = hasSelection;
            FillRegexMenu();
        }

        private void miMatchUndo_Click(object sender, EventArgs e)
        {
            txtMatchWith.Undo();
        }

        private void miMatchCut_Click(object sender, EventArgs e)
        {
            txtMatchWith.Cut();
        }

        private void miMatchCopy_Click(object sender, EventArgs e)
        {
            txtMatchWith.Copy();
        }

        private void miMatchPaste_Click(object sender, EventArgs e)
        {
            txtMatchWith.Paste();
        }

        private void miMatchDelete_Click(object sender, EventArgs e)
        {
            txtMatchWith.SelectedText = "";
        }

        private void miMatchSelectAll_Click(object sender, EventArgs e)
        {
            txtMatchWith.SelectAll();
        }

        /// <summary>
        /// Selects the first item whose name equals the init string exactly (case-sensitive). A
        /// null or empty string, or a name that matches no item, leaves the selection unchanged.
        /// </summary>
        private void OptSelectionInversion_CustomInitialization(object sender, CustomInitializationEventArgs ea)
        {
            string name = ea.InitStr;
            if (String.IsNullOrEmpty(name))
                return;

            foreach (object item in lstItems.Items)
            {
                SelectionInversion inversion = item as SelectionInversion;
                if (inversion != null)
                {
                    if (inversion.Name == name)
                    {
                        lstItems.SelectedItem = inversion;
                        break;
                    }
                }
            }
        }
    }
}
