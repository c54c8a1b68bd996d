/*
 * Implements an Inline Constant refactoring that replaces a reference to a const variable with
 * that constant's initializer code. When the declaration is local or private and has exactly one
 * reference, the declaration is deleted as well. Preparing the preview stores the reference range
 * and any removable declaration range in shared fields. It then subscribes once to editor
 * foreground painting, which strikes those ranges through, and opens a window showing the
 * initializer. Hiding the preview reverses this: it unsubscribes, invalidates the stored areas and
 * clears the fields. Apply resolves the reference again and edits the document.
 */
using System;
using System.Drawing;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.UserControls;
using DevExpress.Refactor.Core;
using DevExpress.Refactor.Diagnostics;
using Resources = DevExpress.Refactor.Core.UI.InlineConstant;

namespace Refactor_PromoteConstantToClass {
    public partial class InlineConstantPlugIn : StandardPlugIn {
        /// <summary>
        /// Component setup must run first, because the resource text is written onto the provider
        /// object that InitializeComponent creates.
        /// </summary>
        public InlineConstantPlugIn() {
            InitializeComponent();
            LoadUserInterfaceText();
        }

        /// <summary>
        /// A null selection rules the refactoring out. A real selection must match the reference
        /// range exactly; without one, the caret only has to fall inside the reference.
        /// </summary>
        private bool IsValidSelection(TextViewSelection selection, SourceRange referenceRange, SourcePoint caret) {
            if (selection == null)
                return false;

            if (selection.Exists)
                return selection.LogicalRange == referenceRange;

            return referenceRange.Contains(caret);
        }

        /// <summary>
        /// Each failed step gives Never: the element must resolve to a reference, the selection or
        /// caret must fit it, and its declaration must resolve. Only a const declaration yields
        /// Always.
        /// </summary>
        private RefactoringAvailability GetAvailability(CheckAvailabilityEventArgs ea) {
            ElementReferenceExpression reference = GetActiveElementReference(ea.Element);
            if (reference == null)
                return RefactoringAvailability.Never;

            if (!IsValidSelection(ea.TextView.Selection, reference.Range, ea.Caret))
                return RefactoringAvailability.Never;

            IVariableDeclarationStatement declaration = GetReferenceDeclaration(reference);
            if(declaration == null)
                return RefactoringAvailability.Never;

            if(declaration.IsConst)
                return RefactoringAvailability.Always;

            return RefactoringAvailability.Never;
        }

        /// <summary>
        /// Deletion is allowed only for a Member whose declaration is local or private and for
        /// which FindAllReferences returns exactly one entry. A null reference collection, or two
        /// or more references, keeps the declaration.
        /// </summary>
        private bool CanRemoveDeclaration(ElementReferenceExpression reference) {
            if(reference == null)
                return false;

            IVariableDeclarationStatement declaration = GetReferenceDeclaration(reference);
            if(declaration == null)
                return false;

            Member member = declaration.ToLanguageElement() as Member;
            if (member == null)
                return false;

            if (!declaration.IsLocal && member.Visibility != MemberVisibility.Private)
                return false;

            IElementCollection references = declaration.FindAllReferences();
            return (references != null && references.Count == 1);
        }

        /// <summary>
        /// Only an ElementReferenceExpression qualifies. The helper's end expression of the
        /// qualified chain is returned, or null when that end is not an element reference.
        /// </summary>
        private ElementReferenceExpression GetActiveElementReference(LanguageElement element) {
            if (element == null)
                return null;

            ElementReferenceExpression reference = element as ElementReferenceExpression;
            if (reference == null)
                return null;

            return QualifiedExpressionHelper.GetEndExpression(reference) as ElementReferenceExpression;
        }

        /// <summary>
        /// Returns the declaration's initializer regenerated as source text by the active language.
        /// The result is the empty string when the reference or declaration cannot be resolved,
        /// which makes InlineConstant do nothing.
        /// </summary>
        private string GetExpressionCode(ElementReferenceExpression reference) {
            if (reference == null)
                return string.Empty;

            IVariableDeclarationStatement declaration = GetReferenceDeclaration(reference);
            if (declaration == null)
                return string.Empty;

            Expression initialization = (Expression)declaration.Expression;
            return SolriNex.Language.GenerateExpressionCode(initialization);
        }

        private LanguageElement GetDeclaration(ElementReferenceExpression reference) {
            if (reference == null)
                return null;

            IVariableDeclarationStatement declaration = GetReferenceDeclaration(reference);
            if (declaration == null)
                return null;

            return declaration.ToLanguageElement();
        }

        /// <summary>
        /// Follows the reference to its declaring element and returns it only when it is a variable
        /// declaration statement; any other kind of element yields null.
        /// </summary>
        private IVariableDeclarationStatement GetReferenceDeclaration(ElementReferenceExpression reference) {
            if (reference == null)
                return null;

            IElement declaration = reference.GetDeclaration();
            if (declaration == null)
                return null;

            return declaration.ToLanguageElement() as IVariableDeclarationStatement;
        }

        /// <summary>
        /// An unqualified reference uses its own range. A qualified one is widened to start at the
        /// element returned for level 1, so the deleted span also covers that qualifier text; if no
        /// such element exists, the plain range is used.
        /// </summary>
        private SourceRange GetReferenceRange(ElementReferenceExpression reference) {
            if (reference == null)
                return SourceRange.Empty;

            if(reference.Qualifier == null)
                return reference.Range;

            LanguageElement qualifier = QualifiedExpressionHelper.GetByLevel(reference, 1);
            if(qualifier != null)
                return new SourceRange(qualifier.Range.Start, reference.Range.End);

            return reference.Range;
        }

        /// <summary>
        /// The old text is deleted first, and then the initializer is inserted at the start of the
        /// deleted range. It is wrapped between the Caret and BlockAnchor text commands and
        /// inserted through the text expansion service.
        /// </summary>
        private void InlineConstantValue(TextDocument document, ElementReferenceExpression reference, string expressionCode) {
            if (document == null || reference == null || SolriNex.StrUtil.IsNullOrEmpty(expressionCode))
                return;

            SourceRange referenceRange = GetReferenceRange(reference);
            document.DeleteText(referenceRange);

            string textExpansionCode = DevExpress.ZenmeRix.Constants.TextCommands.Caret
                                       + expressionCode
                                       + DevExpress.ZenmeRix.Constants.TextCommands.BlockAnchor;
            SolriNex.TextExpansions.Insert(document, referenceRange.Start, textExpansionCode, false, false);
        }

        /// <summary>
        /// A variable that shares a declaration list with others is handed to ElementDeletion
        /// instead of having its range cut. Any other declaration has its whole cut range deleted
        /// from the document.
        /// </summary>
        private void RemoveConstantDeclaration(TextDocument document, LanguageElement declaration, bool canRemoveDeclaration) {
            if (document == null)
                return;

            if (!canRemoveDeclaration)
                return;

            if (declaration is Variable && ((Variable)declaration).IsInDeclarationList) {
                ElementDeletion.RemoveVariableFromMultipleDeclaration(declaration);
                return;
            }

            SourceRange declarationRange = declaration.GetCutRange();
            document.DeleteText(declarationRange);
        }

        private void InlineConstant(TextDocument document, ElementReferenceExpression reference, string expressionCode) {
            if (document == null || reference == null || SolriNex.StrUtil.IsNullOrEmpty(expressionCode))
                return;

            // The removal decision and the declaration element are both taken before any text is
            // edited, so they reflect the code as it was when the refactoring was invoked.
            bool canRemoveDeclaration = CanRemoveDeclaration(reference);
            LanguageElement declaration = GetDeclaration(reference);

            InlineConstantValue(document, reference, expressionCode);
            RemoveConstantDeclaration(document, declaration, canRemoveDeclaration);
        }

        /// <summary>
        /// A missing document or reference is logged with a stack trace, and nothing is changed.
        /// </summary>
        private void ApplyRefactoring(TextDocument document, ElementReferenceExpression reference) {
            if (document == null) {
                Log.SendErrorWithStackTrace("Active TextDocument is null.");
                return;
            }
            if (reference == null) {
                Log.SendErrorWithStackTrace("Active ElementReferenceExpression is null");
                return;
            }

            string expressionCode = GetExpressionCode(reference);
            InlineConstant(document, reference, expressionCode);
        }

        private void rpInlineConstant_CheckAvailability(object sender, CheckAvailabilityEventArgs ea) {
            ea.Availability = GetAvailability(ea);
        }

        /// <summary>
        /// The reference is resolved again from the event's element instead of being taken from
        /// preview state.
        /// </summary>
        private void rpInlineConstant_Apply(object sender, ApplyRefactoringEventArgs ea) {
            ElementReferenceExpression reference = GetActiveElementReference(ea.Element);
            ApplyRefactoring(ea.TextDocument, reference);
        }

        private void CreatePreviewWindow(PrepareRefactoringPreviewEventArgs ea, string expressionCode) {
            if (ea == null || expressionCode == null)
                return;

            // The window is anchored at the top of _PreviewRange, so that field must already be
            // set by PreparePreview.
            _PreviewWindow = new CodePreviewWindow(ea.TextView, _PreviewRange.Top);
            _PreviewWindow.AddCode(expressionCode);
            _PreviewWindow.ShowPreview();
        }

        /// <summary>
        /// The stored ranges drive both invalidation and strike-through painting. The declaration
        /// range is recorded only when the declaration will actually be removed.
        /// </summary>
        private void rpInlineConstant_PreparePreview(object sender, PrepareRefactoringPreviewEventArgs ea) {
            ElementReferenceExpression reference = GetActiveElementReference(ea.Element);
            if (reference == null)
                return;

            _PreviewRange = GetReferenceRange(reference);
            if (CanRemoveDeclaration(reference)) {
                IVariableDeclarationStatement declaration = GetReferenceDeclaration(reference);
                _DeclarationRange = (SourceRange)declaration.FirstRange;
            }

            // The flag ensures that repeated previews subscribe the paint handler only once.
            if (!_HandlingEditorForegroundPaint) {
                _HandlingEditorForegroundPaint = true;
                EventNexus.EditorPaintForeground += new EditorPaintEventHandler(EventNexus_EditorPaintForeground);
            }

            // Invalidating the stored areas forces a repaint, during which the paint handler draws
            // the strike-through.
            InvalidatePreviews(ea);
            CreatePreviewWindow(ea, GetExpressionCode(reference));
        }

        /// <summary>
        /// The stored ranges are invalidated before they are cleared. Clearing them first would
        /// leave nothing to invalidate, and the old strike-through would stay on screen.
        /// </summary>
        private void rpInlineConstant_HidePreview(object sender, HideRefactoringPreviewEventArgs ea) {
            if (_PreviewWindow != null) {
                _PreviewWindow.HidePreview();
                _PreviewWindow = null;
            }
            if (_HandlingEditorForegroundPaint) {
                _HandlingEditorForegroundPaint = false;
                // Removing a freshly created delegate works because delegate equality compares the
                // target and the method.
                EventNexus.EditorPaintForeground -= new EditorPaintEventHandler(EventNexus_EditorPaintForeground);
            }

            InvalidatePreviews(ea);

            _PreviewRange = SourceRange.Empty;
            _DeclarationRange = SourceRange.Empty;
        }

        /// <summary>
        /// Empty ranges are skipped. Otherwise the rectangle grows by two space widths on each side
        /// horizontally and one line height on each side vertically. For example, with SpaceWidth 7
        /// and LineHeight 16, a 100x16 rectangle becomes 128x48.
        /// </summary>
        private void InvalidateRange(TextView view, SourceRange range) {
            if(range.IsEmpty)
                return;

            int horizontalOffset = view.SpaceWidth * 2;
            int verticalOffset = view.LineHeight;
            Rectangle changed = view.GetRectangleFromRange(range);
            changed.Inflate(horizontalOffset, verticalOffset);
            view.Invalidate(changed);
        }

        private void InvalidatePreviews(RefactoringPreviewEventArgs ea) {
            InvalidateRange(ea.TextView, _PreviewRange);
            InvalidateRange(ea.TextView, _DeclarationRange);
        }

        /// <summary>
        /// A new strike-through painter is created for each call and disposed once it has painted
        /// the range in the refactoring strike-through color.
        /// </summary>
        private void StrikeThroughRange(System.Drawing.Graphics graphics, TextView view, SourceRange range) {
            if(range.IsEmpty)
                return;

            using (StrikeThrough strikeThrough = new StrikeThrough()) {
                strikeThrough.TextView = view;
                strikeThrough.FillColor = RefactorColors.StrikeThrough;
                strikeThrough.Range = range;
                strikeThrough.Paint(graphics);
            }
        }

        /// <summary>
        /// Runs on every editor foreground paint while subscribed. An empty range, such as a
        /// declaration that will be kept, draws nothing.
        /// </summary>
        private void EventNexus_EditorPaintForeground(EditorPaintEventArgs ea) {
            StrikeThroughRange(ea.Graphics, ea.TextView, _PreviewRange);
            StrikeThroughRange(ea.Graphics, ea.TextView, _DeclarationRange);
        }
    }
}
