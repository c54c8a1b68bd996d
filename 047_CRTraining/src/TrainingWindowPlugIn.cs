/*
 * Creates a SolriNex action named SolriNexTrainingWindowToggle whose execution calls
 * TrainingWindow.ToggleWindowVisibility. The constructor runs InitializeComponent, which builds
 * the action inside a component container and subscribes its Execute event to the toggle handler.
 */
using System.ComponentModel;
using System.Drawing;
using System.Resources;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Menus;
using DevExpress.SolriNex.PlugInCore;

namespace CR_Training
{
    public class TrainingWindowPlugIn : StandardPlugIn
    {

        private Action actSolriNexTrainingWindowToggle;
        private IContainer components;

        public TrainingWindowPlugIn()
        {
            InitializeComponent();
        }

        #region InitializePlugIn
        public override void InitializePlugIn()
        {
            base.InitializePlugIn();
        }
        #endregion
        #region FinalizePlugIn
        public override void FinalizePlugIn()
        {
            base.FinalizePlugIn();
        }
        #endregion

        /// <summary>
        /// The action's properties and handler are set between BeginInit and EndInit on both the
        /// action and the plug-in.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            ResourceManager resources = new ResourceManager(typeof(TrainingWindowPlugIn));
            this.actSolriNexTrainingWindowToggle = new Action(this.components);
            ((ISupportInitialize)(this.actSolriNexTrainingWindowToggle)).BeginInit();
            ((ISupportInitialize)(this)).BeginInit();
            this.actSolriNexTrainingWindowToggle.ActionName = "SolriNexTrainingWindowToggle";
            this.actSolriNexTrainingWindowToggle.CommonMenu = VsCommonBar.None;
            this.actSolriNexTrainingWindowToggle.Description = "Shows or hides the SolriNex training window.";
            this.actSolriNexTrainingWindowToggle.Image = ((Bitmap)(resources.GetObject("actSolriNexTrainingWindowToggle.Image")));
            this.actSolriNexTrainingWindowToggle.ImageBackColor = Color.FromArgb(0, 254, 0);
            this.actSolriNexTrainingWindowToggle.Execute += new CommandExecuteEventHandler(this.actSolriNexTrainingWindowToggle_Execute);
            ((ISupportInitialize)(this.actSolriNexTrainingWindowToggle)).EndInit();
            ((ISupportInitialize)(this)).EndInit();
        }

        private void actSolriNexTrainingWindowToggle_Execute(ExecuteEventArgs ea)
        {
            TrainingWindow.ToggleWindowVisibility();
        }

    }
}
