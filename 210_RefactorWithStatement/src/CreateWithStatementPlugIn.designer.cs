namespace Refactor_WithStatement {
    partial class CreateWithStatementPlugIn {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            this.actCreateWithStatement = new DevExpress.SolriNex.PlugInCore.ActionHint(this.components);
            this.rpCreateWithStatement = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.actCreateWithStatement)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rpCreateWithStatement)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // actCreateWithStatement
            // 
            this.actCreateWithStatement.Color = System.Drawing.Color.Red;
            this.actCreateWithStatement.Feature = null;
            this.actCreateWithStatement.OptionsPath = null;
            this.actCreateWithStatement.ResetDisplayCountOnStartup = false;
            this.actCreateWithStatement.Text = "$Create With Statement";
            // 
            // rpCreateWithStatement
            // 
            this.rpCreateWithStatement.ActionHintText = "";
            this.rpCreateWithStatement.AutoActivate = true;
            this.rpCreateWithStatement.AutoUndo = true;
            this.rpCreateWithStatement.Description = "$Creates With statement";
            this.rpCreateWithStatement.ProviderName = "Create With Statement";
            this.rpCreateWithStatement.Register = true;
            this.rpCreateWithStatement.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpCreateWithStatement_CheckAvailability);
            this.rpCreateWithStatement.SetUp += new DevExpress.Refactor.Core.SetUpRefactoringEventHandler(this.rpCreateWithStatement_SetUp);
            this.rpCreateWithStatement.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpCreateWithStatement_ShowPreview);
            this.rpCreateWithStatement.HidePreview += new DevExpress.Refactor.Core.HideRefactoringPreviewEventHandler(this.rpCreateWithStatement_HidePreview);
            this.rpCreateWithStatement.TearDown += new DevExpress.Refactor.Core.TearDownRefactoringEventHandler(this.rpCreateWithStatement_TearDown);
            this.rpCreateWithStatement.LanguageSupported += new DevExpress.SolriNex.Core.LanguageSupportedEventHandler(this.rpCreateWithStatement_LanguageSupported);
            this.rpCreateWithStatement.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpCreateWithStatement_Apply);
            ((System.ComponentModel.ISupportInitialize)(this.actCreateWithStatement)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rpCreateWithStatement)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
        }

        #endregion

        private DevExpress.SolriNex.PlugInCore.ActionHint actCreateWithStatement;
        private DevExpress.Refactor.Core.RefactoringProvider rpCreateWithStatement;
    }
}
