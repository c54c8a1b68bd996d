/*
 * Provides the options page under the Editor\Navigation category that holds the plug-in's two
 * flags. The static LoadOptions reads them from the page's storage for the plug-in. PreparePage
 * fills the check boxes from storage, and RestoreDefaults fills them from NextReferenceOptions
 * defaults. CommitChanges reads the check boxes back into a new options object and saves it, then
 * disposes the storage.
 */
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.SolriNex;
using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.ZenmeRix.Controls.XtraEditors;

namespace CR_NextReference
{
    [UserLevel(UserLevel.NewUser)]
    public class OptNextReference : OptionsPage
    {
        protected override void Initialize()
        {
            base.Initialize();
        }

        public static string GetCategory()
        {
            return @"Editor\Navigation";
        }

        public static string GetPageName()
        {
            return "Tab to Next Reference";
        }

        /// <summary>
        /// Category and page name joined by a backslash, as in Editor\Navigation\Tab to Next
        /// Reference; Show passes it to the Options command to open this page.
        /// </summary>
        public static string FullPath
        {
            get { return GetCategory() + @"\" + GetPageName(); }
        }

        public static void Show()
        {
            SolriNex.Command.Execute("Options", FullPath);
        }

        public override string Category
        {
            get { return GetCategory(); }
        }

        public override string PageName
        {
            get { return GetPageName(); }
        }

        /// <summary>
        /// Storage is keyed by the same category and page name the page is shown under, so plug-in
        /// loads and page edits share one store.
        /// </summary>
        public static DecoupledStorage Storage
        {
            get { return SolriNex.Options.GetStorage(GetCategory(), GetPageName()); }
        }

        private void TransferToControls(NextReferenceOptions options)
        {
            this.chkStartOfFieldDeclarations.Checked = options.CheckStartOfFieldDeclarations;
            this.chkVisualizeProcessing.Checked = options.VisualizeReferenceSearch;
        }

        private NextReferenceOptions GetFromControls()
        {
            NextReferenceOptions options = new NextReferenceOptions();
            options.CheckStartOfFieldDeclarations = this.chkStartOfFieldDeclarations.Checked;
            options.VisualizeReferenceSearch = this.chkVisualizeProcessing.Checked;
            return options;
        }

        private static NextReferenceOptions LoadOptions(DecoupledStorage storage)
        {
            return NextReferenceOptions.LoadFrom(storage);
        }

        public static NextReferenceOptions LoadOptions()
        {
            return LoadOptions(Storage);
        }

        private void OptNextReference_RestoreDefaults(object sender, OptionsPageEventArgs ea)
        {
            TransferToControls(NextReferenceOptions.GetDefaults());
        }

        private void OptNextReference_PreparePage(object sender, OptionsPageStorageEventArgs ea)
        {
            TransferToControls(LoadOptions(ea.Storage));
        }

        private void OptNextReference_CommitChanges(object sender, CommitChangesEventArgs ea)
        {
            NextReferenceOptions options = GetFromControls();
            // The storage from the event arguments is disposed once the options are saved.
            using (DecoupledStorage storage = ea.Storage)
            {
                options.Save(storage);
            }
        }
        public OptNextReference()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Both check boxes start checked, matching the plug-in's initial field values.
        /// </summary>
        private void InitializeComponent()
        {
            this.chkStartOfFieldDeclarations = new CheckEdit();
            this.chkVisualizeProcessing = new CheckEdit();
            ((System.ComponentModel.ISupportInitialize)(this.chkStartOfFieldDeclarations.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkVisualizeProcessing.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            // 
            // chkStartOfFieldDeclarations
            // 
            this.chkStartOfFieldDeclarations.EditValue = true;
            this.chkStartOfFieldDeclarations.Location = new System.Drawing.Point(17, 21);
            this.chkStartOfFieldDeclarations.Name = "chkStartOfFieldDeclarations";
            this.chkStartOfFieldDeclarations.Properties.Caption = "Suppress availability when the caret is at the start of field declarations.";
            this.chkStartOfFieldDeclarations.Size = new System.Drawing.Size(486, 18);
            this.chkStartOfFieldDeclarations.TabIndex = 0;
            // 
            // chkVisualizeProcessing
            // 
            this.chkVisualizeProcessing.EditValue = true;
            this.chkVisualizeProcessing.Location = new System.Drawing.Point(17, 45);
            this.chkVisualizeProcessing.Name = "chkVisualizeProcessing";
            this.chkVisualizeProcessing.Properties.Caption = "Visualize references search.";
            this.chkVisualizeProcessing.Size = new System.Drawing.Size(486, 18);
            this.chkVisualizeProcessing.TabIndex = 1;
            // 
            // OptNextReference
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.Controls.Add(this.chkVisualizeProcessing);
            this.Controls.Add(this.chkStartOfFieldDeclarations);
            this.Name = "OptNextReference";
            this.PreparePage += new OptionsPage.PreparePageEventHandler(this.OptNextReference_PreparePage);
            this.RestoreDefaults += new OptionsPage.RestoreDefaultsEventHandler(this.OptNextReference_RestoreDefaults);
            this.CommitChanges += new OptionsPage.CommitChangesEventHandler(this.OptNextReference_CommitChanges);
            ((System.ComponentModel.ISupportInitialize)(this.chkStartOfFieldDeclarations.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkVisualizeProcessing.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);

        }

        private CheckEdit chkStartOfFieldDeclarations;
        private CheckEdit chkVisualizeProcessing;
        private IContainer components;

    }
}
