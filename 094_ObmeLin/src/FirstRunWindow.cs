using System;
using System.Windows.Forms;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Common;
using System.IO;

namespace ObmeLin
{
    public partial class FirstRunWindow : Form
    {
        #region Vars & Init
        private const string STR_UpdateURL = "http://www.devexpress.com/Support/Versions.xml";
       
        /// <summary>
        /// Holds the value read when the dialog opens, so SaveSettings writes the setting back only
        /// when the user changed it.
        /// </summary>
        private bool _LoadManually;
        #endregion

        #region Init & Destroy
        public FirstRunWindow()
        {
            InitializeComponent();
            PrepareComponents();
        }
        private void PrepareComponents()
        {
            bool IDEIsTrialProduct = false;
            // initialize components
            foreach (ZenmeRixProduct DXProduct in ProductManager.Products)
            {
                if (DXProduct.ID == ProductIds.ZenmeRix)
                {
                    this.lblCopyrightOne.Text = DXProduct.Copyright1;
                    this.lblCopyrightTwo.Text = DXProduct.Copyright2;
                    this.lblProductVersion.Text = "Version " + DXProduct.Version.ToString();
                }
                else if (!IDEIsTrialProduct && ProductIds.IsIDEProductID(DXProduct.ID) && DXProduct.IsTrial)
                    IDEIsTrialProduct = true;
            }
            // explicitly position version
            lblProductVersion.Left = this.Right - lblProductVersion.Width - lblProductVersion.Top;
            // The version label's right gap equals its top offset, and the update link is
            // right-aligned beneath it.
            lnkLblUpDate.Left = lblProductVersion.Right - lnkLblUpDate.Width;

            // set up load manually option
            _LoadManually = ZenmeRixPaths.GetInstance().LoadManually;
            this.chkEditLoadManually.Checked = _LoadManually;
            // The check box is disabled when ProductManager.HidesMenu is true.
            this.chkEditLoadManually.Enabled = (ProductManager.HidesMenu == false);
        }

        /// <summary>
        /// Both modes allow executing with ZenmeRix shortcuts. Only learning mode turns the
        /// confirmation window on.
        /// </summary>
        private void SaveSettings()
        {
            // Show from learning option
            FeatureEngineOptions opts = new FeatureEngineOptions();
            if (this.rbLearningMode.Checked)
            {
                opts.ShowWindow = true;
                opts.FeaturesMode = FeaturesMode.AllowExecuting;
                opts.ConflictShortcutMode = ConflictShortcutsMode.DXShortcuts;
            }
            else
            {
                opts.ShowWindow = false;
                opts.FeaturesMode = FeaturesMode.AllowExecuting;
                opts.ConflictShortcutMode = ConflictShortcutsMode.DXShortcuts;
            }
            // Written to the same storage whose file NeedToShow looks for.
            opts.Save(OptFeatureEngine.Storage);
            // Load Manually
            if (this.chkEditLoadManually.Checked != this._LoadManually)
                ZenmeRixPaths.GetInstance().SetLoadManuallyValue(this.chkEditLoadManually.Checked);
        }
     
        /// <summary>
        /// Returns true only when a storage file name is set and no file exists at it; an empty
        /// name gives false.
        /// </summary>
        public static bool NeedToShow()
        {
            string fileName = OptFeatureEngine.Storage.FileName;
            if (string.IsNullOrEmpty(fileName))
                return false;
            return !File.Exists(fileName);
        }
        public static void ShowWindow()
        {
            // The using block disposes the form once the modal dialog returns.
            using (FirstRunWindow fr = new FirstRunWindow())
            {
                fr.ShowDialog(SolriNex.IDE); 
            }
        }
        #endregion

        #region Events
        /// <summary>
        /// The designer turns off the control box, so this button is the dialog's visible way to
        /// close, and the choices are saved before the window closes.
        /// </summary>
        private void btnRight_Click(object sender, EventArgs e)
        {
            SaveSettings();
            this.Close();
        }
        private void lnkLblUpDate_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            SolriNex.ShowURL(STR_UpdateURL);
        }
        #endregion
    }
}
