/*
 * An options page for editing the user's regular-expression aliases, one set per language. The
 * tree list on the left has one node per alias, with the Alias object in the node's Tag, and the
 * edit controls on the right edit whichever node has focus. On prepare and on language change,
 * data moves from the per-language collection into tree nodes. Each text change copies the
 * controls into the current alias. On commit, the nodes are copied back into the collection and
 * stored. Every edit also expands the value, runs it against each test line, and puts the shared
 * SolriNex.RegEx alias sets back afterwards.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.ZenmeRix.Controls.XtraTreeList;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Columns;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;
using DevExpress.SolriNex.Core;

namespace DX_RegExAliasOptions
{
    [UserLevel(UserLevel.Expert)]
    public class OptRegExAliases : OptionsPage
    {
        /// <summary>
        /// Alias bound to the edit controls; null means the controls are cleared and disabled.
        /// Assign it through CurrentAlias so the controls refresh.
        /// </summary>
        private Alias _CurrentAlias = null;
        private TreeList trlsRegEx;
        private Label label1;
        private DevExpress.ZenmeRix.Controls.XtraEditors.MemoEdit memoComment;
        /// <summary>
        /// Per-language alias collections indexed by language ID, created in PreparePage and stored
        /// on commit.
        /// </summary>
        RegExAliasLanguages _AliasCollection;
        private Label label2;
        private DevExpress.ZenmeRix.Controls.XtraEditors.MemoEdit memoTests;
        private DevExpress.ZenmeRix.Controls.XtraEditors.MemoEdit memoTestResult;
        private Label label3;
        private DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit txtExpansion;
        private ContextMenu cmTreelist;
        private MenuItem miDuplicate;
        private ContextMenu cmMatch;
        private MenuItem miMatchUndo;
        private MenuItem menuItem5;
        private MenuItem miInsertRegex;
        private MenuItem menuItem8;
        private MenuItem miMatchCut;
        private MenuItem miMatchCopy;
        private MenuItem miMatchPaste;
        private MenuItem miMatchDelete;
        private MenuItem menuItem13;
        private MenuItem miMatchSelectAll;
        private TreeListColumn tlcAliasName;
        private Button btnDeleteShortcut;
        private Button btnNewShortcut;
        private Label lblName;
        private Label lblValue;
        private DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit txtValue;
        private DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit txtName;
        /// <summary>
        /// True while code is filling the controls itself, so TextChanged handlers do not copy
        /// half-filled text back into the alias.
        /// </summary>
        bool _UpdatingInternally;
        /// <summary>
        /// Global alias sets saved by SaveRegExAliases before a test and reinstalled by
        /// RestoreRegExAliases afterwards.
        /// </summary>
        AliasCollection _OldAliasesLang;
        AliasCollection _OldSystemAliasesLang;
        /// <summary>
        /// Sets for the page's current language, fetched again on prepare, on language change and
        /// on each test.
        /// </summary>
        AliasCollection _AliasesLang;
        AliasCollection _SystemAliasesLang;

        /// <summary>
        /// The category path and the page name together select this page's storage, as the Storage
        /// property shows.
        /// </summary>
        public static string GetCategory()
        {
            return @"Core\Aliases\Regular Expressions";
        }
        public static string GetPageName()
        {
            return @"User";
        }
        // You can use this property anywhere in your code to get read-only access to your page's settings.
        public static DevExpress.SolriNex.Core.DecoupledStorage Storage { get { return SolriNex.Options.GetStorage(OptRegExAliases.GetCategory(), OptRegExAliases.GetPageName()); } }
        public override string Category { get { return OptRegExAliases.GetCategory(); } }
        public override string PageName { get { return OptRegExAliases.GetPageName(); } }
        /// <summary>
        /// Builds the controls first, then applies the title through SetProperties, which derived
        /// pages may override.
        /// </summary>
        public OptRegExAliases()
        {
            InitializeComponent();
            SetProperties();
        }
        protected virtual void SetProperties()
        {
            Title = "Regular Expression Aliases (User)";
        }
        /// <summary>
        /// Wires the tree's focus event, name/value/comment/tests TextChanged to BindingChanged,
        /// name validation, menu clicks and the page lifecycle events; txtExpansion and
        /// memoTestResult get no handlers and only display output.
        /// </summary>
        private void InitializeComponent()
        {
            this.trlsRegEx = new TreeList();
            this.tlcAliasName = new TreeListColumn();
            this.cmTreelist = new ContextMenu();
            this.miDuplicate = new MenuItem();
            this.btnDeleteShortcut = new Button();
            this.btnNewShortcut = new Button();
            this.lblName = new Label();
            this.lblValue = new Label();
            this.txtValue = new DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit();
            this.txtName = new DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit();
            this.label1 = new Label();
            this.memoComment = new DevExpress.ZenmeRix.Controls.XtraEditors.MemoEdit();
            this.memoTests = new DevExpress.ZenmeRix.Controls.XtraEditors.MemoEdit();
            this.label2 = new Label();
            this.memoTestResult = new DevExpress.ZenmeRix.Controls.XtraEditors.MemoEdit();
            this.txtExpansion = new DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit();
            this.label3 = new Label();
            this.cmMatch = new ContextMenu();
            this.miMatchUndo = new MenuItem();
            this.menuItem5 = new MenuItem();
            this.miInsertRegex = new MenuItem();
            this.menuItem8 = new MenuItem();
            this.miMatchCut = new MenuItem();
            this.miMatchCopy = new MenuItem();
            this.miMatchPaste = new MenuItem();
            this.miMatchDelete = new MenuItem();
            this.menuItem13 = new MenuItem();
            this.miMatchSelectAll = new MenuItem();
            ((ISupportInitialize)(this.trlsRegEx)).BeginInit();
            ((ISupportInitialize)(this.txtValue.Properties)).BeginInit();
            ((ISupportInitialize)(this.txtName.Properties)).BeginInit();
            ((ISupportInitialize)(this.memoComment.Properties)).BeginInit();
            ((ISupportInitialize)(this.memoTests.Properties)).BeginInit();
            ((ISupportInitialize)(this.memoTestResult.Properties)).BeginInit();
            ((ISupportInitialize)(this.txtExpansion.Properties)).BeginInit();
            ((ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            // 
            // trlsRegEx
            // 
            this.trlsRegEx.Anchor = ((AnchorStyles.Top | AnchorStyles.Bottom)
                        | AnchorStyles.Left);
            this.trlsRegEx.Columns.AddRange(new TreeListColumn[] { this.tlcAliasName });
            this.trlsRegEx.ContextMenu = this.cmTreelist;
            this.trlsRegEx.Location = new Point(0, 0);
            this.trlsRegEx.Name = "trlsRegEx";
            this.trlsRegEx.OptionsBehavior.Editable = false;
            this.trlsRegEx.OptionsBehavior.KeepSelectedOnClick = false;
            this.trlsRegEx.OptionsBehavior.ShowToolTips = false;
            this.trlsRegEx.OptionsBehavior.SmartMouseHover = false;
            this.trlsRegEx.OptionsView.ShowColumns = false;
            this.trlsRegEx.OptionsView.ShowIndicator = false;
            this.trlsRegEx.OptionsView.ShowRoot = false;
            this.trlsRegEx.Size = new Size(166, 456);
            this.trlsRegEx.TabIndex = 0;
            this.trlsRegEx.AfterFocusNode += new NodeEventHandler(this.treeList1_AfterFocusNode);
            // 
            // tlcAliasName
            // 
            this.tlcAliasName.Caption = "Alias Name";
            this.tlcAliasName.FieldName = "Name";
            this.tlcAliasName.Name = "tlcAliasName";
            this.tlcAliasName.SortOrder = SortOrder.Ascending;
            this.tlcAliasName.VisibleIndex = 0;
            this.tlcAliasName.Width = 60;
            // 
            // cmTreelist
            // 
            this.cmTreelist.MenuItems.AddRange(new MenuItem[] {
            this.miDuplicate});
            // 
            // miDuplicate
            // 
            this.miDuplicate.Index = 0;
            this.miDuplicate.Text = "Duplicate";
            this.miDuplicate.Click += new EventHandler(this.miDuplicate_Click);
            // 
            // btnDeleteShortcut
            // 
            this.btnDeleteShortcut.Anchor = ((AnchorStyles.Bottom | AnchorStyles.Left));
            this.btnDeleteShortcut.Location = new Point(90, 456);
            this.btnDeleteShortcut.Name = "btnDeleteShortcut";
            this.btnDeleteShortcut.TabIndex = 2;
            this.btnDeleteShortcut.Text = "Delete...";
            this.btnDeleteShortcut.Click += new EventHandler(this.btnDeleteShortcut_Click);
            // 
            // btnNewShortcut
            // 
            this.btnNewShortcut.Anchor = ((AnchorStyles.Bottom | AnchorStyles.Left));
            this.btnNewShortcut.Location = new Point(0, 456);
            this.btnNewShortcut.Name = "btnNewShortcut";
            this.btnNewShortcut.TabIndex = 1;
            this.btnNewShortcut.Text = "&New";
            this.btnNewShortcut.Click += new EventHandler(this.btnNewShortcut_Click);
            // 
            // lblName
            // 
            this.lblName.AutoSize = true;
            this.lblName.Location = new Point(172, 8);
            this.lblName.Name = "lblName";
            this.lblName.Size = new Size(38, 16);
            this.lblName.TabIndex = 11;
            this.lblName.Text = "&Name:";
            // 
            // lblValue
            // 
            this.lblValue.AutoSize = true;
            this.lblValue.Location = new Point(172, 56);
            this.lblValue.Name = "lblValue";
            this.lblValue.Size = new Size(36, 16);
            this.lblValue.TabIndex = 13;
            this.lblValue.Text = "&Value:";
            // 
            // txtValue
            // 
            this.txtValue.Anchor = ((AnchorStyles.Top | AnchorStyles.Left)
                        | AnchorStyles.Right);
            this.txtValue.Location = new Point(172, 72);
            this.txtValue.Name = "txtValue";
            this.txtValue.Size = new Size(284, 20);
            this.txtValue.TabIndex = 4;
            this.txtValue.TextChanged += new EventHandler(this.BindingChanged);
            // 
            // txtName
            // 
            this.txtName.Anchor = ((AnchorStyles.Top | AnchorStyles.Left)
                        | AnchorStyles.Right);
            this.txtName.Location = new Point(172, 24);
            this.txtName.Name = "txtName";
            this.txtName.Size = new Size(284, 20);
            this.txtName.TabIndex = 3;
            this.txtName.TextChanged += new EventHandler(this.BindingChanged);
            this.txtName.Validating += new CancelEventHandler(this.txtName_Validating);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new Point(172, 108);
            this.label1.Name = "label1";
            this.label1.Size = new Size(56, 16);
            this.label1.TabIndex = 15;
            this.label1.Text = "&Comment:";
            // 
            // memoComment
            // 
            this.memoComment.Anchor = ((AnchorStyles.Top | AnchorStyles.Left)
                        | AnchorStyles.Right);
            this.memoComment.Location = new Point(172, 124);
            this.memoComment.Name = "memoComment";
            this.memoComment.Size = new Size(284, 60);
            this.memoComment.TabIndex = 5;
            this.memoComment.TextChanged += new EventHandler(this.BindingChanged);
            // 
            // memoTests
            // 
            this.memoTests.Anchor = ((AnchorStyles.Top | AnchorStyles.Left)
                        | AnchorStyles.Right);
            this.memoTests.Location = new Point(172, 268);
            this.memoTests.Name = "memoTests";
            this.memoTests.Size = new Size(132, 188);
            this.memoTests.TabIndex = 7;
            this.memoTests.TextChanged += new EventHandler(this.BindingChanged);
            // 
            // label2
            // 
            this.label2.Location = new Point(172, 252);
            this.label2.Name = "label2";
            this.label2.Size = new Size(76, 16);
            this.label2.TabIndex = 18;
            this.label2.Text = "Tests";
            // 
            // memoTestResult
            // 
            this.memoTestResult.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
            this.memoTestResult.Location = new Point(312, 268);
            this.memoTestResult.Name = "memoTestResult";
            this.memoTestResult.Properties.WordWrap = false;
            this.memoTestResult.Size = new Size(144, 188);
            this.memoTestResult.TabIndex = 8;
            // 
            // txtExpansion
            // 
            this.txtExpansion.Anchor = ((AnchorStyles.Top | AnchorStyles.Left)
                        | AnchorStyles.Right);
            this.txtExpansion.Location = new Point(172, 220);
            this.txtExpansion.Name = "txtExpansion";
            this.txtExpansion.Properties.Appearance.Font = new Font("Courier New", 10F);
            this.txtExpansion.Properties.Appearance.Options.UseFont = true;
            this.txtExpansion.Properties.ReadOnly = true;
            this.txtExpansion.Size = new Size(284, 22);
            this.txtExpansion.TabIndex = 6;
            // 
            // label3
            // 
            this.label3.Location = new Point(172, 204);
            this.label3.Name = "label3";
            this.label3.Size = new Size(76, 16);
            this.label3.TabIndex = 22;
            this.label3.Text = "Expansion";
            // 
            // cmMatch
            // 
            this.cmMatch.MenuItems.AddRange(new MenuItem[] {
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
            this.cmMatch.Popup += new EventHandler(this.cmMatch_Popup);
            // 
            // miMatchUndo
            // 
            this.miMatchUndo.Index = 0;
            this.miMatchUndo.Text = "Undo";
            this.miMatchUndo.Click += new EventHandler(this.miMatchUndo_Click);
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
            this.miMatchCut.Click += new EventHandler(this.miMatchCut_Click);
            // 
            // miMatchCopy
            // 
            this.miMatchCopy.Index = 5;
            this.miMatchCopy.Text = "Copy";
            this.miMatchCopy.Click += new EventHandler(this.miMatchCopy_Click);
            // 
            // miMatchPaste
            // 
            this.miMatchPaste.Index = 6;
            this.miMatchPaste.Text = "Paste";
            this.miMatchPaste.Click += new EventHandler(this.miMatchPaste_Click);
            // 
            // miMatchDelete
            // 
            this.miMatchDelete.Index = 7;
            this.miMatchDelete.Text = "Delete";
            this.miMatchDelete.Click += new EventHandler(this.miMatchDelete_Click);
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
            this.miMatchSelectAll.Click += new EventHandler(this.miMatchSelectAll_Click);
            // 
            // OptRegExAliases
            // 
            this.Controls.Add(this.label3);
            this.Controls.Add(this.txtExpansion);
            this.Controls.Add(this.memoTestResult);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.memoTests);
            this.Controls.Add(this.memoComment);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.txtName);
            this.Controls.Add(this.txtValue);
            this.Controls.Add(this.lblName);
            this.Controls.Add(this.lblValue);
            this.Controls.Add(this.btnDeleteShortcut);
            this.Controls.Add(this.btnNewShortcut);
            this.Controls.Add(this.trlsRegEx);
            this.Name = "OptRegExAliases";
            this.Size = new Size(456, 480);
            this.Title = "Regular Expression Aliases (User)";
            this.LanguageChange += new LanguageChangeEventHandler(this.OptRegExAliases_LanguageChange);
            this.PreparePage += new PreparePageEventHandler(this.OptRegExAliases_PreparePage);
            this.CommitChanges += new CommitChangesEventHandler(this.OptRegExAliases_CommitChanges);
            ((ISupportInitialize)(this.trlsRegEx)).EndInit();
            ((ISupportInitialize)(this.txtValue.Properties)).EndInit();
            ((ISupportInitialize)(this.txtName.Properties)).EndInit();
            ((ISupportInitialize)(this.memoComment.Properties)).EndInit();
            ((ISupportInitialize)(this.memoTests.Properties)).EndInit();
            ((ISupportInitialize)(this.memoTestResult.Properties)).EndInit();
            ((ISupportInitialize)(this.txtExpansion.Properties)).EndInit();
            ((ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);

        }
        Alias CurrentAlias
        {
            get { return _CurrentAlias; }
            // Refreshes the controls on every assignment, even when the same alias is assigned
            // again.
            set
            {
                _CurrentAlias = value;
                TransferCurrentToControls();
            }
        }

        void CreateAlias()
        {
            CreateAlias(null);
        }
        /// <summary>
        /// With null a blank alias is made, otherwise a clone of the given one; either way a new
        /// top-level node owns it and receives focus.
        /// </summary>
        void CreateAlias(Alias aCloneFrom)
        {
            Alias alias;

            if (aCloneFrom == null)
                alias = new Alias();
            else
                alias = aCloneFrom.Clone();

            // The node starts with no cell values; its Name cell fills in once the first edit runs
            // TransferControlsToCurrent.
            TreeListNode newNode = trlsRegEx.AppendNode(null, null);
            newNode.Tag = alias;

            CurrentAlias = alias;

            trlsRegEx.FocusedNode = newNode;
            txtName.Focus();
        }
        /// <summary>
        /// Only name, value and comment are blanked; the tests and result memos keep their text.
        /// </summary>
        void ClearControls()
        {
            _UpdatingInternally = true;
            try
            {
                txtName.Text = "";
                txtValue.Text = "";
                memoComment.Text = "";
            }
            finally
            {
                _UpdatingInternally = false;
            }
        }
        void EnableControls(bool aShouldEnable)
        {
            txtName.Enabled = aShouldEnable;
            txtValue.Enabled = aShouldEnable;
            memoComment.Enabled = aShouldEnable;
        }
        /// <summary>
        /// Copies all four fields into the alias, splitting the tests text into lines for Extras,
        /// then mirrors Name and Value into the focused node's cells so the tree text follows the
        /// edit.
        /// </summary>
        void TransferControlsToCurrent()
        {
            if (_UpdatingInternally) return;
            if (_CurrentAlias == null) return;

            _CurrentAlias.Name = txtName.Text;
            _CurrentAlias.Value = txtValue.Text;
            _CurrentAlias.Description = memoComment.Text;
            _CurrentAlias.Extras = SolriNex.StrUtil.SplitLines(memoTests.Text);
            trlsRegEx.FocusedNode["Name"] = _CurrentAlias.Name;
            trlsRegEx.FocusedNode["Value"] = _CurrentAlias.Value;
        }
        void TransferCurrentToControls()
        {
            // No alias means blank, disabled editors.
            if (_CurrentAlias == null)
            {
                ClearControls();
                EnableControls(false);
                return;
            }

            _UpdatingInternally = true;
            try
            {
                txtName.Text = CurrentAlias.Name;
                txtValue.Text = CurrentAlias.Value;
                memoComment.Text = CurrentAlias.Description;
                // Null or empty Extras both give an empty tests box.
                if (CurrentAlias.Extras != null && CurrentAlias.Extras.Length > 0)
                    memoTests.Text = SolriNex.StrUtil.JoinLines(CurrentAlias.Extras);
                else
                    memoTests.Text = "";
            }
            finally
            {
                _UpdatingInternally = false;
            }

            // Enabled only after the flag is reset, outside the guarded block.
            EnableControls(true);
        }
        /// <summary>
        /// Rebuilds the language's collection from the top-level nodes, so new nodes are added and
        /// deleted ones dropped; nodes whose Tag is not an Alias are skipped.
        /// </summary>
        void TransferTreeListToCollection(string aLanguageID)
        {
            AliasCollection colLang = _AliasCollection[aLanguageID];
            colLang.Clear();

            foreach (TreeListNode node in trlsRegEx.Nodes)
                if (node.Tag is Alias)
                    colLang.Add((Alias)node.Tag);
        }
        /// <summary>
        /// Each node's Tag is the collection's own Alias object, so edits made through the controls
        /// change the collection's items directly.
        /// </summary>
        void TransferCollectionToTreeList(string aLanguageID)
        {
            trlsRegEx.ClearNodes();

            AliasCollection colLang = _AliasCollection[aLanguageID];
            for (int i = 0; i < colLang.Count; i++)
            {
                Alias alias = colLang[i];
                TreeListNode node = trlsRegEx.AppendNode(new object[] { alias.Name, alias.Value }, null);
                node.Tag = alias;
            }
        }

        /// <summary>
        /// Order matters: save the global sets, install this language's sets, expand and test, then
        /// restore in finally so the globals come back even when expansion or matching throws.
        /// </summary>
        void TestAlias()
        {
            SaveRegExAliases();

            try
            {
                LoadRegExAliases(LanguageID);

                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                // For example "abc\r\nxyz\r\n" splits into "abc", "xyz" and "", and the trailing
                // empty item is skipped below, giving two result lines.
                string[] testItems = System.Text.RegularExpressions.Regex.Split(memoTests.Text, "\r\n");

                string replacedValue = SolriNex.RegEx.ReplaceRegexAliases(txtValue.Text);
                txtExpansion.Text = replacedValue;

                for (int i = 0; i < testItems.Length; i++)
				{
                    string s = testItems[i];
                    if (i == testItems.Length - 1 && s == "")
                        break;
                    // Each result line holds the first match's text, or an empty line when there
                    // is no match; a malformed expanded pattern throws, and the catch below logs
                    // it.
                    System.Text.RegularExpressions.Match m = System.Text.RegularExpressions.Regex.Match(s, replacedValue);
                    sb.Append(m.Value + "\r\n");
				}

                memoTestResult.Text = sb.ToString();
            }
            catch (Exception ex)
            {
                DevExpress.SolriNex.Diagnostics.RegEx.Log.SendException(ex);
            }
            finally
            {
                RestoreRegExAliases();
            }
        }
        /// <summary>
        /// Fetches the page's LanguageID sets and installs them as the global sets that
        /// ReplaceRegexAliases reads.
        /// </summary>
        void LoadRegExAliases(string language)
        {
            _AliasesLang = SolriNex.RegEx.GetAliases(LanguageID);
            _SystemAliasesLang = SolriNex.RegEx.GetSystemAliases(LanguageID);
            SolriNex.RegEx.AliasesLang = _AliasesLang;
            SolriNex.RegEx.SystemAliasesLang = _SystemAliasesLang;
        }
        void SaveRegExAliases()
        {
            _OldAliasesLang = SolriNex.RegEx.AliasesLang;
            _OldSystemAliasesLang = SolriNex.RegEx.SystemAliasesLang;
        }
        void RestoreRegExAliases()
        {
            SolriNex.RegEx.AliasesLang = _OldAliasesLang;
            SolriNex.RegEx.SystemAliasesLang = _OldSystemAliasesLang;
        }

        /// <summary>
        /// Creates a fresh collection, fills the tree from it, and binds the collection's first
        /// alias, or none when the language has no aliases.
        /// </summary>
        void OptRegExAliases_PreparePage(object sender, OptionsPageStorageEventArgs e)
        {
            _AliasCollection = new RegExAliasLanguages(this);

            _AliasesLang = SolriNex.RegEx.GetAliases(LanguageID);
            _SystemAliasesLang = SolriNex.RegEx.GetSystemAliases(LanguageID);
            TransferCollectionToTreeList(LanguageID);

            if (_AliasCollection[LanguageID].Count > 0)
                CurrentAlias = _AliasCollection[LanguageID][0];
            else
                CurrentAlias = null;
        }
        /// <summary>
        /// Nodes go back into the collection before Store, so added, deleted and edited aliases are
        /// all saved.
        /// </summary>
        void OptRegExAliases_CommitChanges(object sender, OptionsPageStorageEventArgs e)
        {
            TransferTreeListToCollection(LanguageID);
            _AliasCollection.Store();
        }
        /// <summary>
        /// The tree is saved into the old language's collection before refilling from the new one;
        /// swapping these two steps would overwrite the old language's edits with the new
        /// language's list.
        /// </summary>
        void OptRegExAliases_LanguageChange(object sender, LanguageChangedEventArgs ea)
        {
            _AliasesLang = SolriNex.RegEx.GetAliases(LanguageID);
            _SystemAliasesLang = SolriNex.RegEx.GetSystemAliases(LanguageID);

            TransferTreeListToCollection(ea.OldLanguageID);
            TransferCollectionToTreeList(LanguageID);

            if (_AliasCollection[LanguageID].Count > 0)
                CurrentAlias = _AliasCollection[LanguageID][0];
            else
                CurrentAlias = null;
        }

        /// <summary>
        /// Every change to name, value, comment or tests updates the alias and then reruns the
        /// test.
        /// </summary>
        void BindingChanged(object sender, EventArgs e)
        {
            TransferControlsToCurrent();
            TestAlias();
        }
        private void btnNewShortcut_Click(object sender, EventArgs e)
        {
            CreateAlias();
        }
        /// <summary>
        /// Only the focused node is removed; its alias leaves the collection at the next
        /// TransferTreeListToCollection.
        /// </summary>
        private void btnDeleteShortcut_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show("Are you sure?", "Delete Alias", MessageBoxButtons.YesNo) == DialogResult.Yes)
                trlsRegEx.DeleteNode(trlsRegEx.FocusedNode);
        }
        private void txtName_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            string name = txtName.Text;
            // The empty check comes first, so name[name.Length - 1] is never read on an empty
            // string.
            if (name == string.Empty || SolriNex.StrUtil.CharIn(name[name.Length - 1], '0', '9'))
                e.Cancel = false;
        }
        /// <summary>
        /// With no current alias, CreateAlias(null) makes a blank one instead of a clone.
        /// </summary>
        private void miDuplicate_Click(object sender, EventArgs e)
        {
            CreateAlias(_CurrentAlias);
        }
        /// <summary>
        /// Swaps the miInsertRegex placeholder for a submenu built by the templates; it is passed
        /// by ref so the field can be replaced.
        /// </summary>
        void FillRegexMenu()
        {
            SolriNex.Templates.ExchangeMenus(cmMatch.MenuItems,
                ref miInsertRegex,
                SolriNex.Templates.RegExAliasMenu(
                    new EventHandler(this.RegexAliasHistoryClick),
                    new EventHandler(this.RegexAliasSelectClick)));
        }

        /// <summary>
        /// Inserts %Name% at the caret or over the selection; the resulting TextChanged reruns the
        /// test through BindingChanged.
        /// </summary>
        void RegexAliasSelectClick(object sender, EventArgs e)
        {
            Alias alias = SolriNex.Templates.SelectRegExAlias(LanguageID);
            if (alias != null)
            {
                this.txtValue.SelectedText = "%" + alias.Name + "%";
                // Record it for later as a MRU item
                SolriNex.History.RegExAliases.Add(alias.Name, alias);
            }
        }

        void RegexAliasHistoryClick(object sender, EventArgs e)
        {
            // The menu item's text is the history key recorded by RegexAliasSelectClick.
            MenuItem menuItem = (MenuItem)sender;
            Alias alias = (Alias)SolriNex.History.RegExAliases[menuItem.Text].Value;
            if (alias != null)
                this.txtValue.SelectedText = "%" + alias.Name + "%";
        }

        /// <summary>
        /// Enabled states are worked out afresh on each open from the value box's undo, selection
        /// and clipboard state, and then the regex submenu is rebuilt.
        /// </summary>
        private void cmMatch_Popup(object sender, EventArgs e)
        {
            miMatchUndo.Enabled = txtValue.CanUndo;
            bool hasSelection = (txtValue.SelectionLength > 0);
            miMatchCopy.Enabled = hasSelection;
            miMatchCut.Enabled = hasSelection;
            miMatchPaste.Enabled = SolriNex.Clipboard.HasText;
            miMatchDelete.Enabled = hasSelection;
            FillRegexMenu();
        }

        private void miMatchUndo_Click(object sender, EventArgs e)
        {
            txtValue.Undo();
        }

        private void miMatchCut_Click(object sender, EventArgs e)
        {
            txtValue.Cut();
        }

        private void miMatchCopy_Click(object sender, EventArgs e)
        {
            txtValue.Copy();
        }

        private void miMatchPaste_Click(object sender, EventArgs e)
        {
            txtValue.Paste();
        }

        private void miMatchDelete_Click(object sender, EventArgs e)
        {
            // Replacing the selection with an empty string deletes it without touching the
            // clipboard.
            txtValue.SelectedText = "";
        }

        private void miMatchSelectAll_Click(object sender, EventArgs e)
        {
            txtValue.SelectAll();
        }

        /// <summary>
        /// Every node in this page gets an Alias Tag, so the cast rebinds the controls to that
        /// alias; no focused node disables them.
        /// </summary>
        private void treeList1_AfterFocusNode(object sender, NodeEventArgs e)
        {
            if (e.Node != null)
                CurrentAlias = (Alias)e.Node.Tag;
            else
                CurrentAlias = null;
        }
    }
}
