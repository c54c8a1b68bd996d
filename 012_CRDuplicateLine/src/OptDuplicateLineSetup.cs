/*
 * Shows two check boxes for the duplicate-line options and moves their states to and from storage.
 * Preparing the page loads DuplicateLineOptions from the event's storage into the boxes.
 * Committing builds an options object from the boxes and saves it. Restoring defaults only resets
 * the boxes, so nothing is saved until a later commit. The static members build on GetCategory and
 * GetPageName, so Storage, FullPath and Show work without a page instance.
 */
using DevExpress.SolriNex.Core;
namespace CR_DuplicateLine
{
    [UserLevel(UserLevel.NewUser)]
    public partial class OptDuplicateLineSetup : OptionsPage
    {
        protected override void Initialize()
        {
            base.Initialize();
        }

        public static string GetCategory()
        {
            return @"Editor\Auto Complete";
        }
        public static string GetPageName()
        {
            return "Duplicate Line Setup";
        }

        /// <summary>
        /// Reads only the two check boxes; the page keeps no copy of the options between events.
        /// </summary>
        private DuplicateLineOptions GetOptionsFromUI()
        {
            DuplicateLineOptions result = new DuplicateLineOptions();

            result.CopyLineIfNoMatchFound = cbCopyLine.Checked;
            result.DuplicatePreviousLine = cbDuplicatePrevious.Checked;
            return result;
        }

        private void TransferOptionsToUI(DuplicateLineOptions options)
        {
            this.cbCopyLine.Checked = options.CopyLineIfNoMatchFound;
            this.cbDuplicatePrevious.Checked = options.DuplicatePreviousLine;
        }

        private void OptDuplicateLineSetup_CommitChanges(object sender, CommitChangesEventArgs ea)
        {
            DuplicateLineOptions options = GetOptionsFromUI();
            DuplicateLineOptions.Save(ea.Storage, options);
        }

        private void OptDuplicateLineSetup_PreparePage(object sender, OptionsPageStorageEventArgs ea)
        {
            DuplicateLineOptions options = DuplicateLineOptions.Load(ea.Storage);
            TransferOptionsToUI(options);
        }

        private void OptDuplicateLineSetup_RestoreDefaults(object sender, OptionsPageEventArgs ea)
        {
            DuplicateLineOptions options = DuplicateLineOptions.Default;
            TransferOptionsToUI(options);
        }

        public OptDuplicateLineSetup()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Built from the same two values that Category and PageName return.
        /// </summary>
        public static DecoupledStorage Storage
        {
            get { return DevExpress.SolriNex.Core.SolriNex.Options.GetStorage(GetCategory(), GetPageName()); }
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
        /// <summary>
        /// Joins the two values with a backslash, giving "Editor\Auto Complete\Duplicate Line
        /// Setup", which Show passes to the "Options" command.
        /// </summary>
        public static string FullPath 
        { 
            get 
            { 
                return GetCategory() + "\\" + GetPageName(); 
            } 
        }

        public static void Show()
        {
            DevExpress.SolriNex.Core.SolriNex.Command.Execute("Options", FullPath);
        }

    }
}
