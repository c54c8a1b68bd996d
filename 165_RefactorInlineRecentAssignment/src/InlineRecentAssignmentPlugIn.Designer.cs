namespace Refactor_InlineRecentAssignment
{
    partial class InlineRecentAssignmentPlugIn
    {

        private DevExpress.SolriNex.PlugInCore.ActionHint actInlineAssignment;
        private DevExpress.Refactor.Core.RefactoringProvider rpInlineAssignment;
        private System.ComponentModel.IContainer components = null;

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.actInlineAssignment = new DevExpress.SolriNex.PlugInCore.ActionHint(this.components);
            this.rpInlineAssignment = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.actInlineAssignment)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rpInlineAssignment)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // actInlineAssignment
            // 
            this.actInlineAssignment.Color = System.Drawing.Color.Red;
            this.actInlineAssignment.Feature = null;
            this.actInlineAssignment.OptionsPath = null;
            this.actInlineAssignment.ResetDisplayCountOnStartup = false;
            this.actInlineAssignment.Text = "$Inline Assignment";
            // 
            // rpInlineAssignment
            // 
            this.rpInlineAssignment.ActionHintText = "";
            this.rpInlineAssignment.AutoActivate = true;
            this.rpInlineAssignment.AutoUndo = true;
            this.rpInlineAssignment.Description = "$Replaces the identifier with its most-recent assignment (prior to the statement" +
    " at the caret).";
            this.rpInlineAssignment.ProviderName = "Inline Recent Assignment";
            this.rpInlineAssignment.Register = true;
            this.rpInlineAssignment.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpInlineAssignment_CheckAvailability);
            this.rpInlineAssignment.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpInlineAssignment_ShowPreview);
            this.rpInlineAssignment.HidePreview += new DevExpress.Refactor.Core.HideRefactoringPreviewEventHandler(this.rpInlineAssignment_HidePreview);
            this.rpInlineAssignment.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpInlineAssignment_Apply);
            this.OptionsChanged += new DevExpress.SolriNex.Core.OptionsChangedEventHandler(this.InlineRecentAssignmentPlugIn_OptionsChanged);
            ((System.ComponentModel.ISupportInitialize)(this.actInlineAssignment)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rpInlineAssignment)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

        }
    }
}
