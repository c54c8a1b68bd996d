namespace Refactor_RemoveRedundantElement {
    partial class RemoveRedundantQualifierPlugIn {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        public RemoveRedundantQualifierPlugIn() {
            InitializeComponent();
            rpRemoveQualifier.SolvedIssues.Add("Redundant this qualifier");
            rpRemoveQualifier.SolvedIssues.Add("Redundant base qualifier");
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
            this.rpRemoveQualifier = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.rpRemoveQualifier)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // rpRemoveQualifier
            // 
            this.rpRemoveQualifier.ActionHintText = "Remove Qualifier";
            this.rpRemoveQualifier.AutoActivate = true;
            this.rpRemoveQualifier.AutoUndo = true;
            this.rpRemoveQualifier.Description = "Removes redundant \'this\' or \'base\' qualifier.";
            this.rpRemoveQualifier.ProviderName = "Remove Redundant Qualifier";
            this.rpRemoveQualifier.Register = true;
            this.rpRemoveQualifier.SupportsAsyncMode = false;
            this.rpRemoveQualifier.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpRemoveQualifier_Apply);
            this.rpRemoveQualifier.HidePreview += new DevExpress.Refactor.Core.HideRefactoringPreviewEventHandler(this.rpRemoveQualifier_HidePreview);
            this.rpRemoveQualifier.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpRemoveQualifier_CheckAvailability);
            this.rpRemoveQualifier.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpRemoveQualifier_PreparePreview);
            ((System.ComponentModel.ISupportInitialize)(this.rpRemoveQualifier)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

        }

        #endregion

        private DevExpress.Refactor.Core.RefactoringProvider rpRemoveQualifier;
    }
}
