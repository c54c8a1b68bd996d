/*
 * Offers an ASP-language refactoring that rewrites an element with a close tag and no children as
 * an empty tag with no close tag. The provider from InitializeComponent calls these handlers.
 * LanguageSupported limits the refactoring to ASP languages, and CheckAvailability checks the
 * element at the caret. PreparePreview strikes out only the part after the inner content, and
 * Apply replaces the whole element with text from TagHelper.GetNewElementCode(element, false).
 */
namespace Refactor_Tags {
    using System;
    using System.ComponentModel;
    using DevExpress.SolriNex.Core;
    using DevExpress.Refactor.Core;
    using DevExpress.Refactor.Core.UI;
    using DevExpress.ZenmeRix;
    using Constants = DevExpress.ZenmeRix.Constants;
    using DevExpress.SolriNex.PlugInCore;

    public partial class RemoveEndTagPlugIn : StandardPlugIn {

        public RemoveEndTagPlugIn() {
            // InitializeComponent creates rpRemoveTag, so it must run before
            // LoadUserInterfaceText, which replaces the Description and ActionHintText set there.
            InitializeComponent();
            LoadUserInterfaceText();
        }

        public void LoadUserInterfaceText() {
            rpRemoveTag.DisplayName = DevExpress.Refactor.Core.UI.RemoveEndTag.Name;
            rpRemoveTag.Description = DevExpress.Refactor.Core.UI.RemoveEndTag.Description;
            rpRemoveTag.ActionHintText = DevExpress.Refactor.Core.UI.RemoveEndTag.Name;
        }

        public override void InitializePlugIn() {
            base.InitializePlugIn();
        }

        public override void FinalizePlugIn() {
            base.FinalizePlugIn();
        }

        void rpRemoveTag_LanguageSupported(LanguageSupportedEventArgs ea) {
            ea.Handled = DevExpress.Refactor.Core.ASP.AspHelper.IsAspLanguage(ea.LanguageID);
        }

        /// <summary>
        /// Requires a tag that is not an AspDirective, has a close tag, has no child nodes
        /// (NodeCount 0), and has no selection, so an element with children is never offered.
        /// </summary>
        void rpRemoveTag_CheckAvailability(object sender, CheckAvailabilityEventArgs ea) {
            DevExpress.SolriNex.StructuralParser.HtmlElement element = TagHelper.GetHtmlElement(ea.Element);
            if(element == null)
                return;
            if(element is DevExpress.SolriNex.StructuralParser.AspDirective)
                return;
            if(!element.HasCloseTag)
                return;
            if(element.NodeCount > 0)
                return;
            if(ea.TextView.Selection.Exists)
                return;
            ea.Availability = DevExpress.SolriNex.Core.RefactoringAvailability.Available;
        }

        void rpRemoveTag_Apply(object sender, ApplyRefactoringEventArgs ea) {
            DevExpress.SolriNex.StructuralParser.HtmlElement element = TagHelper.GetHtmlElement(ea.Element);
            if(element == null)
                return;
            string NewElementCode = TagHelper.GetNewElementCode(element, false);
            // The Caret command is put in front of the new code, so after insertion at SR.Start it
            // sits at the element's start.
            NewElementCode = Constants.TextCommands.Caret + NewElementCode;
            DevExpress.SolriNex.StructuralParser.SourceRange SR = element.Range.Clone();
            ea.TextDocument.DeleteText(SR);
            SolriNex.TextExpansions.Insert(ea.TextDocument, SR.Start, NewElementCode, false, true);
         }

        void rpRemoveTag_PreparePreview(object sender, PrepareContentPreviewEventArgs ea) {
            DevExpress.SolriNex.StructuralParser.HtmlElement element = TagHelper.GetHtmlElement(ea.Element);
            if(element == null)
                return;
            // Spans from the end of the inner range to the end of the element, which is the part
            // that Apply's regenerated text no longer has.
            DevExpress.SolriNex.StructuralParser.SourceRange SR = new DevExpress.SolriNex.StructuralParser.SourceRange(element.InnerRange.End, element.Range.End);
            ea.AddStrikethrough(SR);
        }
    }
}
