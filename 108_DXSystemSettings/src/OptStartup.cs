/*
 * An options page for startup settings with four check boxes. PreparePage fills the boxes from the
 * page's storage, CommitChanges writes them back, and RestoreDefaults clears them. The
 * load-manually flag is read from and written to ZenmeRixPaths instead of that storage. Commit and
 * restore both apply the clipboard setting right away. While the always-re-register box is
 * checked, the next-startup box is kept checked and disabled.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using DevExpress.SolriNex.Core;
using System.Windows.Forms;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using DevExpress.SolriNex.Common;


namespace DX_SystemSettings
{
	/// <summary>
	/// Options page for the startup settings.
	/// </summary>
	[UserLevel(UserLevel.Expert)]
	public class OptStartup : DevExpress.SolriNex.Core.OptionsPage
	{
		private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkReregisterCommandsOnNextStartup;
		private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkAlwaysReregisterCommands;
		private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkLoadManually;
		private System.Windows.Forms.FolderBrowserDialog fbDialog;
		private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkDisableClipboardMonitoring;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public OptStartup()
		{
			InitializeComponent();
		}

		public static string GetCategory() 
		{
			return "Core";
		}
  
		public static string GetPageName()
		{
			return "Startup";
		}

		/// <summary>
		/// Access SolriNex user settings storage from your plug-in.
		/// </summary>
		public static DevExpress.SolriNex.Core.DecoupledStorage Storage
		{
			// Static, so other code can read the page's settings without an instance; it looks up
			// the same category and page-name pair that Category and PageName return.
			get{return DevExpress.SolriNex.Core.SolriNex.Options.GetStorage(OptStartup.GetCategory(), OptStartup.GetPageName());}
		}

		public override string Category
		{
			get{return OptStartup.GetCategory();}
		}

		public override string PageName
		{
			get{return OptStartup.GetPageName();}
		}

		protected override void Initialize()
		{
			base.Initialize ();
		}

		#region InitializeComponent
		private void InitializeComponent()
		{
			this.chkReregisterCommandsOnNextStartup = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.chkAlwaysReregisterCommands = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.chkLoadManually = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.fbDialog = new System.Windows.Forms.FolderBrowserDialog();
			this.chkDisableClipboardMonitoring = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			((System.ComponentModel.ISupportInitialize)(this.chkReregisterCommandsOnNextStartup.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkAlwaysReregisterCommands.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkLoadManually.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkDisableClipboardMonitoring.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			this.SuspendLayout();
			// 
			// chkReregisterCommandsOnNextStartup
			// 
			this.chkReregisterCommandsOnNextStartup.Location = new System.Drawing.Point(8, 3);
			this.chkReregisterCommandsOnNextStartup.Name = "chkReregisterCommandsOnNextStartup";
			this.chkReregisterCommandsOnNextStartup.Properties.Caption = "Re-register SolriNex commands with Visual Studio on next startup";
			this.chkReregisterCommandsOnNextStartup.Size = new System.Drawing.Size(472, 18);
			this.chkReregisterCommandsOnNextStartup.TabIndex = 0;
			// 
			// chkAlwaysReregisterCommands
			// 
			this.chkAlwaysReregisterCommands.Location = new System.Drawing.Point(8, 27);
			this.chkAlwaysReregisterCommands.Name = "chkAlwaysReregisterCommands";
			this.chkAlwaysReregisterCommands.Properties.Caption = "Always re-register SolriNex commands on startup";
			this.chkAlwaysReregisterCommands.Size = new System.Drawing.Size(360, 18);
			this.chkAlwaysReregisterCommands.TabIndex = 1;
			this.chkAlwaysReregisterCommands.CheckedChanged += new System.EventHandler(this.chkAlwaysReregisterCommands_CheckedChanged);
			// 
			// chkLoadManually
			// 
			this.chkLoadManually.Location = new System.Drawing.Point(8, 51);
			this.chkLoadManually.Name = "chkLoadManually";
			this.chkLoadManually.Properties.Caption = "Load manually";
			this.chkLoadManually.Size = new System.Drawing.Size(140, 18);
			this.chkLoadManually.TabIndex = 2;
			// 
			// chkDisableClipboardMonitoring
			// 
			this.chkDisableClipboardMonitoring.Location = new System.Drawing.Point(8, 75);
			this.chkDisableClipboardMonitoring.Name = "chkDisableClipboardMonitoring";
			this.chkDisableClipboardMonitoring.Properties.Caption = "Disable clipboard monitoring";
			this.chkDisableClipboardMonitoring.Size = new System.Drawing.Size(360, 18);
			this.chkDisableClipboardMonitoring.TabIndex = 3;
			// 
			// OptStartup
			// 
			this.Controls.Add(this.chkDisableClipboardMonitoring);
			this.Controls.Add(this.chkLoadManually);
			this.Controls.Add(this.chkAlwaysReregisterCommands);
			this.Controls.Add(this.chkReregisterCommandsOnNextStartup);
			this.Name = "OptStartup";
			this.Title = "SolriNex Startup";
			this.PreparePage += new DevExpress.SolriNex.Core.OptionsPage.PreparePageEventHandler(this.OptStartup_PreparePage);
			this.RestoreDefaults += new DevExpress.SolriNex.Core.OptionsPage.RestoreDefaultsEventHandler(this.OptStartup_RestoreDefaults);
			this.CommitChanges += new DevExpress.SolriNex.Core.OptionsPage.CommitChangesEventHandler(this.OptStartup_CommitChanges);
			((System.ComponentModel.ISupportInitialize)(this.chkReregisterCommandsOnNextStartup.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkAlwaysReregisterCommands.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkLoadManually.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkDisableClipboardMonitoring.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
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

		private void ToggleClipboardMonitoring()
		{
			// The check box means "disable", so its value is inverted: checked sets
			// MonitoringEnabled to false.
			ToggleClipboardMonitoring(!this.chkDisableClipboardMonitoring.Checked);
		}
		public static void ToggleClipboardMonitoring(bool value)
		{
			DevExpress.SolriNex.Core.SolriNex.Clipboard.MonitoringEnabled = value;
		}
		private void chkAlwaysReregisterCommands_CheckedChanged(object sender, System.EventArgs e)
		{
			ReregisterAlwaysCheckboxChanged ();
		}
		private void OptStartup_CommitChanges(object sender, DevExpress.SolriNex.Core.OptionsPageStorageEventArgs e)
		{
			// These section and key names must match the ones read in PreparePage, or the values
			// read back as the default false.
			e.Storage.WriteBoolean("Settings", "ResetCommands", this.chkReregisterCommandsOnNextStartup.Checked);
			e.Storage.WriteBoolean("Settings", "AlwaysResetCommands", this.chkAlwaysReregisterCommands.Checked);
			e.Storage.WriteBoolean("Settings", "DisableClipboardMonitoring", this.chkDisableClipboardMonitoring.Checked);
			// Applies the new clipboard state now rather than on the next startup.
			ToggleClipboardMonitoring();
			// Load-manually is kept by ZenmeRixPaths, not in this page's storage.
			ZenmeRixPaths.GetInstance().SetLoadManuallyValue(this.chkLoadManually.Checked);
		}

		private void OptStartup_PreparePage(object sender, DevExpress.SolriNex.Core.OptionsPageStorageEventArgs e)
		{
			this.chkReregisterCommandsOnNextStartup.Checked = e.Storage.ReadBoolean("Settings", "ResetCommands", false);
			this.chkAlwaysReregisterCommands.Checked = e.Storage.ReadBoolean("Settings", "AlwaysResetCommands", false);
			this.chkDisableClipboardMonitoring.Checked = e.Storage.ReadBoolean("Settings", "DisableClipboardMonitoring", false);
			this.chkLoadManually.Checked = ZenmeRixPaths.GetInstance().LoadManually;
			
			// Runs after the boxes are filled, so a stored AlwaysResetCommands of true shows the
			// next-startup box as checked and disabled.
			ReregisterAlwaysCheckboxChanged ();
		}

		private void OptStartup_RestoreDefaults(object sender, DevExpress.SolriNex.Core.OptionsPageEventArgs e)
		{
			// Clearing the always box first lets its CheckedChanged handler re-enable the
			// next-startup box.
			this.chkAlwaysReregisterCommands.Checked = false;
			this.chkReregisterCommandsOnNextStartup.Checked = false;
			this.chkLoadManually.Checked = false;
			this.chkDisableClipboardMonitoring.Checked = false;
			// With the box now cleared, monitoring is turned on at once, while storage is only
			// written on commit.
			ToggleClipboardMonitoring();
		}

		private void ReregisterAlwaysCheckboxChanged ()
		{
			// For example, checking the always box forces the next-startup box to true and locks
			// it; unchecking re-enables that box but leaves it checked.
			if (this.chkAlwaysReregisterCommands.Checked)
			{
				this.chkReregisterCommandsOnNextStartup.Checked = true;
				this.chkReregisterCommandsOnNextStartup.Enabled = false;
			}
			else
			{
				this.chkReregisterCommandsOnNextStartup.Enabled = true;
			}
		}
	}
}
