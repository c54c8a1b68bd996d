using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.SolriNex.Core;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.Common;

namespace MelmeTix
{
    public partial class OptSettings : OptionsPage
    {
        private System.ComponentModel.IContainer components = null;
        private Label lblCaption;
        private FolderBrowserDialog folderBrowserDialog;
        private ButtonEdit btnEditCommunityFolder;
        private System.Windows.Forms.Label lblFolder;
        private ButtonEdit txtUserFolderPath;
        private Label lblSynchronize;
        private SimpleButton btnSynchronize;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        private void InitializeComponent()
        {
            this.lblCaption = new System.Windows.Forms.Label();
            this.folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
            this.btnEditCommunityFolder = new DevExpress.ZenmeRix.Controls.XtraEditors.ButtonEdit();
            this.lblFolder = new System.Windows.Forms.Label();
            this.txtUserFolderPath = new DevExpress.ZenmeRix.Controls.XtraEditors.ButtonEdit();
            this.lblSynchronize = new System.Windows.Forms.Label();
            this.btnSynchronize = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
            ((System.ComponentModel.ISupportInitialize)(this.btnEditCommunityFolder.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtUserFolderPath.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            // 
            // lblCaption
            // 
            this.lblCaption.AutoSize = true;
            this.lblCaption.Location = new System.Drawing.Point(8, 8);
            this.lblCaption.Name = "lblCaption";
            this.lblCaption.Size = new System.Drawing.Size(290, 13);
            this.lblCaption.TabIndex = 1;
            this.lblCaption.Text = "Specify a storage folder for user settings, log and cache files";
            // 
            // folderBrowserDialog
            // 
            this.folderBrowserDialog.RootFolder = System.Environment.SpecialFolder.MyComputer;
            // 
            // btnEditCommunityFolder
            // 
            this.btnEditCommunityFolder.Location = new System.Drawing.Point(9, 73);
            this.btnEditCommunityFolder.Name = "btnEditCommunityFolder";
            this.btnEditCommunityFolder.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
            new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton()});
            this.btnEditCommunityFolder.Size = new System.Drawing.Size(483, 22);
            this.btnEditCommunityFolder.TabIndex = 7;
            this.btnEditCommunityFolder.ButtonClick += new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.ButtonPressedEventHandler(this.btnEditCommunityFolder_ButtonClick);
            // 
            // lblFolder
            // 
            this.lblFolder.AutoSize = true;
            this.lblFolder.Location = new System.Drawing.Point(8, 57);
            this.lblFolder.Name = "lblFolder";
            this.lblFolder.Size = new System.Drawing.Size(189, 13);
            this.lblFolder.TabIndex = 6;
            this.lblFolder.Text = "Specify a  folder for community PlugIns";
            // 
            // txtUserFolderPath
            // 
            this.txtUserFolderPath.Location = new System.Drawing.Point(9, 24);
            this.txtUserFolderPath.Name = "txtUserFolderPath";
            this.txtUserFolderPath.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
            new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton()});
            this.txtUserFolderPath.Size = new System.Drawing.Size(483, 22);
            this.txtUserFolderPath.TabIndex = 8;
            this.txtUserFolderPath.ButtonClick += new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.ButtonPressedEventHandler(this.txtUserFolderPath_ButtonClick);
            // 
            // lblSynchronize
            // 
            this.lblSynchronize.AutoSize = true;
            this.lblSynchronize.Location = new System.Drawing.Point(8, 106);
            this.lblSynchronize.Name = "lblSynchronize";
            this.lblSynchronize.Size = new System.Drawing.Size(215, 13);
            this.lblSynchronize.TabIndex = 32;
            this.lblSynchronize.Text = "Synchronize font and color settings with IDE";
            // 
            // btnSynchronize
            // 
            this.btnSynchronize.Location = new System.Drawing.Point(9, 122);
            this.btnSynchronize.Name = "btnSynchronize";
            this.btnSynchronize.Size = new System.Drawing.Size(71, 25);
            this.btnSynchronize.TabIndex = 31;
            this.btnSynchronize.Text = "Synchronize";
            this.btnSynchronize.Click += new System.EventHandler(this.btnSynchronize_Click);
            // 
            // OptSettings
            // 
            this.Controls.Add(this.lblSynchronize);
            this.Controls.Add(this.btnSynchronize);
            this.Controls.Add(this.txtUserFolderPath);
            this.Controls.Add(this.btnEditCommunityFolder);
            this.Controls.Add(this.lblFolder);
            this.Controls.Add(this.lblCaption);
            this.Name = "OptSettings";
            this.PreparePage += new DevExpress.SolriNex.Core.OptionsPage.PreparePageEventHandler(this.OptSettings_PreparePage);
            this.RestoreDefaults += new DevExpress.SolriNex.Core.OptionsPage.RestoreDefaultsEventHandler(this.OptSettings_RestoreDefaults);
            this.CommitChanges += new DevExpress.SolriNex.Core.OptionsPage.CommitChangesEventHandler(this.OptSettings_CommitChanges);
            ((System.ComponentModel.ISupportInitialize)(this.btnEditCommunityFolder.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtUserFolderPath.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        public static DevExpress.SolriNex.Core.DecoupledStorage Storage
        {
            get
            {
                return SolriNex.Options.GetStorage(GetCategory(), GetPageName());
            }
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

        public static string FullPath
        {
            get
            {
                return GetCategory() + @"\" + GetPageName();
            }
        }

        public static void Show()
        {
            SolriNex.Command.Execute("Options", FullPath);
        }

        public OptSettings()
        {
            InitializeComponent();
        }
    }
}
