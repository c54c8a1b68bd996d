/*
 * Turns an object creation that wraps a single delegate argument into that bare argument, as an
 * editor refactoring with a strikethrough preview. Availability, apply and preview all find the
 * target the same way, as the object creation at or around the element under the caret. While a
 * preview is shown, the range of the code to be replaced is kept in _PreviewRange and painted over
 * on every foreground repaint. A separate window shows the replacement code. Hiding the preview
 * detaches the paint handler, repaints the area and clears the range.
 */
using System;
using System.Windows.Forms;

using DevExpress.Refactor.Core;

using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;

using DevExpress.SolriNex.UserControls;

namespace Refactor_RemoveRedundantElement {
    public partial class RemoveRedundantDelegateCreationPlugIn : StandardPlugIn {
        /// <summary>
        /// True while EventNexus_EditorPaintForeground is attached, so repeated previews attach it
        /// only once and hiding detaches it only if it was attached.
        /// </summary>
        private bool _HandlingEditorForegroundPaint;
        /// <summary>
        /// The replacement-code window of the current preview, or null when none is shown.
        /// </summary>
        private CodePreviewWindow _PreviewWindow;
        /// <summary>
        /// Range being previewed for replacement; empty means nothing is struck through or
        /// invalidated.
        /// </summary>
        private SourceRange _PreviewRange;

        public override void InitializePlugIn() {
            base.InitializePlugIn();
        }
        public override void FinalizePlugIn() {
            base.FinalizePlugIn();
        }
        /// <summary>
        /// A selection must cover exactly the creation expression; without one, the caret only has
        /// to fall inside it.
        /// </summary>
        private bool IsValidSelection(ObjectCreationExpression active, bool selectionExists, SourceRange selectionRange, SourcePoint caret){
            if(object.ReferenceEquals(active, null))
                return false;
            if(selectionExists)
                return selectionRange == active.Range;
            return active.Range.Contains(caret);
        }
        /// <summary>
        /// Offers the refactoring only when a creation expression is found, the selection or caret
        /// fits it, and the content engine reports the provider applicable to it.
        /// </summary>
        private bool IsAvailable(CheckContentAvailabilityEventArgs ea){
            ObjectCreationExpression active = GetActiveCreationExpression(ea.Element);
            if(object.ReferenceEquals(active, null))  
                return false;        
            if(!IsValidSelection(active, ea.SelectionExists, ea.SelectionRange, ea.Caret))
                return false;
            return SolriNex.Content.IsAvailable(rpRemoveDelegateCreation, active);
        }
        /// <summary>
        /// Returns the element itself when it is the creation expression, or else its nearest
        /// enclosing one, so a caret inside an argument still finds the whole new expression.
        /// </summary>
        private ObjectCreationExpression GetActiveCreationExpression(LanguageElement element){
            ObjectCreationExpression result = null;
            if(object.ReferenceEquals(element, null))
                return result;
            result = element as ObjectCreationExpression;
            if(object.ReferenceEquals(result, null))
                result = element.GetParent(LanguageElementType.ObjectCreationExpression) as ObjectCreationExpression;
            return result;
        }
        /// <summary>
        /// Only the first constructor argument is kept, so new EventHandler(OnClick) becomes
        /// OnClick. The applied code is prefixed with the Caret text command; the preview shows the
        /// bare code.
        /// </summary>
        private string GetReplaceCode(ObjectCreationExpression active, bool isPreview){
            if(object.ReferenceEquals(active, null))
               return string.Empty; 
            Expression argument = active.Arguments[0];
            string code = SolriNex.Language.GenerateExpressionCode(argument);
            if(isPreview)
                return code;
            return DevExpress.ZenmeRix.Constants.TextCommands.Caret+code;
        }
        /// <summary>
        /// Does nothing if any input is null or the code is empty, leaving the document unchanged.
        /// </summary>
        private void RemoveRedundantDelegateCreation(TextDocument document, ObjectCreationExpression active, string newCode) { 
            if(object.ReferenceEquals(document, null) || object.ReferenceEquals(active, null) || string.IsNullOrEmpty(newCode))
                return;
            // The range is taken before deletion because the insertion point is its start once the
            // text is gone.
            SourceRange deleteRange = active.Range.Clone();
            document.DeleteText(deleteRange);
            SolriNex.TextExpansions.Insert(document, deleteRange.Start, newCode, false, true);
        }
        /// <summary>
        /// Null inputs are logged with a stack trace and the document is left as is.
        /// </summary>
        private void ApplyRefactoring(TextDocument document, ObjectCreationExpression active) {
            if(object.ReferenceEquals(document, null)) {
                DevExpress.Refactor.Diagnostics.Log.SendErrorWithStackTrace("Active TextDocument is null.");
                return;
            }
            if(object.ReferenceEquals(active, null)) {
                DevExpress.Refactor.Diagnostics.Log.SendErrorWithStackTrace("Active ObjectCreationExpression is null.");
                return;
            }
            string newCode = GetReplaceCode(active, false);
            RemoveRedundantDelegateCreation(document, active, newCode);
        }

        private void rpRemoveDelegateCreation_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea) {
            ea.Available = IsAvailable(ea);
        }
        private void rpRemoveDelegateCreation_Apply(object sender, ApplyContentEventArgs ea) {
            ObjectCreationExpression active = GetActiveCreationExpression(ea.Element);
            ApplyRefactoring(ea.TextDocument, active);
        }
        /// <summary>
        /// Any previous window is hidden before a new one replaces it, so only one preview window
        /// is open at a time.
        /// </summary>
        private void CreatePreviewWindow(PrepareContentPreviewEventArgs ea, ObjectCreationExpression active){
            if(object.ReferenceEquals(ea, null) || object.ReferenceEquals(active, null))
                return;
            string newCode = GetReplaceCode(active, true);
            if(_PreviewWindow != null)
                _PreviewWindow.HidePreview();
            // Positions the window at _PreviewRange.Top, so the range must be set before this
            // call.
            _PreviewWindow = new CodePreviewWindow(ea.TextView, _PreviewRange.Top);
            _PreviewWindow.AddCode(newCode);
            _PreviewWindow.ShowPreview();
        }
        private void rpRemoveDelegateCreation_PreparePreview(object sender, PrepareContentPreviewEventArgs ea) {
            ObjectCreationExpression active = GetActiveCreationExpression(ea.Element);
            if(object.ReferenceEquals(active, null))
                return;
            // Must come before CreatePreviewWindow and InvalidatePreviews, which both read
            // _PreviewRange.
            _PreviewRange = active.Range.Clone();
            if(!_HandlingEditorForegroundPaint) {
                _HandlingEditorForegroundPaint = true;
                EventNexus.EditorPaintForeground += new EditorPaintEventHandler(EventNexus_EditorPaintForeground);
            }
            InvalidatePreviews(ea);
            CreatePreviewWindow(ea, active);
        }
        /// <summary>
        /// Invalidates before clearing the range, because InvalidatePreviews returns early on an
        /// empty range. The next repaint then finds the range empty and draws no strikethrough.
        /// </summary>
        private void rpRemoveDelegateCreation_HidePreview(object sender, HideContentPreviewEventArgs ea) {
            if(_PreviewWindow != null) {
                _PreviewWindow.HidePreview();
                _PreviewWindow = null;
            }
            if(_HandlingEditorForegroundPaint) {
                _HandlingEditorForegroundPaint = false;
                EventNexus.EditorPaintForeground -= new EditorPaintEventHandler(EventNexus_EditorPaintForeground);
            }
            InvalidatePreviews(ea);
            _PreviewRange = SourceRange.Empty;
        }
        /// <summary>
        /// Widens the range's rectangle by two space widths on the left and right and by one line
        /// height on the top and bottom. With a space width of 7 and a line height of 16 it grows
        /// 14 pixels per side horizontally and 16 vertically, so the edges of the strikethrough are
        /// repainted too.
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
        /// <summary>
        /// Draws the strikethrough over _PreviewRange on each foreground paint while a preview is
        /// active.
        /// </summary>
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
