/*
 * Offers an editor refactoring that rewrites a parameter or argument list so that all its entries
 * sit on one line. It does this through a refactoring provider whose four events are wired up in
 * InitializeComponent. The availability check tests the element at the caret, then each ancestor
 * in turn, until one has a parameter collection whose entries do not already start on the
 * element's first line. A clone of that element is cached in _Active for the preview. The preview
 * handlers hook editor foreground painting to highlight that element's parentheses, and unhook it
 * when the preview is hidden. Apply repeats the ancestor search on its own, regenerates the
 * element from a clone with single-line comments and the original method body kept as raw text,
 * and replaces the old text with the result.
 */
using DevExpress.SolriNex.PlugInCore;
namespace Refactor_SplitCallParameters {
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    using DevExpress.SolriNex.Core;
    using DevExpress.ZenmeRix.Constants;
    using DevExpress.SolriNex.StructuralParser;
    using DevExpress.Refactor.Core;
    using DevExpress.Refactor.Core.UI;
    using DevExpress.Refactor.Diagnostics;

    public class LineUpParametersPlugIn : DevExpress.SolriNex.PlugInCore.StandardPlugIn {
        public LineUpParametersPlugIn() {
            //
            // Required by Designer
            InitializeComponent();
            LoadUserInterfaceText();
        }
        #region LoadUserInterfaceText
        public void LoadUserInterfaceText() {
        }
        #endregion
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

        #region Component Designer generated code
        /// <summary>
        ///   Required method for Designer support - do not modify 
        ///   the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            this.rpLineUp = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.rpLineUp)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // rpLineUp
            // 
            this.rpLineUp.ActionHintText = "";
            this.rpLineUp.AutoActivate = true;
            this.rpLineUp.AutoUndo = true;
            this.rpLineUp.Description = "Moves parameter declarations up so they all exist on the same line.";
            this.rpLineUp.ProviderName = "Line-up Parameters";
            this.rpLineUp.Register = true;
            this.rpLineUp.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpLineUp_CheckAvailability);
            this.rpLineUp.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpLineUp_PreparePreview);
            this.rpLineUp.HidePreview += new DevExpress.Refactor.Core.HideRefactoringPreviewEventHandler(this.rpLineUp_HidePreview);
            this.rpLineUp.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpLineUp_Apply);
            // 
            // LineUpParametersPlugIn
            // 
            ((System.ComponentModel.ISupportInitialize)(this.rpLineUp)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

        }
        /// <summary>
        /// Owns rpLineUp, which is created with this container.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private DevExpress.Refactor.Core.RefactoringProvider rpLineUp;
        #endregion

        /// <summary>
        /// Tracks whether the paint handler is subscribed, so repeated PreparePreview calls add it
        /// only once. Unsubscribing with a new delegate instance works because delegates with the
        /// same target and method compare equal.
        /// </summary>
        private bool _HandlingEditorForegroundPaint;
        /// <summary>
        /// Range that is highlighted and invalidated. Empty means there is nothing to draw.
        /// PreparePreview sets it and HidePreview clears it after its last repaint.
        /// </summary>
        private SourceRange _PreviewRange;
        /// <summary>
        /// Snapshot of the element chosen by the last availability check. It is reset to null at
        /// the start of every check, so it stays null when no element qualifies.
        /// </summary>
        private LanguageElement _Active;
        #region AreValidParameters
        private bool AreValidParameters(SourceRange activeRange, LanguageElementCollection parameters) {
            if (parameters == null || parameters.Count == 0)
                return false;

            foreach (LanguageElement le in parameters) {
                if (le is AnonymousMethodExpression)
                    return false;
            }
                
            SourcePoint startPoint = ParamsHelper.GetFirstParamRange(parameters).Start;

            int startLine = startPoint.Line;

            if (startLine != activeRange.Start.Line)
                return true;

            foreach (LanguageElement param in parameters) {
                if (param.StartLine != startLine)
                    return true;
            }

            return false;
        }
        #endregion
        #region FromExpresionExistInNodes
        /// <summary>
        /// Searches depth-first through both Nodes and DetailNodes for a query expression at any
        /// depth. It matches by type or by the ElementType tag. A null list counts as containing
        /// none.
        /// </summary>
        private bool FromExpresionExistInNodes(NodeList nodes) {
            if (nodes == null)
                return false;

            foreach (LanguageElement element in nodes) {
                if (element is QueryExpression)
                    return true;

                if (element.ElementType == LanguageElementType.QueryExpression)
                    return true;

                if (FromExpresionExistInNodes(element.Nodes))
                    return true;

                if (FromExpresionExistInNodes(element.DetailNodes))
                    return true;
            }

            return false;
        }
        #endregion
        #region SetupDisplayMenu
        /// <summary>
        /// Members get the parameter captions and every other element gets the argument captions.
        /// ActionHintText is set on the provider itself, so it keeps the last chosen wording until
        /// the next check overwrites it.
        /// </summary>
        private void SetupDisplayMenu(CheckAvailabilityEventArgs ea, LanguageElement active) {
            if(active == null)
                return;

            if(active is Member) {
                ea.MenuCaption = Refactor_SplitCallParameters.LineUpParameters.Name;
                ea.HintCaption = Refactor_SplitCallParameters.LineUpParameters.Name;
                ea.HintText    = Refactor_SplitCallParameters.LineUpParameters.Description;
                rpLineUp.ActionHintText = Refactor_SplitCallParameters.LineUpParameters.Name;
            }
            else {
                ea.MenuCaption = LineUpArguments.Name;
                ea.HintCaption = LineUpArguments.Name;
                ea.HintText    = LineUpArguments.Description;
                rpLineUp.ActionHintText = LineUpArguments.Name;
            }
        }
        #endregion
        #region IsPossibleToLineUpParameters
        /// <summary>
        /// Needs a valid caret position for the element, a non-empty parameter collection, and at
        /// least one parameter out of line according to AreValidParameters.
        /// </summary>
        private bool IsPossibleToLineUpParameters(LanguageElement active, SourcePoint caret) {
            if (active == null)
                return false;

            if (ParamsHelper.IsValidSelection(active, caret) == false)
                return false;

            LanguageElementCollection parameters = ParamsHelper.GetParametersCollection(active);

            if (parameters       == null ||
                parameters.Count == 0)
                return false;

            if (AreValidParameters(active.Range, parameters) == false)
                return false;

            return true;
        }
        #endregion
        #region IsValidActiveElement
        private bool IsValidActiveElement(LanguageElement active) {
            if (active == null)
                return false;

            // In Basic, extern member declarations are excluded.
            if (SolriNex.Language.IsBasic && active is Member && ((Member)active).IsExtern)
                return false;

            // An element whose subtree holds a query expression anywhere is excluded. This covers
            // both child lists.
            if (FromExpresionExistInNodes(active.Nodes))
                return false;

            if (FromExpresionExistInNodes(active.DetailNodes))
                return false;

            return true;
        }
        #endregion
        #region GetAvailability
        private RefactoringAvailability GetAvailability(CheckAvailabilityEventArgs ea) {
            // Any text selection disables the refactoring outright.
            if(ea.TextView.Selection.Exists)
                return RefactoringAvailability.None;

            LanguageElement active = ParamsHelper.GetActiveElement(ea.Element);
            
            if(active == null) 
                return RefactoringAvailability.None;

            // The innermost element is screened first. If it fails here, its ancestors are never
            // tried, even ones that would otherwise qualify.
            if (IsValidActiveElement(active) == false)
                return RefactoringAvailability.None;
                
            // Walks outward, so the innermost element that passes both tests wins.
            while(active != null) {
                if (IsValidActiveElement(active) && IsPossibleToLineUpParameters(active, ea.Caret)) {
                    // A clone is kept so the preview reads a snapshot rather than the live tree.
                    _Active = (LanguageElement) active.Clone();
                    
                    SetupDisplayMenu(ea, active);
                    
                    return RefactoringAvailability.CalledDirectly;
                }
                
                active = ParamsHelper.GetActiveElement(active.Parent);
            }
            
            return RefactoringAvailability.None;
        }
        #endregion
        #region ConvertComments
        /// <summary>
        /// Works with ConvertCommentsInNodes as mutual recursion that sets every comment in the
        /// subtree to single-line. It does not descend into the comments themselves. Because it
        /// changes the tree in place, it is only called on a clone.
        /// </summary>
        private void ConvertComments(LanguageElement element) {
            if(element == null)
                return;

            ConvertCommentsInNodes(element.Nodes);
            ConvertCommentsInNodes(element.DetailNodes);
        }
        #endregion
        #region ConvertCommentsInNodes
        private void ConvertCommentsInNodes(NodeList nodes) {
            if (nodes == null || nodes.Count == 0)
                return;

            for (int i = 0; i < nodes.Count; i++) {
                // Every node is cast to LanguageElement. A failed cast throws, and
                // ApplyRefactoring's catch logs the exception.
                LanguageElement childElement = (LanguageElement) nodes[i];
                
                Comment comment = childElement as Comment;
                
                if (comment != null)
                    comment.CommentType = CommentType.SingleLine;
                else
                    ConvertComments(childElement);
            }
        }
        #endregion
        #region ConvertMember
        /// <summary>
        /// Applies only to methods. It replaces the clone's child nodes with the constructor
        /// initializer, if there is one, followed by one snippet holding the original body text. As
        /// a result the body is emitted as it was written rather than regenerated. In Basic, a
        /// method with default visibility is given explicit Public visibility.
        /// </summary>
        private void ConvertMember(TextDocument document, LanguageElement newActive, LanguageElement active) {
            if (document == null || newActive == null || active == null)
                return;

            if (active is Method == false)
                return;
                
            Method method = (Method)active;

            if (method.IsDefaultVisibility && SolriNex.Language.IsBasic)
                ((Method)newActive).Visibility = MemberVisibility.Public;

            SourceRange methodCodeRange = GetMemberCodeRange(method);
            
            if (methodCodeRange.IsEmpty)
                return;

            // The initializer is read from the original method and re-added after the clone's
            // nodes are cleared, so it is generated again ahead of the body.
            ConstructorInitializer initializer = method.Initializer;

            // A comment right after the closing parenthesis lies outside the body range, so
            // without this step it would be lost when the nodes are replaced.
            MoveFirstNodeComment(newActive, method, methodCodeRange);

            newActive.RemoveAllNodes();

            if (initializer != null)
                newActive.AddNode(initializer);
            
            // The code range runs from brace to brace: its leading and trailing line breaks are the block's own.
            string elementCode = document.GetText(methodCodeRange).Trim() + "\r\n";

            // A body holding only whitespace becomes an empty snippet rather than a lone line
            // break.
            if (elementCode.Trim() == string.Empty)
                elementCode = string.Empty;

            newActive.AddNode(new SnippetCodeElement(elementCode));
        }
        #endregion
        #region GetCaretOffset
        private int GetCaretOffset(LanguageElement element) {
            int caretOffset = -1;
            
            if(element == null)
                return caretOffset;
                
            TextDocument document = SolriNex.Documents.ActiveTextDocument;

            if(document == null)
                return caretOffset;

            SourcePoint caretPoint = SolriNex.Caret.SourcePoint;
            int caretLine   = caretPoint.Line;
            int startLine   = element.Range.Start.Line;
            int endLine     = element.Range.End.Line;

            if(element.Range.Contains(caretPoint) == false)
                return caretOffset;

            caretOffset = 0;
            
            for(int currentLine = startLine; currentLine < endLine; currentLine++) {
                if(currentLine == caretLine) {
                    caretOffset += caretPoint.Offset;
                    
                    break;
                }
                else 
                    caretOffset += document.GetLineLength(currentLine);
            }

            caretOffset -= element.StartOffset;

            return caretOffset;
        }
        #endregion
        #region GetElementCode
        /// <summary>
        /// Strips one trailing line break when asked, so the inserted text ends where the replaced
        /// range ended instead of adding a line.
        /// </summary>
        string GetElementCode(LanguageElement element, bool removeLineTerminator) {
            string elementCode = SolriNex.Language.GenerateElement(element);

            if (removeLineTerminator && elementCode.EndsWith("\r\n")) 
                return SolriNex.StrUtil.RemoveLastLineTerminator(elementCode);

            return elementCode;
        }
        #endregion
        #region GetMemberCodeRange
        private SourceRange GetMemberCodeRange(Member member) {
            if(member == null)
                return SourceRange.Empty;
                
            // An empty range here makes ConvertMember leave the clone's child nodes untouched.
            return member.BlockCodeRange;
        }
        #endregion
        #region GetNewActiveElement
        /// <summary>
        /// Works on a clone so the parsed tree stays as it is. Comments are converted before the
        /// member, so the comment copied by MoveFirstNodeComment is converted separately.
        /// </summary>
        private LanguageElement GetNewActiveElement(TextDocument document, LanguageElement active) {
            if(document == null || active == null)
                return null;

            LanguageElement newActive = (LanguageElement)active.Clone();
            
            ConvertComments(newActive);
            
            ConvertMember(document, newActive, active);

            return newActive;
        }
        #endregion
        #region GetNewActiveElementCode
        /// <summary>
        /// Case clauses are handled differently: only the clauses themselves are regenerated, as
        /// one list with the caret marker in front. Other elements are regenerated whole from the
        /// converted clone. For them, the caret marker is placed at the caret's old relative offset
        /// when the caret was inside the element, and otherwise in front of the name.
        /// </summary>
        private string GetNewActiveElementCode(TextDocument document,
                                               LanguageElement active, 
                                               SourceRange activeRange, 
                                               LanguageElementCollection parameters) {
            if (document == null || active == null)
                return string.Empty;

            if (active is CaseClause) {
                CaseClausesList caseClauses = new CaseClausesList();
                caseClauses.Clauses.AddRange(parameters);

                return TextCommands.Caret + SolriNex.Language.GenerateElement(caseClauses);
            }
            else {
                LanguageElement newActive = GetNewActiveElement(document, active);
                
                if(newActive == null) 
                    return string.Empty;

                newActive.SetParent(active.Parent);

                if(active is Method) {
                    // When the source method has no body, block generation is switched off so the
                    // regenerated declaration gets no block the source lacked.
                    if (((Method)active).BlockCodeRange.IsEmpty)
                        ((Method)newActive).GenerateCodeBlock = false;
                }

                int caretOffset = GetCaretOffset(active);
                
                if(caretOffset < 0)
                    newActive.Name = TextCommands.Caret + newActive.Name;

                string elementCode = GetElementCode(newActive, true);

                // If the offset falls beyond the shorter generated text, no offset marker is
                // added.
                if (caretOffset >= 0 && caretOffset < elementCode.Length)
                    elementCode = elementCode.Insert(caretOffset, TextCommands.Caret);

                return elementCode;
            }
        }
        #endregion
        #region GetParametersListRange
        /// <summary>
        /// Spans from the start of the first entry to the end of the last. Case clauses use it so
        /// only the clause list is replaced, not the whole clause.
        /// </summary>
        private SourceRange GetParametersListRange(LanguageElementCollection parameters) {
            if(parameters == null || parameters.Count == 0)
                return SourceRange.Empty;

            LanguageElement firstParameter = parameters[0];

            LanguageElement lastParameter  = parameters[parameters.Count - 1];

            return new SourceRange(firstParameter.Range.Start, lastParameter.Range.End); 
        }
        #endregion
        #region MoveFirstNodeComment
        /// <summary>
        /// Copies a leading comment that starts on the line where the parameter parentheses close
        /// and lies outside the body range. The copy is made single-line and appended after the
        /// clone's existing detail nodes.
        /// </summary>
        private void MoveFirstNodeComment(LanguageElement newActive, Method method, SourceRange codeRange) {
            if(newActive == null || method == null)
                return;

            if (method.NodeCount == 0)
                return;

            Comment firstNodeComment = method.Nodes[0] as Comment;

            if (firstNodeComment == null)
                return;

            int firstCommentLine = firstNodeComment.StartLine;

            if (firstCommentLine == method.ParensRange.End.Line) {
                if (firstNodeComment.Range.Intersects(codeRange) == false) {
                    Comment newComment = (Comment)firstNodeComment.Clone();
                    newComment.CommentType = CommentType.SingleLine;
                    newActive.InsertDetailNode(newActive.DetailNodeCount, 
                                                      newComment);
                }
            }
        }
        #endregion
        #region ShouldRemoveTerminator
        private bool ShouldRemoveTerminator(LanguageElement active, SourceRange activeRange) {
            // True when the next sibling is a comment that ends on the same line as the element's
            // range.
            return active.NextSibling is Comment && activeRange.End.Line == ((Comment)active.NextSibling).EndLine;
        }
        #endregion
        #region ReplaceActiveElement
        private void ReplaceActiveElement(TextDocument document, SourceRange activeRange, string newActiveCode) {
            // Empty generated code leaves the document unchanged, because nothing is deleted
            // either.
            if (document == null || SolriNex.StrUtil.IsNullOrEmpty(newActiveCode))
                return;

            // The old text is deleted before the insertion at its start point, so the insertion is
            // not shifted by text that is still there.
            document.DeleteText(activeRange);

            SolriNex.TextExpansions.Insert(document, activeRange.Start, newActiveCode, false, true);
            
            // When the old text spanned several lines, that range is scrolled into view.
            if (activeRange.LineCount > 1) {
                document.ActiveView.MakeVisible(activeRange);                                      
            }
        }
        #endregion
        #region LineUpParameters
        private void LineUpParameters(TextDocument document, LanguageElement active, LanguageElementCollection parameters) {
            if (document == null || active == null || parameters == null)
                return;

            SourceRange activeRange;

            // For a case clause only the clause list is replaced. Every other element has its
            // whole range replaced.
            if (active is CaseClause) {
                activeRange = GetParametersListRange(parameters);
            }
            else {
                activeRange = active.Range.Clone();
            }

            string newActiveCode = GetNewActiveElementCode(document, active, activeRange, parameters);

            ReplaceActiveElement(document, activeRange, newActiveCode);
        }
        #endregion
        #region ApplyRefactoring
        /// <summary>
        /// Searches again from the element the provider passes in, using only
        /// IsPossibleToLineUpParameters. It does not reuse _Active or IsValidActiveElement. Each
        /// failure is logged and ends the call. Exceptions from the rewrite are logged, not
        /// rethrown.
        /// </summary>
        private void ApplyRefactoring(TextDocument document, LanguageElement element, SourcePoint caret) {
            if (document == null) {
                Log.SendErrorWithStackTrace("Active TextDocument is null.");
                return;
            }

            LanguageElement active = ParamsHelper.GetActiveElement(element);

            while (active != null) {
                if (IsPossibleToLineUpParameters(active, caret))
                    break;
                
                active = ParamsHelper.GetActiveElement(active.Parent);
            }

            if (active == null) {
                Log.SendErrorWithStackTrace("Active element is null.");
                return;
            }

            LanguageElementCollection parameters = ParamsHelper.GetParametersCollection(active);

            if (parameters == null || parameters.Count == 0) {
                Log.SendErrorWithStackTrace("Couldn't get parameters collection.");
                return;
            }

            try {
                LineUpParameters(document, active, parameters);
            }
            catch (Exception ex) {
                Log.SendException(ex);
            }
        }
        #endregion
        #region InitializeFields
        private void InitializeFields() {
            _Active = null;
        }
        #endregion

        private void rpLineUp_CheckAvailability(object sender, CheckAvailabilityEventArgs ea) {
            // Cleared first, so a failed check cannot leave an earlier element behind for the
            // preview.
            InitializeFields();

            ea.Availability = GetAvailability(ea);
        }

        private void rpLineUp_Apply(object sender, ApplyRefactoringEventArgs ea) {
            ApplyRefactoring(ea.TextDocument, ea.Element, ea.Caret);
        }

        private void rpLineUp_PreparePreview(object sender, PrepareRefactoringPreviewEventArgs ea) {  
            // Highlights the parentheses of the element cached by the last availability check.
            _PreviewRange = ParamsHelper.GetParensRange(_Active);

            if (!_HandlingEditorForegroundPaint) {
                _HandlingEditorForegroundPaint = true;
                EventNexus.EditorPaintForeground += new EditorPaintEventHandler(EventNexus_EditorPaintForeground);
            }

            InvalidatePreviews(ea);  
        }

        private void rpLineUp_HidePreview(object sender, HideRefactoringPreviewEventArgs ea) {
            if (_HandlingEditorForegroundPaint) {
                _HandlingEditorForegroundPaint = false;
                // Order matters: the range is still set while InvalidatePreviews runs, so the old
                // highlight is repainted away. It is cleared only afterwards. Clearing it first
                // would make InvalidatePreviews return early and leave the highlight on screen.
                EventNexus.EditorPaintForeground -= new EditorPaintEventHandler(EventNexus_EditorPaintForeground);
            }

            InvalidatePreviews(ea);

            _PreviewRange = SourceRange.Empty;
        }

        /// <summary>
        /// Repaints the highlighted range plus a margin. Rectangle.Inflate grows each side by the
        /// given amounts. Example: with a SpaceWidth of 7 and a LineHeight of 15, the rectangle
        /// grows 14 pixels left and right and 15 pixels above and below.
        /// </summary>
        private void InvalidatePreviews(RefactoringPreviewEventArgs ea) {
            if (_PreviewRange.IsEmpty)
                return;

            int inflateWidth  = ea.TextView.SpaceWidth * 2;
            int inflateHeight = ea.TextView.LineHeight;

            Rectangle previewRectangle = ea.TextView.GetRectangleFromRange(_PreviewRange);
            previewRectangle.Inflate(inflateWidth, inflateHeight);

            ea.TextView.Invalidate(previewRectangle);  
        }

        /// <summary>
        /// Draws the highlight on every foreground paint while a preview range is set. A new
        /// highlighter is created and disposed for each paint.
        /// </summary>
        private void EventNexus_EditorPaintForeground(EditorPaintEventArgs ea) {
            if (_PreviewRange.IsEmpty)
                return;

            using (BrushStrokeHighlighter bsh = new BrushStrokeHighlighter()) {
                bsh.TextView  = ea.TextView;
                bsh.FillColor = RefactorColors.MoveCode; 
                bsh.Range     = _PreviewRange;

                bsh.Paint(ea.Graphics);
            }  
        }
    }
}
