using System.ComponentModel;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;

namespace Code_Inversion
{
    partial class ReverseForLoopPlugIn
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;
        private CodeProvider cpReverseForLoop;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }


        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.cpReverseForLoop = new DevExpress.SolriNex.Core.CodeProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.cpReverseForLoop)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // cpReverseForLoop
            // 
            this.cpReverseForLoop.ActionHintText = "";
            this.cpReverseForLoop.AutoActivate = true;
            this.cpReverseForLoop.AutoUndo = true;
            this.cpReverseForLoop.Description = "Inverts the for loop, converting it to an reversed incrementing/decrementing for-" +
                "loop.";
            this.cpReverseForLoop.NeedsSelection = false;
            this.cpReverseForLoop.ProviderName = "Reverse For Loop";
            this.cpReverseForLoop.Register = true;
            this.cpReverseForLoop.SupportsAsyncMode = false;
            this.cpReverseForLoop.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.cpReverseForLoop_Apply);
            this.cpReverseForLoop.HidePreview += new DevExpress.Refactor.Core.HideRefactoringPreviewEventHandler(this.cpReverseForLoop_HidePreview);
            this.cpReverseForLoop.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.cpReverseForLoop_CheckAvailability);
            this.cpReverseForLoop.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.cpReverseForLoop_PreparePreview);
            ((System.ComponentModel.ISupportInitialize)(this.cpReverseForLoop)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
        }

        #endregion
    }
}
