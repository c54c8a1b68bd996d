/*
 * Provides the options page for the case-block refactoring, which keeps one setting, whether to
 * generate a default case block, in sync with a checkbox. InitializeComponent wires the
 * PreparePage, RestoreDefaults and CommitChanges events to the handlers below. Prepare loads the
 * stored settings into the checkbox, restore shows the defaults, and commit saves the checkbox
 * value. The category and page name are joined to locate both the storage and the page path that
 * Show opens.
 */
using System;
using System.Windows.Forms;
using DevExpress.SolriNex.Core;
namespace Refactor_CreateCaseBlocks {
    [UserLevel(UserLevel.NewUser)]
    public partial class OptCreateCaseBlocks : OptionsPage {
        protected override void Initialize() {
            base.Initialize();
        }
        public static string GetCategory() {
            return "Editor\\Refactoring";
        }
        public static string GetPageName() {
            return "Create Case Blocks";
        }
        private void UpdateUI(CreateCaseBlocksSettings settings) {
            chkGenerateDefaultBlock.Checked = settings.GenerateDefaultBlock;
        }
        private void OptCreateCaseBlocks_PreparePage(object sender, OptionsPageStorageEventArgs ea) {
            // Reads from the storage passed with the event, not from the static Storage property.
            CreateCaseBlocksSettings settings = CreateCaseBlocksSettings.LoadFrom(ea.Storage);
            UpdateUI(settings);
        }
        private void OptCreateCaseBlocks_CommitChanges(object sender, CommitChangesEventArgs ea) {
            // Settings are written to this page's own storage, and the using block
            // disposes it once they are saved.
            using (DecoupledStorage storage = Storage) {
                CreateCaseBlocksSettings settings = new CreateCaseBlocksSettings();
                settings.GenerateDefaultBlock = chkGenerateDefaultBlock.Checked;
                settings.Save(storage);
            }
        }
        private void OptCreateCaseBlocks_RestoreDefaults(object sender, OptionsPageEventArgs ea) {
            // Only the checkbox changes here; nothing is written until CommitChanges runs.
            CreateCaseBlocksSettings settings = CreateCaseBlocksSettings.GetDefault();
            UpdateUI(settings);
        }
        public OptCreateCaseBlocks() {
            InitializeComponent();
        }
        /// <summary>
        /// Each read calls GetStorage again.
        /// </summary>
        static public DecoupledStorage Storage { get { return SolriNex.Options.GetStorage(GetCategory(), GetPageName()); } }
        public override string Category { get { return GetCategory(); } }
        public override string PageName { get { return GetPageName(); } }
        /// <summary>
        /// Yields "Editor\Refactoring\Create Case Blocks", the argument Show passes to the Options
        /// command.
        /// </summary>
        public static String FullPath { get { return GetCategory() + @"\" + GetPageName(); } }
        public static void Show() {
            SolriNex.Command.Execute("Options", FullPath);
        }
    }
}
