using System.ComponentModel;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.Common;
using DevExpress.Refactor.Core;

namespace Refactor_IntroduceUsing
{
    partial class SplitUsingStatementPlugIn
    {
        private System.ComponentModel.IContainer components;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Designer generated code
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.rpSplitUsingStatements = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.rpSplitUsingStatements)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            //
            // rpSplitUsingStatements
            //
            this.rpSplitUsingStatements.ActionHintText = "Separate Using Statements";
            this.rpSplitUsingStatements.AutoActivate = true;
            this.rpSplitUsingStatements.AutoUndo = true;
            this.rpSplitUsingStatements.Description = "Splits a simple using statement into using statements.";
            this.rpSplitUsingStatements.NeedsSelection = false;
            this.rpSplitUsingStatements.ProviderName = "Split Using Statement";
            this.rpSplitUsingStatements.Register = true;
            this.rpSplitUsingStatements.SupportsAsyncMode = false;
            this.rpSplitUsingStatements.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpSeparateUsingStatements_CheckAvailability);
            this.rpSplitUsingStatements.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpSeparateUsingStatements_Apply);
            this.rpSplitUsingStatements.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpSeparateUsingStatements_PreparePreview);
            this.rpSplitUsingStatements.HidePreview += new DevExpress.Refactor.Core.HideRefactoringPreviewEventHandler(this.rpSeparateUsingStatements_HidePreview);
            ((System.ComponentModel.ISupportInitialize)(this.rpSplitUsingStatements)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
        }
        #endregion

        private DevExpress.Refactor.Core.RefactoringProvider rpSplitUsingStatements;

    }
}
