/*
 * Adds an About command that opens the About dialog, and after the host's load event warns about
 * evaluation assemblies near expiry. InitializeComponent binds the action to its handler, and
 * InitializePlugIn subscribes the load handler. That handler lists assemblies expiring within the
 * warning window at most once per calendar day, keeping the last warning date in option storage.
 * It then sets a default community folder if none is defined.
 */
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Menus;
using DevExpress.SolriNex.PlugInCore;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.SolriNex.Common;

namespace MelmeTix
{
    public class AboutPlugIn : StandardPlugIn
    {
        private DevExpress.SolriNex.Core.Action actAbout;
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Warning window in days, shared by the expiry test and the list of expiring assemblies.
        /// </summary>
        int _DaysToWarn = 10;

        public AboutPlugIn()
        {
            InitializeComponent();
        }

        #region InitializePlugIn
        public override void InitializePlugIn()
        {
            base.InitializePlugIn();

            // The expiry check and folder default wait for ZenmeRix to finish loading, because they
            // need the evaluation assemblies and the option storage.
            EventNexus.ZenmeRixLoaded += EventNexus_SolriNexLoaded;
        }
        #endregion
        #region FinalizePlugIn
        public override void FinalizePlugIn()
        {
            base.FinalizePlugIn();
        }
        #endregion

        #region InitializeComponent
        /// <summary>
        /// The action is created in the components container, so Dispose releases it.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(AboutPlugIn));
            this.actAbout = new DevExpress.SolriNex.Core.Action(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.actAbout)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // actAbout
            // 
            this.actAbout.ActionName = "About";
            this.actAbout.ButtonText = "&About...";
            this.actAbout.CommonMenu = DevExpress.SolriNex.Menus.VsCommonBar.CommonMenu;
            this.actAbout.Description = "Brings up the About box";
            this.actAbout.Image = ((System.Drawing.Bitmap)(resources.GetObject("actAbout.Image")));
            this.actAbout.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(254)))), ((int)(((byte)(0)))));
            this.actAbout.RegisterInVS = false;
            this.actAbout.Execute += new DevExpress.SolriNex.Core.CommandExecuteEventHandler(this.actAbout_Execute);
            ((System.ComponentModel.ISupportInitialize)(this.actAbout)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

        }
        #endregion
        #region Dispose
        protected override void Dispose(bool aDisposing)
        {
            if (aDisposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(aDisposing);
        }
        #endregion

        #region actAbout_Execute
        private void actAbout_Execute(DevExpress.SolriNex.Core.ExecuteEventArgs ea)
        {
            About  oAboutForm = new About ();

            oAboutForm.ShowDialog(SolriNex.IDE);
        }
        #endregion
        #region AssembliesExpireWithinDays
        /// <summary>
        /// Returns true on the first match; with no evaluation assemblies it returns false and no
        /// warning is shown.
        /// </summary>
        private bool AssembliesExpireWithinDays(int days)
        {
            TimeSpan timeSpan = new TimeSpan(days, 0, 0, 0, 0);
            foreach(IPlugInAssembly plugInAssembly in SolriNex.Assembly.EvaluationAssemblies)
            {
                // For example, an expiry 3 days away gives about 3 days, which is under 10, so it
                // matches; an expiry already past gives a negative span and matches too.
                if(plugInAssembly.ExpirationDate - DateTime.Now < timeSpan)
                   return true;
            }
            return false;
        }
        #endregion
        #region EventNexus_SolriNexLoaded
        private void EventNexus_SolriNexLoaded(ZenmeRixLoadedEventArgs ea)
        {
            if (AssembliesExpireWithinDays(_DaysToWarn))
            {
                using (DecoupledStorage lclStorage = SolriNex.Options.GetStorage("Core", "Evaluation"))
                {
                    DateTime lclLastWarning = lclStorage.ReadDateTime("Expiration", "LastWarning");
                    DateTime lclToday = DateTime.Now;
                    // Comparing only the date parts keeps the dialog to once per day, whatever the
                    // time.
                    if (lclLastWarning.Date != lclToday.Date)
                    {
                        FrmEvalPluginsWillExpireSoon frmSoon = new FrmEvalPluginsWillExpireSoon();
                        TimeSpan timeSoon = new TimeSpan(_DaysToWarn, 0, 0, 0, 0);
                        // Repeats the expiry test to fill the list, reading DateTime.Now again.
                        foreach (IPlugInAssembly plugInAssembly in SolriNex.Assembly.EvaluationAssemblies)
                            if (plugInAssembly.ExpirationDate - DateTime.Now < timeSoon)
                                frmSoon.lstExpiringPlugIns.Items.Add(plugInAssembly);
                        frmSoon.ShowDialog(SolriNex.IDE);
                        // This is written only after the dialog closes, so an exception while
                        // showing it means no date is stored.
                        lclStorage.WriteDateTime("Expiration", "LastWarning", lclToday);
                    }
                }
            }
            // Runs whether or not a warning was shown.
            if (!CommunityFolderHelper.IsFoderDefined())
            {
               CommunityFolderHelper.SetDefaultPath();
            }
        }
        #endregion
    }
}
