/*
 * Removes a this or base qualifier from a member reference as an editor refactoring, showing a
 * strikethrough over the qualifier while the preview is up. The removed text runs from the start
 * of the qualifier to the start of the member name, so it takes in the dot. Preparing the preview
 * stores that range and attaches a foreground paint handler. Hiding detaches the handler, repaints
 * the area and clears the range.
 */
using System;
using System.Windows.Forms;
using DevExpress.Refactor.Core;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;

namespace Refactor_RemoveRedundantElement {
    public partial class RemoveRedundantQualifierPlugIn : StandardPlugIn {
        /// <summary>
        /// True while the paint handler is attached; keeps it from being attached twice or detached
        /// when not attached.
        /// </summary>
        private bool _HandlingEditorForegroundPaint;
        /// <summary>
        /// Range struck through during the preview; empty when none is shown.
        /// </summary>
        private SourceRange _PreviewRange;

        public override void InitializePlugIn() {
            base.InitializePlugIn();
        }
        public override void FinalizePlugIn() {
            base.FinalizePlugIn();
        }
        /// <summary>
        /// The this or base qualifier at the element: the element itself, or the qualifier of the
        /// member reference it is.
        /// </summary>
        private Expression GetActiveQualifier(LanguageElement element) {
            if(element is ThisReferenceExpression || element is BaseReferenceExpression)
                return (Expression)element;
            ReferenceExpressionBase reference = element as ReferenceExpressionBase;
            if(reference == null)
                return null;
            if(reference.Qualifier is ThisReferenceExpression || reference.Qualifier is BaseReferenceExpression)
                return reference.Qualifier;
            return null;
        }
        /// <summary>
        /// Returns an empty range when there is no element, no this or base qualifier, or the
        /// qualifier has no parent.
        /// </summary>
        private SourceRange GetQualifierRange(LanguageElement element){
            if(object.ReferenceEquals(element, null))
                return SourceRange.Empty;
            Expression qualifier = GetActiveQualifier(element);
            if(object.ReferenceEquals(qualifier, null))
                return SourceRange.Empty;
            if(object.ReferenceEquals(qualifier.Parent, null))
                return SourceRange.Empty;
            // For this.Foo with the qualifier starting at column 1 and the name at column 6, the
            // range spans columns 1 to 6 and removes "this.".
            return new SourceRange(qualifier.Range.Start, qualifier.Parent.NameRange.Start);
        }

        /// <summary>
        /// Either redundant-qualifier issue must be reported for the element. If a selection
        /// exists, it has to match the qualifier's range exactly. Otherwise Available is left as it
        /// was.
        /// </summary>
        private void rpRemoveQualifier_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea) {
            if(SolriNex.Content.IsAvailable(
                    "Remove Redundant This Qualifier",
                     ea.Element, true) ||
                SolriNex.Content.IsAvailable(
                    "Remove Redundant Base Qualifier",
                     ea.Element, true)) {
                Expression qualifier = GetActiveQualifier(ea.Element);
                if(qualifier == null)
                    return;
                if(ea.SelectionExists)
                    if(ea.SelectionRange != qualifier.Range)
                        return;
                ea.Available = true;
            }
        }
        private void rpRemoveQualifier_Apply(object sender, ApplyContentEventArgs ea) {
            // Recomputes the range from the element instead of reading _PreviewRange, so applying
            // does not depend on a preview having been shown.
            ea.TextDocument.DeleteText(GetQualifierRange(ea.Element));
        }
        private void rpRemoveQualifier_PreparePreview(object sender, PrepareContentPreviewEventArgs ea) {
            // Set before InvalidatePreviews, which skips an empty range.
            _PreviewRange = GetQualifierRange(ea.Element);
            if(!_HandlingEditorForegroundPaint) {
                _HandlingEditorForegroundPaint = true;
                EventNexus.EditorPaintForeground += new EditorPaintEventHandler(EventNexus_EditorPaintForeground);
            }
            InvalidatePreviews(ea);
        }
        private void rpRemoveQualifier_HidePreview(object sender, HideContentPreviewEventArgs ea) {
            if(_HandlingEditorForegroundPaint) {
                _HandlingEditorForegroundPaint = false;
                EventNexus.EditorPaintForeground -= new EditorPaintEventHandler(EventNexus_EditorPaintForeground);
            }
            // The repaint must be requested while the range is still set; clearing it first would
            // skip the invalidation and could leave the strikethrough on screen.
            InvalidatePreviews(ea);
            _PreviewRange = SourceRange.Empty;
        }
        /// <summary>
        /// Inflates the range's rectangle by two space widths on each side and one line height
        /// above and below, so the whole strikethrough is repainted.
        /// </summary>
        private void InvalidatePreviews(RefactoringPreviewEventArgs ea) {
            if(_PreviewRange.IsEmpty)
                return;
            int horzExpansion = ea.TextView.SpaceWidth * 2;
            int vertExpansion = ea.TextView.LineHeight;
            System.Drawing.Rectangle refreshRect = ea.TextView.GetRectangleFromRange(_PreviewRange);
            refreshRect.Inflate(horzExpansion, vertExpansion);
            ea.TextView.Invalidate(refreshRect);
        }
        private void EventNexus_EditorPaintForeground(EditorPaintEventArgs ea) {
            if(_PreviewRange.IsEmpty)
                return;
            using(StrikeThrough painter = new StrikeThrough()) {
                painter.TextView = ea.TextView;
                painter.FillColor = RefactorColors.StrikeThrough;
                painter.Range = _PreviewRange;
                painter.Paint(ea.Graphics);
            }
        }
    }
}
