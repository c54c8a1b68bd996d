/*
 * Edits the action-hint preferences: it loads stored values into the editors, lets the user
 * preview them with a sample arrow, and writes them back. PreparePage fills the editors, records
 * the current static Arrow settings and loads the hint tree. Test then changes those static Arrow
 * settings for the preview, and Cancel resets the hint manager and puts the recorded Arrow values
 * back. Commit writes to storage and then pushes the same values to the live hint service.
 * Selecting a tree node feeds the detail panel, whose edits flow back into the tree.
 */
using System;
using System.Collections.Generic;
using DevExpress.SolriNex.Core;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using DevExpress.SolriNex.Helpers;
using DevExpress.SolriNex.PlugInCore;
using System.Drawing;
using DevExpress.ZenmeRix.Controls.XtraTreeList;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;

namespace TelraTia
{
	[UserLevel(UserLevel.Advanced)]
	public class OptActionHints : OptionsPage
	{
		/// <summary>
		/// Set only by GetOriginalArrowSettings. The Test button does nothing until it is true, so
		/// a preview never changes Arrow before there is a snapshot for Cancel to restore.
		/// </summary>
		private bool _SavedOriginalSettings;
		private bool _SavedFadeIn;
		private bool _SavedFadeOut;
		private int _SavedStayUpTime;
		private int _SavedDefaultOpacity;
		private CheckEdit chkEnabled;
		private CheckEdit chkFadeIn;
		private Label lblOpacity;
		private Label lblFontName;
		private Label lblFontSize;
		private System.Windows.Forms.FontDialog fntDlg;
		private ComboBoxEdit cmbFontName;
		private GroupControl grpOptions;
		private SpinEdit edtFontSize;
		private SpinEdit edtOpacity;
		private Label lblDisplayTime;
		private SpinEdit edtDisplayTime;
		private SimpleButton btnTest;
		private Label lblActionHintsTreeList;
		private HintsTreeList lstActionHints;
		private HintsDisplaySettings hsSettings;
		private CheckEdit chkFadeOut;
		public static string GetCategory()
		{
			return "Hinting";
		}
		public static string GetPageName()
		{
			return "Action Hints";
		}
		public static DecoupledStorage Storage
		{
			get { return SolriNex.Options.GetStorage(GetCategory(), GetPageName()); }
		}
		public override string Category
		{
			get
			{
				return GetCategory();
			}
		}

		public override string PageName
		{
			get
			{
				return GetPageName();
			}
		}
		/// <summary>
		/// The font list is filled lazily on the first drop-down, once per page instance.
		/// </summary>
		private bool _NeedToLoadFonts = true;

		public OptActionHints()
		{
            InitializeComponent();
		}

        private void InitializeComponent() {
            this.chkEnabled = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.chkFadeIn = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.chkFadeOut = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.edtOpacity = new DevExpress.ZenmeRix.Controls.XtraEditors.SpinEdit();
            this.lblOpacity = new System.Windows.Forms.Label();
            this.lblFontName = new System.Windows.Forms.Label();
            this.lblFontSize = new System.Windows.Forms.Label();
            this.edtFontSize = new DevExpress.ZenmeRix.Controls.XtraEditors.SpinEdit();
            this.fntDlg = new System.Windows.Forms.FontDialog();
            this.cmbFontName = new DevExpress.ZenmeRix.Controls.XtraEditors.ComboBoxEdit();
            this.grpOptions = new DevExpress.ZenmeRix.Controls.XtraEditors.GroupControl();
            this.btnTest = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
            this.edtDisplayTime = new DevExpress.ZenmeRix.Controls.XtraEditors.SpinEdit();
            this.lblDisplayTime = new System.Windows.Forms.Label();
            this.lblActionHintsTreeList = new System.Windows.Forms.Label();
            this.lstActionHints = new TelraTia.HintsTreeList();
            this.hsSettings = new TelraTia.HintsDisplaySettings();
            ((System.ComponentModel.ISupportInitialize)(this.chkEnabled.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkFadeIn.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkFadeOut.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.edtOpacity.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.edtFontSize.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cmbFontName.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.grpOptions)).BeginInit();
            this.grpOptions.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.edtDisplayTime.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            // 
            // chkEnabled
            // 
            this.chkEnabled.Location = new System.Drawing.Point(4, 2);
            this.chkEnabled.Name = "chkEnabled";
            this.chkEnabled.Properties.Caption = "Enabled";
            this.chkEnabled.Size = new System.Drawing.Size(75, 18);
            this.chkEnabled.TabIndex = 0;
            this.chkEnabled.CheckedChanged += new System.EventHandler(this.chkEnabled_CheckedChanged);
            // 
            // chkFadeIn
            // 
            this.chkFadeIn.Location = new System.Drawing.Point(8, 27);
            this.chkFadeIn.Name = "chkFadeIn";
            this.chkFadeIn.Properties.Caption = "Fade In";
            this.chkFadeIn.Size = new System.Drawing.Size(75, 18);
            this.chkFadeIn.TabIndex = 0;
            // 
            // chkFadeOut
            // 
            this.chkFadeOut.Location = new System.Drawing.Point(8, 51);
            this.chkFadeOut.Name = "chkFadeOut";
            this.chkFadeOut.Properties.Caption = "Fade Out";
            this.chkFadeOut.Size = new System.Drawing.Size(75, 18);
            this.chkFadeOut.TabIndex = 1;
            // 
            // edtOpacity
            // 
            this.edtOpacity.EditValue = new decimal(new int[] {
            100,
            0,
            0,
            0});
            this.edtOpacity.Location = new System.Drawing.Point(248, 75);
            this.edtOpacity.Name = "edtOpacity";
            this.edtOpacity.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
            new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton()});
            this.edtOpacity.Properties.DisplayFormat.FormatString = "0\\%";
            this.edtOpacity.Properties.DisplayFormat.FormatType = DevExpress.ZenmeRix.Controls.Utils.FormatType.Custom;
            this.edtOpacity.Properties.Mask.EditMask = "P0";
            this.edtOpacity.Properties.MaxValue = new decimal(new int[] {
            100,
            0,
            0,
            0});
            this.edtOpacity.Properties.MinValue = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.edtOpacity.Size = new System.Drawing.Size(52, 20);
            this.edtOpacity.TabIndex = 9;
            // 
            // lblOpacity
            // 
            this.lblOpacity.AutoSize = true;
            this.lblOpacity.Location = new System.Drawing.Point(174, 78);
            this.lblOpacity.Name = "lblOpacity";
            this.lblOpacity.Size = new System.Drawing.Size(46, 13);
            this.lblOpacity.TabIndex = 8;
            this.lblOpacity.Text = "Opacity:";
            // 
            // lblFontName
            // 
            this.lblFontName.AutoSize = true;
            this.lblFontName.Location = new System.Drawing.Point(174, 27);
            this.lblFontName.Name = "lblFontName";
            this.lblFontName.Size = new System.Drawing.Size(62, 13);
            this.lblFontName.TabIndex = 4;
            this.lblFontName.Text = "Font Name:";
            // 
            // lblFontSize
            // 
            this.lblFontSize.AutoSize = true;
            this.lblFontSize.Location = new System.Drawing.Point(174, 53);
            this.lblFontSize.Name = "lblFontSize";
            this.lblFontSize.Size = new System.Drawing.Size(54, 13);
            this.lblFontSize.TabIndex = 6;
            this.lblFontSize.Text = "Font Size:";
            // 
            // edtFontSize
            // 
            this.edtFontSize.EditValue = new decimal(new int[] {
            14,
            0,
            0,
            0});
            this.edtFontSize.Location = new System.Drawing.Point(248, 50);
            this.edtFontSize.Name = "edtFontSize";
            this.edtFontSize.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
            new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton()});
            this.edtFontSize.Properties.Mask.EditMask = "n0";
            this.edtFontSize.Properties.MaxValue = new decimal(new int[] {
            72,
            0,
            0,
            0});
            this.edtFontSize.Properties.MinValue = new decimal(new int[] {
            6,
            0,
            0,
            0});
            this.edtFontSize.Size = new System.Drawing.Size(52, 20);
            this.edtFontSize.TabIndex = 7;
            // 
            // fntDlg
            // 
            this.fntDlg.AllowVerticalFonts = false;
            this.fntDlg.FontMustExist = true;
            // 
            // cmbFontName
            // 
            this.cmbFontName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.cmbFontName.EditValue = "Impact";
            this.cmbFontName.Location = new System.Drawing.Point(248, 24);
            this.cmbFontName.Name = "cmbFontName";
            this.cmbFontName.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
            new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton(DevExpress.ZenmeRix.Controls.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.cmbFontName.Size = new System.Drawing.Size(228, 20);
            this.cmbFontName.TabIndex = 5;
            this.cmbFontName.QueryPopUp += new System.ComponentModel.CancelEventHandler(this.cmbFontName_QueryPopUp);
            // 
            // grpOptions
            // 
            this.grpOptions.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.grpOptions.Controls.Add(this.btnTest);
            this.grpOptions.Controls.Add(this.chkFadeOut);
            this.grpOptions.Controls.Add(this.chkFadeIn);
            this.grpOptions.Controls.Add(this.edtOpacity);
            this.grpOptions.Controls.Add(this.lblOpacity);
            this.grpOptions.Controls.Add(this.lblFontSize);
            this.grpOptions.Controls.Add(this.cmbFontName);
            this.grpOptions.Controls.Add(this.lblFontName);
            this.grpOptions.Controls.Add(this.edtFontSize);
            this.grpOptions.Controls.Add(this.edtDisplayTime);
            this.grpOptions.Controls.Add(this.lblDisplayTime);
            this.grpOptions.Location = new System.Drawing.Point(3, 21);
            this.grpOptions.Name = "grpOptions";
            this.grpOptions.Size = new System.Drawing.Size(493, 107);
            this.grpOptions.TabIndex = 1;
            this.grpOptions.Text = "Settings";
            // 
            // btnTest
            // 
            this.btnTest.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnTest.Location = new System.Drawing.Point(407, 72);
            this.btnTest.Name = "btnTest";
            this.btnTest.Size = new System.Drawing.Size(75, 23);
            this.btnTest.TabIndex = 10;
            this.btnTest.Text = "Test";
            this.btnTest.Click += new System.EventHandler(this.btnTest_Click);
            // 
            // edtDisplayTime
            // 
            this.edtDisplayTime.EditValue = new decimal(new int[] {
            2000,
            0,
            0,
            0});
            this.edtDisplayTime.Location = new System.Drawing.Point(100, 75);
            this.edtDisplayTime.Name = "edtDisplayTime";
            this.edtDisplayTime.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
            new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton()});
            this.edtDisplayTime.Properties.DisplayFormat.FormatString = "n0";
            this.edtDisplayTime.Properties.DisplayFormat.FormatType = DevExpress.ZenmeRix.Controls.Utils.FormatType.Numeric;
            this.edtDisplayTime.Properties.Increment = new decimal(new int[] {
            500,
            0,
            0,
            0});
            this.edtDisplayTime.Properties.Mask.EditMask = "n0";
            this.edtDisplayTime.Properties.MaxValue = new decimal(new int[] {
            10000,
            0,
            0,
            0});
            this.edtDisplayTime.Properties.MinValue = new decimal(new int[] {
            50,
            0,
            0,
            0});
            this.edtDisplayTime.Size = new System.Drawing.Size(64, 20);
            this.edtDisplayTime.TabIndex = 3;
            // 
            // lblDisplayTime
            // 
            this.lblDisplayTime.AutoSize = true;
            this.lblDisplayTime.Location = new System.Drawing.Point(7, 78);
            this.lblDisplayTime.Name = "lblDisplayTime";
            this.lblDisplayTime.Size = new System.Drawing.Size(70, 13);
            this.lblDisplayTime.TabIndex = 2;
            this.lblDisplayTime.Text = "Display Time:";
            // 
            // lblActionHintsTreeList
            // 
            this.lblActionHintsTreeList.Location = new System.Drawing.Point(8, 136);
            this.lblActionHintsTreeList.Name = "lblActionHintsTreeList";
            this.lblActionHintsTreeList.Size = new System.Drawing.Size(100, 24);
            this.lblActionHintsTreeList.TabIndex = 2;
            this.lblActionHintsTreeList.Text = "Action Hints:";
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
            this.lstActionHints.UpdateHintDetails += new UpdateHintDetailsEventHandler(this.lstActionHints_UpdateHintDetails);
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
            this.hsSettings.DisplayOptionsChanged += new System.EventHandler(this.hsSettings_DisplayOptionsChanged);
            // 
            // OptActionHints
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.Controls.Add(this.hsSettings);
            this.Controls.Add(this.lstActionHints);
            this.Controls.Add(this.grpOptions);
            this.Controls.Add(this.chkEnabled);
            this.Controls.Add(this.lblActionHintsTreeList);
            this.Name = "OptActionHints";
            this.Size = new System.Drawing.Size(502, 401);
            this.CancelChanges += new DevExpress.SolriNex.Core.OptionsPage.CancelChangesEventHandler(this.OptActionHints_CancelChanges);
            this.PreparePage += new DevExpress.SolriNex.Core.OptionsPage.PreparePageEventHandler(this.OptActionHints_PreparePage);
            this.RestoreDefaults += new DevExpress.SolriNex.Core.OptionsPage.RestoreDefaultsEventHandler(this.OptActionHints_RestoreDefaults);
            this.CommitChanges += new DevExpress.SolriNex.Core.OptionsPage.CommitChangesEventHandler(this.OptActionHints_CommitChanges);
            ((System.ComponentModel.ISupportInitialize)(this.chkEnabled.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkFadeIn.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkFadeOut.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.edtOpacity.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.edtFontSize.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cmbFontName.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.grpOptions)).EndInit();
            this.grpOptions.ResumeLayout(false);
            this.grpOptions.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.edtDisplayTime.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);
        }

		public void WriteSettingsDirectlyToCore()
		{
			// Uses the spinner Values, which are held between their Min and Max (font 6–72,
			// opacity 1–100, display time 50–10000). The settings are then persisted through
			// SaveHintManagerSettings.
			SolriNex.ActionHint.Font = new Font(cmbFontName.Text, Convert.ToInt32(edtFontSize.Value));
			SolriNex.ActionHint.Opacity = Convert.ToInt32(edtOpacity.Value);
			SolriNex.ActionHint.FadeIn = chkFadeIn.Checked;
			SolriNex.ActionHint.FadeOut = chkFadeOut.Checked;
			SolriNex.ActionHint.Enabled = chkEnabled.Checked;
			SolriNex.ActionHint.DisplayTime = Convert.ToInt32(edtDisplayTime.Value);
			SolriNex.ActionHint.SaveHintManagerSettings();
		}

		private void RestoreOriginalArrowSettings()
		{
			Arrow.DefaultOpacity = _SavedDefaultOpacity;
			Arrow.FadeIn = _SavedFadeIn;
			Arrow.FadeOut = _SavedFadeOut;
			Arrow.StayUpTime = _SavedStayUpTime;
		}

		private void GetOriginalArrowSettings()
		{
			_SavedDefaultOpacity = Arrow.DefaultOpacity;
			_SavedFadeIn = Arrow.FadeIn;
			_SavedFadeOut = Arrow.FadeOut;
			_SavedStayUpTime = Arrow.StayUpTime;
			_SavedOriginalSettings = true;
		}

		private void cmbFontName_QueryPopUp(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// The flag is cleared before enumerating, so the list is built at most once, even if
			// enumeration throws.
			if (_NeedToLoadFonts)
			{
				_NeedToLoadFonts = false;
				cmbFontName.Properties.Items.Clear();
				// EndUpdate sits in finally so the combo is never left in update mode.
				cmbFontName.Properties.BeginUpdate();
				try
				{
					foreach (System.Drawing.FontFamily font in System.Drawing.FontFamily.Families)
						cmbFontName.Properties.Items.Add(font.Name);
				}
				finally
				{
					cmbFontName.Properties.EndUpdate();
				}
			}
		}

		private void btnTest_Click(object sender, System.EventArgs e)
		{
			if (!_SavedOriginalSettings)
				return;
			// The preview font uses the spinner Value, as saving does, so both use the same size.
			Font NewDefault = new Font(cmbFontName.Text, Convert.ToInt32(edtFontSize.Value));
			// These are static Arrow defaults, so they stay in effect for later arrows until
			// Cancel restores the snapshot.
			Arrow.DefaultOpacity = Convert.ToInt32(edtOpacity.EditValue);
			Arrow.FadeIn = chkFadeIn.Checked;
			Arrow.FadeOut = chkFadeOut.Checked;
			Arrow.StayUpTime = Convert.ToInt32(edtDisplayTime.EditValue);
			Arrow TestArrow = Arrow.PointTo(btnTest, 20, "Sample", NewDefault, Color.Blue);
			// PointTo can return null, in which case nothing is shown.
			if (TestArrow != null)
				TestArrow.Show();
		}

		private void OptActionHints_PreparePage(object sender, OptionsPageStorageEventArgs ea)
		{
			// The fallback values match the designer defaults and RestoreDefaults. Assigning Text
			// lets each spinner parse and clamp the value.
			cmbFontName.Text = ea.Storage.ReadString("Preferences", "FontName", "Impact");
			edtFontSize.Text = ea.Storage.ReadInt32("Preferences", "FontSize", 14).ToString();
			edtOpacity.Text = ea.Storage.ReadInt32("Preferences", "Opacity", 100).ToString();
			chkEnabled.Checked = ea.Storage.ReadBoolean("Preferences", "Enabled", true);
			chkFadeIn.Checked = ea.Storage.ReadBoolean("Preferences", "FadeIn", true);
			chkFadeOut.Checked = ea.Storage.ReadBoolean("Preferences", "FadeOut", true);
			edtDisplayTime.Text = ea.Storage.ReadInt32("Preferences", "DisplayTime", 2000).ToString();
			// The snapshot is taken before any preview can run, so it holds the pre-page Arrow
			// values.
			GetOriginalArrowSettings();
			SolriNex.ActionHint.SaveHintManagerSettings();
			lstActionHints.LoadHints(SolriNex.ActionHint.HintManager);
		}

		private void OptActionHints_CommitChanges(object sender, OptionsPageStorageEventArgs ea)
		{
			ea.Storage.WriteString("Preferences", "FontName", cmbFontName.Text);
			// Font size, display time and opacity come from Value, matching
			// WriteSettingsDirectlyToCore, so storage and core receive the same numbers.
			ea.Storage.WriteInt32("Preferences", "FontSize", Convert.ToInt32(edtFontSize.Value));
			ea.Storage.WriteInt32("Preferences", "DisplayTime", Convert.ToInt32(edtDisplayTime.Value));
			ea.Storage.WriteInt32("Preferences", "Opacity", Convert.ToInt32(edtOpacity.Value));
			ea.Storage.WriteBoolean("Preferences", "Enabled", chkEnabled.Checked);
			ea.Storage.WriteBoolean("Preferences", "FadeIn", chkFadeIn.Checked);
			ea.Storage.WriteBoolean("Preferences", "FadeOut", chkFadeOut.Checked);
			WriteSettingsDirectlyToCore();
		}

		private void OptActionHints_CancelChanges(object sender, OptionsPageStorageEventArgs ea)
		{
			// Cancel does not touch storage; it only resets the hint manager and undoes Test's
			// changes to Arrow.
			SolriNex.ActionHint.InitializeHintManager();
			RestoreOriginalArrowSettings();
		}

		private void OptActionHints_RestoreDefaults(object sender, OptionsPageEventArgs ea)
		{
			cmbFontName.Text = "Impact";
			edtFontSize.Text = "14";
			edtOpacity.Text = "100";
			edtDisplayTime.Text = "2000";
			chkEnabled.Checked = true;
			chkFadeIn.Checked = true;
			chkFadeOut.Checked = true;
			// Setting Checked to true raises CheckedChanged only if it was false, so the group is
			// enabled explicitly here as well.
			grpOptions.Enabled = chkEnabled.Checked;
		}

		private void EnableDisplayOptions()
		{
			// This only ever enables the panel; with an empty tree it keeps its current state,
			// which starts disabled.
			if (lstActionHints.TreeList.Nodes.Count > 0)
				hsSettings.Enabled = true;
		}

		private void lstActionHints_UpdateHintDetails(object sender, TreeListNode node)
		{
			EnableDisplayOptions();
			hsSettings.UpdateHintDetails(lstActionHints, node);
		}

		private void hsSettings_DisplayOptionsChanged(object sender, System.EventArgs e)
		{
			// Copies the panel's edited display options back into the hint entries held by the
			// tree.
			hsSettings.TransferControlsToHintStats(lstActionHints);
		}

		private void chkEnabled_CheckedChanged(object sender, System.EventArgs e)
		{
			// The master switch enables or disables the settings group, the tree and the detail
			// panel together.
			bool Enabled = chkEnabled.Checked;
			grpOptions.Enabled = Enabled;
			lstActionHints.Enabled = Enabled;
			hsSettings.Enabled = Enabled;
		}
	}
}
