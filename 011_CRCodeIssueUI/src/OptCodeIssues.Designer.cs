namespace CR_CodeIssueUI
{
    partial class OptCodeIssues
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkEnabled;
        private System.Windows.Forms.Label label0;
        private DevExpress.ZenmeRix.Controls.XtraEditors.SpinEdit spinPixels;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private DevExpress.ZenmeRix.Controls.XtraEditors.SpinEdit spinFiles;
        private System.Windows.Forms.Label label3;
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkEnableBar;
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkSolutionWide;
        private System.Windows.Forms.Label lblWarning;
        private System.Windows.Forms.Label lblWarning1;
        private DevExpress.ZenmeRix.Controls.XtraEditors.PanelControl pnlWideAnalysisOptions;
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkCheckDesignerFiles;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.chkEnabled = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.label0 = new System.Windows.Forms.Label();
            this.spinPixels = new DevExpress.ZenmeRix.Controls.XtraEditors.SpinEdit();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.spinFiles = new DevExpress.ZenmeRix.Controls.XtraEditors.SpinEdit();
            this.label3 = new System.Windows.Forms.Label();
            this.chkEnableBar = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.chkSolutionWide = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.lblWarning = new System.Windows.Forms.Label();
            this.lblWarning1 = new System.Windows.Forms.Label();
            this.pnlWideAnalysisOptions = new DevExpress.ZenmeRix.Controls.XtraEditors.PanelControl();
            this.chkCheckDesignerFiles = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            ((System.ComponentModel.ISupportInitialize)(this.chkEnabled.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.spinPixels.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.spinFiles.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkEnableBar.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkSolutionWide.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlWideAnalysisOptions)).BeginInit();
            this.pnlWideAnalysisOptions.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.chkCheckDesignerFiles.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            // 
            // chkEnabled
            // 
            this.chkEnabled.Location = new System.Drawing.Point(14, 18);
            this.chkEnabled.Name = "chkEnabled";
            this.chkEnabled.Properties.Caption = "Enabled";
            this.chkEnabled.Size = new System.Drawing.Size(262, 18);
            this.chkEnabled.TabIndex = 0;
            this.chkEnabled.CheckedChanged += new System.EventHandler(this.chkEnabled_CheckedChanged);
            // 
            // label0
            // 
            this.label0.AutoSize = true;
            this.label0.Location = new System.Drawing.Point(6, 40);
            this.label0.Name = "label0";
            this.label0.Size = new System.Drawing.Size(305, 13);
            this.label0.TabIndex = 1;
            this.label0.Text = "Show magnifying window when file indicator width drops below ";
            // 
            // spinPixels
            // 
            this.spinPixels.EditValue = new decimal(new int[] {
            4,
            0,
            0,
            0});
            this.spinPixels.Location = new System.Drawing.Point(350, 36);
            this.spinPixels.Name = "spinPixels";
            this.spinPixels.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
            new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton()});
            this.spinPixels.Properties.IsFloatValue = false;
            this.spinPixels.Properties.Mask.EditMask = "N00";
            this.spinPixels.Properties.MaxValue = new decimal(new int[] {
            999,
            0,
            0,
            0});
            this.spinPixels.Size = new System.Drawing.Size(58, 20);
            this.spinPixels.TabIndex = 2;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(414, 40);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(39, 13);
            this.label1.TabIndex = 3;
            this.label1.Text = "(pixels)";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(6, 70);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(34, 13);
            this.label2.TabIndex = 4;
            this.label2.Text = "Show";
            // 
            // spinFiles
            // 
            this.spinFiles.EditValue = new decimal(new int[] {
            7,
            0,
            0,
            0});
            this.spinFiles.Location = new System.Drawing.Point(76, 67);
            this.spinFiles.Name = "spinFiles";
            this.spinFiles.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
            new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton()});
            this.spinFiles.Properties.IsFloatValue = false;
            this.spinFiles.Properties.Mask.EditMask = "N00";
            this.spinFiles.Properties.MaxValue = new decimal(new int[] {
            999,
            0,
            0,
            0});
            this.spinFiles.Properties.MinValue = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.spinFiles.Size = new System.Drawing.Size(58, 20);
            this.spinFiles.TabIndex = 5;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(143, 70);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(128, 13);
            this.label3.TabIndex = 6;
            this.label3.Text = "files in magnifying window";
            // 
            // chkEnableBar
            // 
            this.chkEnableBar.EditValue = true;
            this.chkEnableBar.Location = new System.Drawing.Point(9, 7);
            this.chkEnableBar.Name = "chkEnableBar";
            this.chkEnableBar.Properties.Caption = "Enable Project/File Bar";
            this.chkEnableBar.Size = new System.Drawing.Size(262, 18);
            this.chkEnableBar.TabIndex = 7;
            // 
            // chkSolutionWide
            // 
            this.chkSolutionWide.Location = new System.Drawing.Point(14, 42);
            this.chkSolutionWide.Name = "chkSolutionWide";
            this.chkSolutionWide.Properties.Caption = "Enable solution wide analysis";
            this.chkSolutionWide.Size = new System.Drawing.Size(262, 18);
            this.chkSolutionWide.TabIndex = 8;
            this.chkSolutionWide.CheckedChanged += new System.EventHandler(this.chkSolutionWide_CheckedChanged);
            // 
            // lblWarning
            // 
            this.lblWarning.AutoSize = true;
            this.lblWarning.Location = new System.Drawing.Point(27, 63);
            this.lblWarning.Name = "lblWarning";
            this.lblWarning.Size = new System.Drawing.Size(315, 13);
            this.lblWarning.TabIndex = 9;
            this.lblWarning.Text = "Warning: Solution wide analysis is resource and memory intensive";
            // 
            // lblWarning1
            // 
            this.lblWarning1.AutoSize = true;
            this.lblWarning1.Location = new System.Drawing.Point(76, 82);
            this.lblWarning1.Name = "lblWarning1";
            this.lblWarning1.Size = new System.Drawing.Size(161, 13);
            this.lblWarning1.TabIndex = 10;
            this.lblWarning1.Text = "and may slow down your system.";
            // 
            // pnlWideAnalysisOptions
            // 
            this.pnlWideAnalysisOptions.Controls.Add(this.chkEnableBar);
            this.pnlWideAnalysisOptions.Controls.Add(this.label0);
            this.pnlWideAnalysisOptions.Controls.Add(this.spinPixels);
            this.pnlWideAnalysisOptions.Controls.Add(this.label1);
            this.pnlWideAnalysisOptions.Controls.Add(this.label2);
            this.pnlWideAnalysisOptions.Controls.Add(this.label3);
            this.pnlWideAnalysisOptions.Controls.Add(this.spinFiles);
            this.pnlWideAnalysisOptions.Location = new System.Drawing.Point(30, 136);
            this.pnlWideAnalysisOptions.Name = "pnlWideAnalysisOptions";
            this.pnlWideAnalysisOptions.Size = new System.Drawing.Size(474, 104);
            this.pnlWideAnalysisOptions.TabIndex = 11;
            // 
            // chkCheckDesignerFiles
            // 
            this.chkCheckDesignerFiles.Location = new System.Drawing.Point(14, 101);
            this.chkCheckDesignerFiles.Name = "chkCheckDesignerFiles";
            this.chkCheckDesignerFiles.Properties.Caption = "Check designer generated files";
            this.chkCheckDesignerFiles.Size = new System.Drawing.Size(262, 18);
            this.chkCheckDesignerFiles.TabIndex = 12;
            // 
            // OptCodeIssues
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.chkCheckDesignerFiles);
            this.Controls.Add(this.pnlWideAnalysisOptions);
            this.Controls.Add(this.lblWarning1);
            this.Controls.Add(this.lblWarning);
            this.Controls.Add(this.chkSolutionWide);
            this.Controls.Add(this.chkEnabled);
            this.Name = "OptCodeIssues";
            this.PreparePage += new DevExpress.SolriNex.Core.OptionsPage.PreparePageEventHandler(this.OptCodeIssues_PreparePage);
            this.RestoreDefaults += new DevExpress.SolriNex.Core.OptionsPage.RestoreDefaultsEventHandler(this.OptCodeIssues_RestoreDefaults);
            this.CommitChanges += new DevExpress.SolriNex.Core.OptionsPage.CommitChangesEventHandler(this.OptCodeIssues_CommitChanges);
            ((System.ComponentModel.ISupportInitialize)(this.chkEnabled.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.spinPixels.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.spinFiles.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkEnableBar.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkSolutionWide.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlWideAnalysisOptions)).EndInit();
            this.pnlWideAnalysisOptions.ResumeLayout(false);
            this.pnlWideAnalysisOptions.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.chkCheckDesignerFiles.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
