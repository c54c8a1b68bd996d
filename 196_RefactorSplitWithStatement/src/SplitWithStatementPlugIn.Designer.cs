namespace Refactor_SplitWithStatement {
    /// <summary>
    ///SplitWithStatementPlugIn contains refactoring implementation, which replaces statement block in the active With statement with
    ///a new With statement. This new statement acquires qualifier from second next member access expression in the original
    ///With statement. Available when caret is between the start of the original With statement and the end of its expression.
    ///Example:
    ///	Given Code
    /// ^
    /// With ColumnsControl.Columns("Id")
    ///     .Text = "Identifier"
    ///     .Visible = True
    /// End With
    ///
    ///	Code after Refactoring
    /// With ColumnsControl
    ///     With .Columns("Id")
    ///         .Text = "Identifier"
    ///         .Visible = True
    ///     End With
    /// End With
    ///</summary>
    public partial class SplitWithStatementPlugIn {
        
        private DevExpress.Refactor.Core.RefactoringProvider rpSplitWithStatement;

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
            this.rpSplitWithStatement = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.rpSplitWithStatement)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // rpSplitWithStatement
            // 
            this.rpSplitWithStatement.ActionHintText = "$Split With Statement";
            this.rpSplitWithStatement.AutoActivate = true;
            this.rpSplitWithStatement.AutoUndo = true;
            this.rpSplitWithStatement.Description = "$Splits active With statement.";
            this.rpSplitWithStatement.ProviderName = "Split With Statement";
            this.rpSplitWithStatement.Register = true;
            this.rpSplitWithStatement.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpSplitWithStatement_CheckAvailability);
            this.rpSplitWithStatement.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpSplitWithStatement_PreparePreview);
            this.rpSplitWithStatement.HidePreview += new DevExpress.Refactor.Core.HideRefactoringPreviewEventHandler(this.rpSplitWithStatement_HidePreview);
            this.rpSplitWithStatement.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpSplitWithStatement_Apply);
            ((System.ComponentModel.ISupportInitialize)(this.rpSplitWithStatement)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

        }
        #endregion
    }
}
