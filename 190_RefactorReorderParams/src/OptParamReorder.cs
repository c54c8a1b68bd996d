/*
 * Builds an options page with three check boxes and keeps their checked states in a storage named
 * by the page's category and page name. InitializeComponent creates the boxes from the class's
 * resources and subscribes the page's own handlers to its events. On PreparePage the boxes are
 * loaded from storage. On CommitChanges they are written back. On RestoreDefaults they are reset
 * to the same values LoadOptions uses when a key is missing.
 */
namespace Refactor_ReorderParams {
    using System;
    using System.Drawing;
    using System.ComponentModel;
    using System.Windows.Forms;

    using DevExpress.SolriNex.Core;
    using DevExpress.ZenmeRix.Controls.XtraEditors;

    public class OptParamReorder : OptionsPage {
        private CheckEdit chkLeaveChanges;
        private CheckEdit chkUseAnimation;
        private CheckEdit chkUseCodeHint;
        private Container components;
        
        public OptParamReorder() {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
        }
        protected override void Initialize() {
            base.Initialize();
        }
        public static string GetCategory() {
            return @"Editor\Refactoring";
        }
        public static string GetPageName() {
            return "Reorder Parameters";
        }
        /// <summary>
        /// Uses the same category and page name the page reports, so code elsewhere can read the
        /// saved flags without an instance of the page.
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
        	    return GetPageName() ;
        	}
        }
        private void InitializeComponent()
		{
		System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof (OptParamReorder));
		this.chkLeaveChanges = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
		this.chkUseAnimation = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
		this.chkUseCodeHint = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
		((System.ComponentModel.ISupportInitialize)(this.chkLeaveChanges.Properties)).BeginInit();
		((System.ComponentModel.ISupportInitialize)(this.chkUseAnimation.Properties)).BeginInit();
		((System.ComponentModel.ISupportInitialize)(this.chkUseCodeHint.Properties)).BeginInit();
		((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
		this.SuspendLayout();
		// 
		// chkLeaveChanges
		// 
		this.chkLeaveChanges.AccessibleDescription = resources.GetString("chkLeaveChanges.AccessibleDescription");
		this.chkLeaveChanges.AccessibleName = resources.GetString("chkLeaveChanges.AccessibleName");
		this.chkLeaveChanges.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("chkLeaveChanges.Anchor")));
		this.chkLeaveChanges.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("chkLeaveChanges.BackgroundImage")));
		this.chkLeaveChanges.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("chkLeaveChanges.Dock")));
		this.chkLeaveChanges.EditValue = resources.GetObject("chkLeaveChanges.EditValue");
		this.chkLeaveChanges.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("chkLeaveChanges.ImeMode")));
		this.chkLeaveChanges.Location = ((System.Drawing.Point)(resources.GetObject("chkLeaveChanges.Location")));
		this.chkLeaveChanges.Name = "chkLeaveChanges";
		this.chkLeaveChanges.Properties.Caption = resources.GetString("chkLeaveChanges.Properties.Caption");
		this.chkLeaveChanges.Properties.NullText = resources.GetString("chkLeaveChanges.Properties.NullText");
		this.chkLeaveChanges.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("chkLeaveChanges.RightToLeft")));
		this.chkLeaveChanges.Size = ((System.Drawing.Size)(resources.GetObject("chkLeaveChanges.Size")));
		this.chkLeaveChanges.TabIndex = ((int)(resources.GetObject("chkLeaveChanges.TabIndex")));
		this.chkLeaveChanges.Visible = ((bool)(resources.GetObject("chkLeaveChanges.Visible")));
		// 
		// chkUseAnimation
		// 
		this.chkUseAnimation.AccessibleDescription = resources.GetString("chkUseAnimation.AccessibleDescription");
		this.chkUseAnimation.AccessibleName = resources.GetString("chkUseAnimation.AccessibleName");
		this.chkUseAnimation.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("chkUseAnimation.Anchor")));
		this.chkUseAnimation.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("chkUseAnimation.BackgroundImage")));
		this.chkUseAnimation.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("chkUseAnimation.Dock")));
		this.chkUseAnimation.EditValue = resources.GetObject("chkUseAnimation.EditValue");
		this.chkUseAnimation.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("chkUseAnimation.ImeMode")));
		this.chkUseAnimation.Location = ((System.Drawing.Point)(resources.GetObject("chkUseAnimation.Location")));
		this.chkUseAnimation.Name = "chkUseAnimation";
		this.chkUseAnimation.Properties.Caption = resources.GetString("chkUseAnimation.Properties.Caption");
		this.chkUseAnimation.Properties.NullText = resources.GetString("chkUseAnimation.Properties.NullText");
		this.chkUseAnimation.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("chkUseAnimation.RightToLeft")));
		this.chkUseAnimation.Size = ((System.Drawing.Size)(resources.GetObject("chkUseAnimation.Size")));
		this.chkUseAnimation.TabIndex = ((int)(resources.GetObject("chkUseAnimation.TabIndex")));
		this.chkUseAnimation.Visible = ((bool)(resources.GetObject("chkUseAnimation.Visible")));
		// 
		// chkUseCodeHint
		// 
		this.chkUseCodeHint.AccessibleDescription = resources.GetString("chkUseCodeHint.AccessibleDescription");
		this.chkUseCodeHint.AccessibleName = resources.GetString("chkUseCodeHint.AccessibleName");
		this.chkUseCodeHint.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("chkUseCodeHint.Anchor")));
		this.chkUseCodeHint.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("chkUseCodeHint.BackgroundImage")));
		this.chkUseCodeHint.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("chkUseCodeHint.Dock")));
		this.chkUseCodeHint.EditValue = resources.GetObject("chkUseCodeHint.EditValue");
		this.chkUseCodeHint.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("chkUseCodeHint.ImeMode")));
		this.chkUseCodeHint.Location = ((System.Drawing.Point)(resources.GetObject("chkUseCodeHint.Location")));
		this.chkUseCodeHint.Name = "chkUseCodeHint";
		this.chkUseCodeHint.Properties.Caption = resources.GetString("chkUseCodeHint.Properties.Caption");
		this.chkUseCodeHint.Properties.NullText = resources.GetString("chkUseCodeHint.Properties.NullText");
		this.chkUseCodeHint.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("chkUseCodeHint.RightToLeft")));
		this.chkUseCodeHint.Size = ((System.Drawing.Size)(resources.GetObject("chkUseCodeHint.Size")));
		this.chkUseCodeHint.TabIndex = ((int)(resources.GetObject("chkUseCodeHint.TabIndex")));
		this.chkUseCodeHint.Visible = ((bool)(resources.GetObject("chkUseCodeHint.Visible")));
		// 
		// OptParamReorder
		// 
		this.AccessibleDescription = resources.GetString("$this.AccessibleDescription");
		this.AccessibleName = resources.GetString("$this.AccessibleName");
		this.AutoScroll = ((bool)(resources.GetObject("$this.AutoScroll")));
		this.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMargin")));
		this.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMinSize")));
		this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
		this.Controls.Add(this.chkUseCodeHint);
		this.Controls.Add(this.chkUseAnimation);
		this.Controls.Add(this.chkLeaveChanges);
		this.Enabled = ((bool)(resources.GetObject("$this.Enabled")));
		this.Font = ((System.Drawing.Font)(resources.GetObject("$this.Font")));
		this.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("$this.ImeMode")));
		this.Location = ((System.Drawing.Point)(resources.GetObject("$this.Location")));
		this.Name = "OptParamReorder";
		this.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("$this.RightToLeft")));
		this.Size = ((System.Drawing.Size)(resources.GetObject("$this.Size")));
		this.RestoreDefaults += new DevExpress.SolriNex.Core.OptionsPage.RestoreDefaultsEventHandler(this.OptParamReorder_RestoreDefaults);
		this.PreparePage += new DevExpress.SolriNex.Core.OptionsPage.PreparePageEventHandler(this.OptParamReorder_PreparePage);
		this.CommitChanges += new DevExpress.SolriNex.Core.OptionsPage.CommitChangesEventHandler(this.OptParamReorder_CommitChanges);
		((System.ComponentModel.ISupportInitialize)(this.chkLeaveChanges.Properties)).EndInit();
		((System.ComponentModel.ISupportInitialize)(this.chkUseAnimation.Properties)).EndInit();
		((System.ComponentModel.ISupportInitialize)(this.chkUseCodeHint.Properties)).EndInit();
		((System.ComponentModel.ISupportInitialize)(this)).EndInit();
		this.ResumeLayout(false);

		}
		protected override void Dispose(bool disposing)
		{
		if (disposing)
		{
		if (components != null)
		{
		components.Dispose();
		}
		}
		base.Dispose(disposing);
		}
		/// <summary>
		/// Writes the three flags under the "Flags" section. The using block disposes the storage
		/// it was given, so the caller must not use it after this returns.
		/// </summary>
		private void SaveOptions(DecoupledStorage storage)
		{
		using (storage)
		{
		storage.WriteBoolean("Flags", "LeaveChanges", chkLeaveChanges.Checked);
		storage.WriteBoolean("Flags", "UseAnimation", chkUseAnimation.Checked);
		storage.WriteBoolean("Flags", "UseCodeHint", chkUseCodeHint.Checked);
		}
		}
		/// <summary>
		/// The fallbacks false, true and true apply when a key is missing. They must stay in step
		/// with RestoreDefaults.
		/// </summary>
		private void LoadOptions(DecoupledStorage storage)
		{
		using (storage)
		{
		chkLeaveChanges.Checked = storage.ReadBoolean("Flags", "LeaveChanges", false);
		chkUseAnimation.Checked = storage.ReadBoolean("Flags", "UseAnimation", true);
		chkUseCodeHint.Checked = storage.ReadBoolean("Flags", "UseCodeHint", true);
		}
		}
		private void OptParamReorder_CommitChanges(object sender, OptionsPageStorageEventArgs ea)
		{
		SaveOptions(ea.Storage);
		}
		private void OptParamReorder_PreparePage(object sender, OptionsPageStorageEventArgs ea)
		{
		LoadOptions(ea.Storage);
		}
		/// <summary>
		/// Only the check boxes change here. Nothing reaches storage until CommitChanges runs.
		/// </summary>
		private void OptParamReorder_RestoreDefaults(object sender, OptionsPageEventArgs ea)
		{
		chkLeaveChanges.Checked = false;
		chkUseAnimation.Checked = true;
		chkUseCodeHint.Checked = true;
		}
	}
}
