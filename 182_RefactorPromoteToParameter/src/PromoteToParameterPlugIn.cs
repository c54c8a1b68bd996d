/*
 * Adds two refactoring providers that promote a string literal, a field reference or a local
 * variable to a new parameter of the enclosing method. The second provider shares the availability
 * rules but hands the edit to VSRefactorPromoteLocalVariable. GetActiveElement records in
 * _PromoteToParameterType which case applies, and most helpers branch on it, so it must run before
 * them. Applying queues call-site and prototype edits as file changes, and queues signature,
 * reference and doc-comment text as parallel text and point lists inserted at the end.
 * GetParamPoint stores the new parameter's placement in _ParamLocation, which the signature, call
 * arguments and prototype all follow.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Runtime;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Core.Replacement;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.Refactor.Core;
using DevExpress.Refactor.Diagnostics;

namespace Refactor_PromoteToParameter
{
    partial class PromoteToParameterPlugIn : StandardPlugIn
    {
        #region Constructor
        public PromoteToParameterPlugIn()
        {
            InitializeComponent();
            // Must follow InitializeComponent, because it sets properties on the provider fields,
            // which stay null until that call creates them.
            LoadUserInterfaceText();
        }
        #endregion

        #region Designer generated code - DO NOT TOUCH!!!
        /// <summary>
        /// Provider for the plug-in's own promotion of literals, field references and locals; its
        /// Apply handler does the editing itself.
        /// </summary>
        private RefactoringProvider rpPromoteToParameter;
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Provider that runs the same availability rules with the VS flag set but delegates Apply
        /// to VSRefactorPromoteLocalVariable; it also reuses the first provider's preview handler.
        /// </summary>
        private RefactoringProvider rpVSPromoteToParameter;

        /// <summary>
        /// Overwrites the designer's strings with shared UI text; the VS provider's description
        /// becomes the promotion description, a space, then the Visual Studio refactoring
        /// description.
        /// </summary>
        public void LoadUserInterfaceText()
        {
            this.rpPromoteToParameter.DisplayName = DevExpress.Refactor.Core.UI.PromoteToParameter.Name;
            this.rpPromoteToParameter.Description = DevExpress.Refactor.Core.UI.PromoteToParameter.Description;
            this.rpPromoteToParameter.ActionHintText = DevExpress.Refactor.Core.UI.PromoteToParameter.Name;

            this.rpVSPromoteToParameter.Image = DevExpress.SolriNex.Core.SolriNex.Resources.VisualStudioIcon;
            this.rpVSPromoteToParameter.Description =
                DevExpress.Refactor.Core.UI.PromoteToParameter.Description
                + " "
                + DevExpress.Refactor.Core.UI.VisualStudioCSRefactoring.Description;
        }

        /// <summary>
        /// Adds nothing to the base start-up or shutdown.
        /// </summary>
        public override void InitializePlugIn()
        {
            base.InitializePlugIn();
        }

        public override void FinalizePlugIn()
        {
            base.FinalizePlugIn();
        }

        /// <summary>
        /// Creates both providers in one container and sets them up between BeginInit and EndInit.
        /// Both are registered and auto-activated, need no selection and don't run in async mode.
        /// Each gets its own language, availability and apply handlers, while both PreparePreview
        /// events go to rpPromoteToParameter_PreparePreview.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();

            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PromoteToParameterPlugIn));
            this.rpPromoteToParameter = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
            this.rpVSPromoteToParameter = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.rpPromoteToParameter)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rpVSPromoteToParameter)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // rpPromoteToParameter
            // 
            this.rpPromoteToParameter.ActionHintText = "";
            this.rpPromoteToParameter.AutoActivate = true;
            this.rpPromoteToParameter.AutoUndo = false;
            this.rpPromoteToParameter.Description = resources.GetString("rpPromoteToParameter.Description");
            this.rpPromoteToParameter.Image = ((System.Drawing.Bitmap)(resources.GetObject("rpPromoteToParameter.Image")));
            this.rpPromoteToParameter.ImageBackColor = System.Drawing.Color.FromArgb(((int)(0)), ((int)(254)), ((int)(0)));
            this.rpPromoteToParameter.NeedsSelection = false;
            this.rpPromoteToParameter.ProviderName = "Promote to Parameter";
            this.rpPromoteToParameter.Register = true;
            this.rpPromoteToParameter.SupportsAsyncMode = false;
            this.rpPromoteToParameter.LanguageSupported += new LanguageSupportedEventHandler(rpPromoteToParameter_LanguageSupported);
            this.rpPromoteToParameter.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpPromoteToParameter_Apply);
            this.rpPromoteToParameter.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpPromoteToParameter_CheckAvailability);
            this.rpPromoteToParameter.PreparePreview += new PrepareRefactoringPreviewEventHandler(this.rpPromoteToParameter_PreparePreview);
            // 
            // rpVSPromoteToParameter
            // 
            this.rpVSPromoteToParameter.ActionHintText = "";
            this.rpVSPromoteToParameter.AutoActivate = true;
            this.rpVSPromoteToParameter.AutoUndo = false;
            this.rpVSPromoteToParameter.Description = resources.GetString("rpVSPromoteToParameter.Description");
            this.rpVSPromoteToParameter.DisplayName = "Promote Local Variable to Parameter";
            this.rpVSPromoteToParameter.Image = ((System.Drawing.Bitmap)(resources.GetObject("rpVSPromoteToParameter.Image")));
            this.rpVSPromoteToParameter.ImageBackColor = System.Drawing.Color.FromArgb(((int)(0)), ((int)(254)), ((int)(0)));
            this.rpVSPromoteToParameter.NeedsSelection = false;
            this.rpVSPromoteToParameter.ProviderName = "Promote Local Variable to Parameter (VS)";
            this.rpVSPromoteToParameter.Register = true;
            this.rpVSPromoteToParameter.SupportsAsyncMode = false;
            this.rpVSPromoteToParameter.LanguageSupported += new LanguageSupportedEventHandler(rpVSPromoteToParameter_LanguageSupported);
            this.rpVSPromoteToParameter.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpVSPromoteToParameter_Apply);
            this.rpVSPromoteToParameter.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpVSPromoteToParameter_CheckAvailability);
            this.rpVSPromoteToParameter.PreparePreview += new PrepareRefactoringPreviewEventHandler(this.rpPromoteToParameter_PreparePreview);
            ((System.ComponentModel.ISupportInitialize)(this.rpPromoteToParameter)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rpVSPromoteToParameter)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
        }
        #endregion

        #region Element Validation
        /// <summary>
        /// Reports whether any element in the list resolves to a local variable declaration.
        /// Entries that are not language elements are skipped, and a null or empty list gives
        /// false.
        /// </summary>
        bool HasLocalDeclarations(IList references)
        {
            if (references == null || references.Count == 0)
                return false;

			for (int i = 0; i < references.Count; i++)
			{
				LanguageElement element = references[i] as LanguageElement;
				if (element == null)
					continue;

				IVariableDeclarationStatement localDeclarationStatement = element.GetDeclaration() as IVariableDeclarationStatement;
				if (localDeclarationStatement != null && localDeclarationStatement.IsLocal)
					return true;
			}

            return false;
        }

        /// <summary>
        /// Rejects a null active element, and one that sits inside a named argument or inside a
        /// variable declaration statement.
        /// </summary>
        bool IsValidActiveParent(LanguageElement active)
        {
            if (active == null)
                return false;

            if (active.GetParent(LanguageElementType.NamedParam) != null)
                return false;

            if (active.GetParent(LanguageElementType.VarDeclStatement) != null)
                return false;

            return true;
        }

        /// <summary>
        /// True only when the reference resolves to a variable declaration that is a field;
        /// GetActiveElement relies on this to pick the field-reference case.
        /// </summary>
        bool IsValidFieldReference(ElementReferenceExpression element)
        {
            if (element == null)
                return false;

            IVariableDeclarationStatement varDeclarationStatement = element.GetDeclaration() as IVariableDeclarationStatement;
            if (varDeclarationStatement == null)
                return false;

            return varDeclarationStatement.IsField;
        }

        /// <summary>
        /// Checks that a local's initializer can be copied to call sites, since
        /// GetActiveElementExpression clones it into every call as the new argument. Stackalloc
        /// array creation is refused, and so are array initializers in C++.
        /// </summary>
        bool IsValidExpression(InitializedValue variable)
        {
            if (variable == null)
                return false;

            Expression expression = variable.Expression;
            if (expression is ArrayCreateExpression)
                if ((expression as ArrayCreateExpression).IsStackAlloc)
                    return false;

            if (expression is ArrayInitializerExpression)
                if (SolriNex.Language.IsCPlusPlus)
                    return false;

            // An initializer that names another local of this method would not compile at a call
            // site, where that local does not exist. Two searches run: one for plain element
            // references and one for the references NearestElementDetection finds.
            LanguageElementCollection references = SolriNex.Refactoring.FindAllLanguageElements(expression, LanguageElementType.ElementReferenceExpression);
            if (HasLocalDeclarations(references))
                return false;

            ArrayList typedReferences = NearestElementDetection.GetExpressionReferences(expression);
            if (HasLocalDeclarations(typedReferences))
                return false;

            return true;
        }

        /// <summary>
        /// A variable with no parent is rejected, and one that is not among its parent's detail
        /// nodes is accepted. When the parent does hold it as a detail node, it is rejected for a
        /// using, foreach, for, catch or fixed parent and accepted for any other parent.
        /// </summary>
        bool IsValidVariableParent(Variable variable)
        {
            LanguageElement parent = variable.Parent;
            if (parent == null)
                return false;

            if (!parent.HasInDetails(variable))
                return true;

            if (parent is UsingStatement)
                return false;

            if (parent is ForEach)
                return false;

            if (parent is For)
                return false;

            if (parent is Catch)
                return false;

            if (parent is Fixed)
                return false;

            return true;
        }

        /// <summary>
        /// Finds the nearest enclosing assignment and tests whether its left side covers the
        /// reference. In a = b + a, the first a is covered and the second is not.
        /// </summary>
        bool IsInsideAssignmentLeftSide(LanguageElement reference)
        {
            if (reference == null)
                return false;
            Assignment assignment = reference.GetParent(LanguageElementType.Assignment) as Assignment;
            if (assignment == null)
                return false;

            Expression leftSide = assignment.LeftSide;
            if (leftSide != null)
                return leftSide.Range.Contains(reference.Range);

            return false;
        }

        /// <summary>
        /// True when the reference is the direct operand of an out or ref argument expression.
        /// </summary>
        bool IsRefArgumentDirectionExpr(LanguageElement reference)
        {
            if (reference == null)
                return false;
            ArgumentDirectionExpression argDirectionExpr = reference.Parent as ArgumentDirectionExpression;
            if (argDirectionExpr == null)
                return false;
            return argDirectionExpr.Direction == ArgumentDirection.Out ||
                    argDirectionExpr.Direction == ArgumentDirection.Ref;
        }

        /// <summary>
        /// Scans every reference to the field inside the method for a write: an assignment target,
        /// an out or ref argument, or an argument to a by-reference parameter. A written field is
        /// not promoted, because those writes would then change the parameter instead of the field.
        /// </summary>
        bool AreAssignmentsToFieldExist(Method scope, Variable declaration)
        {
            if (scope == null || declaration == null)
                return false;

            IElementCollection references = declaration.FindAllReferences(scope);
            if (references == null)
                return false;
            
            LanguageElementCollection refs = references.ToLanguageElementCollection();
            foreach (LanguageElement reference in refs)
            {
                if (IsInsideAssignmentLeftSide(reference))
                    return true;
                if (IsRefArgumentDirectionExpr(reference))
                    return true;
                if (IsByRefArgument(reference))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Availability rule for a field or constant reference: there must be no selection, the
        /// caret must be inside the reference, and the only qualifier allowed is this.
        /// </summary>
        bool CanPromoteToParameter(ElementReferenceExpression reference, Method scope, SourcePoint caretPos)
        {
            if (reference == null || scope == null)
                return false;

            if (SolriNex.TextViews.Active.Selection.Exists)
                return false;

            if (!reference.Range.Contains(caretPos))
                return false;

            {
                // Note that we support "this" as the only qualifier.
            	ElementReferenceExpression elementReference = reference;
            	if (elementReference != null)
            	{
					Expression qualifier = elementReference.Qualifier;
					if (qualifier != null)
						if (!(qualifier is ThisReferenceExpression))
							return false;
            	}
            }

            // The declaration must resolve to a variable that is a field or a Const; a Const
            // passes even when IsField is false.
            IElement declaration = reference.GetDeclaration();
            Variable variable = null;
            if (declaration != null)
                variable = declaration.ToLanguageElement() as Variable;

            if (variable == null)
                return false;

            if (!variable.IsField)
                if (!(variable is Const))
                    return false;

            if (AreAssignmentsToFieldExist(scope, variable))
                return false;

            return true;
        }

        /// <summary>
        /// Availability rule for a literal. It is never offered for the VS provider, nor for a
        /// literal anywhere inside a method call expression. With a selection, the selection must
        /// match the literal's name range exactly; without one it is always offered.
        /// </summary>
        bool CanPromoteToParameter(PrimitiveExpression active, bool selectionExists, SourceRange selectionRange, bool isVSRefactoring)
        {
            if (active == null)
                return false;

            if (isVSRefactoring)
                return false;

            LanguageElement scope = active.GetParent(LanguageElementType.MethodCallExpression);
            if (scope != null)
                return false;

            if (selectionExists)
                if (selectionRange == active.NameRange)
                    return true;

            if (!selectionExists)
                return true;

            return false;
        }

        /// <summary>
        /// Availability rule for a local variable. Any selection must cover exactly the variable's
        /// name, and the caret must be inside the name or at the start of the variable's range.
        /// </summary>
        bool CanPromoteToParameter(Variable variable, Method scope, SourcePoint caretPos, bool isVSRefactoring)
        {
            if (variable == null || scope == null)
                return false;
            TextViewSelection selection = SolriNex.TextViews.Active.Selection;
            if (selection.Exists)
                if (variable.NameRange != selection.LogicalRange)
                    return false;

            if (!variable.NameRange.Contains(caretPos))
                if (!(variable.Range.Start == caretPos))
                    return false;

            // The VS provider takes only locals with an initial value. The plug-in's own provider
            // also allows an uninitialized local, and calls then receive an empty snippet as the
            // argument.
            if (isVSRefactoring)
                if (!(variable is InitializedValue))
                    return false;

            if (variable is InitializedValue)
                if (!IsValidExpression(variable as InitializedValue))
                    return false;

            if (!IsValidVariableParent(variable))
                return false;

            // Refuses a local whose type resolves to a declaration with a lower visibility value
            // than the enclosing type. When either type cannot be found, the check passes.
            string name = variable.GetTypeName();
            ITypeElement variableType = SolriNex.Source.FindType(name);
            TypeDeclaration enclosingType = scope.GetParentClassInterfaceStructOrModule() as TypeDeclaration;
            if (variableType != null && enclosingType != null)
                if (variableType.Visibility < enclosingType.Visibility)
                    return false;

            // A parameter's type has to be writable in the signature, so a type that contains an
            // anonymous type is refused.
            TypeReferenceExpression typeExpression = this.GetParamType(variable);
            if (SolriNex.Source.ContainsAnonymousType(typeExpression))
                return false;

            return true;
        }
        #endregion

        #region Helpers
        /// <summary>
        /// Runs the checks shared by both providers. GetActiveElement picks and stores the case,
        /// and the enclosing method must exist and must not be an operator, partial, Overloads or
        /// InitializeComponent. The switch then applies the rule for that case, and any failure
        /// gives None.
        /// </summary>
        RefactoringAvailability GetAvailability(CheckAvailabilityEventArgs ea, bool isVSRefactoring)
        {
            LanguageElement active = this.GetActiveElement(ea.Element);
            if (active == null)
                return RefactoringAvailability.None;
            if (!this.IsValidActiveParent(active))
                return RefactoringAvailability.None;

            Method scope = this.GetActiveElementScope(active) as Method;
            if (scope == null)
                return RefactoringAvailability.None;

            if (scope.HasCharacteristics(MethodCharacteristics.IsAnyOperator))
                return RefactoringAvailability.None;

            if (scope.IsPartial || scope.IsOverloads)
                return RefactoringAvailability.None;

            if (scope.IsInitializeComponent())
                return RefactoringAvailability.None;

            // _PromoteToParameterType was set by the GetActiveElement call at the top; None
            // matches no case and falls through to the final return.
            switch (this._PromoteToParameterType)
            {
                case PromoteToParameterType.FieldReference:
                    if (this.CanPromoteToParameter(active as ElementReferenceExpression, scope, ea.Caret))
                        return RefactoringAvailability.Available;
                    break;
                case PromoteToParameterType.LocalDeclaration:
                    if (this.CanPromoteToParameter(active as Variable, scope, ea.Caret, isVSRefactoring))
                        return RefactoringAvailability.Available;
                    break;
                case PromoteToParameterType.PrimitiveExpression:
                    if (this.CanPromoteToParameter(active as PrimitiveExpression, ea.SelectionExists, ea.SelectionRange, isVSRefactoring))
                        return RefactoringAvailability.Available;
                    break;
            }

            return RefactoringAvailability.None;
        }

        /// <summary>
        /// Lists the spots that the parameter name will replace. A literal yields only itself;
        /// otherwise the list is every reference to the local or field inside its method.
        /// References inside calls to the method being changed are then dropped.
        /// </summary>
        LanguageElementCollection CollectLocalReferences(LanguageElement active)
        {
            if (active == null)
                return LanguageElementCollection.Empty;

            LanguageElementCollection references;
            if (active is PrimitiveExpression)
            {
                references = new LanguageElementCollection();
                references.Add(active);
            }
            else
            {
                LanguageElement scope = GetActiveElementScope(active);
                LanguageElement declaration = GetActiveElementDeclaration(active);
                references = this.FindReferences(scope, declaration);
            }
            if (references == null || references.Count == 0)
                return LanguageElementCollection.Empty;

            LanguageElementCollection methodCallReferences = this.CollectMethodReferences(active);
            if (methodCallReferences == null || methodCallReferences.Count == 0)
                return references;

            // Remove all matches inside a method call reference - these references will be handled when refactoring that method.
            for (int i = references.Count - 1; i >=0; i--)
                foreach(LanguageElement mcr in methodCallReferences)
                    if (mcr.Range.Contains(references[i].Range))
                    {
                        // The loop runs backwards so RemoveAt does not shift indexes still to be
                        // visited; break stops at the first call that contains the reference.
                        references.RemoveAt(i);
                        break;
                    }
            return references;
        }

        /// <summary>
        /// Finds references to the method that contains the active element. A private method is
        /// searched for in its containing type, and any other method in the whole solution.
        /// </summary>
        LanguageElementCollection CollectMethodReferences(LanguageElement active)
        {
            if (active == null)
                return LanguageElementCollection.Empty;

            LanguageElement declaration = this.GetActiveElementScope(active);
            LanguageElement scope = this.GetMethodReferencesScope(declaration as Method);
            return this.FindReferences(scope, declaration);
        }

        /// <summary>
        /// Returns an empty collection when either argument is null, so callers get a collection in
        /// that case.
        /// </summary>
        LanguageElementCollection FindReferences(LanguageElement scope, LanguageElement declaration)
        {
            if (scope == null || declaration == null)
                return LanguageElementCollection.Empty;

            ReferenceSearcher refSearcher = new ReferenceSearcher();
            return refSearcher.FindReferences(scope, declaration);
        }

        /// <summary>
        /// Decides which of the three promotions applies and stores it in _PromoteToParameterType.
        /// The field is reset to None first, so a failed match leaves no stale case. A string
        /// literal wins, then a reference to a field, then the variable the element is or sits in;
        /// a non-string literal falls through to the variable test.
        /// </summary>
        LanguageElement GetActiveElement(LanguageElement element)
        {
            this._PromoteToParameterType = PromoteToParameterType.None;

            if (element == null)
                return null;

            PrimitiveExpression theStringPrimitiveExpression = element as PrimitiveExpression;
            if (theStringPrimitiveExpression != null && theStringPrimitiveExpression.PrimitiveType == PrimitiveType.String)
            {
                this._PromoteToParameterType = PromoteToParameterType.PrimitiveExpression;
                return theStringPrimitiveExpression;
            }

            if (element is ElementReferenceExpression)
                if (this.IsValidFieldReference(element as ElementReferenceExpression))
                {
                    this._PromoteToParameterType = PromoteToParameterType.FieldReference;
                    return element;
                }

            Variable variable = this.GetActiveVariable(element);
            if (variable != null)
            {
                this._PromoteToParameterType = PromoteToParameterType.LocalDeclaration;
                return variable;
            }

            return null;
        }

        /// <summary>
        /// For a local, the active element is already the declaration; for a field reference the
        /// declaration is resolved. A literal has no declaration and gives null.
        /// </summary>
        LanguageElement GetActiveElementDeclaration(LanguageElement active)
        {
            if (active == null)
                return null;

            if (this._PromoteToParameterType == PromoteToParameterType.LocalDeclaration)
                return active;

            if (this._PromoteToParameterType == PromoteToParameterType.FieldReference)
            {
                IElement element = active.GetDeclaration();
                if (element != null)
                    return element.ToLanguageElement();
            }

            return null;
        }

        /// <summary>
        /// Formats the name through the PropertyNameFromLocal or PropertyNameFromField string
        /// entry, depending on the case; a literal keeps its own name.
        /// </summary>
        string GetActiveElementName(LanguageElement active)
        {
            if (active == null)
                return string.Empty;

            string name = active.Name;
            string paramName = name;
            if (this._PromoteToParameterType == PromoteToParameterType.LocalDeclaration)
                paramName = SolriNex.Strings.Get("PropertyNameFromLocal", name);
            else if (this._PromoteToParameterType == PromoteToParameterType.FieldReference)
                paramName = SolriNex.Strings.Get("PropertyNameFromField", name);

            return paramName;
        }

        /// <summary>
        /// The promotion always targets the method that encloses the active element.
        /// </summary>
        LanguageElement GetActiveElementScope(LanguageElement active)
        {
            if (active == null)
                return null;

            return active.GetParentMethod();
        }

        /// <summary>
        /// Returns the element itself if it is a variable; otherwise it returns the nearest
        /// statement or variable above it, if that is a variable.
        /// </summary>
        Variable GetActiveVariable(LanguageElement element)
        {
            if (element == null)
                return null;
            if (element is Variable)
                return element as Variable;

            return element.GetParentStatementOrVariable() as Variable;
        }

        /// <summary>
        /// Generates source text for an element and drops the final line terminator, so the text
        /// can be spliced into a line.
        /// </summary>
        string GetElementCode(LanguageElement element)
        {
            if (element == null)
                return string.Empty;

            string elementCode = SolriNex.Language.GenerateElement(element);
            return SolriNex.StrUtil.RemoveLastLineTerminator(elementCode);
        }

        /// <summary>
        /// Infers the type of an implicitly typed local from its initializer. Built-in types come
        /// back as their short language name and other types without their namespace. A missing
        /// variable or initializer falls back to the object type.
        /// </summary>
        TypeReferenceExpression GetImplicitVariableType(ImplicitVariable variable)
        {
            if (variable == null)
                return ObjectType;

            Expression implicitExtressionType = variable.Expression;
            if (implicitExtressionType == null)
                return ObjectType;

            string typeName = SolriNex.Refactoring.GetExpressionTypeName(implicitExtressionType);
            if (SolriNex.Language.IsBuiltInType(typeName))
                return new TypeReferenceExpression(SolriNex.Language.GetSimpleName(typeName));

            return new TypeReferenceExpression(SolriNex.Source.StripNamespace(typeName));
        }

        /// <summary>
        /// Picks the separators around the inserted parameter from _ParamLocation, so GetParamPoint
        /// must run first. Start puts the parameter before the first existing one, followed by a
        /// comma; Middle and End put it after a parameter, preceded by a comma; Single needs none.
        /// </summary>
        void GetParamAdditionalCode(out string startCode, out string endCode)
        {
            startCode = string.Empty;
            endCode = string.Empty;
            switch (this._ParamLocation)
            {
                case ParamLocation.Start:
                    endCode = ", ";
                    break;
                case ParamLocation.Middle:
                    startCode = ", ";
                    break;
                case ParamLocation.End:
                    startCode = ", ";
                    break;
            }
        }

        /// <summary>
        /// Wraps the generated declaration in those separators; for End, a parameter count becomes
        /// ", int count".
        /// </summary>
        string GetParamCode(LanguageElement scope, Param param)
        {
            if (scope == null || param == null)
                return string.Empty;

            string startCode, endCode;
            this.GetParamAdditionalCode(out startCode, out endCode);
            string paramCode = this.GetElementCode(param);
            return startCode + paramCode + endCode;
        }

        /// <summary>
        /// Returns None for every element, so the new parameter is declared without ref or out and
        /// calls pass a plain value.
        /// </summary>
        private ArgumentDirection GetParamDirection(LanguageElement active)
        {
            return ArgumentDirection.None;
        }

        private ArgumentDirection GetParamDirectionForFieldReference(LanguageElement active)
        {
            return ArgumentDirection.None;
        }

        /// <summary>
        /// A promoted local keeps its name. A literal gets newParam, made unique inside the method.
        /// A field's name goes through GetActiveElementName and the FormatParamName string entry,
        /// and is then made unique.
        /// </summary>
        string GetParamName(LanguageElement active)
        {
            if (active == null)
                return string.Empty;

            LanguageElement scope = this.GetActiveElementScope(active);

            if (this._PromoteToParameterType == PromoteToParameterType.LocalDeclaration)
                return active.Name;

            if (this._PromoteToParameterType == PromoteToParameterType.PrimitiveExpression)
                return NameCollision.GetUniqueNameInsideScope(scope, "newParam");

            string name = this.GetActiveElementName(active);
            string newName = SolriNex.Strings.Get("FormatParamName", name);
            return NameCollision.GetUniqueNameInsideScope(scope, newName);
        }

        /// <summary>
        /// Returns where the parameter text goes and records the placement in _ParamLocation and
        /// _LastNonOptionalParamIndex. The scan runs backwards past optional parameters, so the new
        /// one lands after the last non-optional parameter. For (int a, int b = 1): b sets Middle,
        /// a stops the scan with index 0, and the text goes right after a.
        /// </summary>
        SourcePoint GetParamPoint(LanguageElement scope)
        {
            if (scope == null)
                return SourcePoint.Empty;

            if (!(scope is Method))
                return SourcePoint.Empty;

            Method method = scope as Method;
            // With no parameters, the text goes just inside the opening parenthesis.
            if (method.ParameterCount == 0)
            {
                this._ParamLocation = ParamLocation.Single;
                return method.ParamOpenRange.End;
            }

            LanguageElementCollection parameters = method.Parameters;
            for (int i = parameters.Count - 1; i >= 0; i--)
            {
                Param param = parameters[i] as Param;
                if (param == null)
                    continue;

                if (param.IsOptional)
                {
                    this._ParamLocation = ParamLocation.Middle;
                    continue;
                }

                // An optional parameter already passed means the insertion is in the middle, so
                // Middle is not replaced by End.
                if (this._ParamLocation != ParamLocation.Middle)
                    this._ParamLocation = ParamLocation.End;

                this._LastNonOptionalParamIndex = i;
                return param.Range.End;
            }
            // Every parameter is optional, so the new one goes before the first of them.
            this._ParamLocation = ParamLocation.Start;
            return parameters[0].Range.Start;
        }

        /// <summary>
        /// Chooses the new parameter's type by case. A string literal becomes char* in native C++
        /// and its primitive type's simple name elsewhere. A local or field takes its declared
        /// type, with implicitly typed locals inferred. Anything else becomes the object type.
        /// </summary>
        TypeReferenceExpression GetParamType(LanguageElement active)
        {
            if (active == null)
                return ObjectType;

            if (active is PrimitiveExpression)
            {
                if (SolriNex.Language.IsNativeCPlusPlus)
                {
                    // For C++ we need to pass a char* for strings.
                    TypeReferenceExpression charPrimitive = new TypeReferenceExpression("char");
                    return new TypeReferenceExpression(charPrimitive, TypeReferenceType.Pointer);
                }

                string fullTypeName = PrimitiveTypeUtils.GetFullTypeName((active as PrimitiveExpression).PrimitiveType);
                return new TypeReferenceExpression(SolriNex.Language.GetSimpleTypeName(fullTypeName));
            }

            LanguageElement declaration = this.GetActiveElementDeclaration(active);
            // The cast uses active, which for a local is the same element as declaration.
            if (declaration is ImplicitVariable)
                return this.GetImplicitVariableType((ImplicitVariable)active);
            if (declaration is BaseVariable)
                return ((BaseVariable)declaration).MemberTypeReference;

            return this.ObjectType;
        }

        /// <summary>
        /// Builds the parameter from its name, type and direction; the name is wrapped in the
        /// MultiLink text command.
        /// </summary>
        Param GetParamElement(LanguageElement active)
        {
            if (active == null)
                return null;

            string paramName = DevExpress.ZenmeRix.Constants.TextCommands.MultiLink(GetParamName(active));
            TypeReferenceExpression paramType = GetParamType(active);
            ArgumentDirection paramDirection = GetParamDirection(active);
            Param param = new Param(paramName);
            param.MemberTypeReference = paramType;
            param.Direction = paramDirection;
            return param;
        }

        ITypeElement GetTypeElementFromCache(ITypeElement type)
        {
            if (type == null)
                return null;
            IProjectElement project = type.Project;
            if (project == null)
                return null;

            return project.FindElementByFullName(type.FullName) as ITypeElement;
        }

        /// <summary>
        /// Acts only in the local case. A local declared together with others is removed from that
        /// list alone; otherwise the range GetDeletionRange gives for it is deleted.
        /// </summary>
        void RemoveLocalDeclaration(TextDocument document, LanguageElement active)
        {
            if (document == null || active == null)
                return;

            if (this._PromoteToParameterType != PromoteToParameterType.LocalDeclaration)
                return;

            if (active is Variable)
                if (((Variable)active).IsInDeclarationList)
                {
                    ElementDeletion.RemoveVariableFromMultipleDeclaration(active);
                    return;
                }

            SourceRange range = ElementDeletion.GetDeletionRange(active);
            document.DeleteText(range);
        }

        /// <summary>
        /// Deletes each reference and queues the parameter name at its place. Going from the last
        /// reference back to the first leaves earlier ranges untouched by later deletions.
        /// </summary>
        void ReplaceLocalReferences(TextDocument document, LanguageElement active, string paramName)
        {
            if (document == null || active == null || SolriNex.StrUtil.IsNullOrEmpty(paramName))
                return;

            LanguageElementCollection references = CollectLocalReferences(active);
            if (references == null)
                return;

            for (int i = references.Count - 1; i >= 0; i--)
                ReplaceLocalReference(document, references[i], paramName);
        }

        /// <summary>
        /// Puts the parameter's name in place of one reference to the promoted local.
        /// </summary>
        void ReplaceLocalReference(TextDocument document, LanguageElement reference, string paramName)
        {
            if (reference == null)
                return;
            // The name goes in with the signature's expansion, so its link command is expanded too.
            SourcePoint point = reference.Range.Start;
            // Binding keeps the point at its spot in the code while other text is deleted and
            // queued before the expansions are inserted.
            point.BindToCode(document);
            document.DeleteText(reference.Range);
            this._ExpansionData.Add(paramName);
            this._ExpansionPoints.Add(point);
        }

        /// <summary>
        /// The element is passed to a parameter that takes it by reference (ref, out, ByRef).
        /// </summary>
        bool IsByRefArgument(LanguageElement element)
        {
            // The element must be a direct argument of a call that resolves to a declaration with
            // parameters; a call that does not resolve counts as no write.
            IHasArguments call = element.Parent as IHasArguments;
            IWithParameters method = call == null ? null : element.Parent.GetDeclaration() as IWithParameters;
            if (method == null)
                return false;
            // The argument's position picks the parameter. An argument that is not found, or lies
            // past the end of the parameter list, is not treated as by-reference.
            int index = call.Arguments.IndexOf(element as Expression);
            if (index < 0 || method.Parameters.Count <= index)
                return false;
            ArgumentDirection direction = method.Parameters[index].Direction;
            return direction == ArgumentDirection.Ref || direction == ArgumentDirection.Out || direction == ArgumentDirection.InOut;
        }

        /// <summary>
        /// The value each call passes for the new parameter: the local's initial value, or a copy
        /// of the promoted field reference or literal.
        /// </summary>
        Expression GetActiveElementExpression(LanguageElement active)
        {
            // A local without an initial value yields an empty snippet as the argument.
            if (this._PromoteToParameterType == PromoteToParameterType.LocalDeclaration)
            {
                InitializedVariable variable = active as InitializedVariable;
                if (variable != null && variable.Expression != null)
                    return (Expression)variable.Expression.Clone();
                return new SnippetExpression("");
            }
            Expression expression = active as Expression;
            // Cloning keeps each call site's argument apart from the parsed tree; an active
            // element that is not an expression is passed by its name.
            return expression != null ? (Expression)expression.Clone() : new SnippetExpression(active.Name);
        }

        /// <summary>
        /// Breaks linked identifiers within the method's range, marks the parameter name with the
        /// Caret and BlockAnchor text commands, and queues the parameter text at its bound
        /// insertion point. Because it changes param.Name itself, later users of the name see these
        /// commands.
        /// </summary>
        void ReplaceMethodSignature(TextDocument document, LanguageElement scope, Param param)
        {
            if (document == null || scope == null || param == null)
                return;

            SourceRange scopeRange = scope.Range.Clone();
            SolriNex.LinkedIdentifiers.BreakAllLinksInRange(document, scopeRange);
            param.Name = DevExpress.ZenmeRix.Constants.TextCommands.Caret + param.Name + DevExpress.ZenmeRix.Constants.TextCommands.BlockAnchor;
            SourcePoint paramInsertionPoint = this.GetParamPoint(scope);
            paramInsertionPoint.BindToCode(document);

            
            string paramCode = this.GetParamCode(scope, param);

            this._ExpansionData.Add(paramCode);
            this._ExpansionPoints.Add(paramInsertionPoint);
        }

        /// <summary>
        /// Puts the argument in the slot GetParamPoint chose for the parameter. For Middle it goes
        /// right after the last non-optional argument, ahead of optional ones. An element without
        /// arguments is left unchanged.
        /// </summary>
        void AddMethodCallArgument(LanguageElement newMethodCall, Expression expression)
        {
            if (expression == null)
                return;

            if (!(newMethodCall is IHasArguments))
                return;

            IHasArguments newMethodCallWithArgs = newMethodCall as IHasArguments;
            switch (this._ParamLocation)
            {
                case ParamLocation.Single:
                    newMethodCallWithArgs.Arguments.Add(expression);
                    break;
                case ParamLocation.Start:
                    newMethodCallWithArgs.Arguments.Insert(0, expression);
                    break;
                case ParamLocation.Middle:
                    newMethodCallWithArgs.Arguments.Insert(this._LastNonOptionalParamIndex + 1, expression);
                    break;
                case ParamLocation.End:
                    newMethodCallWithArgs.Arguments.Add(expression);
                    break;
            }
        }

        /// <summary>
        /// In languages with separate prototypes, queues a file change that rewrites the method's
        /// prototype with the new parameter, after stripping text-command tags from the parameter
        /// code. The index follows _ParamLocation: 0 for Start or Single, one past the last
        /// non-optional parameter for Middle, and the end for End.
        /// </summary>
        void AddMethodPrototypeChange(LanguageElement active)
        {
            if (active == null)
                return;

            if (!SolriNex.Language.SupportsPrototypesAndImplementations())
                return;

            LanguageElement declaration = this.GetActiveElementScope(active);
            MethodPrototype methodPrototype = this.FindMethodPrototype(declaration as Method);
            if (methodPrototype == null || methodPrototype.FileNode == null)
                return;

            Param param = this.GetParamElement(active);
            string paramCode = this.GetElementCode(param);
            SolriNex.StrUtil.RemoveTagsForPreview(ref paramCode);
            MethodPrototype newMethodPrototype = methodPrototype.Clone() as MethodPrototype;
            int paramIndex = newMethodPrototype.Parameters.Count;
            if (this._ParamLocation == ParamLocation.Start || this._ParamLocation == ParamLocation.Single)
                paramIndex = 0;
            else if (this._ParamLocation == ParamLocation.Middle)
                paramIndex = this._LastNonOptionalParamIndex + 1;
            newMethodPrototype.Parameters.Insert(paramIndex, new SnippetCodeElement(paramCode));
            string newPrototypeCode = GetElementCode(newMethodPrototype);

            FileChange change = new FileChange(methodPrototype.FileNode.Name, methodPrototype.Range, newPrototypeCode);
            _ChangeCollection.Add(change);
        }

        /// <summary>
        /// Uses a fresh resolver to find the method's prototype; returns null when none is found or
        /// it is not a MethodPrototype.
        /// </summary>
        MethodPrototype FindMethodPrototype(Method method)
        {
            SourceTreeResolver resolver = new SourceTreeResolver();
            IElement prototype =  resolver.FindPrototype(method);
            if (prototype == null)
                return null;
            return prototype.ToLanguageElement() as MethodPrototype;
        }

        /// <summary>
        /// Builds a change that replaces a call, from its name to its end, with the regenerated
        /// call. An object creation or an empty name range starts from the call's start instead.
        /// Any null input or empty code gives null, and that call is skipped.
        /// </summary>
        FileChange GetFileChange(LanguageElement active, LanguageElement reference, Expression expression)
        {
            if (active == null || reference == null || reference.FileNode == null || expression == null)
                return null;
                    
            string methodCallCode = this.GetNewMethodCallCode(active, reference, expression);
            if (SolriNex.StrUtil.IsNullOrEmpty(methodCallCode))
                return null;

            SourcePoint start = reference.NameRange.Start;
            if (start.IsEmpty)
                start = reference.Range.Start;
            if (reference is ObjectCreationExpression)
                start = reference.Range.Start;

            SourceRange range = new SourceRange(start, reference.Range.End);
            return new FileChange(reference.FileNode.Name, range, methodCallCode);
        }

        /// <summary>
        /// The value every call passes, wrapped in a direction expression only when
        /// GetParamDirection returns a direction.
        /// </summary>
        Expression GetMethodCallArgumentExpression(LanguageElement active)
        {
            if (active == null)
                return new SnippetExpression("");

            ArgumentDirection paramDirection = this.GetParamDirection(active);
            Expression activeExpression = this.GetActiveElementExpression(active);
            if (paramDirection != ArgumentDirection.None)
                return new ArgumentDirectionExpression(paramDirection, activeExpression);

            return activeExpression;
        }

        /// <summary>
        /// An element without arguments yields a new empty collection.
        /// </summary>
        ExpressionCollection GetMethodCallArguments(LanguageElement methodCall)
        {
            if (methodCall is IHasArguments)
                return ((IHasArguments)methodCall).Arguments;

            return new ExpressionCollection();
        }

        // Returns the solution for process, if declaration is public, or the containing Class/Struct/Module/Interface, if declaration is private
        LanguageElement GetMethodReferencesScope(Method method)
        {
            if (method == null)
                return null;
            if (method.Visibility == MemberVisibility.Private)
                return method.GetParentClassInterfaceStructOrModule();

            return method.Solution;
        }

        string GetNewMethodCallCode(LanguageElement active, LanguageElement reference, Expression expression)
        {
            if (active == null || reference == null || expression == null)
                return string.Empty;

            LanguageElement newCall = this.GetNewMethodCallElement(active, reference, expression);
            return this.GetElementCode(newCall);
        }

        /// <summary>
        /// A private field used in a call from another type can't be reached there, so the default
        /// value for its type is passed instead. The call is cloned so the parsed tree stays
        /// untouched, the qualifier of a method-reference qualifier is cleared, and the argument is
        /// added.
        /// </summary>
        LanguageElement GetNewMethodCallElement(LanguageElement active, LanguageElement methodCall, Expression expression)
        {            
            if (active == null || methodCall == null || expression == null)
                return null;

            if (this._PromoteToParameterType == PromoteToParameterType.FieldReference)
            {
                BaseVariable field = this.GetActiveElementDeclaration(active) as BaseVariable;
                if (field != null && field.Visibility == MemberVisibility.Private && field.GetParentTypeDeclaration() != methodCall.GetParentTypeDeclaration())
                    expression = DevExpress.SolriNex.StructuralParser.CodeAnalysis.DefaultValueGenerator.GetDefaultInitializerForType(field.MemberTypeReference);
            }

            LanguageElement element = methodCall.Clone() as LanguageElement;
            if (element is IHasQualifier)
            {
                MethodReferenceExpression mrExpr = (element as IHasQualifier).Qualifier as MethodReferenceExpression;
                if (mrExpr != null)
                    mrExpr.Qualifier = null;
            }
            this.AddMethodCallArgument(element, expression);
            return element;
        }

        /// <summary>
        /// Applies every queued call and prototype change in one call.
        /// </summary>
        void ReplaceMethodReferences(TextDocument document, SourcePoint methodStart)
        {
            if (document == null || this._ChangeCollection == null)
                return;

            SolriNex.File.ApplyChanges(this._ChangeCollection, false);
        }

        /// <summary>
        /// Starts a fresh change collection, builds the argument value once, and adds a change for
        /// every call of the method.
        /// </summary>
        void SetupMethodChangeCollection(LanguageElement scope, LanguageElement active)
        {
            this._ChangeCollection = new DevExpress.SolriNex.Core.Replacement.FileChangeCollection();

            // Must run before AddMethodPrototypeChange and GetFileChange, which read the placement
            // this call stores.
            SourcePoint paramInsertionPoint = this.GetParamPoint(scope);
            Expression methodCallExpression = this.GetMethodCallArgumentExpression(active);

            this.AddMethodPrototypeChange(active);

            LanguageElementCollection references = this.CollectMethodReferences(active);
            if (references == null || references.Count == 0)
                return;

            for (int i = 0; i < references.Count; i++)
            {
                LanguageElement reference = references[i];
                FileChange change = this.GetFileChange(active, reference, methodCallExpression);
                if (change != null)
                    this._ChangeCollection.Add(change);
            }
        }

        // Doc Comment
        XmlDocComment GetMemberDocComment(LanguageElement element)
        {
            Member member = element as Member;
            if (member == null)
                return null;
            if(member.DocComment == null)
                return null;

            return member.DocComment.Clone() as XmlDocComment;
        }

        /// <summary>
        /// Builds a param element whose name attribute holds the new parameter's name.
        /// </summary>
        XmlElement GetNewXmlElement(string paramName)
        {
            XmlElement newXmlElement = new XmlElement("param");
            XmlAttribute newXmlAttribute = new XmlAttribute("name");
            newXmlAttribute.Value = paramName;
            newXmlElement.AddDetailNode(newXmlAttribute);
            return newXmlElement;
        }

        /// <summary>
        /// Inserts the new element before the first existing param element, or at the end when
        /// there is none. With param entries for x and y, the new one lands before x.
        /// </summary>
        void GetNewXmlDocComment(XmlDocComment methodDocComment, XmlElement element)
        {
            bool addedElement = false;
            for (int i = 0; i < methodDocComment.NodeCount; i++)
            {
                XmlElement xmlElement = methodDocComment.Nodes[i] as XmlElement;
                if (xmlElement == null)
                    continue;

                if (xmlElement.Name == "param")
                {
                    addedElement = true;
                    methodDocComment.InsertNode(i, element);
                    break;
                }
            }

            if (!addedElement)
                methodDocComment.AddNode(element);
        }

        string GetXmlCommentCode(XmlDocComment methodDocComment)
        {
            string xmlCode = SolriNex.Language.GenerateElement(methodDocComment);
            return SolriNex.StrUtil.RemoveLastLineTerminator(xmlCode);
        }

        /// <summary>
        /// Deletes the old comment and queues the regenerated one at the start of its old range.
        /// </summary>
        void ReplaceXmlDocComment(TextDocument document, XmlDocComment methodDocComment, string commentCode)
        {
            SourceRange docCommentRange = methodDocComment.Range.Clone();
            document.DeleteText(docCommentRange);

            this._ExpansionData.Add(commentCode);
            this._ExpansionPoints.Add(docCommentRange.Start);
        }

        /// <summary>
        /// Adds the new parameter to the method's doc comment, if it has one. The name arrives with
        /// the commands ReplaceMethodSignature added, so Caret and BlockAnchor are stripped before
        /// it goes into the comment.
        /// </summary>
        void InsertXmlDocComment(TextDocument document, LanguageElement member, string paramName)
        {
            if (document == null || SolriNex.StrUtil.IsNullOrEmpty(paramName))
                return;

            if (member == null)
                return;

            XmlDocComment methodDocComment = this.GetMemberDocComment(member);
            if (methodDocComment == null)
                return;

            paramName = paramName.Replace(DevExpress.ZenmeRix.Constants.TextCommands.Caret, string.Empty);
            paramName = paramName.Replace(DevExpress.ZenmeRix.Constants.TextCommands.BlockAnchor, string.Empty);
            XmlElement element = this.GetNewXmlElement(paramName);
            this.GetNewXmlDocComment(methodDocComment, element);

            string commentCode = this.GetXmlCommentCode(methodDocComment);
            this.ReplaceXmlDocComment(document, methodDocComment, commentCode);
        }
        #endregion

        #region Variables
        /// <summary>
        /// The active case, set by GetActiveElement and read by most helpers.
        /// </summary>
        private PromoteToParameterType _PromoteToParameterType;
        /// <summary>
        /// Call-site and prototype edits for the current apply.
        /// </summary>
        private FileChangeCollection _ChangeCollection;
        private SourceTreeResolver _Resolver;
        /// <summary>
        /// Text to insert; _ExpansionPoints holds the matching points, with one entry in each list
        /// per queued insertion, in the same order.
        /// </summary>
        private ArrayList _ExpansionData;
        private ArrayList _ExpansionPoints;
        /// <summary>
        /// The new parameter's placement in the list, set by GetParamPoint.
        /// </summary>
        private ParamLocation _ParamLocation;
        /// <summary>
        /// Index of the last non-optional parameter, used when the placement is Middle.
        /// </summary>
        private int _LastNonOptionalParamIndex;

        /// <summary>
        /// Creates the expansion lists; called at the start of each apply.
        /// </summary>
        void InitializeFields()
        {
            this._ExpansionData = new ArrayList();
            this._ExpansionPoints = new ArrayList();
        }

        /// <summary>
        /// Resets the resolver, the expansion lists and the parameter index.
        /// </summary>
        void ClearFields()
        {
            this._Resolver = null;
            this._ExpansionData = null;
            this._ExpansionPoints = null;
            this._LastNonOptionalParamIndex = 0;
        }

        /// <summary>
        /// Inserts all queued texts at their bound points in one call, then removes the bindings
        /// made when each point was queued.
        /// </summary>
        void InsertTextExpansions(TextDocument document)
        {
            if (document == null)
                return;

            SourcePoint[] sourcePoints = (SourcePoint[])this._ExpansionPoints.ToArray(typeof(SourcePoint));
            string[] expansionData = (string[])this._ExpansionData.ToArray(typeof(string));

            SolriNex.TextExpansions.Insert(document, sourcePoints, expansionData, false, true);
            foreach (SourcePoint point in sourcePoints)
                point.RemoveBinding();
        }

        /// <summary>
        /// Runs the whole promotion inside one multi-file compound action. Call-site changes are
        /// planned on a clone of the method before its text is edited, references are deleted
        /// before the declaration, and all queued text is inserted last. A null document or element
        /// logs an error and stops.
        /// </summary>
        void ApplyRefactoring(TextDocument document, LanguageElement active)
        {
            if (document == null)
            {
                Log.SendErrorWithStackTrace("Active document is null.");
                return;
            }
            if (active == null)
            {
                Log.SendErrorWithStackTrace("Active element is null.");
                return;
            }

            this.InitializeFields();

            // The method's start, bound to the code so it follows the edits; its bindings are
            // removed in finally.
            SourcePoint scopeEnd = this.GetActiveElementScope(active).Range.Start;
            DevExpress.ZenmeRix.TextBuffers.ICompoundAction promoteTypeAction = SolriNex.TextBuffers.NewMultiFileCompoundAction(DevExpress.Refactor.Core.UI.PromoteToParameter.Name, true);
            try
            {
                scopeEnd.BindToCode(document);

                LanguageElement scope = this.GetActiveElementScope(active);
                // The clone keeps the signature and parameter positions as they were before any
                // text is deleted.
                LanguageElement clonedScope = scope.Clone() as LanguageElement;
                Param param = this.GetParamElement(active);
                // Must precede the text edits, because it fixes _ParamLocation and reads the calls
                // from the unchanged tree.
                SetupMethodChangeCollection(clonedScope, active);

                // At this point param.Name does not yet carry the Caret and BlockAnchor commands
                // that ReplaceMethodSignature adds next.
                this.ReplaceLocalReferences(document, active, param.Name);
                this.ReplaceMethodSignature(document, clonedScope, param);
                this.ReplaceMethodReferences(document, scopeEnd);
                this.RemoveLocalDeclaration(document, active);
                this.InsertXmlDocComment(document, scope, param.Name);
                this.InsertTextExpansions(document);
            }
            finally
            {
                // Runs even when an edit throws, so bindings are removed, the action is closed and
                // state is cleared.
                scopeEnd.RemoveAllBindings();
                promoteTypeAction.Close();
                this.ClearFields();
            }
        }
        #endregion

        #region Properties
        /// <summary>
        /// The language's object type, simplified against the active source file; used as the
        /// fallback parameter type.
        /// </summary>
        TypeReferenceExpression ObjectType
        {
            get
            {
                TypeReferenceExpression result = SolriNex.Language.GetObjectTypeReferenceExpression();
                return SourceModelUtils.SimplifyTypeReference(SolriNex.Source.ActiveSourceFile, result);
            }
        }

        /// <summary>
        /// Creates the resolver on first use; ClearFields drops it again.
        /// </summary>
        ISourceTreeResolver Resolver
        {
            get
            {
                if (this._Resolver == null)
                    this._Resolver = new SourceTreeResolver();
                return this._Resolver;
            }
        }
        #endregion

        #region Events
        /// <summary>
        /// Clears per-apply fields before evaluating the shared rules.
        /// </summary>
        private void rpPromoteToParameter_CheckAvailability(object sender, DevExpress.Refactor.Core.CheckAvailabilityEventArgs ea)
        {
            this.ClearFields();
            ea.Availability = this.GetAvailability(ea, false);
        }

        private void rpPromoteToParameter_Apply(object sender, DevExpress.Refactor.Core.ApplyRefactoringEventArgs ea)
        {
            // Determines the case again, so the helpers see the right _PromoteToParameterType
            // during apply.
            LanguageElement active = this.GetActiveElement(ea.Element);
            this.ApplyRefactoring(ea.TextDocument, active);
        }
        #region Preview
        /// <summary>
        /// Shows the parameter's generated text, without text-command tags, at the point where it
        /// will be inserted; computing that point also sets _ParamLocation.
        /// </summary>
        void CreateCodePreviewWindow(PrepareContentPreviewEventArgs ea, LanguageElement active)
        {
            if(active == null)
                return;
            
            LanguageElement scope = GetActiveElementScope(active);
            SourcePoint paramPoint = GetParamPoint(scope);
            string paramText = GetElementCode(GetParamElement(active));
            SolriNex.StrUtil.RemoveTagsForPreview(ref paramText);
            ea.AddCodePreview(paramPoint, paramText);
        }

        /// <summary>
        /// Previews the change: the parameter text, a strike-through over a promoted local's
        /// declaration, and an insert marker plus strike-through on the name of each reference to
        /// be replaced.
        /// </summary>
        private void rpPromoteToParameter_PreparePreview(object sender, PrepareContentPreviewEventArgs ea)
        {
            LanguageElement active = this.GetActiveElement(ea.Element);
            if (active == null)
                return;

            LanguageElementCollection references = this.CollectLocalReferences(active);
            CreateCodePreviewWindow(ea, active);

            if (this._PromoteToParameterType == PromoteToParameterType.LocalDeclaration)
                ea.AddStrikethrough(active.Range);

            foreach (LanguageElement reference in references)
            {
				SourceRange range = reference.NameRange;
            	ea.AddInsertSymbol(range.Top);
				ea.AddStrikethrough(range);
            }
        }

        /// <summary>
        /// When the Visual Studio refactoring reports itself unavailable, Availability is left as
        /// it was; otherwise the shared rules run with the VS flag set.
        /// </summary>
        private void rpVSPromoteToParameter_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea)
        {
            VSRefactorPromoteLocalVariable vsRefactoring = new VSRefactorPromoteLocalVariable();
            if (!vsRefactoring.IsAvailable())
                return;

            ea.Availability = this.GetAvailability(ea, true);
        }

        private void rpVSPromoteToParameter_Apply(object sender, ApplyContentEventArgs ea)
        {
            // The whole edit is done by VSRefactorPromoteLocalVariable.
            VSRefactorPromoteLocalVariable vsRefactoring = new VSRefactorPromoteLocalVariable();
            vsRefactoring.Execute();
        }
        #endregion
        #endregion

        private void rpPromoteToParameter_LanguageSupported(DevExpress.SolriNex.Core.LanguageSupportedEventArgs ea)
        {
            // A language is supported when the product manager lists it for this provider's name;
            // the VS handler below does the same with its own name.
            ea.Handled = DevExpress.SolriNex.Common.ProductManager.IsLanguageSupported(rpPromoteToParameter.ProviderName, ea.LanguageID);
        }

        private void rpVSPromoteToParameter_LanguageSupported(DevExpress.SolriNex.Core.LanguageSupportedEventArgs ea)
        {
            ea.Handled = DevExpress.SolriNex.Common.ProductManager.IsLanguageSupported(rpVSPromoteToParameter.ProviderName, ea.LanguageID);
        }
    }
}
