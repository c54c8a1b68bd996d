using System.ComponentModel;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;

namespace Refactor_PromoteConstantToClass {
    public partial class InlineConstantPlugIn : StandardPlugIn {
        DevExpress.Refactor.Core.RefactoringProvider rpInlineConstant;
        IContainer components = null;

        bool _HandlingEditorForegroundPaint;

        DevExpress.SolriNex.UserControls.CodePreviewWindow _PreviewWindow;

        SourceRange _PreviewRange;
        SourceRange _DeclarationRange;

        // ZenmeRix-generated code...
        #region InitializePlugIn
        public override void InitializePlugIn() {
            base.InitializePlugIn();
        }
        #endregion

        #region FinalizePlugIn
        public override void FinalizePlugIn() {
            base.FinalizePlugIn();
        }
        #endregion

        #region InitializeComponent
        void InitializeComponent() {
            this.components = new System.ComponentModel.Container();

            this.rpInlineConstant = new DevExpress.Refactor.Core.RefactoringProvider(components);
            ((ISupportInitialize)(this.rpInlineConstant)).BeginInit();
            ((ISupportInitialize)(this)).BeginInit();

            // 
            // rpInlineConstant
            // 
            this.rpInlineConstant.ActionHintText = "$Inline Constant";
            this.rpInlineConstant.AutoActivate = true;
            this.rpInlineConstant.AutoUndo = true;
            this.rpInlineConstant.Description = "$Replaces constant reference to the constant value. Removes  private constant decl" +
                "aration if there are no more references.";
            this.rpInlineConstant.ProviderName = "Inline Constant";
            this.rpInlineConstant.Register = true;
            this.rpInlineConstant.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpInlineConstant_CheckAvailability);
            this.rpInlineConstant.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpInlineConstant_PreparePreview);
            this.rpInlineConstant.HidePreview += new DevExpress.Refactor.Core.HideRefactoringPreviewEventHandler(this.rpInlineConstant_HidePreview);
            this.rpInlineConstant.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpInlineConstant_Apply);

            ((ISupportInitialize)(this.rpInlineConstant)).EndInit();
            ((ISupportInitialize)(this)).EndInit();
        }
        #endregion


    }
}
