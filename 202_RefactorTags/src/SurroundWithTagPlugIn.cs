/*
 * Offers an ASP-language code provider that wraps the current element, or a selection, in a new
 * start and end tag pair. GetTagName and GetTagCode build the tag text: plain names for previews
 * and text commands for the real insertion. GetStartPoint and GetEndPoint place the tags from the
 * selection when one exists, and otherwise from the element's own range. CheckAvailability uses
 * IsValidSelection to reject selections that cut across element bounds. PreparePreview opens two
 * preview windows held in fields, which HidePreview closes and clears.
 */
namespace Refactor_Tags {
    using System;
    using System.ComponentModel;
    using DevExpress.Refactor.Core;
    using DevExpress.Refactor.Core.UI;
    using DevExpress.SolriNex.Core;
    using DevExpress.ZenmeRix;
    using Constants = DevExpress.ZenmeRix.Constants;
    using DevExpress.SolriNex.UserControls;
    using DevExpress.SolriNex.StructuralParser;
    using DevExpress.SolriNex.PlugInCore;

    public partial class SurroundWithTagPlugIn : StandardPlugIn {
        const string STR_TagName = "tag";
        const string STR_CloseTagBegin = "/";

        public SurroundWithTagPlugIn() {
            InitializeComponent();
            LoadUserInterfaceText();
        }

        public void LoadUserInterfaceText() {
            rpSurroundWithTag.DisplayName = DevExpress.Refactor.Core.UI.SurroundWithTag.Name;
            rpSurroundWithTag.Description = DevExpress.Refactor.Core.UI.SurroundWithTag.Description;
            rpSurroundWithTag.ActionHintText = DevExpress.Refactor.Core.UI.SurroundWithTag.Name;
        }

        public override void InitializePlugIn() {
            base.InitializePlugIn();
        }

        public override void FinalizePlugIn() {
            base.FinalizePlugIn();
        }

        /// <summary>
        /// Start and end are both built as an element with HasCloseTag and IsEmptyTag set to false;
        /// they differ only in the name, where the end name begins with STR_CloseTagBegin.
        /// </summary>
        private string GetTagCode(TagType tagType, bool isPreview) {
            DevExpress.SolriNex.StructuralParser.HtmlElement element = new DevExpress.SolriNex.StructuralParser.HtmlElement();
            element.Name = GetTagName(tagType, isPreview);
            element.HasCloseTag = false;
            element.IsEmptyTag = false;
            string NewCode = SolriNex.Language.GenerateElement(element);
  
            return SolriNex.StrUtil.RemoveLastLineTerminator(NewCode);
        }

        /// <summary>
        /// Previews use the literal names "tag" and "/tag". The real start name is Caret +
        /// TextLink("tag") + BlockAnchor and the real end name is "/" + TextLink("tag"), with both
        /// links using the same name STR_TagName. The default branch covers any other TagType
        /// value.
        /// </summary>
        private string GetTagName(TagType tagType, bool isPreview) {
            string TextLink = Constants.TextCommands.TextLink(STR_TagName);
            switch(tagType) {
                case TagType.Start:
                    if(isPreview)
                        return STR_TagName;
                    else
                        return Constants.TextCommands.Caret + TextLink + Constants.TextCommands.BlockAnchor;
                case TagType.End:
                    if(isPreview)
                        return STR_CloseTagBegin + STR_TagName;
                    else
                        return STR_CloseTagBegin + TextLink;
                default:
                    return STR_TagName;
            }
        }

        /// <summary>
        /// Accepts a selection that lies inside the inner content of the element found at its
        /// start, or one that covers that whole element and lies inside the parent element's inner
        /// content. For example, selecting exactly "&lt;b&gt;x&lt;/b&gt;" inside
        /// "&lt;p&gt;...&lt;/p&gt;" fails the first test, covers b's range, and passes on p's inner
        /// range. A selection running from inside b to past its end returns false.
        /// </summary>
        private bool IsValidSelection(SourceRange selection) {
            HtmlElement TagElement = SolriNex.Source.GetNodeAt(selection.Start) as HtmlElement;
            if(TagElement == null) 
                return false;
            if(TagElement.InnerRange.Contains(selection))
                return true;
            if(!selection.Contains(TagElement.Range))
                return false;
            HtmlElement Parent = TagElement.Parent as HtmlElement;
            if(Parent == null)
                return false;
            if(Parent.InnerRange.Contains(selection))
                return true;
            return false;
        }

        /// <summary>
        /// Uses the selection's LogicalRange when a selection exists, otherwise the element's; with
        /// no selection, the start and end points are the bounds of the element at the caret.
        /// </summary>
        private SourcePoint GetStartPoint(HtmlElement element, TextViewSelection selection) {
            if(selection.Exists)
                return selection.LogicalRange.Start;
            else
                return element.Range.LogicalRange.Start;
        }

        private SourcePoint GetEndPoint(HtmlElement element, TextViewSelection selection) {
            if(selection.Exists)
                return selection.LogicalRange.End;
            else
                return element.Range.LogicalRange.End;
        }

        void rpSurroundWithTag_LanguageSupported(LanguageSupportedEventArgs ea) {
            ea.Handled = DevExpress.Refactor.Core.ASP.AspHelper.IsAspLanguage(ea.LanguageID);
        }

        /// <summary>
        /// Name is compared case-sensitively with body, head and html, and it is taken from the
        /// element at the caret even when a selection exists.
        /// </summary>
        void rpSurroundWithTag_CheckAvailability(object sender, CheckAvailabilityEventArgs ea) {
            DevExpress.SolriNex.StructuralParser.HtmlElement element = TagHelper.GetHtmlElement(ea.Element);
            if(element == null)
                return;
            if(element is DevExpress.SolriNex.StructuralParser.AspDirective)
                return;
            if(ea.TextView.Selection.Exists) {
                if(!IsValidSelection(ea.TextView.Selection.Range))
                    return;
            }
            string Name = element.Name;
            if(Name == "body" || Name == "head" || Name == "html")
                return;
            ea.Availability = DevExpress.SolriNex.Core.RefactoringAvailability.Available;
        }

        void rpSurroundWithTag_Apply(object sender, ApplyRefactoringEventArgs ea) {
            DevExpress.SolriNex.StructuralParser.HtmlElement element = TagHelper.GetHtmlElement(ea.Element);
            // Also stops when ea.Element has no FileNode.
            if(element == null || ea.Element.FileNode == null)
                return;
            string StartTagCode = GetTagCode(TagType.Start, false);
            string EndTagCode = GetTagCode(TagType.End, false);
            SourcePoint StartPoint = GetStartPoint(element, ea.TextView.Selection);
            SourcePoint EndPoint = GetEndPoint(element, ea.TextView.Selection);
            // One call inserts both codes, pairing StartPoint with StartTagCode and EndPoint with
            // EndTagCode by array position.
            SolriNex.TextExpansions.Insert(ea.TextDocument, new SourcePoint[] { StartPoint, EndPoint }, new string[] { StartTagCode, EndTagCode }, false, false);
        }

        void CreatePreviewWindows(PrepareRefactoringPreviewEventArgs ea, HtmlElement element) {
            if(ea == null || element == null)
                return;

            // The windows are kept in fields so that HidePreview can close them later.
            _PreviewWindowStart = new CodePreviewWindow(ea.TextView, GetStartPoint(element, ea.TextView.Selection));
            _PreviewWindowStart.AddCode(GetTagCode(TagType.Start, true));
            _PreviewWindowStart.ShowPreview();
            
            _PreviewWindowEnd = new CodePreviewWindow(ea.TextView, GetEndPoint(element, ea.TextView.Selection));
            _PreviewWindowEnd.AddCode(GetTagCode(TagType.End, true));
            _PreviewWindowEnd.ShowPreview();
        }

        void rpSurroundWithTag_PreparePreview(object sender, PrepareRefactoringPreviewEventArgs ea) {
            DevExpress.SolriNex.StructuralParser.HtmlElement element = TagHelper.GetHtmlElement(ea.Element);
            if(element == null)
                return;
            CreatePreviewWindows(ea, element);
        }

        /// <summary>
        /// Each window is hidden and its field set to null, so a repeated call with nothing shown
        /// does nothing.
        /// </summary>
        void rpSurroundWithTag_HidePreview(object sender, HideRefactoringPreviewEventArgs ea) {
            if(_PreviewWindowStart != null) {
                _PreviewWindowStart.HidePreview();
                _PreviewWindowStart = null;
            }
            if(_PreviewWindowEnd != null) {
                _PreviewWindowEnd.HidePreview();
                _PreviewWindowEnd = null;
            }
        }
    }
}
