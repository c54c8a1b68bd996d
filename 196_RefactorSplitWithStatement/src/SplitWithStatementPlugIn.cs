/*
 * Implements a refactoring that takes the With statement around the caret and wraps its body in a
 * new outer With whose expression is the qualifier of the original With expression.
 * GetAvailability finds the enclosing With and checks its expression. The expression must not be
 * an indexer, it must have a usable next qualifier, and the caret must be in the With header with
 * no selection. Apply builds an element tree with an outer With that holds an inner With. The
 * inner With's expression has its qualifier replaced, and its body is the original block text. The
 * tree is then generated as code, swapped into the document and formatted. The preview handlers
 * share _QualifierRange and _Arrow90 with the paint handler: PreparePreview sets them and
 * subscribes to painting, and HidePreview undoes both.
 */
namespace Refactor_SplitWithStatement {
    using System;
    using DevExpress.Refactor.Core;
    using DevExpress.Refactor.Core.UI;
    using DevExpress.Refactor.Diagnostics;
    using DevExpress.SolriNex.Core;
    using DevExpress.SolriNex.PlugInCore;
    using DevExpress.SolriNex.StructuralParser;
    using System.Drawing;

    /// <summary>SplitWithStatementPlugIn contains refactoring implementation, which replaces statement block in the active With statement with
    /// a new With statement. This new statement acquires qualifier from second next member access expression in the original
    /// With statement. Available when caret is between the start of the original With statement and the end of its expression.
    /// Example:
    ///	Given Code
    /// ^
    /// With ColumnsControl.Columns("Id")
    ///     .Text = "Identifier"
    ///     .Visible = True
    /// End With
    ///
    ///	Code after Refactoring
    /// With ColumnsControl
    ///     With .Columns("Id")
    ///         .Text = "Identifier"
    ///         .Visible = True
    ///     End With
    /// End With
    ///</summary>
    public partial class SplitWithStatementPlugIn : StandardPlugIn {
        /// <summary>
        /// True while EventNexus_EditorPaintForeground is subscribed. It keeps repeated previews
        /// from adding the handler twice and lets HidePreview remove it only once.
        /// </summary>
        bool _HandlingEditorForegroundPaint;
        /// <summary>
        /// Range of the qualifier that becomes the outer With's expression. PreparePreview sets it,
        /// and the paint handler and InvalidatePreviews read it.
        /// </summary>
        SourceRange _QualifierRange;
        /// <summary>
        /// Arrow shown while a preview is visible. HidePreview sets it back to null.
        /// </summary>
        Arrow90 _Arrow90;

        /// <summary>
        /// InitializeComponent must run first, because it creates rpSplitWithStatement, which
        /// LoadUserInterfaceText writes to.
        /// </summary>
        public SplitWithStatementPlugIn() {
            InitializeComponent();
            LoadUserInterfaceText();
        }

        /// <summary>
        /// Overwrites the display name, description and hint text that the designer set with values
        /// from the SplitWithStatement UI text class.
        /// </summary>
        public void LoadUserInterfaceText() {
            rpSplitWithStatement.DisplayName = DevExpress.Refactor.Core.UI.SplitWithStatement.Name;
            rpSplitWithStatement.Description = DevExpress.Refactor.Core.UI.SplitWithStatement.Description;
            rpSplitWithStatement.ActionHintText = DevExpress.Refactor.Core.UI.SplitWithStatement.ActionHintText;
        }

        public override void InitializePlugIn() {
            base.InitializePlugIn();
        }

        public override void FinalizePlugIn() {
            base.FinalizePlugIn();
        }

        #region Private Methods

        /// <summary>
        /// Returns false for a null selection or any existing selection. Otherwise it tests the
        /// caret against the span from the With keyword to the end of its expression, which is the
        /// header. A caret on a body line such as ".Text = ..." fails.
        /// </summary>
        bool IsValidSelection(SourceRange activeWithRange, SourceRange expressionRange, TextViewSelection selection, SourcePoint caretPos) {
            if (selection == null)
                return false;
            if (selection.Exists)
                return false;

            SourceRange text = new SourceRange(activeWithRange.Start, expressionRange.End);
            return text.Contains(caretPos);
        }

        /// <summary>
        /// Each check returns None on failure, so Available is returned only when every condition
        /// holds. Indexer expressions are rejected before the qualifier checks.
        /// </summary>
        RefactoringAvailability GetAvailability(CheckAvailabilityEventArgs ea) {
            if (ea == null)
                return RefactoringAvailability.None;

            With activeWith = GetActiveWith(ea.Element);

            if (activeWith == null)
                return RefactoringAvailability.None;

            Expression expression = activeWith.Expression;
            if(expression is IndexerExpression)
                return RefactoringAvailability.None;

            IHasQualifier qualifible = expression as IHasQualifier;
            if (qualifible == null)
                return RefactoringAvailability.None;

            Expression nextQualifier = GetNextQualifier(qualifible);
            if (nextQualifier == null)
                return RefactoringAvailability.None;

            if (!IsValidSelection(activeWith.Range, activeWith.Expression.Range, ea.TextView.Selection, ea.Caret))
                return RefactoringAvailability.None;

            return RefactoringAvailability.Available;
        }

        /// <summary>
        /// Returns the element itself if it is a With, otherwise its nearest With ancestor. Inside
        /// nested Withs this is the innermost one.
        /// </summary>
        With GetActiveWith(LanguageElement element) {
            if (element == null)
                return null;

            if (element is With)
                return element as With;

            return element.GetParent(LanguageElementType.With) as With;
        }

        /// <summary>
        /// Returns an empty snippet when the block range is empty. Otherwise it appends a newline
        /// so the copied body ends on its own line inside the generated inner With.
        /// </summary>
        SnippetCodeElement GetActiveWithCode(TextDocument document, With activeWith) {
            if (document == null || activeWith == null)
                return  new SnippetCodeElement(string.Empty);

            SourceRange range = activeWith.BlockCodeRange;
            if (range.IsEmpty)
                return new SnippetCodeElement(string.Empty);

            string text = document.GetText(range) + Environment.NewLine;
            return new SnippetCodeElement(text);
        }

        /// <summary>
        /// Steps from the expression to its qualifier, and one level further when that qualifier is
        /// a method reference. A missing qualifier or a MemberAccessExpression result gives null,
        /// which makes the refactoring unavailable.
        /// </summary>
        Expression GetNextQualifier(IHasQualifier expression) {
            if (expression == null)
                return null;

            Expression nextQualifier = expression.Qualifier;
            if (nextQualifier == null)
                return null;
            if (nextQualifier is MethodReferenceExpression)
                nextQualifier = ((IHasQualifier)nextQualifier).Qualifier;
            if (nextQualifier is MemberAccessExpression)
                return null;

            return nextQualifier;
        }

        /// <summary>
        /// The outer With takes the qualifier as its expression and the inner With as its only
        /// child node.
        /// </summary>
        With GetNewWithStatement(With subWith, Expression qualifier) {
            if (subWith == null || qualifier == null)
                return null;

            With newWith = new With();
            newWith.Expression = qualifier;
            newWith.AddNode(subWith);
            return newWith;
        }

        Expression GetSubWithExpression(With activeWith) {
            if (activeWith == null || activeWith.Expression == null)
                return null;

            // Works on a clone so the active With's own expression is not changed. For a method
            // call, the qualifier of the call's qualifier is replaced. Otherwise the expression's
            // own qualifier is replaced. In both cases the replacement is a new
            // MemberAccessExpression.
            Expression subWithExpression = (Expression)activeWith.Expression.Clone();
            if (subWithExpression is MethodCallExpression) {
                ((IHasQualifier)((IHasQualifier)subWithExpression).Qualifier).Qualifier = new MemberAccessExpression();
            }
            else
                ((IHasQualifier)subWithExpression).Qualifier = new MemberAccessExpression();
            
            return subWithExpression;
        }

        /// <summary>
        /// The expression argument is only tested for null. The inner With's expression comes from
        /// GetSubWithExpression, and its body comes from the active block's text.
        /// </summary>
        With GetSubWithStatement(TextDocument document, With activeWith, IHasQualifier expression) {
            if (document == null || activeWith == null || expression == null)
                return null;

            With subWith = new With();
            subWith.Expression = GetSubWithExpression(activeWith);

            SnippetCodeElement subWithStatementCode = GetActiveWithCode(document, activeWith);
            subWith.AddNode(subWithStatementCode);

            return subWith;
        }

        string SplitWithStatement(TextDocument document, With activeWith) {
            if (document == null || activeWith == null)
                return string.Empty;

            // The cast relies on GetAvailability having already confirmed that the expression
            // implements IHasQualifier.
            IHasQualifier with = (IHasQualifier)activeWith.Expression;

            Expression qualifier = GetNextQualifier(with);
            With subWith = GetSubWithStatement(document, activeWith, with);
            With newWith = GetNewWithStatement(subWith, qualifier);
            string text = SolriNex.Language.GenerateElement(newWith);
            // The trailing line terminator is dropped so the replacement does not add an extra
            // line after End With.
            return SolriNex.StrUtil.RemoveLastLineTerminator(text);
        }

        /// <summary>
        /// Empty text returns before anything is deleted. The start point is cloned before
        /// DeleteText, the new text is inserted at that point, the inserted range is formatted, and
        /// the caret moves to the start of the formatted range.
        /// </summary>
        void ReplaceActiveWith(TextDocument document, SourceRange activeWithRange, string newWithStatement) {
            if (document == null || SolriNex.StrUtil.IsNullOrEmpty(newWithStatement))
                return;

            SourcePoint startPoint = activeWithRange.Start.Clone();
            document.DeleteText(activeWithRange);
            SourceRange range = document.InsertText(startPoint, newWithStatement);
            SourceRange newWithRange = document.Format(range);

            SolriNex.Caret.MoveTo(newWithRange.Start);
        }

        /// <summary>
        /// Null input is logged with a stack trace and leaves the document unchanged.
        /// </summary>
        void ApplyRefactoring(TextDocument document, With activeWith) {
            if (document == null) {
                Log.SendErrorWithStackTrace("Active document is null.");
                return;
            }

            if (activeWith == null) {
                Log.SendErrorWithStackTrace("Active With statement is null.");
                return;
            }

            // The new text must be generated before ReplaceActiveWith deletes the old range,
            // because GetActiveWithCode reads the block text from the document.
            string newWithStatement = SplitWithStatement(document, activeWith);
            ReplaceActiveWith(document, activeWith.Range, newWithStatement);
        }
        #endregion

        #region Eventhandlers

        /// <summary>
        /// Runs the full availability check.
        /// </summary>
        void rpSplitWithStatement_CheckAvailability(object sender, CheckAvailabilityEventArgs ea) {
            ea.Availability = GetAvailability(ea);
        }

        /// <summary>
        /// Finds the With again from the event's element, so Apply does not depend on state saved
        /// during the preview.
        /// </summary>
        void rpSplitWithStatement_Apply(object sender, ApplyRefactoringEventArgs ea) {
            With activeWith = GetActiveWith(ea.Element);
            ApplyRefactoring(ea.TextDocument, activeWith);
        }

        /// <summary>
        /// No null checks here; this relies on availability having already confirmed that a With
        /// and a next qualifier exist.
        /// </summary>
        void rpSplitWithStatement_PreparePreview(object sender, PrepareRefactoringPreviewEventArgs ea) {
            With activeWith = GetActiveWith(ea.Element);
            Expression nextQualifier = GetNextQualifier(activeWith.Expression as IHasQualifier);
            _QualifierRange = nextQualifier.Range;

            if (!_HandlingEditorForegroundPaint) {
                _HandlingEditorForegroundPaint = true;
                EventNexus.EditorPaintForeground += new EditorPaintEventHandler(EventNexus_EditorPaintForeground);
            }
            // Repaints the area around the qualifier so the highlight appears.
            InvalidatePreviews(ea);


            // A new arrow is placed at the qualifier's end, offset half a space to the right.
            _Arrow90 = new Arrow90();
            _Arrow90.FillColor = RefactorColors.ArrowFill;
            _Arrow90.OutlineColor = RefactorColors.ArrowOutline;
            _Arrow90.Point = _QualifierRange.End;
            _Arrow90.HorizontalOffset = ea.TextView.SpaceWidth / 2;

            _Arrow90.TextView = ea.TextView;
            _Arrow90.Show();
        }

        /// <summary>
        /// Reverses PreparePreview by hiding the arrow, unsubscribing the paint handler and
        /// repainting the area so the highlight disappears.
        /// </summary>
        void rpSplitWithStatement_HidePreview(object sender, HideRefactoringPreviewEventArgs ea) {
            if (_Arrow90 != null) {
                _Arrow90.Hide();
                _Arrow90 = null;
            }

            if (_HandlingEditorForegroundPaint) {
                _HandlingEditorForegroundPaint = false;
                EventNexus.EditorPaintForeground -= new EditorPaintEventHandler(EventNexus_EditorPaintForeground);
            }
            InvalidatePreviews(ea);
        }

        /// <summary>
        /// Rectangle.Inflate adds the amounts to each side. With SpaceWidth 7 and LineHeight 16,
        /// the rectangle grows 14 pixels left and right and 16 up and down, which covers the arrow
        /// and the highlight edges.
        /// </summary>
        void InvalidatePreviews(RefactoringPreviewEventArgs ea) {
            int offset = ea.TextView.SpaceWidth * 2;
            int height = ea.TextView.LineHeight;
            Rectangle rect = ea.TextView.GetRectangleFromRange(_QualifierRange);

            rect.Inflate(offset, height);
            ea.TextView.Invalidate(rect);
        }

        /// <summary>
        /// Paints a brush-stroke highlight over _QualifierRange on each foreground paint while
        /// subscribed, and disposes the highlighter after each paint.
        /// </summary>
        void EventNexus_EditorPaintForeground(EditorPaintEventArgs ea) {
            using (BrushStrokeHighlighter outline = new BrushStrokeHighlighter()) {
                outline.TextView = ea.TextView;
                outline.FillColor = RefactorColors.MoveCode;

                outline.Range = _QualifierRange;
                outline.Paint(ea.Graphics);
            }
        }
        #endregion
    }
}
