using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.SolriNex.Common;
namespace MelmeTix
{
    public class About : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label lblVersion;
        private System.Windows.Forms.Panel panel1;
        private DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton btnOK;
        private System.Windows.Forms.Label lblInstalledModules;
        private System.Windows.Forms.Panel pnlInstalledModules;
        private DevExpress.ZenmeRix.Controls.XtraEditors.ListBoxControl lstInstalledModules;
        private System.Windows.Forms.PictureBox pctSelectedModule;
        private System.Windows.Forms.Label lblCopyrightOne;
        private System.Windows.Forms.Label lblCopyrightTwo;
        private DevExpress.ZenmeRix.Controls.XtraEditors.MemoEdit memModuleDescription;
        private System.Windows.Forms.ContextMenu cmPopup;
        private System.Windows.Forms.MenuItem miCopyProductVersions;
        private DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton btnPlugIns;
        private DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton btnSettings;
        private System.Windows.Forms.Panel pnlModuleDescription;
        private System.ComponentModel.Container components = null;
        public About()
        {
            InitializeComponent();
            // Starts the description empty, so it stays blank until a selection fills it.
            memModuleDescription.Text = string.Empty;
        }

        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }
		#region Windows Form Designer generated code
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(About));
            this.pctSelectedModule = new System.Windows.Forms.PictureBox();
            this.lblCopyrightOne = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.lblVersion = new System.Windows.Forms.Label();
            this.lblCopyrightTwo = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.btnOK = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
            this.lblInstalledModules = new System.Windows.Forms.Label();
            this.pnlInstalledModules = new System.Windows.Forms.Panel();
            this.lstInstalledModules = new DevExpress.ZenmeRix.Controls.XtraEditors.ListBoxControl();
            this.cmPopup = new System.Windows.Forms.ContextMenu();
            this.miCopyProductVersions = new System.Windows.Forms.MenuItem();
            this.memModuleDescription = new DevExpress.ZenmeRix.Controls.XtraEditors.MemoEdit();
            this.btnPlugIns = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
            this.btnSettings = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
            this.pnlModuleDescription = new System.Windows.Forms.Panel();
            ((System.ComponentModel.ISupportInitialize)(this.pctSelectedModule)).BeginInit();
            this.pnlInstalledModules.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.lstInstalledModules)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.memModuleDescription.Properties)).BeginInit();
            this.pnlModuleDescription.SuspendLayout();
            this.SuspendLayout();
            // 
            // pctSelectedModule
            // 
            this.pctSelectedModule.BackColor = System.Drawing.Color.Transparent;
            this.pctSelectedModule.Dock = System.Windows.Forms.DockStyle.Top;
            this.pctSelectedModule.Location = new System.Drawing.Point(0, 0);
            this.pctSelectedModule.Name = "pctSelectedModule";
            this.pctSelectedModule.Size = new System.Drawing.Size(537, 199);
            this.pctSelectedModule.TabIndex = 0;
            this.pctSelectedModule.TabStop = false;
            // 
            // lblCopyrightOne
            // 
            this.lblCopyrightOne.AutoSize = true;
            this.lblCopyrightOne.BackColor = System.Drawing.Color.Transparent;
            this.lblCopyrightOne.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblCopyrightOne.Location = new System.Drawing.Point(5, 400);
            this.lblCopyrightOne.Name = "lblCopyrightOne";
            this.lblCopyrightOne.Size = new System.Drawing.Size(230, 13);
            this.lblCopyrightOne.TabIndex = 4;
            this.lblCopyrightOne.Text = "Copyright © 2003-2008 Northwind Tools, Inc";
            // 
            // label3
            // 
            this.label3.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.label3.BackColor = System.Drawing.Color.Transparent;
            this.label3.ForeColor = System.Drawing.SystemColors.ControlText;
            this.label3.Location = new System.Drawing.Point(5, 354);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(445, 60);
            this.label3.TabIndex = 5;
            this.label3.Text = resources.GetString("label3.Text");
            // 
            // lblVersion
            // 
            this.lblVersion.AutoSize = true;
            this.lblVersion.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(21)))), ((int)(((byte)(24)))), ((int)(((byte)(52)))));
            this.lblVersion.ForeColor = System.Drawing.Color.White;
            this.lblVersion.Location = new System.Drawing.Point(434, 9);
            this.lblVersion.Name = "lblVersion";
            this.lblVersion.Size = new System.Drawing.Size(69, 13);
            this.lblVersion.TabIndex = 6;
            this.lblVersion.Text = "Version 1.0.8";
            // 
            // lblCopyrightTwo
            // 
            this.lblCopyrightTwo.AutoSize = true;
            this.lblCopyrightTwo.BackColor = System.Drawing.Color.Transparent;
            this.lblCopyrightTwo.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblCopyrightTwo.Location = new System.Drawing.Point(5, 417);
            this.lblCopyrightTwo.Name = "lblCopyrightTwo";
            this.lblCopyrightTwo.Size = new System.Drawing.Size(93, 13);
            this.lblCopyrightTwo.TabIndex = 7;
            this.lblCopyrightTwo.Text = "All rights reserved.";
            // 
            // panel1
            // 
            this.panel1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panel1.BackColor = System.Drawing.SystemColors.ActiveBorder;
            this.panel1.Location = new System.Drawing.Point(0, 346);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(539, 1);
            this.panel1.TabIndex = 8;
            // 
            // btnOK
            // 
            this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOK.Appearance.BackColor = System.Drawing.SystemColors.Control;
            this.btnOK.Appearance.Options.UseBackColor = true;
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnOK.Location = new System.Drawing.Point(450, 417);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.TabIndex = 9;
            this.btnOK.Text = "OK";
            // 
            // lblInstalledModules
            // 
            this.lblInstalledModules.AutoSize = true;
            this.lblInstalledModules.BackColor = System.Drawing.Color.Transparent;
            this.lblInstalledModules.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblInstalledModules.Location = new System.Drawing.Point(12, 202);
            this.lblInstalledModules.Name = "lblInstalledModules";
            this.lblInstalledModules.Size = new System.Drawing.Size(91, 13);
            this.lblInstalledModules.TabIndex = 10;
            this.lblInstalledModules.Text = "Installed modules:";
            // 
            // pnlInstalledModules
            // 
            this.pnlInstalledModules.BackColor = System.Drawing.SystemColors.Window;
            this.pnlInstalledModules.Controls.Add(this.lstInstalledModules);
            this.pnlInstalledModules.Location = new System.Drawing.Point(12, 218);
            this.pnlInstalledModules.Name = "pnlInstalledModules";
            this.pnlInstalledModules.Padding = new System.Windows.Forms.Padding(1);
            this.pnlInstalledModules.Size = new System.Drawing.Size(191, 96);
            this.pnlInstalledModules.TabIndex = 12;
            // 
            // lstInstalledModules
            // 
            this.lstInstalledModules.Appearance.BackColor = System.Drawing.SystemColors.Window;
            this.lstInstalledModules.Appearance.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lstInstalledModules.Appearance.Options.UseBackColor = true;
            this.lstInstalledModules.Appearance.Options.UseForeColor = true;
            this.lstInstalledModules.Appearance.Options.UseTextOptions = true;
            this.lstInstalledModules.Appearance.TextOptions.HAlignment = DevExpress.ZenmeRix.Controls.Utils.HorzAlignment.Near;
            this.lstInstalledModules.Appearance.TextOptions.Trimming = DevExpress.ZenmeRix.Controls.Utils.Trimming.EllipsisCharacter;
            this.lstInstalledModules.Appearance.TextOptions.VAlignment = DevExpress.ZenmeRix.Controls.Utils.VertAlignment.Center;
            this.lstInstalledModules.ContextMenu = this.cmPopup;
            this.lstInstalledModules.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lstInstalledModules.ItemHeight = 15;
            this.lstInstalledModules.Location = new System.Drawing.Point(1, 1);
            this.lstInstalledModules.Name = "lstInstalledModules";
            this.lstInstalledModules.Size = new System.Drawing.Size(189, 94);
            this.lstInstalledModules.TabIndex = 12;
            this.lstInstalledModules.SelectedIndexChanged += new System.EventHandler(this.lstInstalledModules_SelectedIndexChanged);
            // 
            // cmPopup
            // 
            this.cmPopup.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.miCopyProductVersions});
            // 
            // miCopyProductVersions
            // 
            this.miCopyProductVersions.Index = 0;
            this.miCopyProductVersions.Text = "Copy product versions";
            this.miCopyProductVersions.Click += new System.EventHandler(this.miCopyProductVersions_Click);
            // 
            // memModuleDescription
            // 
            this.memModuleDescription.Dock = System.Windows.Forms.DockStyle.Fill;
            this.memModuleDescription.EditValue = "";
            this.memModuleDescription.Location = new System.Drawing.Point(0, 0);
            this.memModuleDescription.Name = "memModuleDescription";
            this.memModuleDescription.Properties.Appearance.BackColor = System.Drawing.SystemColors.Window;
            this.memModuleDescription.Properties.Appearance.ForeColor = System.Drawing.SystemColors.ControlText;
            this.memModuleDescription.Properties.Appearance.Options.UseBackColor = true;
            this.memModuleDescription.Properties.Appearance.Options.UseForeColor = true;
            this.memModuleDescription.Properties.BorderStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.Flat;
            this.memModuleDescription.Properties.ReadOnly = true;
            this.memModuleDescription.Size = new System.Drawing.Size(316, 95);
            this.memModuleDescription.TabIndex = 0;
            this.memModuleDescription.TabStop = false;
            // 
            // btnPlugIns
            // 
            this.btnPlugIns.Appearance.BackColor = System.Drawing.SystemColors.Control;
            this.btnPlugIns.Appearance.Options.UseBackColor = true;
            this.btnPlugIns.Location = new System.Drawing.Point(450, 317);
            this.btnPlugIns.Name = "btnPlugIns";
            this.btnPlugIns.Size = new System.Drawing.Size(75, 23);
            this.btnPlugIns.TabIndex = 15;
            this.btnPlugIns.Text = "Plug-ins...";
            this.btnPlugIns.Click += new System.EventHandler(this.btnPlugIns_Click);
            // 
            // btnSettings
            // 
            this.btnSettings.Appearance.BackColor = System.Drawing.SystemColors.Control;
            this.btnSettings.Appearance.Options.UseBackColor = true;
            this.btnSettings.Location = new System.Drawing.Point(369, 317);
            this.btnSettings.Name = "btnSettings";
            this.btnSettings.Size = new System.Drawing.Size(75, 23);
            this.btnSettings.TabIndex = 14;
            this.btnSettings.Text = "&Settings...";
            this.btnSettings.Click += new System.EventHandler(this.btnSettings_Click);
            // 
            // pnlModuleDescription
            // 
            this.pnlModuleDescription.Controls.Add(this.memModuleDescription);
            this.pnlModuleDescription.Location = new System.Drawing.Point(209, 219);
            this.pnlModuleDescription.Name = "pnlModuleDescription";
            this.pnlModuleDescription.Size = new System.Drawing.Size(316, 95);
            this.pnlModuleDescription.TabIndex = 16;
            // 
            // About
            // 
            this.AcceptButton = this.btnOK;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.CancelButton = this.btnOK;
            this.ClientSize = new System.Drawing.Size(537, 447);
            this.Controls.Add(this.pnlModuleDescription);
            this.Controls.Add(this.btnSettings);
            this.Controls.Add(this.btnPlugIns);
            this.Controls.Add(this.pnlInstalledModules);
            this.Controls.Add(this.lblInstalledModules);
            this.Controls.Add(this.lblCopyrightTwo);
            this.Controls.Add(this.lblCopyrightOne);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.lblVersion);
            this.Controls.Add(this.pctSelectedModule);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "About";
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "About Northwind Tools";
            this.Load += new System.EventHandler(this.About_Load);
            this.Closing += new System.ComponentModel.CancelEventHandler(this.About_Closing);
            ((System.ComponentModel.ISupportInitialize)(this.pctSelectedModule)).EndInit();
            this.pnlInstalledModules.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.lstInstalledModules)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.memModuleDescription.Properties)).EndInit();
            this.pnlModuleDescription.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
		#endregion
        /// <summary>
        /// Builds a two-line header and then one line per product, so a product titled A with
        /// version 1.0 adds "A Version: 1.0". The finished string is then put on the clipboard.
        /// </summary>
        private void CopyProductVersions()
        {
            int itemCount = lstInstalledModules.ItemCount;
            if (itemCount < 0)
                return;
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            builder.AppendFormat("Products installed:\r\n");
            builder.AppendFormat("-------------------\r\n");
            for (int i = 0; i < itemCount; i++)
            {
                // Items that are not ZenmeRixProduct are skipped, so they never appear in the copied
                // text.
                ZenmeRixProduct product = lstInstalledModules.Items[i] as ZenmeRixProduct;
                if (product != null)
                    builder.AppendFormat("{0} Version: {1}\r\n", product.Title, product.Version);
            }
            Clipboard.SetDataObject(builder.ToString());
        }
        /// <summary>
        /// ModifierKeys is read when this runs, after Explorer has been started, so Shift must
        /// still be held as the click handler finishes.
        /// </summary>
        private void CloseIfShiftKeyDown()
        {
            if ((ModifierKeys & Keys.Shift) == Keys.Shift)
                Close();
        }
        /// <summary>
        /// Uses the general plug-ins folder when nothing is selected or the selected product has no
        /// install path. Otherwise it uses the selected product's own plug-ins folder, found by its
        /// InternalName.
        /// </summary>
        private string GetPlugInPath()
        {
            ZenmeRixPaths zenmeRixPaths = ZenmeRixPaths.GetInstance();
            ZenmeRixProduct selectedItem = this.lstInstalledModules.SelectedItem as ZenmeRixProduct;
            if (selectedItem == null)
                return zenmeRixPaths.PlugInsPath;

            string installPath = zenmeRixPaths.GetInstallPath(selectedItem.InternalName);
            if (string.IsNullOrEmpty(installPath))
                return zenmeRixPaths.PlugInsPath;

            return zenmeRixPaths.GetPlugInsPath(selectedItem.InternalName);
        }
        private void OpenPathInExplorer(string filePath)
        {
            // The path is passed as the argument to explorer.exe, and Process.Start returns
            // without waiting for Explorer.
            System.Diagnostics.Process.Start("explorer.exe", filePath);
        }
        private void About_Load(object sender, System.EventArgs e)
        {
            ZenmeRixProduct[] products = ProductManager.Products;
            // The list order is the order ZenmeRixProductComparer gives.
            Array.Sort(products, new ZenmeRixProductComparer());
            lstInstalledModules.Items.AddRange(products);
            // Setting the index raises SelectedIndexChanged, which fills the labels, memo and
            // picture for the first product. Select then gives the list focus.
            lstInstalledModules.SelectedIndex = 0;
            lstInstalledModules.Select();
        }
        private void lstInstalledModules_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // The index is -1 when no item is selected, for example after the list is cleared on
            // closing.
            if (lstInstalledModules.SelectedIndex < 0)
                return;
            ZenmeRixProduct zenmeRixModule = lstInstalledModules.SelectedValue as ZenmeRixProduct;
            if (zenmeRixModule == null)
                return;
            // Each selection overwrites the text the designer gave these labels.
            lblVersion.Text = "Version " + zenmeRixModule.Version.ToString();
            lblCopyrightOne.Text = zenmeRixModule.Copyright1;
            lblCopyrightTwo.Text = zenmeRixModule.Copyright2;
            memModuleDescription.Text = zenmeRixModule.Description;
            pctSelectedModule.Image = zenmeRixModule.GetImage();
        }
        private void pnlModuleDescription_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
        {
        }
        private void miCopyProductVersions_Click(object sender, System.EventArgs e)
        {
            CopyProductVersions();
        }
        private void About_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Empties the list as the form closes, and clearing it may raise SelectedIndexChanged
            // with index -1, which the handler ignores.
            lstInstalledModules.Items.Clear();
        }
        private void btnSettings_Click(object sender, System.EventArgs e)
        {
            ZenmeRixPaths zenmeRixPaths = ZenmeRixPaths.GetInstance();
            // A settings override path, when set, comes first. An empty or null override falls
            // back to the user path.
            string mainFilesPath = zenmeRixPaths.SettingsOverridePath;
            if (string.IsNullOrEmpty(mainFilesPath))
                mainFilesPath = zenmeRixPaths.UserPath;
            OpenPathInExplorer(mainFilesPath);
            CloseIfShiftKeyDown();
        }
        private void btnPlugIns_Click(object sender, System.EventArgs e)
        {
            string plugInPath = GetPlugInPath();
            OpenPathInExplorer(plugInPath);
            CloseIfShiftKeyDown();
        }
    }
}
