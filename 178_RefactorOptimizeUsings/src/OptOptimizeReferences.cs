/*
 * An options page for sorting namespace references. When the page is prepared, it loads the saved
 * options into three radio buttons and two check boxes. On commit it writes them back, and on
 * restore it shows the defaults. The `_InnerChange` flag silences the radio handlers while a whole
 * option set is loaded into the controls. The static members build the same category and page-name
 * key, so other code can reach this page's storage or open the page.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using DevExpress.SolriNex.Core;

using DevExpress.ZenmeRix.Controls.XtraEditors;
using DevExpress.ZenmeRix.Controls.XtraEditors.Controls;

namespace Refactor_OptimizeUsings
{
    #region OptOptimizeReferences
    public class OptOptimizeReferences : OptionsPage
    {
        #region Fields

        /// <summary>
        /// Set only inside `UpdateControls(options)`, so the `CheckedChanged` handlers return early
        /// while the controls are loaded as a set.
        /// </summary>
        private bool _InnerChange;
        private CheckEdit rbAlphabetSorting;
        private CheckEdit rbNotSort;
        private Label lblSortMode;
        private CheckEdit rbLengthSorting;
        private CheckEdit chkSortSystemReferences;
        private CheckEdit chkStoreSystemReference;
        private System.ComponentModel.Container components;
        #endregion

        #region Constructors
        public OptOptimizeReferences()
        {
            InitializeComponent();
        }
        
        protected override void Initialize()
        {
            base.Initialize();
        }
        #endregion

        #region Static methods
        public static string GetCategory()
        {
            return @"Editor\Refactoring";
        }

        public static string GetPageName()
        {
            return "Optimize Namespace References";
        }

        /// <summary>
        /// Keyed by the same category and page name as the page, so outside code reads exactly what
        /// `CommitChanges` writes.
        /// </summary>
        public static DecoupledStorage Storage
        {
            get { return SolriNex.Options.GetStorage(GetCategory(), GetPageName()); }
        }
        #endregion

        #region Properties
        public override string Category
        {
            get { return GetCategory(); }
        }

        public override string PageName
        {
            get { return GetPageName(); }
        }
        #endregion

        #region Static methods

        /// <summary>
        /// Opens the host's Options command directly at this page's path.
        /// </summary>
        public static void Show()
        {
            SolriNex.Command.Execute("Options", FullPath);
        }

        /// <summary>
        /// For example, "Editor\Refactoring" + "\" + "Optimize Namespace References" gives
        /// "Editor\Refactoring\Optimize Namespace References".
        /// </summary>
        public static string FullPath
        {
            get { return OptOptimizeReferences.GetCategory() + @"\" + OptOptimizeReferences.GetPageName(); }
        }

        #endregion

        #region InitializeComponent
        /// <summary>
        /// All three sort radios share `RadioGroupIndex` 1. `rbNotSort` and both check boxes start
        /// checked, and the last two are laid out below the radios.
        /// </summary>
        private void InitializeComponent()
        {
            this.rbAlphabetSorting = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.rbNotSort = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.rbLengthSorting = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.lblSortMode = new System.Windows.Forms.Label();
            this.chkSortSystemReferences = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.chkStoreSystemReference = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            ((System.ComponentModel.ISupportInitialize)(this.rbAlphabetSorting.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbNotSort.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbLengthSorting.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkSortSystemReferences.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkStoreSystemReference.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            // 
            // rbAlphabetSorting
            // 
            this.rbAlphabetSorting.Location = new System.Drawing.Point(24, 58);
            this.rbAlphabetSorting.Name = "rbAlphabetSorting";
            this.rbAlphabetSorting.Properties.Caption = "Alphabetically";
            this.rbAlphabetSorting.Properties.CheckStyle = ((DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles)(((DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Radio98 | DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Radio) 
            | DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Standard)));
            this.rbAlphabetSorting.Properties.RadioGroupIndex = 1;
            this.rbAlphabetSorting.Size = new System.Drawing.Size(392, 19);
            this.rbAlphabetSorting.TabIndex = 17;
            this.rbAlphabetSorting.TabStop = false;
            this.rbAlphabetSorting.CheckedChanged += new System.EventHandler(this.rbAlphabetSorting_CheckedChanged);
            // 
            // rbNotSort
            // 
            this.rbNotSort.EditValue = ((object)(true));
            this.rbNotSort.Location = new System.Drawing.Point(24, 32);
            this.rbNotSort.Name = "rbNotSort";
            this.rbNotSort.Properties.Caption = "Don\'t sort";
            this.rbNotSort.Properties.CheckStyle = ((DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles)(((DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Radio98 | DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Radio) 
            | DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Standard)));
            this.rbNotSort.Properties.RadioGroupIndex = 1;
            this.rbNotSort.Size = new System.Drawing.Size(392, 19);
            this.rbNotSort.TabIndex = 16;
            this.rbNotSort.CheckedChanged += new System.EventHandler(this.rbNotSort_CheckedChanged);
            // 
            // rbLengthSorting
            // 
            this.rbLengthSorting.Location = new System.Drawing.Point(24, 84);
            this.rbLengthSorting.Name = "rbLengthSorting";
            this.rbLengthSorting.Properties.Caption = "By length";
            this.rbLengthSorting.Properties.CheckStyle = ((DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles)(((DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Radio98 | DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Radio) 
            | DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Standard)));
            this.rbLengthSorting.Properties.RadioGroupIndex = 1;
            this.rbLengthSorting.Size = new System.Drawing.Size(392, 19);
            this.rbLengthSorting.TabIndex = 18;
            this.rbLengthSorting.TabStop = false;
            this.rbLengthSorting.CheckedChanged += new System.EventHandler(this.rbLengthSorting_CheckedChanged);
            // 
            // lblSortMode
            // 
            this.lblSortMode.AutoSize = true;
            this.lblSortMode.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, ((FontStyle)(FontStyle.Bold)), GraphicsUnit.Point);
            this.lblSortMode.Location = new System.Drawing.Point(8, 8);
            this.lblSortMode.Name = "lblSortMode";
            this.lblSortMode.Size = new System.Drawing.Size(152, 16);
            this.lblSortMode.TabIndex = 19;
            this.lblSortMode.Text = "Sort namespace references:";
            // 
            // chkSortSystemReferences
            // 
            this.chkSortSystemReferences.EditValue = ((object)(true));
            this.chkSortSystemReferences.Location = new System.Drawing.Point(24, 128);
            this.chkSortSystemReferences.Name = "chkSortSystemReferences";
            this.chkSortSystemReferences.Properties.Caption = "Keep System namespace references on top.";
            this.chkSortSystemReferences.Size = new System.Drawing.Size(336, 19);
            this.chkSortSystemReferences.TabIndex = 21;
            // 
            // chkStoreSystemReference
            // 
            this.chkStoreSystemReference.EditValue = ((object)(true));
            this.chkStoreSystemReference.Location = new System.Drawing.Point(24, 153);
            this.chkStoreSystemReference.Name = "chkStoreSystemReference";
            this.chkStoreSystemReference.Properties.Caption = "Never remove System reference.";
            this.chkStoreSystemReference.Size = new System.Drawing.Size(336, 19);
            this.chkStoreSystemReference.TabIndex = 22;
            // 
            // OptOptimizeReferences
            // 
            this.Controls.Add(this.chkStoreSystemReference);
            this.Controls.Add(this.chkSortSystemReferences);
            this.Controls.Add(this.rbAlphabetSorting);
            this.Controls.Add(this.rbNotSort);
            this.Controls.Add(this.rbLengthSorting);
            this.Controls.Add(this.lblSortMode);
            this.Name = "OptOptimizeReferences";
            this.RestoreDefaults += new DevExpress.SolriNex.Core.OptionsPage.RestoreDefaultsEventHandler(this.OptOptimizeReferences_RestoreDefaults);
            this.PreparePage += new DevExpress.SolriNex.Core.OptionsPage.PreparePageEventHandler(this.OptOptimizeReferences_PreparePage);
            this.CommitChanges += new DevExpress.SolriNex.Core.OptionsPage.CommitChangesEventHandler(this.OptOptimizeReferences_CommitChanges);
            ((System.ComponentModel.ISupportInitialize)(this.rbAlphabetSorting.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbNotSort.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbLengthSorting.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkSortSystemReferences.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkStoreSystemReference.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Keeping System references on top only matters when some sort is chosen, so the check box
        /// is disabled under "Don't sort".
        /// </summary>
        private void UpdateControls()
        {
            chkSortSystemReferences.Enabled = !rbNotSort.Checked;
        }

        #region GetOptionsFromUI + SetUptUI methods
        /// <summary>
        /// The radios are tested in the order None, alphabet, length. If none is checked, the
        /// method falls back to None.
        /// </summary>
        private NamespaceReferencesSortMode GetSortModeFromControls()
        {
            if (rbNotSort.Checked)
                return NamespaceReferencesSortMode.None;
            else if (rbAlphabetSorting.Checked)
                return NamespaceReferencesSortMode.ByAlphabet;
            else if (rbLengthSorting.Checked)
                return NamespaceReferencesSortMode.ByLength;
            return NamespaceReferencesSortMode.None;
        }

        /// <summary>
        /// The flag is cleared in `finally`, so a failure part way through cannot leave the
        /// handlers silenced. `Enabled` is set here directly because the handlers that would
        /// normally set it are skipped.
        /// </summary>
        private void UpdateControls(OptimizeReferencesOptions options)
        {
            _InnerChange = true;
            try
            {
                rbNotSort.Checked = (options.SortMode == NamespaceReferencesSortMode.None);
                rbAlphabetSorting.Checked = (options.SortMode == NamespaceReferencesSortMode.ByAlphabet);
                rbLengthSorting.Checked = (options.SortMode == NamespaceReferencesSortMode.ByLength);
                chkSortSystemReferences.Checked = options.SortSystemReferences;
                chkSortSystemReferences.Enabled = !rbNotSort.Checked;
                chkStoreSystemReference.Checked = options.StoreSystemReference;
            }
            finally
            {
                _InnerChange = false;
            }
        }

        /// <summary>
        /// The method starts from `Default`, so any option this page does not set keeps its default
        /// value. Only the three shown values are overwritten.
        /// </summary>
        private OptimizeReferencesOptions ControlsToOptions()
        {
            OptimizeReferencesOptions result = OptimizeReferencesOptions.Default;
            result.SortMode = GetSortModeFromControls();
            result.SortSystemReferences = chkSortSystemReferences.Checked;
            result.StoreSystemReference = chkStoreSystemReference.Checked;
            return result;
        }
        #endregion

        private void OptOptimizeReferences_RestoreDefaults(object sender, OptionsPageEventArgs ea)
        {
            UpdateControls(OptimizeReferencesOptions.Default);
        }

        /// <summary>
        /// The event's storage is disposed as soon as the options have been read from it.
        /// </summary>
        private void OptOptimizeReferences_PreparePage(object sender, OptionsPageStorageEventArgs ea)
        {
            using (ea.Storage)
                UpdateControls(OptimizeReferencesOptions.LoadFrom(ea.Storage));
        }

        /// <summary>
        /// Options are read from the controls first, then saved, and the storage is disposed after
        /// the save.
        /// </summary>
        private void OptOptimizeReferences_CommitChanges(object sender, OptionsPageStorageEventArgs ea)
        {
            OptimizeReferencesOptions options = ControlsToOptions();
            using (ea.Storage)
                options.Save(ea.Storage);
        }

        /// <summary>
        /// A user click on any sort radio re-evaluates whether the System check box is enabled,
        /// except during a bulk load.
        /// </summary>
        private void rbNotSort_CheckedChanged(object sender, EventArgs e)
        {
            if (_InnerChange)
                return;
            UpdateControls();
        }

        private void rbAlphabetSorting_CheckedChanged(object sender, EventArgs e)
        {
            if (_InnerChange)
                return;
            UpdateControls();
        }

        private void rbLengthSorting_CheckedChanged(object sender, EventArgs e)
        {
            if (_InnerChange)
                return;
            UpdateControls();
        }
    }
    #endregion

}
