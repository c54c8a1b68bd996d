/*
 * Creates rpAddEndTag inside the components container, sets its registration options and connects
 * its four events to the handlers in AddEndTagPlugIn.
 */
namespace Refactor_Tags {
    using System.ComponentModel;
    using DevExpress.SolriNex.Core;
    using DevExpress.Refactor.Core;
    using DevExpress.Refactor.Core.ASP;
    using DevExpress.SolriNex.PlugInCore;
    using DevExpress.SolriNex.StructuralParser;
    
    partial class AddEndTagPlugIn {
        private RefactoringProvider rpAddEndTag;
        private IContainer components;
        private void InitializeComponent() {
            components = new Container();
            this.rpAddEndTag = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.rpAddEndTag)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // rpAddEndTag
            // 
            this.rpAddEndTag.ActionHintText = "$Add End Tag";
            this.rpAddEndTag.AutoActivate = true;
            this.rpAddEndTag.AutoUndo = true;
            this.rpAddEndTag.Description = "$Adds end tag.";
            this.rpAddEndTag.ProviderName = "Add End Tag";
            this.rpAddEndTag.Register = true;
            this.rpAddEndTag.CheckAvailability += new CheckAvailabilityEventHandler(this.rpAddEndTag_CheckAvailability);
            this.rpAddEndTag.PreparePreview += new PrepareRefactoringPreviewEventHandler(this.rpAddEndTag_PreparePreview);
            this.rpAddEndTag.LanguageSupported += new LanguageSupportedEventHandler(rpAddEndTag_LanguageSupported);
            this.rpAddEndTag.Apply += new ApplyRefactoringEventHandler(this.rpAddEndTag_Apply);
            ((System.ComponentModel.ISupportInitialize)(this.rpAddEndTag)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
        }
    }
}
