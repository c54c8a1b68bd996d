/*
 * Implements a refactoring that swaps an if statement's branches and inverts its condition, plus a
 * painted editor preview of the change. IsAvailable gates the action and Apply rebuilds the code.
 * Apply measures the span to replace with GetTargetRange, builds a new element tree in
 * ReverseConditional from source-text snippets of the old branches, generates text from it, and
 * replaces the old span. In ASP files without an AspCodeEmbedding parent, the branch nodes are
 * deep-cloned instead, and their FictiveAspComment nodes are rewritten with "%>" and "<%" markers.
 * PrepareForPreview, PaintPreview and HidePreview share the preview fields and must run in that
 * order.
 */
using System.Collections;
using System.Drawing.Drawing2D;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.UserControls;
using DevExpress.SolriNex.Win32;

namespace DevExpress.Refactor.Core {
    using SolriNex = DevExpress.SolriNex.Core.SolriNex;
    public class ReverseConditionalRefactoring : BaseRefactoring {
        /// <summary>
        /// Else branch of the previewed if; set by PrepareForPreview and cleared by HidePreview,
        /// and null means no preview is drawn or invalidated.
        /// </summary>
        Else _ElsePreview;
        int _LineHeight;
        /// <summary>
        /// Line height divided by 100; CreateArrowPaths negates it between the two arrow paths, so
        /// the second path is a mirror image of the first.
        /// </summary>
        float _ScalingFactor;
        GraphicsPath _LeftArrowPath;
        GraphicsPath _RightArrowPath;
        /// <summary>
        /// Repaint bounds of the arrow paths, from GetPathBounds; HidePreview inflates them further
        /// before the last invalidation.
        /// </summary>
        Rectangle _LeftInvalidateRect;
        Rectangle _RightInvalidateRect;
        CodePreviewWindow _CodePreviewWindow;
        /// <summary>
        /// Range of the original condition, struck through during preview; empty when there is no
        /// condition to mark.
        /// </summary>
        SourceRange _ExpressionRange;
        If ActiveIf {
            get { return SolriNex.Source.CodeActive as If; }
        }
        /// <summary>
        /// Works on a clone, so the condition still attached to the live if is not changed by
        /// Invert or Simplify.
        /// </summary>
        Expression InvertExpression(Expression expression) {
            if (expression == null)
                return null;
            Expression invertedExpression = expression.Clone() as Expression;
            Expression inverted = invertedExpression.Invert();
            return inverted.Simplify();
        }
        /// <summary>
        /// Turns one node into a text snippet copied from the document, so its original formatting
        /// and comments survive regeneration.
        /// </summary>
        ISnippetCodeElement GetSnippetElement(TextDocument document, LanguageElement node) {
            if (document == null || node == null)
                return null;
            ISnippetCodeElement element = null;
            // A node that completes the previous one has already been absorbed into that element's
            // range by this loop, so it yields nothing on its own.
            if (node.CompletesPrevious)
                return null;
            bool isSupportElement = node is SupportElement;
            SourceRange range = node.Range;
            // Extends the range over each following code sibling that completes the previous one;
            // a support element only absorbs further support elements.
            for (LanguageElement previous = node.NextCodeSibling; previous != null && previous.CompletesPrevious; previous = previous.NextCodeSibling) {
                if (isSupportElement && !(previous is SupportElement))
                    break;
                range.End = previous.Range.End;
            }
            string source = document.GetText(range);
            // Statements become statement snippets; a support element followed by a sibling
            // starting on its own last line becomes an inline element, otherwise a statement
            // block; any other node kind gives null.
            if (SourceModelUtils.IsStatement(node))
                element = new SnippetCodeStatement(source, false);
            else if (node is SupportElement) {
                LanguageElement next = node.NextSibling;
                if (next != null && next.StartLine == node.EndLine)
                    element = new SnippetCodeElement(source);
                else
                    element = new SnippetCodeStatementBlock(source);
            }
            return element;
        }
        /// <summary>
        /// Null input gives an empty collection, never null. FictiveAspComment nodes pass through
        /// unchanged, and nodes with no snippet form are dropped.
        /// </summary>
        LanguageElementCollection GetSnippetStatements(TextDocument document, IList nodes) {
            LanguageElementCollection result = new LanguageElementCollection();
            if (document == null || nodes == null)
                return result;
            int count = nodes.Count;
            for (int i = 0; i < count; i++) {
                LanguageElement element = nodes[i] as LanguageElement;
                if (element != null) {
                    if (element is FictiveAspComment)
                        result.Add(element);
                    else {
                        ISnippetCodeElement snippetElement = GetSnippetElement(document, element);
                        if (snippetElement != null)
                            result.Add(snippetElement);
                    }
                }
            }
            return result;
        }
        LanguageElement GetSnippetCodeElement(RefactoringContext context, SourceRange range, Comment comment) {
            return GetSnippetCodeElement(context, range, comment, false);
        }
        /// <summary>
        /// A comment starting on the range's last line is a trailing comment of that line, so the
        /// snippet is stretched to include it; needsBlock is passed through to the statement
        /// snippet.
        /// </summary>
        LanguageElement GetSnippetCodeElement(RefactoringContext context, SourceRange range, Comment comment, bool needsBlock) {
            if ((comment != null) && (range.End.Line == comment.StartLine))
                range.End = comment.Range.End;
            string source = context.Document.GetText(range);
            return new SnippetCodeStatement(source, false, needsBlock);
        }
        /// <summary>
        /// Iterates backward so RemoveAt does not shift the indexes still to be visited. An empty
        /// range removes nothing.
        /// </summary>
        void RemoveCommentsInRange(CommentCollection comments, SourceRange range) {
            if (comments == null || range.IsEmpty)
                return;
            int count = comments.Count;
            for (int i = count - 1; i >= 0; i--) {
                if (range.Contains(comments[i].Range))
                    comments.RemoveAt(i);
            }
        }
        /// <summary>
        /// Same backward walk as RemoveCommentsInRange; here an empty range also leaves every
        /// comment in place rather than removing all.
        /// </summary>
        void RemoveCommentsOutsideRange(CommentCollection comments, SourceRange range) {
            if (comments == null || range.IsEmpty)
                return;
            int count = comments.Count;
            for (int i = count - 1; i >= 0; i--) {
                if (!range.Contains(comments[i].Range))
                    comments.RemoveAt(i);
            }
        }
        /// <summary>
        /// Builds the body of the new else from the old if branch: first the comments inside the if
        /// statement but outside its code block, such as those between the header and the body,
        /// then the body text with its trailing comment.
        /// </summary>
        LanguageElementCollection GetTrueSnippetStatements(RefactoringContext context, If target, bool isInsideAspNuggets) {
            LanguageElementCollection result = new LanguageElementCollection();
            SourceRange statementRange = target.Range;
            SourceRange codeBlockRange = BlockHelper.GetCodeBlockRange(target);
            CommentCollection comments = SourceModelUtils.GetComments(target);
            Comment nodeComment = GetLastNodeComment(target, comments);
            RemoveCommentsOutsideRange(comments, statementRange);
            RemoveCommentsInRange(comments, codeBlockRange);
            result.Add(GetSnippetStatements(context.Document, comments));
            if (isInsideAspNuggets) {
                result.Add(GetSnippetStatements(context.Document, target.Nodes));
            }
            else
                result.Add(GetSnippetCodeElement(context, codeBlockRange, nodeComment));
            return result;
        }
        /// <summary>
        /// Follows a chain of else { if ... else ... } down to the last Else in the chain. It stops
        /// at the first Else whose first code child is not an If, or is an If without an else.
        /// </summary>
        Else GetLastElse(Else el) {
            if (el == null)
                return null;
            DelimiterCapableBlock childelement = el.GetFirstCodeChild() as DelimiterCapableBlock;
            if (childelement == null)
                return el;
            if (!(childelement is If))
                return el;
            If elsif = childelement as If;
            if (elsif.HasElseStatement)
                return GetLastElse(elsif.ElseStatement as Else);
            else
                return el;
        }
        /// <summary>
        /// True when the last Else in the chain is unbraced and holds an If without an else. Moved
        /// into the new if's body as is, that inner if would take the new else, because an else
        /// binds to the nearest unmatched if; braces prevent this.
        /// </summary>
        bool ElseNeedsBlock(Else el) {
            if (el == null)
                return false;
            Else last = GetLastElse(el);
            if (last == null)
                return false;
            DelimiterCapableBlock childelement = last.GetFirstCodeChild() as DelimiterCapableBlock;
            return ((childelement != null) &&
                (childelement is If) &&
                (!last.HasDelimitedBlock) &&
                (!(childelement as If).HasElseStatement));
        }
        /// <summary>
        /// Only unbraced blocks whose last child is not a support element can have a trailing
        /// comment; it is the last comment in the list starting on the line where that child ends.
        /// </summary>
        Comment GetLastNodeComment(DelimiterCapableBlock block, CommentCollection comments) {
            if ((comments == null) || (comments.Count == 0))
                return null;
            if (block.HasDelimitedBlock)
                return null;
            LanguageElement lastChild = block.LastChild;
            if ((lastChild == null) || (lastChild is SupportElement))
                return null;
            int commentsCount = comments.Count;
            for (int i = commentsCount - 1; i >= 0; i--) {
                Comment comment = comments[i];
                if ((comment != null) && (lastChild.EndLine == comment.StartLine))
                    return comment;
            }
            return null;
        }
        /// <summary>
        /// Mirror of GetTrueSnippetStatements for the old else branch, which becomes the new if's
        /// body. A missing or non-parenting else yields an empty collection, and needsBlock is only
        /// checked for unbraced else branches.
        /// </summary>
        LanguageElementCollection GetFalseSnippetStatements(RefactoringContext context, If target, bool isInsideAspNuggets) {
            LanguageElementCollection result = new LanguageElementCollection();
            ParentingStatement elseElement = target.ElseStatement as ParentingStatement;
            if (elseElement == null)
                return new LanguageElementCollection();
            bool needsBlock = false;
            if (!elseElement.HasDelimitedBlock)
                needsBlock = ElseNeedsBlock(elseElement as Else);
            SourceRange elseRange = elseElement.Range;
            SourceRange codeBlockRange = BlockHelper.GetCodeBlockRange(elseElement);
            CommentCollection comments = SourceModelUtils.GetComments(elseElement);
            Comment nodeComment = GetLastNodeComment(elseElement, comments);
            RemoveCommentsOutsideRange(comments, elseRange);
            RemoveCommentsInRange(comments, codeBlockRange);
            result.Add(GetSnippetStatements(context.Document, comments));
            if (isInsideAspNuggets) {
                LanguageElementCollection statements = GetSnippetStatements(context.Document, elseElement.Nodes);
                // Wraps the statements in a forced-brace block so a nested if without an else
                // cannot take the new else.
                if (needsBlock) {
                    Block block = new Block();
                    block.ForceDelimiters = true;
                    block.AddNodes(statements);
                    result.Add(block);
                }
                else
                    result.Add(statements);
            }
            else
                result.Add(GetSnippetCodeElement(context, codeBlockRange, nodeComment, needsBlock));
            return result;
        }
        /// <summary>
        /// Collects siblings between the if and its Else or ElseIf, such as comments or directives,
        /// so they can be placed between the new if and else.
        /// </summary>
        LanguageElementCollection GetSupportNodesBetweenIfElse(TextDocument document, If target) {
            if (document == null || target == null)
                return new LanguageElementCollection();
            CommentCollection comments = SourceModelUtils.GetComments(target);
            Comment nodeComment = GetLastNodeComment(target, comments);
            LanguageElementCollection result = new LanguageElementCollection();
            {
                LanguageElement element = target.NextSibling;
                while (element != null && !(element is Else || element is ElseIf)) {
                    // The trailing comment of the if body is skipped here because
                    // GetTrueSnippetStatements already carries it into the new else.
                    if (nodeComment != element) {
                        ISnippetCodeElement s = GetSnippetElement(document, element);
                        if (s != null)
                            result.Add(s);
                    }
                    LanguageElement next = element.NextSibling;
                    // Stops if a node reports itself as its own next sibling, which would
                    // otherwise loop forever.
                    if (next == element)
                        break;
                    element = next;
                }
            }
            return result;
        }
        /// <summary>
        /// The new if receives the old else body and the new else receives the old if body, with
        /// the nodes found between them kept in the middle. The whole result is an ElementList, so
        /// generation emits the nodes in sequence without a wrapper.
        /// </summary>
        LanguageElement ReverseConditional(RefactoringContext context, If target) {
            ElementList reversedBlock = new ElementList();
            ElementBuilder builder = SolriNex.Language.GetActiveElementBuilder();
            Expression reversedExpression = InvertExpression(target.Expression);
            bool isInsideAspNugget = IsInsideAspNuggets(target.FileNode, target);
            // Outside ASP the branches are copied as source text; in the ASP case the parsed nodes
            // are deep-cloned so their FictiveAspComment nodes can be edited without touching the
            // live tree.
            if (!isInsideAspNugget) {
                If reversedIfStatement = builder.BuildIf(reversedExpression);
                reversedIfStatement.AddNodes(GetFalseSnippetStatements(context, target, isInsideAspNugget));
                Else elseNode = builder.BuildElse();
                elseNode.AddNodes(GetTrueSnippetStatements(context, target, isInsideAspNugget));
                reversedBlock.AddNode(reversedIfStatement);
                reversedBlock.AddNodes(GetSupportNodesBetweenIfElse(context.Document, target));
                reversedBlock.AddNode(elseNode);
            }
            else {
                Else elseElement = target.ElseStatement as Else;
                If ifelement = builder.BuildIf(reversedExpression);
                Else elseelement = builder.BuildElse();
                bool needBlock = ElseNeedsBlock(elseElement);
                NodeList ifElements = target.Nodes;
                NodeList elseElements = elseElement.Nodes;
                LanguageElementCollection localIfNodes = new LanguageElementCollection();
                localIfNodes.AddRange(ifElements);
                LanguageElementCollection localElseNodes = new LanguageElementCollection();
                localElseNodes.AddRange(elseElements);
                // DeepClone detaches the copies from the document tree, so adding them to new
                // parents and rewriting their names leaves the original if unchanged.
                localIfNodes = localIfNodes.DeepClone();
                localElseNodes = localElseNodes.DeepClone();
                if (needBlock) {
                    Block elseBlock = new Block();
                    elseBlock.ForceDelimiters = true;
                    elseBlock.AddNodes(localElseNodes);
                    ifelement.AddNode(elseBlock);
                }
                else
                    ifelement.AddNodes(localElseNodes);
                elseelement.AddNodes(localIfNodes);
                reversedBlock.AddNode(ifelement);
                reversedBlock.AddNodes(GetSupportNodesBetweenIfElse(context.Document, target));
                reversedBlock.AddNode(elseelement);
                // ProcessAspStatements must run before ReplaceAspStatements, because the
                // replacement copies each FictiveAspComment's Name, including any "%>" or "<%"
                // markers just added.
                bool needToCloseAspNugget = NeedToCloseAspNugget(target);
                ProcessAspStatements(null, reversedBlock.Nodes, !needToCloseAspNugget);
                // Descends through statements with children to find the innermost last node of the
                // new else, which decides whether a closing "%>" is appended.
                LanguageElement elseLastChild = elseelement.LastChild;
                while (elseLastChild != null && elseLastChild is Statement && elseLastChild.NodeCount > 0)
                    elseLastChild = elseLastChild.LastChild;
                ReplaceAspStatements(reversedBlock, reversedBlock.Nodes);
                if (needToCloseAspNugget && elseLastChild != null &&
                    !(elseLastChild is FictiveAspComment))
                    reversedBlock.AddNode(new SnippetCodeElement("%>"));
            }
            return reversedBlock;
        }
        /// <summary>
        /// True only for ASP files where the target has no AspCodeEmbedding ancestor; a null file
        /// node gives false.
        /// </summary>
        bool IsInsideAspNuggets(SourceFile fileNode, LanguageElement target) {
            return (fileNode != null) && (fileNode.IsAspFile) &&
                (target.GetParent(LanguageElementType.AspCodeEmbedding) == null);
        }
        /// <summary>
        /// Decides whether a "%&gt;" must follow the rebuilt code. It checks the node at the end of
        /// the old else: anything other than an AspCodeEmbedding, or an embedding whose bounds only
        /// touch that point at an edge or do not contain it, needs one.
        /// </summary>
        bool NeedToCloseAspNugget(If target) {
            if (target == null)
                return false;
            if (target.ElseStatement == null)
                return false;
            SourceFile fileNode = target.FileNode;
            if (!IsInsideAspNuggets(fileNode, target))
                return false;
            SourcePoint elseEnd = target.ElseStatement.Range.End;
            LanguageElement nodeAtPoint = fileNode.GetNodeAt(elseEnd);
            if (!(nodeAtPoint is AspCodeEmbedding))
                return true;
            return ((elseEnd <= nodeAtPoint.Range.Start) || (elseEnd >= nodeAtPoint.Range.End));
        }
        /// <summary>
        /// For a FictiveAspComment node, true when code follows it: either the next sibling is not
        /// another FictiveAspComment, or the node is its list's last one and its next node is not
        /// one. When there is no next node, the result follows insideAspNugget; at the top level,
        /// where parent is null, it is always false.
        /// </summary>
        bool NeedToOpenAspNugget(LanguageElement parent, LanguageElement node,
            LanguageElement next, bool insideAspNugget) {
            bool result = false;
            if (next == null) {
                if (parent != null) {
                    LanguageElement nextNode = node.NextNode;
                    if (nextNode == null)
                        result = insideAspNugget;
                    else
                        if (!(nextNode is FictiveAspComment))
                            result = true;
                }
            }
            else if (!(next is FictiveAspComment))
                result = true;
            return result;
        }
        /// <summary>
        /// True when code precedes the marker: either a previous sibling that is not a
        /// FictiveAspComment, or no sibling but a non-fictive parent.
        /// </summary>
        bool NeedToCloseAspNugget(LanguageElement parent, LanguageElement previous) {
            bool result = false;
            if (previous == null) {
                if ((parent != null) && (!(parent is FictiveAspComment)))
                    result = true;
            }
            else if (!(previous is FictiveAspComment))
                result = true;
            return result;
        }
        /// <summary>
        /// Walks the tree recursively and wraps each FictiveAspComment's Name in ASP delimiters,
        /// with "%&gt;" in front to close the preceding code and "&lt;%" after it to reopen code.
        /// </summary>
        void ProcessAspStatements(LanguageElement parent, NodeList nodes, bool insideAspNugget) {
            if (nodes == null)
                return;
            int count = nodes.Count;
            for (int i = 0; i < count; i++) {
                LanguageElement element = nodes[i] as LanguageElement;
                if (element != null) {
                    if (!(element is FictiveAspComment))
                        ProcessAspStatements(element, element.Nodes, insideAspNugget);
                    else {
                        LanguageElement previous = (i == 0) ? null : nodes[i - 1] as LanguageElement;
                        LanguageElement next = (i == (count - 1)) ? null : nodes[i + 1] as LanguageElement;
                        bool needToOpenAspNugget = NeedToOpenAspNugget(parent, element, next, insideAspNugget);
                        bool needToCloseAspNugget = NeedToCloseAspNugget(parent, previous);
                        if (needToCloseAspNugget)
                            element.Name = "%>" + element.Name;
                        if (needToOpenAspNugget)
                            element.Name += "<%";
                    }
                }
            }
        }
        /// <summary>
        /// Replaces each FictiveAspComment with a statement snippet holding its marked-up Name. It
        /// loops over an ArrayList snapshot, so replacing nodes during the loop does not disturb
        /// the indexes being visited.
        /// </summary>
        void ReplaceAspStatements(LanguageElement parent, NodeList nodes) {
            if (nodes == null)
                return;
            int count = nodes.Count;
            ArrayList array = nodes.ToArrayList();
            for (int i = 0; i < count; i++) {
                LanguageElement element = array[i] as LanguageElement;
                if ((element != null) && (element is FictiveAspComment)) {
                    SnippetCodeStatement scElement = new SnippetCodeStatement(element.Name, false, false);
                    // Detail nodes are stored apart from ordinary child nodes, so they need the
                    // separate replace call.
                    if (element.IsDetailNode)
                        parent.ReplaceDetailNode(element, scElement);
                    else
                        parent.ReplaceNode(element, scElement);
                }
                else
                    ReplaceAspStatements(element, element.Nodes);
            }
        }
        /// <summary>
        /// The replaced span runs from the start of the if to the furthest end among the else, its
        /// last child, and a trailing comment on that child's line. Without an Else it is just the
        /// if's range.
        /// </summary>
        SourceRange GetTargetRange(If target) {
            SourceRange range = target.Range;
            SourcePoint start = range.Start;
            Else elseElement = target.ElseStatement as Else;
            if (elseElement == null)
                return range;
            SourcePoint end = elseElement.Range.End;
            LanguageElement elseLastChild = elseElement.LastChild;
            if ((elseLastChild != null) && (elseLastChild.Range.End > end))
                end = elseLastChild.Range.End;
            CommentCollection elseComments = SourceModelUtils.GetComments(elseElement);
            Comment comment = GetLastNodeComment(elseElement, elseComments);
            if ((comment != null) && (comment.Range.End > end))
                end = comment.Range.End;
            return new SourceRange(start, end);
        }
        /// <summary>
        /// Availability is refused when any compiler directive lies between the start of the if and
        /// the end of its else, since the branches are rebuilt from snippets.
        /// </summary>
        bool BreaksCompilerDirectives(If activeIf) {
            if (activeIf == null)
                return false;
            Statement elseStatement = activeIf.ElseStatement;
            if (elseStatement == null)
                return false;
            SourceFile fileNode = activeIf.FileNode;
            if (fileNode == null)
                return false;
            SourceRange ifElseRange = new SourceRange(activeIf.Range.Start, elseStatement.Range.End);
            foreach (CompilerDirective directive in fileNode.CompilerDirectives) {
                if (ifElseRange.Contains(directive.Range))
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Anchors both arrows on the "else" keyword, one and three columns in from its start. The
        /// left anchor is raised half a line and the right one lowered one and a half lines; with
        /// LineHeight 20 that gives -10 and +30 pixels.
        /// </summary>
        void GetArrowStartPoints(RefactoringPreviewEventArgs ea, out Point leftElsePoint, out Point rightElsePoint) {
            SourcePoint sourcePointAtElse = _ElsePreview.Range.Start;
            leftElsePoint = ea.TextView.GetPoint(sourcePointAtElse.Line, sourcePointAtElse.Offset + 1);
            rightElsePoint = ea.TextView.GetPoint(sourcePointAtElse.Line, sourcePointAtElse.Offset + 3);
            Rectangle menuRect = ea.MenuRect;
            menuRect.Location = NativeMethods.ScreenToClient(ea.TextView, menuRect.Location);
            // The menu rect is in screen coordinates; after conversion, if it covers the left
            // anchor, that anchor moves to the menu's left edge.
            if (menuRect.Contains(leftElsePoint))
                leftElsePoint.X = menuRect.Left;
            leftElsePoint.Y -= _LineHeight / 2;
            rightElsePoint.Y += (3 * _LineHeight) / 2;
        }
        /// <summary>
        /// Moves point by the delta scaled by _ScalingFactor, stores it back through ref and
        /// returns it. With a factor of 0.2, a delta of (-69, 84) moves the point by (-13.8, 16.8).
        /// </summary>
        public PointF NewPoint(ref PointF point, int deltaX, int deltaY) {
            point = new PointF(point.X + deltaX * _ScalingFactor, point.Y + deltaY * _ScalingFactor);
            return point;
        }
        /// <summary>
        /// Array initializers run left to right, so each bare refPoint entry repeats the point left
        /// by the nearest NewPoint call before it. The list has 19 points, which AddBeziers reads
        /// as a start point followed by six cubic curves of three points each.
        /// </summary>
        PointF[] GetArrowPointArray(Point startPoint) {
            PointF refPoint = new PointF(startPoint.X, startPoint.Y);
            PointF[] pointArray =
            {
                refPoint,
                refPoint,
                NewPoint(ref refPoint, -69, 84),
                refPoint,
                refPoint,
                NewPoint(ref refPoint, 0, -56),
                refPoint,
                NewPoint(ref refPoint, -98, 0),
                NewPoint(ref refPoint, -44, 93),
                NewPoint(ref refPoint, 89, 53),
                NewPoint(ref refPoint, -163, -66),
                NewPoint(ref refPoint, 96, -136),
                NewPoint(ref refPoint, 120, 0),
                refPoint,
                NewPoint(ref refPoint, 0, -56),
                refPoint,
                refPoint,
                NewPoint(ref refPoint, 69, 84),
                refPoint
            }; return pointArray;
        }
        /// <summary>
        /// Disposes any previous path first, so rebuilding the preview does not leak GDI+ path
        /// handles.
        /// </summary>
        void CreateArrowPath(ref GraphicsPath graphicsPath, Point startPoint) {
            if (graphicsPath != null)
                graphicsPath.Dispose();
            graphicsPath = new GraphicsPath();
            graphicsPath.AddBeziers(GetArrowPointArray(startPoint));
        }
        Rectangle GetPathBounds(GraphicsPath graphicsPath) {
            RectangleF rec = graphicsPath.GetBounds();
            // Truncates the float bounds to integers and then inflates by 4 pixels on every side,
            // so an 8-pixel margin in total covers rounding and pen width.
            Rectangle pathBounds = new Rectangle((int)rec.X, (int)rec.Y, (int)rec.Width, (int)rec.Height);
            pathBounds.Inflate(4, 4);
            return pathBounds;
        }
        void CreateArrowPaths(RefactoringPreviewEventArgs ea) {
            _LineHeight = ea.TextView.LineHeight;
            // With LineHeight 20 the factor is 0.2, so the arrow shapes scale with the editor
            // font.
            _ScalingFactor = _LineHeight / 100.0f;
            Point leftElsePoint, rightElsePoint;
            GetArrowStartPoints(ea, out leftElsePoint, out rightElsePoint);
            CreateArrowPath(ref _LeftArrowPath, leftElsePoint);
            // Negating the factor mirrors every offset for the right arrow; CreateArrowPath must
            // build the left path before this line.
            _ScalingFactor = -_ScalingFactor;
            CreateArrowPath(ref _RightArrowPath, rightElsePoint);
            _LeftInvalidateRect = GetPathBounds(_LeftArrowPath);
            _RightInvalidateRect = GetPathBounds(_RightArrowPath);
        }
        void InvalidateElsePreviewRect(TextView textView) {
            if (_ElsePreview == null)
                return;
            textView.Invalidate(_LeftInvalidateRect);
            textView.Invalidate(_RightInvalidateRect);
            if (!_ExpressionRange.IsEmpty)
                textView.Invalidate(_ExpressionRange);
        }
        /// <summary>
        /// Shows the inverted condition as generated text in a popup at the top of the old
        /// condition, next to the struck-through original.
        /// </summary>
        void CreateCodePreviewWindow(PrepareRefactoringPreviewEventArgs ea) {
            If target = ActiveIf;
            if (target == null || target.Expression == null)
                return;
            Expression expression = InvertExpression(target.Expression);
            string expressionString = SolriNex.Language.GenerateElement(expression);
            _CodePreviewWindow = new CodePreviewWindow(ea.TextView, target.Expression.Range.Top);
            _CodePreviewWindow.AddHighlightedCode(expressionString);
            _CodePreviewWindow.ShowPreview();
        }
        void PaintStrikeThrough(TextView view, Graphics gr) {
            if (view == null || _ExpressionRange.IsEmpty)
                return;
            using (StrikeThrough strikeThrough = new StrikeThrough()) {
                strikeThrough.TextView = view;
                strikeThrough.Range = _ExpressionRange;
                strikeThrough.Paint(gr);
            }
        }
        /// <summary>
        /// Availability is limited to these three language IDs.
        /// </summary>
        public override bool LanguageSupported(string languageID) {
            return (languageID == "CSharp") || (languageID == "Basic") || (languageID == "C/C++");
        }
        protected override bool IsAvailable(RefactoringContext context) {
            if (context == null)
                return false;
            If activeIf = context.CodeActive as If;
            if (activeIf == null)
                return false;
            // ElseIf is excluded, so only the head of an if chain is reversed.
            if (activeIf is ElseIf)
                return false;
            if (context.Selection != null && context.Selection.Exists)
                return false;
            if (activeIf.Expression == null)
                return false;
            if (context.Caret.Line != activeIf.StartLine)
                return false;
            // The caret must be on the if's first line at or before the condition; for "if (a)"
            // with the condition at offset 4, offset 2 qualifies and 6 does not.
            if (context.Caret.Offset > activeIf.Expression.StartOffset)
                return false;
            // An else must directly follow the if, because an if with no else has no branches to
            // swap.
            LanguageElement el = activeIf.NextCodeSibling;
            if (!(el is Else))
                return false;
            // Refused when the if sits inside a one-line if or else, where the multi-line rebuilt
            // text would not fit.
            If ifparent = activeIf.Parent as If;
            if (ifparent != null && ifparent.IsOneLine)
                return false;
            Else elseparent = activeIf.Parent as Else;
            if (elseparent != null && elseparent.IsOneLine)
                return false;
            if (BreaksCompilerDirectives(activeIf))
                return false;
            return true;
        }
        protected override void Apply(RefactoringContext context) {
            If activeIf = ActiveIf;
            if (activeIf == null)
                return;
            // The target range must be measured before any edit, because it is taken from the
            // current parse tree.
            SourceRange range = GetTargetRange(activeIf);
            LanguageElement reversedBlock = ReverseConditional(context, activeIf);
            string reversedBlockString = SolriNex.Language.GenerateElement(reversedBlock);
            // A trailing line terminator is dropped, so the inserted text does not add a blank
            // line after the text that followed the deleted span.
            if (SolriNex.StrUtil.EndsWithLineTerminator(reversedBlockString))
                reversedBlockString = SolriNex.StrUtil.RemoveLastLineTerminator(reversedBlockString);
            // The view position is saved before the edit and restored at the end, so the visible
            // scroll area does not jump.
            ViewPosition position = context.View.GetPosition();
            TextDocument document = context.Document;
            document.DeleteText(range);
            // InsertText returns the span of the new text, which is then used both for formatting
            // and for placing the caret.
            range = document.InsertText(range.Start, reversedBlockString);
            context.Document.Format(range, false);
            SolriNex.Caret.MoveTo(range.Start);
            position.Restore();
        }
        /// <summary>
        /// Sets up all preview state: the condition range, the else anchor, the popup and the arrow
        /// paths. Painting is only requested when the active if is followed directly by an Else.
        /// </summary>
        protected override void PrepareForPreview(PrepareRefactoringPreviewEventArgs ea, out bool wantPaintPreview) {
            wantPaintPreview = false;
            _ElsePreview = null;
            If target = ActiveIf;
            if (target == null)
                return;
            LanguageElement el = target.NextCodeSibling;
            if (!(el is Else))
                return;
            wantPaintPreview = true;
            _ExpressionRange = SourceRange.Empty;
            if (target != null && target.Expression != null)
                _ExpressionRange = target.Expression.Range;
            _ElsePreview = (Else)el;
            CreateCodePreviewWindow(ea);
            CreateArrowPaths(ea);
            // Invalidates the arrow and condition areas so the next paint draws the arrows and the
            // strike-through.
            InvalidateElsePreviewRect(ea.TextView);
        }
        /// <summary>
        /// Tears down the preview in an order that matters: the areas are invalidated while
        /// _ElsePreview and _ExpressionRange are still set, because InvalidateElsePreviewRect
        /// returns early or skips the condition when they are cleared.
        /// </summary>
        protected override void HidePreview(HideRefactoringPreviewEventArgs ea) {
            if (_CodePreviewWindow != null) {
                _CodePreviewWindow.HidePreview();
                _CodePreviewWindow = null;
            }
            // The stored arrow rects grow by two line heights on each side before the last
            // repaint; with LineHeight 16, each edge moves out by 32 pixels.
            int lineHeight = ea.TextView.LineHeight * 2;
            _LeftInvalidateRect.Inflate(lineHeight, lineHeight);
            _RightInvalidateRect.Inflate(lineHeight, lineHeight);
            InvalidateElsePreviewRect(ea.TextView);
            _ExpressionRange = SourceRange.Empty;
            if (_LeftArrowPath != null)
                _LeftArrowPath.Dispose();
            if (_RightArrowPath != null)
                _RightArrowPath.Dispose();
            _ElsePreview = null;
            _LeftArrowPath = null;
            _RightArrowPath = null;
        }
        /// <summary>
        /// Draws both arrow paths with a translucent fill and an outline, then strikes through the
        /// old condition. The caller's smoothing mode is restored afterward so other painting is
        /// not affected.
        /// </summary>
        protected override void PaintPreview(EditorPaintEventArgs ea) {
            if (_ElsePreview == null)
                return;
            SmoothingMode oldSmoothingMode = ea.Graphics.SmoothingMode;
            ea.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
            using (Brush brush = new SolidBrush(Color.FromArgb(100, 255, 227, 227))) {
                using (Pen pen = new Pen(Color.FromArgb(211, 150, 0, 0))) {
                    if (_LeftArrowPath != null) {
                        ea.Graphics.FillPath(brush, _LeftArrowPath);
                        ea.Graphics.DrawPath(pen, _LeftArrowPath);
                    }
                    if (_RightArrowPath != null) {
                        ea.Graphics.FillPath(brush, _RightArrowPath);
                        ea.Graphics.DrawPath(pen, _RightArrowPath);
                    }
                }
            }
            PaintStrikeThrough(ea.TextView, ea.Graphics);
            ea.Graphics.SmoothingMode = oldSmoothingMode;
        }
        public override string Caption {
            get { return UI.ReverseConditional.Name; }
        }
        public override string Description {
            get { return UI.ReverseConditional.Description; }
        }
        public override string Name {
            get { return UI.ReverseConditional.Name; }
        }
    }
}
