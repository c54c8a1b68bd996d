/*
 * Offers a refactoring for the HTML, HTML/XML and CSS language IDs that gives a tag a new ID when
 * its ID value is shared by another element in the same file. The availability check starts from
 * the tag at the caret and walks the whole file tree recursively, gathering matching elements into
 * _Collection. The preview shows the replacement attribute in a preview window and strikes through
 * the old attribute by handling editor foreground paint. HidePreview detaches that handler. Apply
 * deletes the old attribute, inserts the new one, formats the tag and reparses.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Collections;

using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.Refactor.Core;
using DevExpress.Refactor.Core.ASP;
using DevExpress.SolriNex.UserControls;
using DevExpress.SolriNex.StructuralParser;

namespace Refactor_MakeIdUnique
{
    public partial class MakeIdUniquePlugIn : StandardPlugIn
    {
        #region InitializePlugIn
        public override void InitializePlugIn()
        {
            base.InitializePlugIn();
        }
        #endregion
        #region FinalizePlugIn
        public override void FinalizePlugIn()
        {
            base.FinalizePlugIn();
        }
        #endregion

        /// <summary>
        /// Range of the old ID attribute, drawn by the paint handler and repainted by
        /// InvalidatePreviews.
        /// </summary>
        private DevExpress.SolriNex.StructuralParser.SourceRange _StrikeThroughRange;
        private DevExpress.SolriNex.StructuralParser.SourceRange _InsertionRange;
        /// <summary>
        /// Keeps the paint handler from being subscribed twice; set on subscribe and cleared on
        /// unsubscribe.
        /// </summary>
        private bool _HandlingEditorForegroundPaint;
        private CodePreviewWindow _repPreview;
        /// <summary>
        /// Matches from the latest ID search; FindElementsWithSameId needs it non-null, which
        /// HasConflictID ensures by replacing it before searching.
        /// </summary>
        private ArrayList _Collection = new ArrayList();

        public MakeIdUniquePlugIn()
        {
            // Must run first, since it creates rpMakeIdUnique, which LoadUserInterfaceText writes
            // to.
            InitializeComponent();

            LoadUserInterfaceText();
        }

        public void LoadUserInterfaceText()
        {
            // Replaces the designer's literal texts with the shared UI strings.
            rpMakeIdUnique.Description = DevExpress.Refactor.Core.UI.MakeIdUnique.Description;
            rpMakeIdUnique.DisplayName = DevExpress.Refactor.Core.UI.MakeIdUnique.Name;
            rpMakeIdUnique.ActionHintText = DevExpress.Refactor.Core.UI.MakeIdUnique.ActionHintText;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Compares with C# string equality, so the match is exact and case-sensitive; a null
        /// element or an empty value never matches.
        /// </summary>
        private bool HasSameID(DevExpress.SolriNex.StructuralParser.HtmlElement element, string value)
        {
            if (element == null || String.IsNullOrEmpty(value))
                return false;

            if (!AspHelper.HasIDAttribute(element))
                return false;

            if (AspHelper.GetIDAttribute(element).Value == value)
                return true;

            return false;
        }

        /// <summary>
        /// Depth-first: tests the node itself, then recurses into each child, appending every
        /// match.
        /// </summary>
        private void FindElementsWithSameId(LanguageElement mainElement, string value)
        {
            if (mainElement == null || String.IsNullOrEmpty(value))
                return;

            if (mainElement is HtmlElement && HasSameID((DevExpress.SolriNex.StructuralParser.HtmlElement)mainElement, value))
                _Collection.Add(mainElement as HtmlElement);

            if (mainElement.NodeCount == 0)
                return;

            foreach (LanguageElement le in mainElement.Nodes)
                FindElementsWithSameId(le, value);
        }

        /// <summary>
        /// The search starts at the file node, so the tag's own ID is counted: two tags with ID
        /// "Button1" give a count of 2 and a conflict, while a lone one gives 1 and none.
        /// </summary>
        private bool HasConflictID(HtmlElement active)
        {
            if (active == null)
                return false;

            DevExpress.SolriNex.StructuralParser.HtmlAttribute idAttribute = AspHelper.GetIDAttribute(active);
            if (idAttribute == null)
                return false;

            _Collection = new ArrayList();
            FindElementsWithSameId(active.FileNode, idAttribute.Value);
            if (_Collection.Count <= 1)
                return false;

            return true;
        }

        /// <summary>
        /// The tag the element is or whose attribute it is, as GetAvailability finds it.
        /// </summary>
        private HtmlElement GetActive(LanguageElement element)
        {
            if (element == null)
                return null;
            // A caret on an attribute or other child resolves to its parent tag, or null if the
            // parent is not a tag.
            if (element is HtmlElement)
                return element as HtmlElement;
            return element.Parent as HtmlElement;
        }

        /// <summary>
        /// Available only with an empty selection, a caret inside the tag up to its last attribute,
        /// and a conflicting ID.
        /// </summary>
        private RefactoringAvailability GetAvailability(CheckAvailabilityEventArgs ea)
        {
            TextSelection sel = SolriNex.Selection.Active;
            if (!sel.IsEmpty)
                return RefactoringAvailability.NotAvailable;

            LanguageElement le = ea.CodeActive;
            if (le == null)
                return RefactoringAvailability.NotAvailable;

            HtmlElement attributedElement;
            if (le is HtmlElement)
                attributedElement = le as HtmlElement;
            else
                attributedElement = le.Parent as HtmlElement;
            if (attributedElement == null)
                return RefactoringAvailability.NotAvailable;

            int pos = ea.Caret.Offset;
            HtmlAttributeCollection attributes = attributedElement.Attributes;
            int line = ea.Caret.Line;
            if (attributes.Count > 0)
            {
                // The caret is refused once its offset passes the last attribute's end offset, or
                // its line passes that attribute's end line.
                if (pos > attributes[attributes.Count - 1].Range.End.Offset || line > attributes[attributes.Count - 1].Range.End.Line)
                    return RefactoringAvailability.NotAvailable;
            }
            else
            {
                // With no attributes, the caret must be on the line where the name ends and not
                // past its end.
                if (pos > le.NameRange.End.Offset || line != le.NameRange.End.Line)
                    return RefactoringAvailability.NotAvailable;
            }

            if (!HasConflictID(attributedElement))
                return RefactoringAvailability.NotAvailable;

            return RefactoringAvailability.Available;
        }

        private void ReplaceID(HtmlElement element, TextDocument document, string newID)
        {
            if (element == null || document == null || String.IsNullOrEmpty(newID))
                return;

            // The whole attribute is removed and a complete one with a leading space is inserted
            // at its start; Format then tidies spacing across the tag. Availability has already
            // shown that the ID attribute exists.
            _InsertionRange = AspHelper.GetIDAttribute(element).Range;
            document.DeleteText(_InsertionRange);
            document.InsertText(_InsertionRange.Start, " ID=\"" + newID + "\"");
            document.Format(element.Range);
        }

        private void InvalidatePreviews(RefactoringPreviewEventArgs ea)
        {
            // Rectangle.Inflate grows each side, so a space width of 7 and a line height of 16
            // widen the area by 28 and heighten it by 32, covering the strike line's edges.
            Rectangle rect = ea.TextView.GetRectangleFromRange(_StrikeThroughRange);
            int width = ea.TextView.SpaceWidth * 2;
            int height = ea.TextView.LineHeight;
            rect.Inflate(width, height);
            ea.TextView.Invalidate(rect);
        }

        #region Events

        private void rpMakeIdUnique_CheckAvailability(object sender, DevExpress.Refactor.Core.CheckAvailabilityEventArgs ea)
        {
            // Drops results from any earlier check before the new one runs.
            _Collection = null;
            ea.Availability = GetAvailability(ea);
        }

        private void rpMakeIdUnique_Apply(object sender, DevExpress.Refactor.Core.ApplyRefactoringEventArgs ea)
        {
            HtmlElement element = GetActive(ea.CodeActive);
            if (element == null)
                return;

            SourceFile file = ea.CodeActive.FileNode;
            // Built from the file and the tag name, as in the preview.
            string newID = AspHelper.GetUniqueID(file, element.Name);

            ReplaceID(element, ea.TextDocument, newID);

            // Reparses so the tree holds the new ID before the next availability check.
            SolriNex.Source.ParseIfTextChanged();
        }

        private void rpMakeIdUnique_PreparePreview(object sender, PrepareRefactoringPreviewEventArgs ea)
        {
            HtmlElement element = GetActive(ea.CodeActive);
            if (element == null)
                return;

            SourceFile file = ea.CodeActive.FileNode;
            string newID = AspHelper.GetUniqueID(file, element.Name);
            // Same text that ReplaceID inserts, so the preview matches the applied change.
            string code = " ID=\"" + newID + "\"";

            _repPreview = new CodePreviewWindow();
            _repPreview.InsertionPoint = AspHelper.GetIDAttribute(element).Range.Start;
            _repPreview.AddCode(code);
            _repPreview.ShowPreview();

            // While already subscribed, the first range is kept and later previews do not update
            // it.
            if (!_HandlingEditorForegroundPaint)
            {
                _StrikeThroughRange = AspHelper.GetIDAttribute(element).Range;
                _HandlingEditorForegroundPaint = true;
                EventNexus.EditorPaintForeground += new EditorPaintEventHandler(EventNexus_EditorPaintForeground);
            }

            InvalidatePreviews(ea);
        }

        private void EventNexus_EditorPaintForeground(EditorPaintEventArgs ea)
        {
            // Runs on every foreground paint while subscribed, striking through
            // _StrikeThroughRange.
            using (StrikeThrough rr = new StrikeThrough())
            {
                rr.TextView = ea.TextView;
                rr.FillColor = RefactorColors.StrikeThrough;
                rr.Range = _StrikeThroughRange;
                rr.Paint(ea.Graphics);
            }
        }

        private void rpMakeIdUnique_HidePreview(object sender, DevExpress.Refactor.Core.HideRefactoringPreviewEventArgs ea)
        {
            if (_repPreview != null)
            {
                _repPreview.HidePreview();
                _repPreview = null;
            }

            if (_HandlingEditorForegroundPaint)
            {
                _HandlingEditorForegroundPaint = false;
                // A new delegate still unsubscribes, because delegates compare equal by target and
                // method.
                EventNexus.EditorPaintForeground -= new EditorPaintEventHandler(EventNexus_EditorPaintForeground);
            }
            // Repaints after unsubscribing, so the strike-through disappears.
            InvalidatePreviews(ea);
        }

        private void rpMakeIdUnique_LanguageSupported(LanguageSupportedEventArgs ea)
        {
            // Only these three exact language IDs are handled.
            ea.Handled = ea.LanguageID == "HTML" || ea.LanguageID == "HTML/XML" || ea.LanguageID == "CSS";
        }

        #endregion
    }
}
