/*
 * Offers a Visual Basic refactoring that turns a With block into plain statements by writing the
 * With expression in front of each member access that refers to it, then replacing the whole block
 * with its rewritten body. The availability check finds the enclosing With, rejects cases it
 * cannot inline and checks the caret or selection. Apply binds the block's ranges to the document
 * so they follow the edits, inserts the expression text, deletes the block and inserts the body in
 * its place. Preview handlers cache the ranges involved and paint highlight, insert and
 * strike-through marks until the preview is hidden.
 */
using DevExpress.SolriNex.Core;
using DevExpress.Refactor.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using UI = DevExpress.Refactor.Core.UI;

namespace Refactor_WithStatement
{
    public class InlineWithStatementPlugIn : StandardPlugIn
    {
        /// <summary>
        /// Created in InitializeComponent, which wires each refactoring event to a handler below.
        /// </summary>
        private RefactoringProvider rpInlineWith;
        private System.ComponentModel.IContainer components = null;

        public InlineWithStatementPlugIn()
            : base()
        {
            // InitializeComponent must run first because it creates rpInlineWith, which
            // LoadUserInterfaceText then writes to.
            InitializeComponent();
            LoadUserInterfaceText();
        }

        /// <summary>
        /// Replaces the designer's description and display name with the values from the UI string
        /// resources.
        /// </summary>
        public void LoadUserInterfaceText()
        {
            rpInlineWith.Description = UI.InlineWithStatement.Description;
            rpInlineWith.DisplayName = UI.InlineWithStatement.Name;
        }

        public override void InitializePlugIn()
        {
            base.InitializePlugIn();
        }

        #region Finalization
        public override void FinalizePlugIn()
        {
            base.FinalizePlugIn();
        }
        #endregion

        #region Component Designer generated code
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(InlineWithStatementPlugIn));
            this.rpInlineWith = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.rpInlineWith)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // rpInlineWith
            // 
            this.rpInlineWith.ActionHintText = "";
            this.rpInlineWith.AutoActivate = true;
            this.rpInlineWith.AutoUndo = true;
            this.rpInlineWith.Description = "$Inlines With statement.";
            this.rpInlineWith.Image = ((System.Drawing.Bitmap)(resources.GetObject("rpInlineWith.Image")));
            this.rpInlineWith.NeedsSelection = false;
            this.rpInlineWith.ProviderName = "Inline With Statement";
            this.rpInlineWith.Register = true;
            this.rpInlineWith.SupportsAsyncMode = false;
            this.rpInlineWith.TearDown += new DevExpress.Refactor.Core.TearDownRefactoringEventHandler(this.rpInlineWith_TearDown);
            this.rpInlineWith.LanguageSupported += new DevExpress.SolriNex.Core.LanguageSupportedEventHandler(this.rpInlineWith_LanguageSupported);
            this.rpInlineWith.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpInlineWith_Apply);
            this.rpInlineWith.SetUp += new DevExpress.Refactor.Core.SetUpRefactoringEventHandler(this.rpInlineWith_SetUp);

            this.rpInlineWith.HidePreview += new HideRefactoringPreviewEventHandler(this.rpInlineWith_HidePreview);
            this.rpInlineWith.CheckAvailability += new CheckAvailabilityEventHandler(this.rpInlineWith_CheckAvailability);
            this.rpInlineWith.PreparePreview += new PrepareRefactoringPreviewEventHandler(this.rpInlineWith_ShowPreview);
            ((System.ComponentModel.ISupportInitialize)(this.rpInlineWith)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
        }
        #endregion

        /// <summary>
        /// Returns Available only when the caret is inside a With block that has a usable
        /// expression, at least one statement and at least one member access to rewrite, and when
        /// the caret or selection is on the With keyword or expression.
        /// </summary>
        private RefactoringAvailability GetAvailability(RefactoringContext context)
        {
            RefactoringAvailability availability = RefactoringAvailability.NotAvailable;
            if (context == null)
                return availability;

            With activeWith = GetActiveWith(context.Element);
            if (activeWith == null)
                return availability;
            Expression expression = activeWith.Expression;
            if (expression == null)
                return availability;
            // A New expression is excluded, directly or as the qualifier of the expression,
            // because copying it into every access would create a separate object each time.
            if (expression is ObjectCreationExpression)
                return availability;
            IHasQualifier hasQualifier = expression as IHasQualifier;
            if (hasQualifier != null && hasQualifier.Qualifier is ObjectCreationExpression)
                return availability;
            if (activeWith.NodeCount < 1)
                return availability;

            // Set here because AddParentToCollection compares each enclosing With against this
            // range to tell the active block from nested ones.
            _WithRange = activeWith.Range.Clone();

            ArrayList memberAccessParentsPoints = GetMemberAccessPoints(activeWith, context.Document);
            if (memberAccessParentsPoints == null || memberAccessParentsPoints.Count == 0)
                return availability;
            // Checked last, after the block is known to have something to inline.
            if (IsValidSelection(context, activeWith))
                availability = RefactoringAvailability.Available;
            return availability;
        }

        /// <summary>
        /// Either the selection matches the With expression exactly, or, with no selection, the
        /// caret lies on the expression or on the With keyword.
        /// </summary>
        private bool IsValidSelection(RefactoringContext context, LanguageElement active)
        {
            if (context == null || active == null)
                return false;
            Expression expression = ((With) active).Expression;
            if (expression == null)
                return false;
            TextViewSelection selection = context.Selection;
            if (selection != null && selection.Exists)
                return expression.Range == selection.LogicalRange;
            // The keyword range starts where the statement starts. For example, a With at offset 8
            // gives a keyword range from offset 8 to 12 on the same line.
            int len = 4; // Chars number from "With" token
            SourcePoint endPoint = new SourcePoint(active.Range.Start.Line, active.Range.Start.Offset + len);
            SourceRange wordRange = new SourceRange(active.Range.Start, endPoint);
            SourcePoint pt = context.Caret.SourcePoint;
            if (expression.Range.Contains(pt) || wordRange.Contains(pt))
                return true;
            return false;
        }

        /// <summary>
        /// Accepts the element itself when it is a With; otherwise walks up to the nearest
        /// enclosing With, so a caret anywhere in the body finds its block.
        /// </summary>
        private With GetActiveWith(LanguageElement active)
        {
            if (active == null)
                return null;
            if (active is With)
                return active as With;
            LanguageElement parentWith = active.GetParent(LanguageElementType.With);
            if (parentWith == null)
                return null;
            if (parentWith.ElementType == LanguageElementType.With)
                return parentWith as With;
            return null;
        }

        #region Bind Point To Code
        /// <summary>
        /// Range of the active With block. In Apply it is bound to the document, so it grows with
        /// the inserted text and the later delete removes the whole rewritten block.
        /// </summary>
        private SourceRange _WithRange;
        /// <summary>
        /// Span from the first to the last statement of the block. Its text is read after the
        /// insertions to produce the replacement body.
        /// </summary>
        private SourceRange _WithNodesRange;

        /// <summary>
        /// Preview copies of the expression range and the whole block range. They are cleared when
        /// the preview is hidden.
        /// </summary>
        private SourceRange _ActiveWithExpPreviewRange;
        private SourceRange _ActiveWithPreviewRange;
        /// <summary>
        /// Where the block started. The caret moves here after Apply.
        /// </summary>
        private SourcePoint _WithStartPoint;

        /// <summary>
        /// Binding makes the ranges track edits, so the offsets taken before the insertions stay
        /// correct after them.
        /// </summary>
        private void BindWithRanges(LanguageElement active, TextDocument document)
        {
            if (active == null || document == null)
                return;
            _WithRange = active.Range.LogicalRange.Clone();
            _WithRange.BindToCode(document);
            // NodeCount is at least 1 here only because GetAvailability rejected empty blocks;
            // Apply itself does not check it.
            LanguageElement firstNode = (LanguageElement)active.Nodes[0];
            LanguageElement lastNode = (LanguageElement)active.Nodes[active.NodeCount - 1];
            if (firstNode == null || lastNode == null)
                return;
            _WithNodesRange = new SourceRange(firstNode.Range.Start, lastNode.Range.End);
            _WithNodesRange.BindToCode(document);
        }

        /// <summary>
        /// Runs after the edit so the ranges stop tracking document changes.
        /// </summary>
        private void RemoveBindings()
        {
            if (_WithRange.IsBoundToCode)
                _WithRange.RemoveBinding();
            if (_WithNodesRange.IsBoundToCode)
                _WithNodesRange.RemoveBinding();
        }
        #endregion

        /// <summary>
        /// Returns the source text of the With expression, exactly as written, for insertion at
        /// each access point.
        /// </summary>
        private string GetExpressionText(LanguageElement active, TextDocument document)
        {
            if (active == null || document == null)
                return string.Empty;
            Expression expression = ((With) active).Expression;
            if (expression == null)
                return string.Empty;
            return document.GetText(expression.Range);
        }

        /// <summary>
        /// Collects an access only when it belongs to the active block. An access whose nearest
        /// With is a nested block counts only if it sits in that nested block's own expression and
        /// the nested block lies directly in the active one. For example, in With a / With .b / .c,
        /// .b is collected and .c is not.
        /// </summary>
        private void AddParentToCollection(LanguageElementCollection collection, LanguageElement node)
        {
            if (collection == null || node == null)
                return;

            MemberAccessExpression accessExpression = node as MemberAccessExpression;
            if (accessExpression == null)
                return;

            LanguageElement parentWith = accessExpression.GetParent(LanguageElementType.With);
            if (parentWith == null)
                return;

            SourceRange parentWithRange = parentWith.Range;
            if (parentWithRange != _WithRange) // Parent "With" is associated with nested with statement
            {
                Expression parentWithExpression = ((With) parentWith).Expression;
                if (parentWithExpression == null)
                    return;
                // Accesses inside the nested block's body refer to the nested expression and must
                // stay unqualified.
                SourceRange parentWithExpressionRange = parentWithExpression.Range;
                // If access expression is not a part of nested with expression
                if (!parentWithExpressionRange.Contains(accessExpression.Range.LogicalRange))
                    return;

                LanguageElement parentParentWith = parentWith.GetParent(LanguageElementType.With);
                if (parentParentWith != null && parentParentWith.Range != _WithRange) // access expression is a part of nested with expression
                    return;
            }
            // The parent is stored, and the start of its range becomes the insertion point.
            collection.Add(accessExpression.Parent); // Add own-member access part
        }

        /// <summary>
        /// Walks both the child and the detail nodes depth first, testing each node after its
        /// descendants.
        /// </summary>
        private void GetMemberAccessNodes(LanguageElementCollection collection, LanguageElement node)
        {
            if (collection == null || node == null)
                return;

            for (int i = 0; i < node.NodeCount; i++)
            {
                LanguageElement nodeLE = node.Nodes[i] as LanguageElement;
                if (nodeLE != null)
                    GetMemberAccessNodes(collection, nodeLE);
            }
            for (int i = 0; i < node.DetailNodeCount; i++)
            {
                LanguageElement nodeLE = node.DetailNodes[i] as LanguageElement;
                if (nodeLE != null)
                    GetMemberAccessNodes(collection, nodeLE);
            }
            AddParentToCollection(collection, node);
        }

        /// <summary>
        /// Returns an empty collection, never null, when the node is null.
        /// </summary>
        private LanguageElementCollection GetMemberAccessParents(LanguageElement node)
        {
            LanguageElementCollection memberAccessNodes = new LanguageElementCollection();
            if (node == null)
                return memberAccessNodes;

            GetMemberAccessNodes(memberAccessNodes, node);
            return memberAccessNodes;
        }

        /// <summary>
        /// Each start point is bound to the document, so it keeps referring to the same text while
        /// other insertions shift the offsets around it.
        /// </summary>
        private void AddAccessParentsPointsToList(ArrayList list, LanguageElementCollection accessParents, TextDocument document)
        {
            if (list == null || accessParents == null || document == null)
                return;
            for (int i = 0; i < accessParents.Count; i++)
            {
                LanguageElement accessParent = accessParents[i];
                if (accessParent != null)
                {
                    SourcePoint memberAccessCharPoint = accessParent.Range.Start;
                    memberAccessCharPoint.BindToCode(document);
                    // The point bound to the document is a copy taken from the element's range,
                    // and the list stores that bound point.
                    list.Add(memberAccessCharPoint);
                }
            }
        }

        /// <summary>
        /// Gathers the bound insertion points for every statement in the block, in statement order.
        /// </summary>
        private ArrayList GetMemberAccessPoints(LanguageElement active, TextDocument document)
        {
            ArrayList memberAccessParentsPoints = new ArrayList();
            if (active == null || document == null)
                return memberAccessParentsPoints;

            for (int i = 0; i < active.NodeCount; i++)
            {
                LanguageElement node = active.Nodes[i] as LanguageElement;
                if (node != null)
                {
                    LanguageElementCollection memberAccessParents = GetMemberAccessParents(node);
                    if (memberAccessParents != null && memberAccessParents.Count != 0)
                        AddAccessParentsPointsToList(memberAccessParentsPoints, memberAccessParents, document);
                }
            }
            return memberAccessParentsPoints;
        }

        /// <summary>
        /// Inserts the expression at every point, working from the last collected point back to the
        /// first.
        /// </summary>
        private void InsertExpressionToPoints(TextDocument document, ArrayList accessPoints, string expression)
        {
            if (document == null || accessPoints == null || expression == string.Empty)
                return;
            // The start is saved because text inserted exactly at the first statement's start
            // could move the bound start past it. Rebuilding the range from the saved start keeps
            // that inserted text inside the body.
            SourcePoint prevStart = _WithNodesRange.Start.Clone();
            for (int i = accessPoints.Count - 1; i >= 0; i--)
                document.InsertText((SourcePoint)accessPoints[i], expression);
            _WithNodesRange = new SourceRange(prevStart, _WithNodesRange.End);
        }

        /// <summary>
        /// Reads the body after the insertions, so the result already has the expression written in
        /// front of each access.
        /// </summary>
        private string GetNodesWithInlinedExpression(TextDocument document)
        {
            if (document == null)
                return string.Empty;
            return document.GetText(_WithNodesRange);
        }

        /// <summary>
        /// Performs the text insertions in the document and returns the rewritten body. It returns
        /// an empty string when nothing was found to rewrite, and Apply then stops.
        /// </summary>
        private string GetInlinedWith(LanguageElement active, TextDocument document)
        {
            if (active == null || document == null)
                return string.Empty;

            string expression = GetExpressionText(active, document);
            ArrayList accessPoints = GetMemberAccessPoints(active, document);
            if (accessPoints == null || accessPoints.Count == 0)
                return string.Empty;

            InsertExpressionToPoints(document, accessPoints, expression);
            return GetNodesWithInlinedExpression(document);
        }

        /// <summary>
        /// The block is replaced in three steps: delete the bound block range, insert the rewritten
        /// body at the block's start, then format only the inserted text.
        /// </summary>
        private void InlineWithStatement(LanguageElement active, TextDocument document, string inlinedWith)
        {
            if (active == null || document == null || inlinedWith == null || inlinedWith == string.Empty)
                return;
            // Taken before the delete, because the insertions all happen after this point and
            // leave it unchanged.
            _WithStartPoint = active.Range.Start;
            document.DeleteText(_WithRange);
            SourceRange inserted = document.InsertText(_WithStartPoint, inlinedWith);
            document.Format(inserted);
        }

        /// <summary>
        /// Resets the shared ranges so that values left from an earlier check or apply are not
        /// reused.
        /// </summary>
        private void InitializeFields()
        {
            _WithRange = SourceRange.Empty;
            _WithStartPoint = SourcePoint.Empty;
            _WithNodesRange = SourceRange.Empty;
        }

        /// <summary>
        /// Places the caret at the start of the replaced block. It does nothing when no replacement
        /// took place.
        /// </summary>
        private void ShowActionHint()
        {
            if(_WithStartPoint == SourcePoint.Empty)
                return;

            int startLine = _WithStartPoint.Line;
            int startOffset = _WithStartPoint.Offset;
            SolriNex.Caret.MoveTo(startLine, startOffset);
        }

        /// <summary>
        /// Enabled only for the Basic language, where the With statement is parsed.
        /// </summary>
        private void rpInlineWith_LanguageSupported(LanguageSupportedEventArgs ea)
        {
            ea.Handled = ea.LanguageID == "Basic";
        }

        private void rpInlineWith_SetUp(object sender, SetUpRefactoringEventArgs ea)
        {
            InitializeFields();
        }

        private void rpInlineWith_TearDown(object sender, TearDownRefactoringEventArgs ea)
        {
            InitializeFields();
        }

        /// <summary>
        /// The fields are reset first because GetAvailability sets _WithRange during the check.
        /// </summary>
        private void rpInlineWith_CheckAvailability(object sender, CheckAvailabilityEventArgs ea)
        {
            InitializeFields();
            RefactoringContext context = new RefactoringContext(ea);
            ea.Availability = GetAvailability(context);
        }

        /// <summary>
        /// Works on the document directly: bind, rewrite the accesses, replace the block, unbind,
        /// then move the caret.
        /// </summary>
        private void rpInlineWith_Apply(object sender, ApplyRefactoringEventArgs ea)
        {
            LanguageElement activeWith = GetActiveWith(ea.Element);
            if (activeWith == null)
                return;
            TextDocument document = ea.TextDocument;
            if (document == null)
                return;
            // Binding must happen before the member access points are collected and inserted, or
            // the ranges would not follow the insertions.
            BindWithRanges(activeWith, document);
            string inlinedWith =  GetInlinedWith(activeWith, document);
            if (inlinedWith == string.Empty)
                return;
            InlineWithStatement(activeWith, document, inlinedWith);
            RemoveBindings();
            ShowActionHint();
        }

        #region Preview
        /// <summary>
        /// Records whether the paint handler is attached, so that repeated previews subscribe only
        /// once and hide unsubscribes only once.
        /// </summary>
        private bool _HandlingEditorForegroundPaint;
        /// <summary>
        /// Cached across preview calls and cleared on hide. While it is null, the paint handler
        /// draws nothing.
        /// </summary>
        private SourceRangeCollection _ReferencesPreviewRanges;
        private Arrow90 _Arrow90;

        /// <summary>
        /// Collects a copy of the range of each access parent, the same elements
        /// GetMemberAccessPoints uses, to mark where the expression will be inserted.
        /// </summary>
        private SourceRangeCollection GetPreviewReferencesRanges(With activeWith)
        {
            SourceRangeCollection ranges = new SourceRangeCollection();
            if (activeWith == null)
                return ranges;
            for (int i = 0; i < activeWith.NodeCount; i++)
            {
                LanguageElement node = activeWith.Nodes[i] as LanguageElement;
                if (node != null)
                {
                    LanguageElementCollection memberAccessParents = GetMemberAccessParents(node);
                    if (memberAccessParents != null && memberAccessParents.Count != 0)
                    {
                        foreach (LanguageElement accessParent in memberAccessParents)
                            ranges.Add(accessParent.Range.Clone());
                    }
                }
            }
            return ranges;
        }

        /// <summary>
        /// Wired to the PreparePreview event. It does nothing when the block has no accesses to
        /// rewrite.
        /// </summary>
        private void rpInlineWith_ShowPreview(object sender, PrepareRefactoringPreviewEventArgs ea)
        {
            With activeWith = GetActiveWith(ea.Element);
            if (activeWith == null || activeWith.Expression == null)
                return;

            _ActiveWithPreviewRange = activeWith.Range.Clone();
            _ActiveWithExpPreviewRange = activeWith.Expression.Range.Clone();

            // Computed only on the first preview after a hide, and reused after that.
            if (_ReferencesPreviewRanges == null)
                _ReferencesPreviewRanges = GetPreviewReferencesRanges(activeWith);
            if (_ReferencesPreviewRanges == null || _ReferencesPreviewRanges.Count == 0)
                return;

            if (!_HandlingEditorForegroundPaint)
            {
                _HandlingEditorForegroundPaint = true;
                EventNexus.EditorPaintForeground += this.EventNexus_EditorPaintForeground;
            }

            InvalidatePreviews(ea);

            // The arrow is anchored at the end of the With expression and shifted right by half a
            // space width.
            _Arrow90 = new Arrow90();
            _Arrow90.FillColor = RefactorColors.ArrowFill;
            _Arrow90.OutlineColor = RefactorColors.ArrowOutline;
            _Arrow90.Point = _ActiveWithExpPreviewRange.End;
            _Arrow90.HorizontalOffset = ea.TextView.SpaceWidth / 2;
            _Arrow90.TextView = ea.TextView;
            _Arrow90.Show();
        }

        /// <summary>
        /// The areas are invalidated before the cached ranges are cleared, so the editor repaints
        /// them without the marks.
        /// </summary>
        private void rpInlineWith_HidePreview(object sender, HideRefactoringPreviewEventArgs ea)
        {
            if (_Arrow90 != null)
            {
                _Arrow90.Hide();
                _Arrow90 = null;
            }

            if (_HandlingEditorForegroundPaint)
            {
                _HandlingEditorForegroundPaint = false;
                EventNexus.EditorPaintForeground -= this.EventNexus_EditorPaintForeground;
            }
            
            InvalidatePreviews(ea);

            _ActiveWithPreviewRange = SourceRange.Empty;
            _ActiveWithExpPreviewRange = SourceRange.Empty;
            _ReferencesPreviewRanges = null;
        }

        /// <summary>
        /// Asks the editor to repaint every area the preview marks cover: the insert points, the
        /// expression, the With keyword and the closing line.
        /// </summary>
        private void InvalidatePreviews(RefactoringPreviewEventArgs ea)
        {
            if (_ReferencesPreviewRanges == null)
                return;
            // Rectangles are widened by two space widths and one line height so that marks drawn
            // around the text are included in the repaint.
            int hOffset = ea.TextView.SpaceWidth * 2;
            int vOffset = ea.TextView.LineHeight;
            foreach (SourceRange refsRange in _ReferencesPreviewRanges)
            {
                Rectangle refsRangeRect = ea.TextView.GetRectangleFromRange(refsRange);
                refsRangeRect.Inflate(hOffset, vOffset);
                ea.TextView.Invalidate(refsRangeRect);
            }

            // Expression
            Rectangle exprRect = ea.TextView.GetRectangleFromRange(_ActiveWithExpPreviewRange);
            exprRect.Inflate(hOffset, vOffset);
            ea.TextView.Invalidate(exprRect);

            // Strike through rect
            SourcePoint start = _ActiveWithPreviewRange.Start;
            SourcePoint end = _ActiveWithPreviewRange.End;
            // The keyword span runs from the block start to the start of the expression, covering
            // With and the space after it.
            SourceRange wordRange = new SourceRange(start, _ActiveWithExpPreviewRange.Start);
            Rectangle keyWordRect = ea.TextView.GetRectangleFromRange(wordRange);
            ea.TextView.Invalidate(keyWordRect);
            SourceRange endOfLineRange = new SourceRange(end.Line, start.Offset, end.Line, end.Offset);
            Rectangle endOfLineRect = ea.TextView.GetRectangleFromRange(endOfLineRange);
            ea.TextView.Invalidate(endOfLineRect);
        }

        /// <summary>
        /// Runs on every editor foreground paint while the preview is shown. It highlights the
        /// expression, draws an insert symbol at each access and strikes through the With keyword
        /// and the closing line.
        /// </summary>
        private void EventNexus_EditorPaintForeground(EditorPaintEventArgs ea)
        {
            if (_ReferencesPreviewRanges == null)
                return;

            using (BrushStrokeHighlighter highlighter = new BrushStrokeHighlighter())
            {
                highlighter.TextView = ea.TextView;
                highlighter.FillColor = RefactorColors.MoveCode;
                highlighter.Range = _ActiveWithExpPreviewRange;
                highlighter.Paint(ea.Graphics);
            }

            using (InsertSymbol insertion = new InsertSymbol())
            {
                insertion.TextView = ea.TextView;
                insertion.FillColor = RefactorColors.InsertSymbol;
                foreach (SourceRange refsRange in _ReferencesPreviewRanges)
                {
                    // Each symbol is drawn at the top point of its access range, where the
                    // expression will be inserted.
                    insertion.Point = refsRange.Top;
                    insertion.Paint(ea.Graphics);
                }
            }
            SourcePoint start = _ActiveWithPreviewRange.Start;
            SourcePoint end = _ActiveWithPreviewRange.End;
            using (StrikeThrough strikeThrough = new StrikeThrough())
            {
                strikeThrough.TextView = ea.TextView;
                strikeThrough.FillColor = RefactorColors.StrikeThrough;
                SourceRange wordRange = new SourceRange(start, _ActiveWithExpPreviewRange.Start);
                strikeThrough.Range = wordRange;
                strikeThrough.Paint(ea.Graphics);
                SourceRange endOfLineRange = new SourceRange(end.Line, start.Offset, end.Line, end.Offset);
                strikeThrough.Range = endOfLineRange;
                strikeThrough.Paint(ea.Graphics);
            }
        }
        #endregion
    }
}
