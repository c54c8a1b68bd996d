/*
 * An options page for the recent files list that holds four settings: the maximum count, the
 * default filter extension, whether missing files are included and whether network files are
 * included. PreparePage reads them from the options storage into the editors, and CommitChanges
 * writes the editors back under the same section and keys. RestoreDefaults only resets the editors
 * to the fallback values that PreparePage uses. The three handlers are attached in
 * InitializeComponent, so the constructor must call it before the host raises any page event.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;

namespace CR_RecentFiles
{
    [UserLevel(UserLevel.NewUser)]
    public class OptRecentFiles : OptionsPage
    {
        private Container components;
private DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit edDefExt;
private System.Windows.Forms.Label label4;
private System.Windows.Forms.Label label2;
private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkDisplayTmpFiles;
private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkUseNetworkFiles;
private System.Windows.Forms.Label label3;
private DevExpress.ZenmeRix.Controls.XtraEditors.SpinEdit edNumFiles;
private System.Windows.Forms.Label label1;

        public OptRecentFiles()
        {
            //This call is required by the Windows.Forms Designer.
            InitializeComponent();

        }

        protected override void Initialize()
        {
            base.Initialize();
        }

        /// <summary>
        /// The category string is shared by Category and by the Storage property.
        /// </summary>
        public static string GetCategory()
        {
            return "IDE";
        }

        /// <summary>
        /// Returns a string that defines an options page's name.
        /// </summary>
        public static string GetPageName()
        {
            return "Recent Files";
        }

        /// <summary>
        /// Each read asks the options service for storage under the category and the page name from
        /// the two static methods.
        /// </summary>
        public static DecoupledStorage Storage
        {
            get { return SolriNex.Options.GetStorage(GetCategory(), GetPageName());}
        }
        public override string Category
        {
            get { return GetCategory();}
        }

        public override string PageName
        {
            get { return GetPageName(); }
        }

        #region InitializeComponent
		/// <summary>
		/// Besides the layout, this sets the spin editor's range to 500 through 10,000,000 and
		/// attaches the RestoreDefaults, PreparePage and CommitChanges handlers.
		/// </summary>
		private void InitializeComponent()
		{
			this.edDefExt = new DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit();
			this.label4 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.chkDisplayTmpFiles = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.chkUseNetworkFiles = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.label3 = new System.Windows.Forms.Label();
			this.edNumFiles = new DevExpress.ZenmeRix.Controls.XtraEditors.SpinEdit();
			((System.ComponentModel.ISupportInitialize)(this.edDefExt.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkDisplayTmpFiles.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkUseNetworkFiles.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.edNumFiles.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			this.SuspendLayout();
			// 
			// edDefExt
			// 
			this.edDefExt.EditValue = "*";
			this.edDefExt.Location = new System.Drawing.Point(224, 40);
			this.edDefExt.Name = "edDefExt";
			this.edDefExt.Size = new System.Drawing.Size(32, 20);
			this.edDefExt.TabIndex = 3;
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(8, 41);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(184, 23);
			this.label4.TabIndex = 2;
			this.label4.Text = "Default file extension for filter:";
			this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(8, 8);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(208, 23);
			this.label2.TabIndex = 0;
			this.label2.Text = "Maximum number of files to track:";
			this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label1
			// 
			this.label1.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
			this.label1.Location = new System.Drawing.Point(272, 41);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(192, 23);
			this.label1.TabIndex = 4;
			this.label1.Text = "(\" * \" matches all extensions)";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// chkDisplayTmpFiles
			// 
			this.chkDisplayTmpFiles.Location = new System.Drawing.Point(8, 96);
			this.chkDisplayTmpFiles.Name = "chkDisplayTmpFiles";
			this.chkDisplayTmpFiles.Properties.Caption = "Include missing files in list.";
			this.chkDisplayTmpFiles.Size = new System.Drawing.Size(264, 18);
			this.chkDisplayTmpFiles.TabIndex = 5;
			// 
			// chkUseNetworkFiles
			// 
			this.chkUseNetworkFiles.Location = new System.Drawing.Point(8, 120);
			this.chkUseNetworkFiles.Name = "chkUseNetworkFiles";
			this.chkUseNetworkFiles.Properties.Caption = "Include network files in list.";
			this.chkUseNetworkFiles.Size = new System.Drawing.Size(264, 18);
			this.chkUseNetworkFiles.TabIndex = 6;
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
			this.label3.Location = new System.Drawing.Point(24, 144);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(253, 16);
			this.label3.TabIndex = 7;
			this.label3.Text = "This may take time if network path is not available";
			this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// edNumFiles
			// 
			this.edNumFiles.EditValue = new decimal(new int[] {
            500,
            0,
            0,
            0});
			this.edNumFiles.Location = new System.Drawing.Point(224, 8);
			this.edNumFiles.Name = "edNumFiles";
			this.edNumFiles.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
            new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton()});
			this.edNumFiles.Properties.DisplayFormat.FormatString = "n0";
			this.edNumFiles.Properties.DisplayFormat.FormatType = DevExpress.ZenmeRix.Controls.Utils.FormatType.Numeric;
			this.edNumFiles.Properties.Mask.EditMask = "n0";
			this.edNumFiles.Properties.MaxValue = new decimal(new int[] {
            10000000,
            0,
            0,
            0});
			this.edNumFiles.Properties.MinValue = new decimal(new int[] {
            500,
            0,
            0,
            0});
			this.edNumFiles.Size = new System.Drawing.Size(64, 20);
			this.edNumFiles.TabIndex = 8;
			// 
			// OptRecentFiles
			// 
			this.Controls.Add(this.edNumFiles);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.chkUseNetworkFiles);
			this.Controls.Add(this.chkDisplayTmpFiles);
			this.Controls.Add(this.edDefExt);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label4);
			this.Name = "OptRecentFiles";
			this.RestoreDefaults += new DevExpress.SolriNex.Core.OptionsPage.RestoreDefaultsEventHandler(this.OptRecentFiles_RestoreDefaults);
			this.PreparePage += new DevExpress.SolriNex.Core.OptionsPage.PreparePageEventHandler(this.OptRecentFiles_PreparePage);
			this.CommitChanges += new DevExpress.SolriNex.Core.OptionsPage.CommitChangesEventHandler(this.OptRecentFiles_CommitChanges);
			((System.ComponentModel.ISupportInitialize)(this.edDefExt.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkDisplayTmpFiles.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkUseNetworkFiles.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.edNumFiles.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

        protected override void Dispose(bool disposing)
        {
            // Only the container is disposed here, and only when disposing; the base class handles
            // the rest.
            if(disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);

        }

        /// <summary>
        /// Handles the OptionsPage.CommitChanges event and stores    
        /// settings entered by the user.
        /// </summary>
        private void OptRecentFiles_CommitChanges(object sender, OptionsPageStorageEventArgs ea)
        {
            // The storage is disposed at the end of the using block, after all four writes, and
            // its section and key names must match those read in PreparePage.
            using (DecoupledStorage storage = DevExpress.SolriNex.Core.SolriNex.Options.GetStorage("IDE", "Recent Files Options")) 
            {
                // The spin editor's range keeps this decimal within Int32, so the conversion
                // cannot overflow.
                storage.WriteInt32("Options", "MaxCount", Convert.ToInt32(edNumFiles.Value));
                storage.WriteString("Options", "DefFilterExt", edDefExt.Text);
                storage.WriteBoolean("Options", "DisplayTmpFiles", chkDisplayTmpFiles.Checked);
                storage.WriteBoolean("Options", "UseNetworkFiles", chkUseNetworkFiles.Checked);
            }
            
        }

        /// <summary>
        /// Handles the OptionsPage.PreparePage event and loads the 
        /// stored settings into the controls.
        /// </summary>
        private void OptRecentFiles_PreparePage(object sender, OptionsPageStorageEventArgs ea)
        {
            using (DecoupledStorage storage = DevExpress.SolriNex.Core.SolriNex.Options.GetStorage("IDE", "Recent Files Options")) 
            {
                // The fallback of 500 equals the spin editor's minimum value.
                edNumFiles.Value = (decimal)storage.ReadInt32("Options", "MaxCount", 500);
                edDefExt.Text =  storage.ReadString("Options", "DefFilterExt", "*");
                chkDisplayTmpFiles.Checked = storage.ReadBoolean("Options", "DisplayTmpFiles", false);
                chkUseNetworkFiles.Checked = storage.ReadBoolean("Options", "UseNetworkFiles", true);
            }
        }

        /// <summary>
        /// Handles the OptionsPage.RestoreDefaults event and initializes  
        /// the controls to default values.
        /// </summary>
        private void OptRecentFiles_RestoreDefaults(object sender, OptionsPageEventArgs ea)
        {
            // This sets the text rather than the Value, and nothing is saved until CommitChanges
            // runs.
            edNumFiles.Text = "500";
            edDefExt.Text = "*";
            chkDisplayTmpFiles.Checked = false;
            chkUseNetworkFiles.Checked = true;
        }


    }
}
