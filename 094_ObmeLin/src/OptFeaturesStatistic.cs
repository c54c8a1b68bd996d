/*
 * An options page that shows feature settings in a read-only grid, with a check box that turns
 * statistics on or off and a button that exports the grid to HTML. When the page is prepared, the
 * statistics flag is read from the feature engine's options storage and the grid is either filled
 * or cleared to match. Toggling the check box refills or clears the grid at once. Committing
 * writes the flag back to that storage and saves the grid layout to an XML file beside this page's
 * storage file.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Diagnostics.Core;
using DevExpress.SolriNex.Diagnostics.General;
using DevExpress.SolriNex.PlugInCore;
using Log = DevExpress.SolriNex.Diagnostics.General.Log;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.UserControls;

using DevExpress.ZenmeRix.Controls.XtraEditors;
using DevExpress.ZenmeRix.Controls.XtraGrid.Views.Grid;
using DevExpress.ZenmeRix.Controls.XtraGrid.Views.Base;
using DevExpress.ZenmeRix.Controls.XtraTreeList;
using DevExpress.ZenmeRix.Controls.XtraGrid;
using DevExpress.ZenmeRix.Controls.XtraGrid.Columns;

namespace ObmeLin
{
    [UserLevel(UserLevel.NewUser)]
    public class OptFeaturesStatistic : OptionsPage
    {
        public static DecoupledStorage Storage { get { return SolriNex.Options.GetStorage(GetCategory(), GetPageName()); } }
        public override string Category { get { return GetCategory(); } }
        public override string PageName { get { return GetPageName(); } }
        /// <summary>
        /// Gives "Core\Features Statistics", which Show passes to the Options command so this page
        /// opens directly.
        /// </summary>
        public static string FullPath { get { return GetCategory() + "\\" + GetPageName(); } }
        public static void Show() { SolriNex.Command.Execute("Options", FullPath); }

        protected override void Initialize()
        {
            base.Initialize();
        }
        
        public static string GetCategory()
        {
            return "Core";
        }
        public static string GetPageName()
        {
            return "Features Statistics";
        }

        private IContainer components;
        private DevExpress.ZenmeRix.Controls.XtraGrid.GridControl gcFeatures;
        private DevExpress.ZenmeRix.Controls.XtraGrid.Views.Grid.GridView gvFeatures;
        private SimpleButton btnExportHtml;
        private SaveFileDialog saveFileDialog;
        private CheckBox cbEnable;
        /// <summary>
        /// Joins the preferred settings folder with this page's storage file name, then changes the
        /// extension, so a storage file named a.ini gives a.xml in the same folder.
        /// </summary>
        private string GetXmlFileName()
        {
            ZenmeRixPaths paths = ZenmeRixPaths.GetInstance();
            string fileName = Path.Combine(paths.SettingsPreferredPath, SolriNex.Options.GetStorageFile(this));

            string path = Path.GetDirectoryName(fileName);
            fileName = Path.ChangeExtension(fileName, ".xml");
            return Path.Combine(path, fileName);
        }

        /// <summary>
        /// Uses the plug-in's live settings table when one exists and otherwise loads a fresh table
        /// from the feature engine's options. The values are copied into a list so the grid binds
        /// to that list rather than to the table.
        /// </summary>
        private void FillTree()
        {
            FeatureSettingsTable featSettingsTable = FeatureEnginePlugIn.FeatureSettings;
            if (featSettingsTable == null)
            {
                featSettingsTable = new FeatureSettingsTable();
                featSettingsTable.Load(OptFeatureEngine.Storage);
            }

            
            List<FeatureSettings> list = new List<FeatureSettings>(featSettingsTable.Values);

            gcFeatures.DataSource = list;
            string fileName = GetXmlFileName();
            // A saved layout wins over the default; the default groups rows by FeatureScope, and
            // only when the grid already has columns.
            if (File.Exists(fileName))
                gvFeatures.RestoreLayoutFromXml(fileName);                
            else if (gvFeatures.Columns.Count > 0)
            {
                gvFeatures.Columns.ColumnByFieldName("FeatureScope").Group();                    

            }
        }

        /// <summary>
        /// Returns an empty string when the dialog is cancelled or an existing file cannot be
        /// deleted, and callers treat empty as "do nothing". For example, "Html documents" and
        /// "*.html" give the filter "Html documents|*.html".
        /// </summary>
        private string GetFileName(string extension, string description)
        {
            saveFileDialog.Filter = string.Format("{0}|{1}", description, extension);
            if (saveFileDialog.ShowDialog() != DialogResult.OK)
                return string.Empty;
            string res = saveFileDialog.FileName;
            if (File.Exists(res))
            {
                try
                {
                    File.Delete(res);
                }
                catch (Exception e)
                {
                    Log.SendException("Error delete existing file", e);
                    return string.Empty;
                }
            }
            return res;
        }

        /// <summary>
        /// The old layout file is removed before saving. If it cannot be deleted, the save is
        /// skipped without any message and the old layout stays.
        /// </summary>
        private void SaveLayout()
        {
            string fileName = GetXmlFileName();
            if (File.Exists(fileName))                
                try
                {
                    File.Delete(fileName);
                }
                catch
                {
                    return;
                }
            gvFeatures.SaveLayoutToXml(fileName);
        }

        /// <summary>
        /// Enabling rebinds the grid every time, and disabling drops the data source so no rows are
        /// shown.
        /// </summary>
        private void UpdateControls(bool enabled)
        {
            btnExportHtml.Enabled = enabled;
            gcFeatures.Enabled = enabled;
            if (enabled)
                FillTree();
            else
                gcFeatures.DataSource = null;
        }

        private void OptFeaturesStatistic_PreparePage(object sender, OptionsPageStorageEventArgs ea)
        {
            if (sender == null || ea == null)
                return;
            // The flag is read from the feature engine's storage, not from this page's own
            // Storage.
            FeatureEngineOptions featOpts = new FeatureEngineOptions();
            featOpts.Load(OptFeatureEngine.Storage);
            bool enabled = featOpts.EnableStatistics;
            // CheckedChanged fires only when the value actually changes, so the explicit
            // UpdateControls call below also covers an unchanged check box.
            cbEnable.Checked = enabled;
            UpdateControls(enabled);
        }

        private void OptFeaturesStatistic_CommitChanges(object sender, CommitChangesEventArgs ea)
        {
            // The full options are loaded first, so saving changes only EnableStatistics and keeps
            // every other stored option.
            FeatureEngineOptions featOpts = new FeatureEngineOptions();
            featOpts.Load(OptFeatureEngine.Storage);
            featOpts.EnableStatistics = cbEnable.Checked;
            featOpts.Save(OptFeatureEngine.Storage);
            SaveLayout();
        }

        private void btnExportHtml_Click(object sender, EventArgs e)
        {
            string fileName = GetFileName("*.html", "Html documents");
            // Skips export when no usable file name was obtained.
            if (string.IsNullOrEmpty(fileName))
                return;
            gcFeatures.ExportToHtmlOld(fileName);
        }

        private void cbEnable_CheckedChanged(object sender, EventArgs e)
        {
            UpdateControls(cbEnable.Checked);
        }

        public OptFeaturesStatistic()
        {
            InitializeComponent();
        }

        #region Component Designer generated code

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
            this.gcFeatures = new DevExpress.ZenmeRix.Controls.XtraGrid.GridControl();
            this.gvFeatures = new DevExpress.ZenmeRix.Controls.XtraGrid.Views.Grid.GridView();
            this.btnExportHtml = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
            this.saveFileDialog = new System.Windows.Forms.SaveFileDialog();
            this.cbEnable = new System.Windows.Forms.CheckBox();
            ((System.ComponentModel.ISupportInitialize)(this.gcFeatures)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gvFeatures)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            // 
            // gcFeatures
            // 
            this.gcFeatures.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.gcFeatures.EmbeddedNavigator.Name = "";
            this.gcFeatures.Location = new System.Drawing.Point(3, 55);
            this.gcFeatures.MainView = this.gvFeatures;
            this.gcFeatures.Name = "gcFeatures";
            this.gcFeatures.Size = new System.Drawing.Size(524, 422);
            this.gcFeatures.TabIndex = 0;
            this.gcFeatures.ViewCollection.AddRange(new DevExpress.ZenmeRix.Controls.XtraGrid.Views.Base.BaseView[] {
            this.gvFeatures});
            // 
            // gvFeatures
            // 
            this.gvFeatures.GridControl = this.gcFeatures;
            this.gvFeatures.Name = "gvFeatures";
            this.gvFeatures.OptionsBehavior.Editable = false;
            this.gvFeatures.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.gvFeatures.OptionsSelection.UseIndicatorForSelection = false;
            this.gvFeatures.OptionsView.ShowIndicator = false;
            // 
            // btnExportHtml
            // 
            this.btnExportHtml.Location = new System.Drawing.Point(3, 26);
            this.btnExportHtml.Name = "btnExportHtml";
            this.btnExportHtml.Size = new System.Drawing.Size(91, 23);
            this.btnExportHtml.TabIndex = 1;
            this.btnExportHtml.Text = "Export to HTML";
            this.btnExportHtml.Click += new System.EventHandler(this.btnExportHtml_Click);
            // 
            // cbEnable
            // 
            this.cbEnable.AutoSize = true;
            this.cbEnable.Location = new System.Drawing.Point(3, 3);
            this.cbEnable.Name = "cbEnable";
            this.cbEnable.Size = new System.Drawing.Size(59, 17);
            this.cbEnable.TabIndex = 2;
            this.cbEnable.Text = "Enable";
            this.cbEnable.UseVisualStyleBackColor = true;
            this.cbEnable.CheckedChanged += new System.EventHandler(this.cbEnable_CheckedChanged);
            // 
            // OptFeaturesStatistic
            // 
            this.Controls.Add(this.cbEnable);
            this.Controls.Add(this.btnExportHtml);
            this.Controls.Add(this.gcFeatures);
            this.Name = "OptFeaturesStatistic";
            this.PreparePage += new DevExpress.SolriNex.Core.OptionsPage.PreparePageEventHandler(this.OptFeaturesStatistic_PreparePage);
            this.CommitChanges += new DevExpress.SolriNex.Core.OptionsPage.CommitChangesEventHandler(this.OptFeaturesStatistic_CommitChanges);
            ((System.ComponentModel.ISupportInitialize)(this.gcFeatures)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gvFeatures)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
