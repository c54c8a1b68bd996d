/*
 * Offers three refactorings on an identifier that has no declaration: declare it as a typed local,
 * as an implicitly typed local, or as a field. Each provider's CheckAvailability handler tests the
 * element at the caret in one of two ways: as a single unqualified reference, or, for the two
 * local providers, as a whole expression statement whose result can be captured in a new local.
 * The local handlers record which case matched in _DeclareLocalStatement, and Apply and
 * PreparePreview read that flag later, so an availability check must run before them. Apply goes
 * through DeclareVariable, which builds text with GetDeclarationCode and either replaces the
 * statement or inserts the declaration at an insertion point, optionally folding an existing
 * assignment into it. PreparePreview builds the same code and strikes through the text that Apply
 * would remove.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using DevExpress.SolriNex.Core;
using DevExpress.Refactor.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.Diagnostics;
using General = DevExpress.SolriNex.Diagnostics.General;
using DevExpress.SolriNex.StructuralParser.CodeAnalysis;
using DevExpress.ZenmeRix.Constants;
using DevExpress.ZenmeRix.Localization;

namespace Code_Declare
{
    /// <summary>
    /// Summary description for Code_DeclareLocal.
    /// </summary>
    public partial class DeclareLocalPlugIn : StandardPlugIn
    {
        /// <summary>
        /// Provider for declaring an explicitly typed local; created and wired in
        /// InitializeComponent.
        /// </summary>
        private DevExpress.SolriNex.Core.CodeProvider rpDeclareLocal;
        /// <summary>
        /// Provider for declaring a field; it uses only the single-reference path.
        /// </summary>
        private DevExpress.SolriNex.Core.CodeProvider rpDeclareField;
        /// <summary>
        /// Container that owns the three providers; InitializeComponent creates it before the
        /// providers that are added to it.
        /// </summary>
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Provider for declaring an implicitly typed local, whose type comes from its initializer.
        /// </summary>
        private DevExpress.SolriNex.Core.CodeProvider rpDeclareLocalImplicit;

        #region Constructors and Destructors
        /// <summary>
        /// InitializeComponent must run first because it creates the providers that the following
        /// lines write to.
        /// </summary>
        public DeclareLocalPlugIn()
        {
            // required for Designer support
            InitializeComponent();
            LoadUserInterfaceText();
            // InitializeComponent sets CodeIssueMessage to null on every provider, so these
            // assignments must come after it to give all three the same message.
            rpDeclareLocal.CodeIssueMessage = "Undeclared element";
            rpDeclareLocalImplicit.CodeIssueMessage = "Undeclared element";
            rpDeclareField.CodeIssueMessage = "Undeclared element";
        }
        #endregion

        #region LoadUserInterfaceText
        /// <summary>
        /// Overwrites the designer's texts with strings from Loc. The typed and implicit local
        /// providers share one action hint text, so only their Description and DisplayName tell
        /// them apart.
        /// </summary>
        private void LoadUserInterfaceText()
        {
            rpDeclareLocal.ActionHintText = Loc.GetString(557, "Declare Local");
            rpDeclareLocal.Description = Loc.GetString(558, "Generates a local variable for the element reference with appropriate type.");
            rpDeclareLocal.DisplayName = Loc.GetString(557, "Declare Local");
            rpDeclareField.ActionHintText = Loc.GetString(559, "Declare Field");
            rpDeclareField.Description = Loc.GetString(560, "Generates a field variable for the element reference with appropriate type.");
            rpDeclareField.DisplayName = Loc.GetString(559, "Declare Field");
            rpDeclareLocalImplicit.ActionHintText = Loc.GetString(557, "Declare Local");
            rpDeclareLocalImplicit.Description = Loc.GetString(561, "Generates an implicit local variable for the element reference.");
            rpDeclareLocalImplicit.DisplayName = Loc.GetString(562, "Declare Local (implicit)");
        }
        #endregion

        #region InitializePlugIn
        /// <summary>
        /// No setup of its own beyond the base class; all provider wiring happens in
        /// InitializeComponent.
        /// </summary>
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

        #region InitializeComponent
        /// <summary>
        /// Designer-style setup. Each provider gets its image from the resources and its own Apply,
        /// CheckAvailability and PreparePreview handlers. All three share
        /// rpDeclareLocal_LanguageSupported. The BeginInit and EndInit calls bracket every property
        /// assignment so each component finishes initialising only once it is fully configured.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DeclareLocalPlugIn));
            this.rpDeclareLocal = new DevExpress.SolriNex.Core.CodeProvider(this.components);
            this.rpDeclareField = new DevExpress.SolriNex.Core.CodeProvider(this.components);
            this.rpDeclareLocalImplicit = new DevExpress.SolriNex.Core.CodeProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.rpDeclareLocal)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rpDeclareField)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rpDeclareLocalImplicit)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // rpDeclareLocal
            // 
            this.rpDeclareLocal.ActionHintText = "Declare Local";
            this.rpDeclareLocal.AutoActivate = true;
            this.rpDeclareLocal.AutoUndo = true;
            this.rpDeclareLocal.CodeIssueMessage = null;
            this.rpDeclareLocal.Description = "Generates a local variable for the element reference with appropriate type.";
            this.rpDeclareLocal.Image = ((Bitmap)(resources.GetObject("rpDeclareLocal.Image")));
            this.rpDeclareLocal.NeedsSelection = false;
            this.rpDeclareLocal.ProviderName = "Declare Local";
            this.rpDeclareLocal.Register = true;
            this.rpDeclareLocal.SupportsAsyncMode = false;
            this.rpDeclareLocal.LanguageSupported += new DevExpress.SolriNex.Core.LanguageSupportedEventHandler(this.rpDeclareLocal_LanguageSupported);
            this.rpDeclareLocal.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpDeclareLocal_Apply);
            this.rpDeclareLocal.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpDeclareLocal_CheckAvailability);
            this.rpDeclareLocal.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpDeclareLocal_PreparePreview);
            // 
            // rpDeclareField
            // 
            this.rpDeclareField.ActionHintText = "Declare Field";
            this.rpDeclareField.AutoActivate = true;
            this.rpDeclareField.AutoUndo = true;
            this.rpDeclareField.CodeIssueMessage = null;
            this.rpDeclareField.Description = "Generates a field variable for the element reference with appropriate type.";
            this.rpDeclareField.Image = ((Bitmap)(resources.GetObject("rpDeclareField.Image")));
            this.rpDeclareField.NeedsSelection = false;
            this.rpDeclareField.ProviderName = "Declare Field";
            this.rpDeclareField.Register = true;
            this.rpDeclareField.SupportsAsyncMode = false;
            this.rpDeclareField.LanguageSupported += new DevExpress.SolriNex.Core.LanguageSupportedEventHandler(this.rpDeclareLocal_LanguageSupported);
            this.rpDeclareField.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpDeclareField_Apply);
            this.rpDeclareField.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpDeclareField_CheckAvailability);
            this.rpDeclareField.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpDeclareField_PreparePreview);
            // 
            // rpDeclareLocalImplicit
            // 
            this.rpDeclareLocalImplicit.ActionHintText = "Declare Local";
            this.rpDeclareLocalImplicit.AutoActivate = true;
            this.rpDeclareLocalImplicit.AutoUndo = true;
            this.rpDeclareLocalImplicit.CodeIssueMessage = null;
            this.rpDeclareLocalImplicit.Description = "Generates an implicit local variable for the element reference.";
            this.rpDeclareLocalImplicit.Image = ((Bitmap)(resources.GetObject("rpDeclareLocalImplicit.Image")));
            this.rpDeclareLocalImplicit.NeedsSelection = false;
            this.rpDeclareLocalImplicit.ProviderName = "Declare Local (implicit)";
            this.rpDeclareLocalImplicit.Register = true;
            this.rpDeclareLocalImplicit.SupportsAsyncMode = false;
            this.rpDeclareLocalImplicit.LanguageSupported += new DevExpress.SolriNex.Core.LanguageSupportedEventHandler(this.rpDeclareLocal_LanguageSupported);
            this.rpDeclareLocalImplicit.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpDeclareLocalImplicit_Apply);
            this.rpDeclareLocalImplicit.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpDeclareLocalImplicit_CheckAvailability);
            this.rpDeclareLocalImplicit.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpDeclareLocalImplicit_PreparePreview);
            ((System.ComponentModel.ISupportInitialize)(this.rpDeclareLocal)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rpDeclareField)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rpDeclareLocalImplicit)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

        }
        #endregion

        /// <summary>
        /// True when the last successful availability check of a local provider matched a whole
        /// statement rather than a lone reference. The providers share this flag, and
        /// DeclareVariable and PreparePreview read it without re-checking.
        /// rpDeclareField_CheckAvailability never sets it.
        /// </summary>
        bool _DeclareLocalStatement;

        #region IsSingleLevelReference
        /// <summary>
        /// For both local kinds, any qualifier disqualifies the reference. For Field, an
        /// unqualified or this-qualified reference passes. Example: this.count passes for Field but
        /// fails for Local.
        /// </summary>
        private bool IsSingleLevelReference(LanguageElement element, DeclareObject declareObject)
        {
            Expression exp = element as Expression;
            if (exp == null)
                return false;

            IHasQualifier hasQualifier = exp as IHasQualifier;
            if (declareObject == DeclareObject.Local || declareObject == DeclareObject.LocalImplicit)
            {
                bool localMatch = (hasQualifier == null) || (hasQualifier.Qualifier == null);
                return localMatch;
            }
            else if (declareObject == DeclareObject.Field)
            {
                if (hasQualifier == null || hasQualifier.Qualifier == null)
                    return true;
                if (hasQualifier != null && hasQualifier.Qualifier is IThisReferenceExpression)
                    return true;
            }
            // Reached only for a Field reference with a qualifier other than this, or for another
            // DeclareObject value; then only a level-1 expression passes.
            int level = exp.Level;
            return (level == 1);
        }
        #endregion

        #region IsValidHasParensSelection
        /// <summary>
        /// The caret must be inside the statement but outside its parentheses, or exactly on a
        /// parenthesis boundary. Example with Foo(a, b): a caret inside Foo passes, a caret between
        /// a and b fails, and a caret at the parens' start or end passes.
        /// </summary>
        private bool IsValidHasParensSelection(SourceRange statementRange, SourceRange parensRange, SourcePoint caret)
        {
            if (statementRange.Contains(caret))
            {
                if (!parensRange.Contains(caret))
                    return true;
                if ((parensRange.Start == caret) || (parensRange.End == caret))
                    return true;
            }
            return false;
        }
        #endregion

        #region IsValidName
        /// <summary>
        /// Rejects an alias-qualified reference named global; the name is lower-cased first, so
        /// Global is rejected too.
        /// </summary>
        private bool IsValidName(ElementReferenceExpression active, DeclareObject declareObject)
        {
            if (active == null)
                return false;

            string name = active.Name;
            if (active is QualifiedAliasExpression && name.ToLower() == "global")
                return false;

            return true;
        }
        #endregion

        #region IsValidParent
        /// <summary>
        /// The reference must sit inside a method, property or event, and not anywhere within a
        /// parameter element.
        /// </summary>
        private bool IsValidParent(LanguageElement active)
        {
            if (active == null)
                return false;

            if (active.InsideMethod == false && active.InsideProperty == false && (active.InsideEvent == false))
                return false;

            LanguageElement activeParameter = active.GetParent(LanguageElementType.Parameter);
            if (activeParameter != null)
                return false;

            return true;
        }
        #endregion

        #region IsValidParentStatement
        /// <summary>
        /// A plain Statement must hold exactly one detail node, and that node must be an
        /// Expression. Other element types, such as MethodCall, pass without this check.
        /// </summary>
        private bool IsValidParentStatement(LanguageElement parentStatement)
        {
            //If there is no parent statement, don't do anything
            if (parentStatement == null)
                return false;

            if (parentStatement.ElementType == LanguageElementType.Statement)
            {
                if (parentStatement.DetailNodeCount != 1 || !(parentStatement.DetailNodes[0] is Expression))
                    return false;
            }

            return true;
        }
        #endregion

        #region IsValidReferenceSelection
        /// <summary>
        /// With no selection, any caret on the reference passes; with a selection, it must cover
        /// the reference's range exactly.
        /// </summary>
        private bool IsValidReferenceSelection(TextViewSelection selection, ElementReferenceExpression active)
        {
            if ((selection == null) || (active == null))
                return false;

            return ((!selection.Exists) || (selection.LogicalRange == active.Range));
        }
        #endregion

        #region IsValidStatementSelection
        /// <summary>
        /// With a selection, it must equal the statement's range, either with or without the
        /// trailing terminator. Without a selection, the caret rule depends on the statement's
        /// element type, and any other type fails.
        /// </summary>
        private bool IsValidStatementSelection(LanguageElement statement, TextViewSelection selection, SourcePoint caret)
        {
            if (statement == null || selection == null)
                return false;

            SourceRange statementRange = statement.Range;
            if (selection.Exists)
            {
                SourceRange logicalSelection = selection.LogicalRange;
                if (logicalSelection == statementRange)
                    return true;

                SourceRange minusTerminator = statementRange;
                // Shortens the range by the terminator's length, so selecting Foo() inside the
                // statement Foo(); also counts as selecting the statement.
                minusTerminator.End.Offset -= SolriNex.Language.StatementTerminator.Length;
                if (logicalSelection == minusTerminator)
                    return true;
            }
            else
            {
                if (statement.ElementType == LanguageElementType.Statement)
                {
                    // When called from IsAvailableStatement, IsValidParentStatement has already
                    // required exactly one detail node, so indexing [0] is backed there. An object
                    // creation applies the parenthesis rule to its argument list.
                    ObjectCreationExpression objectCreationExp = statement.DetailNodes[0] as ObjectCreationExpression;
                    if (objectCreationExp != null)
                        return IsValidHasParensSelection(statementRange, objectCreationExp.ParensRange, caret);

                    return (statementRange.Contains(caret));
                }
                else if (statement.ElementType == LanguageElementType.MethodCall)
                {
                    // A method-call statement uses the same parenthesis rule: the caret must be
                    // outside its argument list or on one of its boundaries.
                    MethodCall methodCall = statement as MethodCall;
                    SourceRange parensRange = methodCall.ParensRange;
                    return IsValidHasParensSelection(statementRange, parensRange, caret);
                }
            }

            return false;
        }
        #endregion

        #region HasDeclaration
        /// <summary>
        /// True when the reference already resolves, which hides the providers. There is one
        /// exception: a name that resolves to a class or struct declared in source, rather than in
        /// a referenced assembly, still counts as undeclared unless it is itself the qualifier of
        /// its parent, as Foo is in Foo.Bar.
        /// </summary>
        private bool HasDeclaration(ElementReferenceExpression active)
        {
            if (active == null)
                return false;

            IElement element = active.GetDeclaration(false);
            if (element == null)
                return false;
            if (element is IClassElement || element is IStructElement)
            {
                // 'A class with the same name as the object already exists'
                if (!element.InReferencedAssembly)
                {
                    IHasQualifier hasQualifier = active.Parent as IHasQualifier;
                    if (hasQualifier == null)
                        return false;

                    Expression qualifier = hasQualifier.Qualifier;
                    if (qualifier != null && qualifier.Range != active.Range)
                        return false;
                }
            }
            return true;
        }
        #endregion

        #region SetupDisplayName
        /// <summary>
        /// Adds one submenu item per candidate type when the reference's direct parent is a method
        /// call, indexer or object creation and CodeMod reports more than one type. With one type
        /// or none, no submenu is built and the type is inferred at Apply time.
        /// </summary>
        private void SetupDisplayName(CheckAvailabilityEventArgs ea, ElementReferenceExpression active)
        {
            if (active == null)
                return;

            LanguageElement parent = active.Parent;
            if (parent == null)
                return;

            LanguageElementType activeParentType = parent.ElementType;

            // Create submenu items for each object type registered with this reference.
            if (parent is IHasArguments)
            {
                if (activeParentType == LanguageElementType.MethodCall ||
                    activeParentType == LanguageElementType.IndexerExpression ||
                    activeParentType == LanguageElementType.ObjectCreationExpression ||
                    activeParentType == LanguageElementType.IndexerExpression)
                {
                    // Each submenu item's name is read back in Apply through GetSelectedType and
                    // becomes the declared type.
                    string[] types = SolriNex.CodeMod.GetElementTypes(active);
                    if (types != null && types.Length > 1)
                    {
                        foreach (string type in types)
                            ea.AddSubMenuItem(type);
                    }
                }
            }
        }
        #endregion

        #region IsAvailableSingleReference
        /// <summary>
        /// Applies the single-reference gates in order. The selection must cover the reference, the
        /// name must be valid, it must be single-level, and it must sit in a member body. It must
        /// also be unqualified or this-qualified, not alias-qualified, and still undeclared. Any
        /// failing gate makes the provider unavailable.
        /// </summary>
        private bool IsAvailableSingleReference(CheckAvailabilityEventArgs ea, DeclareObject declareObject)
        {
            ElementReferenceExpression active = ea.Element as ElementReferenceExpression;
            if (active == null)
                return false;

            if (!IsValidReferenceSelection(ea.TextView.Selection, active))
                return false;
            if (!IsValidName(active, declareObject))
                return false;
            if (!IsSingleLevelReference(active, declareObject))
                return false;
            if (!IsValidParent(active))
                return false;

            // The local kinds have already rejected any qualifier in IsSingleLevelReference, so
            // this check narrows only the Field case, to this-qualified references.
            if (active is QualifiedElementReference)
            {
                // 166930 - Methods in Partial Types not resolved correctly
                // The Refactoring cannot insert a field in a partial type unless the qualifier is a 'This' expression.
                // Note: CReferenceExpression is a base class for IDElement.
                // IDElement is the type for a reference that is qualified with an expression.
                // It's also used for array accesses such as: array[0]
                IHasQualifier qualified = active;
                if (qualified == null || !(qualified.Qualifier is IThisReferenceExpression))
                    return false;
            }

            // Alias-qualified references are never offered, whatever the provider.
            if (active is IQualifiedAliasExpression)
                return false;

            // A reference that already resolves needs no declaration.
            if (HasDeclaration(active))
                return false;

            // When an implicit local would take its value from an assignment whose right side is a
            // Void primitive expression, the provider is rejected, because an implicit variable
            // takes its type from that initializer.
            if (declareObject == DeclareObject.LocalImplicit && IsLeftSideAssignmentReference(active))
            {
                Assignment assigmentParent = active.GetParent(LanguageElementType.Assignment) as Assignment;
                if (assigmentParent != null)
                {
                    PrimitiveExpression pe = assigmentParent.Expression as PrimitiveExpression;
                    if (pe != null)
                        if (pe.PrimitiveType == PrimitiveType.Void)
                            return false;
                }
            }

            // Implicit declarations write no type, so they get no type submenu.
            if (declareObject != DeclareObject.LocalImplicit)
                SetupDisplayName(ea, active);

            return true;
        }
        #endregion

        #region IsAvailableStatement
        /// <summary>
        /// The whole-statement path. The element's nearest statement within its member must hold a
        /// single expression and match the selection or caret rules. It must sit in a member body
        /// and yield a resolvable, non-void type. A statement whose call returns void gets an empty
        /// type and is rejected.
        /// </summary>
        private bool IsAvailableStatement(CheckAvailabilityEventArgs ea)
        {
            LanguageElement active = ea.Element;
            if (active == null)
                return false;

            LanguageElement parentStatement = GetParentStatement(active);
            if (parentStatement == null)
                return false;

            if (!IsValidParentStatement(parentStatement))
                return false;

            if (!IsValidStatementSelection(parentStatement, ea.TextView.Selection, ea.Caret))
                return false;

            if (!IsValidParent(active))
                return false;

            // An empty type also stands for a type parameter that could not be turned into object,
            // or a type that did not resolve.
            string varType = GetStatementType(parentStatement);
            if (String.IsNullOrEmpty(varType))
                return false;

            return true;
        }
        #endregion

        #region DeclareVariable
        /// <summary>
        /// Builds the declaration text once and then takes one of two paths. Statement mode is used
        /// only when the flag is set and the name has no other instances; otherwise the reference
        /// path runs even after a statement match.
        /// </summary>
        private void DeclareVariable(TextDocument document, LanguageElement element, string selectedType, DeclareObject declareObject)
        {
            if (document == null || element == null)
                return;
            // Whether the name is used elsewhere decides both the mode and whether an assignment
            // can be folded into the declaration.
            bool isOtherInstancePresent = CodeHelper.OtherInstancesExist(element);
            string declarationCode = GetDeclarationCode(element, declareObject, selectedType, (_DeclareLocalStatement && !isOtherInstancePresent));
            if (_DeclareLocalStatement && !isOtherInstancePresent)
            {
                // Statement mode replaces the statement itself with a declaration whose
                // initializer is the statement's own text.
                LanguageElement parentStatement = GetParentStatement(element);
                SourceRange range = parentStatement.Range;
                DelimiterCapableBlock block = parentStatement.Parent as DelimiterCapableBlock;
                // A statement that is the unbraced body of a block, other than a case, cannot
                // simply be swapped for a declaration. The whole block is regenerated from a clone
                // whose only child is the new declaration, which keeps the block's header.
                bool isPartOfANonDelimitedBlock = (block != null && !block.HasDelimitedBlock && !(block is Case));

                if (isPartOfANonDelimitedBlock)
                {
                    range = block.Range;
                    DelimiterCapableBlock clonedBlock = block.Clone() as DelimiterCapableBlock;
                    clonedBlock.RemoveAllNodes();
                    clonedBlock.AddNode(new SnippetCodeElement(declarationCode));
                    declarationCode = CodeHelper.GenerateCode(clonedBlock);
                }

                // The deletion leaves range.Start in place, so the expansion is inserted exactly
                // where the removed text began.
                document.DeleteText(range);
                SolriNex.TextExpansions.Insert(document, range.Start, declarationCode, false, true);
            }
            else
            {
                // GetInsertionPoint may rewrite declarationCode through the ref parameter. An
                // empty point is logged and nothing is changed.
                SourcePoint insertionPoint = CodeHelper.GetInsertionPoint(element, declareObject, ref declarationCode);
                if (insertionPoint == SourcePoint.Empty)
                {
                    General.Log.SendErrorWithStackTrace("Can't define insertion point.");
                    return;
                }

                // When folding, the original assignment is deleted because its right side already
                // sits in the declaration's initializer. The trailing line terminator is removed
                // from the declaration.
                if (!isOtherInstancePresent && ShouldCombineDeclarationAndInitialization(element, declareObject))
                {
                    Assignment assignment = element.GetParent(LanguageElementType.Assignment) as Assignment;
                    if (assignment != null)
                    {
                        document.DeleteText(assignment.Range);
                        declarationCode = SolriNex.StrUtil.RemoveLastLineTerminator(declarationCode);
                        // GetDeclarationCodeForReference puts its caret command before the type,
                        // which an implicit declaration omits. A caret is therefore prefixed here
                        // so the implicit form still sets one.
                        if (declareObject == DeclareObject.LocalImplicit)
                            declarationCode = TextCommands.Caret + declarationCode;
                    }
                }
                else if (declarationCode.IndexOf(TextCommands.Caret) >= 0)
                {
                    // When the inserted code will move the caret, a success marker is first left
                    // at the reference's start.
                    SolriNex.Markers.Drop(document, element.Range.Start, MarkerStyle.Success, 0, false, true);
                }

                SolriNex.TextExpansions.Insert(document, insertionPoint, declarationCode, false, true);
            }
        }
        #endregion

        #region GetLocalVarCode
        /// <summary>
        /// Returns empty if the type, name or initializer is missing, so even an implicit statement
        /// declaration needs a resolvable type. Otherwise it produces either an implicit
        /// declaration or a typed declaration, each with varExp as its value.
        /// </summary>
        private string GetLocalVarCode(DeclareObject declareObject, string varType, string varName, Expression varExp)
        {
            if (String.IsNullOrEmpty(varType) || String.IsNullOrEmpty(varName) || varExp == null)
                return String.Empty;

            Variable varElement;
            if (declareObject == DeclareObject.LocalImplicit)
                varElement = new ImplicitVariable(varName, varExp);
            else
                varElement = new InitializedVariable(varType, varName, varExp);

            return CodeHelper.GenerateCode(varElement);
        }
        #endregion

        #region GetLocalVarName
        /// <summary>
        /// Derives the new local's name from the statement's source expression. Field-style names
        /// go through the PropertyNameFromField format, and a Get prefix is dropped when an
        /// uppercase letter follows it. The name then goes through RootFormatLocalName. An empty
        /// result or a keyword falls back to FormatLocalName applied to newVariable.
        /// </summary>
        private string GetLocalVarName(LanguageElement statement)
        {
            if (statement == null)
                return String.Empty;

            LanguageElement currentMethod = statement.GetParentMethodOrAccessor();
            if (currentMethod == null)
                return String.Empty;

            string statementName = statement.Name;
            if (statement is Statement)
            {
                Statement st = statement as Statement;
                if (st != null && st.SourceExpression != null)
                    statementName = st.SourceExpression.Name;
            }

            if (SolriNex.CodeStyle.HasFieldStyle(statementName))
                statementName = SolriNex.Strings.Get("PropertyNameFromField", statementName);

            // Example: GetCustomer becomes Customer, while Getter stays as it is because its
            // fourth character is lowercase.
            if (statementName.StartsWith("Get") && statementName.Length > 3 && Char.IsUpper(statementName[3]))
                statementName = statementName.Substring(3);

            statementName = SolriNex.Strings.Get("RootFormatLocalName", statementName);
            if (String.IsNullOrEmpty(statementName) || SolriNex.Language.IsKeyword(statementName))
                statementName = SolriNex.Strings.Get("FormatLocalName", "newVariable");

            // The name is made unique within the enclosing method or accessor. If it still equals
            // the statement's own name, compared with the language's case rules, a 1 is appended,
            // so Items can become Items1.
            string newName = NameCollision.GetUniqueNameInsideScope(currentMethod, statementName);
            if (SourceModelUtils.NamesMatch(newName, statement.Name, SolriNex.Language.IsCaseSensitive))
                newName += "1";

            // The name is wrapped as a selected field in the text expansion so the user can edit
            // it right after insertion.
            return TextCommands.FieldStart() + TextCommands.Selected(newName) + TextCommands.FieldEnd();
        }
        #endregion

        #region GetDeclarationCodeForReference
        /// <summary>
        /// Builds the declaration text for a lone reference in one of three forms. The first folds
        /// in its assignment's value. The second carries a default initializer. The third is a bare
        /// declaration; in its implicit form it gets a null initializer.
        /// </summary>
        private string GetDeclarationCodeForReference(ElementReferenceExpression active, DeclareObject declareObject, string selectedType)
        {
            if (active == null)
                return String.Empty;

            string name = active.Name;
            string type = GetVariableType(active, selectedType, declareObject);
            Variable newVariable = null;
            ElementBuilder eb = SolriNex.Language.GetActiveElementBuilder();

            if (ShouldCombineDeclarationAndInitialization(active, declareObject))
            {
                Assignment assignment = active.GetParent(LanguageElementType.Assignment) as Assignment;

                string initialValue;
                if (assignment != null)
                {
                    Expression exp = (Expression)assignment.Expression.Clone();
                    initialValue = SolriNex.Language.GenerateExpressionCode(exp);
                    // A type that came out as object is selected for overtyping; any other type
                    // gets the caret placed in front of it. The comparison is case-insensitive.
                    if (type.ToLower() == "object")
                        type = TextCommands.Selected(type);
                    else
                        type = TextCommands.Caret + type;
                }
                else
                    initialValue = GetDefaultInitialization(active, type);

                if (declareObject == DeclareObject.LocalImplicit)
                    newVariable = eb.AddImplicitVariable(null, name, initialValue);
                else
                    newVariable = eb.AddInitializedVariable(null, type, name, initialValue);
            }
            else if (ShouldHaveInitialization(active, declareObject))
            {
                string initialValue = GetDefaultInitialization(active, type);

                // A typed local or field gets the default value of its type; an implicit local
                // gets the same value as its only source of type.
                if (declareObject == DeclareObject.Local || declareObject == DeclareObject.Field)
                    newVariable = eb.AddInitializedVariable(null, type, name, initialValue);
                else if (declareObject == DeclareObject.LocalImplicit)
                    newVariable = eb.AddImplicitVariable(null, name, initialValue);
            }
            else
            {
                if (declareObject == DeclareObject.LocalImplicit)
                    newVariable = eb.AddImplicitVariable(null, name, null);
                else
                    newVariable = eb.AddVariable(null, type, name);
            }

            // Only Field declarations receive visibility and static settings here.
            SetFieldProperties(active, newVariable, declareObject);
            return eb.GenerateCode();
        }
        #endregion

        #region GetDeclarationCodeForStatement
        /// <summary>
        /// Statement mode: the statement's text, minus its terminator, becomes the initializer of a
        /// new local. For example, the statement Load(); yields a declaration initialized with
        /// Load().
        /// </summary>
        private string GetDeclarationCodeForStatement(LanguageElement active, DeclareObject declareObject)
        {
            if (active == null)
                return String.Empty;

            LanguageElement parentStatement = GetParentStatement(active);
            if (parentStatement == null)
                return String.Empty;

            string varName = GetLocalVarName(parentStatement);
            string varType = GetStatementType(parentStatement);
            string statementCode = GetStatementCode(parentStatement);
            Expression varExpression = new SnippetExpression(statementCode);
            return GetLocalVarCode(declareObject, varType, varName, varExpression);
        }
        #endregion

        #region GetDeclarationCode
        /// <summary>
        /// In reference mode, a non-reference element casts to null, and
        /// GetDeclarationCodeForReference then returns empty.
        /// </summary>
        private string GetDeclarationCode(LanguageElement active, DeclareObject declareObject, string selectedType, bool isStatement)
        {
            if (active == null)
                return String.Empty;

            if (isStatement)
                return GetDeclarationCodeForStatement(active, declareObject);

            ElementReferenceExpression activeReference = active as ElementReferenceExpression;
            return GetDeclarationCodeForReference(activeReference, declareObject, selectedType);
        }
        #endregion

        #region GetDefaultInitialization
        /// <summary>
        /// The short type name is expanded to its full name before the default value is generated
        /// for it.
        /// </summary>
        private string GetDefaultInitialization(LanguageElement start, string type)
        {
            string fullType = DefaultValueGenerator.GetFullTypeName(type);
            return DefaultValueGenerator.GenerateDefaultValueForType(start, fullType);
        }
        #endregion

        #region GetObjectType
        /// <summary>
        /// The language's object type, simplified against the active source file; GetVariableType
        /// does not use this, only ResolveStatementType for type parameters.
        /// </summary>
        private string GetObjectType()
        {
            TypeReferenceExpression typeRef = SolriNex.Language.GetObjectTypeReferenceExpression();
            if (typeRef == null)
                return String.Empty;

            SourceFile file = SolriNex.Source.ActiveSourceFile;
            typeRef = SourceModelUtils.SimplifyTypeReference(file, typeRef);
            return SolriNex.Language.GenerateExpressionCode(typeRef);
        }
        #endregion

        #region GetSelectedType
        /// <summary>
        /// Empty means no explicit choice, which makes GetVariableType infer the type. That happens
        /// with no submenu item, or with an item whose name equals the element's own name.
        /// </summary>
        private string GetSelectedType(LanguageElement active, SubMenuItem subMenuItem)
        {
            if (subMenuItem == null)
                return String.Empty;
            if ((active != null) && (active.Name == subMenuItem.Name))
                return String.Empty;
            else
                return subMenuItem.Name;
        }
        #endregion

        #region GetParentStatement
        /// <summary>
        /// The statement that holds the element (or is it), within its member; null outside one.
        /// </summary>
        private LanguageElement GetParentStatement(LanguageElement element)
        {
            // Walks up through the parents, returning the element itself if it is a Statement. It
            // stops at the first Member, so it never climbs out of the element's own member.
            for (; element != null && !(element is Member); element = element.Parent)
                if (element is Statement)
                    return element;
            return null;
        }
        #endregion

        #region GetStatementType
        /// <summary>
        /// The type of what the statement's expression gives (the object it creates, or what the
        /// method or member it calls returns); empty when that is void or not found.
        /// </summary>
        private string GetStatementType(LanguageElement statement)
        {
            // A MethodCall statement is typed through its Qualifier; a plain Statement is typed
            // through its SourceExpression; anything else has no expression.
            Expression expression = statement is MethodCall ? ((MethodCall)statement).Qualifier : statement is Statement ? ((Statement)statement).SourceExpression : null;
            ObjectCreationExpression creation = expression as ObjectCreationExpression;
            // An object creation is typed directly by the type it creates, without resolving a
            // declaration.
            if (creation != null)
                return ResolveStatementType(statement, null, creation.ObjectType);

            // For a call expression, its qualifier, the called member's reference, is resolved
            // instead, so the declaration's Type is that member's result type.
            if (expression is MethodCallExpression)
                expression = ((MethodCallExpression)expression).Qualifier;
            IElement declaration = expression == null ? null : expression.Resolve(ParserServices.SourceTreeResolver);
            IHasType typed = declaration as IHasType;
            if (typed == null)
                return String.Empty;

            return ResolveStatementType(statement, declaration, typed.Type);
        }
        #endregion

        #region GetStatementCode
        /// <summary>
        /// Reads the statement's text from the active document by range and drops a trailing
        /// terminator, so Foo(); becomes Foo(), ready to use as an initializer.
        /// </summary>
        private string GetStatementCode(LanguageElement statement)
        {
            if (statement == null)
                return String.Empty;

            TextDocument doc = SolriNex.Documents.ActiveTextDocument;
            if (doc == null)
                return String.Empty;

            string stTerm = SolriNex.Language.StatementTerminator;
            string statementCode = doc.GetText(statement.Range);
            if (statementCode.EndsWith(stTerm))
                statementCode = statementCode.Substring(0, statementCode.Length - stTerm.Length);

            return statementCode;
        }
        #endregion

        #region GetVariableType
        /// <summary>
        /// A type chosen from the submenu wins. Otherwise CodeMod infers one, and for a typed local
        /// an inferred object is wrapped as selected text so the user can overtype it.
        /// </summary>
        private string GetVariableType(ElementReferenceExpression active, string selectedType, DeclareObject declareObject)
        {
            string varType = String.Empty;

            if (!String.IsNullOrEmpty(selectedType))
            {
                varType = selectedType;
            }
            else
            {
                varType = SolriNex.CodeMod.GetElementType(active, true);
                if (declareObject == DeclareObject.Local && varType.ToLower() == "object")
                    varType = TextCommands.Selected(varType);
            }

            return varType;
        }
        #endregion

        #region IsLeftAssignmentRefrence
        /// <summary>
        /// True only for a plain = assignment whose left side has exactly the reference's range; x
        /// += 1 and a reference on the right side both give false.
        /// </summary>
        private bool IsLeftSideAssignmentReference(ElementReferenceExpression active)
        {
            if (active == null)
                return false;

            Assignment assignmentParent = active.GetParent(LanguageElementType.Assignment) as Assignment;
            if (assignmentParent == null)
                return false;

            if (assignmentParent.AssignmentOperator != AssignmentOperatorType.Assignment)
                return false;

            Expression leftSide = assignmentParent.LeftSide;
            return (leftSide != null && leftSide.Range == active.Range);
        }
        #endregion

        #region IsSingleLineIfStatement
        /// <summary>
        /// True only in a Basic language, when the assignment's parent is an If that starts on the
        /// same line as the assignment, as in a single-line If ... Then x = 1.
        /// </summary>
        private bool IsSingleLineIfStatement(ElementReferenceExpression active)
        {
            if (active == null)
                return false;

            Assignment assignmentParent = active.GetParent(LanguageElementType.Assignment) as Assignment;
            if (assignmentParent == null)
                return false;

            If ifElement = assignmentParent.Parent as If;
            if (ifElement == null || ifElement.StartLine != assignmentParent.StartLine || !SolriNex.Language.IsBasic)
                return false;

            return true;
        }
        #endregion

        #region ParentHasNoDelimitedBlock
        /// <summary>
        /// True when the assignment sits directly in a block without delimiters that is not a Case,
        /// where the assignment cannot simply be swapped for a declaration.
        /// </summary>
        private bool ParentHasNoDelimitedBlock(ElementReferenceExpression active)
        {
            if (active == null)
                return false;

            Assignment assignmentParent = active.GetParent(LanguageElementType.Assignment) as Assignment;
            if (assignmentParent == null)
                return false;

            DelimiterCapableBlock block = assignmentParent.Parent as DelimiterCapableBlock;
            return (block != null && !block.HasDelimitedBlock && !(block is Case));
        }
        #endregion

        #region ResolveStatementType
        /// <summary>
        /// Rewrites each type argument of a generic result type as simplified, namespace-stripped
        /// text. The argument list is replaced only when at least one new argument was produced.
        /// </summary>
        private static void SimplifyResultTypeArguments(LanguageElement statement, TypeReferenceExpression resultType)
        {
            if (resultType.IsGeneric && resultType.TypeArguments.Count > 0)
            {
                TypeReferenceExpressionCollection newTypeArgs = new TypeReferenceExpressionCollection();
                foreach (TypeReferenceExpression typeRef in resultType.TypeArguments)
                {
                    TypeReferenceExpression argType = typeRef.Clone() as TypeReferenceExpression;
                    argType.SetParent(statement.Parent);
                    TypeReferenceExpression simpler = SourceModelUtils.SimplifyTypeReference(statement.FileNode, typeRef);
                    if (simpler != null)
                    {
                        string translated = SolriNex.Language.GenerateExpressionCode(simpler);
                        translated = SolriNex.Source.StripNamespace(translated);
                        newTypeArgs.Add(new TypeReferenceExpression(translated));
                    }
                }

                if (newTypeArgs.Count > 0)
                {
                    resultType.TypeArguments.Clear();
                    resultType.TypeArguments.AddRange(newTypeArgs);
                }
            }
        }

        /// <summary>
        /// Turns a type reference into the text of a declarable type. A declaration from source is
        /// cloned and has its inner types processed. Delegates yield their Type. Void gives an
        /// empty string, and a type parameter gives the object type.
        /// </summary>
        private string ResolveStatementType(LanguageElement statement, IElement declaration, ITypeReferenceExpression typeRef)
        {
            if (typeRef == null)
                return String.Empty;

            if (declaration != null && !declaration.InReferencedAssembly)
            {
                LanguageElement element = declaration.ToLanguageElement();
                if (element != null)
                {
                    LanguageElement newElement = element.Clone() as LanguageElement;
                    if (SolriNex.Refactoring.ProcessInnerTypes(element, newElement))
                    {
                        newElement.SetParent(element);

                        // Passing a null declaration means the recursive call skips this branch
                        // and goes straight to resolving the type.
                        return ResolveStatementType(statement, null, (newElement as IHasType).Type);
                    }
                }
            }

            bool isArray = typeRef.IsArrayType;
            // Array-ness is recorded before the element type is resolved, because the array
            // wrapper is dropped at this step.
            typeRef = typeRef.GetElementType();
            ITypeElement type = typeRef.Resolve(ParserServices.SourceTreeResolver) as ITypeElement;
            if (type == null)
                return String.Empty;

            if (type is IDelegateElement)
                return ResolveStatementType(statement, null, (type as IDelegateElement).Type);

            if (type.FullName == "System.Void")
                return String.Empty;

            if (type.IsTypeParameter)
                return GetObjectType();

            string translatedTypeName = SolriNex.Source.StripNamespace(type);
            TypeReferenceExpression resultType = SourceModelUtils.CreateTypeReference(type);
            // The reference is parented to the statement's scope only while it is simplified, so
            // that scope's imports apply; it is then detached from the tree.
            resultType.SetParent(statement.Parent);
            resultType = SourceModelUtils.SimplifyTypeReference(statement.FileNode, resultType);
            resultType.SetParent(null);
            if (resultType.IsGeneric)
            {
                // Explicit type arguments written on the statement itself replace the ones from
                // the resolved type.
                IGenericExpression generic = statement as IGenericExpression;
                if (generic != null && generic.TypeArguments.Count > 0)
                {
                    resultType.TypeArguments.Clear();
                    foreach (ITypeReferenceExpression typeArg in generic.TypeArguments)
                    {
                        TypeReferenceExpression argType = SourceModelUtils.CreateTypeReferenceExpression(typeArg);
                        if (argType != null)
                            resultType.TypeArguments.Add(argType);
                    }
                }
            }

            SimplifyResultTypeArguments(statement, resultType);

            if (isArray)
                resultType.TypeReferenceType = TypeReferenceType.Snippet;

            return SolriNex.Language.GenerateExpressionCode(resultType);
        }
        #endregion

        #region SetFieldProperties
        /// <summary>
        /// Fields only. Visibility follows the code-style field scope, and the field is made static
        /// when the enclosing method, property or event is static.
        /// </summary>
        private void SetFieldProperties(ElementReferenceExpression active, Variable variable, DeclareObject declareObject)
        {
            if (active == null)
                return;

            if (declareObject == DeclareObject.Field && variable != null)
            {
                variable.Visibility = SolriNex.CodeStyle.ScopeField;
                Member parentMethodOrPropertyOrEvent = active.GetParentMethodOrPropertyOrEvent() as Member;
                if (parentMethodOrPropertyOrEvent != null)
                    variable.IsStatic = parentMethodOrPropertyOrEvent.IsStatic;
            }
        }
        #endregion

        #region ShouldCombineDeclarationAndInitialization
        /// <summary>
        /// Only locals combine declaration and value. The reference must be the left side of a
        /// plain assignment, not in a single-line Basic If, and not directly in an unbraced block.
        /// The name must be used nowhere else. Example: a lone count = 5; becomes one declaration
        /// initialized with 5.
        /// </summary>
        private bool ShouldCombineDeclarationAndInitialization(LanguageElement element, DeclareObject declareObject)
        {
            ElementReferenceExpression active = element as ElementReferenceExpression;
            if (active == null)
                return false;

            if (declareObject == DeclareObject.Local || declareObject == DeclareObject.LocalImplicit)
            {
                if (IsLeftSideAssignmentReference(active) && !IsSingleLineIfStatement(active) && !ParentHasNoDelimitedBlock(active))
                {
                    bool otherInstancesExist = CodeHelper.OtherInstancesExist(active);
                    return !otherInstancesExist;
                }
            }

            return false;
        }
        #endregion

        #region ShouldHaveInitialization
        /// <summary>
        /// Decides whether a non-combined declaration gets a default value. An implicit declaration
        /// always does. An out argument never does. A reference not on the left of an assignment
        /// does. A typed local on the left side does only when the name is used elsewhere.
        /// </summary>
        private bool ShouldHaveInitialization(ElementReferenceExpression active, DeclareObject declareObject)
        {
            if (active == null)
                return false;

            // Implicit variables always need an initializer
            if (declareObject == DeclareObject.LocalImplicit)
                return true;

            LanguageElement activeParent = active.Parent;
            if (activeParent == null)
                return false;

            ArgumentDirectionExpression argumentDirectionExpression = activeParent as ArgumentDirectionExpression;
            if (argumentDirectionExpression != null && argumentDirectionExpression.Direction == ArgumentDirection.Out)
                return false;

            if (!IsLeftSideAssignmentReference(active))
                return true;

            if (declareObject == DeclareObject.Local)
            {
                bool otherInstancesExist = CodeHelper.OtherInstancesExist(active);
                if (otherInstancesExist)
                    return true;
            }

            return false;
        }
        #endregion

        #region CheckAvailabilityLocal
        /// <summary>
        /// The single-reference path is tried first, so a reference that qualifies is never handled
        /// in statement mode. The flag records which path succeeded.
        /// </summary>
        private void rpDeclareLocal_CheckAvailability(object sender, CheckAvailabilityEventArgs ea)
        {
            ea.Available = false;
            if (IsAvailableSingleReference(ea, DeclareObject.Local))
            {
                _DeclareLocalStatement = false;
                ea.Available = true;
                return;
            }

            if (IsAvailableStatement(ea))
            {
                _DeclareLocalStatement = true;
                ea.Available = true;
            }
        }
        #endregion

        #region ApplyLocal
        private void rpDeclareLocal_Apply(object sender, ApplyRefactoringEventArgs ea)
        {
            // The submenu choice, if any, becomes the declared type; an empty result makes the
            // type inferred.
            string type = GetSelectedType(ea.Element, ea.SelectedSubMenuItem);
            DeclareVariable(ea.TextDocument, ea.Element, type, DeclareObject.Local);
        }
        #endregion

        #region CheckAvailabilityLocalImplicit
        private void rpDeclareLocalImplicit_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea)
        {
            // Local type inference is only supported in C# 3.0+
            if (SolriNex.VSSettings.VersionLessThan(VisualStudioVersion.VS2008))
                return;

            // Local type inference is not supported in Cpp.
            if (SolriNex.Language.IsCPlusPlus)
                return;

            // Same order as the typed local provider: the reference path first, then the
            // whole-statement path, each setting the shared flag.
            ea.Available = false;
            if (IsAvailableSingleReference(ea, DeclareObject.LocalImplicit))
            {
                _DeclareLocalStatement = false;
                ea.Available = true;
                return;
            }

            if (IsAvailableStatement(ea))
            {
                _DeclareLocalStatement = true;
                ea.Available = true;
            }
        }
        #endregion

        #region ApplyLocalImplicit
        private void rpDeclareLocalImplicit_Apply(object sender, ApplyContentEventArgs ea)
        {
            // No type is passed, since an implicit declaration writes none.
            DeclareVariable(ea.TextDocument, ea.Element, null, DeclareObject.LocalImplicit);
        }
        #endregion

        #region CheckAvailabilityField
        private void rpDeclareField_CheckAvailability(object sender, CheckAvailabilityEventArgs ea)
        {
            // Fields are offered only for lone references; this handler never sets the statement
            // flag.
            ea.Available = IsAvailableSingleReference(ea, DeclareObject.Field);
        }
        #endregion

        #region ApplyField
        private void rpDeclareField_Apply(object sender, ApplyRefactoringEventArgs ea)
        {
            // The submenu choice, if any, becomes the field's type; empty means the type is
            // inferred.
            string type = GetSelectedType(ea.Element, ea.SelectedSubMenuItem);
            DeclareVariable(ea.TextDocument, ea.Element, type, DeclareObject.Field);
        }
        #endregion

        #region PreparePreview
        /// <summary>
        /// Mirrors DeclareVariable for display. It builds the same code using the shared flag,
        /// strips expansion tags, and shows the code at the insertion point. The text that Apply
        /// would remove is struck through.
        /// </summary>
        private void PreparePreview(PrepareContentPreviewEventArgs ea, DeclareObject declareObject)
        {
            LanguageElement active = ea.Element;
            if (active == null)
                return;

            string selectedType = GetSelectedType(active, ea.SelectedSubMenuItem);
            string code = SolriNex.StrUtil.RemoveLastLineTerminator(GetDeclarationCode(active, declareObject, selectedType, _DeclareLocalStatement));

            SourcePoint insertionPoint;
            // In statement mode the preview sits at the statement's top, and the statement itself
            // is shown as removed.
            if (_DeclareLocalStatement)
            {
                LanguageElement parentStatement = GetParentStatement(active);
                SourceRange range = parentStatement.Range;
                insertionPoint = range.Top;

                ea.AddStrikethrough(range);
            }
            else
            {
                insertionPoint = CodeHelper.GetInsertionPoint(active, declareObject);
            }

            SolriNex.StrUtil.RemoveTagsForPreview(ref code);
            ea.AddCodePreview(insertionPoint, code, true);

            // For locals, a left-side assignment is struck through as well, because combining
            // deletes it.
            if (declareObject == DeclareObject.Local || declareObject == DeclareObject.LocalImplicit)
            {
                if (IsLeftSideAssignmentReference(active as ElementReferenceExpression))
                {
                    Assignment assignmentParent = active.GetParent(LanguageElementType.Assignment) as Assignment;
                    if (assignmentParent != null)
                        ea.AddStrikethrough(assignmentParent.Range);
                }
            }
        }
        #endregion

        #region AvailablePreviewHandlers
        private void rpDeclareLocal_PreparePreview(object sender, PrepareContentPreviewEventArgs ea)
        {
            PreparePreview(ea, DeclareObject.Local);
        }

        private void rpDeclareLocalImplicit_PreparePreview(object sender, PrepareContentPreviewEventArgs ea)
        {
            PreparePreview(ea, DeclareObject.LocalImplicit);
        }

        private void rpDeclareField_PreparePreview(object sender, PrepareContentPreviewEventArgs ea)
        {
            PreparePreview(ea, DeclareObject.Field);
        }
        #endregion

        /// <summary>
        /// Sets Handled to true for every language except those CodeHelper.IsAspLanguage reports,
        /// where it is set back to false.
        /// </summary>
        private void rpDeclareLocal_LanguageSupported(LanguageSupportedEventArgs ea)
        {
            ea.Handled = true;
            if (CodeHelper.IsAspLanguage(ea.LanguageID))
                ea.Handled = false;
        }

    }
}
