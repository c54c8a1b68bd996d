/*
 * Creates rpRemoveTag in the components container, sets its registration options and connects its
 * four events to the RemoveEndTagPlugIn handlers.
 */
namespace Refactor_Tags {
    using System.ComponentModel;
    using DevExpress.SolriNex.Core;
    using DevExpress.SolriNex.PlugInCore;
    using DevExpress.Refactor.Core;
    using DevExpress.Refactor.Core.ASP;

    partial class RemoveEndTagPlugIn {
        private RefactoringProvider rpRemoveTag;
        private IContainer components;
        private void InitializeComponent() {
            this.components = new Container();
            this.rpRemoveTag = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.rpRemoveTag)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // rpRemoveTag
            // 
            this.rpRemoveTag.ActionHintText = "$Remove End Tag";
            this.rpRemoveTag.AutoActivate = true;
            this.rpRemoveTag.AutoUndo = true;
            this.rpRemoveTag.Description = "Removes the end tag.";
            this.rpRemoveTag.ProviderName = "Remove End Tag";
            this.rpRemoveTag.Register = true;
            this.rpRemoveTag.CheckAvailability += new CheckAvailabilityEventHandler(this.rpRemoveTag_CheckAvailability);
            this.rpRemoveTag.PreparePreview += new PrepareRefactoringPreviewEventHandler(this.rpRemoveTag_PreparePreview);
            this.rpRemoveTag.LanguageSupported += new LanguageSupportedEventHandler(rpRemoveTag_LanguageSupported);
            this.rpRemoveTag.Apply += new ApplyRefactoringEventHandler(this.rpRemoveTag_Apply);
            ((System.ComponentModel.ISupportInitialize)(this.rpRemoveTag)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
        }
    }
}
