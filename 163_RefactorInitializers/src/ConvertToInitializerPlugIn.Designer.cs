using System.ComponentModel;
using DevExpress.SolriNex.Core;
using DevExpress.Refactor.Core;

namespace Refactor_Initializers
{
    partial class ConvertToInitializerPlugIn
    {
        private IContainer components;
        private RefactoringProvider rpConvertToInitilizer;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        private void InitializeComponent()
        {
            this.components = new Container();
            this.rpConvertToInitilizer = new RefactoringProvider(this.components);
            ((ISupportInitialize)(this.rpConvertToInitilizer)).BeginInit();
            ((ISupportInitialize)(this)).BeginInit();
            // 
            // rpConvertToInitilizer
            // 
            this.rpConvertToInitilizer.ActionHintText = "$Convert to Initializer";
            this.rpConvertToInitilizer.AutoActivate = true;
            this.rpConvertToInitilizer.AutoUndo = true;
            this.rpConvertToInitilizer.Description = "$Converts a default constructor call immediately followed by object initialization into an object initializer.";
            this.rpConvertToInitilizer.ProviderName = "Convert to Initializer";
            this.rpConvertToInitilizer.Register = true;
            this.rpConvertToInitilizer.LanguageSupported += new LanguageSupportedEventHandler(this.rpConvertToInitilizer_LanguageSupported);
            this.rpConvertToInitilizer.Apply += new ApplyRefactoringEventHandler(this.rpConvertToInitilizer_Apply);
            this.rpConvertToInitilizer.HidePreview += new HideRefactoringPreviewEventHandler(this.rpConvertToInitilizer_HidePreview);
            this.rpConvertToInitilizer.CheckAvailability += new CheckAvailabilityEventHandler(this.rpConvertToInitilizer_CheckAvailability);
            this.rpConvertToInitilizer.PreparePreview += new PrepareRefactoringPreviewEventHandler(this.rpConvertToInitilizer_PreparePreview);
            ((ISupportInitialize)(this.rpConvertToInitilizer)).EndInit();
            ((ISupportInitialize)(this)).EndInit();
        }
        #endregion
    }
}
