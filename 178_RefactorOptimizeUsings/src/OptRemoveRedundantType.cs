/*
 * An options page that chooses how far type-qualifier removal reaches: only the current qualifier,
 * the current scope, the current type, or manually chosen ones. Four radios in group 2 map
 * one-to-one onto `RemoveTypeMethod` values. `PreparePage` loads the stored options and checks the
 * matching radio. `CommitChanges` turns the checked radio into a new options object and saves it,
 * and `RestoreDefaults` shows the default options. The public `LoadOptions()` lets other code read
 * the current choice from the same storage without opening the page.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.Common;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using DevExpress.ZenmeRix.Controls.XtraEditors.Controls;
using Label = System.Windows.Forms.Label;

namespace Refactor_OptimizeUsings
{
    #region OptRemoveRedundantType
    public class OptRemoveRedundantType : OptionsPage
    {
        #region Fields
        private System.ComponentModel.Container components;
        private Label lblReplace;
        private CheckEdit rbManual;
        private CheckEdit rbAutomatic;
        private CheckEdit rbScope;
        private CheckEdit rbCurrent;
        #endregion

        #region Constructors
        public OptRemoveRedundantType()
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
            return "Remove Type Qualifier";
        }

        /// <summary>
        /// `LoadOptions()` wraps this value in `using`, so whoever takes the storage here also
        /// disposes it.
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

        #region InitializeComponent
        /// <summary>
        /// All four radios share `RadioGroupIndex` 2, and `rbScope` starts checked. From top to
        /// bottom they are Current, Scope, Automatic, Manual, which is not the order the fields are
        /// declared in.
        /// </summary>
        private void InitializeComponent()
        {
            this.rbCurrent = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.rbManual = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.rbAutomatic = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.lblReplace = new System.Windows.Forms.Label();
            this.rbScope = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            ((System.ComponentModel.ISupportInitialize)(this.rbCurrent.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbManual.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbAutomatic.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbScope.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            // 
            // rbCurrent
            // 
            this.rbCurrent.Location = new System.Drawing.Point(24, 32);
            this.rbCurrent.Name = "rbCurrent";
            this.rbCurrent.Properties.Caption = "Only the current type qualifier";
            this.rbCurrent.Properties.CheckStyle = ((DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles)(((DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Radio98 | DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Radio) 
            | DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Standard)));
            this.rbCurrent.Properties.RadioGroupIndex = 2;
            this.rbCurrent.Size = new System.Drawing.Size(392, 19);
            this.rbCurrent.TabIndex = 1;
            this.rbCurrent.TabStop = false;
            // 
            // rbManual
            // 
            this.rbManual.Location = new System.Drawing.Point(24, 128);
            this.rbManual.Name = "rbManual";
            this.rbManual.Properties.Caption = "Just the type qualifiers I choose";
            this.rbManual.Properties.CheckStyle = ((DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles)(((DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Radio98 | DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Radio) 
            | DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Standard)));
            this.rbManual.Properties.RadioGroupIndex = 2;
            this.rbManual.Size = new System.Drawing.Size(392, 19);
            this.rbManual.TabIndex = 4;
            this.rbManual.TabStop = false;
            // 
            // rbAutomatic
            // 
            this.rbAutomatic.Location = new System.Drawing.Point(24, 96);
            this.rbAutomatic.Name = "rbAutomatic";
            this.rbAutomatic.Properties.Caption = "All type qualifiers in the current type";
            this.rbAutomatic.Properties.CheckStyle = ((DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles)(((DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Radio98 | DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Radio) 
            | DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Standard)));
            this.rbAutomatic.Properties.RadioGroupIndex = 2;
            this.rbAutomatic.Size = new System.Drawing.Size(392, 19);
            this.rbAutomatic.TabIndex = 3;
            this.rbAutomatic.TabStop = false;
            // 
            // lblReplace
            // 
            this.lblReplace.AutoSize = true;
            this.lblReplace.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, ((FontStyle)(FontStyle.Bold)), GraphicsUnit.Point);
            this.lblReplace.Location = new System.Drawing.Point(8, 8);
            this.lblReplace.Name = "lblReplace";
            this.lblReplace.Size = new System.Drawing.Size(125, 16);
            this.lblReplace.TabIndex = 15;
            this.lblReplace.Text = "When applied, remove:";
            // 
            // rbScope
            // 
            this.rbScope.EditValue = ((object)(true));
            this.rbScope.Location = new System.Drawing.Point(24, 64);
            this.rbScope.Name = "rbScope";
            this.rbScope.Properties.Caption = "All type qualifiers in the current scope";
            this.rbScope.Properties.CheckStyle = ((DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles)(((DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Radio98 | DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Radio) 
            | DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Standard)));
            this.rbScope.Properties.RadioGroupIndex = 2;
            this.rbScope.Size = new System.Drawing.Size(392, 19);
            this.rbScope.TabIndex = 2;
            // 
            // OptRemoveRedundantType
            // 
            this.Controls.Add(this.rbScope);
            this.Controls.Add(this.rbCurrent);
            this.Controls.Add(this.rbManual);
            this.Controls.Add(this.rbAutomatic);
            this.Controls.Add(this.lblReplace);
            this.Name = "OptRemoveRedundantType";
            this.RestoreDefaults += new DevExpress.SolriNex.Core.OptionsPage.RestoreDefaultsEventHandler(this.OptRemoveRedundantType_RestoreDefaults);
            this.PreparePage += new DevExpress.SolriNex.Core.OptionsPage.PreparePageEventHandler(this.OptRemoveRedundantType_PreparePage);
            this.CommitChanges += new DevExpress.SolriNex.Core.OptionsPage.CommitChangesEventHandler(this.OptRemoveRedundantType_CommitChanges);
            ((System.ComponentModel.ISupportInitialize)(this.rbCurrent.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbManual.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbAutomatic.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbScope.Properties)).EndInit();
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
        /// Only the radio that matches the stored method is set to true, and none is cleared
        /// explicitly. A value outside the four cases leaves the radios as they were.
        /// </summary>
        private void TransferOptionsToUI(RemoveRedundantTypeOptions options)
        {
            if (options == null)
                throw new ArgumentNullException("options");

            switch (options.RemoveTypeMethod)
            {
                case RemoveTypeMethod.OnlyCurrent:
                    rbCurrent.Checked = true;
                    break;
                case RemoveTypeMethod.Automatic:
                    rbAutomatic.Checked = true;
                    break;
                case RemoveTypeMethod.Manual:
                    rbManual.Checked = true;
                    break;
                case RemoveTypeMethod.Scope:
                    rbScope.Checked = true;
                    break;
            }
        }

        /// <summary>
        /// The radios are tested in a fixed order. If none is checked, `RemoveTypeMethod` keeps
        /// whatever `new RemoveRedundantTypeOptions()` assigned it.
        /// </summary>
        private RemoveRedundantTypeOptions GetOptionsFromUI()
        {
            RemoveRedundantTypeOptions result = new RemoveRedundantTypeOptions();
            if (rbCurrent.Checked)
                result.RemoveTypeMethod = RemoveTypeMethod.OnlyCurrent;
            else if (rbAutomatic.Checked)
                result.RemoveTypeMethod = RemoveTypeMethod.Automatic;
            else if (rbManual.Checked)
                result.RemoveTypeMethod = RemoveTypeMethod.Manual;
            else if (rbScope.Checked)
                result.RemoveTypeMethod = RemoveTypeMethod.Scope;
            return result;
        }

        /// <summary>
        /// Rejects a null storage before reading from it.
        /// </summary>
        private static RemoveRedundantTypeOptions LoadOptions(DecoupledStorage storage)
        {
            if (storage == null)
                throw new ArgumentNullException("storage");
            return RemoveRedundantTypeOptions.LoadFrom(storage);
        }
        
        /// <summary>
        /// The storage is disposed as soon as the options are loaded. The returned object does not
        /// depend on the storage staying open.
        /// </summary>
        public static RemoveRedundantTypeOptions LoadOptions()
        {
            using (DecoupledStorage storage = OptRemoveRedundantType.Storage)
                return OptRemoveRedundantType.LoadOptions(storage);
        }


        /// <summary>
        /// Builds fresh options from the radios and saves them into the storage supplied by the
        /// event.
        /// </summary>
        private void OptRemoveRedundantType_CommitChanges(object sender, OptionsPageStorageEventArgs ea)
        {
            GetOptionsFromUI().Save(ea.Storage);
        }

        /// <summary>
        /// Reads through the same null-checking loader that the public `LoadOptions()` uses.
        /// </summary>
        private void OptRemoveRedundantType_PreparePage(object sender, OptionsPageStorageEventArgs ea)
        {
            TransferOptionsToUI(OptRemoveRedundantType.LoadOptions(ea.Storage));
        }

        private void OptRemoveRedundantType_RestoreDefaults(object sender, OptionsPageEventArgs ea)
        {
            TransferOptionsToUI(RemoveRedundantTypeOptions.Default);
        }
    }
    #endregion
}
