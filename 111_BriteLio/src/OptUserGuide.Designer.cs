using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using DevExpress.SolriNex.Core;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using DevExpress.ZenmeRix.Controls.XtraEditors.Controls;
namespace BriteLio
{
	public class OptUserGuide : OptionsPage
	{
		private Container components = null;

		public OptUserGuide(IContainer container)
		{
			container.Add(this);
			InitializeComponent();
		}

		public OptUserGuide()
		{
			InitializeComponent();
		}

		public static string GetCategory() {
			return "Tool Windows";
		}
		public static string GetPageName() {
			return "User Guide";
		}

		public static DecoupledStorage Storage {
			get { return SolriNex.Options.GetStorage(GetCategory(), GetPageName()); }
		}
		public override string Category {
			get { return OptUserGuide.GetCategory(); }
		}
		public override string PageName {
			get { return OptUserGuide.GetPageName(); }
		}

		private void InitializeComponent()
		{
			this.chkShowEditorMenu = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.chkShowSectionLinks = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.chkShowHiddenMembers = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.chkShowInheritedMembers = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.chkShowMemberLinks = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.chkAdjustSplitter = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.lblDynamicDoc = new System.Windows.Forms.Label();
			this.chkAutomaticLayout = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.chkRightLayout = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.chkLeftLayout = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.lblContentsLayout = new System.Windows.Forms.Label();
			this.lblLayout = new System.Windows.Forms.Label();
			this.chkLandscape = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.chkPortrait = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.chkLogMessages = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			((System.ComponentModel.ISupportInitialize)(this.chkShowEditorMenu.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkShowSectionLinks.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkShowHiddenMembers.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkShowInheritedMembers.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkShowMemberLinks.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkAdjustSplitter.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkAutomaticLayout.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkRightLayout.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkLeftLayout.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkLandscape.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkPortrait.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkLogMessages.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			this.SuspendLayout();
			// 
			// chkShowEditorMenu
			// 
			this.chkShowEditorMenu.Location = new System.Drawing.Point(20, 212);
			this.chkShowEditorMenu.Name = "chkShowEditorMenu";
			this.chkShowEditorMenu.Properties.Caption = "Show page editing items in tutorial context menu.";
			this.chkShowEditorMenu.Size = new System.Drawing.Size(368, 19);
			this.chkShowEditorMenu.TabIndex = 12;
		
			// 
			// chkShowSectionLinks
			// 
			this.chkShowSectionLinks.Location = new System.Drawing.Point(276, 360);
			this.chkShowSectionLinks.Name = "chkShowSectionLinks";
			this.chkShowSectionLinks.Properties.Caption = "Show links to Member Sections";
			this.chkShowSectionLinks.Size = new System.Drawing.Size(260, 19);
			this.chkShowSectionLinks.TabIndex = 14;
			this.chkShowSectionLinks.Visible = false;
			// 
			// chkShowHiddenMembers
			// 
			this.chkShowHiddenMembers.Location = new System.Drawing.Point(20, 156);
			this.chkShowHiddenMembers.Name = "chkShowHiddenMembers";
			this.chkShowHiddenMembers.Properties.Caption = "Show hidden members";
			this.chkShowHiddenMembers.Size = new System.Drawing.Size(212, 19);
			this.chkShowHiddenMembers.TabIndex = 10;
			// 
			// chkShowInheritedMembers
			// 
			this.chkShowInheritedMembers.Location = new System.Drawing.Point(20, 132);
			this.chkShowInheritedMembers.Name = "chkShowInheritedMembers";
			this.chkShowInheritedMembers.Properties.Caption = "Show inherited members";
			this.chkShowInheritedMembers.Size = new System.Drawing.Size(212, 19);
			this.chkShowInheritedMembers.TabIndex = 9;
			// 
			// chkShowMemberLinks
			// 
			this.chkShowMemberLinks.Location = new System.Drawing.Point(276, 388);
			this.chkShowMemberLinks.Name = "chkShowMemberLinks";
			this.chkShowMemberLinks.Properties.Caption = "Show links to Members";
			this.chkShowMemberLinks.Size = new System.Drawing.Size(212, 19);
			this.chkShowMemberLinks.TabIndex = 15;
			this.chkShowMemberLinks.Visible = false;
			// 
			// chkAdjustSplitter
			// 
			this.chkAdjustSplitter.Location = new System.Drawing.Point(148, 80);
			this.chkAdjustSplitter.Name = "chkAdjustSplitter";
			this.chkAdjustSplitter.Properties.Caption = "Automatically adjust splitter as topics collapse and expand.";
			this.chkAdjustSplitter.Size = new System.Drawing.Size(424, 19);
			this.chkAdjustSplitter.TabIndex = 7;
			// 
			// lblDynamicDoc
			// 
			this.lblDynamicDoc.Location = new System.Drawing.Point(8, 112);
			this.lblDynamicDoc.Name = "lblDynamicDoc";
			this.lblDynamicDoc.Size = new System.Drawing.Size(204, 16);
			this.lblDynamicDoc.TabIndex = 8;
			this.lblDynamicDoc.Text = "Dynamic Documentation:";
			// 
			// chkAutomaticLayout
			// 
			this.chkAutomaticLayout.Location = new System.Drawing.Point(20, 32);
			this.chkAutomaticLayout.Name = "chkAutomaticLayout";
			this.chkAutomaticLayout.Properties.Caption = "Automatic";
			this.chkAutomaticLayout.Properties.RadioGroupIndex = 1;
			this.chkAutomaticLayout.Properties.CheckStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Standard;
			this.chkAutomaticLayout.Size = new System.Drawing.Size(104, 19);
			this.chkAutomaticLayout.TabIndex = 1;
			this.chkAutomaticLayout.Properties.CheckedChanged += new System.EventHandler(chkAutomaticLayout_Properties_CheckedChanged);
			// 
			// chkRightLayout
			// 
			this.chkRightLayout.EditValue = true;
			this.chkRightLayout.Location = new System.Drawing.Point(160, 32);
			this.chkRightLayout.Name = "chkRightLayout";
			this.chkRightLayout.Properties.Caption = "On the Right";
			this.chkRightLayout.Properties.RadioGroupIndex = 0;
			this.chkRightLayout.Properties.CheckStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Standard;
			this.chkRightLayout.Size = new System.Drawing.Size(140, 19);
			this.chkRightLayout.TabIndex = 5;
			// 
			// chkLeftLayout
			// 
			this.chkLeftLayout.Location = new System.Drawing.Point(160, 56);
			this.chkLeftLayout.Name = "chkLeftLayout";
			this.chkLeftLayout.Properties.Caption = "On the Left";
			this.chkLeftLayout.Properties.RadioGroupIndex = 0;
			this.chkLeftLayout.Properties.CheckStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Standard;
			this.chkLeftLayout.Size = new System.Drawing.Size(124, 19);
			this.chkLeftLayout.TabIndex = 6;
			this.chkLeftLayout.TabStop = false;
			// 
			// lblContentsLayout
			// 
			this.lblContentsLayout.Location = new System.Drawing.Point(148, 12);
			this.lblContentsLayout.Name = "lblContentsLayout";
			this.lblContentsLayout.Size = new System.Drawing.Size(136, 16);
			this.lblContentsLayout.TabIndex = 4;
			this.lblContentsLayout.Text = "Place Topic Tree:";
			// 
			// lblLayout
			// 
			this.lblLayout.Location = new System.Drawing.Point(8, 12);
			this.lblLayout.Name = "lblLayout";
			this.lblLayout.Size = new System.Drawing.Size(64, 16);
			this.lblLayout.TabIndex = 0;
			this.lblLayout.Text = "Layout:";
			// 
			// chkLandscape
			// 
			this.chkLandscape.Location = new System.Drawing.Point(20, 56);
			this.chkLandscape.Name = "chkLandscape";
			this.chkLandscape.Properties.Caption = "Landscape";
			this.chkLandscape.Properties.RadioGroupIndex = 1;
			this.chkLandscape.Properties.CheckStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Standard;
			this.chkLandscape.Size = new System.Drawing.Size(104, 19);
			this.chkLandscape.TabIndex = 2;
			this.chkLandscape.TabStop = false;
			this.chkLandscape.Properties.CheckedChanged += new System.EventHandler(chkLandscape_Properties_CheckedChanged);
			this.chkLandscape.CheckedChanged += new System.EventHandler(this.chkLandscape_CheckedChanged);
			// 
			// chkPortrait
			// 
			this.chkPortrait.EditValue = true;
			this.chkPortrait.Location = new System.Drawing.Point(20, 80);
			this.chkPortrait.Name = "chkPortrait";
			this.chkPortrait.Properties.Caption = "Portrait";
			this.chkPortrait.Properties.RadioGroupIndex = 1;
			this.chkPortrait.Properties.CheckStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Standard;
			this.chkPortrait.Size = new System.Drawing.Size(104, 19);
			this.chkPortrait.TabIndex = 3;
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 192);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(204, 16);
			this.label1.TabIndex = 11;
			this.label1.Text = "Advanced:";
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(244, 336);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(204, 16);
			this.label2.TabIndex = 13;
			this.label2.Text = "Hidden Options:";
			this.label2.Visible = false;
			// 
			// chkLogMessages
			// 
			this.chkLogMessages.Location = new System.Drawing.Point(20, 236);
			this.chkLogMessages.Name = "chkLogMessages";
			this.chkLogMessages.Properties.Caption = "Enable messages logging.";
			this.chkLogMessages.Size = new System.Drawing.Size(368, 19);
			this.chkLogMessages.TabIndex = 16;
			// 
			// OptUserGuide
			// 
			this.Controls.Add(this.chkLogMessages);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.chkLandscape);
			this.Controls.Add(this.chkPortrait);
			this.Controls.Add(this.lblLayout);
			this.Controls.Add(this.lblContentsLayout);
			this.Controls.Add(this.chkLeftLayout);
			this.Controls.Add(this.chkRightLayout);
			this.Controls.Add(this.chkAutomaticLayout);
			this.Controls.Add(this.lblDynamicDoc);
			this.Controls.Add(this.chkAdjustSplitter);
			this.Controls.Add(this.chkShowEditorMenu);
			this.Controls.Add(this.chkShowMemberLinks);
			this.Controls.Add(this.chkShowInheritedMembers);
			this.Controls.Add(this.chkShowHiddenMembers);
			this.Controls.Add(this.chkShowSectionLinks);
			this.Name = "OptUserGuide";
			this.RestoreDefaults += new DevExpress.SolriNex.Core.OptionsPage.RestoreDefaultsEventHandler(this.OptUserGuide_RestoreDefaults);
			this.PreparePage += new DevExpress.SolriNex.Core.OptionsPage.PreparePageEventHandler(this.OptUserGuide_PreparePage);
			this.CommitChanges += new DevExpress.SolriNex.Core.OptionsPage.CommitChangesEventHandler(this.OptUserGuide_CommitChanges);
			((System.ComponentModel.ISupportInitialize)(this.chkShowEditorMenu.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkShowSectionLinks.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkShowHiddenMembers.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkShowInheritedMembers.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkShowMemberLinks.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkAdjustSplitter.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkAutomaticLayout.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkRightLayout.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkLeftLayout.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkLandscape.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkPortrait.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkLogMessages.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
			this.ResumeLayout(false);

		}

		#region Clean up any resources being used.
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null) {
        components.Dispose();
      }
			base.Dispose(disposing);
		}
		#endregion

		private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkShowEditorMenu;
		private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkAutomaticLayout;
		private System.Windows.Forms.Label lblDynamicDoc;
		private System.Windows.Forms.Label lblContentsLayout;
		private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkAdjustSplitter;
		private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkRightLayout;
		private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkShowSectionLinks;
		private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkShowHiddenMembers;
		private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkShowInheritedMembers;
		private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkShowMemberLinks;
		private System.Windows.Forms.Label lblLayout;
		private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkLandscape;
		private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkPortrait;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
    private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkLeftLayout;
    private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkLogMessages;

		private UserGuideSettings _Settings;
		private UserGuideSettings Settings {
		  get {
        if (_Settings == null)
          _Settings = new UserGuideSettings();
				return _Settings;
			}
		}

		private void UpdateSettings() {
			Settings.ShowEditMenus = chkShowEditorMenu.Checked;
			Settings.AdjustSplitter = chkAdjustSplitter.Checked;
			Settings.AutomaticLayout = chkAutomaticLayout.Checked;
			Settings.PortraitLayout = chkPortrait.Checked;
			Settings.LandscapeLayout = chkLandscape.Checked;
			Settings.RightLayout = chkRightLayout.Checked;
			Settings.LeftLayout = chkLeftLayout.Checked;
			Settings.ShowSectionLinks = chkShowSectionLinks.Checked;
			Settings.ShowMemberLinks = chkShowMemberLinks.Checked;
			Settings.ShowInheritedMembers = chkShowInheritedMembers.Checked;
			Settings.ShowHiddenMembers = chkShowHiddenMembers.Checked;
			Settings.LogMessages = chkLogMessages.Checked;
		}

		private void UpdateControls() {
			chkShowEditorMenu.Checked = Settings.ShowEditMenus;
			chkAdjustSplitter.Checked = Settings.AdjustSplitter;
			chkAutomaticLayout.Checked = Settings.AutomaticLayout;
			chkPortrait.Checked = Settings.PortraitLayout;
			chkLandscape.Checked = Settings.LandscapeLayout;
			chkRightLayout.Checked = Settings.RightLayout;
			chkLeftLayout.Checked = Settings.LeftLayout;
			chkShowSectionLinks.Checked = Settings.ShowSectionLinks;
			chkShowMemberLinks.Checked = Settings.ShowMemberLinks;
			chkShowInheritedMembers.Checked = Settings.ShowInheritedMembers;
			chkShowHiddenMembers.Checked = Settings.ShowHiddenMembers;
			chkLogMessages.Checked = Settings.LogMessages;
		}
 
		private void OptUserGuide_PreparePage(object sender, OptionsPageStorageEventArgs ea) {
			using (DecoupledStorage storage = ea.Storage)
				Settings.LoadFrom(storage);
			UpdateControls();
			RefreshStates();
		}
		private void OptUserGuide_CommitChanges(object sender, OptionsPageStorageEventArgs ea) {
			UpdateSettings();
			using (DecoupledStorage storage = ea.Storage)
				Settings.SaveTo(storage);
		}
		private void OptUserGuide_RestoreDefaults(object sender, OptionsPageEventArgs ea) {
			Settings.ResetToDefaults();
			UpdateControls();
		}

		private void RefreshStates() {
			bool RightEnabled = chkAutomaticLayout.Checked || (!chkAutomaticLayout.Checked && chkLandscape.Checked);
			chkRightLayout.Enabled = RightEnabled;
			chkLeftLayout.Enabled = RightEnabled;
			chkAdjustSplitter.Enabled = !chkLandscape.Checked;
		}

		private void chkAutomaticLayout_Properties_CheckedChanged(object sender, EventArgs e)
		{
			RefreshStates();
		}

		private void chkLandscape_CheckedChanged(object sender, EventArgs e)
		{
			RefreshStates();
		}

		private void chkLandscape_Properties_CheckedChanged(object sender, EventArgs e)
		{
			RefreshStates();
		}

	}
}
