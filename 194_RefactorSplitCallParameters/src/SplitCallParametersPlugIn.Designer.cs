namespace Refactor_SplitCallParameters {
	partial class SplitCallParametersPlugIn {
		private DevExpress.Refactor.Core.RefactoringProvider rpSplitParameters;
		private System.ComponentModel.IContainer components;

		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			this.rpSplitParameters = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
			((System.ComponentModel.ISupportInitialize)(this.rpSplitParameters)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			// 
			// rpSplitParameters
			// 
			this.rpSplitParameters.ActionHintText = "$Split Call Parameters";
			this.rpSplitParameters.AutoActivate = true;
			this.rpSplitParameters.AutoUndo = true;
			this.rpSplitParameters.Description = "$Splits call parameters into several strings.";
			this.rpSplitParameters.ProviderName = "Break Apart Parameters";
			this.rpSplitParameters.Register = true;
			this.rpSplitParameters.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpSplitParameters_CheckAvailability);
			this.rpSplitParameters.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpSplitParameters_PreparePreview);
			this.rpSplitParameters.HidePreview += new DevExpress.Refactor.Core.HideRefactoringPreviewEventHandler(this.rpSplitParameters_HidePreview);
			this.rpSplitParameters.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpSplitParameters_Apply);
			// 
			// SplitCallParametersPlugIn
			// 
			this.OptionsChanged += new DevExpress.SolriNex.Core.OptionsChangedEventHandler(this.SplitCallParametersPlugIn_OptionsChanged);
			((System.ComponentModel.ISupportInitialize)(this.rpSplitParameters)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
		}
	}
}
