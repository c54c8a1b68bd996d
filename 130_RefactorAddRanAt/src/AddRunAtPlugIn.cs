/*
 * Adds a runat="server" attribute to the HTML element at the caret through a code provider whose
 * events are wired in InitializeComponent. CheckAvailability decides whether the action is
 * offered. PreparePreview and HidePreview show and remove a preview window held in _AddPreview.
 * Apply inserts the attribute text into the document. Each handler takes the active element, or
 * its parent when that is not an HtmlElement, as the target tag.
 */
using System;
using System.ComponentModel;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.Refactor.Core;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.UserControls;

namespace Refactor_AddRanAt {
    public partial class AddRunAtPlugIn : StandardPlugIn {
        #region Local variables
        /// <summary>
        /// Preview window created by PreparePreview; it stays set until HidePreview hides it and
        /// sets the field back to null.
        /// </summary>
        CodePreviewWindow _AddPreview = null;
        #endregion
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

        /// <summary>
        /// Builds a new attribute whose name and value are the lowercase strings that
        /// GetAvailability compares against.
        /// </summary>
        private HtmlAttribute GetRunat() {
            HtmlAttribute attribute = new HtmlAttribute();
            attribute.Name = "runat";
            attribute.Value = "server";
            return attribute;
        }
        /// <summary>
        /// Inserts code right after the element's last attribute, or after its tag name when it has
        /// none, then formats the inserted text. A null argument, an empty code string or an empty
        /// anchor range makes it return without editing.
        /// </summary>
        private static void DoUpdate(TextDocument document, HtmlElement active, string code) {
            if (document == null || active == null || active.Attributes == null || String.IsNullOrEmpty(code))
                return;
            SourcePoint point;
            if (active.Attributes.Count > 0) {
                // For example, in <asp:Label ID="x" Text="y">, the anchor is the end of the Text
                // attribute's range.
                SourceRange range = active.Attributes[active.Attributes.Count - 1].Range;
                if (range.IsEmpty)
                    return;
                point = range.End;
            }
            else {
                SourceRange range = active.NameRange;
                if (range.IsEmpty)
                    return;
                point = range.End;
            }
            SourceRange insertRange = document.InsertText(point, code);
            // Only the range returned by InsertText is formatted, so the surrounding text is not
            // reformatted.
            document.Format(insertRange);
        }
        
        /// <summary>
        /// Turns the attribute into source text with the active language's generator and passes it
        /// to DoUpdate, which chooses where it goes.
        /// </summary>
        private void DoApply(TextDocument document, HtmlElement active) {
            if (document == null || active == null)
                return;
            HtmlAttribute attribute = GetRunat();
            if (attribute == null)
                return;
            string code = SolriNex.Language.GenerateElement(attribute);
            DoUpdate(document, active, code);
        }
        
        private void HidePreview() {
            if (_AddPreview != null) {
                _AddPreview.HidePreview();
                // Clearing the field makes a second HidePreview call do nothing.
                _AddPreview = null;
            }
        }

        /// <summary>
        /// Finds where the preview appears: the end of the element's last detail node, or the end
        /// of its name when it has no details. It returns SourcePoint.Empty when no HtmlElement can
        /// be resolved or the chosen range is empty.
        /// </summary>
        private SourcePoint GetRunatInsertPoint(LanguageElement element) {
            if (element == null)
                return SourcePoint.Empty;            
            
            //Must be an HtmlElement.
            HtmlElement htmlElement;
            // The caret may rest on a child of the tag, so the parent is tried when the active
            // element is not itself an HtmlElement.
            if (element is HtmlElement)
                htmlElement = element as HtmlElement;
            else
                htmlElement = element.Parent as HtmlElement;
            if (htmlElement == null)
                return SourcePoint.Empty;

            if (htmlElement.DetailNodeCount != 0) {
                SourceRange range = htmlElement.LastDetail.Range;
                if (range.IsEmpty)
                    return SourcePoint.Empty;
                return range.End;
            }
            else {
                SourceRange range = htmlElement.NameRange;
                if(range.IsEmpty)
                    return SourcePoint.Empty;
                return range.End;
            }
        }
        /// <summary>
        /// Creates a new window on each call and records it in _AddPreview so that HidePreview can
        /// close it later.
        /// </summary>
        private void PreparePreview(PrepareRefactoringPreviewEventArgs ea) {
            // The preview shows this fixed text rather than the text that Apply generates.
            string previewCode = "runat=\"server\"";
            _AddPreview = new CodePreviewWindow();
            _AddPreview.InsertionPoint = GetRunatInsertPoint(ea.Element);
            _AddPreview.AddCode(previewCode);
            _AddPreview.ShowPreview();
        }

        /// <summary>
        /// Offers the action only when nothing is selected and the target is an HtmlElement other
        /// than a page or register directive. The caret must also sit within the allowed bounds,
        /// and no attribute may already read runat=server.
        /// </summary>
        private RefactoringAvailability GetAvailability(CheckAvailabilityEventArgs ea) {
            LanguageElement element = ea.CodeActive;
            LanguageElement[] nodes = ea.SelectedNodes;
            SourcePoint point = ea.Caret;

            //Confirm that there is a valid element active.
            if (element == null || nodes == null)
                return RefactoringAvailability.NotAvailable;

            //Make sure there are no selected elements.
            if (nodes.Length > 0)
                return RefactoringAvailability.NotAvailable;

            //Must be an HtmlElement.
            HtmlElement htmlElement;
            if (element is HtmlElement)
                htmlElement = element as HtmlElement;
            else
                htmlElement = element.Parent as HtmlElement;
            // Page and register directives are rejected even though they resolve to HtmlElement
            // types.
            if (htmlElement == null || htmlElement is PageDirective || htmlElement is RegisterDirective)
                return RefactoringAvailability.NotAvailable;

            /* Determine if the caret is in a valid area... 
            ** valid areas include within the Name range or after the last detail. */
            //Check for a caret in the name range.
            int offset = point.Offset;
            int line = point.Line;
            HtmlAttributeCollection attributes = htmlElement.Attributes;
            // With no attributes, the caret must be on the same line as the end of the name and at
            // or before its offset.
            if (attributes == null || attributes.Count <= 0) {
                SourceRange range = element.NameRange;
                if (range.IsEmpty)
                    return RefactoringAvailability.NotAvailable;
                if (offset > range.End.Offset || line != range.End.Line)
                    return RefactoringAvailability.NotAvailable;
            }
            else {
                SourceRange range = attributes[attributes.Count - 1].Range;
                if (range.IsEmpty)
                    return RefactoringAvailability.NotAvailable;
                if (offset > range.End.Offset || line > range.End.Line)
                    return RefactoringAvailability.NotAvailable;
            }

            /* At this point we are near an element that is valid for the 
            * runat="server" attribute and have determined that the user has 
            * positioned their caret in an acceptable location for insertion 
            * of the runat attribute.  The next step is to check the 
            * document to see if the element already has a runat attribute. */
            if (attributes != null)
            foreach (HtmlAttribute attribute in attributes) {
                string name = attribute.Name;
                string value = attribute.Value;
                // An attribute with an empty name or value ends the check as not available, even
                // when it is not runat.
                if (String.IsNullOrEmpty(name) || String.IsNullOrEmpty(value))
                    return RefactoringAvailability.NotAvailable;
                // The comparison ignores case, so RunAt="Server" also blocks the action, while
                // runat with any other value does not.
                if (name.ToLower() == "runat" && value.ToLower() == "server")
                    return RefactoringAvailability.NotAvailable;
            }
            return RefactoringAvailability.Available;
        }
        private void rpAddRunAt_CheckAvailability(object sender, CheckAvailabilityEventArgs ea) {
            ea.Availability = GetAvailability(ea);
        }
        private void rpAddRunAt_Apply(object sender, ApplyRefactoringEventArgs ea) {            
            //Must be an HtmlElement.
            LanguageElement element = ea.CodeActive;
            if (element == null)
                return;
            HtmlElement htmlElement;
            if (element is HtmlElement)
                htmlElement = element as HtmlElement;
            else
                htmlElement = element.Parent as HtmlElement;
            if (htmlElement == null)
                return;

            // Apply does not repeat the caret or existing-attribute checks made in
            // GetAvailability.
            DoApply(ea.TextDocument, htmlElement);
        }

        private void rpAddRunAt_PreparePreview(object sender, PrepareRefactoringPreviewEventArgs ea) {
            PreparePreview(ea);
        }

        private void rpAddRunAt_HidePreview(object sender, HideRefactoringPreviewEventArgs ea) {
            HidePreview();
        }

        /// <summary>
        /// Only these three language IDs are accepted, and the comparison is exact, so case
        /// matters.
        /// </summary>
        private void rpAddRunAt_LanguageSupported(LanguageSupportedEventArgs ea) {
            ea.Handled = (ea.LanguageID == "HTML" ||
                          ea.LanguageID == "HTML/XML" ||
                          ea.LanguageID == "CSS");
        }
        public AddRunAtPlugIn() {
            InitializeComponent();
            // Must run after InitializeComponent because it writes to rpAddRunAt. It replaces the
            // designer's Description and ActionHintText with UI resource values and sets
            // DisplayName.
            LoadUserInterfaceText();
        }
        public void LoadUserInterfaceText() {
            this.rpAddRunAt.Description = DevExpress.Refactor.Core.UI.AddRunAt.Description;
            this.rpAddRunAt.DisplayName = DevExpress.Refactor.Core.UI.AddRunAt.Name;
            this.rpAddRunAt.ActionHintText = DevExpress.Refactor.Core.UI.AddRunAt.ActionHintText;
        }
    }
}
