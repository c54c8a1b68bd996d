namespace DevExpress.ZenmeRix.VersionTool {
    partial class frmMain {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmMain));
            this.pcbZenmeRix = new System.Windows.Forms.PictureBox();
            this.btnClose = new System.Windows.Forms.Button();
            this.sfdLog = new System.Windows.Forms.SaveFileDialog();
            this.labelControl1 = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
            this.btnSaveLog = new System.Windows.Forms.Button();
            this.pbProgress = new System.Windows.Forms.ProgressBar();
            this.lblVersion = new System.Windows.Forms.Label();
            this.cbVersion = new System.Windows.Forms.ComboBox();
            this.btnRun = new System.Windows.Forms.Button();
            this.tbInfo = new System.Windows.Forms.RichTextBox();
            ((System.ComponentModel.ISupportInitialize)(this.pcbZenmeRix)).BeginInit();
            this.SuspendLayout();
            // 
            // pcbZenmeRix
            // 
            this.pcbZenmeRix.Image = global::DevExpress.ZenmeRix.VersionTool.Properties.Resources.ZenmeRixImage;
            this.pcbZenmeRix.Location = new System.Drawing.Point(-3, 0);
            this.pcbZenmeRix.Name = "pcbZenmeRix";
            this.pcbZenmeRix.Size = new System.Drawing.Size(538, 202);
            this.pcbZenmeRix.TabIndex = 2;
            this.pcbZenmeRix.TabStop = false;
            // 
            // btnClose
            // 
            this.btnClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnClose.Location = new System.Drawing.Point(446, 489);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(75, 23);
            this.btnClose.TabIndex = 6;
            this.btnClose.Text = "&Close";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // sfdLog
            // 
            this.sfdLog.DefaultExt = "log";
            this.sfdLog.FileName = "ZenmeRix Version Switch";
            this.sfdLog.Filter = "Log files|*.log";
            this.sfdLog.Title = "Save Log";
            // 
            // labelControl1
            // 
            this.labelControl1.AutoSizeMode = DevExpress.ZenmeRix.Controls.XtraEditors.LabelAutoSizeMode.Horizontal;
            this.labelControl1.LineVisible = true;
            this.labelControl1.Location = new System.Drawing.Point(-3, 465);
            this.labelControl1.LookAndFeel.SkinName = "Blue";
            this.labelControl1.LookAndFeel.UseWindowsXPTheme = true;
            this.labelControl1.Name = "labelControl1";
            this.labelControl1.Size = new System.Drawing.Size(547, 20);
            this.labelControl1.TabIndex = 7;
            // 
            // btnSaveLog
            // 
            this.btnSaveLog.Location = new System.Drawing.Point(446, 224);
            this.btnSaveLog.Name = "btnSaveLog";
            this.btnSaveLog.Size = new System.Drawing.Size(75, 23);
            this.btnSaveLog.TabIndex = 13;
            this.btnSaveLog.Text = "&Save Log...";
            this.btnSaveLog.UseVisualStyleBackColor = true;
            this.btnSaveLog.Click += new System.EventHandler(this.btnSaveLog_Click);
            // 
            // pbProgress
            // 
            this.pbProgress.Location = new System.Drawing.Point(12, 208);
            this.pbProgress.Name = "pbProgress";
            this.pbProgress.Size = new System.Drawing.Size(509, 11);
            this.pbProgress.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
            this.pbProgress.TabIndex = 12;
            this.pbProgress.Visible = false;
            // 
            // lblVersion
            // 
            this.lblVersion.AutoSize = true;
            this.lblVersion.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lblVersion.Location = new System.Drawing.Point(9, 229);
            this.lblVersion.Name = "lblVersion";
            this.lblVersion.Size = new System.Drawing.Size(53, 13);
            this.lblVersion.TabIndex = 10;
            this.lblVersion.Text = "Version:";
            // 
            // cbVersion
            // 
            this.cbVersion.FormattingEnabled = true;
            this.cbVersion.Location = new System.Drawing.Point(68, 225);
            this.cbVersion.Name = "cbVersion";
            this.cbVersion.Size = new System.Drawing.Size(118, 21);
            this.cbVersion.TabIndex = 9;
            this.cbVersion.SelectedIndexChanged += new System.EventHandler(this.cbVersion_SelectedIndexChanged);
            // 
            // btnRun
            // 
            this.btnRun.Location = new System.Drawing.Point(192, 224);
            this.btnRun.Name = "btnRun";
            this.btnRun.Size = new System.Drawing.Size(75, 23);
            this.btnRun.TabIndex = 8;
            this.btnRun.Text = "&Run";
            this.btnRun.UseVisualStyleBackColor = true;
            this.btnRun.Click += new System.EventHandler(this.btnRun_Click);
            // 
            // tbInfo
            // 
            this.tbInfo.Location = new System.Drawing.Point(12, 260);
            this.tbInfo.Name = "tbInfo";
            this.tbInfo.Size = new System.Drawing.Size(509, 199);
            this.tbInfo.TabIndex = 14;
            this.tbInfo.Text = "";
            this.tbInfo.WordWrap = false;
            // 
            // frmMain
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnClose;
            this.ClientSize = new System.Drawing.Size(533, 524);
            this.Controls.Add(this.tbInfo);
            this.Controls.Add(this.btnSaveLog);
            this.Controls.Add(this.pbProgress);
            this.Controls.Add(this.lblVersion);
            this.Controls.Add(this.cbVersion);
            this.Controls.Add(this.btnRun);
            this.Controls.Add(this.labelControl1);
            this.Controls.Add(this.pcbZenmeRix);
            this.Controls.Add(this.btnClose);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmMain";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = StrZenmeRixVersionSwitchTool;
            this.Load += new System.EventHandler(this.frmMain_Load);
            ((System.ComponentModel.ISupportInitialize)(this.pcbZenmeRix)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.PictureBox pcbZenmeRix;
        private System.Windows.Forms.Button btnClose;
        private System.Windows.Forms.SaveFileDialog sfdLog;
        private DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl labelControl1;
        private System.Windows.Forms.Button btnSaveLog;
        private System.Windows.Forms.ProgressBar pbProgress;
        private System.Windows.Forms.Label lblVersion;
        private System.Windows.Forms.ComboBox cbVersion;
        private System.Windows.Forms.Button btnRun;
        private System.Windows.Forms.RichTextBox tbInfo;
    }
}
