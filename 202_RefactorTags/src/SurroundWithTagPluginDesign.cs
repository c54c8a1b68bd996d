/*
 * Creates rpSurroundWithTag as a CodeProvider in the components container and connects five
 * events, HidePreview among them; the two CodePreviewWindow fields are shared by PreparePreview
 * and HidePreview.
 */
namespace Refactor_Tags {
    using System.ComponentModel;
    using DevExpress.SolriNex.UserControls;    
    using DevExpress.SolriNex.StructuralParser;
    using DevExpress.SolriNex.PlugInCore;
    using DevExpress.SolriNex.Core;
    using DevExpress.Refactor.Core;
    using DevExpress.Refactor.Core.ASP;
    
    partial class SurroundWithTagPlugIn {
        private CodePreviewWindow _PreviewWindowStart;
        private CodePreviewWindow _PreviewWindowEnd;
        private CodeProvider rpSurroundWithTag;
        private IContainer components;
        private void InitializeComponent() {
            this.components = new Container();
            this.rpSurroundWithTag = new DevExpress.SolriNex.Core.CodeProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.rpSurroundWithTag)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // rpSurroundWithTag
            // 
            this.rpSurroundWithTag.ActionHintText = "$Surround with Tag";
            this.rpSurroundWithTag.AutoActivate = true;
            this.rpSurroundWithTag.AutoUndo = true;
            this.rpSurroundWithTag.Description = "$";
            this.rpSurroundWithTag.ProviderName = "Surround with Tag";
            this.rpSurroundWithTag.Register = true;
            this.rpSurroundWithTag.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpSurroundWithTag_CheckAvailability);
            this.rpSurroundWithTag.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpSurroundWithTag_PreparePreview);
            this.rpSurroundWithTag.HidePreview += new DevExpress.Refactor.Core.HideRefactoringPreviewEventHandler(this.rpSurroundWithTag_HidePreview);
            this.rpSurroundWithTag.LanguageSupported += new DevExpress.SolriNex.Core.LanguageSupportedEventHandler(this.rpSurroundWithTag_LanguageSupported);
            this.rpSurroundWithTag.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpSurroundWithTag_Apply);
            ((System.ComponentModel.ISupportInitialize)(this.rpSurroundWithTag)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
        }
    }
}
