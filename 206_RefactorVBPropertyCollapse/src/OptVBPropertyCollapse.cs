/*
 * Shows two check boxes for the Visual Basic property collapse settings and moves their values to
 * and from VBPropertyCollapseOptions. The page events are wired inside InitializeComponent.
 * PreparePage loads the options from the event's storage into the boxes, and CommitChanges builds
 * options from the boxes and saves them. RestoreDefaults only shows the default values on the
 * page, and nothing is saved until a commit.
 */
using System;
using DevExpress.SolriNex.Core;

namespace Refactor_VBPropertyCollapse
{
	/// <summary>
	/// Options page of the Visual Basic property collapse: whether it is on, and whether pairs fold and unfold by
	/// themselves.
	/// </summary>
	public class OptVBPropertyCollapse : OptionsPage
	{
		private System.ComponentModel.Container components = null;
		private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkEnable;
		private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkUseAutoCollapse;

		public OptVBPropertyCollapse()
		{
			InitializeComponent();
		}

		public static string GetCategory() { return @"Editor\Refactoring"; }
		public static string GetPageName() { return "VB Property Collapse"; }

		/// <summary>
		/// Each read calls GetStorage again, so the caller disposes what it gets.
		/// </summary>
		public static DecoupledStorage Storage { get { return SolriNex.Options.GetStorage(GetCategory(), GetPageName()); } }
		public override string Category { get { return GetCategory(); } }
		public override string PageName { get { return GetPageName(); } }

		/// <summary>
		/// Properties are set between BeginInit and EndInit while layout is suspended. The second
		/// box sits at x 24, indented under the first at x 8, to show it as a sub-option.
		/// </summary>
		private void InitializeComponent()
		{
			this.chkEnable = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.chkUseAutoCollapse = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			((System.ComponentModel.ISupportInitialize)(this.chkEnable.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkUseAutoCollapse.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			this.SuspendLayout();
			this.chkEnable.Location = new System.Drawing.Point(8, 8);
			this.chkEnable.Name = "chkEnable";
			this.chkEnable.Properties.Caption = "Collapse each field with the simple property after it";
			this.chkEnable.Size = new System.Drawing.Size(472, 19);
			this.chkEnable.TabIndex = 0;
			this.chkUseAutoCollapse.Location = new System.Drawing.Point(24, 32);
			this.chkUseAutoCollapse.Name = "chkUseAutoCollapse";
			this.chkUseAutoCollapse.Properties.Caption = "Expand a pair when the caret enters it, collapse it when the caret leaves";
			this.chkUseAutoCollapse.Size = new System.Drawing.Size(456, 19);
			this.chkUseAutoCollapse.TabIndex = 1;
			this.Controls.Add(this.chkUseAutoCollapse);
			this.Controls.Add(this.chkEnable);
			this.Name = "OptVBPropertyCollapse";
			this.RestoreDefaults += new DevExpress.SolriNex.Core.OptionsPage.RestoreDefaultsEventHandler(this.OptVBPropertyCollapse_RestoreDefaults);
			this.PreparePage += new DevExpress.SolriNex.Core.OptionsPage.PreparePageEventHandler(this.OptVBPropertyCollapse_PreparePage);
			this.CommitChanges += new DevExpress.SolriNex.Core.OptionsPage.CommitChangesEventHandler(this.OptVBPropertyCollapse_CommitChanges);
			((System.ComponentModel.ISupportInitialize)(this.chkEnable.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkUseAutoCollapse.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
			this.ResumeLayout(false);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}

		public static VBPropertyCollapseOptions LoadOptions()
		{
			// The storage is disposed as soon as the options are read.
			using (DecoupledStorage storage = Storage)
				return VBPropertyCollapseOptions.LoadFrom(storage);
		}

		private void TransferOptionsToUI(VBPropertyCollapseOptions options)
		{
			chkEnable.Checked = options.Enable;
			chkUseAutoCollapse.Checked = options.UseAutoCollapse;
		}

		private void OptVBPropertyCollapse_PreparePage(object sender, OptionsPageStorageEventArgs ea)
		{
			TransferOptionsToUI(VBPropertyCollapseOptions.LoadFrom(ea.Storage));
		}

		private void OptVBPropertyCollapse_CommitChanges(object sender, OptionsPageStorageEventArgs ea)
		{
			// The object is built only from the two check boxes, so the saved values are exactly
			// what the page shows.
			VBPropertyCollapseOptions options = new VBPropertyCollapseOptions();
			options.Enable = chkEnable.Checked;
			options.UseAutoCollapse = chkUseAutoCollapse.Checked;
			options.Save(ea.Storage);
		}

		private void OptVBPropertyCollapse_RestoreDefaults(object sender, OptionsPageEventArgs ea)
		{
			TransferOptionsToUI(VBPropertyCollapseOptions.Default);
		}
	}
}
