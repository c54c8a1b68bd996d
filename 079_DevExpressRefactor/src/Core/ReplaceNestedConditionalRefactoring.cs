/*
 * Turns an if statement whose block holds the remaining work into a guard clause. The condition is
 * inverted, the block's statements are moved after the if, and the block is replaced by a
 * continue, return or yield break. Inside a loop, `if (c) { A(); }` becomes an inverted-condition
 * if whose body is `continue;`, followed by `A();`. IsAvailable gates the action on the caret
 * position and the parent block, and Apply performs the edit, then formats the result.
 * PrepareForPreview stores the trailing-return range and break flag in fields, PaintPreview
 * strikes through using them, and HidePreview clears them.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.UserControls;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.StructuralParser.CodeAnalysis;

namespace DevExpress.Refactor.Core
{
    using SolriNex = DevExpress.SolriNex.Core.SolriNex;
    public class ReplaceNestedConditionalRefactoring : BaseRefactoring
    {
        /// <summary>
        /// Preview window created in PrepareForPreview and released in HidePreview; null while no
        /// preview is shown.
        /// </summary>
        private CodePreviewWindow _CodePreviewWindow;
        /// <summary>
        /// Set during preview when a trailing Return would be deleted by Apply; PaintPreview
        /// strikes that Return through only when this is true.
        /// </summary>
        private bool _TargetHasBreak;
        /// <summary>
        /// Receives the range of the Return statement that follows the if, as found by
        /// GetGuardStatement, or an empty range when none does.
        /// </summary>
        private SourceRange _GuardRange;
        /// <summary>
        /// Range of the enclosing method that the preview invalidates so the strike-through marks
        /// are drawn and later erased.
        /// </summary>
        private SourceRange _PreviewRange;

        /// <summary>
        /// Picks the statement that becomes the new if body: continue inside a recognised loop,
        /// otherwise a return or yield break for the enclosing member, and null when neither
        /// applies.
        /// </summary>
        private Statement GetGuardStatement(If targetIf, out LanguageElement breakSt, out SourceRange breakRange)
        {
            breakSt = null;
            breakRange = SourceRange.Empty;
            if (targetIf == null)
                return null;

            Statement result = null;

            // Only Do, While, For and ForEach count as loops here, so any other ParentLoop value
            // falls through to the member branch.
            LanguageElement parent = GetParentLoop(targetIf);
            if (parent != null)
            {
                // Yields null when the active language has no continue statement, leaving the
                // caller with no guard.
                result = GetContinueStatement(parent);
            }
            else if (targetIf.InsideMethod || targetIf.InsideProperty || targetIf.InsideEvent)
            {
                LanguageElement method = targetIf.GetParentMethodOrAccessor();
                // When the statement executed after the if is already a Return, its value is
                // reused and its range is reported so the caller can delete the original.
                LanguageElement nextSt = GetNextStatement(targetIf);
                if (nextSt is Return)
                {
                    result = GetReturnStatementFrom((Return)nextSt);
                    breakSt = nextSt;
                    breakRange = nextSt.Range;
                }
                else
                {
                    // No following Return: a fresh return is built from the member's return type,
                    // or a yield break for iterators.
                    result = GetReturnStatement(method);
                }
            }
            return result;
        }

        /// <summary>
        /// Builds the value for a synthesized return from the member's declared type; setters, void
        /// members and members with no type get no value, giving a bare return.
        /// </summary>
        private Expression GetReturnExpression(LanguageElement parent)
        {
            if (!(parent is Method) && !(parent is PropertyAccessor))
                return null;
            if (parent is Set)
                return null;
            // A getter's type is taken from its property, since the accessor itself carries no
            // member type.
            if (parent is Get)
                parent = parent.GetParentProperty();

            string memberType = (parent as Member).MemberType;
            // The comparison is case-insensitive, so "Void" and "VOID" also yield no return value.
            if ((memberType != null) && (memberType != string.Empty) && (memberType.ToLower() != "void"))
            {
                string expressionSource = DevExpress.SolriNex.StructuralParser.CodeAnalysis.DefaultValueGenerator.GenerateDefaultValueForType(memberType);
                return new SnippetExpression(expressionSource);
            }

            return null;
        }

        /// <summary>
        /// Copies the source text of an existing return's expression into a snippet; returns null
        /// for a bare return or when the document text is unavailable.
        /// </summary>
        private SnippetExpression GetReturnExpressionFrom(Return r)
        {
            if (r == null)
                return null;

            TextDocument document = r.Document as TextDocument;
            if (document == null)
                return null;

            if (r.Expression == null)
                return null;

            string code = document.GetText(r.Expression.Range);
            if ((code == null) || (code.Length == 0))
                return null;

            return new SnippetExpression(code);
        }

        /// <summary>
        /// Always returns a new Return for a non-null input, with the copied value when there is
        /// one.
        /// </summary>
        private Statement GetReturnStatementFrom(Return r)
        {
            if (r == null)
                return null;

            Return newReturn = new Return();

            Expression newExpression = GetReturnExpressionFrom(r);
            if (newExpression != null)
            {
                newReturn.Expression = newExpression;
            }
            return newReturn;
        }

        /// <summary>
        /// Reports whether the member body contains any Yield element, which marks it as an
        /// iterator needing yield break.
        /// </summary>
        private bool ContainsYields(LanguageElement parent)
        {
            if (parent == null)
                return false;

            IEnumerable enumerator = new ElementEnumerable(parent, typeof(Yield), true);
            // Returns on the first element found, so only existence is tested, not the count.
            foreach (LanguageElement element in enumerator)
                return true;

            return false;
        }

        /// <summary>
        /// Methods and accessors only; an iterator gets yield break because a valued return is not
        /// allowed there.
        /// </summary>
        private Statement GetReturnStatement(LanguageElement parent)
        {
            if (!(parent is Method) && !(parent is PropertyAccessor))
                return null;

            if (ContainsYields(parent))
                return new YieldBreak();

            Return newReturn = new Return();

            Expression newExpression = GetReturnExpression(parent);
            if (newExpression != null)
            {
                newReturn.Expression = newExpression;
            }
            return newReturn;
        }

        /// <summary>
        /// An empty or null continue keyword from the language service means continue is
        /// unsupported.
        /// </summary>
        private bool LanguageSupportsContinue()
        {
            string statement = SolriNex.Language.GetContinueStatement();
            return ((statement != null) && (statement.Length > 0));
        }

        private Statement GetContinueStatement(LanguageElement element)
        {
            if (element == null)
                return null;

            if (!element.IsLoop)
                return null;

            if (!LanguageSupportsContinue())
                return null;

            return new Continue();
        }

        /// <summary>
        /// Yields a brace only for C#, and an empty string for every other language.
        /// </summary>
        private string GetBlockStart()
        {
            string activeLanguage = SolriNex.Language.Active;
            if (activeLanguage != @"CSharp")
            {
                return string.Empty;
            }
            return "{";
        }

        private string GetBlockEnd()
        {
            string activeLanguage = SolriNex.Language.Active;
            if (activeLanguage != @"CSharp")
            {
                return string.Empty;
            }
            return "}";
        }

        /// <summary>
        /// Range of the if's block that the guard statement will replace.
        /// </summary>
        private SourceRange GetBlockRange(TextDocument document, If target)
        {
            if ((target == null) || (document == null))
                return SourceRange.Empty;

            if (target.IsOneLine)
            {
                // One-line if 's don't have block delimiters, 
                // so just use block range
                return target.BlockRange;

            }
            else if (SolriNex.Language.Active == "Basic")
            {
                // In VB, the BlockStart and BlockEnd include the 'If' and 'End If',
                // so exclude them here.
                SourceRange blockStart = target.BlockStart;
                // Start and end points sit on the If and End If lines, so the range is narrowed to
                // whole lines between them.
                SourceRange blockEnd = target.BlockEnd;
                SourcePoint start = blockStart.End;
                SourcePoint end = blockEnd.Start;
                int line = end.Line - 1;
                int lineLen = document.GetLineLength(line) + 1;
                start = new SourcePoint(start.Line + 1, 1);
                end = new SourcePoint(end.Line - 1, lineLen);

                return new SourceRange(start, end);
            }
            else
            {
                // Without braces the block is its statements alone, as in GetBlockCodeRange.
                return target.HasDelimitedBlock ? target.BlockRange : target.BlockCodeRange;
            }
        }

        /// <summary>
        /// Range of the statements inside the block, excluding braces, whose text is moved after
        /// the if.
        /// </summary>
        private SourceRange GetBlockCodeRange(TextDocument document, If target)
        {
            if ((target == null) || (document == null))
                return SourceRange.Empty;

            if (SolriNex.Language.Active == "Basic")
            {
                // In Basic the block range already excludes the If and End If lines, so both
                // ranges coincide.
                return GetBlockRange(document, target);
            }
            else if (target.HasDelimitedBlock)
            {
                SourceRange blockStart = target.BlockStart;
                SourceRange blockEnd = target.BlockEnd;
                SourcePoint start = blockStart.End;
                SourcePoint end = blockEnd.Start;

                // From just after the opening brace to just before the closing one.
                return new SourceRange(start, end);
            }
            else
            {
                return target.BlockCodeRange;
            }
        }

        /// <summary>
        /// Returns the source text of the negated, simplified condition, or an empty string when
        /// there is no condition.
        /// </summary>
        private string InvertExpression(Expression expression)
        {
            if (expression == null)
                return string.Empty;

            // Inversion works on a clone, not on the element still attached to the parsed tree.
            Expression expressionInvert = expression.Clone() as Expression;
            Expression newExpression = expressionInvert.Invert();
            Expression simpExpression = newExpression.Simplify();

            string simpExprCode = SolriNex.Language.GenerateExpressionCode(simpExpression);

            return simpExprCode;
        }

        /// <summary>
        /// Falls back to the element at the editor's active position when the context supplies
        /// none.
        /// </summary>
        private If GetTargetIf(LanguageElement active)
        {
            if (active == null)
                active = SolriNex.Source.CodeActive;

            // Else and ElseIf elements are rejected before the cast, so only a real if statement
            // is returned.
            if ((active == null) || (active.ElementType == LanguageElementType.Else) || (active.ElementType == LanguageElementType.ElseIf))
                return null;

            return active as If;
        }

        private LanguageElement GetParentLoop(If targetIf)
        {
            LanguageElement parent = targetIf.ParentLoop;
            if (parent is Do) return parent;
            if (parent is While) return parent;
            if (parent is For) return parent;
            if (parent is ForEach) return parent;
            return null;
        }

        private LanguageElement GetNextStatement(LanguageElement element)
        {
            return SolriNex.Source.GetNextStatementToExecute(element);
        }

        /// <summary>
        /// The action is offered only for an if with a condition, with the caret on its first line
        /// at or before the condition's start.
        /// </summary>
        private bool TestAvailability(RefactoringContext context)
        {
            if (context == null)
                return false;

            If target = GetTargetIf(context.CodeActive);
            if (target == null)
                return false;

            if (target.Expression == null)
                return false;

            SourcePoint active = context.CaretPoint;
            if (active.Line != target.StartLine)
                return false;

            if (context.CaretPoint.Offset > target.Expression.StartOffset)
                return false;

            // A parent that can take delimiters but has none, such as a brace-less block, disables
            // the action.
            DelimiterCapableBlock parentBlock = target.Parent as DelimiterCapableBlock;
            if ((parentBlock != null) && (!parentBlock.HasDelimitedBlock))
                return false;

            return SolriNex.Content.IsAvailable("Replace Nested Conditional", target, true);
        }

        /// <summary>
        /// Performs the rewrite and returns the range from the if's start to the end of the moved
        /// code, or an empty range when nothing was changed.
        /// </summary>
        private SourceRange ReplaceNestedConditional(TextDocument textDoc, If target)
        {
            if ((textDoc == null) || (target == null))
                return SourceRange.Empty;

            // Keep track of the top and bottom of the if statement
            SourcePoint ifTop = target.Range.Start;
            // Edits below run from the end of the if toward its start, so the ranges captured
            // here, all lying before each edit, stay valid.
            SourcePoint ifBottom = target.Range.End;

            // Get the if expression. 
            Expression iExpr = target.Expression;
            if (iExpr == null)
                return SourceRange.Empty;
            // Captured before any edit so the condition can be replaced last.
            SourceRange exprRange = iExpr.Range;

            // Invert and simplify the expression
            string simpExprCode = InvertExpression(iExpr);

            // Capture the block code range. 
            // We'll move it to another location, then insert the new expression in its place.
            SourceRange ifBlockRange = GetBlockRange(textDoc, target);
            SourceRange iBlockCodeRange = GetBlockCodeRange(textDoc, target);

            // Get the block code
            string blockCodeText = textDoc.GetText(iBlockCodeRange).Trim();
            // Trimmed block text gets a leading line break, and another is added on insertion, so
            // the moved code starts on its own line after the if.
            blockCodeText = string.Format("\r\n{0}", blockCodeText);

            // Create a 'guard' statement based on the containing loop or
            // method/function
            SourceRange breakRange;
            LanguageElement breakSt;
            // A null guard is passed on to GenerateElement as is; breakRange stays empty unless a
            // following Return was found.
            Statement guard = GetGuardStatement(target, out breakSt, out breakRange);
            string newCode = SolriNex.Language.GenerateElement(guard);
            // The generated guard ends with a line terminator that is dropped here because it
            // replaces block text in place.
            newCode = SolriNex.StrUtil.RemoveLastLineTerminator(newCode);

            SourceRange ifBlockBottom = ifBlockRange;
            // Remove trailing Return statements
            if (!breakRange.IsEmpty)
            {
                // Only remove trailing Return statements IF the if block
                // always breaks the flow itself

                FlowBreakAnalysisResult r = FlowBreakAnalysis.Detect(target.Nodes);

                // A trailing return is removed only when the if body always leaves the flow and
                // that return is a sibling of the if; otherwise the moved code falls through to it.
                bool hasSimilarBreakRange = (r == FlowBreakAnalysisResult.Breaked) &&
                      (breakSt != null) && (breakSt.Parent == target.Parent);

                // Deleting the trailing return only when the block always breaks keeps its
                // behaviour: the guard now performs that same return.
                if (hasSimilarBreakRange)
                {
                    textDoc.DeleteText(breakRange);
                    int line = breakRange.Start.Line;
                    // A line left blank by the deletion is removed as well.
                    string destLine = textDoc.GetLine(line);
                    if (destLine.Trim() == string.Empty)
                        textDoc.DeleteLine(line);
                }
            }

            // Append the code block to end of source
            SourceRange endOfBlockRange = textDoc.InsertText(ifBottom, "\r\n" + blockCodeText);

            // ifBottom moves to the end of the inserted code so the returned range covers both the
            // rewritten if and the moved statements.
            ifBottom = endOfBlockRange.End;
            ifBottom.BindToCode(textDoc);

            // Insert the new code where the block code previously resided.
            if (!target.IsOneLine)
            {
                // A multi-line block may need a line break before the guard so it does not share a
                // line with the preceding code.
                if (SolriNex.StrUtil.IsStartLineTerminatorNeeded(textDoc, ifBlockBottom.Start))
                    newCode = "\r\n" + newCode;
            }

            // Replace the old if block with the 'guard' block
            textDoc.SetText(ifBlockBottom, newCode);

            // Invert the expression
            textDoc.SetText(exprRange, simpExprCode);

            // Return the range of the if statement
            return new SourceRange(ifTop, ifBottom);
        }

        /// <summary>
        /// The refactoring is offered only for C# and Basic.
        /// </summary>
        public override bool LanguageSupported(string languageID)
        {
            return (languageID == "CSharp") || (languageID == "Basic");
        }

        protected override bool IsAvailable(RefactoringContext context)
        {
            return TestAvailability(context);
        }

        protected override void Apply(RefactoringContext context)
        {
            If target = GetTargetIf(context.CodeActive);
            // The target may be null; ReplaceNestedConditional then returns an empty range.
            SourceRange guardRange = ReplaceNestedConditional(context.Document, target);
            if (guardRange == SourceRange.Empty)
                return;

            // Formatting covers the whole affected range, then the caret is placed at the start of
            // the if.
            context.Document.Format(guardRange, false);
            SolriNex.Caret.MoveTo(guardRange.Start);
        }

        /// <summary>
        /// Shows the resulting guard if in a popup and records which ranges PaintPreview should
        /// strike through.
        /// </summary>
        protected override void PrepareForPreview(PrepareRefactoringPreviewEventArgs ea, out bool wantPaintPreview)
        {
            wantPaintPreview = false;

            If target = GetTargetIf(ea.CodeActive);
            if (target == null)
                return;

            // Without an enclosing method or accessor there is no repaint range, so no preview is
            // shown.
            LanguageElement enclosingMethod = target.GetParentMethodOrAccessor();
            if (enclosingMethod == null)
                return;

            Expression iExpr = target.Expression;
            if (iExpr == null)
                return;

            wantPaintPreview = true;
            _PreviewRange = enclosingMethod.Range;

            // Invert and simplify the expression
            string simpExprCode = InvertExpression(iExpr);

            // Create a 'guard' statement based on the containing loop or
            // method/function
            LanguageElement breakSt;
            // The out range is stored in _GuardRange for PaintPreview; the guard built here
            // mirrors what Apply generates.
            Statement guard = GetGuardStatement(target, out breakSt, out _GuardRange);

            ElementBuilder builder = ea.NewElementBuilder();
            If newIf = builder.AddIf(null, simpExprCode);
            builder.AddStatement(newIf, guard);

            string newCode = builder.GenerateCode();
            newCode = SolriNex.StrUtil.RemoveLastLineTerminator(newCode);

            // The popup is anchored at the top of the current if statement.
            _CodePreviewWindow = new CodePreviewWindow(ea.TextView, target.Range.Top);
            _CodePreviewWindow.AddHighlightedCode(newCode);
            _CodePreviewWindow.ShowPreview();

            // Same condition Apply uses to decide whether the trailing return will be deleted.
            FlowBreakAnalysisResult r = FlowBreakAnalysis.Detect(target.Nodes);
            _TargetHasBreak = (r == FlowBreakAnalysisResult.Breaked) &&
                      (breakSt != null) && (breakSt.Parent == target.Parent);

            // Forces a repaint of the method so PaintPreview draws the strike-through marks.
            ea.TextView.Invalidate(_PreviewRange);
        }

        protected override void HidePreview(HideRefactoringPreviewEventArgs ea)
        {
            // The window may already be gone, so it is closed and released only if present.
            if (_CodePreviewWindow != null)
            {
                _CodePreviewWindow.HidePreview();
                _CodePreviewWindow = null;
            }
            // Repainting the same method range erases the marks before the range is cleared.
            ea.TextView.Invalidate(_PreviewRange);
            _PreviewRange = SourceRange.Empty;
        }

        protected override void PaintPreview(EditorPaintEventArgs ea)
        {
            // Reads the target from the editor's active element, since paint arguments carry no
            // context.
            If target = GetTargetIf(null);
            if (target == null)
                return;

            // Call StrikeThrough() on if-block range...

            SourceRange blockStart = target.BlockStart;
            // The opening part of the block, such as a brace or Basic's If line, is struck through
            // because it disappears in the rewrite.
            if (!blockStart.IsEmpty)
            {
                using (StrikeThrough highlighter1 = new StrikeThrough())
                {
                    highlighter1.TextView = ea.TextView;
                    highlighter1.FillColor = RefactorColors.StrikeThrough;
                    highlighter1.Range = target.BlockStart;
                    highlighter1.Paint(ea.Graphics);
                }
            }

            if (!target.BlockEnd.IsEmpty)
            {
                using (StrikeThrough highlighter2 = new StrikeThrough())
                {
                    highlighter2.TextView = ea.TextView;
                    highlighter2.FillColor = RefactorColors.StrikeThrough;
                    // Strikes from the block end to the end of the whole if, covering the closing
                    // brace or End If.
                    highlighter2.Range = new SourceRange(target.BlockEnd.Start, target.Range.End);
                    highlighter2.Paint(ea.Graphics);
                }
            }

            // Call StrikeThrough() on break statement range, if existing...

            if (!_GuardRange.IsEmpty && _TargetHasBreak)
            {
                using (StrikeThrough highlighter3 = new StrikeThrough())
                {
                    highlighter3.TextView = ea.TextView;
                    highlighter3.FillColor = RefactorColors.StrikeThrough;
                    highlighter3.Range = _GuardRange;
                    highlighter3.Paint(ea.Graphics);
                }
            }
        }

        /// <summary>
        /// Caption and Name both return the same UI text.
        /// </summary>
        public override string Caption { get { return UI.ReplaceNestedConditional.Name; } }
        public override string Description { get { return UI.ReplaceNestedConditional.Description; } }
        public override string Name { get { return UI.ReplaceNestedConditional.Name; } }
    }
}
