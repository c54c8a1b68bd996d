/*
 * Offers a refactoring that replaces a local variable with a generated method or property
 * returning the variable's initial value. CheckAvailability runs a chain of checks on the variable
 * under the caret. Apply either inserts the code straight away (ASP files outside a script block)
 * or starts a modal target picker, whose TargetSelected event leads to ApplyRefactoring and then
 * Refactor. _Variable, _Initialiser and _RefactoringInfo are shared between these steps and are
 * cleared once the picker finishes or is cancelled. The preview handlers hook editor painting
 * while a preview is shown and unhook it when the preview is hidden.
 */
using System;
using System.ComponentModel;
using System.Collections;

using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Core.Replacement;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.StructuralParser.CodeAnalysis;
using DevExpress.Refactor.Core;
using DevExpress.Refactor.Diagnostics;
using DevExpress.ZenmeRix.TextBuffers;


namespace Refactor_Temps.ReplaceTempWithQuery
{
	public class ReplaceTempWithQueryPlugIn : StandardPlugIn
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

		TargetPicker tpPicker;
		ActionHint achHint;
		private IContainer components;
		private BigHint bigHint;
		private RefactoringProvider rpReplaceTempWithQuery;
		private BigFeedback fdbkReplaceTempWithQueryCancelled;
		private ShortcutsHint keyHntReplaceTempWithMethod;
		/// <summary>
		/// The local being refactored. Set by InitializeVariable when apply or preview starts, and
		/// reset to null by CleanUpVariables.
		/// </summary>
		private Variable _Variable;
		/// <summary>
		/// Expression that becomes the body of the generated member. It is derived from _Variable,
		/// so it is only meaningful while _Variable is set.
		/// </summary>
		private Expression _Initialiser;
		private ShortcutsHint keyHntReplaceTempWithProperty;
		/// <summary>
		/// Cached analysis of _Variable. Refactor reuses it only while its Target is still
		/// _Variable, and rebuilds it otherwise.
		/// </summary>
		private RefactoringInfo _RefactoringInfo;
		/// <summary>
		/// Ensures repeated PreparePreview calls add the paint handler only once, and that
		/// HidePreview removes it only if it was added.
		/// </summary>
		private bool _HandlingEditorForegroundPaint;
		/// <summary>
		/// Holds the changes currently previewed. The paint handler draws nothing while it is null.
		/// </summary>
		private PreviewHelper _PreviewHelper;
		public ReplaceTempWithQueryPlugIn()
		{
			// 
			// Required for Designer support.
			//
			InitializeComponent();

			// Must run after InitializeComponent, because it writes to the components created
			// there. It overwrites the designer-set strings with text from the UI resources.
			LoadUserInterfaceText();
		}

		public void LoadUserInterfaceText()
		{
			#region rpReplaceTempWithQuery
			rpReplaceTempWithQuery.Description = DevExpress.Refactor.Core.UI.ReplaceTempWithQuery.Description;
			rpReplaceTempWithQuery.DisplayName = DevExpress.Refactor.Core.UI.ReplaceTempWithQuery.Name;
			#endregion
			#region achHint
			achHint.Feature = SharedText.Refactoring;
			achHint.Text = DevExpress.Refactor.Core.UI.ReplaceTempWithQuery.Name;
			#endregion
			#region keyHntReplaceTempWithMethod
			keyHntReplaceTempWithMethod.Title = DevExpress.Refactor.Core.UI.ReplaceTempWithQuery.Name;
			// Descriptions are matched by action name, so these strings must stay identical to the
			// ActionName values of the rows added in InitializeComponent.
			keyHntReplaceTempWithMethod.ChangeBehaviorDescription("Refactor Target Move Up", SharedText.MoveTargetPickerUp);
			keyHntReplaceTempWithMethod.ChangeBehaviorDescription("Refactor Target Move Down", SharedText.MoveTargetPickerDown);
			keyHntReplaceTempWithMethod.ChangeBehaviorDescription("Refactor Accept", DevExpress.Refactor.Core.UI.ReplaceTempWithQuery.DeclarateMethodAtTargetLocation);
			keyHntReplaceTempWithMethod.ChangeBehaviorDescription("Refactor Cancel", SharedText.CancelThisRefactoring);

			keyHntReplaceTempWithMethod.Key = DevExpress.Refactor.Core.UI.ShortCutHint.Key;
			keyHntReplaceTempWithMethod.Behavior = DevExpress.Refactor.Core.UI.ShortCutHint.Behavior;
			keyHntReplaceTempWithMethod.UndefinedText = DevExpress.Refactor.Core.UI.ShortCutHint.UndefinedText;
			keyHntReplaceTempWithMethod.OrText = DevExpress.Refactor.Core.UI.ShortCutHint.OrText;
			#endregion
			#region bigHint
			bigHint.Feature = SharedText.Refactoring;
			bigHint.Title = DevExpress.Refactor.Core.UI.ReplaceTempWithQuery.Name;
			bigHint.Text = DevExpress.Refactor.Core.UI.ReplaceTempWithQuery.BigHintText;
			#endregion
			#region keyHntReplaceTempWithProperty
			keyHntReplaceTempWithProperty.Title = DevExpress.Refactor.Core.UI.ReplaceTempWithQuery.Name;
			// Same four action names as the method hint; only the Accept description differs.
			keyHntReplaceTempWithProperty.ChangeBehaviorDescription("Refactor Target Move Up", SharedText.MoveTargetPickerUp);
			keyHntReplaceTempWithProperty.ChangeBehaviorDescription("Refactor Target Move Down", SharedText.MoveTargetPickerDown);
			keyHntReplaceTempWithProperty.ChangeBehaviorDescription("Refactor Accept", DevExpress.Refactor.Core.UI.ReplaceTempWithQuery.DeclaratePropertyAtTargetLocation);
			keyHntReplaceTempWithProperty.ChangeBehaviorDescription("Refactor Cancel", SharedText.CancelThisRefactoring);

			keyHntReplaceTempWithProperty.Key = DevExpress.Refactor.Core.UI.ShortCutHint.Key;
			keyHntReplaceTempWithProperty.Behavior = DevExpress.Refactor.Core.UI.ShortCutHint.Behavior;
			keyHntReplaceTempWithProperty.UndefinedText = DevExpress.Refactor.Core.UI.ShortCutHint.UndefinedText;
			keyHntReplaceTempWithProperty.OrText = DevExpress.Refactor.Core.UI.ShortCutHint.OrText;
			#endregion
		}

		/// <summary>
		/// Wires the provider's CheckAvailability, PreparePreview, HidePreview and Apply events,
		/// and the picker's TargetSelected and Canceled events. The picker starts with the method
		/// hint; the Apply handler switches it to the property hint when needed.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			DevExpress.SolriNex.Core.ShortcutsHintRow shortcutsHintRow1 = new DevExpress.SolriNex.Core.ShortcutsHintRow();
			DevExpress.SolriNex.Core.ShortcutsHintRow shortcutsHintRow2 = new DevExpress.SolriNex.Core.ShortcutsHintRow();
			DevExpress.SolriNex.Core.ShortcutsHintRow shortcutsHintRow3 = new DevExpress.SolriNex.Core.ShortcutsHintRow();
			DevExpress.SolriNex.Core.ShortcutsHintRow shortcutsHintRow4 = new DevExpress.SolriNex.Core.ShortcutsHintRow();
			DevExpress.SolriNex.Core.ShortcutsHintRow shortcutsHintRow5 = new DevExpress.SolriNex.Core.ShortcutsHintRow();
			DevExpress.SolriNex.Core.ShortcutsHintRow shortcutsHintRow6 = new DevExpress.SolriNex.Core.ShortcutsHintRow();
			DevExpress.SolriNex.Core.ShortcutsHintRow shortcutsHintRow7 = new DevExpress.SolriNex.Core.ShortcutsHintRow();
			DevExpress.SolriNex.Core.ShortcutsHintRow shortcutsHintRow8 = new DevExpress.SolriNex.Core.ShortcutsHintRow();
			this.rpReplaceTempWithQuery = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
			this.tpPicker = new DevExpress.SolriNex.PlugInCore.TargetPicker(this.components);
			this.keyHntReplaceTempWithMethod = new DevExpress.SolriNex.Core.ShortcutsHint(this.components);
			this.bigHint = new DevExpress.SolriNex.PlugInCore.BigHint(this.components);
			this.achHint = new DevExpress.SolriNex.PlugInCore.ActionHint(this.components);
			this.fdbkReplaceTempWithQueryCancelled = new DevExpress.SolriNex.Core.BigFeedback(this.components);
			this.keyHntReplaceTempWithProperty = new DevExpress.SolriNex.Core.ShortcutsHint(this.components);
			((System.ComponentModel.ISupportInitialize)(this.rpReplaceTempWithQuery)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.tpPicker)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.bigHint)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.achHint)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			// 
			// rpReplaceTempWithQuery
			// 
			this.rpReplaceTempWithQuery.ActionHintText = "";
			this.rpReplaceTempWithQuery.AutoActivate = true;
			this.rpReplaceTempWithQuery.AutoUndo = false;
			this.rpReplaceTempWithQuery.Description = "$Replaces each reference to this local variable with a call to an extracted method" +
			", which returns the initial value assigned to this local.";
			this.rpReplaceTempWithQuery.ProviderName = "Replace Temp with Query";
			this.rpReplaceTempWithQuery.Register = true;
			this.rpReplaceTempWithQuery.CheckAvailability += new CheckAvailabilityEventHandler(this.rpReplaceTempWithQuery_CheckAvailability);
			this.rpReplaceTempWithQuery.PreparePreview += new PrepareRefactoringPreviewEventHandler(this.rpReplaceTempWithQuery_PreparePreview);
			this.rpReplaceTempWithQuery.HidePreview += new HideRefactoringPreviewEventHandler(this.rpReplaceTempWithQuery_HidePreview);
			this.rpReplaceTempWithQuery.Apply += new ApplyRefactoringEventHandler(this.rpReplaceTempWithQuery_Execute);
			// 
			// tpPicker
			// 
			this.tpPicker.BigHint = null;
			this.tpPicker.IsModalMode = true;
			this.tpPicker.ShortcutsHint = this.keyHntReplaceTempWithMethod;
			this.tpPicker.ShowHint = true;
			this.tpPicker.TargetSelected += new TargetSelectedEventHandler(this.tpPicker_TargetSelected);
			this.tpPicker.Canceled += new System.EventHandler(this.tpPicker_Canceled);
			// 
			// keyHntReplaceTempWithMethod
			// 
			this.keyHntReplaceTempWithMethod.AnimationSpeed = DevExpress.SolriNex.Core.AnimationSpeed.Normal;
			this.keyHntReplaceTempWithMethod.Behavior = "Behavior";
			this.keyHntReplaceTempWithMethod.FeatureDetail = null;
			this.keyHntReplaceTempWithMethod.Key = "Key";
			shortcutsHintRow1.ActionName = "Refactor Target Move Up";
			shortcutsHintRow1.Behavior = "$Move the target picker <b>up</b>.";
			shortcutsHintRow1.Icon = DevExpress.SolriNex.Core.BehaviorIcon.Down;
			shortcutsHintRow1.RowName = "";
			shortcutsHintRow1.RowStyle = DevExpress.SolriNex.Core.RowStyle.Normal;
			shortcutsHintRow2.ActionName = "Refactor Target Move Down";
			shortcutsHintRow2.Behavior = "$Move the target picker <b>down</b>.";
			shortcutsHintRow2.Icon = DevExpress.SolriNex.Core.BehaviorIcon.Down;
			shortcutsHintRow2.RowName = "";
			shortcutsHintRow2.RowStyle = DevExpress.SolriNex.Core.RowStyle.Alternate;
			shortcutsHintRow3.ActionName = "Refactor Accept";
			shortcutsHintRow3.Behavior = "$<b>Declare a new method</b> at the target location.";
			shortcutsHintRow3.Icon = DevExpress.SolriNex.Core.BehaviorIcon.Accept;
			shortcutsHintRow3.RowName = "";
			shortcutsHintRow3.RowStyle = DevExpress.SolriNex.Core.RowStyle.Normal;
			shortcutsHintRow4.ActionName = "Refactor Cancel";
			shortcutsHintRow4.Behavior = "$<b>Cancel</b> this refactoring.";
			shortcutsHintRow4.Icon = DevExpress.SolriNex.Core.BehaviorIcon.Cancel;
			shortcutsHintRow4.RowName = "";
			shortcutsHintRow4.RowStyle = DevExpress.SolriNex.Core.RowStyle.Total;
			this.keyHntReplaceTempWithMethod.Shortcuts.Add(shortcutsHintRow1);
			this.keyHntReplaceTempWithMethod.Shortcuts.Add(shortcutsHintRow2);
			this.keyHntReplaceTempWithMethod.Shortcuts.Add(shortcutsHintRow3);
			this.keyHntReplaceTempWithMethod.Shortcuts.Add(shortcutsHintRow4);
			this.keyHntReplaceTempWithMethod.Title = "$Replace Temp with Query";
			this.keyHntReplaceTempWithMethod.UserGuidePage = "";
			// 
			// bigHint
			// 
			this.bigHint.Color = System.Drawing.Color.DarkGray;
			this.bigHint.DisableOnDismiss = false;
			this.bigHint.Feature = "$Refactoring";
			this.bigHint.IsSingleton = false;
			this.bigHint.OptionsPath = null;
			this.bigHint.ResetDisplayCountOnStartup = false;
			this.bigHint.Text = "$Select a target location and press Enter to create a new query, or press Escape " +
			"to cancel.";
			this.bigHint.Title = "$Replace Temp with Query";
			this.bigHint.UserGuidePage = "";
			// 
			// achHint
			// 
			this.achHint.Color = System.Drawing.Color.Red;
			this.achHint.Feature = "$Refactoring";
			this.achHint.OptionsPath = null;
			this.achHint.ResetDisplayCountOnStartup = false;
			this.achHint.Text = "$Replace Temp With Query";
			// 
			// fdbkReplaceTempWithQueryCancelled
			// 
			this.fdbkReplaceTempWithQueryCancelled.Text = "$Replace Temp\nwith Query\nCancelled";
			// 
			// keyHntReplaceTempWithProperty
			// 
			this.keyHntReplaceTempWithProperty.AnimationSpeed = DevExpress.SolriNex.Core.AnimationSpeed.Normal;
			this.keyHntReplaceTempWithProperty.Behavior = "Behavior";
			this.keyHntReplaceTempWithProperty.FeatureDetail = null;
			this.keyHntReplaceTempWithProperty.Key = "Key";
			shortcutsHintRow5.ActionName = "Refactor Target Move Up";
			shortcutsHintRow5.Behavior = "$Move the target picker <b>up</b>.";
			shortcutsHintRow5.Icon = DevExpress.SolriNex.Core.BehaviorIcon.Down;
			shortcutsHintRow5.RowName = "";
			shortcutsHintRow5.RowStyle = DevExpress.SolriNex.Core.RowStyle.Normal;
			shortcutsHintRow6.ActionName = "Refactor Target Move Down";
			shortcutsHintRow6.Behavior = "$Move the target picker <b>down</b>.";
			shortcutsHintRow6.Icon = DevExpress.SolriNex.Core.BehaviorIcon.Down;
			shortcutsHintRow6.RowName = "";
			shortcutsHintRow6.RowStyle = DevExpress.SolriNex.Core.RowStyle.Alternate;
			shortcutsHintRow7.ActionName = "Refactor Accept";
			shortcutsHintRow7.Behavior = "$<b>Declare a new property</b> at the target location.";
			shortcutsHintRow7.Icon = DevExpress.SolriNex.Core.BehaviorIcon.Accept;
			shortcutsHintRow7.RowName = "";
			shortcutsHintRow7.RowStyle = DevExpress.SolriNex.Core.RowStyle.Normal;
			shortcutsHintRow8.ActionName = "Refactor Cancel";
			shortcutsHintRow8.Behavior = "$<b>Cancel</b> this refactoring.";
			shortcutsHintRow8.Icon = DevExpress.SolriNex.Core.BehaviorIcon.Cancel;
			shortcutsHintRow8.RowName = "";
			shortcutsHintRow8.RowStyle = DevExpress.SolriNex.Core.RowStyle.Total;
			this.keyHntReplaceTempWithProperty.Shortcuts.Add(shortcutsHintRow5);
			this.keyHntReplaceTempWithProperty.Shortcuts.Add(shortcutsHintRow6);
			this.keyHntReplaceTempWithProperty.Shortcuts.Add(shortcutsHintRow7);
			this.keyHntReplaceTempWithProperty.Shortcuts.Add(shortcutsHintRow8);
			this.keyHntReplaceTempWithProperty.Title = "$Replace Temp with Query";
			this.keyHntReplaceTempWithProperty.UserGuidePage = "";
			((System.ComponentModel.ISupportInitialize)(this.rpReplaceTempWithQuery)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.tpPicker)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.bigHint)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.achHint)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();

		}

		/// <summary>
		/// Resolves the element at the caret to its declaration. The as cast yields null when the
		/// declaration is not a Variable, which callers treat as "nothing to refactor".
		/// </summary>
		private Variable GetActiveVariable()
		{
			LanguageElement sourceNode = SolriNex.Source.CodeActive;
			return sourceNode.GetDeclaration(false) as Variable;
		}

		private void InitializeVariable()
		{
			// Order matters: GetInitialiser reads the variable found here. For a null variable it
			// returns null.
			_Variable = GetActiveVariable();
			_Initialiser = GetInitialiser(_Variable);
		}

		private void CleanUpVariables()
		{
			_Variable = null;
			_Initialiser = null;
			// Clearing the info as well forces the next run to rebuild it rather than reuse stale
			// analysis.
			_RefactoringInfo = null;
		}

		/// <summary>
		/// Tries the enclosing method or property first, then falls back to an enclosing event.
		/// Returns null for null input or when no such container exists.
		/// </summary>
		private static LanguageElement GetParentMethodOrPropertyOrEvent(LanguageElement target)
		{
			if (target == null)
				return null;
			LanguageElement parent = target.GetParentMethodOrProperty();

			if (parent == null)
				parent = target.GetParentEvent();

			return parent;
		}

		/// <summary>
		/// Only literal primitives count as simple. For example, the initialiser in int n = 5 makes
		/// CanBeReplacedWithQuery reject the variable.
		/// </summary>
		private bool IsSimpleExpression(Expression expression)
		{
			return (expression is PrimitiveExpression);
		}

		private bool IsStackAllocCreation(Expression expression)
		{
			if (expression == null)
				return false;

			ArrayCreateExpression ace  = expression as ArrayCreateExpression;

			if (ace == null)
				return false;

			return ace.IsStackAlloc;
		}

		/// <summary>
		/// True when the reference is the qualifier of a member access that is itself assigned. For
		/// p.X = 1, the reference p has parent p.X, and p.X is the LeftSide of the Assignment. Both
		/// statement assignments and assignment expressions are checked.
		/// </summary>
		private bool IsFirstLevelMemberAssignment(LanguageElement reference)
		{
			if (reference == null)
				return false;

			LanguageElement parent = reference.Parent;
			ElementReferenceExpression new_reference = parent as ElementReferenceExpression;
			if (new_reference == null)
				return false;

			Assignment assignment = new_reference.Parent as Assignment;
			if (assignment != null)
			{
				return (assignment.LeftSide == new_reference);
			}
			AssignmentExpression assignmentExpression = new_reference.Parent as AssignmentExpression;
			return (assignmentExpression != null) && (assignmentExpression.LeftSide == new_reference);
		}

		/// <summary>
		/// False when the target is not an InitializedVariable or has no type reference. Otherwise
		/// the type's declaration is resolved and its value-type status is taken from
		/// DefaultValueGenerator.
		/// </summary>
		private bool IsValueType(RefactoringInfo info)
		{
			bool lResult = false;
			InitializedVariable variable = info.Target as InitializedVariable;
			if (variable == null)
			{
				return lResult;
			}
			ITypeReferenceExpression variableType = variable.MemberTypeReference;
			if (variableType == null)
			{
				return lResult;
			}
			ITypeElement typeDeclaration = variableType.GetDeclaration() as ITypeElement;
			return DefaultValueGenerator.IsValueType(typeDeclaration);
		}

		/// <summary>
		/// Rejects null, literals, stackalloc arrays, object creations and array initializers. For
		/// example, a + b passes, while new List&lt;int&gt;() fails.
		/// </summary>
		private bool CanBeReplacedWithQuery(Expression expression)
		{
			return (
				((expression != null)
				&& (!IsSimpleExpression(expression)))
				&& (!IsStackAllocCreation(expression))
				&& (!(expression is ObjectCreationExpression))
				&& (!(expression is ArrayInitializerExpression)));
        }

		/// <summary>
		/// Rejects two cases. The first is a reference used as an indexer inside an attribute. The
		/// second is a value-type variable whose member is written, because in C# a member of a
		/// value returned by a method or property cannot be assigned. No references means nothing
		/// blocks the refactoring.
		/// </summary>
		private bool CheckParentsOfReferences(RefactoringInfo info)
		{
			if (info == null)
				return false;

			ArrayList references = info.References;
			if ((references == null) || (references.Count == 0))
				return true;

			bool isValueType = IsValueType(info);

			for (int i = 0; i < references.Count; ++i)
			{
				LanguageElement le = references[i] as LanguageElement;
				if (le != null)
				{
					LanguageElement parent = le.Parent;

					if (parent is IndexerExpression)
					{
						LanguageElement node = parent.Parent;
						if (node.ElementType == LanguageElementType.Attribute)
							return false;   //  [local_variable[..]]
					}

					if (isValueType && IsFirstLevelMemberAssignment(le))
						return false;	//  case happens when reference identifier is located in the left side of property/set or assing expression
				}
			}

			return true;
		}

        /// <summary>
        /// True only for an element of an ASP file that is not inside an HtmlScript element. There
        /// the picker is skipped and script code is inserted directly.
        /// </summary>
        private bool NeedToAddScript(LanguageElement node)
        {
            if (node == null || node.FileNode == null)
                return false;
            
            SourceFile sourceFile = node.FileNode;
            return sourceFile != null && sourceFile.IsAspFile && node.GetParent(LanguageElementType.HtmlScript) == null;
        }

        private void InsertAspScriptCode()
        {
            TextDocument activeTextDocument = SolriNex.Documents.ActiveTextDocument;
            LanguageElement node = SolriNex.Source.Active;
            if (node is HtmlElement)
                node = node.Parent;

            TargetPickerOptions options = new TargetPickerOptions();
            TargetPickerLocation location = new TargetPickerLocation(node, options);
            EnvDTE.EditPoint replacementStartPoint = location.DropTargetEditPoint(activeTextDocument);
            // The insertion point is stored before applying, so the refactoring logic can place
            // the script code there.
            SolriNex.Refactoring.StoreInsertionPoint(replacementStartPoint);
            ApplyRefactoring(location, true);
        }

        /// <summary>
        /// Re-resolves the variable when state was lost, and returns silently if there is still no
        /// variable or initialiser. The actual rewrite is done by RefactoringLogic.Apply.
        /// </summary>
        private void Refactor(TargetPickerLocation location, bool isScript)
		{
			if (_Variable == null || _Initialiser == null)
				InitializeVariable();

			if (_Variable == null || _Initialiser == null)
				return;

			Log.SendMsg("Target:{0}", _Variable.Name);

			TextDocument doc = SolriNex.Documents.ActiveTextDocument;

			if (_RefactoringInfo == null || _RefactoringInfo.Target != _Variable)
			{
				RefactoringInfoBuilder infoBuilder = new RefactoringInfoBuilder(doc, _Variable);
				_RefactoringInfo = infoBuilder.BuildRefactoringInfo(true);
			}
			RefactoringLogic logic = new RefactoringLogic();

			logic.Apply(doc, _Variable, location, _RefactoringInfo, isScript);
		}

		private void ApplyRefactoring(TargetPickerLocation location)
		{
			ApplyRefactoring(location, false);
		}

		/// <summary>
		/// Setup order is: lock linked-identifier deletion, begin the source update, suppress VB
		/// pretty listing, open one compound action for undo, then open a linked-identifier group.
		/// The inner finally releases these in reverse order, deactivates the provider and clears
		/// state, even if Refactor throws. Exceptions are logged and not rethrown, and the log
		/// level is restored in every case.
		/// </summary>
		private void ApplyRefactoring(TargetPickerLocation location, bool isScript)
		{
			Log.IncreaseLevel("Replace Temp with Query refactoring");

			try
			{
                SolriNex.LinkedIdentifiers.LockDelete();
                SolriNex.Source.BeginUpdate();
				SolriNex.VSSettings.SuppressVBPrettyListing();
				ICompoundAction ca = SolriNex.TextBuffers.NewMultiFileCompoundAction("Replace Temp with Query", true);

                IMultiLidContainerGroup lid_cont_group = SolriNex.LinkedIdentifiers.OpenMultiLidContainerGroup();

				try
				{
					Refactor(location, isScript);
				}
				finally
				{
					lid_cont_group.Close();
					ca.Close();
					rpReplaceTempWithQuery.Deactivate();

					SolriNex.VSSettings.RestoreVBPrettyListing();
	                SolriNex.Source.EndUpdate();
					SolriNex.LinkedIdentifiers.UnlockDelete();

					CleanUpVariables();
				}
			}
			catch (System.Exception e)
			{
				Log.SendException("Replace Temp with Query refactoring has failed!", e);
			}
			finally
			{
				Log.DecreaseLevel();
			}
		}

		/// <summary>
		/// Returns true at the first out or ref parameter. Null or empty collections give false.
		/// </summary>
		private bool HasOutOrRefParameters(LanguageElementCollection parameters)
		{
			if (parameters == null || parameters.Count == 0)
				return false;

			foreach (Param parameter in parameters)
			{
					if (parameter.IsOutParam || parameter.IsReferenceParam)
						return true;
			}

			return false;
		}

		/// <summary>
		/// Only matters when the query will be a method. A method call cannot be the operand of ++
		/// or --, so a reference like i++ blocks it; properties pass. Null references also pass.
		/// </summary>
		private bool CanReplaceReferences(RefactoringInfo info)
		{
			if (!info.IsMethod)
				return true;

			ArrayList references = info.References;
			if (references == null)
				return true;
			int count = references.Count;

			for (int i = 0; i < count; i++)
			{
                LanguageElement reference = references[i] as LanguageElement;
				if (reference != null && !CanReplaceReferenceByMethod(reference))
					return false;
			}

			return true;
		}

		private bool CanReplaceReferenceByMethod(LanguageElement reference)
		{
			if (reference == null)
				return false;
			if (reference.Parent is UnaryIncrement)
				return false;
			if (reference.Parent is UnaryDecrement)
				return false;

			return true;
		}

		/// <summary>
		/// True if the initialiser is itself an assignment or has an assignment child. For example,
		/// int x = (y = 3) is rejected.
		/// </summary>
		private bool ContainsAssignmentExpressions(RefactoringInfo info)
		{
			if (info == null)
				return false;
			
			LanguageElement le = info.Initializer;

			if (le == null)
				return false;
			if (le.ElementType == LanguageElementType.Assignment || le.ElementType == LanguageElementType.AssignmentExpression)
				return true;

			return (le.FindChildByElementType(LanguageElementType.Assignment) != null)
				|| (le.FindChildByElementType(LanguageElementType.AssignmentExpression) != null);
		}

		/// <summary>
		/// Available only when the variable has no second assignment, or the caret element ends
		/// before it. In int x = a; Use(x); x = b;, the caret on Use(x) qualifies, but not a
		/// position after x = b.
		/// </summary>
		private bool CanBeAnabledFormActive(LanguageElement targetDeclaration, LanguageElement active)
		{
			if (targetDeclaration == null || active == null)
				return false;

			LanguageElement secondAssignment = RefactoringLogic.GetSecondAssignment(targetDeclaration);

			return (secondAssignment == null ||  active.EndsBefore(secondAssignment));
		}
		#region Event handlers
		#region rpReplaceTempWithQuery handlers
		private void rpReplaceTempWithQuery_CheckAvailability(object sender, CheckAvailabilityEventArgs ea)
		{
			// Starts as None; every failed check below returns early, so Available is set only
			// after all checks pass.
			ea.Availability = RefactoringAvailability.None;

			if (ea.TextView == null)
				return;

			LanguageElement sourceNode = ea.CodeActive;

			if (sourceNode == null)
				return;

			// An existing selection must cover exactly the identifier's name; any other selection
			// disables the refactoring.
			TextViewSelection selection = ea.TextView.Selection;
			if (selection.Exists && (selection.LogicalRange != sourceNode.NameRange))
				return;

			LanguageElement targetNode = sourceNode.GetDeclaration(false) as LanguageElement;

			if (targetNode == null)
				return;

			if (!(targetNode is ILocalDeclaration))
				return;

			// Detail nodes, and locals listed among the container's detail nodes, are excluded, as
			// are locals outside any method or property.
			if (targetNode.IsDetailNode)
				return;

			LanguageElement targetContainer = sourceNode.GetParentMethodOrProperty();
			if (targetContainer == null || targetContainer.DetailNodes.Contains(targetNode))
				return;

			Expression initialiser = GetInitialiser(sourceNode);
			if (initialiser == null)
				return;

			if (initialiser is AnonymousMethodExpression)
				return;

			if (!CanBeReplacedWithQuery(initialiser))
				return;
			
			if (!CanBeAnabledFormActive(targetNode, sourceNode))
				return;

			// Analysis with false is used for availability checks; Execute and PreparePreview
			// build it with true.
			RefactoringInfoBuilder infoBuilder = new RefactoringInfoBuilder(ea.TextDocument, targetNode);
			RefactoringInfo info = infoBuilder.BuildRefactoringInfo(false);

			if (!CheckParentsOfReferences(info))
				return;

			if (ContainsAssignmentExpressions(info))
				return;

			// Return types or parameters with pin pointers or anonymous types, and out or ref
			// parameters, all block the refactoring.
			if (ParametersHelper.HasPinPtrPointers(info.ReturnType, info.Parameters))
				return;

			if (SolriNex.Source.ContainsAnonymousType(info.ReturnType))
				return;

			if (SolriNex.Source.ContainsAnonymousType(info.Parameters))
				return;

			if (HasOutOrRefParameters(info.Parameters))
				return;

			if (!CanReplaceReferences(info))
				return;

			ea.Availability = RefactoringAvailability.Available;
		}

		/// <summary>
		/// Activates the provider before any work. If an exception escapes, it deactivates the
		/// provider again and rethrows.
		/// </summary>
		private void rpReplaceTempWithQuery_Execute(object sender, ApplyRefactoringEventArgs ea)
		{
			rpReplaceTempWithQuery.Activate();
			try
			{
				InitializeVariable();

				tpPicker.Options.UseFullBlock = true;

				TextView activeView = SolriNex.TextViews.Active;
				if (activeView == null)
					return;
				TextDocument doc = activeView.TextDocument;
				
				RefactoringInfoBuilder infoBuilder = new RefactoringInfoBuilder(doc, _Variable);
				_RefactoringInfo = infoBuilder.BuildRefactoringInfo(true);

                // In ASP code outside a script block, the code is inserted directly and the picker
                // is never started.
                if (NeedToAddScript(_Variable))
                {
                    InsertAspScriptCode();
                    return;
                }

                // The shortcuts hint must match the kind of member being created, so Accept
                // describes a property or a method accordingly.
                if (_RefactoringInfo.IsProperty)
                {
                    tpPicker.ShortcutsHint = keyHntReplaceTempWithProperty;
                }
                else
                {
                    tpPicker.ShortcutsHint = keyHntReplaceTempWithMethod;
                }
				// Limits the picker to the variable's enclosing method, property or event. The
				// rest of the flow continues in TargetSelected or Canceled.
				tpPicker.Start(activeView, GetParentMethodOrPropertyOrEvent(_Variable), InsertCode.UsePicker);
			}
			catch
			{
				rpReplaceTempWithQuery.Deactivate();
				throw;
			}
		}
		private void tpPicker_TargetSelected(object sender, TargetSelectedEventArgs ea)
		{
			// Uses the picked location; the non-script overload passes isScript as false.
			ApplyRefactoring(ea.Location);
		}

		private void tpPicker_Canceled(object sender, EventArgs e)
		{
			// Mirrors the cleanup in ApplyRefactoring's finally, so a cancelled run leaves no
			// variable or info behind.
			CleanUpVariables();
			rpReplaceTempWithQuery.Deactivate();
		}

		private void rpReplaceTempWithQuery_PreparePreview(object sender, PrepareRefactoringPreviewEventArgs ea)
		{
			// Rebuilds the state from the caret, because preview can run without an Execute first.
			InitializeVariable();

			if (_Variable == null)
				return;
			
			RefactoringInfoBuilder infoBuilder = new RefactoringInfoBuilder(ea.TextDocument, _Variable);
			_RefactoringInfo = infoBuilder.BuildRefactoringInfo(true);

			RefactoringLogic logic = new RefactoringLogic();
			FileChangeCollection changes = logic.GetChanges(_RefactoringInfo, true);

			// With no changes there is nothing to preview, so the paint handler is not hooked.
			if (changes == null)
				return;

			if (!_HandlingEditorForegroundPaint)
			{
				_HandlingEditorForegroundPaint = true;
				EventNexus.EditorPaintForeground += new DevExpress.SolriNex.Core.EditorPaintEventHandler(this.EventNexus_EditorPaintForeground);
			}

			_PreviewHelper = new PreviewHelper();
			_PreviewHelper.PreparePreview(changes);
		}

		private void rpReplaceTempWithQuery_HidePreview(object sender, HideRefactoringPreviewEventArgs ea)
		{
			if (_PreviewHelper != null)
				_PreviewHelper.HidePreview();

			// Unsubscribes only when PreparePreview subscribed, keeping add and remove calls
			// paired.
			if (_HandlingEditorForegroundPaint)
			{
				_HandlingEditorForegroundPaint = false;
				EventNexus.EditorPaintForeground -= new DevExpress.SolriNex.Core.EditorPaintEventHandler(this.EventNexus_EditorPaintForeground);
			}

			_PreviewHelper = null;
		}

		/// <summary>
		/// Draws the prepared preview on each painted text view while a preview is active.
		/// </summary>
		private void EventNexus_EditorPaintForeground(EditorPaintEventArgs ea)
		{
			if (_PreviewHelper == null)
				return;

			_PreviewHelper.Paint(ea.TextView);
		}
		#endregion
		#endregion
		/// <summary>
		/// Accepts a reference or a declaration, since it resolves the declaration first. A
		/// non-short InitializedVariable yields its own expression. Otherwise the first collected
		/// assignment is used, so int x; x = a * b; gives a * b. With no assignments it returns
		/// null.
		/// </summary>
		internal static Expression GetInitialiser(LanguageElement element)
		{
			if (element == null)
				return null;

			LanguageElement local_declaration = element.GetDeclaration(false) as LanguageElement;

            if (local_declaration is InitializedVariable)
            {
                InitializedVariable variable = local_declaration as InitializedVariable;
                if (!variable.IsShortInitialize)
                    return variable.Expression;
            }

			// search assignment
			ArrayList assignmentList = SolriNex.Refactoring.CollectAssignments(local_declaration);
			if (assignmentList.Count > 0)
				return (assignmentList[0] as Assignment).Expression;

			return null;
		}
	}
}
