namespace ObmeLin
{
    partial class FirstRunWindow
    {
        private System.ComponentModel.IContainer components = null;
        #region Designer Code
        private System.Windows.Forms.Label lblCopyrightTwo;
        private System.Windows.Forms.Label lblCopyrightOne;
        private System.Windows.Forms.PictureBox pctZenmeRixImage;
        private System.Windows.Forms.Button btnRight;
        private System.Windows.Forms.FolderBrowserDialog fbDialog;
        private System.Windows.Forms.Panel pnlFeatureSettings;
        private System.Windows.Forms.GroupBox groupBoxModes;
        private System.Windows.Forms.RadioButton rbLearningMode;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.RadioButton rbExpertMode;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label5;
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkEditLoadManually;
        private System.Windows.Forms.Label lblProductVersion;
        private System.Windows.Forms.LinkLabel lnkLblUpDate;
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FirstRunWindow));

            lblCopyrightTwo = new System.Windows.Forms.Label();
            lblCopyrightOne = new System.Windows.Forms.Label();
            pctZenmeRixImage = new System.Windows.Forms.PictureBox();
            btnRight = new System.Windows.Forms.Button();
            fbDialog = new System.Windows.Forms.FolderBrowserDialog();
            pnlFeatureSettings = new System.Windows.Forms.Panel();
            groupBoxModes = new System.Windows.Forms.GroupBox();
            label5 = new System.Windows.Forms.Label();
            chkEditLoadManually = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            rbLearningMode = new System.Windows.Forms.RadioButton();
            label4 = new System.Windows.Forms.Label();
            rbExpertMode = new System.Windows.Forms.RadioButton();
            label3 = new System.Windows.Forms.Label();
            lblProductVersion = new System.Windows.Forms.Label();
            lnkLblUpDate = new System.Windows.Forms.LinkLabel();
            
            ((System.ComponentModel.ISupportInitialize)(pctZenmeRixImage)).BeginInit();
            pnlFeatureSettings.SuspendLayout();
            groupBoxModes.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(chkEditLoadManually.Properties)).BeginInit();
            SuspendLayout();
           
            // 
            // lblCopyrightTwo
            // 
            lblCopyrightTwo.AutoSize = true;
            lblCopyrightTwo.BackColor = System.Drawing.Color.Transparent;
            lblCopyrightTwo.ForeColor = System.Drawing.SystemColors.ControlText;
            lblCopyrightTwo.Location = new System.Drawing.Point(14, 447);
            lblCopyrightTwo.Name = "lblCopyrightTwo";
            lblCopyrightTwo.Size = new System.Drawing.Size(93, 13);
            lblCopyrightTwo.TabIndex = 9;
            lblCopyrightTwo.Text = "All rights reserved.";
            // 
            // lblCopyrightOne
            // 
            lblCopyrightOne.AutoSize = true;
            lblCopyrightOne.BackColor = System.Drawing.Color.Transparent;
            lblCopyrightOne.ForeColor = System.Drawing.SystemColors.ControlText;
            lblCopyrightOne.Location = new System.Drawing.Point(14, 425);
            lblCopyrightOne.Name = "lblCopyrightOne";
            lblCopyrightOne.Size = new System.Drawing.Size(230, 13);
            lblCopyrightOne.TabIndex = 10;
            lblCopyrightOne.Text = "Copyright © 2003-2008 Developer Express, Inc";
            // 
            // pctZenmeRixImage
            // 
            pctZenmeRixImage.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            pctZenmeRixImage.Image = ((System.Drawing.Image)(resources.GetObject("pctZenmeRixImage.Image")));
            pctZenmeRixImage.Location = new System.Drawing.Point(0, 0);
            pctZenmeRixImage.Name = "pctZenmeRixImage";
            pctZenmeRixImage.Size = new System.Drawing.Size(537, 199);
            pctZenmeRixImage.TabIndex = 12;
            pctZenmeRixImage.TabStop = false;
            // 
            // btnRight
            // 
            btnRight.Location = new System.Drawing.Point(428, 440);
            btnRight.Name = "btnRight";
            btnRight.Size = new System.Drawing.Size(92, 27);
            btnRight.TabIndex = 0;
            btnRight.Text = "OK";
            btnRight.Click += new System.EventHandler(this.btnRight_Click);
            
            // 
            // pnlFeatureSettings
            // 
            pnlFeatureSettings.Controls.Add(groupBoxModes);
            pnlFeatureSettings.Location = new System.Drawing.Point(0, 201);
            pnlFeatureSettings.Name = "pnlFeatureSettings";
            pnlFeatureSettings.Size = new System.Drawing.Size(537, 221);
            pnlFeatureSettings.TabIndex = 29;
            // 
            // groupBoxModes
            // 
            groupBoxModes.Controls.Add(label5);
            groupBoxModes.Controls.Add(chkEditLoadManually);
            groupBoxModes.Controls.Add(rbLearningMode);
            groupBoxModes.Controls.Add(label4);
            groupBoxModes.Controls.Add(rbExpertMode);
            groupBoxModes.Controls.Add(label3);
            groupBoxModes.Location = new System.Drawing.Point(17, 17);
            groupBoxModes.Name = "groupBoxModes";
            groupBoxModes.Size = new System.Drawing.Size(503, 187);
            groupBoxModes.TabIndex = 17;
            groupBoxModes.TabStop = false;
            groupBoxModes.Text = "Please choose your experience level:";
            // 
            // label5
            // 
            label5.BackColor = System.Drawing.Color.Transparent;
            label5.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            label5.ForeColor = System.Drawing.SystemColors.ControlText;
            label5.Location = new System.Drawing.Point(20, 152);
            label5.Name = "label5";
            label5.Padding = new System.Windows.Forms.Padding(0, 2, 0, 0);
            label5.Size = new System.Drawing.Size(480, 33);
            label5.TabIndex = 17;
            label5.Text = "Load DevExpress tools manually from the main menu. This behavior may be changed la" +
                "ter from the DevExpress options dialog.";
            // 
            // chkEditLoadManually
            // 
            chkEditLoadManually.Location = new System.Drawing.Point(5, 134);
            chkEditLoadManually.Name = "chkEditLoadManually";
            chkEditLoadManually.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
            chkEditLoadManually.Properties.Appearance.Options.UseFont = true;
            chkEditLoadManually.Properties.Caption = "Load manually";
            chkEditLoadManually.Size = new System.Drawing.Size(134, 18);
            chkEditLoadManually.TabIndex = 2;
            // 
            // rbLearningMode
            // 
            rbLearningMode.AutoSize = true;
            rbLearningMode.Checked = true;
            rbLearningMode.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            rbLearningMode.Location = new System.Drawing.Point(5, 19);
            rbLearningMode.Name = "rbLearningMode";
            rbLearningMode.Size = new System.Drawing.Size(115, 17);
            rbLearningMode.TabIndex = 0;
            rbLearningMode.TabStop = true;
            rbLearningMode.Text = "I am a new user";
            rbLearningMode.UseVisualStyleBackColor = true;
            // 
            // label4
            // 
            label4.BackColor = System.Drawing.Color.Transparent;
            label4.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            label4.ForeColor = System.Drawing.SystemColors.ControlText;
            label4.Location = new System.Drawing.Point(22, 87);
            label4.Name = "label4";
            label4.Padding = new System.Windows.Forms.Padding(0, 2, 0, 0);
            label4.Size = new System.Drawing.Size(472, 44);
            label4.TabIndex = 15;
            label4.Text = resources.GetString("label4.Text");
            // 
            // rbExpertMode
            // 
            rbExpertMode.AutoSize = true;
            rbExpertMode.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            rbExpertMode.Location = new System.Drawing.Point(5, 70);
            rbExpertMode.Name = "rbExpertMode";
            rbExpertMode.Size = new System.Drawing.Size(134, 17);
            rbExpertMode.TabIndex = 1;
            rbExpertMode.Text = "I am an expert user";
            rbExpertMode.UseVisualStyleBackColor = true;
            // 
            // label3
            // 
            label3.BackColor = System.Drawing.Color.Transparent;
            label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            label3.ForeColor = System.Drawing.SystemColors.ControlText;
            label3.Location = new System.Drawing.Point(22, 36);
            label3.Name = "label3";
            label3.Padding = new System.Windows.Forms.Padding(0, 2, 0, 0);
            label3.Size = new System.Drawing.Size(472, 34);
            label3.TabIndex = 14;
            label3.Text = "Show confirmation window when ZenmeRix features are perfomed. Notify about each DXCo" +
                "re feature execution and about conflicts between ZenmeRix and IDE command shortcuts" +
                ".";
            // 
            // lblProductVersion
            // 
            lblProductVersion.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            lblProductVersion.AutoSize = true;
            lblProductVersion.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(21)))),((int)(((byte)(24)))),((int)(((byte)(52)))));
            lblProductVersion.ForeColor = System.Drawing.Color.White;
            lblProductVersion.Location = new System.Drawing.Point(470, 8);
            lblProductVersion.Name = "lblProductVersion";
            lblProductVersion.Size = new System.Drawing.Size(60, 13);
            lblProductVersion.TabIndex = 34;
            lblProductVersion.Text = "Version 1.0";
            // 
            // lnkLblUpDate
            // 
            lnkLblUpDate.ActiveLinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(128)))),((int)(((byte)(203)))),((int)(((byte)(202)))));
            lnkLblUpDate.AutoSize = true;
            lnkLblUpDate.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(21)))),((int)(((byte)(24)))),((int)(((byte)(52)))));
            lnkLblUpDate.LinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(128)))),((int)(((byte)(203)))),((int)(((byte)(202)))));
            lnkLblUpDate.Location = new System.Drawing.Point(438, 24);
            lnkLblUpDate.Name = "lnkLblUpDate";
            lnkLblUpDate.Size = new System.Drawing.Size(96, 13);
            lnkLblUpDate.TabIndex = 36;
            lnkLblUpDate.TabStop = true;
            lnkLblUpDate.Text = "Check for Updates";
            lnkLblUpDate.VisitedLinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(128)))),((int)(((byte)(203)))),((int)(((byte)(202)))));
            lnkLblUpDate.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkLblUpDate_LinkClicked);
           
            
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(537, 482);
            ControlBox = false;
            Controls.Add(lnkLblUpDate);
            Controls.Add(lblProductVersion);
            Controls.Add(btnRight);
            Controls.Add(lblCopyrightOne);
            Controls.Add(lblCopyrightTwo);
            Controls.Add(pctZenmeRixImage);
            Controls.Add(pnlFeatureSettings);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MaximumSize = new System.Drawing.Size(543, 507);
            MinimizeBox = false;
            MinimumSize = new System.Drawing.Size(543, 507);
            Name = "FirstRunWindow";
            ShowInTaskbar = false;
            StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            Text = "Welcome";
           
            ((System.ComponentModel.ISupportInitialize)(pctZenmeRixImage)).EndInit();
            pnlFeatureSettings.ResumeLayout(false);
            groupBoxModes.ResumeLayout(false);
            groupBoxModes.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(chkEditLoadManually.Properties)).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
        #endregion
    }
}
