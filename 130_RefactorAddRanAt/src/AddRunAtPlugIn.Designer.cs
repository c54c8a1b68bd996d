using System.ComponentModel;

namespace Refactor_AddRanAt {
    partial class AddRunAtPlugIn {
        private IContainer components = null;
        protected override void Dispose(bool disposing) {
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
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            this.rpAddRunAt = new DevExpress.SolriNex.Core.CodeProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.rpAddRunAt)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // rpAddRunAt
            // 
            this.rpAddRunAt.ActionHintText = "$AddRunAt";
            this.rpAddRunAt.AutoActivate = true;
            this.rpAddRunAt.AutoUndo = true;
            this.rpAddRunAt.Description = "$Adds runat=\"server\" attribute to controls or tags.";
            this.rpAddRunAt.ProviderName = "Add RunAt Attribute";
            this.rpAddRunAt.Register = true;
            this.rpAddRunAt.LanguageSupported += new DevExpress.SolriNex.Core.LanguageSupportedEventHandler(this.rpAddRunAt_LanguageSupported);
            this.rpAddRunAt.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpAddRunAt_Apply);
            this.rpAddRunAt.HidePreview += new DevExpress.Refactor.Core.HideRefactoringPreviewEventHandler(this.rpAddRunAt_HidePreview);
            this.rpAddRunAt.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpAddRunAt_CheckAvailability);
            this.rpAddRunAt.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpAddRunAt_PreparePreview);
            ((System.ComponentModel.ISupportInitialize)(this.rpAddRunAt)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

        }

        #endregion
        private DevExpress.SolriNex.Core.CodeProvider rpAddRunAt;
    }
}
