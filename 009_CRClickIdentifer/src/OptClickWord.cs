using DevExpress.SolriNex.Core;
using System;

namespace CR_ClickIdentifer
{
    [UserLevel(UserLevel.NewUser)]
    public partial class OptClickWord : OptionsPage
    {
        protected override void Initialize()
        {
            base.Initialize();
        }

        public static string GetCategory()
        {
            return "Editor\\Navigation";
        }

        public static string GetPageName()
        {
            return "Click  Identifier";
        }

        /// <summary>
        /// The delay and position controls start hidden in the designer, so this only changes
        /// whether they are enabled.
        /// </summary>
        private void ShowHintToggle()
        {
            bool show = chkShowHint.Checked;
            seHintDelay.Enabled = show;
            rbnAtRight.Enabled = show;
            rbnOverName.Enabled = show;
        }

        private void EnabledToggle()
        {
            bool enabled = chkEnabled.Checked;
            colorHighlight.Enabled = enabled;
            chkShowHint.Enabled = enabled;
            label1.Enabled = enabled;
        }

        private void chkShowHint_CheckedChanged(object sender, EventArgs e)
        {
            ShowHintToggle();
        }

        private void OptClickWord_CommitChanges(object sender, OptionsPageStorageEventArgs ea)
        {
            using (DecoupledStorage storage = SolriNex.Options.GetStorage(GetCategory(), "Click Identifier"))
            {
                // Values go under section "Options" with keys OverlayColor, IsEnabled and
                // ShowHint, and the storage is disposed when the using block ends.
                storage.WriteColor("Options", "OverlayColor", colorHighlight.Color);
                storage.WriteBoolean("Options", "IsEnabled", chkEnabled.Checked);
                storage.WriteBoolean("Options", "ShowHint", chkShowHint.Checked);
            }
        }

        private void OptClickWord_RestoreDefaults(object sender, OptionsPageEventArgs ea)
        {
            colorHighlight.Color = System.Drawing.Color.FromArgb(129, 37, 233);
            // When this changes the value, chkEnabled_CheckedChanged re-applies the enabled state.
            chkEnabled.Checked = false;    //global default - user can change it later
            chkShowHint.Checked = false;    //global default - user can change it later
        }

        private void OptClickWord_PreparePage(object sender, OptionsPageStorageEventArgs ea)
        {
            // This runs first so the three reads below take the freshly loaded values.
            ClickWordOptions.LoadSettings();    //load current options
            colorHighlight.Color = ClickWordOptions.OverlayColor;
            chkEnabled.Checked = ClickWordOptions.IsEnabled;
            chkShowHint.Checked = ClickWordOptions.ShowHint;
            // Setting Checked raises CheckedChanged only when the value changes, so the toggle
            // runs here to sync the enabled state even when the loaded value matches the current
            // one.
            EnabledToggle();
        }

        private void chkEnabled_CheckedChanged(object sender, EventArgs e)
        {
            EnabledToggle();
        }

        public OptClickWord()
            : base()
        {
            //This call is required by the Windows Form Designer.
            InitializeComponent();
        }
        #region Convenience Methods
        /// <summary>
        /// Reads the options for this add-in found in the Options Manager and returns a DecoupledStorage object for you to query.
        /// </summary>
        public static DecoupledStorage Storage
        {
            get { return SolriNex.Options.GetStorage(GetCategory(), GetPageName()); }
        }
        public override string Category
        {
            get { return GetCategory(); }
        }
        public override string PageName
        {
            get { return GetPageName(); }
        }
        /// <summary>Returns the full path to this options, e.g. 'General\Window Layout'.</summary>
        public static string FullPath
        {
            // For example, "Editor\Navigation" and "Click  Identifier" give
            // "Editor\Navigation\Click  Identifier".
            get { return GetCategory() + @"\" + GetPageName(); }
        }
        /// <summary>Opens Visual Studio's Options dialog to this add-in's Options page.</summary>
        public static void Show()
        {
            SolriNex.Command.Execute("Options", OptClickWord.FullPath);
        }
        #endregion
    }
}
