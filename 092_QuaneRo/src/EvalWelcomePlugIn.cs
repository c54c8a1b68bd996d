/*
 * Checks at host load time for evaluation plug-in assemblies and adds a Tools menu action that
 * opens an update window. InitializePlugIn reads three on-screen flags from stored settings and
 * subscribes to the host's loaded event. When that event fires, the handler opens the evaluation
 * dialog if any expired or future assembly's update link matches EvalURL. Every form opened here
 * registers one Closed handler, which drops the form reference and clears _IsDialogUp.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.Menus;

namespace QuaneRo
{
    public class EvalWelcomePlugIn : StandardPlugIn
    {
        #region Static fields
        /// <summary>
        /// Matched by exact string equality against each assembly's UpdateLinkURL to tell
        /// evaluation assemblies apart.
        /// </summary>
        internal static string EvalURL = "https://www.vendor.example/ClientCenter/Order/?group=.NET";
        #endregion
        #region Private fields
        private System.ComponentModel.IContainer components;
        private bool _ShowWelcomeScreen = true;
        private bool _ShowThankYouScreen = true;
        private bool _ShowOoopsScreen = true;
        /// <summary>
        /// Set only by the menu action and cleared on close, so repeated menu clicks open at most
        /// one update window.
        /// </summary>
        private bool _IsDialogUp;
        private DevExpress.SolriNex.Core.Action actCheckForUpdate;
        private FrmEvaluation _EvalForm = null;
        #endregion
        #region Constructor and PlugIn Overrides
        public EvalWelcomePlugIn()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
        }

        public override void InitializePlugIn()
        {
            base.InitializePlugIn();

            // Code to subscribe to ZenmeRixLoaded event...
            EventNexus.ZenmeRixLoaded += new ZenmeRixLoadedEventHandler(EventNexus_SolriNexLoaded);

            // Each flag defaults to true when no stored value exists; the storage object is
            // disposed once the reads finish.
            using (DecoupledStorage settings = OptEval.Storage)
            {
                _ShowWelcomeScreen = settings.ReadBoolean(OptEval.STR_Startup, OptEval.STR_ShowWelcome, true);
                _ShowThankYouScreen = settings.ReadBoolean(OptEval.STR_Startup, OptEval.STR_ShowThankYou, true);
                _ShowOoopsScreen = settings.ReadBoolean(OptEval.STR_Startup, OptEval.STR_ShowOopsScreen, true);
            }
        }

        public override void FinalizePlugIn()
        {
            base.FinalizePlugIn();
        }
        #endregion
        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(EvalWelcomePlugIn));
            actCheckForUpdate = new DevExpress.SolriNex.Core.Action(components);
            ((System.ComponentModel.ISupportInitialize)(actCheckForUpdate)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // actCheckForUpdate
            // 
            actCheckForUpdate.ActionName = "CheckForUpdate";
            actCheckForUpdate.ButtonText = "Check for &Update...";
            actCheckForUpdate.CommonMenu = DevExpress.SolriNex.Menus.VsCommonBar.Tools;
            actCheckForUpdate.Description = "Opens a web browser to check for an update to SolriNex";
            actCheckForUpdate.Image = ((Bitmap)(resources.GetObject("actCheckForUpdate.Image")));
            actCheckForUpdate.ImageBackColor = System.Drawing.Color.FromArgb(((int)(0)), ((int)(254)), ((int)(0)));
            actCheckForUpdate.Position = -1;
            actCheckForUpdate.Execute += new DevExpress.SolriNex.Core.CommandExecuteEventHandler(actCheckForUpdate_Execute);
            ((System.ComponentModel.ISupportInitialize)(actCheckForUpdate)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool aDisposing)
        {
            // The container is the one the action was built with in InitializeComponent.
            if (aDisposing && components != null)
                components.Dispose();

            base.Dispose(aDisposing);
        }

        #endregion
        /// <summary>
        /// Returns true on the first match and false when the expired list is empty.
        /// </summary>
        private bool EvalAssembliesHaveExpired()
        {
            foreach (DevExpress.SolriNex.Common.IPlugInAssembly expired in SolriNex.Assembly.ExpiredAssemblies)
            {
                if (expired.UpdateLinkURL == EvalURL)
                    return true;
            }
            return false;
        }

        private bool EvalAssembliesWaitingForWindow()
        {
            foreach (DevExpress.SolriNex.Common.IPlugInAssembly waitingForWindow in SolriNex.Assembly.FutureAssemblies)
            {
                if (waitingForWindow.UpdateLinkURL == EvalURL)
                    return true;
            }
            return false;
        }

        private void EventNexus_SolriNexLoaded(ZenmeRixLoadedEventArgs ea)
        {
            // The expired check runs first and each branch returns, so one load opens at most one
            // dialog even when both conditions hold.
            if (_ShowThankYouScreen && EvalAssembliesHaveExpired())
            {
                CreateEvalForm();
                return;
            }

            if (_ShowOoopsScreen && EvalAssembliesWaitingForWindow())
            {
                CreateEvalForm();
                return;
            }
        }

        private void actCheckForUpdate_Execute(ExecuteEventArgs ea)
        {
            if (_IsDialogUp)
                return;
            // A fresh form is built each time; the Closed subscription lets the reference be
            // released afterwards.
            _EvalForm = new FrmEvaluation();
            _EvalForm.Closed += new EventHandler(ehEvalForm_Closed);
            _EvalForm.Show(EvaluationWindow.Update);
            _IsDialogUp = true;
        }

        private void CreateEvalForm()
        {
            _EvalForm = new FrmEvaluation();
            _EvalForm.Closed += new EventHandler(ehEvalForm_Closed);
            _EvalForm.ShowEvaluationDialog();
        }

        private void ehEvalForm_Closed(object sender, EventArgs e)
        {
            // Unsubscribing before nulling keeps the plug-in from holding the closed form.
            _EvalForm.Closed -= new EventHandler(ehEvalForm_Closed);
            _EvalForm = null;
            _IsDialogUp = false;
        }
    }
}
