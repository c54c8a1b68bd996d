/*
 * Adds a "Training Videos" item to the host's Help menu that opens a web page when chosen. The
 * constructor builds the action and wires its Execute handler. Plug-in start-up and shutdown just
 * defer to the base class.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using Debug = System.Diagnostics.Debug;

namespace CR_TrainingVideos {
    public partial class TrainingVideosPlugIn : StandardPlugIn {
        IContainer components;
        DevExpress.SolriNex.Core.Action actShowTrainingVideos;

        public TrainingVideosPlugIn() {
            InitializeComponent();
        }
        /// <summary>
        /// Settings are set between BeginInit and EndInit calls, so the action and plug-in apply
        /// them together.
        /// </summary>
        void InitializeComponent() {
            components = new System.ComponentModel.Container();
            actShowTrainingVideos = new DevExpress.SolriNex.Core.Action(components);
            ((System.ComponentModel.ISupportInitialize)(actShowTrainingVideos)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            //
            // actShowTrainingVideos
            //
            this.actShowTrainingVideos.ActionName = "ShowTrainingVideos";
            this.actShowTrainingVideos.ButtonText = "Training &Videos...";
            this.actShowTrainingVideos.CommonMenu = DevExpress.SolriNex.Menus.VsCommonBar.Help;
            this.actShowTrainingVideos.Image = null;
            this.actShowTrainingVideos.ImageBackColor = System.Drawing.Color.Empty;
            this.actShowTrainingVideos.Position = 4;
            this.actShowTrainingVideos.Execute += new DevExpress.SolriNex.Core.CommandExecuteEventHandler(this.actShowTrainingVideos_Execute);
            ((System.ComponentModel.ISupportInitialize)(actShowTrainingVideos)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

        }
        public override void InitializePlugIn() {
            base.InitializePlugIn();
        }
        public override void FinalizePlugIn() {
            base.FinalizePlugIn();
        }

        /// <summary>
        /// Runs each time the menu item is invoked and hands a fixed address to the host to
        /// display.
        /// </summary>
        void actShowTrainingVideos_Execute(DevExpress.SolriNex.Core.ExecuteEventArgs ea) {
            SolriNex.ShowURL("http://www.devexpress.com/Products/NET/SolriNex/Training.xml");
        }
    }
}
