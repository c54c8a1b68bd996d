/*
 * Provides the options page where each Intelligent Paste extension gets its own maximum line
 * count. PreparePage loads the settings from storage into _Settings and lists their extension
 * entries. Selecting an entry shows its threshold, and editing the spin box writes straight into
 * that entry object. CommitChanges stores the whole _Settings object. The static Storage property
 * opens the same category and page storage, which is how the plug-in reads these values.
 */
namespace DX_SmartPasteEngine
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;
	using DevExpress.ZenmeRix.Controls.XtraEditors;
	using DevExpress.SolriNex.Core;
	using DevExpress.SolriNex.Diagnostics.General;

	[UserLevel(UserLevel.Expert)]
	public class OptSmartPasteSetup : OptionsPage
	{
		ListBoxControl lstExtensions;
		Label lblExtensions;
		Label lblMaxLines;
		SpinEdit spnMaxLines;
		private System.ComponentModel.Container components = null;

		private SmartPasteSetupSettings _Settings = new SmartPasteSetupSettings();

		public OptSmartPasteSetup()
		{
			InitializeComponent();
		}

		protected override void Initialize()
		{
			base.Initialize();
		}

		/// <summary>
		/// Together with GetPageName, this forms the key for Storage, so changing either separates
		/// the page from the data already saved.
		/// </summary>
		public static string GetCategory()
		{
			return @"Editor\Clipboard";
		}
			
		public static string GetPageName()
		{
			return "Intelligent Paste Setup";
		}
			
		public static UserLevel GetLevel()
		{
			return SolriNex.Options.GetLevel(typeof(OptSmartPasteSetup));
		}
			
		public static DecoupledStorage Storage
		{
			get { return SolriNex.Options.GetStorage(OptSmartPasteSetup.GetCategory(), OptSmartPasteSetup.GetPageName()); }
		}
			
		public override string Category
		{
			get { return GetCategory(); }
		}
			
		public override string PageName
		{
			get { return GetPageName(); }
		}

		private void InitializeComponent()
		{
			this.lstExtensions = new DevExpress.ZenmeRix.Controls.XtraEditors.ListBoxControl();
			this.lblExtensions = new System.Windows.Forms.Label();
			this.lblMaxLines = new System.Windows.Forms.Label();
			this.spnMaxLines = new DevExpress.ZenmeRix.Controls.XtraEditors.SpinEdit();
			((System.ComponentModel.ISupportInitialize)(this.lstExtensions)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.spnMaxLines.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			this.SuspendLayout();
			// 
			// lstExtensions
			// 
			this.lstExtensions.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left)));
			this.lstExtensions.ItemHeight = 15;
			this.lstExtensions.Location = new System.Drawing.Point(0, 28);
			this.lstExtensions.Name = "lstExtensions";
			this.lstExtensions.Size = new System.Drawing.Size(236, 452);
			this.lstExtensions.TabIndex = 1;
			this.lstExtensions.SelectedIndexChanged += new System.EventHandler(this.lstExtensions_SelectedIndexChanged);
			// 
			// lblExtensions
			// 
			this.lblExtensions.AutoSize = true;
			this.lblExtensions.Location = new System.Drawing.Point(0, 8);
			this.lblExtensions.Name = "lblExtensions";
			this.lblExtensions.Size = new System.Drawing.Size(139, 13);
			this.lblExtensions.TabIndex = 0;
			this.lblExtensions.Text = "Intelligent Paste Extensions:";
			// 
			// lblMaxLines
			// 
			this.lblMaxLines.AutoSize = true;
			this.lblMaxLines.Location = new System.Drawing.Point(244, 31);
			this.lblMaxLines.Name = "lblMaxLines";
			this.lblMaxLines.Size = new System.Drawing.Size(144, 13);
			this.lblMaxLines.TabIndex = 2;
			this.lblMaxLines.Text = "Maximum # of &lines to trigger:";
			// 
			// spnMaxLines
			// 
			this.spnMaxLines.EditValue = new decimal(new int[] {
		 0,
		 0,
		 0,
		 0});
			this.spnMaxLines.Location = new System.Drawing.Point(420, 29);
			this.spnMaxLines.Name = "spnMaxLines";
			this.spnMaxLines.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
		 new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton()});
			this.spnMaxLines.Properties.DisplayFormat.FormatString = "n0";
			this.spnMaxLines.Properties.DisplayFormat.FormatType = DevExpress.ZenmeRix.Controls.Utils.FormatType.Numeric;
			this.spnMaxLines.Properties.Mask.EditMask = "n0";
			this.spnMaxLines.Size = new System.Drawing.Size(75, 22);
			this.spnMaxLines.TabIndex = 3;
			this.spnMaxLines.EditValueChanged += new System.EventHandler(this.spnMaxLines_EditValueChanged);
			// 
			// OptSmartPasteSetup
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.spnMaxLines);
			this.Controls.Add(this.lblMaxLines);
			this.Controls.Add(this.lblExtensions);
			this.Controls.Add(this.lstExtensions);
			this.Name = "OptSmartPasteSetup";
			this.PreparePage += new DevExpress.SolriNex.Core.OptionsPage.PreparePageEventHandler(this.OptSmartPasteSetup_PreparePage);
			this.CommitChanges += new DevExpress.SolriNex.Core.OptionsPage.CommitChangesEventHandler(this.OptSmartPasteSetup_CommitChanges);
			((System.ComponentModel.ISupportInitialize)(this.lstExtensions)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.spnMaxLines.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null)
				components.Dispose();
			base.Dispose( disposing );
		}

		private void lstExtensions_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			UpdateControls();
		}

		private void OptSmartPasteSetup_CommitChanges(object sender, DevExpress.SolriNex.Core.OptionsPageStorageEventArgs e)
		{
			// Saves every entry, including thresholds edited since PreparePage, because the list
			// items are the same objects held in _Settings.
			_Settings.Store(e.Storage);
		}

		private void OptSmartPasteSetup_PreparePage(object sender, DevExpress.SolriNex.Core.OptionsPageStorageEventArgs e)
		{
			_Settings.Load(e.Storage);
			FillListBox();
		}

		void spnMaxLines_EditValueChanged(object sender, EventArgs e)
		{
			if (CurrentSettings == null)
				return;
			// The cast to int drops any fractional part of the decimal value.
			CurrentSettings.MaxLineThreshold = (int) spnMaxLines.Value;
		}

		void FillListBox()
		{
			ListBoxItemCollection Items = lstExtensions.Items;
			ExtensionSettings[] SettingsList = _Settings.Extensions;
			Items.BeginUpdate();
			try
			{
				Items.Clear();
				for(int i = 0; i < SettingsList.Length; i++)
				{
					Items.Add(SettingsList[i]);
				}
			}
			finally
			{
				Items.EndUpdate();
			}
			int SelectedIndex = _Settings.SelectedIndex;
			// Clamps a stored selection that is beyond the list, for example after extensions were
			// removed. An empty list yields -1.
			if (SelectedIndex >= SettingsList.Length)
				SelectedIndex = SettingsList.Length - 1;
			lstExtensions.SelectedIndex = SelectedIndex;
		}

		void UpdateControls()
		{
			// When no entry is selected, the threshold controls are disabled and the spin box
			// keeps its last value.
			bool SettingsAvailable = (CurrentSettings != null);
			if (SettingsAvailable)
				spnMaxLines.Value = CurrentSettings.MaxLineThreshold;
			lblMaxLines.Enabled = SettingsAvailable;
			spnMaxLines.Enabled = SettingsAvailable;
		}

		ExtensionSettings CurrentSettings
		{
			get { return lstExtensions.SelectedItem as ExtensionSettings; }
		}
	}
}
