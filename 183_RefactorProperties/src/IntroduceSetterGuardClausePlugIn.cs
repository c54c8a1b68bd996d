/*
 * Adds an early return at the top of a property setter, taken when the field the setter assigns
 * already equals value. The setter is resolved from the element itself, the property's setter or
 * an enclosing set accessor. Availability requires an assignment with a left side, a caret on the
 * setter, its opening brace, its assignment or the property's start or name with no selection, and
 * no existing guard for the assigned name. Apply builds the guard with the active element builder,
 * inserts it before the setter's first node and reformats the setter. The preview shows the same
 * code at that point in a window that is kept in a field until HidePreview.
 */
using System;
using System.ComponentModel;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.StructuralParser.CodeAnalysis;
using DevExpress.SolriNex.Core;
using DevExpress.Refactor.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.UserControls;
using CR = DevExpress.SolriNex.Core.SolriNex;
using UI = DevExpress.Refactor.Core.UI.IntroduceSetterGuardClause;
using C = DevExpress.SolriNex.StructuralParser.SourcePoint;

namespace Refactor_Properties
{
    public class IntroduceSetterGuardClausePlugIn : StandardPlugIn
    {
        // ZenmeRix-generated code...
        #region InitializePlugIn
        public override void InitializePlugIn()
        {
            base.InitializePlugIn();
            }
        #endregion
        #region FinalizePlugIn
        public override void FinalizePlugIn()
        {
            base.FinalizePlugIn();
        }
        #endregion

        #region Dev Express User Interface Elements

        public void LoadUserInterfaceText()
        {
            this.rpIntroduceClause.DisplayName = UI.Name;
            this.rpIntroduceClause.Description = UI.Description;
            this.rpIntroduceClause.ActionHintText = UI.ActionHintText;
            }
        #endregion

        #region Constructor
        public IntroduceSetterGuardClausePlugIn()
        {
            InitializeComponent();
            LoadUserInterfaceText();
            }
        #endregion

        #region Methods

        #region InitializeComponent
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.rpIntroduceClause = new DevExpress.SolriNex.Core.CodeProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.rpIntroduceClause)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // rpIntroduceClause
            // 
            this.rpIntroduceClause.ActionHintText = "$Introduce Guard Clause";
            this.rpIntroduceClause.AutoActivate = true;
            this.rpIntroduceClause.AutoUndo = true;
            this.rpIntroduceClause.Description = "$Introduces a value changed check at the start of a property \r\nsetter, exiting " +
                    "early if the value matches the backing store.";
            this.rpIntroduceClause.ProviderName = "Introduce Setter Guard Clause";
            this.rpIntroduceClause.Register = true;
            this.rpIntroduceClause.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpIntroduceClause_CheckAvailability);
            this.rpIntroduceClause.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpIntroduceClause_PreparePreview);
            this.rpIntroduceClause.HidePreview += new DevExpress.Refactor.Core.HideRefactoringPreviewEventHandler(this.rpIntroduceClause_HidePreview);
            this.rpIntroduceClause.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpIntroduceClause_Apply);
            ((System.ComponentModel.ISupportInitialize)(this.rpIntroduceClause)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            }
        #endregion

        #region IsGuardClauseExist
        /// <summary>
        /// Delegates to PropertyHelper: any guard clause it finds for the assigned name counts as
        /// existing, so the refactoring is not offered twice.
        /// </summary>
        private bool IsGuardClauseExist(Set setter, string referenceName)
        {
            return (PropertyHelper.GetSetterGuardClause(setter, referenceName) != null);
            }
        #endregion
        #region IsValidSelection
        /// <summary>
        /// Any active selection rules the refactoring out. Otherwise the caret must sit on one of
        /// the listed spots, tested in order, and the first match returns true.
        /// </summary>
        private bool IsValidSelection(Set setter, Assignment assignment, TextViewSelection selection,
            SourcePoint caret)
        {
            if (setter == null || assignment == null || selection == null)
                return false;

            if (selection.Exists)
                return false;

            // cursor between the setter start and its name
            SourceRange declarationRange = new SourceRange(setter.Range.Start, setter.NameRange.End);
            // This covers the span from the start of the setter through its name, for example from
            // "set" up to the end of that keyword.
            if (declarationRange.Contains(caret))
                return true;

            // cursor in the block start
            SourceRange setterBlockStartRange = setter.BlockStart;
            // The brace range can be empty, for example in a language without braces, and then
            // this test is skipped.
            if (!setterBlockStartRange.IsEmpty)
            {
                if (setterBlockStartRange.Contains(caret))
                    return true;
                }

            // cursor is on setter assignment
            if (assignment.Contains(caret))
                return true;

            // check support cases
            Property property = setter.GetParentProperty();
            // A setter detached from any property skips the property-level checks and is rejected.
            if (property != null)
            {
                // cursor is on a property start range
                SourceRange propertyStartRange = CR.Source.GetStartWordRange(property);
                if (propertyStartRange.Contains(caret))
                    return true;
                // cursor is on a property name
                if (property.NameRange.Contains(caret))
                    return true;
                }

            return false;
            }
        #endregion

        #region GetAvailability

        private RefactoringAvailability GetAvailability(CheckAvailabilityEventArgs ea)
        {
            // An assignment whose left side is null has no name to guard on, so it is rejected
            // before the name lookup at the end.
            Set setter = GetActiveSetter(ea.Element);
            if (setter == null)
                return RefactoringAvailability.None;

            Assignment assignment = PropertyHelper.GetSetterAssignment(setter);
            if (assignment == null || assignment.LeftSide == null)
                return RefactoringAvailability.None;

            if (!IsValidSelection(setter, assignment, ea.TextView.Selection, ea.Caret))
                return RefactoringAvailability.None;

            if (IsGuardClauseExist(setter, assignment.LeftSide.Name))
                return RefactoringAvailability.None;

            return RefactoringAvailability.Available;
            }
        #endregion
        #region GetActiveSetter
        /// <summary>
        /// Lookup order: the element is itself a set accessor, or it is a property whose Setter is
        /// used, or its nearest set-accessor parent is used. A property without a setter falls
        /// through to the parent search.
        /// </summary>
        private Set GetActiveSetter(LanguageElement element)
        {
            if (element == null)
                return null;

            Set setter = element as Set;
            if (setter == null && element is Property)
                setter = ((Property)element).Setter;
            if (setter == null)
                setter = element.GetParent(LanguageElementType.PropertyAccessorSet) as Set;

            return setter;
            }
        #endregion
        #region GetGuardClauseCode
        /// <summary>
        /// For a setter "field = value;" this builds "if (field == value) return;" in the active
        /// language.
        /// </summary>
        private string GetGuardClauseCode(Assignment assignment)
        {
            if (assignment == null)
                return string.Empty;
            ElementBuilder builder = CR.Language.GetActiveElementBuilder();
            // The left side is cloned so the condition does not reuse the assignment's own node.
            Expression left = (Expression)assignment.LeftSide.Clone();
            Expression checkCondition;
            // In Visual Basic, a reference-typed target is compared with Is, a reference test, and
            // every other case uses equality.
            if (ShouldUseIsCheck(assignment.LeftSide))
                checkCondition = new Is(left, new SnippetExpression("value"));
            else
                checkCondition = builder.BuildRelationalOperation(left, RelationalOperator.Equality, "value");
            If _if = builder.AddIf(null, checkCondition);
        builder.AddReturn(_if);
            return builder.GenerateCode();
            }
        #endregion
        #region GetInsertionPoint
        /// <summary>
        /// The guard goes before the setter's first child node. Callers reach this only after
        /// finding a setter assignment, so Nodes holds at least one entry.
        /// </summary>
        private SourcePoint GetInsertionPoint(Set setter)
        {
            if (setter == null)
                return SourcePoint.Empty;

            return ((LanguageElement)setter.Nodes[0]).Range.Top;
            }
        #endregion
        #region ShouldUseIsCheck
        /// <summary>
        /// Returns true only in Visual Basic, and only when the left side's declaration has a type
        /// that resolves to a reference type. Any step that fails to resolve gives false.
        /// </summary>
        private bool ShouldUseIsCheck(Expression leftSide)
        {
            if (leftSide == null)
                return false;
            if (!CR.Language.IsBasic)
                return false;
            
            IElement declaration = leftSide.GetDeclaration();
            if (declaration == null)
                return false;

            IHasType hasType = declaration as IHasType;
            if (hasType == null)
                return false;

            ITypeReferenceExpression type = hasType.Type;
            if (type != null)
            {
                ITypeElement typeElement = type.Resolve(ParserServices.SourceTreeResolver) as ITypeElement;
                return DefaultValueGenerator.IsReferenceType(typeElement);
                }
            return false;
            }
        #endregion

        #region IntroduceSetterGuardClause
        /// <summary>
        /// The setter's range is cloned and bound to the document before the insert, so the later
        /// formatting also covers the new guard lines. The bindings are removed afterwards.
        /// </summary>
        private void IntroduceSetterGuardClause(TextDocument document, Set setter, SourcePoint insertionPoint, string guardClause)
        {
            if (document == null || setter == null || CR.StrUtil.IsNullOrEmpty(guardClause))
                return;

            SourceRange expandedSetterRange = setter.Range.Clone();
            expandedSetterRange.BindToCode(document);

            document.InsertText(insertionPoint, guardClause);
            document.Format(expandedSetterRange);
							expandedSetterRange.RemoveAllBindings();
							}
        #endregion
        #region ApplyRefactoring
        /// <summary>
        /// Each failing step is logged and the method returns without editing. The availability
        /// checks are repeated here because Apply receives only the element.
        /// </summary>
        private void ApplyRefactoring(TextDocument document, LanguageElement element)
        {
            if (document == null)
            {
                DevExpress.Refactor.Diagnostics.Log.SendErrorWithStackTrace("Active TextDocument is null.");
                return;
            }

            Set setter = GetActiveSetter(element);
            if (setter == null)
            {
                DevExpress.Refactor.Diagnostics.Log.SendErrorWithStackTrace("Active Setter is null.");
                return;
            }

            Assignment assignment = PropertyHelper.GetSetterAssignment(setter);
            if (assignment == null)
            {
                DevExpress.Refactor.Diagnostics.Log.SendErrorWithStackTrace("Assignment doesn't exist.");
                return;
            }

            // The insertion point is taken before the insert, since its position refers to the
            // unchanged text.
            SourcePoint insertionPoint = GetInsertionPoint(setter);
            string guardClause = GetGuardClauseCode(assignment);
            IntroduceSetterGuardClause(document, setter, insertionPoint, guardClause);
            }
        #endregion

        #region Events

        private void rpIntroduceClause_CheckAvailability(object sender, CheckAvailabilityEventArgs ea)
        {
            ea.Availability = GetAvailability(ea);
            }

        private void rpIntroduceClause_Apply(object sender, ApplyRefactoringEventArgs ea)
        {
            ApplyRefactoring(ea.TextDocument, ea.Element);
            }

        /// <summary>
        /// The preview text has its last line terminator trimmed, while the inserted text keeps it
        /// so the following statement stays on its own line.
        /// </summary>
        private void rpIntroduceClause_PreparePreview(object sender, PrepareRefactoringPreviewEventArgs ea)
        {
            Set setter = GetActiveSetter(ea.Element);
            if (setter == null)
                return;
            Assignment assignment = PropertyHelper.GetSetterAssignment(setter);
            if (assignment == null)
                return;
            SourcePoint insertionPoint2 = GetInsertionPoint(setter);
            string guardClause2 = CR.StrUtil.RemoveLastLineTerminator(GetGuardClauseCode(assignment));
            // Each preparation creates a new window and stores it in _CodePreviewWindow for
            // HidePreview.
            _CodePreviewWindow = new CodePreviewWindow(ea.TextView, insertionPoint2, true);
            _CodePreviewWindow.AddCode(guardClause2);
            _CodePreviewWindow.ShowPreview();
            }

        private void rpIntroduceClause_HidePreview(object sender, HideRefactoringPreviewEventArgs ea)
        {
            // A null check is needed because PreparePreview can return before creating a window.
            // The field is reset so a later hide does nothing.
            if (_CodePreviewWindow != null)
            {
                _CodePreviewWindow.HidePreview();
                _CodePreviewWindow = null;
                }
            }

        #endregion

        #endregion

        #region Fields
        private DevExpress.SolriNex.Core.CodeProvider rpIntroduceClause;
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Null whenever no preview is shown.
        /// </summary>
        private CodePreviewWindow _CodePreviewWindow = null;
        #endregion
    }
}
