/*
 * Moves a local variable's declaration down so it sits just before the statement where the
 * variable is first needed. The designer code wires four RefactoringProvider events.
 * CheckAvailability runs a chain of guards on caret, selection, enclosing statements and reference
 * positions. Apply opens one undo unit, removes the old declaration text, inserts rebuilt text
 * before the target statement and moves the caret. The preview pair draws and clears a highlighter
 * and an arrow. Availability, preview and Apply pick the target the same way:
 * NearestElementDetection proposes it and CorrectTargetElement may pull it earlier.
 * _PreDeclarationString and _DeclarationPoint carry state from text preparation to caret placement
 * within one Apply.
 */
using System;
using System.Collections;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.Refactor.Core;
using UI = DevExpress.Refactor.Core.UI;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.Interop.OLE.Helpers;

namespace Refactor_Declarations
{
    public partial class MoveDeclarationNearReferencePlugIn : StandardPlugIn
    {
        /// <summary>
        /// Preview adornments: created by the ShowPreview handler, then hidden and set back to null
        /// by the HidePreview handler.
        /// </summary>
        CurvedCodeArrow _CurvedCodeArrow = null;
        BrushStrokeHighlighter _DeclarationHighlighter = null;

        private System.ComponentModel.IContainer components;
        private DevExpress.Refactor.Core.RefactoringProvider rpMoveDeclaration;
        private DevExpress.SolriNex.PlugInCore.ActionHint actMoveDeclaration;

        /// <summary>
        /// Text on the target's first line in front of its start column, captured by
        /// ProcessDeclarationText and read by SaveDeclarationPoint to decide where the caret lands.
        /// </summary>
        string _PreDeclarationString;
        /// <summary>
        /// Caret destination after insertion; while it is SourcePoint.Empty, ShowActionHint leaves
        /// the caret where it is.
        /// </summary>
        SourcePoint _DeclarationPoint;

        /// <summary>
        /// Cache behind the TextDocument property, filled with the active document on first read.
        /// </summary>
        TextDocument _TextDocument;

        #region PlugIn methods
        public MoveDeclarationNearReferencePlugIn()
        {
            // InitializeComponent must run first because LoadUserInterfaceText writes into the
            // components it creates.
            InitializeComponent();
            LoadUserInterfaceText();
        }
        /// <summary>
        /// Replaces the designer's placeholder strings with the UI resource texts for the provider
        /// and the action hint.
        /// </summary>
        public void LoadUserInterfaceText()
        {
            rpMoveDeclaration.Description = UI.MoveDeclarationNearReference.Description;
            rpMoveDeclaration.DisplayName = UI.MoveDeclarationNearReference.Name;
            rpMoveDeclaration.ActionHintText = UI.MoveDeclarationNearReference.ActionHintText;

            actMoveDeclaration.Feature = SharedText.Refactoring;
            actMoveDeclaration.Text = UI.MoveDeclarationNearReference.ActionHintText;
        }
        public override void InitializePlugIn()
        {
            base.InitializePlugIn();
        }

        public override void FinalizePlugIn()
        {
            base.FinalizePlugIn();
        }
        #endregion
        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.rpMoveDeclaration = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
            this.actMoveDeclaration = new DevExpress.SolriNex.PlugInCore.ActionHint(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.rpMoveDeclaration)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.actMoveDeclaration)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // rpMoveDeclaration
            // 
            this.rpMoveDeclaration.Description = "$Moves the declaration statement for a local variable near the first reference " +
    "of that variable.";
            this.rpMoveDeclaration.ProviderName = "Move Declaration Near Reference";
            this.rpMoveDeclaration.Register = true;
            this.rpMoveDeclaration.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpMoveDeclarationNearReference_Execute);
            this.rpMoveDeclaration.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpMoveDeclarationNearReference_CheckAvailability);
            this.rpMoveDeclaration.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpMoveDeclarationNearReference_ShowPreview);
            this.rpMoveDeclaration.HidePreview += new DevExpress.Refactor.Core.HideRefactoringPreviewEventHandler(this.rpMoveDeclarationNearReference_HidePreview);
            // 
            // actMoveDeclaration
            // 
            this.actMoveDeclaration.Color = System.Drawing.Color.Red;
            this.actMoveDeclaration.Feature = null;
            this.actMoveDeclaration.OptionsPath = null;
            this.actMoveDeclaration.ResetDisplayCountOnStartup = false;
            this.actMoveDeclaration.Text = "$Move Declaration";

            ((System.ComponentModel.ISupportInitialize)(this.rpMoveDeclaration)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.actMoveDeclaration)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
        }
        #endregion

        /// <summary>
        /// Passes only when the caret is inside the variable's name or exactly at the start of its
        /// declaration. The code relies on the element being a BaseVariable so that NameRange can
        /// be read.
        /// </summary>
        private bool CheckCaretPosition(RefactoringContext context, LanguageElement active)
        {
            if (context == null || context.Caret == null || active == null)
                return false;

            LanguageElement le = active;
            SourceRange range = le.Range;
            SourcePoint caretPosition = context.Caret.SourcePoint;

            SourceRange varNameRange = (le as BaseVariable).NameRange;
            if (varNameRange.Contains(caretPosition) || caretPosition == range.Start)
                return true;

            return false;
        }
        private bool CheckFirstReference(LanguageElement active, ArrayList references)
        {
            if (active == null || references == null || references.Count == 0)
                return false;

            LanguageElement first = references[0] as LanguageElement;
            if (first == null)
                return false;

            int firstLine = first.StartLine;
            int lastLine = active.EndLine;
            if (firstLine == lastLine || (firstLine - 1) == lastLine)
                return false;

            return true;
        }
        /// <summary>
        /// Rejects selections that extend past the declaration's range.
        /// </summary>
        private bool CheckContextSelection(RefactoringContext context, LanguageElement active)
        {
            if (context == null || active == null)
                return false;

            LanguageElement activeVariable = active;
            TextViewSelection selRange = context.Selection;
            if (!activeVariable.Range.Contains(selRange.Range))
                return false;

            return true;
        }
        /// <summary>
        /// For an initialized variable, the declaration must not move past a statement that changes
        /// a variable its initializer reads. The target is pulled back to the earliest such
        /// statement. Example: for `int a = b; … b = 5; … Use(a);`, the target moves from `Use(a)`
        /// up to `b = 5;`. Plain declarations leave the target unchanged.
        /// </summary>
        private void CorrectTargetElement(LanguageElement active, ref LanguageElement target)
        {
            if (active == null)
                return;
            if (!(active is InitializedVariable))
                return;

            ArrayList refVariables = NearestElementDetection.GetExpressionReferences((active as InitializedVariable).Expression);
            if (refVariables == null || refVariables.Count == 0)
                return;

            // Iterates backwards so RemoveAt does not shift entries that have not been visited
            // yet. Variables declared in a loop header are dropped from the check.
            for (int i = refVariables.Count - 1; i >= 0; i--)
            {
                LanguageElement le = refVariables[i] as LanguageElement;
                if (le != null)
                {
                    LanguageElement declarationElem = SolriNex.Refactoring.FindLocalDeclaration(le);
                    if (declarationElem != null && declarationElem.IsDetailNode && declarationElem.Parent.IsLoop)
                        refVariables.RemoveAt(i);
                }
            }
            if (refVariables.Count == 0)
                return;

            ArrayList nodesBetween = NearestElementDetection.GetNodesBetweenTarget(active.GetParentMethodOrAccessor(), active, target);
            if (nodesBetween == null)
                return;
            // Adds the statement that contains the target so that it is checked as well.
            nodesBetween.Add(target.GetParentParentingStatement());

            for (int i = 0; i < refVariables.Count; i++)
            {
                LanguageElement refElem = refVariables[i] as LanguageElement;
                // Only references passed with a direction modifier (ref or out) go through this
                // name-use check.
                if (refElem != null && refElem.Parent is ArgumentDirectionExpression)
                {
                    for (int j = 0; j < nodesBetween.Count; j++)
                    {
                        LanguageElement refBetween = nodesBetween[j] as LanguageElement;
                        if (refBetween != null)
                        {
                            ArrayList list = new ArrayList();
                            list.Add(refBetween);
                            // The start-position comparison lets the target only move earlier,
                            // never later.
                            if (NearestElementDetection.AnalyzeElementReferenceUse(list, refElem.Name) &&
                                target.Range.Start > refBetween.Range.Start)
                                target = refBetween;
                        }
                    }
                }
            }

            for (int i = 0; i < nodesBetween.Count; i++)
            {
                LanguageElement node = nodesBetween[i] as LanguageElement;
                if (node != null)
                {
                    ArrayList list = new ArrayList();
                    list.Add(node);
                    if (NearestElementDetection.AnalyzeElementReferencesAssign(list, refVariables) && target.Range.Start > node.Range.Start)
                        target = node;

                    // Repeats the assignment check on the node's direct children, so an assignment
                    // nested one level inside a compound statement also counts.
                    ArrayList details = new ArrayList();
                    details.AddRange(node.Nodes);
                    if (NearestElementDetection.AnalyzeElementReferencesAssign(details, refVariables) && target.Range.Start > node.Range.Start)
                        target = node;
                }
            }
        }
        private bool IsAlreadyNearReference(LanguageElement active, ArrayList references)
        {
            if (active == null || references == null || references.Count == 0)
                return false;

            SourceRange activeRange = GetDeclarationRange(active);
            LanguageElement target = NearestElementDetection.GetTargetElement(active, references);

            CorrectTargetElement(active, ref target);

            SourceRange targetParentRange = GetParentRange(target);

            if (target == null || targetParentRange == SourceRange.Empty)
                return false;

            if (targetParentRange.Start.Line < activeRange.Start.Line)
                return true;

            if (activeRange.Start.Line != (targetParentRange.Start.Line - 1))
                return false;

            return true;
        }
        /// <summary>
        /// Rejects variables declared in the header of a using, catch or fixed statement, and any
        /// variable nested anywhere inside a for, foreach, while or do loop.
        /// </summary>
        private bool CheckElementParents(LanguageElement active)
        {
            if (active == null)
                return false;

            LanguageElement parent = active.Parent;
            if (parent is UsingStatement || parent is Catch || parent is Fixed)
            {
                if (parent.HasInDetails(active))
                    return false;
            }
            if (active.GetParent(LanguageElementType.For, LanguageElementType.ForEach, LanguageElementType.While, LanguageElementType.Do) != null)
                return false;

            return true;
        }
        /// <summary>
        /// True for variables declared in the header of a for or foreach loop.
        /// </summary>
        private bool IsParentForLoop(LanguageElement active)
        {
            if (active == null)
                return false;

            LanguageElement parent = active.Parent;
            if (parent is For || parent is ForEach)
            {
                if (parent.HasInDetails(active))
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Runs the cheap element and caret guards first; the reference search and target
        /// computation run only after those pass.
        /// </summary>
        private bool CheckAvailability(RefactoringContext context)
        {
            if (context == null)
                return false;

            LanguageElement active = GetActiveVariable(context.CodeActive);
            if (active == null)
                return false;
            // Only locals inside a method, property or event body qualify.
            if (!active.InsideMethod && !active.InsideProperty && !active.InsideEvent)
                return false;

            if (!CheckCaretPosition(context, active))
                return false;
            if (!CheckContextSelection(context, active))
                return false;
            if (IsParentForLoop(active))
                return false;
            if (!CheckElementParents(active))
                return false;

            ArrayList references = GetAllReferences(active);
            if (!CheckFirstReference(active, references))
                return false;
            if (IsAlreadyNearReference(active, references))
                return false;

            return true;
        }
        /// <summary>
        /// Searches the enclosing method or accessor. A null element yields an empty list, which
        /// CheckFirstReference rejects.
        /// </summary>
        private ArrayList GetAllReferences(LanguageElement active)
        {
            if (active == null)
                return new ArrayList();

            LanguageElement parentPM = active.GetParentMethodOrAccessor();
            return SolriNex.Refactoring.FindAllLocalReferences(parentPM, active);
        }
        private SourceRange GetParentRange(LanguageElement parent)
        {
            if (parent == null)
                return SourceRange.Empty;

            return parent.Range;
        }
        /// <summary>
        /// Copies the initializer's source text as-is into a SnippetExpression. A variable without
        /// an initializer yields an empty snippet.
        /// </summary>
        private Expression GetVariableExpression(InitializedVariable active)
        {
            Expression varExp = new SnippetExpression(string.Empty);
            if (active == null)
                return varExp;

            Expression exp = active.Expression;
            if (exp != null)
            {
                string expText = SolriNex.Documents.ActiveTextDocument.GetText(exp.Range);
                varExp = new SnippetExpression(expText);
            }

            return varExp;
        }
        /// <summary>
        /// Rebuilds a standalone declaration through the active language's element builder, for
        /// variables taken out of a list like `int a = 1, b;`. The trailing line terminator is
        /// stripped because ReformatDeclaration appends its own.
        /// </summary>
        private string GenerateDeclaration(Variable active)
        {
            if (active == null)
                return string.Empty;

            ElementBuilder eb = SolriNex.Language.GetActiveElementBuilder();
            LanguageElement builtElement = null;
            if (active is InitializedVariable)
            {
                Expression initializedValue = GetVariableExpression(active as InitializedVariable);
                builtElement = eb.BuildInitializedVariable(active.MemberTypeReference, active.Name, initializedValue);
            }
            else
                builtElement = eb.BuildVariable(active.MemberTypeReference, active.Name);

            string declaration = SolriNex.Language.GenerateElement(builtElement);
            declaration = SolriNex.StrUtil.RemoveLastLineTerminator(declaration);

            return declaration;
        }
        private bool IsInDeclarationList(LanguageElement active)
        {
            if (active == null)
                return false;

            return (active is Variable && (active as Variable).IsInDeclarationList);
        }
        /// <summary>
        /// Variables in a declaration list need a rebuilt statement; any other declaration is taken
        /// verbatim from its source range.
        /// </summary>
        private string GetDeclarationText(LanguageElement active)
        {
            if (active == null)
                return string.Empty;

            if (IsInDeclarationList(active))
                return GenerateDeclaration(active as Variable);
            else
                return SolriNex.Documents.ActiveTextDocument.GetText(active.Range);
        }
        private SourceRange GetDeclarationRange(LanguageElement active)
        {
            if (active == null)
                return SourceRange.Empty;

            return active.Range;
        }
        /// <summary>
        /// Reads from column 1 up to the target's start column. Example: a target at offset 9 after
        /// eight spaces yields those eight spaces. An empty range returns null.
        /// </summary>
        private string GetPreParentString(SourceRange range)
        {
            if (range == SourceRange.Empty)
                return null;
            else
                return SolriNex.Documents.ActiveTextDocument.GetText(range.Start.Line, 1, range.Start.Line, range.Start.Offset);
        }
        /// <summary>
        /// When code precedes the target on its line, a leading line break puts the declaration on
        /// a line of its own. The trailing CRLF always leaves the target on the following line. An
        /// empty declaration yields an empty string.
        /// </summary>
        private string ReformatDeclaration(string declaration, string preString)
        {
            string formatedDeclaration = string.Empty;
            if (declaration == string.Empty)
                return formatedDeclaration;

            if (preString.Trim().Length != 0)
                formatedDeclaration += "\r\n";

            formatedDeclaration += declaration + "\r\n";

            return formatedDeclaration;
        }
        /// <summary>
        /// Stores the prefix in _PreDeclarationString as a side effect, so it must run before
        /// InsertNewDeclaration calls SaveDeclarationPoint.
        /// </summary>
        private string ProcessDeclarationText(SourceRange range, string declaration)
        {
            if (range == SourceRange.Empty || declaration == null || declaration.Length == 0)
                return null;

            string preString = GetPreParentString(range);
            _PreDeclarationString = preString;
            return ReformatDeclaration(declaration, preString);
        }
        /// <summary>
        /// A variable in a list is removed through ElementDeletion, which leaves its siblings in
        /// place. Otherwise the deletion runs up to the next sibling's start, so the whitespace
        /// between them goes too; with no such point, only the declaration range is cleared.
        /// </summary>
        private void RemoveOldDeclaration(LanguageElement active, SourcePoint nextSiblingStart)
        {
            if (active == null)
                return;

            if (IsInDeclarationList(active))
            {
                ElementDeletion.RemoveVariableFromMultipleDeclaration(active as Variable);
                return;
            }

            SourceRange ToReplace = active.Range;
            if (!nextSiblingStart.IsEmpty)
                ToReplace = new SourceRange(active.Range.Start, nextSiblingStart);

            SolriNex.Documents.ActiveTextDocument.SetText(ToReplace, string.Empty);
        }
        /// <summary>
        /// A whitespace-only prefix places the caret on the insertion line just after the
        /// indentation: eight spaces gives column 9. A prefix with code means a line break was
        /// prepended, so the caret goes to the next line at the prefix's indentation: "    x "
        /// gives line + 1, column 5.
        /// </summary>
        private void SaveDeclarationPoint(SourceRange declarationRange)
        {
            if (declarationRange == SourceRange.Empty || _PreDeclarationString == null)
                return;

            _DeclarationPoint = declarationRange.Start;
            if (_PreDeclarationString.Trim().Length == 0)
            {
                _DeclarationPoint = new SourcePoint(declarationRange.Start.Line, (1 + _PreDeclarationString.Length));
                return;
            }

            int indentLengthPre = _PreDeclarationString.Length - _PreDeclarationString.TrimStart().Length;
            _DeclarationPoint = new SourcePoint(declarationRange.Start.Line + 1, 1 + indentLengthPre);
        }
        /// <summary>
        /// Used when the target is its block's only child: it inserts the start tag, a line break
        /// and the declaration before the target, then a line break and the end tag after it. An
        /// empty start tag adds no tags or line breaks around the declaration.
        /// </summary>
        private void InsertNewDeclarationWithCurlyBraces(TextDocument document, DelimiterCapableBlock delimiterBlock, string declaration, SourceRange targetRange)
        {
            if (document == null || delimiterBlock == null || declaration == string.Empty || targetRange == SourceRange.Empty)
                return;

            BlockInformationArgs blockArgs = SolriNex.Language.GetBlockNecessityInformation(delimiterBlock);
            if (blockArgs == null)
                return;

            SourcePoint targetStartPoint = targetRange.Start;
            SourcePoint targetEndPoint = targetRange.End;
            // Sets the caret point directly; SaveDeclarationPoint is not used on this path.
            _DeclarationPoint = new SourcePoint(targetStartPoint.Line + 1, targetStartPoint.Offset);

            // Binding lets the end point shift with the text inserted ahead of it by the first
            // InsertText; the clone keeps the original start for formatting.
            targetEndPoint.BindToCode(document);
            SourcePoint targetStartPointClone = targetRange.Start.Clone();

            string startTag = blockArgs.BlockStartTag;
            string endTag = blockArgs.BlockEndTag;

            string insertIntoStartingPoint = string.Format("{0}{1}{2}", startTag,
                startTag == string.Empty ? string.Empty : "\r\n", declaration);
            string insertIntoEndPoint = string.Format("{0}{1}", startTag == string.Empty ? string.Empty : "\r\n", endTag);

            document.InsertText(targetStartPoint, insertIntoStartingPoint);
            SourceRange insertedSourceRange = document.InsertText(targetEndPoint, insertIntoEndPoint);

            targetEndPoint.RemoveBinding();

            // Formats from the original target start through the inserted end tag.
            document.Format(new SourceRange(targetStartPointClone, insertedSourceRange.End));
        }
        /// <summary>
        /// The parent passed in is a clone taken before the old declaration was removed. A
        /// delimiter-capable parent with exactly one node takes the brace path; any other parent
        /// gets a plain insert at the target start.
        /// </summary>
        private void InsertNewDeclaration(LanguageElement targetElement, LanguageElement parent, SourceRange targetRange, string declaration)
        {
            if (targetElement == null || targetRange == SourceRange.Empty || declaration == string.Empty)
                return;

            TextDocument activeDocument = SolriNex.Documents.ActiveTextDocument;
            if (activeDocument == null)
                return;

            DelimiterCapableBlock delimiterBlock = parent as DelimiterCapableBlock;
            if (delimiterBlock != null && delimiterBlock.NodeCount == 1)
            {
                InsertNewDeclarationWithCurlyBraces(activeDocument, delimiterBlock, declaration, targetRange);
                return;
            }

            SourceRange insertedSourceRange = activeDocument.InsertText(targetRange.Start, declaration);

            SaveDeclarationPoint(insertedSourceRange);

            // The format range reaches one line past the insertion so that the target's line is
            // reformatted too.
            activeDocument.Format(new SourceRange(insertedSourceRange.Start, new SourcePoint(insertedSourceRange.End.Line + 1, insertedSourceRange.End.Offset)));
        }
        /// <summary>
        /// Resets the document cache and the caret-placement state.
        /// </summary>
        private void InitializeFields()
        {
            _TextDocument = null;

            _DeclarationPoint = SourcePoint.Empty;
            _PreDeclarationString = string.Empty;
        }
        /// <summary>
        /// The local variable declaration that is or holds the element.
        /// </summary>
        private LanguageElement GetActiveVariable(LanguageElement element)
        {
            if (element == null)
                return null;
            if (element is Variable)
                return element;
            // Otherwise returns the nearest variable-kind ancestor, for example when the caret
            // sits in an initializer expression.
            return element.GetParent(LanguageElementType.Variable, LanguageElementType.InitializedVariable, LanguageElementType.ImplicitVariable);
        }
        /// <summary>
        /// The single-argument overload, unlike the overload with references used by
        /// IsAlreadyNearReference.
        /// </summary>
        private LanguageElement GetTargetElement(LanguageElement element)
        {
            return NearestElementDetection.GetTargetElement(element);
        }

        /// <summary>
        /// Order matters: the target and its range are computed before any edit. The range is bound
        /// so it tracks removal of the text above it. The declaration text and prefix are read from
        /// the unchanged document. The old declaration is removed before the new one is inserted.
        /// </summary>
        private void MoveDeclaration(RefactoringContext context)
        {
            if (context == null)
                return;

            LanguageElement active = GetActiveVariable(context.CodeActive);
            if (active == null)
                return;

            LanguageElement targetElement = GetTargetElement(active);
            if (targetElement == null)
                return;

            CorrectTargetElement(active, ref targetElement);

            SourceRange targetParentRange = GetParentRange(targetElement);
            if (targetParentRange == SourceRange.Empty)
                return;

            // The next sibling's start widens the deletion; a FictiveAspComment sibling is not
            // used.
            SourcePoint nextSiblingStart = SourcePoint.Empty;
            LanguageElement activeNextSibling = active.NextSibling;
            if (!(activeNextSibling is FictiveAspComment))
                nextSiblingStart = activeNextSibling.Range.Start;

            targetParentRange.BindToCode(context.Document);

            string declaration = GetDeclarationText(active);
            declaration = ProcessDeclarationText(targetElement.Range, declaration);

            // Clones keep the parent and target data available after the document is edited.
            LanguageElement parent = (LanguageElement)targetElement.Parent.Clone();
            targetElement = (LanguageElement)targetElement.Clone();

            RemoveOldDeclaration(active, nextSiblingStart);
            InsertNewDeclaration(targetElement, parent, targetParentRange, declaration);

            if (targetParentRange.IsBoundToCode)
                targetParentRange.RemoveBinding();
        }
        private void ShowActionHint()
        {
            if (_DeclarationPoint == SourcePoint.Empty)
                return;

            SolriNex.Caret.MoveTo(_DeclarationPoint);
        }
        /// <summary>
        /// One parent undo unit makes removal and insertion undo together; finally commits it even
        /// if the move throws.
        /// </summary>
        private void ApplyRefactoring(RefactoringContext context)
        {
            IParentUndoUnit undoUnit = SolriNex.UndoStack.OpenParentUnit(UI.MoveDeclarationNearReference.Name, true);
            try
            {
                MoveDeclaration(context);
                ShowActionHint();
            }
            finally
            {
                SolriNex.UndoStack.CommitParentUnit(undoUnit);
            }
        }

        TextDocument TextDocument
        {
            get
            {
                if (_TextDocument == null)
                    _TextDocument = SolriNex.Documents.ActiveTextDocument;

                return _TextDocument;
            }
        }

        #region Refactoring Handlers
        private void rpMoveDeclarationNearReference_CheckAvailability(object sender, CheckAvailabilityEventArgs ea)
        {
            // Availability is left untouched when the check fails.
            RefactoringContext context = new RefactoringContext(ea);
            if (CheckAvailability(context))
                ea.Availability = RefactoringAvailability.Available;
        }
        private void rpMoveDeclarationNearReference_Execute(object sender, ApplyRefactoringEventArgs ea)
        {
            ApplyRefactoring(new RefactoringContext(ea));
        }
        /// <summary>
        /// Clears the previous adornments and recomputes the target as Apply does. It then
        /// highlights the declaration and draws an arrow from it to the target line. It returns
        /// with nothing shown when any step finds no element, range or view.
        /// </summary>
        private void rpMoveDeclarationNearReference_ShowPreview(object sender, PrepareRefactoringPreviewEventArgs ea)
        {
            _CurvedCodeArrow = null;
            _DeclarationHighlighter = null;
            if (ea.CodeActive == null)
                return;

            LanguageElement active = GetActiveVariable(ea.CodeActive);
            if (active == null)
                return;

            LanguageElement targetElement = GetTargetElement(active);
            if (targetElement == null)
                return;

            CorrectTargetElement(active, ref targetElement);

            SourceRange targetParentRange = GetParentRange(targetElement);
            if (targetParentRange == SourceRange.Empty)
                return;

            if (ea.TextView == null)
                return;

            _DeclarationHighlighter = new BrushStrokeHighlighter();
            _DeclarationHighlighter.FillColor = RefactorColors.MoveCode;
            _DeclarationHighlighter.TextView = ea.TextView;
            _DeclarationHighlighter.Range = active.Range;

            _CurvedCodeArrow = new CurvedCodeArrow();
            Point startPoint = ea.TextView.GetPoint(active.Range.Start);
            // Moves the tail down one line height so the arrow starts below the declaration's
            // first line.
            startPoint.Y += ea.TextView.LineHeight;
            _CurvedCodeArrow.OutlineColor = RefactorColors.ArrowOutline;
            _CurvedCodeArrow.FillColor = RefactorColors.ArrowFill;
            _CurvedCodeArrow.Tail = startPoint;
            // The head uses the declaration's column on the target's line.
            _CurvedCodeArrow.Head = ea.TextView.GetPoint(targetElement.Range.Start.Line, active.Range.Start.Offset);
            _CurvedCodeArrow.TextView = ea.TextView;
            _CurvedCodeArrow.Show();
            _DeclarationHighlighter.Show();
        }
        /// <summary>
        /// Hides each adornment that exists and drops the reference, so a second call does nothing.
        /// </summary>
        private void rpMoveDeclarationNearReference_HidePreview(object sender, HideRefactoringPreviewEventArgs ea)
        {
            if (_CurvedCodeArrow != null)
            {
                _CurvedCodeArrow.Hide();
                _CurvedCodeArrow = null;
            }
            if (_DeclarationHighlighter != null)
            {
                _DeclarationHighlighter.Hide();
                _DeclarationHighlighter = null;
            }
        }
        #endregion
    }
}
