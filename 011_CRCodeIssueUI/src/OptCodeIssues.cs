/*
 * Shows the code issue settings as an options page, moving a CodeIssueOptions object between the
 * controls and a storage. PreparePage loads the options into the controls, CommitChanges clears
 * the page storage and saves the controls' values, and RestoreDefaults resets only the controls.
 * The static members locate storage by category and page name, so other code can load, save or
 * open this page without an instance.
 */
using System;
using System.Windows.Forms;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using DevExpress.SolriNex.Core;

namespace CR_CodeIssueUI
{
    [UserLevel(UserLevel.NewUser)]
    public partial class OptCodeIssues : OptionsPage
    {
        #region Storage
        /// <summary>
        /// Each read asks SolriNex.Options for a storage again; the callers here dispose it after
        /// one load or save.
        /// </summary>
        public static DecoupledStorage Storage
        {
            get
            {
                return SolriNex.Options.GetStorage(GetCategory(), GetPageName());
            }
        }
        #endregion
        #region Category & PageName methods

        public static string GetCategory()
        { return @"Editor\Code Analysis"; }
        public static string GetPageName()
        { return "Code Issues"; }

        public override string Category
        {
            get { return GetCategory(); }
        }

        public override string PageName
        {
            get { return GetPageName(); }
        }

        public static string FullPath
        {
            // Gives "Editor\Code Analysis\Code Issues", the path Show passes to the Options
            // command.
            get { return GetCategory() + "\\" + GetPageName(); }
        }

        #endregion

        public OptCodeIssues()
        {
            InitializeComponent();
        }

        protected override void Initialize()
        {
            base.Initialize();
        }

        private void UpdateUI()
        {
            // chkCheckDesignerFiles is not touched here, so it stays usable while chkEnabled is
            // unchecked.
            bool ok = chkEnabled.Checked;
            chkSolutionWide.Enabled = ok;
            spinFiles.Enabled = ok;
            spinPixels.Enabled = ok;
            chkEnableBar.Enabled = ok;
            // The panel needs chkSolutionWide both checked and enabled, so unchecking chkEnabled
            // disables the panel even while chkSolutionWide stays checked.
            pnlWideAnalysisOptions.Enabled = chkSolutionWide.Checked && chkSolutionWide.Enabled;
        }

        private void TransferToControls(CodeIssueOptions options)
        {
            // Null leaves the controls as they were.
            if (options == null)
                return;

            chkEnabled.Checked = options.Enabled;
            chkSolutionWide.Checked = options.SolutionWide;
            chkEnableBar.Checked = options.ShowProjectBar;
            spinPixels.Value = options.PixelsCount;
            spinFiles.Value = options.FilesCount;
            chkCheckDesignerFiles.Checked = options.CheckDesignerGeneratedFiles;
        }

        private CodeIssueOptions GetFromControls()
        {
            CodeIssueOptions result = new CodeIssueOptions();
            result.Enabled = chkEnabled.Checked;
            result.SolutionWide = chkSolutionWide.Checked;
            result.ShowProjectBar = chkEnableBar.Checked;
            // Both spin editors have IsFloatValue false, so the casts to int keep the whole number
            // shown.
            result.PixelsCount = (int)spinPixels.Value;
            result.FilesCount = (int)spinFiles.Value;
            result.CheckDesignerGeneratedFiles = chkCheckDesignerFiles.Checked;
            return result;
        }

        private static CodeIssueOptions LoadOptions(DecoupledStorage storage)
        {
            CodeIssueOptions result = new CodeIssueOptions();
            // The using disposes the storage it is given, so the caller must not use it after this
            // call.
            using (storage)
                result.Load(storage);
            return result;
        }

        public static CodeIssueOptions LoadOptions()
        {
            return LoadOptions(Storage);
        }

        public static void SaveOptions(CodeIssueOptions options)
        {
            if (options == null)
                return;

            using (DecoupledStorage storage = Storage)
                options.Save(storage);
        }

        private void OptCodeIssues_PreparePage(object sender, OptionsPageStorageEventArgs ea)
        {
            CodeIssueOptions options = new CodeIssueOptions();
            // Reads from the storage that comes with the page event, not from the static Storage
            // property.
            options.Load(ea.Storage);
            TransferToControls(options);
            // Runs after the transfer so that enablement matches the loaded checkbox states.
            UpdateUI();
        }

        private void OptCodeIssues_CommitChanges(object sender, OptionsPageStorageEventArgs ea)
        {
            // Clearing first leaves the storage holding only what Save writes next.
            ea.Storage.Clear();
            CodeIssueOptions options = GetFromControls();
            options.Save(ea.Storage);
        }

        private void OptCodeIssues_RestoreDefaults(object sender, OptionsPageEventArgs ea)
        {
            // Only the controls change here; nothing reaches storage until the page commits.
            TransferToControls(CodeIssueOptions.Default);
        }

        public static void Show()
        {
            SolriNex.Command.Execute("Options", FullPath);
        }

        private void chkEnabled_CheckedChanged(object sender, EventArgs e)
        {
            UpdateUI();
        }

        private void chkSolutionWide_CheckedChanged(object sender, EventArgs e)
        {
            UpdateUI();
        }
    }
}
