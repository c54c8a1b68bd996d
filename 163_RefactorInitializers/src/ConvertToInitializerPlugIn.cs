/*
 * Turns a local variable declaration and the statements that set its members right after it into
 * one declaration with an object initializer, in C# and Basic. CollectInitializers walks forward
 * over sibling assignments and Basic With blocks on the variable. GetVariableWithInitializers
 * builds a new initialized declaration from them, and GetElementCode renders it as text. Apply
 * deletes the old statements and inserts that text at the declaration's start. Preview follows the
 * same path, stores the affected ranges in _PreviewRanges for a foreground-paint handler that
 * strikes them out, and shows a preview window; HidePreview undoes each of these steps.
 */
using System;
using System.Collections.Generic;
using DevExpress.SolriNex.Core;
using DevExpress.Refactor.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.Refactor.Core.Utils;
using DevExpress.ZenmeRix.Constants;
using DevExpress.Refactor.Diagnostics;
using System.Drawing;
using UI = DevExpress.Refactor.Core.UI;

namespace Refactor_Initializers
{
    public partial class ConvertToInitializerPlugIn : StandardPlugIn
    {
        /// <summary>
        /// Ranges struck through while a preview is shown; set by PreparePreview and cleared by
        /// HidePreview, and null means nothing is painted or invalidated.
        /// </summary>
        private SourceRangeCollection _PreviewRanges;
        /// <summary>
        /// Tracks whether the paint handler is subscribed, so repeated PreparePreview calls attach
        /// it once and HidePreview detaches it once.
        /// </summary>
        private bool _HandlingEditorForegroundPaint;
        /// <summary>
        /// The open preview window; HidePreview hides it and sets it back to null.
        /// </summary>
        private DevExpress.SolriNex.UserControls.CodePreviewWindow _PreviewWindow;

        #region Initialization/Finalization
        public override void InitializePlugIn()
        {
            base.InitializePlugIn();
        }

        public override void FinalizePlugIn()
        {
            base.FinalizePlugIn();
        }
        #endregion

        #region Basic Methods
        /// <summary>
        /// With a selection, it must match the variable's name range or whole range exactly.
        /// Without one, the caret must be at the declaration start, between the name and the
        /// declaration end, or in a non-empty type range. For an uninitialized declaration it may
        /// also sit on the left side of a directly following assignment to the same name, e.g. on c
        /// in c = new C();.
        /// </summary>
        private bool IsValidSelection(Variable activeVar, bool selectionExists, SourceRange selectionRange, SourcePoint caret)
        {
            if (activeVar == null)
                return false;
            if (selectionExists)
                return selectionRange == activeVar.NameRange || selectionRange == activeVar.Range;
            if (activeVar.Range.Start == caret)
                return true;
            // Spans from the start of the name to the end of the declaration, so a caret anywhere
            // in the name or after it on the declaration counts.
            SourceRange extendedRange = new SourceRange(activeVar.NameRange.Start, activeVar.Range.End);
            if (extendedRange.Contains(caret))
                return true;
            SourceRange typeRange = activeVar.TypeRange;
            if (!typeRange.IsEmpty && typeRange.Contains(caret))
                return true;
            Assignment nextCodeSibling = activeVar.NextCodeSibling as Assignment;
            if (!(activeVar is InitializedVariable))
                if(nextCodeSibling != null && nextCodeSibling.LeftSide.Name == activeVar.Name)
                    if (nextCodeSibling.LeftSide.Range.Contains(caret))
                        return true;
            return false;
        }

        /// <summary>
        /// The variable the element is, or the one whose declaration holds it.
        /// </summary>
        private Variable GetActiveVariable(LanguageElement element)
        {
            if (element == null)
                return null;
            if (element is Variable)
                return (Variable)element;
            // Otherwise the nearest enclosing statement or variable is taken; if that is a
            // statement that isn't a Variable, the result is null.
            return element.GetParentStatementOrVariable() as Variable;
        }

        private bool IsAvailable(CheckContentAvailabilityEventArgs ea)
        {
            // Visual Studio versions before 2008 report the refactoring as unavailable.
            if (SolriNex.VSSettings.VersionLessThan(VisualStudioVersion.VS2008))
                return false;
            Variable activeVar = GetActiveVariable(ea.Element);
            if (activeVar == null)
                return false;
            if (!IsValidSelection(activeVar, ea.SelectionExists, ea.SelectionRange, ea.Caret))
                return false;
            // The final decision is handed to the content-availability service for this provider.
            return SolriNex.Content.IsAvailable(rpConvertToInitilizer, activeVar);
        }

        /// <summary>
        /// Several assignments in one With block map to the same block range, so duplicates are
        /// skipped; otherwise that block would be deleted twice and the second deletion would
        /// remove unrelated text.
        /// </summary>
        private void AddInitializerSourceRange(SourceRangeCollection ranges, SourceRange range)
        {
            if (ranges == null)
                return;
            if (!ranges.Contains(range))
                ranges.Add(range);
        }

        private void AddInitializersToExpression(ObjectInitializerExpression initExp, LanguageElementCollection initializers,
                   out CommentCollection comments)
        {
            // Created before the null checks, so callers always get a non-null collection, even on
            // early return.
            comments = new CommentCollection();
            if (initExp == null || initializers == null)
                return;
            foreach (LanguageElement option in initializers)
            {
                Assignment assignment = option as Assignment;
                if (assignment != null)
                {
                    IWithSource leftSideWithSource = assignment.LeftSide as IWithSource;
                    // The bare c = new C() assignment that CollectInitializers accepts has a left
                    // side with a null Source, so it is skipped here; its creation expression is
                    // used by GetVariableWithInitializers instead of becoming a member
                    // initializer.
                    if (leftSideWithSource == null || leftSideWithSource.Source != null)
                    {
                        MemberInitializerExpression memberInitializer = ConvertToMemberInitializer(assignment);
                        if (memberInitializer != null)
                        {
                            AttachCommentsIfPossible(assignment, memberInitializer, comments);
                            // A member already named in the existing initializer gets the new
                            // value in place, e.g. new C { Age = 1 } followed by c.Age = 2 yields
                            // Age = 2; otherwise the initializer is appended.
                            if (!ConvertExistingInitializer(initExp, memberInitializer))
                                initExp.Initializers.Add(memberInitializer);
                        }
                    }
                }
            }
        }
  
        /// <summary>
        /// Comments are cloned so the copies survive the deletion of the original statement. Where
        /// the language has multi-line comments, each clone becomes a multi-line comment attached
        /// to the member initializer, so it stays inline; otherwise it goes into the list that
        /// GetElementCode writes before the new statement.
        /// </summary>
        private void AttachCommentsIfPossible(Assignment assignment, MemberInitializerExpression memberInitializer, 
                                               CommentCollection comments)
        {
            if (assignment == null || memberInitializer == null)
                return;
            if (assignment.CommentCount > 0)
            {
                foreach (Comment comment in assignment.Comments)
                {
                    Comment clonedComment = comment.Clone() as Comment;
                    if (SolriNex.Language.SupportsMultiLineComments())
                    {
                        clonedComment.CommentType = CommentType.MultiLine;
                        clonedComment.IsDetailNode = true;
                        clonedComment.SetTarget(memberInitializer);
                        memberInitializer.AddCommentNode(clonedComment);
                    }
                    else
                        comments.Add(clonedComment);
                }
            }
        }

        /// <summary>
        /// Gathers the assignments to put into the initializer, stopping at the first sibling that
        /// is neither a valid assignment nor a With block on the variable. methodCalls stays null
        /// unless a With block is found that will be removed whole.
        /// </summary>
        private LanguageElementCollection CollectInitializers(Variable activeVar, out LanguageElementCollection methodCalls)
        {
            methodCalls = null;
            LanguageElementCollection result = new LanguageElementCollection();
            if (activeVar == null)
                return result;
            LanguageElement nextCodeSibling = activeVar.NextCodeSibling;
            // A variable declared in a using statement's header has no code sibling of its own, so
            // the walk starts at the first node of the using body.
            if ((activeVar.Parent is UsingStatement) && activeVar.IsDetailNode && activeVar.Parent.NodeCount > 0)
                nextCodeSibling = (LanguageElement)activeVar.Parent.Nodes[0];
            while (nextCodeSibling != null)
            {
                if (IsValidAssignmentInitializer(nextCodeSibling, activeVar))
                {
                    result.Add(nextCodeSibling);
                    nextCodeSibling = nextCodeSibling.NextCodeSibling;
                }
                else if (IsValidWithStatementInitializer(nextCodeSibling, activeVar))
                {
                    // The method calls of every With block in the run that is removed whole are
                    // gathered together; a block that is kept keeps its own calls.
                    LanguageElementCollection withMethodCalls;
                    LanguageElementCollection withInitializers = GetWithStatementInitializers(nextCodeSibling, out withMethodCalls);
                    result.AddRange(withInitializers);
                    if (withInitializers.Count > 0 && WithStatementContainsOnlyInitializers((With)nextCodeSibling))
                    {
                        if (methodCalls == null)
                            methodCalls = withMethodCalls;
                        else
                            methodCalls.AddRange(withMethodCalls);
                    }
                    nextCodeSibling = nextCodeSibling.NextCodeSibling;
                }
                else
                    break;
            }
            return result;
        }

        /// <summary>
        /// Matches by member name and replaces only the first match, at the same index, so the
        /// order of the existing initializer is kept. The matching entry is cloned and changed, not
        /// edited in place.
        /// </summary>
        private bool ConvertExistingInitializer(ObjectInitializerExpression initExp, 
                                                MemberInitializerExpression memberInitializer)
        {
            if (initExp == null || memberInitializer == null)
                return false;
            for (int i = 0; i < initExp.Initializers.Count; i++)
            {
                MemberInitializerExpression option = initExp.Initializers[i] as MemberInitializerExpression;
                if (option != null && option.Name == memberInitializer.Name)
                {
                    option = (MemberInitializerExpression)option.Clone();
                    option.Value = memberInitializer.Value;
                    initExp.Initializers[i] = option;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Builds Name = value from the assignment, taking the left side's own name (Age from
        /// customer.Age) and a clone of the right side, so the new tree shares no nodes with the
        /// code about to be deleted.
        /// </summary>
        private MemberInitializerExpression ConvertToMemberInitializer(Assignment assignment)
        {
            if (assignment == null)
                return null;
            if (assignment.LeftSide == null)
                return null;
            if (assignment.Expression == null)
                return null;
            MemberInitializerExpression result = new MemberInitializerExpression();
            result.Name = assignment.LeftSide.Name;
            result.Value = (Expression)assignment.Expression.Clone();
            return result;
        }

        /// <summary>
        /// Renders the new declaration, then appends the method calls taken from fully removed With
        /// blocks, then puts any comments that could not be attached inline before it.
        /// </summary>
        private string GetElementCode(LanguageElement element, LanguageElementCollection methodCalls, 
                                      CommentCollection comments)
        {
            string newCode = SolriNex.Language.GenerateElement(element);
            if (methodCalls != null)
            {
                string elementName = element.Name;
                // The name carries the caret marker added in GetVariableWithInitializers, so tags
                // are stripped before it is used as a call prefix.
                SolriNex.StrUtil.RemoveTagsForPreview(ref elementName);
                foreach (LanguageElement option in methodCalls)
                {
                    MethodCall clonedMethodCall = option.Clone() as MethodCall;
                    MethodReferenceExpression methodReference = clonedMethodCall.Qualifier as MethodReferenceExpression;
                    string methodCallCode = SolriNex.Language.GenerateElement(clonedMethodCall);
                    // A call written inside the With block as .Show() has a member-access
                    // qualifier, so it becomes c.Show() once the block is gone.
                    if (HasMemberAccessExpressionQualifier(methodReference))
                        methodCallCode = elementName + methodCallCode;
                    newCode += methodCallCode;
                }
            }
            // preserve comments by placing them before the new statement
            if (comments != null && comments.Count > 0)
            {
                string commentCode = string.Empty;
                foreach (Comment comment in comments)
                    commentCode += SolriNex.Language.GenerateElement(comment);
                newCode = commentCode + newCode;
            }
            // The trailing line break is dropped so the inserted text doesn't add an extra line
            // after the declaration.
            return SolriNex.StrUtil.RemoveLastLineTerminator(newCode);
        }

        /// <summary>
        /// With isPreview set, it returns the plain statement ranges to strike through; otherwise
        /// it returns the full block cut ranges used for deletion. Each item is treated as an
        /// Assignment, which is all CollectInitializers adds.
        /// </summary>
        private SourceRangeCollection GetInitializersRanges(LanguageElementCollection initializers, bool isPreview)
        {
            SourceRangeCollection ranges = new SourceRangeCollection();
            if (initializers == null)
                return ranges;
            foreach (LanguageElement option in initializers)
            {
                Assignment assignment = option as Assignment;
                LanguageElement parent = assignment.Parent;
                // An assignment in a With block holding only initializers and calls stands for the
                // whole block; in any other With block only the assignment itself is removed and
                // the rest of the block stays.
                if (!(parent is With))
                    AddInitializerSourceRange(ranges, isPreview ? assignment.Range : assignment.GetFullBlockCutRange());
                else if (WithStatementContainsOnlyInitializers((With)parent))
                    AddInitializerSourceRange(ranges, isPreview ? parent.Range : parent.GetFullBlockCutRange());
                else
                    AddInitializerSourceRange(ranges, isPreview ? assignment.Range : assignment.GetFullBlockCutRange());
            }
            return ranges;
        }
 
        /// <summary>
        /// Builds the replacement declaration without touching the source tree. An initialized
        /// variable is cloned with its creation expression; an uninitialized one becomes a new
        /// initialized variable with the same name and type, taking its creation expression from a
        /// directly following x = new T(...) assignment.
        /// </summary>
        private Variable GetVariableWithInitializers(Variable activeVar, LanguageElementCollection initializers, 
                                                     out CommentCollection comments)
        {
            comments = null;
            if (activeVar == null || initializers == null)
                return null;
            ObjectCreationExpression oce = null;
            InitializedVariable iv;
            if (activeVar is InitializedVariable)
            {
                iv = (InitializedVariable)activeVar.Clone();
                // If the existing initializer is not an object creation, the cast gives null and
                // the fallback below makes a fresh one.
                oce = ((InitializedVariable)activeVar).Expression.Clone() as ObjectCreationExpression;
            }
            else
            {
                iv = new InitializedVariable(activeVar.Name);
                iv.MemberTypeReference = activeVar.MemberTypeReference;
                Assignment nextCodeSibling = activeVar.NextCodeSibling as Assignment;
                if (nextCodeSibling != null && nextCodeSibling.LeftSide.Name == activeVar.Name)
                    if (nextCodeSibling.Expression is ObjectCreationExpression)
                        oce = nextCodeSibling.Expression.Clone() as ObjectCreationExpression;
            }
            // Falls back to new T() built from the declared type.
            if (oce == null)
                oce = new ObjectCreationExpression(activeVar.MemberTypeReference);
            ObjectInitializerExpression initExp = oce.ObjectInitializer;
            // An initializer already on the creation expression is reused, so its members are kept
            // and merged with the collected ones.
            if (initExp == null)
                initExp = new ObjectInitializerExpression();
            AddInitializersToExpression(initExp, initializers, out comments);
            // The caret command is put before the name so that, after insertion, the caret lands
            // on the variable; the preview strips it again.
            iv.Name = TextCommands.Caret + iv.Name;
            oce.ObjectInitializer = initExp;
            iv.Expression = oce;
            return iv;
        }

        /// <summary>
        /// Inside a With block, assignments like .Age = 5, whose left side has a member-access
        /// qualifier, are initializers, and method calls are collected separately; other nodes are
        /// ignored. methodCalls is never null.
        /// </summary>
        private LanguageElementCollection GetWithStatementInitializers(LanguageElement nextCodeSibling, out LanguageElementCollection methodCalls)
        {
            methodCalls = new LanguageElementCollection();
            LanguageElementCollection result = new LanguageElementCollection();
            if (nextCodeSibling == null)
                return result;
            With withStmt = nextCodeSibling as With;
            if (withStmt == null)
                return result;
            for (int i = 0; i < withStmt.NodeCount; i++)
            {
                LanguageElement node = withStmt.Nodes[i] as LanguageElement;
                if (node is Assignment)
                {
                    Assignment assignment = node as Assignment;
                    IHasQualifier hasQualifier = assignment.LeftSide as IHasQualifier;
                    if (hasQualifier != null && hasQualifier.Qualifier is MemberAccessExpression)
                        result.Add(assignment);
                }
                else if (node is MethodCall)
                    methodCalls.Add(node);
            }
            return result;
        }

        /// <summary>
        /// Walks the qualifier chain outward and returns true if any link is a member access, e.g.
        /// the leading dot in .Items.Add(x) inside a With block.
        /// </summary>
        private bool HasMemberAccessExpressionQualifier(MethodReferenceExpression methodReference)
        {
            if (methodReference == null)
                return false;
            IHasQualifier option = methodReference;
            while (option != null)
            {
                if (option.Qualifier is MemberAccessExpression)
                    return true;
                option = option.Qualifier as IHasQualifier;
            }
            return false;
        }

        private bool IsValidAssignmentInitializer(LanguageElement nextCodeSibling, Variable activeVar)
        {
            if (nextCodeSibling == null || activeVar == null)
                return false;
            Assignment assignment = nextCodeSibling as Assignment;
            if (assignment == null)
                return false;
            // Only plain = qualifies; compound forms such as += would change meaning inside an
            // initializer.
            if (assignment.AssignmentOperator != AssignmentOperatorType.Assignment)
                return false;
            IHasQualifier leftSide = assignment.LeftSide as IHasQualifier;
            if (leftSide == null)
                return false;
            string activeVarName = activeVar.Name;
            if (leftSide.Qualifier != null && leftSide.Qualifier.Name == activeVarName  // e.g, customer.Age, activeVarName == "customer"
                           && ((IHasQualifier)leftSide.Qualifier).Qualifier == null)    // Avoid 'this.Customer.Age'
                return true;   
            // An uninitialized declaration also accepts the bare c = new C(...) assignment that
            // supplies its creation expression.
            if (!(activeVar is InitializedVariable))
                if (leftSide.Source == null && assignment.LeftSide.Name == activeVarName && assignment.Expression is ObjectCreationExpression)
                    return true;
            return false;
        }

        /// <summary>
        /// Accepts a With block only when its expression has the variable's name, e.g. With c for
        /// variable c.
        /// </summary>
        private bool IsValidWithStatementInitializer(LanguageElement nextCodeSibling, Variable activeVar)
        {
            if (nextCodeSibling == null || activeVar == null)
                return false;
            With withStmt = nextCodeSibling as With;
            if (withStmt == null)
                return false;
            Expression expression = withStmt.Expression;
            if (expression == null)
                return false;
            if (expression.Name != activeVar.Name)
                return false;
            return true;
        }

        /// <summary>
        /// Ranges are deleted last to first, so deleting one doesn't shift the positions of the
        /// ones before it. The declaration comes before its initializers in the text, so deleting
        /// it after them leaves its saved range valid.
        /// </summary>
        private void RemoveVariableAndInitializers(TextDocument document, Variable activeVar, SourceRangeCollection initializersRanges)
        {
            if (document == null || activeVar == null || initializersRanges == null)
                return;
            SourceRange activeVarRange = activeVar.Range.Clone();
            for (int i = initializersRanges.Count - 1; i >= 0; i--)
                document.DeleteText(initializersRanges[i]);
            document.DeleteText(activeVarRange);
        }

        /// <summary>
        /// True when every node is either a method call or an assignment whose left side is not
        /// qualified by something other than a member access; any other node makes it false, and an
        /// empty block returns true.
        /// </summary>
        private bool WithStatementContainsOnlyInitializers(With withStatement)
        {
            if (withStatement == null)
                return false;
            for (int i = 0; i < withStatement.NodeCount; i++)
            {
                Assignment assignment = withStatement.Nodes[i] as Assignment;
                if (assignment != null)
                {
                    IHasQualifier hasQualifier = assignment.LeftSide as IHasQualifier;
                    if (hasQualifier != null && !(hasQualifier.Qualifier is MemberAccessExpression))
                        return false;
                }
                else if (!(withStatement.Nodes[i] is MethodCall))
                    return false;
            }
            return true;
        }

        private void ConvertToInitializer(TextDocument document, Variable activeVar,
           LanguageElementCollection initializers, LanguageElementCollection methodCalls)
        {
            if (document == null || activeVar == null || initializers == null)
                return;
            CommentCollection comments;
            // Taken before any edit; deletion starts at this point, so it still marks where the
            // declaration began.
            SourcePoint insertPoint = activeVar.Range.Start;
            // Ranges and new code are computed from the unchanged tree before any text is deleted,
            // since deleting first would leave the tree's ranges out of step with the document.
            SourceRangeCollection initializersRanges = GetInitializersRanges(initializers, false);
            Variable createdWithInitializers = GetVariableWithInitializers(activeVar, initializers, out comments);
            string newCode = GetElementCode(createdWithInitializers, methodCalls, comments);
            RemoveVariableAndInitializers(document, activeVar, initializersRanges);
            SolriNex.TextExpansions.Insert(document, insertPoint, newCode, false, true);
        }

        /// <summary>
        /// Logs and stops on a missing document or variable; otherwise collects the initializers
        /// and runs the conversion.
        /// </summary>
        private void ApplyRefactoring(TextDocument document, Variable activeVar)
        {
            if (document == null)
            {
                Log.SendErrorWithStackTrace("Active TextDocument is null.");
                return;
            }
            if (activeVar == null)
            {
                Log.SendErrorWithStackTrace("Active Variable is null.");
                return;
            }
            LanguageElementCollection methodCalls;
            LanguageElementCollection initializers = CollectInitializers(activeVar, out methodCalls);
            if (initializers == null)
            {
                Log.SendErrorWithStackTrace("Can't find type initalizers.");
                return;
            }
            ConvertToInitializer(document, activeVar, initializers, methodCalls);
        }
        #endregion

        #region Events
        private void rpConvertToInitilizer_LanguageSupported(LanguageSupportedEventArgs ea)
        {
            // Only Basic and CSharp are handled; Basic is the language whose With blocks the
            // collection code looks for.
            ea.Handled = (ea.LanguageID == "Basic" || ea.LanguageID == "CSharp");
        }
        private void rpConvertToInitilizer_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea)
        {
            ea.Available = IsAvailable(ea);
        }
        private void rpConvertToInitilizer_Apply(object sender, ApplyContentEventArgs ea)
        {
            Variable activeVar = GetActiveVariable(ea.Element);
            ApplyRefactoring(ea.TextDocument, activeVar);
        }

        private void CreatePreviewWindow(PrepareContentPreviewEventArgs ea, SourcePoint varStartPoint, string newCode)
        {
            if (ea == null || string.IsNullOrEmpty(newCode))
                return;
            // The caret marker is a text command for insertion, not code, so it is removed before
            // display.
            newCode = newCode.Replace(TextCommands.Caret, string.Empty);
            _PreviewWindow = new DevExpress.SolriNex.UserControls.CodePreviewWindow(ea.TextView, varStartPoint);
            _PreviewWindow.AddCode(newCode);
            _PreviewWindow.ShowPreview();
        }


        /// <summary>
        /// Builds the same code Apply would insert, but keeps the plain statement ranges plus the
        /// declaration's range, so everything that would be removed is struck out.
        /// </summary>
        private void rpConvertToInitilizer_PreparePreview(object sender, PrepareContentPreviewEventArgs ea)
        {
            Variable activeVar = GetActiveVariable(ea.Element);
            if (activeVar == null)
                return;
            CommentCollection comments;
            LanguageElementCollection methodCalls;
            LanguageElementCollection initializersCollection = CollectInitializers(activeVar, out methodCalls);
            Variable createdWithInitializers = GetVariableWithInitializers(activeVar, initializersCollection, out comments);
            string newCode = GetElementCode(createdWithInitializers, methodCalls, comments);
            _PreviewRanges = GetInitializersRanges(initializersCollection, true);
            _PreviewRanges.Add(activeVar.Range.Clone());
            // Subscribes only once, however many times the preview is prepared before it is
            // hidden.
            if (!_HandlingEditorForegroundPaint)
            {
                _HandlingEditorForegroundPaint = true;
                EventNexus.EditorPaintForeground += new EditorPaintEventHandler(EventNexus_EditorPaintForeground);
            }
            InvalidatePreviews(ea);
            CreatePreviewWindow(ea, activeVar.Range.Start, newCode);
        }

        private void rpConvertToInitilizer_HidePreview(object sender, HideContentPreviewEventArgs ea)
        {
            if (_PreviewWindow != null)
            {
                _PreviewWindow.HidePreview();
                _PreviewWindow = null;
            }
            if (_HandlingEditorForegroundPaint)
            {
                _HandlingEditorForegroundPaint = false;
                EventNexus.EditorPaintForeground -= new EditorPaintEventHandler(EventNexus_EditorPaintForeground);
            }
            // Must run before the ranges are cleared, because InvalidatePreviews does nothing when
            // _PreviewRanges is null; this repaints the struck areas without the strike-through.
            InvalidatePreviews(ea);
            _PreviewRanges = null;
        }
        private void InvalidatePreviews(RefactoringPreviewEventArgs ea)
        {
            if (_PreviewRanges == null)
                return;
            // Each rectangle grows by two space widths left and right and one line height above
            // and below, e.g. a space width of 7 adds 14 pixels on each side, so painting at the
            // text edges is also redrawn.
            int inflateWidth = ea.TextView.SpaceWidth * 2;
            int inflateHeight = ea.TextView.LineHeight;
            foreach (SourceRange range in this._PreviewRanges)
            {
                Rectangle rect = ea.TextView.GetRectangleFromRange(range);
                rect.Inflate(inflateWidth, inflateHeight);
                ea.TextView.Invalidate(rect);
            }
        }
        /// <summary>
        /// Draws a strike-through over each stored range, using a new painter for each one and
        /// disposing it afterwards.
        /// </summary>
        private void EventNexus_EditorPaintForeground(EditorPaintEventArgs ea)
        {
            if (_PreviewRanges == null)
                return;
            foreach (SourceRange range in _PreviewRanges)
            {
                using (StrikeThrough painter = new StrikeThrough())
                {
                    painter.TextView = ea.TextView;
                    painter.FillColor = RefactorColors.StrikeThrough;
                    painter.Range = range;
                    painter.Paint(ea.Graphics);
                }
            }
        }
        #endregion

        #region UI
        public ConvertToInitializerPlugIn()
        {
            // Must run first, because LoadUserInterfaceText sets properties on the provider
            // created here, replacing the designer's display text.
            InitializeComponent();
            LoadUserInterfaceText();
        }

        public void LoadUserInterfaceText()
        {
            rpConvertToInitilizer.DisplayName = UI.ConvertToInitializer.Name;
            rpConvertToInitilizer.Description = UI.ConvertToInitializer.Description;
            rpConvertToInitilizer.ActionHintText = UI.ConvertToInitializer.ActionHintText;
            rpConvertToInitilizer.CodeIssueMessage = "Initializer can be used";
        }        
        #endregion
    }
}
