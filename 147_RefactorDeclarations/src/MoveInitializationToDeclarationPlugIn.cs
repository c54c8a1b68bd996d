namespace Refactor_Declarations {
    using System;
    using System.ComponentModel;
    using System.Drawing;

    using DevExpress.SolriNex.Common;
    using DevExpress.SolriNex.Menus;
    using DevExpress.SolriNex.PlugInCore;
    using DevExpress.SolriNex.StructuralParser;
    using DevExpress.SolriNex.Core;
    using DevExpress.Refactor.Core;
    using UI = DevExpress.Refactor.Core.UI;
    using DevExpress.SolriNex.Core.Replacement;

    /// <summary>
    /// Refactoring plug-in that merges a local variable's declaration with its first assignment.
    /// The availability check fills _Declaration and _Assignment, and the preview and apply
    /// handlers then reuse them without looking them up again.
    /// </summary>
    public class MoveInitializationToDeclarationPlugIn : StandardPlugIn {
        CurvedCodeArrow _CurvedCodeArrow;
        BrushStrokeHighlighter _BrushStrokeHighlighter;
        Variable _Declaration = null;
        Assignment _Assignment = null;
        /// <summary>
        /// Filled lazily by the TextDocument property and cleared on every availability check, so
        /// each check picks up the document that is active at that moment.
        /// </summary>
        TextDocument _TextDocument = null;
        DevExpress.Refactor.Core.RefactoringProvider rpMoveInitialization;
        DevExpress.SolriNex.PlugInCore.ActionHint actMoveInitialization;
        IContainer components;

        // ZenmeRix (formerly SolriNex) PlugIn code
        public MoveInitializationToDeclarationPlugIn() {
            //
            // Required for Windows.Forms Class Composition Designer support
            //
            InitializeComponent();
            LoadUserInterfaceText();
        }
        public void LoadUserInterfaceText() {
            rpMoveInitialization.Description = UI.MoveInitializationToDeclaration.Description;
            rpMoveInitialization.DisplayName = UI.MoveInitializationToDeclaration.Name;
            rpMoveInitialization.ActionHintText = UI.MoveInitializationToDeclaration.ActionHintText;
            actMoveInitialization.Feature = SharedText.Refactoring;
            actMoveInitialization.Text = UI.MoveInitializationToDeclaration.ActionHintText;
            rpMoveInitialization.CodeIssueMessage = "Can combine initialization with declaration"; //not used in plugin code
        }
        public override void InitializePlugIn() {
            base.InitializePlugIn();
        }
        public override void FinalizePlugIn() {
            base.FinalizePlugIn();
        }

        #region Private Methods

        #region Designer generated code

        private void InitializeComponent() {
            this.components = new Container();
            this.rpMoveInitialization = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
            this.actMoveInitialization = new DevExpress.SolriNex.PlugInCore.ActionHint(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.rpMoveInitialization)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.actMoveInitialization)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // rpMoveInitialization
            // 
            this.rpMoveInitialization.Description = "$Combines a local variable\'s declaration with its first initialization.";
            this.rpMoveInitialization.ProviderName = "Move Initialization to Declaration";
            this.rpMoveInitialization.Register = true;
            this.rpMoveInitialization.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpMoveInitializations_Execute);
            this.rpMoveInitialization.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpMoveInitializations_CheckAvailability);
            this.rpMoveInitialization.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpMoveInitializationToDeclaration_ShowPreview);
            this.rpMoveInitialization.HidePreview += new DevExpress.Refactor.Core.HideRefactoringPreviewEventHandler(this.rpMoveInitializationToDeclaration_HidePreview);
            // 
            // actMoveInitialization
            // 
            this.actMoveInitialization.Color = System.Drawing.Color.Red;
            this.actMoveInitialization.Feature = null;
            this.actMoveInitialization.OptionsPath = null;
            this.actMoveInitialization.ResetDisplayCountOnStartup = false;
            this.actMoveInitialization.Text = "$Move Initialization";
            ((System.ComponentModel.ISupportInitialize)(this.rpMoveInitialization)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.actMoveInitialization)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
        }

        #endregion

        /// <summary>
        /// Accepts only a caret inside the declaration statement, with its terminator excluded. Any
        /// real selection must also lie inside that range. An empty or point selection does not
        /// count against it.
        /// </summary>
        private bool IsValidVariableSelection(BaseVariable active, SourceRange selectionRange, SourcePoint caret) {
            if (active == null)
                return false;

            SourcePoint startDeclRange = active.Range.Start;

            // don't want whitespace after the ; in the declaration being part of the range
            SourcePoint endDeclRange = active.Range.End;
            int terminatorLength = SolriNex.Language.StatementTerminator.Length;
            // For example, for "int i;" from offset 4 to 10 with a one-character terminator, the
            // range ends at offset 9, so a caret just after the terminator is rejected.
            SourceRange range = new SourceRange(startDeclRange.Line, startDeclRange.Offset, endDeclRange.Line, endDeclRange.Offset - terminatorLength);

            // make sure the caret is inside the declaration
            if (!range.Contains(caret))
                return false;

            // it's not an error if the selection range isn't set or is empty
            if (selectionRange.IsEmpty || selectionRange.IsPoint)
                return true;

            // if the selection range is set but it's not within the declaration
            if (!range.Contains(selectionRange))
                return false;

            return true;
        }
        /// <summary>
        /// The cast assumes the element is an Assignment. Callers pass the result of
        /// GetAssignmentStatement, which is an Assignment or null.
        /// </summary>
        private bool IsValidAssignmentSelection(LanguageElement active, SourceRange selectionRange) {
            if (active == null)
                return false;

            // it's not an error if the selection range isn't set or is empty
            if (selectionRange.IsEmpty || selectionRange.IsPoint)
                return true;

            // the selection should be on the left -- don't want it to refer to the right hand side
            if (((Assignment)active).LeftSide.Range.Contains(selectionRange))
                return true;

            return false;
        }
        /// <summary>
        /// Stores its findings in _Declaration and _Assignment as a side effect. Apply and the
        /// preview read these fields rather than recomputing them.
        /// </summary>
        private bool IsAvailable(RefactoringContext context) {
            // don't want to crash
            if (context == null)
                return false;

            LanguageElement active = context.CodeActive;

            // have to have an element to work with
            if (active == null)
                return false;

            // can't work with other kinds of element
            if (!(active is ElementReferenceExpression) && !(active is Variable))
                return false;

            // code in PreparePreview() and in the tag 
            // converter that preceeds this code will bind to the declaration
            // and the expression in the referenced assignment via a code range
            // It's important that the current position in the code not change
            // after the binding, because this code uses the active language element, 
            // never refreshing it

            // get the declaration either directly via the active variable 
            // or via the reference expression
            if (active is Variable) {
                // The caret is on the declaration itself, so the first assignment is found by
                // searching for references to it.
                _Declaration = (Variable)active;

                // make sure the context is valid -- in this case the selection is inside 
                // the declaration statement somewhere, but not in the initialization
                if (!IsValidVariableSelection(_Declaration, context.SelectionRange, context.CaretPoint))
                    return false;

                // now get the assignment we want to move to the declaration
                _Assignment = GetAssignmentStatement(active as IVariableDeclarationStatement);
                // if the Assignment is null, report no refactoring available, exit quietly
                if (_Assignment == null)
                    return false;

            } else {
                // let the structural parser get the declaration
                IElement iElement = active.GetDeclaration();
                // Null when the reference does not resolve to a declaration.
                if (iElement == null)
                    return false;
                // Null when the declaration is not a Variable. The combined null check below then
                // rejects it.
                _Declaration = iElement.ToLanguageElement() as Variable;

                // get the assignment we want to move to the declaration
                _Assignment = GetAssignmentStatement(active as IElementReferenceExpression);

                // make sure the context is valid -- in this case the selection is inside 
                // the letf side of the assignment statement, but not in the right side.
                if (!IsValidAssignmentSelection(_Assignment, context.SelectionRange))
                    return false;
            }

            // if the declaration or the initialization does not exist, report no refactoring available
            if (_Declaration == null || _Assignment == null)
                return false;

            // don't move an initialization to a declared variable if the variable is implicit
            if (_Declaration.IsImplicit)
                return false;

            // see if there's a constructor in the scope and if so
            // assure that the constructor is where the declaration resides
            LanguageElement constructor = active.GetParent(LanguageElementType.Constructor);
            // Inside a constructor, the declaration must also be within that same constructor.
            if (constructor != null && !_Declaration.IsParentedBy(constructor))
                return false;

            // finally, see if anyone else thinks this is available
            return SolriNex.Content.IsAvailable(rpMoveInitialization.ProviderName, active, true);
        }
        /// <summary>
        /// Binds a copy of the declaration's range to the document text. RemoveBindings releases it
        /// after the edit, and an empty range is skipped.
        /// </summary>
        private void BindRanges() {
            if (_Declaration == null)
                return;

            // bind the declaration over to a code range
            SourceRange declarationRange = _Declaration.Range.Clone();
            if (declarationRange != SourceRange.Empty)
               declarationRange.BindToCode(TextDocument);
        }
        /// <summary>
        /// Returns an assignment only when the reference is the left side of its direct parent
        /// assignment. For "x = 5" on x this gives the assignment. For "y = x" on x it gives null.
        /// </summary>
        private Assignment GetAssignmentStatement(IElementReferenceExpression reference) {
            if (reference == null)
                return null;

            IAssignmentStatement assignment = reference.Parent as IAssignmentStatement;
            if (assignment == null)
                return null;

            IExpression leftSide = assignment.LeftSide;
            if (leftSide == null)
                return null;

            // This compares object identity, so the reference itself must be the left side, not
            // merely an equal expression.
            if (leftSide != reference)
                return null;

            return assignment.ToLanguageElement() as Assignment;
        }
        /// <summary>
        /// Only the first entry of the reference collection is examined. If that reference is not
        /// inside an assignment statement, no refactoring is offered, even when a later reference
        /// is.
        /// </summary>
        private Assignment GetAssignmentStatement(IVariableDeclarationStatement variable) {
            if (variable == null)
                return null;

            // get references to the declared variable
            IElementCollection references = variable.FindAllReferences(variable.ParentMember);
            if (references == null || references.Count == 0)
                return null;

            // pick up the assignment
            IAssignmentStatement assign = references[0].GetParent(LanguageElementType.Assignment, new LanguageElementType[0]) as IAssignmentStatement;
            if (assign == null)
                return null;

            // return it
            return assign.ToLanguageElement() as Assignment;
        }
        /// <summary>
        /// The type is chosen in this order: the declaration's own type reference (cloned so the
        /// new element does not share the parsed node), then its type text, then a simplified
        /// object type. A null variable also yields object.
        /// </summary>
        private TypeReferenceExpression GetDeclarationType(BaseVariable variable) {
            // make sure we have the declaration
            if (variable == null)
                return SolriNex.Language.GetObjectTypeReferenceExpression();

            // there is no type reference we can use - use the string and assume object if the string is unrecognizable
            if (variable.MemberTypeReference == null) {
                if (!SolriNex.StrUtil.IsNullOrEmpty(variable.MemberType))
                    return new TypeReferenceExpression(variable.MemberType);
                else
                    return SourceModelUtils.SimplifyTypeReference(variable.FileNode, SolriNex.Language.GetObjectTypeReferenceExpression());
            }

            // there is a type reference we can use - simplify it
            return variable.MemberTypeReference.Clone() as TypeReferenceExpression;
        }
        /// <summary>
        /// Reads the assignment's right side from the document text and keeps it verbatim as a
        /// snippet. For "int i;" followed by "i = 5;", the name i and the text 5 form a single
        /// initialized declaration.
        /// </summary>
        private string GetNewDeclaration() {
            // get the new initialization that will be put in the declaration
            string newInitialization = TextDocument.GetText(_Assignment.Expression.Range);

            // get a declaration builder
            ElementBuilder builder = SolriNex.Language.GetActiveElementBuilder();

            // build the initialized variable to be added to the declaration statement. 
            // take the type from the declaration, field name from the name in the declartion
            // and the initialization from the text taken from the assigment statement
            // if building the declaration type fails, try to get it from the type reference in the member first.
            // next, try using the text in the member.
            // if that fails, assume it's an object
            InitializedVariable iv;
            // An implicitly typed declaration is rebuilt without an explicit type.
            if (_Declaration is ImplicitVariable)
                iv = new ImplicitVariable(_Declaration.Name, new SnippetExpression(newInitialization));
            else {
                TypeReferenceExpression declType = GetDeclarationType(_Declaration);
                iv = builder.BuildInitializedVariable(declType, _Declaration.Name, new SnippetExpression(newInitialization));
                iv.MemberTypeReference = declType;
            }

            // transfer attributes to the new declaration  --> IsStatic not always transferred by SolriNex when calling VariableDeclarationExpansion.VariableDeclaration
            iv.IsStatic = _Declaration.IsStatic;

            // generate the code for the declaration with initializer
            string code = SolriNex.Language.GenerateElement(iv);

            // strip the line terminator from the generated code
            return SolriNex.StrUtil.RemoveLastLineTerminator(code);
        }
        /// <summary>
        /// Removes the binding only when the range is non-empty and actually bound, so calling it
        /// when nothing was bound does nothing.
        /// </summary>
        private void RemoveBindings() {
            if (_Declaration == null)
                return;

            // remove the code range we added to the declaration
            SourceRange declarationRange = _Declaration.Range.Clone();
            if (declarationRange != SourceRange.Empty && declarationRange.IsBoundToCode) {
                declarationRange.RemoveBinding();
            }
        }
        /// <summary>
        /// Adds the removal of the old assignment to the change set. With a preceding sibling, the
        /// removal starts at that sibling's end, so the line break and indentation before the
        /// assignment go as well. For "int i;⏎    i = 5;" everything after "int i;" is removed.
        /// </summary>
        private void RemoveInitialization(FileChangeCollection collection) {
            SourceRange initializationRange = _Assignment.Range;
            SourceRange removalRange = SourceRange.Empty;

            // if the declaration's variable initialization is in a list of declarations
            //  (i.e., int i, j = 5, ... both variables declared in the first part of the statement)
            //  then the initialization's range can be removed exactly because it's not part of a member declaration
            // sample:
            //  int i, j = 5;  moving "j = 5" somewhere else should result in:  int i, j;  if the new initialization is placed, statemennt will be:  int i, j = 2;
            // if the declaration's variable initialization is part of the variable declaration itself,
            //  (i.e, int i = 5; or int i; - in this latter case the variable is initialized without explicit code and we'll generate an declaration that
            //  initializes the variable, applying a value (possibly 0 /null)
            //  whether or not the declaration is empty or not, remove all of it to avoid extra white space on the line
            // sample:
            //  int i = 5; or int i; moving "= 5" somewhere else should result in    int i;     if the initialization is placed the line will be:   int i = 2;


            // create an empty replacement range
            // determine whether the assignment is part of a mult-statement variable declaration
            // if so, only remove the range of the assignment statement (which includes the white space removal from his parent)
            // determine whether a newline will be inserted after the declaration to support removing that and any whitespace
            if (_Assignment.PreviousSibling != null)
                removalRange = new SourceRange(_Assignment.PreviousSibling.Range.End, initializationRange.End);
            else // otherwise we need to remove the line entirely
                removalRange = new SourceRange(initializationRange.Start, initializationRange.End);

            // add the change
            if(removalRange != SourceRange.Empty)
                collection.Add(new FileChange(TextDocument.FullName, removalRange, string.Empty));
        }
        /// <summary>
        /// All text edits are gathered into one collection and applied in a single ApplyChanges
        /// call. An empty declaration text leaves the code untouched.
        /// </summary>
        private void MoveInitialization(string declaration) {
            // abort if there's no declaration or the insertion text is empty
            if (_Declaration == null || declaration == string.Empty)
                return;

            // create a collection to hold the changes
            FileChangeCollection collection = new FileChangeCollection();

            // now replace the declaration with the new declaration (including initialization)
            if (_Declaration.IsInDeclarationList) {
                // when the declaration is in a list of declarations (i.e. int x, y = 5, ... ) then 
                // 1) replace "y = 5" part with "y"
                // 2) remove " y" from the declaration
                // 3) insert "int x, y = 5" after the "y" left behind in the list of variables to declare
                // 4) we fake the replacement of 1 with 3 by setting the initialization to 3 and replcaing 1 with "y"

                // calculate the range of the assignment we'll replace with the variable initialization (New "Blatz = new Blatz()")
                SourceRange assignmentRange = _Assignment.Range;
                SourceRange replaceRange = new SourceRange(assignmentRange.Start, assignmentRange.End);

                // remove the variable from the declaration - expect the declaration list to reduce itself by the variable
                //  (i.e int x, y = 5; will remove the variable y line - resulting in: int x;)
                ElementDeletion.RemoveVariableFromMultipleDeclaration(_Declaration);

                // replace the assignment with the new declaration
                collection.Add(new FileChange(TextDocument.FullName, replaceRange, declaration));
            }
            else {
                // when the declaration's variable initialization is in the declaration statement, e.g., int x = 5; or int x;
                // 1) calculate the replacment text
                // 2) place the calculated replacement text into the empty initialization
                SourceRange declarationRange = _Declaration.Range.Clone();
                // replace the declaration with the new one
                collection.Add(new FileChange(TextDocument.FullName, declarationRange, declaration));
                // The declaration's replacement and the assignment's removal go into the same
                // collection, so both are applied together.
                RemoveInitialization(collection);
            }

            // create replacements by applying the changes
            FileSourceRangeCollection replacements = SolriNex.File.ApplyChanges(collection, true, false);

            // set the caret position (move it onto a location last modified)
            SetCaretPosition(replacements);
        }
        /// <summary>
        /// The caret moves to the start of the first changed range. With no changed ranges it stays
        /// where it is.
        /// </summary>
        private void SetCaretPosition(FileSourceRangeCollection ranges) {
            // just move the caret to a place we know has changed
            if (ranges.Count > 0) {
                SourceRange range = ranges[0].Range;
                SolriNex.Caret.MoveTo(range.Start);
            }
        }
        private void ApplyRefactoring() {
            // A single parent undo unit wraps every edit, so one undo reverts the whole
            // refactoring. It is committed in the finally block, so the unit is closed even when
            // an edit throws.
            DevExpress.SolriNex.Interop.OLE.Helpers.ParentUndoUnit fullUndo = SolriNex.UndoStack.OpenParentUnit(rpMoveInitialization.DisplayName, true);

            try {
                // This must run before any edit, because it reads the assignment's text from the
                // document and MoveInitialization removes that text.
                string newDeclaration = GetNewDeclaration();

                // establish any code ranges necessary
                BindRanges();

                // insert the new code, applying the changes
                MoveInitialization(newDeclaration);

                // remove any "tag" code ranges added 
                RemoveBindings();
            } finally {
                SolriNex.UndoStack.CommitParentUnit(fullUndo);
            }
        }

        #endregion

        #region Object Model Event Handlers
        /// <summary>
        /// Called at the start of every availability check, so results from an earlier caret
        /// position cannot carry over.
        /// </summary>
        private void InitializeVariables() {
            _Declaration = null;
            _Assignment = null;
            _TextDocument = null;
        }
        /// <summary>
        /// Apply does nothing unless the last availability check found both a declaration and an
        /// assignment.
        /// </summary>
        private bool FieldsAreValid() {
            return _Declaration != null && _Assignment != null;
        }
        #endregion

        /// <summary>
        /// Cached on first use after each availability check. Every change targets this document's
        /// FullName.
        /// </summary>
        private TextDocument TextDocument {
            get {
                if (_TextDocument == null)
                    _TextDocument = SolriNex.Documents.ActiveTextDocument;

                return _TextDocument;
            }
        }


        #region Refactoring Details Event Handlers

        /// <summary>
        /// Recomputes all plug-in state from scratch for the current context.
        /// </summary>
        private void rpMoveInitializations_CheckAvailability(object sender, CheckAvailabilityEventArgs ea) {
            InitializeVariables();
            RefactoringContext refactoringContext = new RefactoringContext(ea);
            ea.Available = IsAvailable(refactoringContext);
        }
        private void rpMoveInitializations_Execute(object sender, ApplyRefactoringEventArgs ea) {
            if (FieldsAreValid())
                ApplyRefactoring();
        }
        
        /// <summary>
        /// Draws an arrow from the assignment up to the declaration and highlights the assignment.
        /// It depends on _Assignment and _Declaration left by the availability check, and does
        /// nothing without an active element, a text view or an assignment.
        /// </summary>
        private void rpMoveInitializationToDeclaration_ShowPreview(object sender, PrepareRefactoringPreviewEventArgs ea) {
            _CurvedCodeArrow = null;
            _BrushStrokeHighlighter = null;
            if (ea.CodeActive == null || ea.TextView == null) return;

            if (_Assignment == null)
                return;

            SourceRange range = _Assignment.Range;

            _CurvedCodeArrow = new CurvedCodeArrow();
            _BrushStrokeHighlighter = new BrushStrokeHighlighter();

            _CurvedCodeArrow.TextView = ea.TextView;
            _BrushStrokeHighlighter.TextView = ea.TextView;

            _BrushStrokeHighlighter.FillColor = RefactorColors.MoveCode;
            _CurvedCodeArrow.OutlineColor = RefactorColors.ArrowOutline;
            _CurvedCodeArrow.FillColor = RefactorColors.ArrowFill;

            Point tailPoint = ea.TextView.GetPoint(ea.CodeActive.Range.Start);
            tailPoint.Y += ea.TextView.LineHeight;
            _CurvedCodeArrow.Mirror = true;
            // The arrow starts one line above the assignment's bottom-right corner. Its other end
            // is half a line below the declaration's top-right corner.
            Point headPoint = ea.TextView.GetBottomRightPoint(range);
            headPoint.Y -= ea.TextView.LineHeight;
            Point tailPoint2 = ea.TextView.GetTopRightPoint(_Declaration.Range);
            tailPoint2.Y += ea.TextView.LineHeight / 2;

            // Keeps at least one line of height between the ends. With LineHeight 16, Y values of
            // 100 and 92 differ by 8, so the assignment end moves to 108.
            if (headPoint.Y - tailPoint2.Y < ea.TextView.LineHeight)
                headPoint.Y = tailPoint2.Y + ea.TextView.LineHeight;

            // choose the maximum the sum of column width + one space width for the Math.Max of the two ends of the arrow
            int x = System.Math.Max(headPoint.X, tailPoint2.X) + (3 * ea.TextView.SpaceWidth) / 2;
            headPoint.X = x;
            tailPoint2.X = x;

            // The tail sits at the assignment and the head at the declaration, which shows the
            // direction of the move.
            _CurvedCodeArrow.Tail = headPoint;
            _CurvedCodeArrow.Head = tailPoint2;

            _BrushStrokeHighlighter.Range = range;

            _CurvedCodeArrow.Show();
            _BrushStrokeHighlighter.Show();
        }
        /// <summary>
        /// The visuals are hidden and then cleared, so a later preview starts fresh and a second
        /// hide does nothing.
        /// </summary>
        private void rpMoveInitializationToDeclaration_HidePreview(object sender, HideRefactoringPreviewEventArgs ea) {
            if (_CurvedCodeArrow != null) {
                _CurvedCodeArrow.Hide();
                _CurvedCodeArrow = null;
            }
            if (_BrushStrokeHighlighter != null) {
                _BrushStrokeHighlighter.Hide();
                _BrushStrokeHighlighter = null;
            }
        }
        #endregion

    }
}
