/*
 * Shows an options page with one check box that turns the early-experience (beta) refactorings on
 * or off, above a warning panel whose link opens a support page. The host raises PreparePage,
 * CommitChanges and RestoreDefaults, which InitializeComponent wires to handlers. On prepare,
 * EarlyExperienceOptions is loaded from the page storage and its Enabled value is copied into the
 * check box. On commit, the check box is read back into EarlyExperienceOptions.Enabled and then
 * saved. Restoring defaults only changes the check box, so storage keeps its old value until the
 * page is committed.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.SolriNex.Core;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using DevExpress.Refactor.Core;
namespace Refactor_Engine
{
	public class OptEarlyExperience : OptionsPage
	{
		private System.Windows.Forms.Panel pnlWarning;
		private System.Windows.Forms.LinkLabel lnkSupportCenter;
		private System.Windows.Forms.Label lblWarning2;
		private System.Windows.Forms.PictureBox pbxWarning;
		private System.ComponentModel.Container components = null;
		private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkEarlyExperience;

		public OptEarlyExperience()
    {
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

    protected override void Initialize()
    {
      base.Initialize();
    }

    public static string GetCategory()
    {
      return @"Editor\Refactoring";
    }

    public static string GetPageName()
    {
      return @"Early Experience";
    }

    /// <summary>
    /// Each read asks SolriNex.Options for the storage keyed by this page's category and name, the
    /// same key the instance Category and PageName overrides report.
    /// </summary>
    public static DecoupledStorage Storage
    {
      get { return SolriNex.Options.GetStorage(OptEarlyExperience.GetCategory(), OptEarlyExperience.GetPageName()); }
    }

    public override string Category
    {
      get
      {
        return OptEarlyExperience.GetCategory();
      }
    }

    public override string PageName
    {
      get
      {
        return OptEarlyExperience.GetPageName();
      }
    }

    #region Preset OptionsPage Subroutines
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OptEarlyExperience));
      this.pnlWarning = new System.Windows.Forms.Panel();
      this.lnkSupportCenter = new System.Windows.Forms.LinkLabel();
      this.lblWarning2 = new System.Windows.Forms.Label();
      this.pbxWarning = new System.Windows.Forms.PictureBox();
      this.chkEarlyExperience = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
      this.pnlWarning.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.pbxWarning)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.chkEarlyExperience.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
      this.SuspendLayout();
      // 
      // pnlWarning
      // 
      this.pnlWarning.AutoScroll = true;
      this.pnlWarning.BackColor = System.Drawing.SystemColors.InactiveBorder;
      this.pnlWarning.Controls.Add(this.lnkSupportCenter);
      this.pnlWarning.Controls.Add(this.lblWarning2);
      this.pnlWarning.Controls.Add(this.pbxWarning);
      this.pnlWarning.Location = new System.Drawing.Point(32, 32);
      this.pnlWarning.Name = "pnlWarning";
      this.pnlWarning.Size = new System.Drawing.Size(272, 32);
      this.pnlWarning.TabIndex = 4;
      // 
      // lnkSupportCenter
      // 
      this.lnkSupportCenter.AutoSize = true;
      this.lnkSupportCenter.LinkColor = System.Drawing.Color.FromArgb(((System.Byte)(66)), ((System.Byte)(98)), ((System.Byte)(225)));
      this.lnkSupportCenter.Location = new System.Drawing.Point(184, 8);
      this.lnkSupportCenter.Name = "lnkSupportCenter";
      this.lnkSupportCenter.Size = new System.Drawing.Size(78, 13);
      this.lnkSupportCenter.TabIndex = 3;
      this.lnkSupportCenter.TabStop = true;
      this.lnkSupportCenter.Text = "Support Center";
      this.lnkSupportCenter.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkSupportCenter_LinkClicked);
      // 
      // lblWarning2
      // 
      this.lblWarning2.AutoSize = true;
      this.lblWarning2.ForeColor = System.Drawing.SystemColors.ControlText;
      this.lblWarning2.Location = new System.Drawing.Point(32, 8);
      this.lblWarning2.Name = "lblWarning2";
      this.lblWarning2.Size = new System.Drawing.Size(136, 13);
      this.lblWarning2.TabIndex = 2;
      this.lblWarning2.Text = "Please report any issues to:";
      // 
      // pbxWarning
      // 
      this.pbxWarning.Image = (System.Drawing.Image)(resources.GetObject("pbxWarning.Image"));
      this.pbxWarning.Location = new System.Drawing.Point(8, 8);
      this.pbxWarning.Name = "pbxWarning";
      this.pbxWarning.Size = new System.Drawing.Size(16, 16);
      this.pbxWarning.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
      this.pbxWarning.TabIndex = 8;
      this.pbxWarning.TabStop = false;
      // 
      // chkEarlyExperience
      // 
      this.chkEarlyExperience.Location = new System.Drawing.Point(8, 8);
      this.chkEarlyExperience.Name = "chkEarlyExperience";
      this.chkEarlyExperience.Properties.Caption = "Enable early experience (beta) refactorings ";
      this.chkEarlyExperience.Size = new System.Drawing.Size(520, 18);
      this.chkEarlyExperience.TabIndex = 1;
      // 
      // OptEarlyExperience
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6, 13);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.chkEarlyExperience);
      this.Controls.Add(this.pnlWarning);
      this.Name = "OptEarlyExperience";
      this.PreparePage += new DevExpress.SolriNex.Core.OptionsPage.PreparePageEventHandler(this.OptEarlyExperience_PreparePage);
      this.RestoreDefaults += new DevExpress.SolriNex.Core.OptionsPage.RestoreDefaultsEventHandler(this.OptEarlyExperience_RestoreDefaults);
      this.CommitChanges += new DevExpress.SolriNex.Core.OptionsPage.CommitChangesEventHandler(this.OptEarlyExperience_CommitChanges);
      this.pnlWarning.ResumeLayout(false);
      this.pnlWarning.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.pbxWarning)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.chkEarlyExperience.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
      this.ResumeLayout(false);

    }
    #endregion

    protected override void Dispose(bool disposing)
    {
      if (disposing && components != null)
        components.Dispose();
      base.Dispose (disposing);
    }

    private void TransferOptionsToUI(bool enabled)
    {
      chkEarlyExperience.Checked = enabled;
    }

    /// <summary>
    /// Writes into the shared static EarlyExperienceOptions, not into storage; CommitChanges must
    /// call this before Save or the old value is written.
    /// </summary>
    private void GetOptionsFromUI()
    {
      EarlyExperienceOptions.Enabled = chkEarlyExperience.Checked;
    }

    private void OptEarlyExperience_CommitChanges(object sender, OptionsPageStorageEventArgs ea)
    {
      GetOptionsFromUI();
      // Storage comes from the host's event args, so the value lands in whatever storage the host
      // passes for this page.
      EarlyExperienceOptions.Save(ea.Storage);
    }

    private void OptEarlyExperience_PreparePage(object sender, OptionsPageStorageEventArgs ea)
    {
      // Load has to run first so that Enabled reflects storage rather than an earlier in-memory
      // value.
      EarlyExperienceOptions.Load(ea.Storage);
      TransferOptionsToUI(EarlyExperienceOptions.Enabled);
    }

    private void OptEarlyExperience_RestoreDefaults(object sender, OptionsPageEventArgs ea)
    {
      // Sets only the check box to EarlyExperienceOptions.Default; nothing is saved until
      // CommitChanges runs.
      TransferOptionsToUI(EarlyExperienceOptions.Default);
    }

    private void lnkSupportCenter_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
    {
      SolriNex.ShowURL("http://www.support.example/Support/Center/");
    }
  }
}
