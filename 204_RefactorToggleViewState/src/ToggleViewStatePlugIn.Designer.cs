using System.ComponentModel;

using System.Drawing;


using System.Windows.Forms;

using DevExpress.SolriNex.Core;

using DevExpress.SolriNex.PlugInCore;

using DevExpress.SolriNex.StructuralParser;

using DevExpress.Refactor.Core;

using DevExpress.SolriNex.UserControls;

using RefactorResources = DevExpress.Refactor.Core.UI;



namespace Refactor_ToggleViewState {
    partial class ToggleViewStatePlugIn : StandardPlugIn {

        // required designer variable

        private System.ComponentModel.IContainer components;



        protected override void Dispose(bool disposing) {

            if (disposing && (components != null)) {

                components.Dispose();

            }

            base.Dispose(disposing);

        }



        // NOTE: The following procedure is required by the DevExpress Component Designer

        // It can be modified using the DevExpress Component Designer.  

        // Do not modify it using the code editor.

        private void InitializeComponent() {

            this.components = new System.ComponentModel.Container();

            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ToggleViewStatePlugIn));

            this.rpToggleViewState = new CodeProvider(this.components);

            this.rpToggleViewStateForAllControls = new CodeProvider(this.components);

            ((System.ComponentModel.ISupportInitialize)(this.rpToggleViewState)).BeginInit();

            ((System.ComponentModel.ISupportInitialize)(this.rpToggleViewStateForAllControls)).BeginInit();

            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();

            // 

            // rpToggleViewState

            // 

            this.rpToggleViewState.ActionHintText = "$ToggleViewState";

            this.rpToggleViewState.AutoActivate = true;

            this.rpToggleViewState.AutoUndo = true;

            this.rpToggleViewState.Description = "$Adds a ViewState attribute or invert value of existing attribute.";

            this.rpToggleViewState.Image = ((System.Drawing.Bitmap)(resources.GetObject("rpToggleViewState.Image")));

            this.rpToggleViewState.NeedsSelection = false;

            this.rpToggleViewState.ProviderName = "Toggle ViewState";

            this.rpToggleViewState.Register = true;

            this.rpToggleViewState.SupportsAsyncMode = false;

            this.rpToggleViewState.LanguageSupported += new LanguageSupportedEventHandler(this.rpToggleViewState_LanguageSupported);

            this.rpToggleViewState.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpToggleViewState_Apply);

            this.rpToggleViewState.HidePreview += new DevExpress.Refactor.Core.HideRefactoringPreviewEventHandler(this.rpToggleViewState_HidePreview);

            this.rpToggleViewState.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpToggleViewState_CheckAvailability);

            this.rpToggleViewState.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpToggleViewState_PreparePreview);

            // 

            // rpToggleViewStateForAllControls

            // 

            this.rpToggleViewStateForAllControls.ActionHintText = "$ToggleViewStateForAllControls";

            this.rpToggleViewStateForAllControls.AutoActivate = true;

            this.rpToggleViewStateForAllControls.AutoUndo = false;

            this.rpToggleViewStateForAllControls.Description = "$Add a ViewState toggle for all controls on the Web Form.";

            this.rpToggleViewStateForAllControls.Image = ((System.Drawing.Bitmap)(resources.GetObject("rpToggleViewStateForAllControls.Image")));

            this.rpToggleViewStateForAllControls.NeedsSelection = false;

            this.rpToggleViewStateForAllControls.ProviderName = "Toggle ViewState (all Controls)";

            this.rpToggleViewStateForAllControls.Register = true;

            this.rpToggleViewStateForAllControls.SupportsAsyncMode = false;

            this.rpToggleViewStateForAllControls.LanguageSupported += new LanguageSupportedEventHandler(this.rpToggleViewStateForAllControls_LanguageSupported);

            this.rpToggleViewStateForAllControls.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpToggleViewStateForAllControls_Apply);

            this.rpToggleViewStateForAllControls.HidePreview += new DevExpress.Refactor.Core.HideRefactoringPreviewEventHandler(this.rpToggleViewStateForAllControls_HidePreview);

            this.rpToggleViewStateForAllControls.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpToggleViewStateForAllControls_CheckAvailability);

            this.rpToggleViewStateForAllControls.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpToggleViewStateForAllControls_PreparePreview);

            ((System.ComponentModel.ISupportInitialize)(this.rpToggleViewState)).EndInit();

            ((System.ComponentModel.ISupportInitialize)(this.rpToggleViewStateForAllControls)).EndInit();

            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();



        }



        #region Component Designer generated code

        private CodeProvider rpToggleViewState;

        private CodeProvider rpToggleViewStateForAllControls;

        #endregion



    }

}
