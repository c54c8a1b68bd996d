/*
 * Offers an ASP-language refactoring that rewrites an HTML element that has no close tag as one
 * that has a close tag. The provider built in InitializeComponent calls the handlers here.
 * LanguageSupported limits the refactoring to ASP languages, and CheckAvailability decides from
 * the element at the caret whether to offer it. PreparePreview strikes out the old element and
 * shows the new code, and Apply replaces the element's text. Both preview and apply build the new
 * text with TagHelper.GetNewElementCode, passing hasCloseTag as true.
 */
namespace Refactor_Tags {
    using System;
    using System.ComponentModel;
    using DevExpress.SolriNex.Core;
    using DevExpress.SolriNex.PlugInCore;
    using DevExpress.Refactor.Core;
    using DevExpress.Refactor.Core.UI;


    public partial class AddEndTagPlugIn : StandardPlugIn {

        /// <summary>
        /// InitializeComponent must run first because it creates rpAddEndTag; LoadUserInterfaceText
        /// then replaces the Description and ActionHintText set there.
        /// </summary>
        public AddEndTagPlugIn() {
            InitializeComponent();
            LoadUserInterfaceText();
        }

        public void LoadUserInterfaceText() {
            rpAddEndTag.DisplayName = DevExpress.Refactor.Core.UI.AddEndTag.Name;
            rpAddEndTag.Description = DevExpress.Refactor.Core.UI.AddEndTag.Description;
            rpAddEndTag.ActionHintText = DevExpress.Refactor.Core.UI.AddEndTag.Name;
        }

        public override void InitializePlugIn() {
            base.InitializePlugIn();
        }

        public override void FinalizePlugIn() {
            base.FinalizePlugIn();
        }

        void rpAddEndTag_LanguageSupported (LanguageSupportedEventArgs ea) {
            ea.Handled = DevExpress.Refactor.Core.ASP.AspHelper.IsAspLanguage(ea.LanguageID);
        }

        /// <summary>
        /// Offered only when the caret lies in a tag that is not an AspDirective, has no close tag
        /// yet, and no text is selected; each failed check returns with Availability left
        /// unchanged.
        /// </summary>
        void rpAddEndTag_CheckAvailability(object sender, CheckAvailabilityEventArgs ea) {
            DevExpress.SolriNex.StructuralParser.HtmlElement element = TagHelper.GetHtmlElement(ea.Element);
            if(element == null)
                return;
            if(element is DevExpress.SolriNex.StructuralParser.AspDirective)
                return;
            if(element.HasCloseTag)
                return;
            if(ea.TextView.Selection.Exists)
                return;
            ea.Availability = DevExpress.SolriNex.Core.RefactoringAvailability.Available;
        }

        void rpAddEndTag_Apply(object sender, ApplyRefactoringEventArgs ea) {
            DevExpress.SolriNex.StructuralParser.HtmlElement element = TagHelper.GetHtmlElement(ea.Element);
            if(element == null)
                return;
            string NewElementCode = TagHelper.GetNewElementCode(element, true);
            // The new code is built before the old text is deleted, and the range is cloned so
            // that SR.Start is read from a copy rather than from the element's own range.
            DevExpress.SolriNex.StructuralParser.SourceRange SR = element.Range.Clone();
            DevExpress.SolriNex.Core.TextDocument Document = ea.TextDocument;
            Document.DeleteText(SR);
            SolriNex.TextExpansions.Insert(Document, SR.Start, NewElementCode, false, true);
        }

        void rpAddEndTag_PreparePreview(object sender, DevExpress.SolriNex.Core.PrepareContentPreviewEventArgs ea) {
            DevExpress.SolriNex.StructuralParser.HtmlElement element = TagHelper.GetHtmlElement(ea.Element);
            if(element == null)
                return;

            DevExpress.SolriNex.StructuralParser.SourceRange SR = element.Range.Clone();
            ea.AddStrikethrough(SR);

            string NewElementCode = TagHelper.GetNewElementCode(element, true);
            // Tags are removed from the code for display, and the result is shown at the top of
            // the struck-out range.
            SolriNex.StrUtil.RemoveTagsForPreview(ref NewElementCode);
            ea.AddCodePreview(SR.Top, NewElementCode);
        }
    }
}
