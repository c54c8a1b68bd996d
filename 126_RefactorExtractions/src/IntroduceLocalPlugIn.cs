/*
 * Provides an "introduce local" refactoring in two forms: one replaces only the selected
 * expression, and the other replaces every matching occurrence in the enclosing member. It also
 * offers the refactoring as a smart-paste suggestion after a cut. Availability handlers resolve
 * the selected expression and run it through the ordered CanBeExtracted rule chain. Preview
 * handlers mark the affected occurrences in the editor and show the new declaration in a preview
 * window, and ApplyRefactoring performs the edit inside one undo unit. _ActiveExpression and
 * _ReplaceAll carry state from the check, preview and execute handlers to the block target picker,
 * which applies the edit only once a target is chosen. _CutExpression and _WaitingForSmartPaste
 * carry a qualifying cut to the next smart-paste request.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Extensions;
using DevExpress.SolriNex.Interop.OLE.Helpers;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.UserControls;
using DevExpress.ZenmeRix.Constants;
using DevExpress.Refactor.Core;
using DevExpress.Refactor.Core.UI;
using DevExpress.Refactor.Diagnostics;

namespace Refactor_Extractions
{
	[UserLevel(UserLevel.NewUser)]
	public class IntroduceLocalPlugIn : StandardPlugIn
	{
		/// <summary>
		/// Context queried in IsSmartPasteAvailabe; any result other than No suppresses the
		/// smart-paste suggestion.
		/// </summary>
		const string STR_OnEmptyLine = "Editor\\Line\\OnEmptyLine";

		/// <summary>
		/// Methods with this exact name are excluded from both refactorings in
		/// GetIntroduceLocalAvailability.
		/// </summary>
		const string STR_InitializeComponent = "InitializeComponent";

		#region Controls

		ActionHint ahHint;
		TargetPicker tpPicker;

		/// <summary>
		/// Smart-paste hook; its handler only produces a suggestion while _WaitingForSmartPaste is
		/// set by a preceding qualifying cut.
		/// </summary>
		SmartPasteExtension spIntroduceLocal;
		/// <summary>
		/// Provider that replaces just the selected occurrence; its availability check does not
		/// count occurrences.
		/// </summary>
		RefactoringProvider rpIntroduceLocal;

		private IContainer components;

		#endregion

		/// <summary>
		/// Lazily loaded by the Options getter and replaced on every OptionsChanged event.
		/// </summary>
		IntroduceLocalOptions _Options;

		/// <summary>
		/// Set by the cut command handler when the cut selection is extractable, and cleared on
		/// cancel and after every suggestion request, so one cut yields at most one suggestion
		/// attempt.
		/// </summary>
		bool _WaitingForSmartPaste;

		/// <summary>
		/// Provider that replaces every occurrence; it is only available when at least two
		/// occurrences exist in scope.
		/// </summary>
		RefactoringProvider rpIntroduceLocalWithReplace;

		ShortcutsHint keyHntIntroduceExplainingVariable;

		/// <summary>
		/// Parsed copy of the cut text, built only when the cut qualified for smart paste.
		/// </summary>
		Expression _CutExpression;

		/// <summary>
		/// Reset to empty on each cut command and handed to GetSmartPasteExpansion.
		/// </summary>
		string _CutExpressionFullTypeName;

		/// <summary>
		/// Guards the editor paint subscription so the preview painter is attached at most once and
		/// detached only if attached.
		/// </summary>
		bool _HandlingEditorForegroundPaint;

		/// <summary>
		/// Occurrences marked during a replace-all preview; null means only _ActiveExpression is
		/// marked. Cleared by the replace-all availability check and the single preview so stale
		/// elements are not painted.
		/// </summary>
		LanguageElementCollection _PreviewReferences;

		/// <summary>
		/// Expression being refactored, set by the replace-all availability check and by both
		/// preview handlers; a null value makes Execute skip the target picker.
		/// </summary>
		Expression _ActiveExpression;

		BlockTargetPicker btpLocal;

		CodePreviewWindow _CodePreviewWindow;

		/// <summary>
		/// Mode chosen by the Execute handler and reused when the block picker later reports its
		/// target.
		/// </summary>
		bool _ReplaceAll;

		/// <summary>
		/// Picker location passed to IntroduceLocal.Refactor; only btpLocal_TargetSelected updates
		/// it, so other paths reuse the last stored value.
		/// </summary>
		TargetPickerLocation _PickerLocation;

		/// <summary>
		/// Insertion point computed when the block picker starts.
		/// </summary>
		SourcePoint _DeclarationPoint;

		public IntroduceLocalPlugIn()
		{
			// Components must exist before LoadUserInterfaceText writes localized text into them.
			InitializeComponent();
			LoadUserInterfaceText();
		}

		/// <summary>
		/// Replaces the "$"-prefixed placeholder texts set in InitializeComponent with localized
		/// strings; the action names below must match the ActionName of the shortcut rows, or the
		/// descriptions are not replaced.
		/// </summary>
		public void LoadUserInterfaceText()
		{
			rpIntroduceLocal.Description = DevExpress.Refactor.Core.UI.IntroduceLocal.Description;
			rpIntroduceLocal.DisplayName = DevExpress.Refactor.Core.UI.IntroduceLocal.Name;

			#region pickers

			ahHint.Feature = SharedText.Refactoring;
			ahHint.Text = DevExpress.Refactor.Core.UI.IntroduceLocal.Name;

			keyHntIntroduceExplainingVariable.ChangeBehaviorDescription("Refactor Target Move Up", SharedText.MoveTargetPickerUp);
			keyHntIntroduceExplainingVariable.ChangeBehaviorDescription("Refactor Target Move Down", SharedText.MoveTargetPickerDown);
			keyHntIntroduceExplainingVariable.ChangeBehaviorDescription("Refactor Accept", DevExpress.Refactor.Core.UI.IntroduceLocal.DeclareAtTarget);
			keyHntIntroduceExplainingVariable.ChangeBehaviorDescription("Refactor Cancel", SharedText.CancelThisRefactoring);

			keyHntIntroduceExplainingVariable.Key = ShortCutHint.Key;
			keyHntIntroduceExplainingVariable.Behavior = ShortCutHint.Behavior;
			keyHntIntroduceExplainingVariable.UndefinedText = ShortCutHint.UndefinedText;
			keyHntIntroduceExplainingVariable.OrText = ShortCutHint.OrText;
			keyHntIntroduceExplainingVariable.Title = DevExpress.Refactor.Core.UI.IntroduceLocal.TargetingTitle;

			#endregion 

			#region SmartPaste

			spIntroduceLocal.ExtensionName = DevExpress.Refactor.Core.UI.IntroduceLocal.SmartPasteEntry;

			#endregion 

			rpIntroduceLocalWithReplace.Description = IntroduceLocalReplaceAll.Description;
			rpIntroduceLocalWithReplace.DisplayName = IntroduceLocalReplaceAll.Name;
		}

		public override void InitializePlugIn()
		{
			base.InitializePlugIn();
		}

		public override void FinalizePlugIn()
		{
			base.FinalizePlugIn();
		}

		#region VS generated code

		/// <summary>
		/// Creates every component in the shared container and wires both providers, both pickers
		/// and the smart-paste hook to their handlers. AutoUndo is off for both providers, and
		/// ApplyRefactoring opens its own parent undo unit instead. tpPicker and btpLocal share one
		/// shortcuts hint whose four rows define the action names used by LoadUserInterfaceText.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new Container();

			rpIntroduceLocal = new RefactoringProvider(this.components);
			ahHint = new ActionHint(this.components);
			tpPicker = new TargetPicker(this.components);
			keyHntIntroduceExplainingVariable = new ShortcutsHint(this.components);
			spIntroduceLocal = new SmartPasteExtension(this.components);
			rpIntroduceLocalWithReplace = new RefactoringProvider(this.components);
			btpLocal = new BlockTargetPicker(this.components);

			((ISupportInitialize)(rpIntroduceLocal)).BeginInit();
			((ISupportInitialize)(ahHint)).BeginInit();
			((ISupportInitialize)(tpPicker)).BeginInit();
			((ISupportInitialize)(spIntroduceLocal)).BeginInit();
			((ISupportInitialize)(rpIntroduceLocalWithReplace)).BeginInit();
			((ISupportInitialize)(btpLocal)).BeginInit();
			((ISupportInitialize)(this)).BeginInit();
			// 
			// rpIntroduceLocal
			// 
			rpIntroduceLocal.ActionHintText = "";
			rpIntroduceLocal.AutoActivate = true;
			rpIntroduceLocal.AutoUndo = false;
			rpIntroduceLocal.Description = "$Creates new local variable initialized with the selected expression. Replaces" +
				" the selection with a reference to the newly-declared local variable.";
			rpIntroduceLocal.ProviderName = "Introduce Local";
			rpIntroduceLocal.Register = true;
			rpIntroduceLocal.CheckAvailability += new CheckAvailabilityEventHandler(this.rpExtractExpression_CheckAvailability);
			rpIntroduceLocal.PreparePreview += new PrepareRefactoringPreviewEventHandler(this.rpIntroduceLocal_PreparePreview);
			rpIntroduceLocal.HidePreview += new HideRefactoringPreviewEventHandler(this.rpIntroduceLocal_HidePreview);
			rpIntroduceLocal.Cancelled += new RefactoringCancelledEventHandler(this.rpIntroduceLocal_Cancel);
			rpIntroduceLocal.Apply += new ApplyRefactoringEventHandler(this.rpExtractExpression_Execute);
			// 
			// ahHint
			// 
			ahHint.Color = System.Drawing.Color.Red;
			ahHint.Feature = "$Refactoring";
			ahHint.OptionsPath = null;
			ahHint.ResetDisplayCountOnStartup = false;
			ahHint.Text = "$Introduce Local";
			// 
			// tpPicker
			// 
			tpPicker.BigHint = null;
			tpPicker.IsModalMode = true;
			tpPicker.ShortcutsHint = this.keyHntIntroduceExplainingVariable;
			tpPicker.ShowHint = true;
			tpPicker.TargetSelected += new TargetSelectedEventHandler(this.tpPicker_TargetSelected);
			// 
			// keyHntIntroduceExplainingVariable
			// 
			this.keyHntIntroduceExplainingVariable.AnimationSpeed = DevExpress.SolriNex.Core.AnimationSpeed.Medium;
			this.keyHntIntroduceExplainingVariable.Behavior = "Behavior";
			this.keyHntIntroduceExplainingVariable.FeatureDetail = null;
			this.keyHntIntroduceExplainingVariable.Key = "Key";
			ShortcutsHintRow shortcutsHintRow1 = new ShortcutsHintRow();
			ShortcutsHintRow shortcutsHintRow2 = new ShortcutsHintRow();
			ShortcutsHintRow shortcutsHintRow3 = new ShortcutsHintRow();
			ShortcutsHintRow shortcutsHintRow4 = new ShortcutsHintRow();
			shortcutsHintRow1.ActionName = "Refactor Target Move Up";
			shortcutsHintRow1.Behavior = "$Move the target picker <b>up</b>.";
			shortcutsHintRow1.Icon = DevExpress.SolriNex.Core.BehaviorIcon.Key;
			shortcutsHintRow1.RowName = "";
			shortcutsHintRow1.RowStyle = DevExpress.SolriNex.Core.RowStyle.Compact;
			shortcutsHintRow2.ActionName = "Refactor Target Move Down";
			shortcutsHintRow2.Behavior = "$Move the target picker <b>down</b>.";
			shortcutsHintRow2.Icon = DevExpress.SolriNex.Core.BehaviorIcon.Key;
			shortcutsHintRow2.RowName = "";
			shortcutsHintRow2.RowStyle = DevExpress.SolriNex.Core.RowStyle.OrAlternative;
			shortcutsHintRow3.ActionName = "Refactor Accept";
			shortcutsHintRow3.Behavior = "$<b>Declare the new variable</b> at the target location.";
			shortcutsHintRow3.Icon = DevExpress.SolriNex.Core.BehaviorIcon.Enter;
			shortcutsHintRow3.RowName = "";
			shortcutsHintRow3.RowStyle = DevExpress.SolriNex.Core.RowStyle.Compact;
			shortcutsHintRow4.ActionName = "Refactor Cancel";
			shortcutsHintRow4.Behavior = "$<b>Cancel</b> this refactoring.";
			shortcutsHintRow4.Icon = DevExpress.SolriNex.Core.BehaviorIcon.EscapeKey;
			shortcutsHintRow4.RowName = "";
			shortcutsHintRow4.RowStyle = DevExpress.SolriNex.Core.RowStyle.Postscript;
			this.keyHntIntroduceExplainingVariable.Shortcuts.Add(shortcutsHintRow1);
			this.keyHntIntroduceExplainingVariable.Shortcuts.Add(shortcutsHintRow2);
			this.keyHntIntroduceExplainingVariable.Shortcuts.Add(shortcutsHintRow3);
			this.keyHntIntroduceExplainingVariable.Shortcuts.Add(shortcutsHintRow4);
			this.keyHntIntroduceExplainingVariable.Title = "$Introduce Local";
			this.keyHntIntroduceExplainingVariable.UserGuidePage = null;
			// 
			// spIntroduceLocal
			// 
			spIntroduceLocal.Description = "";
			spIntroduceLocal.ExtensionName = "$Introduce Local Refactoring";
			spIntroduceLocal.Register = true;
			spIntroduceLocal.GetSmartPasteSuggestions += new GetSmartPasteSuggestionsHandler(spIntroduceLocal_GetSmartPasteSuggestions);
			// 
			// rpIntroduceLocalWithReplace
			// 
			rpIntroduceLocalWithReplace.ActionHintText = "";
			rpIntroduceLocalWithReplace.AutoActivate = true;
			rpIntroduceLocalWithReplace.AutoUndo = false;
			rpIntroduceLocalWithReplace.Description = "$Creates new local variable initialized with the selected expression. Replaces" +
				" all occurences of the expression inside this code block with a reference to the" +
				" newly-declared local variable.";
			rpIntroduceLocalWithReplace.ProviderName = "Introduce Local (replace all)";
			rpIntroduceLocalWithReplace.Register = true;
			rpIntroduceLocalWithReplace.CheckAvailability += new CheckAvailabilityEventHandler(this.rpIntroduceLocalWithReplace_CheckAvailability);
			rpIntroduceLocalWithReplace.PreparePreview += new PrepareRefactoringPreviewEventHandler(this.rpIntroduceLocalWithReplace_ShowPreview);
			rpIntroduceLocalWithReplace.HidePreview += new HideRefactoringPreviewEventHandler(this.rpIntroduceLocalWithReplace_HidePreview);
			rpIntroduceLocalWithReplace.Cancelled += new RefactoringCancelledEventHandler(this.rpIntroduceLocalWithReplace_Cancel);
			rpIntroduceLocalWithReplace.Apply += new ApplyRefactoringEventHandler(this.rpIntroduceLocalWithReplace_Execute);
			// 
			// btpLocal
			// 
			this.btpLocal.BigHint = null;
			this.btpLocal.IsModalMode = true;
			this.btpLocal.IterationMode = DevExpress.SolriNex.PlugInCore.IterationMode.PointedElements;
			this.btpLocal.ShortcutsHint = this.keyHntIntroduceExplainingVariable;
			this.btpLocal.TargetSelected += new DevExpress.SolriNex.PlugInCore.TargetSelectedEventHandler(this.btpLocal_TargetSelected);
			this.btpLocal.IterateElement += new DevExpress.SolriNex.PlugInCore.IterateElementEventHandler(this.btpLocal_IterateElement);
			// 
			// IntroduceLocalPlugIn
			// 
			this.CommandExecuting += new DevExpress.SolriNex.Core.CommandExecutingEventHandler(this.IntroduceLocalPlugIn_CommandExecuting);
			this.OptionsChanged += new DevExpress.SolriNex.Core.OptionsChangedEventHandler(this.IntroduceLocalPlugIn_OptionsChanged);

			((ISupportInitialize)(rpIntroduceLocal)).EndInit();
			((ISupportInitialize)(ahHint)).EndInit();
			((ISupportInitialize)(tpPicker)).EndInit();
			((ISupportInitialize)(spIntroduceLocal)).EndInit();
			((ISupportInitialize)(rpIntroduceLocalWithReplace)).EndInit();
			((ISupportInitialize)(btpLocal)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();

		}
		#endregion

		/// <summary>
		/// True only when the variable's direct parent is a for statement, such as a counter
		/// declared in the loop header; IsInitExpression uses this to keep such initializers
		/// extractable.
		/// </summary>
		bool IsForLoopVariable(BaseVariable variable)
		{
			if (variable == null)
				return false;

			LanguageElement parent = variable.Parent;

			return parent is For;
		}

		/// <summary>
		/// A literal is rejected when it sits inside a parameter declaration or is the whole
		/// initializer of an ordinary variable, e.g. the 5 in "int x = 5;".
		/// </summary>
		bool PrimitiveCanBeExtracted(Expression expression)
		{
			if (expression == null)
				return false;

			Param param = expression.GetParent(LanguageElementType.Parameter) as Param;

			if (param != null)
				return false;

			return !IsInitExpression(expression);
		}

		/// <summary>
		/// Scans the variable's references and reports whether any reference range lies wholly
		/// inside the expression's range; null inputs or a null reference list give false.
		/// </summary>
		bool IsVariableReferencedInside(BaseVariable var, Expression expression)
		{
			if (var == null || expression == null)
				return false;

			ArrayList refs = var.References;

			if (refs == null)
				return false;

			for (int i = refs.Count, count = 0; count < i; count++)
			{
				LanguageElement lang = refs[count] as LanguageElement;

				if (lang != null)
				{
					if (expression.Range.Contains(lang.Range))
						return true;
				}
			}

			return false;
		}

		/// <summary>
		/// True when any reference to the variable is a write (IsModified) located inside the loop,
		/// e.g. "i++" in the loop body.
		/// </summary>
		bool IsVariableModifiedInsideLoop(LanguageElement loop, BaseVariable var)
		{
			if (loop == null || var == null)
				return false;

			ArrayList refs = var.References;

			if (refs == null || refs.Count == 0)
				return false;

			for (int i = refs.Count, count = 0; count < i; count++)
			{
				ElementReferenceExpression reference = refs[count] as ElementReferenceExpression;

				if (reference != null && reference.IsModified && loop.Contains(reference))
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Keeps locals whose scope ends before the loop begins, plus those declared in the loop's
		/// details such as a for header; locals declared in the loop body are left out.
		/// </summary>
		LanguageElementCollection GetOutsideLoopLocals(ArrayList locals, LanguageElement loop)
		{
			if (locals == null || loop == null)
				return LanguageElementCollection.Empty;

			LanguageElementCollection result = new LanguageElementCollection();

			for (int i = locals.Count, count = 0; count < i; count++)
			{
				BaseVariable var = locals[count] as BaseVariable;

				if (var != null)
				{
					if (var.EndsBefore(loop.Range.Start) || loop.HasInDetails(var))
					{
						result.Add(var);
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Gathers every local of the enclosing method or accessor and keeps the ones declared
		/// outside the loop body that the loop writes to.
		/// </summary>
		LanguageElementCollection GetVariablesChangedByTheLoop(LanguageElement loop)
		{
			if (loop == null)
				return LanguageElementCollection.Empty;

			LanguageElementCollection result = new LanguageElementCollection();

			LanguageElement method = loop.GetParentMethodOrAccessor();

			ArrayList locals = SourceModelUtils.CollectLocalDeclarations(method);

			LanguageElementCollection outsideLoopLocals = GetOutsideLoopLocals(locals, loop);

			for (int i = outsideLoopLocals.Count, count = 0; count < i; count++)
			{
				LanguageElement lang = outsideLoopLocals[count];

				if (lang != null && IsVariableModifiedInsideLoop(loop, lang as BaseVariable))
				{
					result.Add(lang);
				}
			}

			return result;
		}

		/// <summary>
		/// E.g. in "while (i &lt; n) { i++; }", i is modified inside the loop and referenced by "i
		/// &lt; n", so this returns true and the condition is not extracted, since its value
		/// changes on each pass.
		/// </summary>
		bool LoopExpressionIsChanged(LanguageElement loop, Expression expression)
		{
			if (loop == null || expression == null)
				return false;

			LanguageElementCollection vars = GetVariablesChangedByTheLoop(loop);

			if (vars == null)
				return false;

			for (int i = vars.Count, count = 0; count < i; count++)
			{
				BaseVariable var = vars[count] as BaseVariable;

				if (var != null)
				{
					if (IsVariableReferencedInside(var, expression))
						return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Only an expression that is a detail of a loop statement, such as its condition, is
		/// tested further; an expression anywhere else passes.
		/// </summary>
		bool CanExtractLoopExpression(Expression expression)
		{
			if (expression == null)
				return false;

			LanguageElement parent = expression.Parent;

			if (parent == null)
				return false;

			if (!SourceUtils.IsLoopStatement(parent))
				return true;

			if (!parent.HasInDetails(expression))
				return true;

			return !LoopExpressionIsChanged(parent, expression);
		}

		/// <summary>
		/// Uses the nearest enclosing statement or variable, so only an expression whose closest
		/// statement is the catch itself is matched.
		/// </summary>
		bool IsInsideCatch(Expression expression)
		{
			if (expression == null)
				return false;

			LanguageElement parent = expression.GetParentStatementOrVariable();

			return parent is Catch;
		}

		/// <summary>
		/// Matches the initializer itself or one level of parentheses around it; with "((e))" the
		/// expression e is not matched because only one level is unwrapped.
		/// </summary>
		bool IsVariableInitializedWith(InitializedValue variable, Expression expression)
		{
			if (variable == null || expression == null)
				return false;

			if (variable.Expression == expression)
				return true;

			if (variable.Expression is ParenthesizedExpression)
			{
				ParenthesizedExpression parenExpr = (ParenthesizedExpression)(variable.Expression);

				if (parenExpr.Expression == expression)
					return true;
			}

			return false;
		}

		/// <summary>
		/// Rejects an expression whose parentheses serve as the qualifier of a method call, e.g.
		/// selecting "a + b" in "(a + b).Method()"; all other parenthesized expressions pass.
		/// </summary>
		bool CanBeExtractedFromParens(Expression expression)
		{
			if (expression == null)
				return false;

			LanguageElement parent = expression.Parent;

			if (!(parent is ParenthesizedExpression))
				return true;

			MethodCallExpression methodCallExp = parent.Parent as MethodCallExpression;

			if (methodCallExp != null && methodCallExp.Qualifier == parent)
				return false;

			MethodCall methodCall = parent.Parent as MethodCall;

			return !(methodCall != null && methodCall.Qualifier == parent);
		}

		/// <summary>
		/// Resolves, within the given scope, the declarations that simple names inside the range
		/// refer to.
		/// </summary>
		IElement[] GetSimpleDeclarations(LanguageElement scope, SourceRange range)
		{
			IElementFilter filter = new SimpleNameFilter(range);

			ScopeReferencesResolver resolver = new ScopeReferencesResolver(filter);
			ScopeResolveResult result = resolver.Resolve(scope);

			return result.Declarations;
		}

		/// <summary>
		/// Rejects an expression that refers to a query range variable declared outside it, e.g.
		/// selecting "x * 2" in "from x in items select x * 2", because x exists only inside the
		/// query.
		/// </summary>
		bool CanBeExtractedFromQuery(Expression expression)
		{
			if (expression == null)
				return false;

			LanguageElement statement = expression.GetParentStatementOrVariable();

			if (statement == null)
				return true;

			IElement[] declarations = GetSimpleDeclarations(statement, expression.Range);

			if (declarations == null)
				return true;

			foreach (IElement decl in declarations)
			{
				if ((decl is IQueryIdent) && !(decl.IsParentedBy(expression)))
					return false;
			}

			return true;
		}

		/// <summary>
		/// True when the declaration is a local variable or parameter whose first range starts
		/// after the statement's start; stmt must not be null.
		/// </summary>
		bool IsDeclaredAfter(IElement declaration, LanguageElement stmt)
		{
			SourcePoint point = stmt.Range.Start;
			SourceRange range = declaration.FirstRange.ToSourceRange();

			return (declaration is IVariableDeclarationStatement 
				|| declaration is IParameterElement)
				&& range.StartsAfter(point.Line, point.Offset);
		}

		/// <summary>
		/// True if any declaration qualifies; an empty array gives false.
		/// </summary>
		bool IsDeclaredAfter(IElement[] declarations, LanguageElement stmt)
		{
			foreach (IElement declaration in declarations)
			{
				if (IsDeclaredAfter(declaration, stmt))
					return true;
			}

			return false;
		}

		/// <summary>
		/// Only a lambda whose single node is an expression body is tested; there, the expression
		/// is rejected if any simple name in it resolves to a declaration found within the lambda,
		/// such as its parameter.
		/// </summary>
		bool CanBeExtractedFromLambda(Expression expression)
		{
			if (expression == null)
				return false;

			LambdaExpression lambdaExpr = expression.GetParent(LanguageElementType.LambdaExpression) as LambdaExpression;

			if (lambdaExpr == null)
				return true;

			if (lambdaExpr.NodeCount > 1)
				return true;

			Expression body = lambdaExpr.FirstNode as Expression;

			if (body == null)
				return true;

			IElement[] declarations = GetSimpleDeclarations(lambdaExpr, expression.Range);

			return (declarations == null || declarations.Length == 0);
		}

		/// <summary>
		/// Walks the PreviousVariable chain, nearest first, excluding the start variable; for "int
		/// a = 1, b = 2, c = a + b;" starting at c it returns [b, a]. Guard stops the walk if the
		/// chain loops back on itself.
		/// </summary>
		IEnumerable<BaseVariable> GetPreviousVariables(Variable variable)
		{
			if (variable == null)
				return new List<BaseVariable>();

			List<BaseVariable> Result = new List<BaseVariable>();
			Hashtable Guard = new Hashtable();
			Variable current = variable;

			while (current.PreviousVariable != null)
			{
				if (Guard.Contains(current))
					break;

				Guard.Add(current, current);

				current = current.PreviousVariable;
				Result.Add(current);
			}

			return Result;
		}

		/// <summary>
		/// Only declarators in a multi-variable declaration list are tested; the expression is
		/// rejected if it references an earlier declarator of the same list, e.g. "a + b" in the
		/// example above.
		/// </summary>
		bool CanBeExtractedFromVariableList(Expression expression)
		{
			if (expression == null)
				return false;

			Variable variable = expression.GetParentStatementOrVariable() as Variable;

			if (variable == null || !variable.IsInDeclarationList)
				return true;

			IEnumerable<BaseVariable> previous = GetPreviousVariables(variable);
			LanguageElement body = expression.GetParentCodeBlock();

			return !ParametersHelper.ContainsLocalReferences(body, expression.Range, previous);
		}

		/// <summary>
		/// Strips any depth of nested parentheses recursively; "((x))" yields x, and null yields
		/// null.
		/// </summary>
		Expression GetInnerExpresssion(Expression expression)
		{
			if (expression == null)
				return null;

			ParenthesizedExpression paren = expression as ParenthesizedExpression;

			if (paren == null)
				return expression;

			return GetInnerExpresssion(paren.Expression);
		}

		/// <summary>
		/// Rejects a throw whose expression, after unwrapping parentheses, is the null literal; any
		/// other throw operand passes. Expression must not be null, since it is dereferenced at
		/// once.
		/// </summary>
		bool CanBeExtractedFromThrow(Expression expression)
		{
			Throw throwExpr = expression.GetParentStatementOrVariable() as Throw;

			if (throwExpr == null)
				return true;

			Expression innerExpr = GetInnerExpresssion(expression);

			if (innerExpr == null)
				return true;

			PrimitiveExpression primitive = innerExpr as PrimitiveExpression;
			return primitive == null || !primitive.IsNullLiteral;
		}

		/// <summary>
		/// True when the expression, bare or in one set of parentheses, is the full initializer of
		/// a variable that is not a for-loop variable.
		/// </summary>
		bool IsInitExpression(Expression expression)
		{
			if (expression == null)
				return false;

			LanguageElement parent = expression.GetParentStatementOrVariable();

			if (parent is InitializedValue)
			{
				InitializedValue variable = (InitializedValue)parent;

				if (IsVariableInitializedWith(variable, expression) && !IsForLoopVariable(variable as BaseVariable))
					return true;
			}

			return false;
		}

		/// <summary>
		/// Matches any expression nested in a constructor initializer call to a base or sibling
		/// constructor.
		/// </summary>
		bool IsInsideConstructorInit(Expression expression)
		{
			if (expression == null)
				return false;

			ConstructorInitializer initializer = expression.GetParent(LanguageElementType.ConstructorInitializer) as ConstructorInitializer;

			return (initializer != null);
		}

		/// <summary>
		/// Ordered rule chain; the expression must not be null. A literal leaves the chain right
		/// after the throw check and is judged only by PrimitiveCanBeExtracted. The loop rule is
		/// waived when the enclosing statement is a foreach.
		/// </summary>
		bool CanBeExtracted(Expression expression)
		{
			if (IsInsideConstructorInit(expression))
				return false;

			if (!CanBeExtractedFromThrow(expression))
				return false;

			if (expression is PrimitiveExpression)
				return PrimitiveCanBeExtracted(expression);

			if (!ExtractionUtils.ExpressionCanBeExtracted(expression))
				return false;

			if (expression.Parent is LambdaExpression)
				return false;

			LanguageElement parent = expression.GetParentStatementOrVariable();

			if (parent is Param)
				return false;

			if (!CanBeExtractedFromParens(expression))
				return false;

			if (!CanExtractLoopExpression(expression) && !(parent is ForEach))
				return false;

			if (IsInsideCatch(expression))
				return false;

			if (!CanBeExtractedFromQuery(expression))
				return false;

			if (!CanBeExtractedFromLambda(expression))
				return false;

			if (!CanBeExtractedFromVariableList(expression))
				return false;

			if (IsInsideConstructorInit(expression))
				return false;

			return true;
		}

		/// <summary>
		/// Lets availability proceed without a selection when the caret is on a string literal.
		/// </summary>
		bool IsStringPrimitive(LanguageElement element)
		{
			PrimitiveExpression primitive = element as PrimitiveExpression;

			return primitive != null && primitive.PrimitiveType == PrimitiveType.String;
		}

		/// <summary>
		/// Replace-all check: the expression must pass the single check and occur at least twice in
		/// scope; _ActiveExpression is recorded only on success. Detach runs in finally so the
		/// expression never stays attached.
		/// </summary>
		RefactoringAvailability CheckAvailabilityForEpxression(LanguageElement scope, Expression expression)
		{
			SourceUtils.AttachToSourceTree(expression);
			try
			{
				if (scope == null || expression == null)
					return RefactoringAvailability.NotAvailable;

				if (CheckAvailabilityForEpxression(expression) != RefactoringAvailability.Available)
					return RefactoringAvailability.NotAvailable;

				LanguageElementCollection exprToReplace = IntroduceLocal.GetExpressionsToReplace(scope, expression);

				if (exprToReplace.Count >= 2)
				{
					_ActiveExpression = expression;
					return RefactoringAvailability.Available;
				}

				return RefactoringAvailability.NotAvailable;
			}
			finally
			{
				SourceUtils.DetachFromSourceTree(expression);
			}
		}

		/// <summary>
		/// With an empty selection the expression's own range and text are used, so a caret inside
		/// a string literal counts as a full selection. Available requires both CanBeExtracted and
		/// a full selection.
		/// </summary>
		RefactoringAvailability CheckAvailabilityForEpxression(Expression expression)
		{
			if (expression == null)
				return RefactoringAvailability.NotAvailable;

			TextView textView = SolriNex.TextViews.Active;

			if (textView == null)
				return RefactoringAvailability.NotAvailable;

			TextViewSelection textViewSelection = textView.Selection;

			if (textViewSelection == null)
				return RefactoringAvailability.NotAvailable;

			string text = textViewSelection.Text;
			SourceRange sel = textViewSelection.LogicalRange;

			if (text == null || text.Length == 0)
			{
				sel = expression.Range;
				text = textView.TextDocument.GetText(sel);
			}

			bool isFullySelected = SourceUtils.IsFullySelected(text, expression, sel, true);

			if (CanBeExtracted(expression))
			{

				if (isFullySelected)
					return RefactoringAvailability.Available;
			}

			return RefactoringAvailability.NotAvailable;
		}

		/// <summary>
		/// A suggestion requires a cut made in the IDE in this same document and a caret in plain
		/// code inside the method that contains the cut anchor.
		/// </summary>
		bool IsSmartPasteAvailabe(ClipboardEntry entry, Expression expression)
		{
			if (entry == null)
				return false;

			if (!entry.FromIDE)
				return false;

			if (entry.Operation != ClipboardOperation.Cut)
				return false;

			if (!entry.HasAnchor && !entry.HasDocument)
				return false;

			SourcePoint caretPoint = SolriNex.Caret.SourcePoint;

			if (entry.AnchorPoint <= caretPoint)
				return false;

			if (SolriNex.Context.Satisfied(STR_OnEmptyLine) != ContextResult.No)
				return false;

			TextDocument doc = SolriNex.Documents.ActiveTextDocument;

			if (doc != entry.Document)
				return false;

			// After trimming, the line the expression was cut from must still hold text; a fully
			// emptied line gets no suggestion.
			string line = doc.GetLine(entry.AnchorPoint.Line);

			line = line.Trim();

			if (line == null || line.Length == 0)
				return false;

			LanguageElement active = SolriNex.Source.CodeActive;

			if (active == null)
				return false;

			LanguageElement method = active.GetParentMethodOrProperty();

			if (method == null)
				return false;

			if (!method.Contains(entry.AnchorPoint))
				return false;

			if (!SolriNex.Caret.InsideCode)
				return false;

			if (SolriNex.Caret.InsideComment || SolriNex.Caret.InsideString)
				return false;

			return true;
		}

		/// <summary>
		/// Temporarily adds the expression as a detail node of the element at the cut anchor so
		/// IntroduceLocal can work on it in context. The node is removed and the update bracket
		/// closed in finally, even if building the expansion throws.
		/// </summary>
		string GetSmartPasteExpansion(ClipboardEntry entry, Expression expression, string fullTypeName)
		{
			TextView textView = SolriNex.TextViews.Active;

			if (entry == null || textView == null)
				return String.Empty;

			Expression expr = expression;
			LanguageElement parent = SolriNex.Source.GetNodeAt(entry.AnchorPoint);

			if (parent == null)
				return String.Empty;

			parent.AddDetailNode(expr);
			SolriNex.Source.BeginUpdate();

			try
			{
				IntroduceLocal doRefactoring = new IntroduceLocal(Options);

				return doRefactoring.GetIntroduceLocalSmartPaste(expr, parent, entry.Text);
			}
			finally
			{
				parent.RemoveDetailNode(expr);
				SolriNex.Source.EndUpdate();
			}
		}

		/// <summary>
		/// Resolves the target expression again from the live selection instead of using
		/// _ActiveExpression, then runs the edit with the stored picker location.
		/// </summary>
		void Refactor(bool replaceAll)
		{
			LanguageElement active = SolriNex.Source.CodeActive;

			if (active == null)
				return;

			LanguageElement parent = active.GetParentMethodOrAccessor();

			if (parent == null)
				return;

			SourceRange range;
			Expression expression;

			GetTargetExpression(parent, active, SolriNex.TextViews.Active.Selection, out expression, out range);

			if (expression == null)
				return;

			SourceUtils.AttachToSourceTree(expression);

			try
			{
				TextDocument document = SolriNex.Documents.ActiveTextDocument;

				IntroduceLocal doRefactoring = new IntroduceLocal(Options);

				doRefactoring.Refactor(expression, document, _PickerLocation, replaceAll);
			}
			finally
			{
				SourceUtils.DetachFromSourceTree(expression);
			}
		}

		/// <summary>
		/// Wraps the edit in one parent undo unit so it undoes in a single step; failures are
		/// logged and swallowed, and Log.Exit always pairs with Log.Enter.
		/// </summary>
		void ApplyRefactoring(bool replaceAll)
		{
			try
			{
				Log.Enter("Introduce Local");

				ParentUndoUnit undoUnit = SolriNex.UndoStack.OpenParentUnit(DevExpress.Refactor.Core.UI.IntroduceLocal.Name, true);

				try
				{
					Refactor(replaceAll);
				}
				finally
				{
					if (undoUnit != null)
						SolriNex.UndoStack.CloseParentUnit(undoUnit, true, true);
				}
			}
			catch (Exception ex)
			{
				Log.SendException("Introduce Local has failed!", ex);
			}
			finally
			{
				Log.Exit();
			}
		}

		/// <summary>
		/// Tries three sources in order: the expression covered by the selection, a literal under
		/// the caret (whose range then replaces the selection), and a selected XML literal. Both
		/// outputs are reset first so early returns leave empty values.
		/// </summary>
		void GetTargetExpression(LanguageElement parent, LanguageElement active, DevExpress.SolriNex.Core.TextViewSelection selection, out Expression expression, out SourceRange range)
		{
			range = SourceRange.Empty;
			expression = null;

			if (active == null || selection == null)
				return;

			range = selection.LogicalRange;

			expression = SourceUtils.GetSelectedExpression(parent, range);

			if (expression == null && (active is PrimitiveExpression))
			{
				expression = (PrimitiveExpression)active;
				range = expression.Range;
			}

			if (expression == null)
			{
				expression = ExtractionUtils.GetSelectedXmlLiteral(parent, range);
			}
		}

		/// <summary>
		/// Single-occurrence check; checkScope false skips counting occurrences.
		/// </summary>
		void rpExtractExpression_CheckAvailability(object sender, CheckAvailabilityEventArgs ea)
		{
			ea.Availability = GetIntroduceLocalAvailability(ea, false);
		}

		/// <summary>
		/// Asks IntroduceLocal where the declaration would go, then limits the picker to the span
		/// from the start of the member's code block up to that insertion element, or the
		/// expression if there is none. declarationParent must be a Member for the cast to succeed.
		/// </summary>
		void StartBlockTargetPicker(TextView textView, TextDocument document)
		{
			LanguageElement declarationParent;
			LanguageElementCollection occurrences;
			CodeInsertionPoint insertionPoint;
			string variableName, variableInitializer;

			IntroduceLocal introduceLocal = new IntroduceLocal(Options);

			introduceLocal.GetRefactoringInfo(_ActiveExpression, document, _ReplaceAll, out declarationParent, out occurrences, out insertionPoint, out variableName, out variableInitializer);

			_DeclarationPoint = insertionPoint.Point;

			LanguageElement insertionElement = insertionPoint.Element;

			btpLocal.ConstraintRange = new SourceRange(((Member)declarationParent).BlockCodeRange.Start, (insertionElement == null ? _ActiveExpression : insertionElement).Range.Start);
			btpLocal.Start(textView, insertionElement == null ? _ActiveExpression : insertionElement);
		}

		/// <summary>
		/// With the picker option, the edit waits for btpLocal_TargetSelected; without an active
		/// expression there is no picker position, so the edit is applied directly.
		/// </summary>
		void rpExtractExpression_Execute(object sender, ApplyRefactoringEventArgs ea)
		{
			if (Options.VariablePosition == VariablePosition.UsePicker)
			{
				_ReplaceAll = false;

				if (_ActiveExpression == null)
				{
					ApplyRefactoring(_ReplaceAll);
					return;
				}

				StartBlockTargetPicker(ea.TextView, ea.TextDocument);
			}
			else
				ApplyRefactoring(false);
		}

		/// <summary>
		/// A cancelled refactoring also drops any pending smart-paste offer.
		/// </summary>
		void rpIntroduceLocal_Cancel(object sender, RefactoringCancelledEventArgs e)
		{
			_WaitingForSmartPaste = false;
		}

		/// <summary>
		/// The finally block clears the waiting flag on every path, including the early returns, so
		/// a cut is considered for smart paste only once.
		/// </summary>
		void spIntroduceLocal_GetSmartPasteSuggestions(object aSender, GetSmartPasteSuggestionsEventArgs ea)
		{
			try
			{
				if (!Options.SmartPasteIsEnabled)
					return;

				if (!SolriNex.Editor.HasFocus)
					return;

				if (!_WaitingForSmartPaste)
					return;

				ClipboardEntry pasteEntry = SolriNex.Clipboard.LastEntry;

				Expression expression = _CutExpression;

				if (!IsSmartPasteAvailabe(pasteEntry, expression))
					return;

				string result = GetSmartPasteExpansion(pasteEntry, expression, _CutExpressionFullTypeName);

				ea.AddSuggestion(result, true, DevExpress.Refactor.Core.UI.IntroduceLocal.SmartPasteHint, SolriNex.Options.GetFullName(typeof(OptIntroduceLocal)));
			}
			catch (Exception ex)
			{
				Log.SendException("Intoduce Local smart paste has failed.", ex);
			}
			finally
			{
				_WaitingForSmartPaste = false;
			}
		}

		/// <summary>
		/// Nothing to reset when the replace-all refactoring is cancelled.
		/// </summary>
		private void rpIntroduceLocalWithReplace_Cancel(object sender, RefactoringCancelledEventArgs e)
		{
		}

		/// <summary>
		/// Needs a selection, or a caret on a string literal, then finds the owning field,
		/// property, method or accessor and the target expression; checkScope chooses the
		/// replace-all test over the single test.
		/// </summary>
		RefactoringAvailability GetIntroduceLocalAvailability(CheckAvailabilityEventArgs ea, bool checkScope)
		{
			if (!ea.TextView.Selection.Exists && !IsStringPrimitive(ea.Element))
				return RefactoringAvailability.NotAvailable;

			LanguageElement activeCode = ea.CodeActive;

			if (activeCode == null)
				return RefactoringAvailability.NotAvailable;

			// Inside a field or property declaration that member is the scope, e.g. for an
			// initializer; otherwise the enclosing method or accessor is used.
			if (!(activeCode is Method) && !(activeCode is PropertyAccessor))
			{
				LanguageElement expressionParent = activeCode.GetParent(LanguageElementType.FieldOrProperty);

				if (expressionParent != null)
					activeCode = expressionParent;
				else
					activeCode = activeCode.GetParentMethodOrAccessor();
			}

			if (activeCode == null)
				return RefactoringAvailability.NotAvailable;

			if (activeCode is Method && activeCode.Name == STR_InitializeComponent)
				return RefactoringAvailability.NotAvailable;

			SourceRange range;
			Expression expression;
			LanguageElement active = ea.CodeActive;

			GetTargetExpression(activeCode, active, ea.TextView.Selection, out expression, out range);

			SourceUtils.AttachToSourceTree(expression);

			try
			{
				if (checkScope)
					return CheckAvailabilityForEpxression(activeCode, expression);
				else
					return CheckAvailabilityForEpxression(expression);
			}
			finally
			{
				SourceUtils.DetachFromSourceTree(expression);
			}
		}

		/// <summary>
		/// The replace-all caption is applied only for English UI cultures; other cultures keep the
		/// provider's default caption.
		/// </summary>
		void SetupHintCaption(CheckAvailabilityEventArgs ea)
		{
			CultureInfo culture = CultureInfo.CurrentCulture;

			if (culture.TwoLetterISOLanguageName.ToLower() == "en")
				ea.HintCaption = IntroduceLocalReplaceAll.HintCaption;
		}

		void rpIntroduceLocalWithReplace_CheckAvailability(object sender, CheckAvailabilityEventArgs ea)
		{
			// Clearing both fields keeps a preview or picker from reusing the expression or
			// occurrences of an earlier check.
			_ActiveExpression = null;
			_PreviewReferences = null;

			ea.Availability = GetIntroduceLocalAvailability(ea, true);

			SetupHintCaption(ea);
		}

		/// <summary>
		/// Same flow as the single version, except that _ReplaceAll is true so the picker's later
		/// apply replaces every occurrence.
		/// </summary>
		void rpIntroduceLocalWithReplace_Execute(object sender, ApplyRefactoringEventArgs ea)
		{
			if (Options.VariablePosition == VariablePosition.UsePicker)
			{
				_ReplaceAll = true;

				if (_ActiveExpression == null)
				{
					ApplyRefactoring(_ReplaceAll);
					return;
				}

				StartBlockTargetPicker(ea.TextView, ea.TextDocument);
			}
			else
				ApplyRefactoring(true);
		}

		/// <summary>
		/// Applies in single-occurrence mode with whatever picker location was last stored.
		/// </summary>
		void tpPicker_TargetSelected(object sender, TargetSelectedEventArgs ea)
		{
			ApplyRefactoring(false);
		}

		/// <summary>
		/// On a cut, remembers whether the cut expression could be extracted and, if so, keeps a
		/// freshly parsed copy of the cut text for the next paste.
		/// </summary>
		void IntroduceLocalPlugIn_CommandExecuting(CommandExecutingEventArgs ea)
		{
			if (!Options.SmartPasteIsEnabled)
				return;

			if (!VsCommandsHelper.IsCutCommand(ea.CommandName))
				return;

			_CutExpression = null;
			_WaitingForSmartPaste = false;

			LanguageElement active = SolriNex.Source.CodeActive;

			if (active == null)
				return;

			LanguageElement parent = active.GetParentMethodOrAccessor();

			TextDocument document = SolriNex.Documents.ActiveTextDocument;
			TextView textView = SolriNex.Documents.ActiveTextView;
			TextViewSelection selection = textView.Selection;

			SourceRange sel = selection.LogicalRange;
			_CutExpression = SourceUtils.GetSelectedExpression(parent, sel);

			SourceUtils.AttachToSourceTree(_CutExpression);

			try
			{
				_CutExpressionFullTypeName = string.Empty;
				RefactoringAvailability availability = CheckAvailabilityForEpxression(_CutExpression);
				_WaitingForSmartPaste = (availability == RefactoringAvailability.Available);
			}
			finally
			{
				SourceUtils.DetachFromSourceTree(_CutExpression);
			}

			// The text is read from the document so the stored expression is a separate parse of
			// the cut text.
			if (_WaitingForSmartPaste)
			{
				SourceRange range = _CutExpression.Range;
				string text = document.GetText(range);
				_CutExpression = SolriNex.Language.ParseExpression(text);
			}
		}

		void IntroduceLocalPlugIn_OptionsChanged(OptionsChangedEventArgs ea)
		{
			LoadOptions();
		}

		/// <summary>
		/// Also called lazily by the Options getter the first time it is read.
		/// </summary>
		void LoadOptions()
		{
			Options = OptIntroduceLocal.LoadOptions();
		}

		/// <summary>
		/// Returns the occurrences of the active expression within its enclosing method or
		/// accessor, or null when there is no active expression.
		/// </summary>
		LanguageElementCollection GetAllReferences()
		{
			if (_ActiveExpression == null)
				return null;

			LanguageElement method = _ActiveExpression.GetParentMethodOrAccessor();

			return IntroduceLocal.GetExpressionsToReplace(method, _ActiveExpression);
		}

		/// <summary>
		/// The occurrences are computed once and cached until the next availability check clears
		/// them; with none found, nothing is marked or shown.
		/// </summary>
		void rpIntroduceLocalWithReplace_ShowPreview(object sender, PrepareRefactoringPreviewEventArgs ea)
		{
			SourceRange range;
			Expression expression;

			GetTargetExpression(ea.MethodOrPropertyAccessor, ea.CodeActive, ea.TextView.Selection, out expression, out range);

			_ActiveExpression = expression;
			if (_ActiveExpression == null)
				return;

			if (_PreviewReferences == null)
			{
				_PreviewReferences = GetAllReferences();
				if (_PreviewReferences == null)
					return;
			}

			if (_PreviewReferences.Count == 0)
				return;

			if (!_HandlingEditorForegroundPaint)
			{
				_HandlingEditorForegroundPaint = true;
				EventNexus.EditorPaintForeground += new EditorPaintEventHandler(this.EventNexus_EditorPaintForeground);
			}

			InvalidatePreviews(ea);
			CreateCodePreviewWindow(ea, true);
		}

		/// <summary>
		/// Closes the window, detaches the painter, then invalidates the marked areas so the marks
		/// are erased on the next repaint.
		/// </summary>
		void rpIntroduceLocalWithReplace_HidePreview(object sender, HideRefactoringPreviewEventArgs ea)
		{
			HideCodePreviewWindow();

			if (_HandlingEditorForegroundPaint)
			{
				_HandlingEditorForegroundPaint = false;
				EventNexus.EditorPaintForeground -= new EditorPaintEventHandler(this.EventNexus_EditorPaintForeground);
			}

			InvalidatePreviews(ea);
		}

		/// <summary>
		/// Grows the element's rectangle by two space widths horizontally and one line vertically,
		/// e.g. space width 7 and line height 16 add 14 pixels to each side and 16 pixels above and
		/// below, so marks drawn past the text are repainted too.
		/// </summary>
		void InvalidateElement(RefactoringPreviewEventArgs ea, int doubleSpaceWidth, int textViewLineHeight, LanguageElement element)
		{
			if (ea == null || element == null)
				return;

			Rectangle range = ea.TextView.GetRectangleFromLanguageElement(element);

			range.Inflate(doubleSpaceWidth, textViewLineHeight);

			ea.TextView.Invalidate(range);
		}

		/// <summary>
		/// Invalidates every cached occurrence, or just the active expression when the cache is
		/// null.
		/// </summary>
		void InvalidatePreviews(RefactoringPreviewEventArgs ea)
		{
			int doubleSpaceWidth = ea.TextView.SpaceWidth * 2;
			int textViewLineHeight = ea.TextView.LineHeight;

			if (_PreviewReferences != null)
			{
				for (int i = 0; i < _PreviewReferences.Count; i++)
				{
					LanguageElement element = _PreviewReferences[i];
					InvalidateElement(ea, doubleSpaceWidth, textViewLineHeight, element);
				}
			}
			else
				InvalidateElement(ea, doubleSpaceWidth, textViewLineHeight, _ActiveExpression);
		}

		/// <summary>
		/// Draws a strike-through over the element's whole range and an insert symbol at the top of
		/// that range.
		/// </summary>
		void PaintBackgroundPreview(EditorPaintEventArgs ea, StrikeThrough strikeThrough, InsertSymbol insertSymbol, LanguageElement element)
		{
			if (element == null)
				return;

			strikeThrough.Range = element.Range;
			strikeThrough.Paint(ea.Graphics);

			insertSymbol.Point = element.Range.Top;
			insertSymbol.Paint(ea.Graphics);
		}

		/// <summary>
		/// Painters are rebuilt on every paint pass from the current text view and colors.
		/// </summary>
		void EventNexus_EditorPaintForeground(EditorPaintEventArgs ea)
		{
			StrikeThrough strikeThrough = new StrikeThrough();
			strikeThrough.TextView = ea.TextView;
			strikeThrough.FillColor = RefactorColors.StrikeThrough;

			InsertSymbol insertSymbol = new InsertSymbol();
			insertSymbol.TextView = ea.TextView;
			insertSymbol.FillColor = RefactorColors.InsertSymbol;

			if (_PreviewReferences != null)
			{
				for (int i = 0; i < _PreviewReferences.Count; i++)
				{
					LanguageElement element = _PreviewReferences[i];
					PaintBackgroundPreview(ea, strikeThrough, insertSymbol, element);
				}
			}
			else
				PaintBackgroundPreview(ea, strikeThrough, insertSymbol, _ActiveExpression);
		}

		/// <summary>
		/// Builds the declaration text, removes the trailing line break, caret and block-anchor
		/// markers and link tags, then shows it at the insertion point.
		/// </summary>
		void CreateCodePreviewWindow(PrepareRefactoringPreviewEventArgs ea, bool replaceAll)
		{
			if (_ActiveExpression == null)
				return;

			SourceUtils.AttachToSourceTree(_ActiveExpression);

			try
			{
				LanguageElement declarationParent;
				LanguageElementCollection occurrences;
				CodeInsertionPoint insertionPoint;
				string variableName, variableInitializer;

				IntroduceLocal introduceLocal = new IntroduceLocal(Options);

				introduceLocal.GetRefactoringInfo(_ActiveExpression, ea.TextDocument, replaceAll, out declarationParent, out occurrences, out insertionPoint, out variableName, out variableInitializer);

				variableInitializer = SolriNex.StrUtil.RemoveLastLineTerminator(variableInitializer);
				variableInitializer = variableInitializer.Replace(TextCommands.Caret, string.Empty);
				variableInitializer = variableInitializer.Replace(TextCommands.BlockAnchor, string.Empty);

				SolriNex.StrUtil.RemoveTextTags(ref variableInitializer, "«Link(", ")»");

				_CodePreviewWindow = new CodePreviewWindow(ea.TextView, insertionPoint.Point, true);
				_CodePreviewWindow.AddCode(variableInitializer);
				_CodePreviewWindow.ShowPreview();
			}
			finally
			{
				SourceUtils.DetachFromSourceTree(_ActiveExpression);
			}
		}

		/// <summary>
		/// Safe to call repeatedly; the field is nulled after hiding.
		/// </summary>
		void HideCodePreviewWindow()
		{
			if (_CodePreviewWindow != null)
			{
				_CodePreviewWindow.HidePreview();
				_CodePreviewWindow = null;
			}
		}

		/// <summary>
		/// Single-mode preview: _PreviewReferences is cleared so only the active expression is
		/// marked.
		/// </summary>
		void rpIntroduceLocal_PreparePreview(object sender, PrepareRefactoringPreviewEventArgs ea)
		{
			SourceRange range;
			Expression expression;

			GetTargetExpression(ea.MethodOrPropertyAccessor, ea.CodeActive, ea.TextView.Selection, out expression, out range);

			_ActiveExpression = expression;

			if (_ActiveExpression == null)
				return;

			_PreviewReferences = null;

			if (!_HandlingEditorForegroundPaint)
			{
				_HandlingEditorForegroundPaint = true;
				EventNexus.EditorPaintForeground += new EditorPaintEventHandler(this.EventNexus_EditorPaintForeground);
			}

			InvalidatePreviews(ea);
			CreateCodePreviewWindow(ea, false);
		}

		/// <summary>
		/// Mirrors the replace-all hide handler.
		/// </summary>
		void rpIntroduceLocal_HidePreview(object sender, HideRefactoringPreviewEventArgs ea)
		{
			HideCodePreviewWindow();

			if (_HandlingEditorForegroundPaint)
			{
				_HandlingEditorForegroundPaint = false;
				EventNexus.EditorPaintForeground -= new EditorPaintEventHandler(this.EventNexus_EditorPaintForeground);
			}

			InvalidatePreviews(ea);
		}

		/// <summary>
		/// Stores the chosen location before applying, because Refactor reads it from the field.
		/// </summary>
		void btpLocal_TargetSelected(object sender, DevExpress.SolriNex.PlugInCore.TargetSelectedEventArgs ea)
		{
			_PickerLocation = ea.Location;
			ApplyRefactoring(_ReplaceAll);
		}

		private void btpLocal_IterateElement(object sender, DevExpress.SolriNex.PlugInCore.IterateElementEventArgs arg)
		{
			// Every element is allowed as a picker stop.
			arg.CanIterate = true;
		}

		/// <summary>
		/// Loads on first read; the setter ignores assignment of the same instance.
		/// </summary>
		public IntroduceLocalOptions Options
		{
			get
			{
				if (_Options == null)
					LoadOptions();

				return _Options;
			}
			set
			{
				if (_Options == value)
					return;

				_Options = value;
			}
		}
	}

}
