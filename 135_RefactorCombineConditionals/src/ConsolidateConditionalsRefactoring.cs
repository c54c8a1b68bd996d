/*
 * Offers and performs a refactoring that merges a chain of nested Ifs into one If. In such a
 * chain, each outer If's only child is the next If. The merged condition joins every condition
 * with &&, and its body is the last If's body. IsAvailable requires no selection, a caret on the
 * text before the first If's condition, a chain of at least two, and no else except on the last
 * If. Apply then collects the chain, builds the new code and writes it over the first If's range.
 * For the editor preview, PrepareForPreview stores the condition ranges in a field and opens a
 * window with the new first line. PaintPreview highlights those ranges, and HidePreview closes the
 * window and clears the field.
 */
using System;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.UserControls;
using DevExpress.Refactor.Core;
using DevExpress.Refactor.Diagnostics;

namespace Refactor_CombineConditionals
{
    public class ConsolidateConditionalsRefactoring : BaseRefactoring
    {
        /// <summary>
        /// Condition ranges set by PrepareForPreview, painted by PaintPreview and released by
        /// HidePreview; null means no preview is prepared.
        /// </summary>
        SourceRangeCollection _ExpressionRanges;
        CodePreviewWindow _PreviewWindow;

        public ConsolidateConditionalsRefactoring()
        {
        }

        public override string Caption
        {
            get { return DevExpress.Refactor.Core.UI.ConsolidateConditionals.Name; }
        }

        public override string Description
        {
            get { return DevExpress.Refactor.Core.UI.ConsolidateConditionals.Description; }
        }

        public override string Name
        {
            get { return DevExpress.Refactor.Core.UI.CombineConditionals.Name; }
        }

        /// <summary>
        /// Accepts only a caret with no selection that lies between the start of the If and the
        /// start of its condition, not on the condition's first character.
        /// </summary>
        bool IsValidSelection(If activeIf, TextViewSelection selection, SourcePoint caret)
        {
            if (activeIf == null || selection == null)
                return false;
            if (selection.Exists)
                return false;
            // Check if the caret placed on 'if' syntax.
            Expression exp = activeIf.Expression;
            if (exp == null)
                return false;
            SourcePoint expStart = exp.Range.Start;
            SourceRange ifRange = new SourceRange(activeIf.Range.Start, expStart);
            return (ifRange.Contains(caret) && expStart != caret);
        }

        /// <summary>
        /// Needs at least two Ifs, and every If except the last must lack an else, since the merged
        /// code keeps only the last If's body.
        /// </summary>
        bool ValidIfStatements(LanguageElementCollection ifStatements)
        {
            if (ifStatements == null || ifStatements.Count < 2)
                return false;
            for (int index = ifStatements.Count - 2; index >= 0; --index)
            {
                If conditional = (If)ifStatements[index];
                if (conditional.HasElseStatement)
                    return false;
            }
            return true;
        }

        RefactoringAvailability GetAvailability(RefactoringContext context)
        {
            // Check 'if' statement.
            If activeIf = GetActiveIfStatement(context.Element);
            if (activeIf == null)
                return RefactoringAvailability.NotAvailable;
            // Check caret position.
            if (!IsValidSelection(activeIf, context.View.Selection, context.Caret.SourcePoint))
                return RefactoringAvailability.NotAvailable;
            // Check if statements we want to consolidate.
            LanguageElementCollection ifStatementsToConsolidate = GetStatementsToConsolidate(activeIf, false);
            if (!ValidIfStatements(ifStatementsToConsolidate))
                return RefactoringAvailability.NotAvailable;
            return RefactoringAvailability.Available;
        }

        /// <summary>
        /// Copies the element and sets the copy's parent to the original's file node; null gives
        /// null.
        /// </summary>
        LanguageElement CloneElement(LanguageElement element)
        {
            if (element == null)
                return null;
            LanguageElement result = element.Clone() as LanguageElement;
            result.SetParent(element.FileNode);
            return result;
        }

        /// <summary>
        /// Fills in the result collection with the if statements which we want to consolidate.
        /// </summary>
        /// <param name="result">LanguageElementCollection [out].</param>
        /// <param name="activeIf">If statement from which we want to start consolidating.</param>
        /// <param name="clone">Determines whether the result must contain if statements clones ot not.</param>
        /// <param name="direction">Search direction.</param>
        void FindIfStatementsToConsolidate(LanguageElementCollection result, If activeIf, bool clone, SearchDirection direction)
        {
            if (result == null || activeIf == null)
                return;
            // Calls GetNextIfStatement repeatedly in one direction, adding each If reached until
            // it returns null; the starting If itself is not added.
            for (If ifStatement = GetNextIfStatement(activeIf, direction); ifStatement != null; ifStatement = GetNextIfStatement(ifStatement, direction))
                result.Add(clone ? (LanguageElement)CloneElement(ifStatement) : ifStatement);
        }

        /// <summary>
        /// Uses the element itself when it is an If, or else its nearest If ancestor.
        /// </summary>
        If GetActiveIfStatement(LanguageElement element)
        {
            if (element == null)
                return null;
            if (element is If)
                return (If)element;
            return element.GetParent(LanguageElementType.If) as If;
        }

        /// <summary>
        /// Down gives the single child when that child is an If. Up gives the parent when it is an
        /// If with exactly one child. Any other shape ends the chain with null. Example: in if (a)
        /// { if (b) { x(); } } going down from the outer If reaches the inner one, but a second
        /// statement beside the inner If stops it.
        /// </summary>
        If GetNextIfStatement(If activeIf, SearchDirection direction)
        {
            if (activeIf == null)
                return null;
            switch (direction)
            {
                case SearchDirection.Down:
                    if (activeIf.NodeCount == 1)
                        return activeIf.Nodes[0] as If;
                    break;
                case SearchDirection.Up:
                    If lParent = activeIf.Parent as If;
                    if (lParent != null && lParent.NodeCount == 1)
                        return lParent;
                    break;
            }
            return null;
        }

        /// <summary>
        /// Builds a left-nested &amp;&amp; chain of the parenthesized conditions in collection
        /// order, then passes it through GetSimplifiedExpressionIfNeeded. Indexes 0 and 1 are read
        /// unconditionally, so at least two Ifs are required; ValidIfStatements checks this before
        /// the refactoring is offered. Example: conditions a, b, c give ((a) &amp;&amp; (b))
        /// &amp;&amp; (c) before simplification.
        /// </summary>
        Expression GetNewConditionalExpression(LanguageElementCollection ifStatements)
        {
            if (ifStatements == null)
                return null;
            ElementBuilder eb = SolriNex.Language.GetActiveElementBuilder();
            Expression leftExpression = new ParenthesizedExpression(((If)ifStatements[0]).Expression);
            Expression rightExpression = new ParenthesizedExpression(((If)ifStatements[1]).Expression);
            LogicalOperation logicalOperation = eb.BuildLogicalOperation(leftExpression, LogicalOperator.ShortCircuitAnd, rightExpression);

            for (int i = 2; i < ifStatements.Count; ++i)
                logicalOperation = eb.BuildLogicalOperation(logicalOperation, LogicalOperator.ShortCircuitAnd, new ParenthesizedExpression(((If)ifStatements[i]).Expression));
            return ConditionalsHelper.GetSimplifiedExpressionIfNeeded(logicalOperation);
        }

        /// <summary>
        /// Generates a new If from the merged condition and the last If's statements, then drops
        /// the final line terminator from the text.
        /// </summary>
        string GetNewConditionalCode(TextDocument document, If activeIf, LanguageElementCollection ifStatements)
        {
            if (activeIf == null || ifStatements == null)
                return string.Empty;
            Expression newExpression = GetNewConditionalExpression(ifStatements);
            If lastIf = (If)ifStatements[ifStatements.Count - 1];
            LanguageElementCollection statements = GetStatementNodes(document, lastIf);
            If newIf = new If(newExpression, statements);
            string text = SolriNex.Language.GenerateElement(newIf);
            return SolriNex.StrUtil.RemoveLastLineTerminator(text);
        }

        /// <summary>
        /// Returns the If's body as one snippet of the document's own text when a block range is
        /// known. That range is the block code range in Basic, or the span between the block start
        /// and block end. Without a document or a block range, the child nodes are cloned instead.
        /// </summary>
        LanguageElementCollection GetStatementNodes(TextDocument document, If ifStatement)
        {
            LanguageElementCollection statementNodes = new LanguageElementCollection();
            if (ifStatement == null)
                return statementNodes;
            SourceRange statementBlock = SourceRange.Empty;
            if (SolriNex.Language.IsBasic)
                statementBlock = ifStatement.BlockCodeRange;
            else
            {
                // C#/C++?
                if (!ifStatement.BlockStart.IsEmpty && !ifStatement.BlockEnd.IsEmpty)
                    statementBlock = new SourceRange(ifStatement.BlockStart.End, ifStatement.BlockEnd.Start);
            }
            if (document == null || statementBlock.IsEmpty)
            {
                for (int index = 0; index < ifStatement.NodeCount; ++index)
                {
                    LanguageElement node = (LanguageElement)ifStatement.Nodes[index];
                    statementNodes.Add((LanguageElement)node.Clone());
                }
            }
            else
            {
                // Leading CR and LF characters are trimmed and a CRLF is appended when missing, so
                // the snippet starts on a statement line and ends with a line break.
                string statementText = document.GetText(statementBlock);
                /* Remove empty lines from the top of the script block. */
                if (!string.IsNullOrEmpty(statementText))
                    statementText = statementText.TrimStart(new char[] { '\r', '\n' });
                if (!SolriNex.StrUtil.EndsWithLineTerminator(statementText))
                    statementText += "\r\n";
                statementNodes.Add(new SnippetCodeElement(statementText));
            }
            return statementNodes;
        }

        /// <summary>
        /// Collects the active If plus the chain above and below it, optionally as clones, then
        /// sorts with SourceRangeSorter. Later code treats index 0 as the If whose range is
        /// replaced and the last entry as the one whose body is kept.
        /// </summary>
        LanguageElementCollection GetStatementsToConsolidate(If activeIf, bool clone)
        {
            LanguageElementCollection ifStatements = new LanguageElementCollection();
            if (activeIf == null)
                return ifStatements;
            ifStatements.Add(clone ? (LanguageElement)CloneElement(activeIf) : activeIf);
            FindIfStatementsToConsolidate(ifStatements, activeIf, clone, SearchDirection.Up);
            FindIfStatementsToConsolidate(ifStatements, activeIf, clone, SearchDirection.Down);
            ifStatements.Sort(new SourceRangeSorter());
            return ifStatements;
        }

        /// <summary>
        /// Deletes the old range, inserts the new text at its start, formats only the inserted
        /// range and moves the caret to the start of the result.
        /// </summary>
        void ReplaceConditional(TextDocument document, SourceRange activeIfRange, string newConditionalCode)
        {
            if (document == null || string.IsNullOrEmpty(newConditionalCode))
                return;
            document.DeleteText(activeIfRange);
            SourceRange insertedRange = document.InsertText(activeIfRange.Start, newConditionalCode);
            insertedRange = document.Format(insertedRange);
            SolriNex.Caret.MoveTo(insertedRange.Start);
        }

        void ConsolidateConditionals(TextDocument document, If activeIf, LanguageElementCollection ifStatements)
        {
            if (document == null || activeIf == null || ifStatements == null)
                return;
            string newCode = GetNewConditionalCode(document, activeIf, ifStatements);
            // Only the range of the first If in the sorted collection is replaced.
            SourceRange firstIfRange = ifStatements[0].Range;
            ReplaceConditional(document, firstIfRange, newCode);
        }

        /// <summary>
        /// Logs with a stack trace and returns when the document or the If is missing; otherwise
        /// merges a cloned chain.
        /// </summary>
        void ApplyRefactoring(TextDocument document, If activeIf)
        {
            // Check text document.
            if (document == null)
            {
                Log.SendErrorWithStackTrace("Active TextDocument is null.");
                return;
            }
            // Check if we clicked on the if statement.
            if (activeIf == null)
            {
                Log.SendErrorWithStackTrace("Active If statement is null.");
                return;
            }
            // Check if statements we want to consolidate.
            LanguageElementCollection ifStatementsToConsolidate = GetStatementsToConsolidate(activeIf, true);
            // Consolidate statements.
            ConsolidateConditionals(document, activeIf, ifStatementsToConsolidate);
        }

        /// <summary>
        /// Shows only the first non-empty line of the merged code in a preview window. The window
        /// is anchored at the Top of the outermost If, found by following GetNextIfStatement upward
        /// until it returns null.
        /// </summary>
        void CreateCodePreviewWindow(PrepareRefactoringPreviewEventArgs ea, If activeIf)
        {
            LanguageElementCollection conditionalStatements = GetStatementsToConsolidate(activeIf, true);
            string conditionalCode = GetNewConditionalCode(ea.TextDocument, activeIf, conditionalStatements);
            if (SolriNex.StrUtil.IsNullOrEmpty(conditionalCode))
                return;
            // Get only the first line from the new conditional statement. We need only this line.
            string[] lines = conditionalCode.Split(new string[] { "\r\n", "\r", "\n" }, StringSplitOptions.RemoveEmptyEntries);
            if (lines != null && lines.Length > 0)
                conditionalCode = lines[0];
            If parentCandidate = activeIf;
            SourcePoint bottomPoint = SourcePoint.Empty;
            // Get the top point of the outermost if statement.
            while (parentCandidate != null)
            {
                bottomPoint = parentCandidate.Range.Top;
                parentCandidate = GetNextIfStatement(parentCandidate, SearchDirection.Up);
            }
            _PreviewWindow = new CodePreviewWindow(ea.TextView, bottomPoint);
            _PreviewWindow.AddCode(conditionalCode);
            _PreviewWindow.ShowPreview();
        }

        protected override bool IsAvailable(RefactoringContext context)
        {
            RefactoringAvailability availability = GetAvailability(context);
            if (availability != RefactoringAvailability.Available)
                return false;
            return true;
        }

        /// <summary>
        /// Availability is not rechecked here; ApplyRefactoring logs and exits when no If is found.
        /// </summary>
        protected override void Apply(RefactoringContext context)
        {
            // Check if statement.
            If activeIf = GetActiveIfStatement(context.Element);
            // Consolidate statements.
            ApplyRefactoring(context.Document, activeIf);
        }

        /// <summary>
        /// Records each non-null condition range of the chain and opens the preview window. It then
        /// invalidates those ranges so the editor repaints them through PaintPreview.
        /// wantPaintPreview becomes true only after all of this.
        /// </summary>
        protected override void PrepareForPreview(PrepareRefactoringPreviewEventArgs ea, out bool wantPaintPreview)
        {
            wantPaintPreview = false;
            // Check if statement.
            If activeIf = GetActiveIfStatement(ea.Element);
            // Check if statements we want to consolidate.
            LanguageElementCollection ifStatementsToConsolidate = GetStatementsToConsolidate(activeIf, true);
            if (ifStatementsToConsolidate == null)
                return;
            // Crate a tooltip window.
            _ExpressionRanges = new SourceRangeCollection();
            foreach (If statement in ifStatementsToConsolidate)
            {
                Expression exp = statement.Expression;
                if (exp != null)                
                    _ExpressionRanges.Add(exp.Range);                
            }
            CreateCodePreviewWindow(ea, activeIf);
            // Highlight the if height.
            foreach (SourceRange expRange in _ExpressionRanges)
                ea.TextView.Invalidate(expRange);
            wantPaintPreview = true;
        }

        /// <summary>
        /// Closes the preview window and invalidates the highlighted ranges again so the repaint
        /// erases the highlight, then drops the stored ranges.
        /// </summary>
        protected override void HidePreview(HideRefactoringPreviewEventArgs ea)
        {
            // Hide code preview window.
            if (_PreviewWindow != null)
            {
                _PreviewWindow.HidePreview();
                _PreviewWindow = null;
            }
            // Force control redraw to remove the tinted line
            if (_ExpressionRanges != null)
            {
                foreach (SourceRange expRange in _ExpressionRanges)
                    ea.TextView.Invalidate(expRange);
            }
            _ExpressionRanges = null;
        }

        /// <summary>
        /// Paints a brush-stroke highlight over each stored condition range, and does nothing when
        /// no preview is prepared.
        /// </summary>
        protected override void PaintPreview(EditorPaintEventArgs ea)
        {
            if (_ExpressionRanges == null)
                return;

            using (BrushStrokeHighlighter bsh = new BrushStrokeHighlighter())
            {
                bsh.TextView = ea.TextView;
                bsh.FillColor = RefactorColors.MoveCode;
                foreach (SourceRange expRange in _ExpressionRanges)
                {
                    bsh.Range = expRange;
                    bsh.Paint(ea.Graphics);
                }
            }
        }
    }
}
