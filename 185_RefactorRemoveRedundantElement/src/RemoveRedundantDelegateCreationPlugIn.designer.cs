namespace Refactor_RemoveRedundantElement {
    partial class RemoveRedundantDelegateCreationPlugIn {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        public RemoveRedundantDelegateCreationPlugIn() {
            InitializeComponent();
            rpRemoveDelegateCreation.CodeIssueMessage = "Redundant delegate creation";
        }
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            if(disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            this.rpRemoveDelegateCreation = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.rpRemoveDelegateCreation)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // rpRemoveDelegateCreation
            this.rpRemoveDelegateCreation.ActionHintText = "Remove Delegate Creation";
            this.rpRemoveDelegateCreation.AutoActivate = true;
            this.rpRemoveDelegateCreation.AutoUndo = true;
            this.rpRemoveDelegateCreation.Description = "Removes delegate creation code leaving only the method reference.";
            this.rpRemoveDelegateCreation.ProviderName = "Remove Redundant Delegate Creation";
            this.rpRemoveDelegateCreation.Register = true;
            this.rpRemoveDelegateCreation.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpRemoveDelegateCreation_Apply);
            this.rpRemoveDelegateCreation.HidePreview += new DevExpress.Refactor.Core.HideRefactoringPreviewEventHandler(this.rpRemoveDelegateCreation_HidePreview);
            this.rpRemoveDelegateCreation.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpRemoveDelegateCreation_CheckAvailability);
            this.rpRemoveDelegateCreation.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpRemoveDelegateCreation_PreparePreview);
            ((System.ComponentModel.ISupportInitialize)(this.rpRemoveDelegateCreation)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

        }

        #endregion

        private DevExpress.Refactor.Core.RefactoringProvider rpRemoveDelegateCreation;
    }
}
