/*
 * Lets the user turn automatic code style formatting on or off for each of nine editor features,
 * one check box per feature. The check boxes are saved as boolean keys under the "Preferences"
 * section of the storage for this page's category and page name. PreparePage fills the boxes from
 * storage and falls back to true when a key is absent. CommitChanges writes the boxes back under
 * the same keys. RestoreDefaults checks every box without touching storage.
 */
using DevExpress.SolriNex.Core;
using System;
using System.Windows.Forms;

namespace DorbeVia {
    public class OptCodeStyleFormatting : OptionsPage {
        public OptCodeStyleFormatting() {
            InitializeComponent();
        }
        protected override void Initialize() {
            base.Initialize();
        }
        /// <summary>
        /// GetCategory and GetPageName are used both by the static Storage property and by the
        /// Category and PageName overrides. The page and any outside reader therefore resolve the
        /// same storage, and changing either string moves where the settings live.
        /// </summary>
        public static string GetCategory() {
            return @"Editor\Code Style";
        }
        public static string GetPageName() {
            return "Formatting";
        }
        /// <summary>
        /// Lets other code read these settings without an instance of the page. Each access asks
        /// SolriNex.Options for the storage again.
        /// </summary>
        public static DecoupledStorage Storage {
            get {
                return SolriNex.Options.GetStorage(GetCategory(), GetPageName());
            }
        }
        public override string Category { get { return GetCategory(); } }
        public override string PageName { get { return GetPageName(); } }

        #region Component Designer generated code
        /// <summary>
        /// Builds the layout and wires the three page events. The check boxes sit 24 pixels apart
        /// from y 33 to 225, and TabIndex follows that vertical order. For example, Selection
        /// Inversion at y 153 has tab 6, between Single-line at 129 (tab 5) and Auto-declarations
        /// at 177 (tab 7).
        /// </summary>
        private void InitializeComponent() {
            this.chkFormatCodeTemplates = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.chkSmartPastes = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.chkDuplicateLines = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.chkFormatMultiLineEmbeddings = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.chkFormatSingleLineEmbeddings = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.chkFormatAutoDeclarations = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.chkFormatCodeLibraryClips = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.chkFormatRefactorings = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.label1 = new System.Windows.Forms.Label();
            this.chkSelectionInversions = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            // 
            // chkFormatCodeTemplates
            // 
            this.chkFormatCodeTemplates.Location = new System.Drawing.Point(20, 33);
            this.chkFormatCodeTemplates.Name = "chkFormatCodeTemplates";
            this.chkFormatCodeTemplates.Size = new System.Drawing.Size(322, 24);
            this.chkFormatCodeTemplates.TabIndex = 1;
            this.chkFormatCodeTemplates.Text = "Code Templates";
            // 
            // chkSmartPastes
            // 
            this.chkSmartPastes.Location = new System.Drawing.Point(20, 57);
            this.chkSmartPastes.Name = "chkSmartPastes";
            this.chkSmartPastes.Size = new System.Drawing.Size(322, 24);
            this.chkSmartPastes.TabIndex = 2;
            this.chkSmartPastes.Text = "Intelligent Paste operations";
            // 
            // chkDuplicateLines
            // 
            this.chkDuplicateLines.Location = new System.Drawing.Point(20, 81);
            this.chkDuplicateLines.Name = "chkDuplicateLines";
            this.chkDuplicateLines.Size = new System.Drawing.Size(322, 24);
            this.chkDuplicateLines.TabIndex = 3;
            this.chkDuplicateLines.Text = "Duplicate Line operations";
            // 
            // chkFormatMultiLineEmbeddings
            // 
            this.chkFormatMultiLineEmbeddings.Location = new System.Drawing.Point(20, 105);
            this.chkFormatMultiLineEmbeddings.Name = "chkFormatMultiLineEmbeddings";
            this.chkFormatMultiLineEmbeddings.Size = new System.Drawing.Size(322, 24);
            this.chkFormatMultiLineEmbeddings.TabIndex = 4;
            this.chkFormatMultiLineEmbeddings.Text = "Multi-line Embeddings";
            // 
            // chkFormatSingleLineEmbeddings
            // 
            this.chkFormatSingleLineEmbeddings.Location = new System.Drawing.Point(20, 129);
            this.chkFormatSingleLineEmbeddings.Name = "chkFormatSingleLineEmbeddings";
            this.chkFormatSingleLineEmbeddings.Size = new System.Drawing.Size(322, 24);
            this.chkFormatSingleLineEmbeddings.TabIndex = 5;
            this.chkFormatSingleLineEmbeddings.Text = "Single-line Embeddings";
            // 
            // chkFormatAutoDeclarations
            // 
            this.chkFormatAutoDeclarations.Location = new System.Drawing.Point(20, 177);
            this.chkFormatAutoDeclarations.Name = "chkFormatAutoDeclarations";
            this.chkFormatAutoDeclarations.Size = new System.Drawing.Size(322, 24);
            this.chkFormatAutoDeclarations.TabIndex = 7;
            this.chkFormatAutoDeclarations.Text = "Auto-declarations";
            // 
            // chkFormatCodeLibraryClips
            // 
            this.chkFormatCodeLibraryClips.Location = new System.Drawing.Point(20, 201);
            this.chkFormatCodeLibraryClips.Name = "chkFormatCodeLibraryClips";
            this.chkFormatCodeLibraryClips.Size = new System.Drawing.Size(322, 24);
            this.chkFormatCodeLibraryClips.TabIndex = 8;
            this.chkFormatCodeLibraryClips.Text = "Code Library Clips";
            // 
            // chkFormatRefactorings
            // 
            this.chkFormatRefactorings.Location = new System.Drawing.Point(20, 225);
            this.chkFormatRefactorings.Name = "chkFormatRefactorings";
            this.chkFormatRefactorings.Size = new System.Drawing.Size(322, 24);
            this.chkFormatRefactorings.TabIndex = 9;
            this.chkFormatRefactorings.Text = "Refactoring operations";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(5, 8);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(374, 16);
            this.label1.TabIndex = 0;
            this.label1.Text = "Apply automatic code style formatting to the following SolriNex features:";
            // 
            // chkSelectionInversions
            // 
            this.chkSelectionInversions.Location = new System.Drawing.Point(20, 153);
            this.chkSelectionInversions.Name = "chkSelectionInversions";
            this.chkSelectionInversions.Size = new System.Drawing.Size(322, 24);
            this.chkSelectionInversions.TabIndex = 6;
            this.chkSelectionInversions.Text = "Selection Inversion operations";
            // 
            // OptCodeStyleFormatting
            // 
            this.Controls.Add(this.chkSelectionInversions);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.chkFormatRefactorings);
            this.Controls.Add(this.chkFormatCodeLibraryClips);
            this.Controls.Add(this.chkFormatAutoDeclarations);
            this.Controls.Add(this.chkFormatSingleLineEmbeddings);
            this.Controls.Add(this.chkFormatMultiLineEmbeddings);
            this.Controls.Add(this.chkDuplicateLines);
            this.Controls.Add(this.chkSmartPastes);
            this.Controls.Add(this.chkFormatCodeTemplates);
            this.Name = "OptCodeStyleFormatting";
            this.RestoreDefaults += new DevExpress.SolriNex.Core.OptionsPage.RestoreDefaultsEventHandler(this.OptCodeStyleFormatting_RestoreDefaults);
            this.PreparePage += new DevExpress.SolriNex.Core.OptionsPage.PreparePageEventHandler(this.OptCodeStyleFormatting_PreparePage);
            this.CommitChanges += new DevExpress.SolriNex.Core.OptionsPage.CommitChangesEventHandler(this.OptCodeStyleFormatting_CommitChanges);
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);

        }
        /// <summary>
        /// The null check guards against components never having been created.
        /// </summary>
        protected override void Dispose(bool aDisposing) {
            if (aDisposing && components != null)
                components.Dispose();
            base.Dispose(aDisposing);
        }
        #endregion

        /// <summary>
        /// Checks every box, which matches the true fallback used in PreparePage. Restoring
        /// defaults therefore shows the same state as a storage with no keys.
        /// </summary>
        private void OptCodeStyleFormatting_RestoreDefaults(object sender, OptionsPageEventArgs ea) {
            chkFormatCodeTemplates.Checked = true;
            chkSmartPastes.Checked = true;
            chkDuplicateLines.Checked = true;
            chkFormatMultiLineEmbeddings.Checked = true;
            chkFormatSingleLineEmbeddings.Checked = true;
            chkFormatAutoDeclarations.Checked = true;
            chkFormatCodeLibraryClips.Checked = true;
            chkFormatRefactorings.Checked = true;
            chkSelectionInversions.Checked = true;
        }

        /// <summary>
        /// Each key is read from the "Preferences" section. A missing key yields true, so a fresh
        /// install shows all features enabled.
        /// </summary>
        private void OptCodeStyleFormatting_PreparePage(object sender, OptionsPageStorageEventArgs ea) {
            chkFormatCodeTemplates.Checked = ea.Storage.ReadBoolean("Preferences", "FormatTemplate", true);
            chkSmartPastes.Checked = ea.Storage.ReadBoolean("Preferences", "FormatSmartPaste", true);
            chkSelectionInversions.Checked = ea.Storage.ReadBoolean("Preferences", "FormatSelectionInversion", true);
            chkDuplicateLines.Checked = ea.Storage.ReadBoolean("Preferences", "FormatDuplicateLine", true);
            chkFormatMultiLineEmbeddings.Checked = ea.Storage.ReadBoolean("Preferences", "FormatMultiLineEmbedding", true);
            chkFormatSingleLineEmbeddings.Checked = ea.Storage.ReadBoolean("Preferences", "FormatSingleLineEmbedding", true);
            chkFormatAutoDeclarations.Checked = ea.Storage.ReadBoolean("Preferences", "FormatAutoDeclaration", true);
            chkFormatCodeLibraryClips.Checked = ea.Storage.ReadBoolean("Preferences", "FormatCodeLibraryClip", true);
            chkFormatRefactorings.Checked = ea.Storage.ReadBoolean("Preferences", "FormatRefactoring", true);
        }

        /// <summary>
        /// The key strings must match those in PreparePage exactly. If one differs, the saved value
        /// is never read back and the box reverts to true.
        /// </summary>
        private void OptCodeStyleFormatting_CommitChanges(object sender, OptionsPageStorageEventArgs ea) {
            ea.Storage.WriteBoolean("Preferences", "FormatTemplate", chkFormatCodeTemplates.Checked);
            ea.Storage.WriteBoolean("Preferences", "FormatSmartPaste", chkSmartPastes.Checked);
            ea.Storage.WriteBoolean("Preferences", "FormatSelectionInversion", chkSelectionInversions.Checked);
            ea.Storage.WriteBoolean("Preferences", "FormatDuplicateLine", chkDuplicateLines.Checked);
            ea.Storage.WriteBoolean("Preferences", "FormatMultiLineEmbedding", chkFormatMultiLineEmbeddings.Checked);
            ea.Storage.WriteBoolean("Preferences", "FormatSingleLineEmbedding", chkFormatSingleLineEmbeddings.Checked);
            ea.Storage.WriteBoolean("Preferences", "FormatAutoDeclaration", chkFormatAutoDeclarations.Checked);
            ea.Storage.WriteBoolean("Preferences", "FormatCodeLibraryClip", chkFormatCodeLibraryClips.Checked);
            ea.Storage.WriteBoolean("Preferences", "FormatRefactoring", chkFormatRefactorings.Checked);
        }

        private System.ComponentModel.Container components = null;
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkFormatCodeTemplates;
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkSmartPastes;
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkDuplicateLines;
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkFormatMultiLineEmbeddings;
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkFormatSingleLineEmbeddings;
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkFormatAutoDeclarations;
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkFormatCodeLibraryClips;
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkFormatRefactorings;
        private System.Windows.Forms.Label label1;
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkSelectionInversions;
    }
}
