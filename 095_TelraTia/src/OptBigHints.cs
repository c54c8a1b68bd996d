/*
 * Runs the options page for big hints. On prepare, it reads the Enabled, FadeIn and FadeOut flags
 * from storage into the checkboxes, snapshots the core fade flags and loads the hint tree list. On
 * commit, the checkboxes go to storage and then to the core. On cancel, the hint manager is
 * reinitialized and the snapshot is restored. Selecting a node in the tree list shows its details
 * in hsSettings, and edits made there are copied back into the list.
 */
namespace TelraTia {
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using DevExpress.SolriNex.Core;
    using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;

    [UserLevel(UserLevel.NewUser)]
    public class OptBigHints : OptionsPage {
        /// <summary>
        /// Snapshot of the core fade flags taken by SaveArrowSettings and read back by
        /// RestoreArrowSettings. It stays false until the page has been prepared.
        /// </summary>
        private bool _SavedFadeIn;
        private bool _SavedFadeOut;

        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkEnabled;
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkFadeIn;
        private System.Windows.Forms.FontDialog fntDlg;
        private DevExpress.ZenmeRix.Controls.XtraEditors.GroupControl grpOptions;
        private DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton btnTest;
        private System.Windows.Forms.Label lblActionHintsTreeList;
        private HintsTreeList lstActionHints;
        private HintsDisplaySettings hsSettings;

        private DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit teTitle;
        private DevExpress.ZenmeRix.Controls.XtraEditors.MemoEdit meText;
        private System.Windows.Forms.Label lblTitle;
        private System.Windows.Forms.Label lblText;
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkFadeOut;
        public static string GetCategory() {
            return "Hinting";
        }
        public static string GetPageName() {
            return "Big Hints";
        }
        /// <summary>
        /// Uses the same category and page name that Category and PageName return, so static
        /// callers reach the same store as the page events.
        /// </summary>
        public static DecoupledStorage Storage {
            get {
                return SolriNex.Options.GetStorage(GetCategory(), GetPageName());
            }
        }
        public override string Category {
            get {
                return GetCategory();
            }
        }
        public override string PageName {
            get {
                return GetPageName();
            }
        }
        public OptBigHints() : base() {
            //DesignerCodeSupport
            InitializeComponent();
            //EndDesignerCodeSupport
        }
        //DesignerCodeSupport
        private void InitializeComponent() {
            this.chkEnabled = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.chkFadeIn = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.chkFadeOut = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.fntDlg = new System.Windows.Forms.FontDialog();
            this.grpOptions = new DevExpress.ZenmeRix.Controls.XtraEditors.GroupControl();
            this.lblText = new System.Windows.Forms.Label();
            this.lblTitle = new System.Windows.Forms.Label();
            this.meText = new DevExpress.ZenmeRix.Controls.XtraEditors.MemoEdit();
            this.teTitle = new DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit();
            this.btnTest = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
            this.lblActionHintsTreeList = new System.Windows.Forms.Label();
            this.lstActionHints = new TelraTia.HintsTreeList();
            this.hsSettings = new TelraTia.HintsDisplaySettings();
            this.chkEnabled.Properties.BeginInit();
            this.chkFadeIn.Properties.BeginInit();
            this.chkFadeOut.Properties.BeginInit();
            this.grpOptions.BeginInit();
            this.grpOptions.SuspendLayout();
            this.meText.Properties.BeginInit();
            this.teTitle.Properties.BeginInit();
            this.BeginInit();
            this.SuspendLayout();
            // 
            // chkEnabled
            // 
            this.chkEnabled.Location = new System.Drawing.Point(4, 0);
            this.chkEnabled.Name = "chkEnabled";
            this.chkEnabled.Properties.Caption = "Enabled";
            this.chkEnabled.Size = new System.Drawing.Size(75, 18);
            this.chkEnabled.TabIndex = 0;
            this.chkEnabled.CheckedChanged += new System.EventHandler(this.chkEnabled_CheckedChanged);
            // 
            // chkFadeIn
            // 
            this.chkFadeIn.Location = new System.Drawing.Point(8, 24);
            this.chkFadeIn.Name = "chkFadeIn";
            this.chkFadeIn.Properties.Caption = "Fade In";
            this.chkFadeIn.Size = new System.Drawing.Size(75, 18);
            this.chkFadeIn.TabIndex = 0;
            // 
            // chkFadeOut
            // 
            this.chkFadeOut.Location = new System.Drawing.Point(8, 48);
            this.chkFadeOut.Name = "chkFadeOut";
            this.chkFadeOut.Properties.Caption = "Fade Out";
            this.chkFadeOut.Size = new System.Drawing.Size(75, 18);
            this.chkFadeOut.TabIndex = 1;
            // 
            // fntDlg
            // 
            this.fntDlg.AllowVerticalFonts = false;
            this.fntDlg.FontMustExist = true;
            // 
            // grpOptions
            // 
            this.grpOptions.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right));
            this.grpOptions.Controls.Add(this.lblText);
            this.grpOptions.Controls.Add(this.lblTitle);
            this.grpOptions.Controls.Add(this.meText);
            this.grpOptions.Controls.Add(this.teTitle);
            this.grpOptions.Controls.Add(this.btnTest);
            this.grpOptions.Controls.Add(this.chkFadeOut);
            this.grpOptions.Controls.Add(this.chkFadeIn);
            this.grpOptions.Location = new System.Drawing.Point(3, 15);
            this.grpOptions.Name = "grpOptions";
            this.grpOptions.Size = new System.Drawing.Size(493, 113);
            this.grpOptions.TabIndex = 1;
            this.grpOptions.Text = "Settings";
            // 
            // lblText
            // 
            this.lblText.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lblText.Location = new System.Drawing.Point(172, 48);
            this.lblText.Name = "lblText";
            this.lblText.Size = new System.Drawing.Size(44, 16);
            this.lblText.TabIndex = 7;
            this.lblText.Text = "Text:";
            this.lblText.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblTitle
            // 
            this.lblTitle.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lblTitle.Location = new System.Drawing.Point(172, 24);
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Size = new System.Drawing.Size(44, 16);
            this.lblTitle.TabIndex = 6;
            this.lblTitle.Text = "Title:";
            this.lblTitle.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // meText
            // 
            this.meText.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.meText.EditValue = "Big Hint\r\nSample\r\nText";
            this.meText.Location = new System.Drawing.Point(220, 48);
            this.meText.Name = "meText";
            this.meText.Size = new System.Drawing.Size(184, 56);
            this.meText.TabIndex = 4;
            // 
            // teTitle
            // 
            this.teTitle.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.teTitle.EditValue = "Big Hint Title";
            this.teTitle.Location = new System.Drawing.Point(220, 24);
            this.teTitle.Name = "teTitle";
            this.teTitle.Size = new System.Drawing.Size(184, 20);
            this.teTitle.TabIndex = 3;
            // 
            // btnTest
            // 
            this.btnTest.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnTest.Location = new System.Drawing.Point(407, 82);
            this.btnTest.Name = "btnTest";
            this.btnTest.Size = new System.Drawing.Size(75, 23);
            this.btnTest.TabIndex = 5;
            this.btnTest.Text = "Test";
            this.btnTest.Click += new System.EventHandler(this.btnTest_Click);
            // 
            // lblActionHintsTreeList
            // 
            this.lblActionHintsTreeList.Location = new System.Drawing.Point(8, 136);
            this.lblActionHintsTreeList.Name = "lblActionHintsTreeList";
            this.lblActionHintsTreeList.Size = new System.Drawing.Size(100, 24);
            this.lblActionHintsTreeList.TabIndex = 6;
            this.lblActionHintsTreeList.Text = "Big Hints:";
            // 
            // lstActionHints
            // 
            this.lstActionHints.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lstActionHints.Location = new System.Drawing.Point(8, 155);
            this.lstActionHints.Name = "lstActionHints";
            this.lstActionHints.Size = new System.Drawing.Size(148, 239);
            this.lstActionHints.TabIndex = 5;
            this.lstActionHints.UpdateHintDetails += lstActionHints_UpdateHintDetails;
            // 
            // hsSettings
            // 
            this.hsSettings.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.hsSettings.Enabled = false;
            this.hsSettings.Location = new System.Drawing.Point(164, 135);
            this.hsSettings.Name = "hsSettings";
            this.hsSettings.Size = new System.Drawing.Size(332, 260);
            this.hsSettings.TabIndex = 6;
            this.hsSettings.DisplayOptionsChanged += hsSettings_DisplayOptionsChanged;
            // 
            // OptBigHints
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
            this.Controls.Add(this.hsSettings);
            this.Controls.Add(this.lstActionHints);
            this.Controls.Add(this.grpOptions);
            this.Controls.Add(this.chkEnabled);
            this.Controls.Add(this.lblActionHintsTreeList);
            this.Name = "OptBigHints";
            this.Size = new System.Drawing.Size(502, 401);
            this.CancelChanges += new DevExpress.SolriNex.Core.OptionsPage.CancelChangesEventHandler(this.OptActionHints_CancelChanges);
            this.PreparePage += new DevExpress.SolriNex.Core.OptionsPage.PreparePageEventHandler(this.OptActionHints_PreparePage);
            this.RestoreDefaults += new DevExpress.SolriNex.Core.OptionsPage.RestoreDefaultsEventHandler(this.OptActionHints_RestoreDefaults);
            this.CommitChanges += new DevExpress.SolriNex.Core.OptionsPage.CommitChangesEventHandler(this.OptActionHints_CommitChanges);
            this.chkEnabled.Properties.EndInit();
            this.chkFadeIn.Properties.EndInit();
            this.chkFadeOut.Properties.EndInit();
            this.grpOptions.EndInit();
            this.grpOptions.ResumeLayout(false);
            this.meText.Properties.EndInit();
            this.teTitle.Properties.EndInit();
            this.EndInit();
            this.ResumeLayout(false);
        }
        //EndDesignerCodeSupport

        #region Utility Methods
        public void WriteSettingsDirectlyToCore() {
            // The checkbox values reach the core only here. Storage is written separately by the
            // commit handler.
            SolriNex.BigHint.FadeIn = chkFadeIn.Checked;
            SolriNex.BigHint.FadeOut = chkFadeOut.Checked;

            SolriNex.BigHint.Enabled = chkEnabled.Checked;
            // Re-snapshotting after the push makes the committed fade values the baseline that a
            // later cancel restores.
            SaveArrowSettings();
            SolriNex.BigHint.SaveHintManagerSettings();
        }
        #endregion

        #region Option Value Save/Restore
        /// <summary>
        /// Restores only the two fade flags. Enabled in the core is left as it is.
        /// </summary>
        private void RestoreArrowSettings() {
            SolriNex.BigHint.FadeIn = _SavedFadeIn;
            SolriNex.BigHint.FadeOut = _SavedFadeOut;
        }
        /// <summary>
        /// Captures the fade flags currently live in the core so a later cancel can restore them;
        /// called when the page is prepared and after a commit has pushed the checkbox values.
        /// </summary>
        private void SaveArrowSettings() {
            _SavedFadeIn = SolriNex.BigHint.FadeIn;
            _SavedFadeOut = SolriNex.BigHint.FadeOut;
        }
        #endregion

        private void btnTest_Click(object sender, System.EventArgs e) {
            // The hint is placed offset pixels left of the button's top-left corner in screen
            // coordinates, and its width is set to offset before BestLayout. For example, a button
            // at screen (500,300) shows the hint at (400,300). It uses the current, uncommitted
            // checkbox and text values.
            int offset = 100;
            Point pntScreen = btnTest.PointToScreen(new Point(-offset, 0));
            MessageHint wfrm = MessageHint.Create(pntScreen, teTitle.Text, meText.Text);
            wfrm.Width = offset;
            wfrm.FadeIn = chkFadeIn.Checked;
            wfrm.FadeOut = chkFadeOut.Checked;
            wfrm.BestLayout();
            wfrm.ShowAt(pntScreen);
        }
        private void OptActionHints_PreparePage(object sender, OptionsPageStorageEventArgs ea) {
            // Each flag defaults to true when missing, which matches RestoreDefaults.
            chkEnabled.Checked = ea.Storage.ReadBoolean("Preferences", "Enabled", true);
            chkFadeIn.Checked = ea.Storage.ReadBoolean("Preferences", "FadeIn", true);
            chkFadeOut.Checked = ea.Storage.ReadBoolean("Preferences", "FadeOut", true);

            // Runs before the fade snapshot and before the tree list is filled from the hint
            // manager.
            SolriNex.BigHint.SaveHintManagerSettings();
            SaveArrowSettings();

            lstActionHints.LoadHints(SolriNex.BigHint.HintManager);
        }
        private void OptActionHints_CommitChanges(object sender, OptionsPageStorageEventArgs ea) {
            ea.Storage.WriteBoolean("Preferences", "Enabled", chkEnabled.Checked);
            ea.Storage.WriteBoolean("Preferences", "FadeIn", chkFadeIn.Checked);
            ea.Storage.WriteBoolean("Preferences", "FadeOut", chkFadeOut.Checked);

            WriteSettingsDirectlyToCore();
        }
        private void OptActionHints_CancelChanges(object sender, OptionsPageStorageEventArgs ea) {
            // Rebuilds the hint manager first, then puts the fade flags back to the values
            // captured at prepare or at the last commit.
            SolriNex.BigHint.InitializeHintManager();
            RestoreArrowSettings();
        }
        private void OptActionHints_RestoreDefaults(object sender, OptionsPageEventArgs ea) {
            // Sets only the checkboxes. Storage and core change only on commit.
            chkEnabled.Checked = true;
            chkFadeIn.Checked = true;
            chkFadeOut.Checked = true;
            // Set explicitly, because CheckedChanged may not fire when the box was already
            // checked. The list and hsSettings are left unchanged here.
            grpOptions.Enabled = chkEnabled.Checked;
        }
        private void EnableDisplayOptions()
        {
            // hsSettings starts disabled in the designer and is enabled here only once the list
            // has at least one node. Nothing in this method disables it.
            if (lstActionHints.TreeList.Nodes.Count > 0)
            {
                hsSettings.Enabled = true;
            }
        }
        private void lstActionHints_UpdateHintDetails(object sender, TreeListNode node)
        {
            hsSettings.UpdateHintDetails(lstActionHints, node);
            EnableDisplayOptions();
        }
        private void hsSettings_DisplayOptionsChanged(object sender, EventArgs e)
        {
            // Copies the edited display options back into the hint stats held by the list.
            hsSettings.TransferControlsToHintStats(lstActionHints);
        }
        private void chkEnabled_CheckedChanged(object sender, EventArgs e)
        {
            // Toggles the settings group, the list and hsSettings together. Nothing is written
            // until commit.
            bool enabled = chkEnabled.Checked;
            grpOptions.Enabled = enabled;
            lstActionHints.Enabled = enabled;
            hsSettings.Enabled = enabled;
        }
    }
}
