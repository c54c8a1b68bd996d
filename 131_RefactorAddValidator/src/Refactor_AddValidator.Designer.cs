namespace Refactor_AddValidator {
	partial class Refactor_AddValidator {

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			this.rpAddValidator = new global::DevExpress.SolriNex.Core.CodeProvider(this.components);
			((System.ComponentModel.ISupportInitialize)(this.rpAddValidator)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			// 
			// rpAddValidator
			// 
			this.rpAddValidator.ActionHintText = "";
			this.rpAddValidator.AutoActivate = true;
			this.rpAddValidator.AutoUndo = true;
			this.rpAddValidator.Description = "$Adds a selected Validator to the active input control.";
			this.rpAddValidator.ProviderName = "Add Validator";
			this.rpAddValidator.Register = true;
			this.rpAddValidator.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpAddValidator_CheckAvailability);
			this.rpAddValidator.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpAddValidator_PreparePreview);
			this.rpAddValidator.HidePreview += new DevExpress.Refactor.Core.HideRefactoringPreviewEventHandler(this.rpAddValidator_HidePreview);
			this.rpAddValidator.LanguageSupported += new DevExpress.SolriNex.Core.LanguageSupportedEventHandler(this.rpAddValidator_LanguageSupported);
			this.rpAddValidator.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpAddValidator_Apply);
			((System.ComponentModel.ISupportInitialize)(this.rpAddValidator)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
		}

		#endregion
	}
}
