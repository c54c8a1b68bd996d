/*
 * Splits a declaration that lists several variables into one declaration per variable, as a
 * refactoring provider whose events run the whole flow. The availability check climbs from the
 * caret's element to a variable, applies a series of rejections, and requires no selection and a
 * caret on the type, the visibility or one of the names. Apply collects the list from its first
 * variable, pairing each variable with any trailing comment, and regenerates every declaration
 * through the active language's element builder. It then replaces the text from the first to the
 * last variable, formats it and moves the caret to the old start. The preview highlights each name
 * and shows an arrow after it, using a paint subscription that is removed again when the preview
 * hides.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;

using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.Refactor.Core;

namespace Refactor_SplitMultivariableDeclaration {
    public partial class SplitMultivariableDeclarationPlugIn : DevExpress.SolriNex.PlugInCore.StandardPlugIn {
        /// <summary>
        /// Registered as the provider name of rpSplitDeclaration in InitializeComponent.
        /// </summary>
        const string STR_RefactoringName = "Split Multi-variable Declaration";

        #region Constructors
        /// <summary>
        /// InitializeComponent must run first, since LoadUserInterfaceText writes to the components
        /// it creates and would otherwise hit null fields.
        /// </summary>
        public SplitMultivariableDeclarationPlugIn() {
            InitializeComponent();
            LoadUserInterfaceText();
        }

        /// <summary>
        /// Replaces the texts set in the designer with those from the UI string class and the
        /// shared Refactoring feature text.
        /// </summary>
        public void LoadUserInterfaceText() {
            rpSplitDeclaration.Description = DevExpress.Refactor.Core.UI.SplitMultivariableDeclaration.Description;
            rpSplitDeclaration.DisplayName = DevExpress.Refactor.Core.UI.SplitMultivariableDeclaration.Name;
            rpSplitDeclaration.ActionHintText = DevExpress.Refactor.Core.UI.SplitMultivariableDeclaration.ActionHintText;

            actSplitDeclaration.Feature = SharedText.Refactoring;
            actSplitDeclaration.Text = DevExpress.Refactor.Core.UI.SplitMultivariableDeclaration.ActionHintText;
        }
        #endregion

        public override void InitializePlugIn() {
            base.InitializePlugIn();
        }
        public override void FinalizePlugIn() {
            base.FinalizePlugIn();
        }

        #region Component Designer generated code
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Its CheckAvailability, SetUp, PreparePreview, HidePreview, TearDown and Apply events are
        /// wired to the handlers below.
        /// </summary>
        private DevExpress.Refactor.Core.RefactoringProvider rpSplitDeclaration;
        private DevExpress.SolriNex.PlugInCore.ActionHint actSplitDeclaration;

        /// <summary>
        /// Required by the Component Designer.
        /// </summary>
        void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            this.rpSplitDeclaration = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
            this.actSplitDeclaration = new DevExpress.SolriNex.PlugInCore.ActionHint(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.rpSplitDeclaration)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.actSplitDeclaration)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // rpSplitDeclaration
            // 
            this.rpSplitDeclaration.ActionHintText = "";
            this.rpSplitDeclaration.AutoActivate = true;
            this.rpSplitDeclaration.AutoUndo = true;
            this.rpSplitDeclaration.Description = "$Splits multi-variable declarations into multiple lines, with a separate declarat" +
                "ion for each variable on each line.";
            this.rpSplitDeclaration.ProviderName = STR_RefactoringName;
            this.rpSplitDeclaration.Register = true;
            this.rpSplitDeclaration.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpSplitMultivariableDeclaration_CheckAvailability);
            this.rpSplitDeclaration.SetUp += new DevExpress.Refactor.Core.SetUpRefactoringEventHandler(this.rpSplitDeclaration_SetUp);
            this.rpSplitDeclaration.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpSplitDeclaration_PreparePreview);
            this.rpSplitDeclaration.HidePreview += new DevExpress.Refactor.Core.HideRefactoringPreviewEventHandler(this.rpSplitDeclaration_HidePreview);
            this.rpSplitDeclaration.TearDown += new DevExpress.Refactor.Core.TearDownRefactoringEventHandler(this.rpSplitDeclaration_TearDown);
            this.rpSplitDeclaration.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpSplitDeclaration_Apply);
            // 
            // actSplitDeclaration
            // 
            this.actSplitDeclaration.Color = System.Drawing.Color.Red;
            this.actSplitDeclaration.Feature = null;
            this.actSplitDeclaration.OptionsPath = null;
            this.actSplitDeclaration.ResetDisplayCountOnStartup = false;
            this.actSplitDeclaration.Text = "$Split Declaration";
            ((System.ComponentModel.ISupportInitialize)(this.rpSplitDeclaration)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.actSplitDeclaration)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
        }
        #endregion

        /// <summary>
        /// Returns the index of the first space in the variable's text, or of the first tab if
        /// there is no space, or -1 if there is neither; null input or empty text gives 0. For the
        /// text "int a" the result is 3.
        /// </summary>
        private int GetFirstKeywordLength(TextDocument document, Variable variable) {
            int nRetVal = 0;
            if ((document == null) || (variable == null))
                return nRetVal;

            string strVariable = document.GetText(variable.Range);
            if ((strVariable == null) || (strVariable == string.Empty))
                return nRetVal;
        
            nRetVal = strVariable.IndexOf(" ");
            if (nRetVal != -1) {
                return nRetVal;
            }
        
            return strVariable.IndexOf("\t");
        }

        /// <summary>
        /// Builds a range on the variable's start line from its start offset, as long as the first
        /// word. Under C# the parser's TypeRange replaces it, so the text measurement serves only
        /// other languages. An empty range comes back only for null inputs.
        /// </summary>
        private SourceRange GetVariableTypeRange(RefactoringContext context, Variable variable) {
            SourceRange retVal = SourceRange.Empty;
            if ((context == null) || (variable == null))
                return retVal;

            SourcePoint startPoint = variable.Range.Start;
            int typeLength = GetFirstKeywordLength(context.Document, variable);
            retVal = new SourceRange(startPoint.Line, startPoint.Offset, startPoint.Line, startPoint.Offset + typeLength);

            if (SolriNex.Language.Active == "CSharp")
                retVal = variable.TypeRange;

            return retVal;
        }

        /// <summary>
        /// True when the caret lies inside the name of any variable in the whole declaration list,
        /// not only the given one; comment entries of the list fail the cast and are skipped.
        /// </summary>
        bool IsValidSelectionForVariables(RefactoringContext context, Variable variable) {
            if ((context == null) ||
                (variable == null))
                return false;

            ArrayList arrDeclarations = GetDeclarationsList(variable);
            if ((arrDeclarations == null) ||
                (arrDeclarations.Count == 0))
                return false;

            for (int i = 0; i < arrDeclarations.Count; i++) {
                Variable variable1 = arrDeclarations[i] as Variable;
                if (variable1 != null)
                    if (variable1.NameRange.Contains(context.Caret.SourcePoint))
                        return true;
            }

            return false;
        }

        /// <summary>
        /// Any selection turns the refactoring off. Otherwise a caret on the type or the visibility
        /// keyword is enough, and only then does the name check run.
        /// </summary>
        bool IsValidSelection(RefactoringContext context, Variable variable) {
            if ((context == null) ||
                (variable == null))
                return false;

            if (context.Selection.Exists)
                return false;
            
            SourceRange typeSourceRange = GetVariableTypeRange(context, variable);

            if (typeSourceRange == SourceRange.Empty)
                return false;

            SourceRange visibilitySourceRange = variable.VisibilityRange;
            SourcePoint caretSourcePoint = context.Caret.SourcePoint;

            if (typeSourceRange.Contains(caretSourcePoint) ||
                visibilitySourceRange.Contains(caretSourcePoint))
                return true;

            return IsValidSelectionForVariables(context, variable);
        }

        /// <summary>
        /// Checks run cheapest first and any failure means NotAvailable: a variable must exist,
        /// belong to a declaration list, not be a loop's detail node, not sit inside an
        /// initializer, and the caret must be on a valid spot.
        /// </summary>
        private RefactoringAvailability GetAvailability(RefactoringContext context) {
            if (context == null)
                return RefactoringAvailability.NotAvailable;

            Variable variable = GetActiveVariable(context.Element);
            if (variable == null)
                return RefactoringAvailability.NotAvailable;

            if (!variable.IsInDeclarationList)
                return RefactoringAvailability.NotAvailable;

            if (variable.ParentLoop != null && variable.IsDetailNode)
                return RefactoringAvailability.NotAvailable;

            if (variable.GetParent(LanguageElementType.Initializer) != null)
                return RefactoringAvailability.NotAvailable;

            if (!IsValidSelection(context, variable))
                return RefactoringAvailability.NotAvailable;

            return RefactoringAvailability.Available;
        }

        /// <summary>
        /// Looks through ordinary child nodes before detail nodes and returns the first Comment
        /// found, or null.
        /// </summary>
        private DevExpress.SolriNex.StructuralParser.Comment GetVariableComment(Variable variable) {
            if (variable == null)
                return null;

            for (int i = 0; i < variable.NodeCount; i++) {
                if (variable.Nodes[i] is DevExpress.SolriNex.StructuralParser.Comment)
                    return (DevExpress.SolriNex.StructuralParser.Comment)variable.Nodes[i];
            }

            for (int i = 0; i < variable.DetailNodeCount; i++) {
                if (variable.DetailNodes[i] is DevExpress.SolriNex.StructuralParser.Comment)
                    return (DevExpress.SolriNex.StructuralParser.Comment)variable.DetailNodes[i];
            }

            return null;
        }

        /// <summary>
        /// Walks NextVariable from the first variable and yields a flat list in which each variable
        /// is followed by its comment, if it has one. Variables a (commented) and b give [a,
        /// comment of a, b].
        /// </summary>
        private ArrayList GetDeclarationsListWithComments(Variable firstVariable) {
            ArrayList arrRetList = new ArrayList();

            if (firstVariable == null)
                return arrRetList;

            Variable currentVariable = firstVariable;

            do {
                arrRetList.Add(currentVariable);

                DevExpress.SolriNex.StructuralParser.Comment declarationComment = GetVariableComment(currentVariable);
                if (declarationComment != null)
                    arrRetList.Add(declarationComment);

                currentVariable = currentVariable.NextVariable;
            } while (currentVariable != null);

            return arrRetList;
        }

        /// <summary>
        /// Starting from the first variable of the list makes the result the same whichever
        /// variable the caret is on. A variable for which no first variable is found gives an empty
        /// list.
        /// </summary>
        private ArrayList GetDeclarationsList(Variable variable) {
            ArrayList arrRetList = new ArrayList();
            if (variable == null)
                return arrRetList;

            Variable firstVariable = DeclarationsHelper.GetFirstVariableFromList(variable) as Variable;
            if (firstVariable == null)
                return arrRetList;

            return GetDeclarationsListWithComments(firstVariable);
        }

        /// <summary>
        /// Spans from the start of the first variable to the end of the last one. The list is built
        /// only to reject a declaration that yields no entries.
        /// </summary>
        private SourceRange GetDeclarationRange(Variable variable) {
            if (variable == null)
                return SourceRange.Empty;

            ArrayList arrDeclarations = GetDeclarationsList(variable);
            if ((arrDeclarations == null) || (arrDeclarations.Count == 0))
                return SourceRange.Empty;

            LanguageElement firstVariable = DeclarationsHelper.GetFirstVariableFromList(variable);
            LanguageElement lastVariable = DeclarationsHelper.GetLastVariableFromList(variable);

            if ((firstVariable == null) || (lastVariable == null))
                return SourceRange.Empty;

            return new SourceRange(firstVariable.Range.Start, lastVariable.Range.End);
        }

        /// <summary>
        /// The line terminator is stripped before appending a tab and the generated comment, so the
        /// comment stays on the same line as its declaration.
        /// </summary>
        private string AddVariableComment(string declaration, DevExpress.SolriNex.StructuralParser.Comment comment) {
            if (comment == null)
                return declaration;

            return SolriNex.StrUtil.RemoveLastLineTerminator(declaration) + "\t" + SolriNex.Language.GenerateElement(comment);
        }

        /// <summary>
        /// Rebuilds one variable as its own declaration with the same type reference and name.
        /// Initialized variables keep their initializer, constants are constructed directly with
        /// both type forms copied, and anything else becomes a plain variable. Uses
        /// _ElementBuilder, so it must run after Apply has set it.
        /// </summary>
        private string GenerateNewDeclaration(Variable declaration, DevExpress.SolriNex.StructuralParser.Comment comment, MemberVisibility visibility) {
            if (declaration == null)
                return string.Empty;

            // Only an InitializedValue carries an initializer expression; for others null is
            // passed on.
            Expression declarationsExpression = declaration is InitializedValue ? ((InitializedValue)declaration).Expression : null;

            Variable variable = null;
            if (declaration is InitializedVariable)
                variable = _ElementBuilder.BuildInitializedVariable(declaration.MemberTypeReference, declaration.Name, declarationsExpression);
            else if (declaration is Const) {
                variable = new Const(declaration.MemberType, declaration.Name, declarationsExpression);
                variable.MemberTypeReference = declaration.MemberTypeReference;
            } else
                variable = _ElementBuilder.BuildVariable(declaration.MemberTypeReference, declaration.Name);

            // A field receives the visibility of the first field of the list unless that is
            // Illegal. Otherwise the new element is parented to the original's enclosing method or
            // property accessor.
            if (declaration.IsField && visibility != MemberVisibility.Illegal)
                variable.Visibility = visibility;
            else
                variable.SetParent(declaration.GetParentMethodOrPropertyAccessor());

            variable.AccessSpecifiers = declaration.AccessSpecifiers;

            string retVal = SolriNex.Language.GenerateElement(variable);
            return AddVariableComment(retVal, comment);
        }

        /// <summary>
        /// The comment for entry index is the entry right after it, if that is a Comment. In [a,
        /// comment of a, b], index 0 gives the comment, while index 2 is the last entry and gives
        /// null.
        /// </summary>
        private DevExpress.SolriNex.StructuralParser.Comment GetVariableComment(ArrayList declarations, int index) {
            if (declarations == null)
                return null;

            if (index + 1 < declarations.Count)
                return declarations[index + 1] as DevExpress.SolriNex.StructuralParser.Comment;

            return null;
        }

        /// <summary>
        /// Concatenates the regenerated declarations, skipping comment entries, which are attached
        /// through their variable instead.
        /// </summary>
        private string GetSplittedDeclarationsList(ArrayList declarations, bool insideSingleLineIf, MemberVisibility visibility) {
            string retVal = string.Empty;
            if ((declarations == null) ||
                (declarations.Count == 0))
                return retVal;

            for (int i = 0; i < declarations.Count; i++) {
                Variable declaration = declarations[i] as Variable;
                if (declaration != null) {
                    DevExpress.SolriNex.StructuralParser.Comment declarationComment = GetVariableComment(declarations, i);
                    string variableDeclaration = GenerateNewDeclaration(declaration, declarationComment, visibility);
                    // Inside a single-line If every declaration must stay on that line, so
                    // terminators are removed and entries are joined with " : ". Entry 0 is always
                    // a variable, so the result reads like "decl a : decl b".
                    if (insideSingleLineIf) {
                        variableDeclaration = SolriNex.StrUtil.RemoveLastLineTerminator(variableDeclaration);
                        string separatorSymbol = i == 0 ? string.Empty : " : ";
                        retVal += separatorSymbol + variableDeclaration;
                    }
                    else
                        retVal += variableDeclaration;
                }
            }



            // The replaced range ends at the last variable and the text after it remains, so a
            // final terminator here would add an extra line break.
            return SolriNex.StrUtil.RemoveLastLineTerminator(retVal);
        }

        /// <summary>
        /// The variable (or constant) that the element is or lies in.
        /// </summary>
        private Variable GetActiveVariable(LanguageElement element) {
            // Climbs the parent chain from the element itself; null when no ancestor is a
            // Variable.
            for (LanguageElement current = element; current != null; current = current.Parent) {
                if (current is Variable)
                    return (Variable)current;
            }
            return null;
        }

        /// <summary>
        /// One declaration for each variable of the list; a field keeps its visibility, and in a
        /// single-line If (Visual Basic) the declarations stay on its line.
        /// </summary>
        private string GetSplittedDeclarations(Variable variable) {
            Variable firstVariable = DeclarationsHelper.GetFirstVariableFromList(variable) as Variable;
            if (firstVariable == null)
                return string.Empty;
            LanguageElement parent = firstVariable.Parent;
            // A single-line If is a Visual Basic If whose range starts and ends on the same line.
            bool insideSingleLineIf = SolriNex.Language.IsBasic && parent is If && parent.Range.Start.Line == parent.Range.End.Line;
            // Illegal marks that there is no field visibility to carry over;
            // GenerateNewDeclaration tests for it.
            MemberVisibility visibility = firstVariable.IsField ? firstVariable.Visibility : MemberVisibility.Illegal;
            return GetSplittedDeclarationsList(GetDeclarationsList(variable), insideSingleLineIf, visibility);
        }

        /// <summary>
        /// Leaves the document untouched on null input, an empty replacement or an empty range.
        /// Only the newly inserted range is formatted, using the range SetText returns.
        /// </summary>
        private void ReplaceDeclarations(TextDocument document, Variable variable, string declarations) {
            if ((document == null) ||
                (variable == null) ||
                (declarations == string.Empty))
                return;

            SourceRange variablesRange = GetDeclarationRange(variable);
            if (variablesRange == SourceRange.Empty)
                return;
            
            SourceRange newVariablesRange = document.SetText(variablesRange, declarations);
            document.Format(newVariablesRange);
        }
        
        #region Fields management
        /// <summary>
        /// Clears the state of a single apply; it is called on availability check, set-up and
        /// tear-down.
        /// </summary>
        private void InitializeFields() {
            _ElementBuilder = null;
            _DeclarationStart = SourcePoint.Empty;
        }

        /// <summary>
        /// Start of the original declaration, recorded before the text is replaced; Empty means
        /// there is nothing to move to.
        /// </summary>
        SourcePoint _DeclarationStart;
        /// <summary>
        /// Set only by Apply, from the active language.
        /// </summary>
        ElementBuilder _ElementBuilder;
        #endregion

        /// <summary>
        /// Moves the caret back to the start of the former declaration; does nothing when no start
        /// was recorded.
        /// </summary>
        private void ShowActionHint() {
            if (_DeclarationStart == SourcePoint.Empty)
                return;

            int line = _DeclarationStart.Line;
            int offset = _DeclarationStart.Offset;
            SolriNex.Caret.MoveTo(line, offset);
        }
        
        private void rpSplitMultivariableDeclaration_CheckAvailability(object sender, DevExpress.Refactor.Core.CheckAvailabilityEventArgs ea) {
            InitializeFields();
            RefactoringContext context = new RefactoringContext(ea);
            ea.Availability = GetAvailability(context);
        }

        /// <summary>
        /// The builder must be set before generation, which uses it. The start point is read before
        /// ReplaceDeclarations, while the variable's range still describes the old text.
        /// </summary>
        private void rpSplitDeclaration_Apply(object sender, DevExpress.Refactor.Core.ApplyRefactoringEventArgs ea) {
            Variable variable = GetActiveVariable(ea.Element);
            if (variable == null)
                return;

            _ElementBuilder = SolriNex.Language.GetActiveElementBuilder();

            _DeclarationStart = variable.Range.Start;
            string declarations = GetSplittedDeclarations(variable);
            ReplaceDeclarations(ea.TextDocument, variable, declarations);
            ShowActionHint();
        }

        private void rpSplitDeclaration_SetUp(object sender, DevExpress.Refactor.Core.SetUpRefactoringEventArgs ea) {
            InitializeFields();
        }

        private void rpSplitDeclaration_TearDown(object sender, DevExpress.Refactor.Core.TearDownRefactoringEventArgs ea) {
            InitializeFields();
        }

        #region Refactoring preview handling
        /// <summary>
        /// The same list GetDeclarationsList returns, comments included, shared by the preview
        /// arrows, invalidation and painting.
        /// </summary>
        ArrayList _DeclarationsList;
        /// <summary>
        /// One slot per list entry; slots for comment entries stay null.
        /// </summary>
        Arrow90[] _Arrows90List;

        /// <summary>
        /// Puts an arrow at the end of each variable name, shifted right by half a space width. The
        /// array has the length of the whole list, so HidePreview must skip null slots.
        /// </summary>
        private void DrawPreviewArrows(PrepareRefactoringPreviewEventArgs ea) {
            _Arrows90List = new Arrow90[_DeclarationsList.Count];
            for (int i = 0; i < _DeclarationsList.Count; i++) {
                Variable variable = _DeclarationsList[i] as Variable;
                if (variable != null) {
                    _Arrows90List[i] = new Arrow90();
                    _Arrows90List[i].FillColor = RefactorColors.ArrowFill;
                    _Arrows90List[i].OutlineColor = RefactorColors.ArrowOutline;
                    _Arrows90List[i].Point = variable.NameRange.End;
                    _Arrows90List[i].HorizontalOffset = ea.TextView.SpaceWidth / 2;

                    _Arrows90List[i].TextView = ea.TextView;
                    _Arrows90List[i].Show();
                }
            }
        }

        private void rpSplitDeclaration_PreparePreview(object sender, PrepareRefactoringPreviewEventArgs ea) {
            Variable variable = GetActiveVariable(ea.Element);
            _DeclarationsList = GetDeclarationsList(variable);
            if ((_DeclarationsList == null) || (_DeclarationsList.Count == 0))
                return;
            
            // The flag keeps repeated previews from adding the paint handler more than once.
            if (!_HandlingEditorForegroundPaint) {
                _HandlingEditorForegroundPaint = true;
                EventNexus.EditorPaintForeground += new EditorPaintEventHandler(EventNexus_EditorPaintForeground);
            }

            // Invalidating before drawing makes the editor repaint those areas, which runs the
            // foreground handler that paints the highlights.
            InvalidatePreviews(ea);
            DrawPreviewArrows(ea);
        }

        /// <summary>
        /// Hides and releases every arrow and detaches the paint handler. Removing a fresh delegate
        /// works because delegates compare equal by target and method. The final invalidation
        /// erases the highlights.
        /// </summary>
        private void rpSplitDeclaration_HidePreview(object sender, HideRefactoringPreviewEventArgs ea) {
            if ((_Arrows90List != null) && (_Arrows90List.Length != 0)) {
                for (int i = 0; i < _Arrows90List.Length; i++) {
                    if (_Arrows90List[i] != null) {
                        _Arrows90List[i].Hide();
                        _Arrows90List[i] = null;
                    }
                }
                _Arrows90List = null;
            }
            if (_HandlingEditorForegroundPaint) {
                _HandlingEditorForegroundPaint = false;
                EventNexus.EditorPaintForeground -= new EditorPaintEventHandler(EventNexus_EditorPaintForeground);
            }
            InvalidatePreviews(ea);
        }

        /// <summary>
        /// Each element's rectangle grows by two space widths on each side and one line height
        /// above and below, covering arrows and strokes outside its bounds. With a space width of 7
        /// and a line height of 16, Inflate(14, 16) widens it by 28 and heightens it by 32.
        /// </summary>
        private void InvalidatePreviews(RefactoringPreviewEventArgs ea) {
            if ((_DeclarationsList == null) || (_DeclarationsList.Count == 0))
                return;

            int widthDelta = ea.TextView.SpaceWidth * 2;
            int heightDelta = ea.TextView.LineHeight;

            for (int i = 0; i < _DeclarationsList.Count; i++) {
                LanguageElement languageElement = _DeclarationsList[i] as LanguageElement;
                Rectangle elementRectangle = ea.TextView.GetRectangleFromLanguageElement(languageElement);
                elementRectangle.Inflate(widthDelta, heightDelta);
                ea.TextView.Invalidate(elementRectangle);
            }
        }

        /// <summary>
        /// Runs on every foreground paint while subscribed and strokes a highlight over each
        /// variable name of the list; comment entries are skipped.
        /// </summary>
        private void EventNexus_EditorPaintForeground(EditorPaintEventArgs ea) {
            if ((_DeclarationsList == null) || (_DeclarationsList.Count == 0))
                return;

            BrushStrokeHighlighter highLighter = new BrushStrokeHighlighter();
            highLighter.TextView = ea.TextView;
            highLighter.FillColor = RefactorColors.MoveCode;
            for (int i = 0; i < _DeclarationsList.Count; i++) {
                Variable varListElement = _DeclarationsList[i] as Variable;
                if (varListElement != null) {
                    highLighter.Range = varListElement.NameRange;
                    highLighter.Paint(ea.Graphics);
                }
            }
        }

        /// <summary>
        /// True while EventNexus_EditorPaintForeground is attached to EditorPaintForeground.
        /// </summary>
        bool _HandlingEditorForegroundPaint;
        #endregion
    }
}
