/*
 * Offers a refactoring that turns a local string variable built up inside a selected block into a
 * StringBuilder. The availability check finds the first string variable declared in the innermost
 * scope around the selection and collects its local references in the method. It accepts the
 * variable only when a reference in the selection starts the string and no reference is passed by
 * reference or assigned in a form the builder's calls cannot express; it keeps the declaration in
 * _Declaration for the preview. Applying edits the document from the end backwards. Uses after the
 * selection get a string re-declared from the builder's ToString, or that call inlined. In the
 * selection, assignments become new-builder, Append, Insert or AppendFormat calls and reads become
 * ToString calls. The original declaration is replaced last by the builder's declaration. Several
 * fields carry state between the helpers, so the helpers rely on the call order the event handlers
 * use.
 */
namespace Refactor_Strings {
	#region Using Directives
	using System;
	using System.Collections;
	using System.Drawing;
	using System.ComponentModel;
	using System.Resources;
	using DevExpress.Refactor.Core;
	using DevExpress.SolriNex.Core;
	using DevExpress.SolriNex.PlugInCore;
	using DevExpress.SolriNex.StructuralParser;
	using DevExpress.SolriNex.UserControls;
	using UI = DevExpress.Refactor.Core.UI;
	#endregion

	public partial class UseStringBuilderPlugIn : StandardPlugIn {
		#region Constants
		/// <summary>
		/// The compound concatenation operators; an assignment using either of them adds to the
		/// string instead of giving it a fresh value.
		/// </summary>
		private const string STR_OperatorPlus = "+=";
		private const string STR_OperatorAmpersand = "&=";
		/// <summary>
		/// The three parts are joined with the active language's type-access operator to spell the
		/// StringBuilder type name in GetBuilderTypeName.
		/// </summary>
		private const string STR_System = "System";
		private const string STR_Text = "Text";
		private const string STR_StringBuilder = "StringBuilder";
		private const string STR_SystemText = "System.Text";
		/// <summary>
		/// Matched both against the declared type text and against the full name the type reference
		/// resolves to.
		/// </summary>
		private const string STR_SystemString = "System.String";
		/// <summary>
		/// The operator characters GetLeftPartWithoutOperator and GetRightPartWithoutOperator cut
		/// off text fragments taken around a reference.
		/// </summary>
		private const char CHAR_Ampersand = '&';
		private const char CHAR_Plus = '+';
		#endregion

		#region Fields
		/// <summary>
		/// The provider whose CheckAvailability, SetUp, PreparePreview, HidePreview, TearDown and
		/// Apply events drive everything here; it is created in InitializeComponent.
		/// </summary>
		private RefactoringProvider rpUseStringBuilder;
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Filled lazily by the ElementBuilder property and cleared by InitializeFields, so the
		/// next check fetches the builder of the language active at that time.
		/// </summary>
		private ElementBuilder _ElementBuilder;
		/// <summary>
		/// Running count filled by IsValidExpressionReferenceCount; IsValidAssignmentExpression
		/// zeroes it before each count and IsValidReferencesCount reads it.
		/// </summary>
		private int _ReferencesCount;
		/// <summary>
		/// Set as a side effect of IsReferenceInsideSelection whenever a reference falls outside
		/// the selection, and cleared only by InitializeFields; CreateCodePreviewWindows reads it
		/// to decide on a second preview window.
		/// </summary>
		private bool _AreReferencesOutSideSelection;
		/// <summary>
		/// True while EventNexus_EditorPaintForeground is subscribed, so PreparePreview subscribes
		/// once and HidePreview unsubscribes once.
		/// </summary>
		private bool _HandlingEditorForegroundPaint;
		/// <summary>
		/// How many nodes of an assignment's right side carry the variable's name;
		/// GetReferencesCount fills it and IsComplexAssignmentsExpression and GetComplexMethodCall
		/// choose the rewrite from it.
		/// </summary>
		private int _ExpressionReferencesCount;
		/// <summary>
		/// True while the assignment being rewritten uses += or &amp;=; set per assignment in
		/// ReplaceAssignmentWithBuilderAppropriateCall and cleared in SetUp.
		/// </summary>
		private bool _IsComplexOperator;
		/// <summary>
		/// While set, IsExpressionInitialization answers false and ShouldUseAppendExpression
		/// answers true; InitializeFields clears it.
		/// </summary>
		private bool _EmptyInitializationAndFirstReference;
		/// <summary>
		/// Ranges of the references in the selection, painted with brush strokes during the
		/// preview.
		/// </summary>
		private ArrayList _UseCodeRanges;
		/// <summary>
		/// Ranges painted struck through during the preview; GetPreviewRanges puts the old
		/// declaration here.
		/// </summary>
		private ArrayList _RemoveCodeRanges;
		/// <summary>
		/// Points where the preview paints an insert symbol, that is where a string declaration
		/// will be added after the selection.
		/// </summary>
		private ArrayList _InsertCodePoints;
		/// <summary>
		/// Declaration found by the last successful availability check; the preview builds its
		/// ranges from it and ReplaceReferencesInsideExpression looks up its references while
		/// applying.
		/// </summary>
		private Variable _Declaration;
		/// <summary>
		/// Preview windows currently shown; HideCodePreviewWindows hides them and drops the list.
		/// </summary>
		private ArrayList _CodePreviews;
		#endregion

		#region InitializePlugIn
		public override void InitializePlugIn() {
			base.InitializePlugIn();
		}
		#endregion
		#region FinalizePlugIn
		public override void FinalizePlugIn() {
			base.FinalizePlugIn();
		}
		#endregion

		/// <summary>
		/// InitializeComponent must run first, because it creates rpUseStringBuilder, which
		/// LoadUserInterfaceText writes to.
		/// </summary>
		public UseStringBuilderPlugIn() {
			//
			// Required for Designer support
			//
			InitializeComponent();
			LoadUserInterfaceText();
		}
		#region LoadUserInterfaceText
		/// <summary>
		/// Replaces the hint, description and display name set in the designer with the texts from
		/// the UI resources; the display name and hint get the same text.
		/// </summary>
		public void LoadUserInterfaceText() {
			//
			// The user interface is initialized here.
			//
			rpUseStringBuilder.ActionHintText = UI.UseStringBuilder.Name;
			rpUseStringBuilder.Description = UI.UseStringBuilder.Description;
			rpUseStringBuilder.DisplayName = UI.UseStringBuilder.Name;
		}
		#endregion

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			this.rpUseStringBuilder = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
			((System.ComponentModel.ISupportInitialize)(this.rpUseStringBuilder)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			// 
			// rpUseStringBuilder
			// 
			this.rpUseStringBuilder.ActionHintText = "$Use StringBuilder";
			this.rpUseStringBuilder.AutoActivate = true;
			this.rpUseStringBuilder.AutoUndo = true;
			this.rpUseStringBuilder.Description = "$Declares a new StringBuilder.";
			this.rpUseStringBuilder.ProviderName = "Use StringBuilder";
			this.rpUseStringBuilder.Register = true;
			this.rpUseStringBuilder.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpUseStringBuilder_CheckAvailability);
			this.rpUseStringBuilder.SetUp += new DevExpress.Refactor.Core.SetUpRefactoringEventHandler(this.rpUseStringBuilder_SetUp);
			this.rpUseStringBuilder.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpUseStringBuilder_PreparePreview);
			this.rpUseStringBuilder.HidePreview += new DevExpress.Refactor.Core.HideRefactoringPreviewEventHandler(this.rpUseStringBuilder_HidePreview);
			this.rpUseStringBuilder.TearDown += new DevExpress.Refactor.Core.TearDownRefactoringEventHandler(this.rpUseStringBuilder_TearDown);
			this.rpUseStringBuilder.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpUseStringBuilder_Apply);
			((System.ComponentModel.ISupportInitialize)(this.rpUseStringBuilder)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
		}
		#endregion
		#region Helper methods
		/// <summary>
		/// Walks only the detail nodes, recursively, and adds one to _ReferencesCount for each node
		/// whose name equals the reference's name; the caller zeroes the counter first. For s + "a"
		/// + s, read as (s + "a") + s, the outer right operand and the inner left operand each add
		/// one, giving 2.
		/// </summary>
		private void IsValidExpressionReferenceCount(LanguageElement expression, LanguageElement reference) {
			if (expression == null || reference == null)
				return;

			for (int i = 0; i < expression.DetailNodeCount; i++) {
				LanguageElement lExpression = expression.DetailNodes[i] as LanguageElement;
				if (lExpression != null) {
					if (lExpression.Name == reference.Name)
						_ReferencesCount++;
					IsValidExpressionReferenceCount(lExpression, reference);
				}
			}
		}
		/// <summary>
		/// A compound assignment may not mention the variable on its right side at all, while a
		/// plain one may mention it once. For example, s = s + x (count 1) passes, s = s + s (count
		/// 2) fails, and s += s (count 1) fails.
		/// </summary>
		private bool IsValidReferencesCount(Assignment assignment) {
			if (assignment == null)
				return false;

			if (IsConcatenationOperator(assignment)) {
				if (_ReferencesCount > 0)
					return false;
			}
			else {
				if (_ReferencesCount > 1)
					return false;
			}

			return true;
		}
		/// <summary>
		/// An assignment whose target is some other element is accepted at once. When the variable
		/// itself is the target, the right side must exist and must pass the count rule in
		/// IsValidReferencesCount.
		/// </summary>
		private bool IsValidAssignmentExpression(Assignment assignment, LanguageElement reference) {
			if (assignment == null || reference == null)
				return false;

			//If left side is not reference then it is valid reference.
			Expression lLeftSide = assignment.LeftSide;
			if (lLeftSide == null)
				return false;
			if (lLeftSide.Name != reference.Name)
				return true;

			//If the right side of assignment is empty then it is invalid reference
			Expression lExpression = assignment.Expression;
			if (lExpression == null)
				return false;

			//Check that reference has no more then 1 same references in expression.
			_ReferencesCount = 0;
			IsValidExpressionReferenceCount(lExpression, reference);
			if (!IsValidReferencesCount(assignment))
				return false;

			return true;
		}
		/// <summary>
		/// Refuses a reference whose parent is a foreach whose first detail has the same name as
		/// the reference; any other reference passes.
		/// </summary>
		private bool IsValidReference(LanguageElement reference) {
			if (reference == null)
				return false;

			//Check that no references for current declaration are inside ForEach constructions
			LanguageElement lParent = reference.Parent;
			bool lIsForEach = lParent is ForEach;

			if (lIsForEach) {
				LanguageElement lFirstDetail = lParent.FirstDetail;
				if (lFirstDetail != null) {
					if (lFirstDetail.Name == reference.Name)
						return false;
				}
			}

			return true;
		}
		/// <summary>
		/// Any reference outside the selection sets _AreReferencesOutSideSelection, so calling this
		/// for every reference also tells the preview later that uses exist outside.
		/// </summary>
		private bool IsReferenceInsideSelection(LanguageElement reference, TextViewSelection selection) {
			if (reference == null || selection == null)
				return false;

			if (selection.Range.Contains(reference.Range))
				return true;
			else {
				_AreReferencesOutSideSelection = true;
				return false;
			}
		}
		/// <summary>
		/// Every reference must pass IsValidReference, and at least one must start the string. A
		/// reference starts the string when it is an initializing assignment target, or when it is
		/// any assignment target while the declaration is initialized empty. For string s = "";
		/// with s += "a" in the selection, the += counts. For string s; with only s += "a", nothing
		/// counts and the check fails.
		/// </summary>
		private bool AreValidReferences(Variable declaration, ArrayList references) {
			if (declaration == null || references == null)
				return false;

			bool lShouldCheckForAssignment = false;
			bool lIsEmptyExpressionInitialization = IsEmptyExpressionInitialization(declaration);
			int lCorrectAssignmentCount = 0;
			for (int i = 0; i < references.Count; i++) {
				LanguageElement lReference = references[i] as LanguageElement;
				if (lReference != null) {
					if (!IsValidReference(lReference))
						return false;

					// The out flag is set even when this returns false, so the else branch can
					// still see that the reference is an assignment target.
					if (IsAssignmentInitialization(lReference, out lShouldCheckForAssignment))
						lCorrectAssignmentCount++;
					else if (lShouldCheckForAssignment) {
						if (lIsEmptyExpressionInitialization)
							lCorrectAssignmentCount++;
					}
				}
			}

			if (lCorrectAssignmentCount < 1)
				return false;

			return true;
		}
		/// <summary>
		/// True when the reference is the target of an assignment that starts the string anew
		/// ("x = value" with no x in the value); checkForAssignment tells whether it is an
		/// assignment's target at all.
		/// </summary>
		private bool IsAssignmentInitialization(LanguageElement reference, out bool checkForAssignment) {
			// Requires the reference to be the target itself, not just somewhere inside the
			// assignment.
			Assignment lAssignment = reference.Parent as Assignment;
			checkForAssignment = lAssignment != null && lAssignment.LeftSide == reference;
			return checkForAssignment && IsExpressionInitialization(lAssignment, reference.Name);
		}
		/// <summary>
		/// A use that a builder cannot stand for: the variable passed by reference (ref, out, a
		/// ByRef parameter), or assigned in a way the builder's calls cannot express.
		/// </summary>
		private bool IsReferencedReference(LanguageElement reference) {
			LanguageElement lParent = reference.Parent;
			if (lParent is ArgumentDirectionExpression)
				return true;
			if (lParent is IHasArguments && IsByRefArgument(reference, lParent))
				return true;
			Assignment lAssignment = lParent as Assignment;
			// Reuses the count rule of IsValidAssignmentExpression, so a single assignment such as
			// s = s + s anywhere in the method makes the whole refactoring unavailable.
			return lAssignment != null && lAssignment.LeftSide == reference && !IsValidAssignmentExpression(lAssignment, reference);
		}
		/// <summary>
		/// Narrows the list to the references inside the selection; if none are left, the check
		/// fails before AreValidReferences runs.
		/// </summary>
		private bool AreValidReferencesInSelection(Variable declaration, ArrayList references, TextViewSelection selection) {
			if (declaration == null || references == null || selection == null)
				return false;

			ArrayList lReferencesInSelection = GetReferencesInsideSelection(references, selection);
			if (lReferencesInSelection == null || lReferencesInSelection.Count == 0)
				return false;

			return AreValidReferences(declaration, lReferencesInSelection);
		}
		/// <summary>
		/// Gives an empty collection for elements that hold no arguments, so IsByRefArgument can
		/// test its count without a null check.
		/// </summary>
		private ExpressionCollection GetMethodCallArguments(LanguageElement methodCall) {
			if (methodCall is IHasArguments)
				return ((IHasArguments)methodCall).Arguments;

			return new ExpressionCollection();
		}
		/// <summary>
		/// Only Basic needs this test, because ByRef is declared on the parameter and not marked at
		/// the call site. Arguments are matched to parameters by position, so the test only runs
		/// when both counts are equal. A call passing two arguments to a three-parameter method
		/// answers false.
		/// </summary>
		private bool IsByRefArgument(LanguageElement reference, LanguageElement parentMethodCall) {
			if (reference == null || parentMethodCall == null)
				return false;

			//Check that reference is not used as a by-ref parameter
			if (!SolriNex.Language.IsBasic)
				return false;

			IElement lDeclaration = SolriNex.Source.GetDeclaration(parentMethodCall);

			Method lMethod = null;
			if (lDeclaration != null)
				lMethod = lDeclaration.ToLanguageElement() as Method;

			if (lMethod == null)
				return false;

			LanguageElementCollection lParameters = lMethod.Parameters;
			ExpressionCollection lArguments = GetMethodCallArguments(parentMethodCall);

			if (lArguments == null || lArguments.Count == 0 || lParameters == null || lParameters.Count == 0 || lArguments.Count != lParameters.Count)
				return false;

			int lReferencePosition = lArguments.IndexOf(reference);
			if (lReferencePosition == -1)
				return false;

			Param lParameter = lParameters[lReferencePosition] as Param;
			if (lParameter == null)
				return false;

			return lParameter.IsReferenceParam;
		}
		/// <summary>
		/// Counts the references inside the selection. Any reference, inside or outside, that is
		/// passed by reference or assigned in an unsupported way refuses the refactoring at once.
		/// With at least one reference inside, the decision passes to
		/// AreValidReferencesInSelection.
		/// </summary>
		private bool AreValidReferencesExist(Variable declaration, ArrayList references, TextViewSelection selection) {
			if (declaration == null || references == null || selection == null)
				return false;

			int lCount = 0;
			for (int i = 0; i < references.Count; i++) {
				LanguageElement lReference = references[i] as LanguageElement;
				if (lReference != null) {
					if (IsReferenceInsideSelection(lReference, selection))
						lCount++;
					if (IsReferencedReference(lReference))
						return false;
				}
			}

			if (lCount > 0)
				return AreValidReferencesInSelection(declaration, references, selection);

			return false;
		}
		/// <summary>
		/// Runs the position checks on all local references before the per-reference checks in
		/// AreValidReferencesExist.
		/// </summary>
		private bool AreValidReferencesExistInSelection(Variable declaration, TextViewSelection selection) {
			if (declaration == null || selection == null)
				return false;

			ArrayList lAllReferences = GetAllReferences(declaration);
			if (lAllReferences == null || lAllReferences.Count == 0)
				return false;

			ArrayList lReferencesInSelection = GetReferencesInsideSelection(lAllReferences, selection);
			ArrayList lReferencesOutSideSelection = GetReferencesOutsideSelection(lAllReferences, selection);

			// A use of the string between the declaration and the selection would no longer
			// compile once the declaration becomes a builder.
			for (int i = 0; i < lAllReferences.Count; i++) {
				LanguageElement lEarlierReference = lAllReferences[i] as LanguageElement;
				// A reference that starts after the declaration ends but before the selection
				// starts blocks the refactoring.
				if (lEarlierReference != null && lEarlierReference.Range.Start < selection.Range.Start && lEarlierReference.Range.Start > declaration.Range.End)
					return false;
			}

			//If references outside selection contain reference that is above the declaration then refactoring is not allowed.
			if (lReferencesInSelection != null && lReferencesOutSideSelection != null) {
				// The element NearestElementDetection picks from the later references is compared
				// with each reference in the selection; if it starts before any of them, the
				// refactoring is refused.
				LanguageElement lOutsideReference = NearestElementDetection.GetTargetElement(declaration, lReferencesOutSideSelection);
				if (lOutsideReference != null) {
					for (int i = 0; i < lReferencesInSelection.Count; i++) {
						LanguageElement lReference = lReferencesInSelection[i] as LanguageElement;
						if (lOutsideReference.StartsBefore(lReference))
							return false;
					}
				}
			}

			return AreValidReferencesExist(declaration, lAllReferences, selection);
		}
		/// <summary>
		/// Menu and hint read, for a variable named text, "Use StringBuilder: text".
		/// </summary>
		private void SetupDisplayName(CheckAvailabilityEventArgs ea, Variable declaration) {
			if (ea == null || declaration == null)
				return;

			string lMenuItem = string.Format("Use StringBuilder: {0}", declaration.Name);

			ea.MenuCaption = lMenuItem;
			ea.HintCaption = lMenuItem;
		}
		/// <summary>
		/// The selection's logical range must lie within the logical range of the enclosing method
		/// or accessor; an element outside any such member fails.
		/// </summary>
		private bool IsValidSelection(LanguageElement active, TextViewSelection selection) {
			if (active == null || selection == null)
				return false;

			//Check that selection is inside method body.
			LanguageElement lMethod = active.GetParentMethodOrAccessor();
			if (lMethod == null)
				return false;

			SourceRange lMethodRange = lMethod.Range.LogicalRange;
			SourceRange lSelectedRange = selection.LogicalRange;

			if (lSelectedRange.Start < lMethodRange.Start || lSelectedRange.End > lMethodRange.End)
				return false;

			return true;
		}
		/// <summary>
		/// Checks in order: native C++ projects, a view with an existing selection, a selection
		/// inside a member, a string declaration in scope, then the references. Only a full success
		/// stores _Declaration and sets the captions.
		/// </summary>
		private RefactoringAvailability GetAvailability(CheckAvailabilityEventArgs ea) {
			//If the language is managed C++, check to see if the project is managed
			if (SolriNex.Language.IsCPlusPlus) {
				ProjectElement lActiveProject = SolriNex.Source.ActiveProject;

				//Only managed projects are supported
				if (lActiveProject != null && lActiveProject.HasNativeCompileOptions)
					return RefactoringAvailability.None;
			}
			TextView lView = ea.TextView;
			if (lView == null)
				return RefactoringAvailability.None;

			TextViewSelection lSelection = lView.Selection;
			if (!lSelection.Exists)
				return RefactoringAvailability.None;

			if (!IsValidSelection(ea.Element, lSelection))
				return RefactoringAvailability.None;

			Variable lDeclaration = GetStringDeclaration(ea.Element, lSelection);
			if (lDeclaration == null) {
				return RefactoringAvailability.None;
			}

			if (AreValidReferencesExistInSelection(lDeclaration, lSelection)) {
				_Declaration = lDeclaration;
				SetupDisplayName(ea, lDeclaration);
				return RefactoringAvailability.Available;
			}

			return RefactoringAvailability.None;
		}
		/// <summary>
		/// Moves the expression to its left operand when that operand is itself binary and returns
		/// true; at the leftmost binary it returns false and leaves the expression unchanged. An
		/// operator node needs more than one detail node to count.
		/// </summary>
		private bool IsNodeExpressionBinaryExpression(ref Expression expression) {
			if (expression == null)
				return false;

			Expression lWorkingExpression = expression as BinaryOperatorExpression;
			if (lWorkingExpression == null)
				return false;

			if (lWorkingExpression.DetailNodeCount <= 1)
				return false;

			Expression lLeftSide = ((BinaryOperatorExpression)lWorkingExpression).LeftSide;
			Expression lRightSide = ((BinaryOperatorExpression)lWorkingExpression).RightSide;

			if (lLeftSide is BinaryOperatorExpression) {
				expression = lLeftSide;
				return true;
			}

			return false;
		}
		/// <summary>
		/// Climbs from the parent of the statement holding the active element until an element
		/// starts before and ends after the selection, and returns it. When the climb reaches a
		/// method, accessor, event or source file first, that container is returned; when the chain
		/// runs out, the result is null.
		/// </summary>
		private LanguageElement GetActiveScope(LanguageElement active, TextViewSelection selection) {
			if (active == null || selection == null)
				return null;

			SourceRange lSelectedRange = selection.LogicalRange;
			LanguageElement lScopeParent = active.GetParentingStatementParent();

			do {
				SourceRange lScopeParentRange = lScopeParent.Range;
				if (lScopeParentRange.Start < lSelectedRange.Start && lScopeParentRange.End > lSelectedRange.End)
					return lScopeParent;

				lScopeParent = lScopeParent.Parent;
				if (lScopeParent == null)
					return null;
			} while (!(lScopeParent is Method || lScopeParent is PropertyAccessor || lScopeParent is Event || lScopeParent is SourceFile));

			return lScopeParent;
		}
		/// <summary>
		/// Reads the right side of either a statement assignment or an assignment expression;
		/// GetAssignmentLeftSide and GetAssignmentOperator read the other parts the same way, and
		/// all three give null for anything else.
		/// </summary>
		private Expression GetAssignmentExpression(LanguageElement element) {
			if (element == null)
				return null;

			Assignment lAssignment = element as Assignment;
			if (lAssignment != null)
				return lAssignment.Expression;

			AssignmentExpression lAssignmentExpression = element as AssignmentExpression;
			if (lAssignmentExpression != null)
				return lAssignmentExpression.RightSide;

			return null;
		}
		private Expression GetAssignmentLeftSide(LanguageElement element) {
			if (element == null)
				return null;

			Assignment lAssignment = element as Assignment;
			if (lAssignment != null)
				return lAssignment.LeftSide;

			AssignmentExpression lAssignmentExpression = element as AssignmentExpression;
			if (lAssignmentExpression != null)
				return lAssignmentExpression.LeftSide;

			return null;
		}
		/// <summary>
		/// The operator text is what IsConcatenationOperator compares with += and &amp;=.
		/// </summary>
		private string GetAssignmentOperator(LanguageElement element) {
			if (element == null)
				return null;

			Assignment lAssignment = element as Assignment;
			if (lAssignment != null)
				return lAssignment.Operator.Text;

			AssignmentExpression lAssignmentExpression = element as AssignmentExpression;
			if (lAssignmentExpression != null)
				return lAssignmentExpression.OperatorText;

			return null;
		}
		/// <summary>
		/// Scans only the scope's direct nodes in order and returns the first variable that
		/// qualifies, so of two string declarations in the same block the earlier one is offered.
		/// </summary>
		private Variable GetStringDeclarationInScope(LanguageElement scope, SourceRange selectionRange) {
			if (scope == null || selectionRange == SourceRange.Empty)
				return null;

			for (int i = 0; i < scope.NodeCount; i++) {
				Variable lVariableDeclaration = scope.Nodes[i] as Variable;
				if (lVariableDeclaration != null)
					if (IsValidStringDeclaration(lVariableDeclaration, selectionRange))
						return lVariableDeclaration;
			}

			return null;
		}
		/// <summary>
		/// A string variable (not a constant) declared before the selection ends.
		/// </summary>
		private bool IsValidStringDeclaration(Variable declaration, SourceRange selectionRange) {
			// A declaration starting at or after the selection's end is refused; one starting
			// inside the selection is still accepted.
			if (declaration is Const || declaration.Range.Start >= selectionRange.End)
				return false;
			string lType = declaration.MemberType;
			// The three common spellings are accepted without resolving; any other type text is
			// resolved through the source tree and compared by full name.
			if (lType == "string" || lType == "String" || lType == STR_SystemString)
				return true;
			IElement lTypeDeclaration = declaration.MemberTypeReference == null ? null : declaration.MemberTypeReference.Resolve(ParserServices.SourceTreeResolver);
			return lTypeDeclaration != null && lTypeDeclaration.FullName == STR_SystemString;
		}
		private Variable GetStringDeclaration(LanguageElement active, TextViewSelection selection) {
			if (active == null || selection == null)
				return null;

			LanguageElement lActiveScope = GetActiveScope(active, selection);
			if (lActiveScope == null)
				return null;

			SourceRange lSelectedCodeRange = selection.LogicalRange;

			return GetStringDeclarationInScope(lActiveScope, lSelectedCodeRange);
		}
		/// <summary>
		/// Only references within the enclosing method or accessor are looked up; a declaration
		/// outside any such member gives an empty list.
		/// </summary>
		private ArrayList GetAllReferences(LanguageElement declaration) {
			if (declaration == null)
				return new ArrayList();

			LanguageElement lParentMethod = declaration.GetParentMethodOrAccessor();
			if (lParentMethod == null)
				return new ArrayList();

			return SolriNex.Refactoring.FindAllLocalReferences(lParentMethod, declaration);
		}
		/// <summary>
		/// A reference counts as inside only when its whole range lies within the selection range.
		/// </summary>
		private ArrayList GetReferencesInsideSelection(ArrayList references, TextViewSelection selection) {
			ArrayList lReferences = new ArrayList();

			if (references == null || selection == null)
				return lReferences;

			for (int i = 0; i < references.Count; i++) {
				LanguageElement lReference = references[i] as LanguageElement;
				if (lReference != null) {
					if (selection.Range.Contains(lReference.Range))
						lReferences.Add(lReference);
				}
			}

			return lReferences;
		}
		/// <summary>
		/// Keeps only references that start after the selection's end; references before the
		/// selection are left out of this list.
		/// </summary>
		private ArrayList GetReferencesOutsideSelection(ArrayList references, TextViewSelection selection) {
			ArrayList lReferences = new ArrayList();

			if (references == null || selection == null)
				return lReferences;

			for (int i = 0; i < references.Count; i++) {
				LanguageElement lReference = references[i] as LanguageElement;
				if (lReference != null) {
					if (!selection.Range.Contains(lReference.Range))
						if (lReference.Range.Start > selection.Range.End)
							lReferences.Add(lReference);
				}
			}

			return lReferences;
		}
		/// <summary>
		/// Descends through left operands while they are binary and returns the last binary
		/// reached. For a + b + c, read as (a + b) + c, the result is a + b. A non-binary input
		/// comes back unchanged.
		/// </summary>
		private Expression GetLowestBinaryExpression(Expression expression) {
			if (expression == null)
				return null;

			Expression lFirstBinaryExpression = expression;
			Expression lWorkingExpression = expression;

			while (lWorkingExpression is BinaryOperatorExpression) {
				lFirstBinaryExpression = lWorkingExpression;
				if (!IsNodeExpressionBinaryExpression(ref lWorkingExpression))
					break;
			}

			return lFirstBinaryExpression;
		}
		/// <summary>
		/// Starting from the lowest binary, checks its left operand and then its right operand by
		/// name, then moves to the parent binary and repeats. For a + s + b, the lowest binary a +
		/// s yields s at once.
		/// </summary>
		private LanguageElement GetReferenceFromLowestExpression(LanguageElement expression, string referenceName) {
			if (expression == null || referenceName == null)
				return null;

			do {
				if (expression.DetailNodeCount > 1) {
					Expression lLeftSide = ((BinaryOperatorExpression)expression).LeftSide;
					Expression lRightSide = ((BinaryOperatorExpression)expression).RightSide;

					if (lLeftSide.Name == referenceName)
						return lLeftSide;

					if (lRightSide.Name == referenceName)
						return lRightSide;

					expression = expression.Parent as BinaryOperatorExpression;
				}
			} while (expression != null && expression is BinaryOperatorExpression);

			return null;
		}
		/// <summary>
		/// Finds the occurrence met first when going outward from the innermost left binary, so in
		/// s + x + s the left s is returned.
		/// </summary>
		private LanguageElement GetReferenceFromExpression(Expression expression, string referenceName) {
			if (expression == null || referenceName == null)
				return null;

			LanguageElement lLowestExpression = GetLowestBinaryExpression(expression);
			if (lLowestExpression == null)
				return null;

			return GetReferenceFromLowestExpression(lLowestExpression, referenceName);
		}
		/// <summary>
		/// The new string declaration goes at the start of the element NearestElementDetection
		/// picks from the later references. When that pick is null, it goes at the selection's
		/// logical end and must be preceded by a line break. An empty point means there is nothing
		/// to insert.
		/// </summary>
		private SourcePoint GetNewDeclarationPoint(TextViewSelection selection, LanguageElement declaration, ArrayList outsideReferences, out bool needCarriageReturn) {
			needCarriageReturn = false;

			if (selection == null || declaration == null || outsideReferences == null || outsideReferences.Count < 1)
				return SourcePoint.Empty;

			LanguageElement lOutsideReference = NearestElementDetection.GetTargetElement(declaration, outsideReferences);
			if (lOutsideReference == null) {
				needCarriageReturn = true;
				return selection.LogicalRange.End;
			}

			return lOutsideReference.Range.Start;
		}
		/// <summary>
		/// Builds a declaration such as string s = sb.ToString(), using the old type and name, in
		/// the active language. When it is placed at the selection end, it gets a leading line
		/// break and loses its trailing terminator.
		/// </summary>
		private string GetNewDeclaration(Variable declaration, string builderName, bool needCarriageReturn) {
			if (declaration == null || builderName == null)
				return string.Empty;

			MethodCallExpression lToStringMethodCall = ElementBuilder.BuildMethodCallExpression(builderName + string.Format("{0}ToString", SolriNex.Language.PointerAccessOperator));
			InitializedVariable lNewDeclaration = ElementBuilder.BuildInitializedVariable(declaration.MemberType, declaration.Name, lToStringMethodCall);
			string lNewDeclarationText = SolriNex.Language.GenerateElement(lNewDeclaration);

			if (needCarriageReturn)
				return "\r\n" + SolriNex.StrUtil.RemoveLastLineTerminator(lNewDeclarationText);
			else
				return lNewDeclarationText;
		}
		/// <summary>
		/// Cuts the text at the last + or &amp; and trims the end, so "a + " becomes "a"; text
		/// without either character is returned whole.
		/// </summary>
		private string GetLeftPartWithoutOperator(string leftText) {
			if (leftText == null)
				return string.Empty;
			char[] lOperators = new char[] { CHAR_Plus, CHAR_Ampersand };
			int lOperatorPosition = leftText.LastIndexOfAny(lOperators);
			if (lOperatorPosition == -1)
				return leftText;
			return leftText.Substring(0, lOperatorPosition).TrimEnd();
		}
		/// <summary>
		/// Cuts the text after the first + or &amp; and trims the start, so " + b" becomes "b".
		/// </summary>
		private string GetRightPartWithoutOperator(string rightText) {
			if (rightText == null)
				return string.Empty;
			char[] lOperators = new char[] { CHAR_Plus, CHAR_Ampersand };
			int lOperatorPosition = rightText.IndexOfAny(lOperators);
			if (lOperatorPosition == -1)
				return rightText;
			return rightText.Substring(lOperatorPosition + 1).TrimStart();
		}
		/// <summary>
		/// An empty range or empty text gives an empty string, which later becomes an empty Insert
		/// argument.
		/// </summary>
		private string GetExpressionLeftPartFromRange(TextDocument document, SourceRange partRange) {
			if (document == null || partRange == SourceRange.Empty)
				return string.Empty;

			string lLeftPart = document.GetText(partRange);
			if (lLeftPart == null || lLeftPart == string.Empty)
				return string.Empty;

			return GetLeftPartWithoutOperator(lLeftPart);
		}
		/// <summary>
		/// The left part runs from the expression's start to the reference's start, for example "a
		/// + " in a + s + b.
		/// </summary>
		private string GetExpressionLeftPart(TextDocument document, Expression expression, LanguageElement reference, string referenceName) {
			if (document == null || expression == null || reference == null || referenceName == null)
				return string.Empty;

			SourceRange lLeftPartRange = new SourceRange(expression.Range.Start, reference.Range.Start);

			return GetExpressionLeftPartFromRange(document, lLeftPartRange);
		}
		private string GetExpressionRightPartFromRange(TextDocument document, SourceRange partRange) {
			if (document == null || partRange == SourceRange.Empty)
				return string.Empty;

			string lRightPart = document.GetText(partRange);

			if (lRightPart == null || lRightPart == string.Empty)
				return string.Empty;

			return GetRightPartWithoutOperator(lRightPart);
		}
		/// <summary>
		/// The right part runs from the reference's end to the expression's end, for example " + b"
		/// in a + s + b.
		/// </summary>
		private string GetExpressionRightPart(TextDocument document, Expression expression, LanguageElement reference, string referenceName) {
			if (document == null || expression == null || reference == null || referenceName == null)
				return string.Empty;

			SourceRange lRightPartRange = new SourceRange(reference.Range.End, expression.Range.End);

			return GetExpressionRightPartFromRange(document, lRightPartRange);
		}
		/// <summary>
		/// isDetailNode selects an expression-form call for use inside a larger expression and a
		/// statement-form call otherwise. An argument that has a source range is replaced by a
		/// snippet of its document text, so the call carries the source text as written.
		/// </summary>
		private LanguageElement GetAppendMethodCall(Expression expression, string builderName, bool isDetailNode) {
			LanguageElement lMethodCall = null;
			if (expression == null || builderName == null)
				return lMethodCall;

			if (isDetailNode) {
				lMethodCall = ElementBuilder.BuildMethodCallExpression(builderName + string.Format("{0}Append", SolriNex.Language.PointerAccessOperator));
			}
			else {
				lMethodCall = ElementBuilder.BuildMethodCall(builderName + string.Format("{0}Append", SolriNex.Language.PointerAccessOperator));
			}

			if (!expression.Range.IsEmpty)
				expression = ConvertToSnippetExpression(SolriNex.Documents.ActiveTextDocument, expression);
			((IHasArguments)lMethodCall).Arguments.Add(expression);

			return lMethodCall;
		}
		/// <summary>
		/// Copies each argument of the Format call as its document text, except that an argument
		/// named like the variable becomes the builder's ToString call. String.Format("{0}-{1}", s,
		/// x) gives the arguments "{0}-{1}", sb.ToString() and x.
		/// </summary>
		private void GetAppendFormatMethodCallArguments(TextDocument document, string referenceName, string builderName, MethodCall methodCall, MethodCallExpression expression) {
			if (document == null || referenceName == null || builderName == null || methodCall == null || expression == null)
				return;

			for (int i = 0; i < expression.Arguments.Count; i++) {
				Expression lMethodCallArgument = expression.Arguments[i];
				if (lMethodCallArgument != null) {
					if (lMethodCallArgument.Name == referenceName) {
						string lBuilderToString = GetBuilderToStringCall(builderName);
						methodCall.Arguments.Add(new SnippetExpression(lBuilderToString));
					}
					else {
						methodCall.Arguments.Add(new SnippetExpression(document.GetText(lMethodCallArgument.Range)));
					}
				}
			}
		}
		/// <summary>
		/// The Format call is either the expression itself or the right operand of a binary. When
		/// neither is a method call, the AppendFormat call is returned without arguments.
		/// </summary>
		private MethodCall GetAppendFormatMethodCall(TextDocument document, Expression expression, string referenceName, string builderName) {
			MethodCall lMethodCall = null;

			if (document == null || expression == null || referenceName == null || builderName == null)
				return lMethodCall;

			lMethodCall = ElementBuilder.BuildMethodCall(builderName + string.Format("{0}AppendFormat", SolriNex.Language.PointerAccessOperator));

			MethodCallExpression lActiveExpression = null;
			if (expression is MethodCallExpression)
				lActiveExpression = (MethodCallExpression)expression;
			else if (expression is BinaryOperatorExpression)
				lActiveExpression = ((BinaryOperatorExpression)expression).RightSide as MethodCallExpression;

			if (lActiveExpression == null)
				return lMethodCall;

			GetAppendFormatMethodCallArguments(document, referenceName, builderName, lMethodCall, lActiveExpression);

			return lMethodCall;
		}
		/// <summary>
		/// Insert at index 0 puts the text in front of what the builder holds; s = x + s becomes
		/// sb.Insert(0, x).
		/// </summary>
		private LanguageElement GetInsertMethodCall(Expression expression, string builderName, bool isDetailNode) {
			LanguageElement lMethodCall = null;
			if (expression == null || builderName == null)
				return lMethodCall;

			if (isDetailNode) {
				lMethodCall = ElementBuilder.BuildMethodCallExpression(builderName + string.Format("{0}Insert", SolriNex.Language.PointerAccessOperator));
				((IHasArguments)lMethodCall).Arguments.Add(new PrimitiveExpression("0"));
				((IHasArguments)lMethodCall).Arguments.Add(expression);
			}
			else {
				lMethodCall = ElementBuilder.BuildMethodCall(builderName + string.Format("{0}Insert", SolriNex.Language.PointerAccessOperator));
				((IHasArguments)lMethodCall).Arguments.Add(new PrimitiveExpression("0"));
				((IHasArguments)lMethodCall).Arguments.Add(expression);
			}

			return lMethodCall;
		}
		/// <summary>
		/// Deletes the reference and inserts the ToString text at its start. For the last index,
		/// handled first, the end of the inserted text is kept and bound to the code, so later
		/// edits earlier in the text move it along.
		/// </summary>
		private void ReplaceReferenceInsideExpression(TextDocument document, ArrayList references, string builderToString, ref SourcePoint lLastReferencePoint, int i, LanguageElement lReference) {
			SourceRange lReferenceRange = lReference.Range;
			document.DeleteText(lReferenceRange);
			SourceRange lInsertedTextRange = document.InsertText(lReferenceRange.Start, builderToString);
			if (i == references.Count - 1) {
				lLastReferencePoint = lInsertedTextRange.End;
				lLastReferencePoint.BindToCode(document);
			}
		}
		/// <summary>
		/// Goes from the end of the list to its start, so with references in document order each
		/// replacement leaves the earlier ranges where they were. The bound point is released
		/// before it is returned.
		/// </summary>
		private SourcePoint ReplaceAllReferencesInsideExpression(TextDocument document, ArrayList references, string builderToString) {
			if (document == null || references == null || builderToString == null)
				return SourcePoint.Empty;

			SourcePoint lLastReferencePoint = SourcePoint.Empty;

			for (int i = references.Count - 1; i >= 0; i--) {
				LanguageElement lReference = references[i] as LanguageElement;
				if (lReference != null) {
					ReplaceReferenceInsideExpression(document, references, builderToString, ref lLastReferencePoint, i, lReference);
				}
			}
			lLastReferencePoint.RemoveBinding();
			return lLastReferencePoint;
		}
		/// <summary>
		/// Depends on _Declaration from the availability check and keeps only references whose
		/// first name range lies inside the expression. This edits the document directly, before
		/// the surrounding assignment is replaced.
		/// </summary>
		private SourcePoint ReplaceReferencesInsideExpression(TextDocument document, Expression expression, string builderName) {
			//Search the right side of assignment for declaration references
			//All references inside right side will be replaced to builder.ToString().

			if (document == null || expression == null || builderName == null || _Declaration == null)
				return SourcePoint.Empty;

			ArrayList lReferencesInScope = new ArrayList();
			IElementCollection lReferences = _Declaration.FindAllReferences();

			foreach (IElement reference in lReferences) {
				if (expression.Range.Contains(reference.FirstNameRange))
					lReferencesInScope.Add(reference.ToLanguageElement());
			}

			if (lReferencesInScope == null || lReferencesInScope.Count == 0)
				return SourcePoint.Empty;

			string lBuilderToStringCall = GetBuilderToStringCall(builderName);
			return ReplaceAllReferencesInsideExpression(document, lReferencesInScope, lBuilderToStringCall);
		}
		/// <summary>
		/// Used for a single reference in a plain assignment: text before the reference goes to
		/// Insert(0, ...) and text after it to Append(...). For s = a + s + b, the left text "a + "
		/// becomes a and the right " + b" becomes b, giving sb.Insert(0, a) followed by
		/// sb.Append(b).
		/// </summary>
		private string GetNonScalableMethodCall(TextDocument document, Expression expression, string referenceName, string builderName, bool isDetailNode) {
			if (document == null || expression == null || referenceName == null || builderName == null)
				return string.Empty;

			LanguageElement lReference = GetReferenceFromExpression(expression, referenceName);
			if (lReference == null)
				return string.Empty;

			//Insert to StringBuilder
			string lExpressionLeftPart = GetExpressionLeftPart(document, expression, lReference, referenceName);
			string lExpressionRightPart = GetExpressionRightPart(document, expression, lReference, referenceName);

			LanguageElement lInsertMethodCall = GetInsertMethodCall(new SnippetExpression(lExpressionLeftPart), builderName, isDetailNode);
			LanguageElement lAppendMethodCall = GetAppendMethodCall(new SnippetExpression(lExpressionRightPart), builderName, isDetailNode);

			string lInsertText = SolriNex.Language.GenerateElement(lInsertMethodCall);
			string lAppendText = GenerateElement(lAppendMethodCall);

			return string.Format("{0}{1}", lInsertText, lAppendText);
		}
		/// <summary>
		/// For a compound operator, the appended text runs from the expression's start to the right
		/// part's end, which is the whole right side, so s += a + b gives sb.Append(a + b).
		/// Otherwise it is the text after the reference minus its leading operator.
		/// </summary>
		private string GetScalableMethodCallSimple(TextDocument document, SourceRange expressionRange, string builderName, SourceRange rightPartRange, bool isDetailNode) {
			if (document == null || expressionRange == SourceRange.Empty || builderName == null || rightPartRange == SourceRange.Empty)
				return string.Empty;

			string lExpressionRightPart = string.Empty;

			if (_IsComplexOperator)
				lExpressionRightPart = document.GetText(new SourceRange(expressionRange.Start, rightPartRange.End));
			else
				lExpressionRightPart = GetExpressionRightPartFromRange(document, rightPartRange);

			LanguageElement lAppendMethodCall = GetAppendMethodCall(new SnippetExpression(lExpressionRightPart), builderName, isDetailNode);

			return GenerateElement(lAppendMethodCall);
		}
		/// <summary>
		/// Returns the Append of the text after the reference followed by the Insert of the text
		/// before it, as one string.
		/// </summary>
		private string GetScalableMethodCallComplex(TextDocument document, string builderName, SourceRange leftPartRange, SourceRange rightPartRange, bool isDetailNode) {
			if (document == null || builderName == null || leftPartRange == SourceRange.Empty || rightPartRange == SourceRange.Empty)
				return string.Empty;

			string lExpressionLeftPart = GetExpressionLeftPartFromRange(document, leftPartRange);
			string lExpressionRightPart = GetExpressionRightPartFromRange(document, rightPartRange);

			LanguageElement lInsertMethodCall = GetInsertMethodCall(new SnippetExpression(lExpressionLeftPart), builderName, isDetailNode);
			LanguageElement lAppendMethodCall = GetAppendMethodCall(new SnippetExpression(lExpressionRightPart), builderName, isDetailNode);

			string lInsertText = GenerateElement(lInsertMethodCall);
			string lAppendText = SolriNex.Language.GenerateElement(lAppendMethodCall);

			return string.Format("{0}{1}", lAppendText, lInsertText);
		}
		/// <summary>
		/// Releases the bindings set in GetScalableMethodCallFromExpression once the range texts
		/// have been read.
		/// </summary>
		private string GetScalableMethodCallFromRanges(TextDocument document, SourceRange expressionRange, LanguageElement reference, string builderName, SourceRange leftPartRange, SourceRange rightPartRange, bool isDetailNode) {
			if (document == null || expressionRange == SourceRange.Empty || reference == null || builderName == null || leftPartRange == SourceRange.Empty || rightPartRange == SourceRange.Empty)
				return string.Empty;

			string lResult = string.Empty;

			if (IsReferenceInLeftSide(reference))
				lResult = GetScalableMethodCallSimple(document, expressionRange, builderName, rightPartRange, isDetailNode);
			else
				lResult = GetScalableMethodCallComplex(document, builderName, leftPartRange, rightPartRange, isDetailNode);

			leftPartRange.RemoveBinding();
			rightPartRange.RemoveBinding();

			return lResult;
		}
		/// <summary>
		/// Climbs through binary, qualified-reference, method-call, method-reference and
		/// element-reference parents to the outermost element of the chain. The climb stops once it
		/// leaves a run of binary operators. A relational, logical or conditional-cast parent met
		/// during the climb gives null. When the direct parent is of that kind and the element
		/// itself is a plain binary, the element is returned at once.
		/// </summary>
		private LanguageElement GetTopBinaryExpression(LanguageElement active) {
			if (active == null)
				return null;

			LanguageElement lParent = active.Parent;
			LanguageElement lLeft = active;

			bool lIsBinaryOperatorExpression = lParent is BinaryOperatorExpression;

			if ((lParent is RelationalOperation || lParent is LogicalOperation || lParent is ConditionalTypeCast) && ((lLeft is BinaryOperatorExpression) && !(lLeft is RelationalOperation) && !(lLeft is LogicalOperation) && !(lLeft is ConditionalTypeCast)))
				return lLeft;

			while (lParent is BinaryOperatorExpression || lParent is QualifiedElementReference || lParent is MethodCallExpression ||
				lParent is MethodReferenceExpression || lParent is ElementReferenceExpression) {
				lLeft = lParent;
				lParent = lParent.Parent;

				if (lIsBinaryOperatorExpression && !(lParent is BinaryOperatorExpression) || (lLeft is BinaryOperatorExpression && !(lParent is BinaryOperatorExpression)))
					break;

				if (lParent is RelationalOperation || lParent is LogicalOperation || lParent is ConditionalTypeCast)
					return null;
			}

			return lLeft;
		}
		/// <summary>
		/// The reference end is cloned first, because replacing references shifts text and the new
		/// right part must start where the reference ended. When the last replacement ends beyond
		/// the old right part, the right part is rebuilt and re-bound up to that point.
		/// </summary>
		private SourceRange GetCorrectedExpressionRange(TextDocument document, Expression expression, LanguageElement reference, string builderName, ref SourceRange lRightPartRange) {
			SourcePoint lReferenceEnd = reference.Range.End; ;
			SourcePoint lReferenceEndClone = lReferenceEnd.Clone();

			//This method replaces all right part references to builderName.ToString() and returns end point after last reference.
			SourcePoint lEndPoint = ReplaceReferencesInsideExpression(document, expression, builderName);
			if (lEndPoint > lRightPartRange.End) {
				lRightPartRange.RemoveBinding();
				lRightPartRange = new SourceRange(lReferenceEndClone, lEndPoint);
				lRightPartRange.BindToCode(document);
			}

			// The corrected range runs from the expression's recovered start to the end of the
			// last replacement.
			return new SourceRange(expression.RecoveredRange.Start, lEndPoint);
		}
		/// <summary>
		/// Needs an enclosing binary chain; the left and right ranges are bound to the code so they
		/// follow the edits GetCorrectedExpressionRange makes in the document.
		/// </summary>
		private string GetScalableMethodCallFromExpression(TextDocument document, Expression expression, LanguageElement reference, string referenceName, string builderName, bool isDetailNode) {
			if (document == null || expression == null || referenceName == null || builderName == null)
				return string.Empty;

			BinaryOperatorExpression lUpperBinaryExpression = GetTopBinaryExpression(expression) as BinaryOperatorExpression;
			if (lUpperBinaryExpression == null)
				return string.Empty;

			SourceRange lLeftPartRange = new SourceRange(expression.Range.Start, reference.Range.Start);
			SourceRange lRightPartRange = new SourceRange(reference.Range.End, lUpperBinaryExpression.Range.End);
			lLeftPartRange.BindToCode(document);
			lRightPartRange.BindToCode(document);

			SourceRange lExpressionRange = GetCorrectedExpressionRange(document, expression, reference, builderName, ref lRightPartRange);
			return GetScalableMethodCallFromRanges(document, lExpressionRange, reference, builderName, lLeftPartRange, lRightPartRange, isDetailNode);
		}
		/// <summary>
		/// Locates the variable's occurrence first; without one, no builder call is produced.
		/// </summary>
		private string GetScalableMethodCall(TextDocument document, Expression expression, string referenceName, string builderName, bool isDetailNode) {
			if (document == null || expression == null || referenceName == null || builderName == null)
				return string.Empty;

			LanguageElement lReference = GetReferenceFromExpression(expression, referenceName);
			if (lReference == null)
				return string.Empty;

			return GetScalableMethodCallFromExpression(document, expression, lReference, referenceName, builderName, isDetailNode);
		}
		/// <summary>
		/// A single reference in a plain assignment takes the Insert and Append pair. More
		/// references, or a compound operator, take the scalable path, which first rewrites the
		/// references inside the expression.
		/// </summary>
		private string GetComplexMethodCall(TextDocument document, Expression expression, string referenceName, string builderName, bool isDetailNode) {
			if (document == null || expression == null || referenceName == null || builderName == null)
				return string.Empty;

			if (_ExpressionReferencesCount == 1 && !_IsComplexOperator)
				return GetNonScalableMethodCall(document, expression, referenceName, builderName, isDetailNode);

			return GetScalableMethodCall(document, expression, referenceName, builderName, isDetailNode);
		}
		/// <summary>
		/// Drops the trailing line terminator so the text can replace a range in place without
		/// adding a line.
		/// </summary>
		private string GenerateElement(LanguageElement element) {
			if (element == null)
				return string.Empty;

			string lElementText = SolriNex.Language.GenerateElement(element);
			return SolriNex.StrUtil.RemoveLastLineTerminator(lElementText);
		}
		private Expression ConvertToSnippetExpression(TextDocument document, Expression expression) {
			if (document == null || expression == null)
				return null;

			SourceRange lExpressionRange = expression.Range;
			string lExpressionText = document.GetText(lExpressionRange);

			return new SnippetExpression(lExpressionText);
		}
		/// <summary>
		/// Only an initialized declaration can be empty-initialized; a bare declaration answers
		/// false.
		/// </summary>
		private bool IsEmptyExpressionInitialization(Variable declaration) {
			if (declaration == null)
				return false;

			if (!(declaration is InitializedVariable))
				return false;

			return IsEmptyExpressionInitialization(((InitializedVariable)declaration).Expression);
		}
		/// <summary>
		/// Accepts "", null, and String.Empty or string.Empty, the last being an element named
		/// Empty with a single node named string in any case.
		/// </summary>
		private bool IsEmptyExpressionInitialization(Expression expression) {
			if (expression == null)
				return false;

			if (expression is PrimitiveExpression) {
				if (expression.Name == "\"\"")
					return true;

				if (((PrimitiveExpression)expression).PrimitiveType == PrimitiveType.@null)
					return true;
			}

			if (expression.Name == "Empty" && expression.NodeCount == 1) {
				Expression lNode = expression.Nodes[0] as Expression;
				if (lNode != null && lNode.Name.ToLower() == "string") {
					return true;
				}
			}

			return false;
		}
		/// <summary>
		/// s = s + x appends x, and s = x + s gives x (to be inserted). For s = s + a + b, the text
		/// from a's start to the end, "a + b", is appended. Otherwise the text before the
		/// reference, minus its operator, is used.
		/// </summary>
		private Expression GetAppendExpressionFromNodes(TextDocument document, Expression expression, LanguageElement reference, Expression leftSide, Expression rightSide) {
			if (document == null || expression == null || reference == null || leftSide == null || rightSide == null)
				return null;

			if (leftSide.Name == reference.Name)
				return rightSide.Clone() as Expression;
			else if (rightSide.Name == reference.Name)
				return leftSide.Clone() as Expression;

			BinaryOperatorExpression lBinaryExpression = GetLowestBinaryExpression(expression) as BinaryOperatorExpression;
			if (lBinaryExpression != null && lBinaryExpression.LeftSide.Name == reference.Name) {
				SourceRange lAppendExpressionRange = new SourceRange(lBinaryExpression.RightSide.Range.Start, expression.Range.End);
				string lAppendExpressionText = document.GetText(lAppendExpressionRange);
				return new SnippetExpression(lAppendExpressionText);
			}

			string lLeftSideText = GetExpressionLeftPart(document, expression, reference, reference.Name);
			return new SnippetExpression(lLeftSideText);
		}
		/// <summary>
		/// Needs two detail nodes; when the first two are not both expressions, the whole
		/// expression is returned.
		/// </summary>
		private Expression GetAppendExpressionFromAssignment(TextDocument document, Expression expression, string referenceName) {
			if (document == null || expression == null || referenceName == null)
				return null;

			if (expression.DetailNodeCount < 2)
				return null;

			Expression lLeftSide = expression.DetailNodes[0] as Expression;
			Expression lRightSide = expression.DetailNodes[1] as Expression;

			if (lLeftSide == null || lRightSide == null)
				return expression;

			LanguageElement lReference = GetReferenceFromExpression(expression, referenceName);
			if (lReference == null)
				return null;

			return GetAppendExpressionFromNodes(document, expression, lReference, lLeftSide, lRightSide);
		}
		/// <summary>
		/// Returns the whole right side when it is not binary, has fewer than two detail nodes, or
		/// the operator is compound, so s += a + b appends a + b. Only plain binary assignments are
		/// split further.
		/// </summary>
		private Expression GetAppendExpression(TextDocument document, LanguageElement assignment, Variable declaration, string referenceName) {
			if (document == null || assignment == null || declaration == null || referenceName == null)
				return null;

			Expression lAssignmentExpression = GetAssignmentExpression(assignment);
			if (lAssignmentExpression == null)
				return null;

			if (lAssignmentExpression.DetailNodeCount == 0 || lAssignmentExpression.DetailNodeCount < 2)
				return lAssignmentExpression;

			if (!(lAssignmentExpression is BinaryOperatorExpression))
				return lAssignmentExpression;

			if (IsConcatenationOperator(assignment))
				return lAssignmentExpression;

			return GetAppendExpressionFromAssignment(document, lAssignmentExpression, referenceName);
		}
		/// <summary>
		/// The initializer becomes the only constructor argument unless it is empty, so string s =
		/// "x" gives new StringBuilder("x") and string s = "" gives new StringBuilder().
		/// </summary>
		private ExpressionCollection GetInitializeExpressions(Variable declaration) {
			ExpressionCollection lInitExpressions = new ExpressionCollection();
			if (declaration == null)
				return lInitExpressions;

			if (!(declaration is InitializedVariable))
				return lInitExpressions;

			Expression lExpression = ((InitializedVariable)declaration).Expression;
			if (lExpression == null)
				return lInitExpressions;

			if (IsEmptyExpressionInitialization(lExpression))
				return lInitExpressions;

			lInitExpressions.Add(lExpression);
			return lInitExpressions;
		}
		/// <summary>
		/// Swaps the node in the parsed tree, using the detail or the ordinary slot to match where
		/// the node sits.
		/// </summary>
		private void ReplaceReferenceInExpression(LanguageElement node, string builderName) {
			if (builderName == null || node == null)
				return;

			LanguageElement lParent = node.Parent;
			SnippetExpression lBuilder = new SnippetExpression(GetBuilderToStringCall(builderName));

			if (node.IsDetailNode)
				lParent.ReplaceDetailNode(node, lBuilder);
			else
				lParent.ReplaceNode(node, lBuilder);
		}
		/// <summary>
		/// A matching reference is replaced and not descended into; any other node is searched
		/// through both its nodes and its detail nodes.
		/// </summary>
		private void ReplaceReferencesInExpressionNodes(NodeList nodes, string referenceName, string builderName) {
			if (nodes == null || referenceName == null || builderName == null)
				return;

			for (int i = 0; i < nodes.Count; i++) {
				LanguageElement lNode = (LanguageElement)nodes[i];
				if (lNode is ElementReferenceExpression && lNode.Name == referenceName) {
					ReplaceReferenceInExpression(lNode, builderName);
				}
				else
					ReplaceReferencesInExpression(lNode, referenceName, builderName);
			}
		}
		/// <summary>
		/// Works on the parsed tree only, which GetBuilderNewBuilderCall clones first; the document
		/// text is not touched here.
		/// </summary>
		private void ReplaceReferencesInExpression(LanguageElement expression, string referenceName, string builderName) {
			if (expression == null || referenceName == null || builderName == null)
				return;

			ReplaceReferencesInExpressionNodes(expression.Nodes, referenceName, builderName);
			ReplaceReferencesInExpressionNodes(expression.DetailNodes, referenceName, builderName);
		}
		/// <summary>
		/// Spells System.Text.StringBuilder with the active language's type-access operator and
		/// lets StripNamespace shorten it for the active source file.
		/// </summary>
		private string GetBuilderTypeName() {
			string lSystemText = string.Format("{0}{3}{1}{3}{2}", STR_System, STR_Text, STR_StringBuilder, SolriNex.Language.TypeAccessOperator);
			return SolriNex.Source.StripNamespace(SolriNex.Source.ActiveFileNode as SourceFile, lSystemText);
		}
		/// <summary>
		/// The right side is cloned so the original tree stays unchanged, and references to the
		/// variable in the clone become the builder's ToString. s = a + s becomes sb = new
		/// StringBuilder(a + sb.ToString()). Managed C++ gets the managed object-creation form.
		/// </summary>
		private string GetBuilderNewBuilderCall(TextDocument document, Expression expression, string referenceName, string builderName) {
			if (document == null || expression == null || referenceName == null || builderName == null)
				return string.Empty;

			ExpressionCollection lArguments = new ExpressionCollection();
			Expression lArgument = (Expression)expression.Clone();

			ReplaceReferencesInExpression(lArgument, referenceName, builderName);

			//Add expression from original assignment right side with references to new StringBuilder
			lArguments.Add(lArgument);

			//Builder type name
			string lBuilderType = GetBuilderTypeName();
			TypeReferenceExpression lTypeReference = new TypeReferenceExpression(lBuilderType);

			//Create New expression from assignment right side
			Expression lCreationExpression = null;
			if (SolriNex.Language.IsCPlusPlus)
				lCreationExpression = new ManagedObjectCreationExpression(lTypeReference, lArguments);
			else
				lCreationExpression = new ObjectCreationExpression(lTypeReference, lArguments);

			Assignment lBuilderRightSideAssignment = ElementBuilder.BuildAssignment(builderName, lCreationExpression);

			// The element builder is shared through the ElementBuilder property, so its top-level
			// elements are cleared once the assignment is generated.
			ElementBuilder.ClearTopLevelElements();
			return GenerateElement(lBuilderRightSideAssignment);
		}
		/// <summary>
		/// Joins the builder name and ToString with the active language's pointer-access operator,
		/// for example sb.ToString() in C#.
		/// </summary>
		private string GetBuilderToStringCall(string builderName) {
			if (builderName == null)
				return string.Empty;

			string lToStringMethodCall = builderName + string.Format("{0}ToString", SolriNex.Language.PointerAccessOperator);
			return GenerateElement(ElementBuilder.BuildMethodCallExpression(lToStringMethodCall));
		}
		/// <summary>
		/// When the reference is the qualifier of Length, or of a ToString call in any case, the
		/// builder name alone replaces it: s.Length becomes sb.Length and s.ToString() becomes
		/// sb.ToString().
		/// </summary>
		private string GetBuilderToStringCall(string builderName, LanguageElement reference) {
			if (builderName == null)
				return string.Empty;

			if (reference != null && reference.Parent is ElementReferenceExpression && reference.Parent.Name == "Length")
				return builderName;
			else if (reference != null && reference.Parent is MethodReferenceExpression && reference.Parent.Name.ToLower() == "tostring")
				return builderName;

			return GetBuilderToStringCall(builderName);
		}
		/// <summary>
		/// Chooses in order: AppendFormat for a String.Format right side, the complex path, Append,
		/// and otherwise Insert at the front. An assignment that is itself an expression gets
		/// expression-form calls.
		/// </summary>
		private string GetBuilderMethodCall(TextDocument document, LanguageElement assignment, Expression appendExpression, string referenceName, string builderName) {
			if (document == null || assignment == null || appendExpression == null || referenceName == null || builderName == null)
				return string.Empty;

			bool lIsDetailNode = assignment is Expression;

			LanguageElement lMethodCall = null;
			if (IsExpressionStringFormat(GetAssignmentExpression(assignment), referenceName))
				lMethodCall = GetAppendFormatMethodCall(document, appendExpression, referenceName, builderName);
			else {
				if (IsComplexAssignment(assignment, referenceName))
					return GetComplexMethodCall(document, GetAssignmentExpression(assignment), referenceName, builderName, lIsDetailNode);
				else if (ShouldUseAppendExpression(assignment, referenceName))
					lMethodCall = GetAppendMethodCall(appendExpression, builderName, lIsDetailNode);
				else
					lMethodCall = GetInsertMethodCall(appendExpression, builderName, lIsDetailNode);
			}

			return GenerateElement(lMethodCall);
		}
		/// <summary>
		/// A variable named s gets sb. Any other name gets the name plus Builder, passed through
		/// the FormatLocalName setting, so text gives textBuilder before formatting. Either way the
		/// name is made unique inside the enclosing member.
		/// </summary>
		private string GetBuilderVariableName(Variable declaration) {
			string lVariableName = string.Empty;
			if (declaration == null)
				return lVariableName;

			LanguageElement lParent = declaration.GetParentMethodOrAccessor();
			string lDeclarationName = declaration.Name;

			if (lDeclarationName == "s")
				return NameCollision.GetUniqueNameInsideScope(lParent, "sb");

			lVariableName = string.Format("{0}Builder", lDeclarationName);

			lVariableName = SolriNex.Strings.Get("FormatLocalName", lVariableName);

			return NameCollision.GetUniqueNameInsideScope(lParent, lVariableName);
		}
		/// <summary>
		/// Builds either a bare declaration or one initialized with new StringBuilder(...) carrying
		/// the old initializer, as ShouldUseInitialization decided.
		/// </summary>
		private string GetBuilderDeclaration(TextDocument document, Variable declaration, string builderName, bool shouldUseInitialization) {
			if (document == null || declaration == null || builderName == null)
				return string.Empty;

			ExpressionCollection lInitExpressions = GetInitializeExpressions(declaration);

			string lBuilderType = GetBuilderTypeName();
			TypeReferenceExpression lTypeReference = new TypeReferenceExpression(lBuilderType);
			Expression lCreationExpression = null;
			if (SolriNex.Language.IsCPlusPlus)
				lCreationExpression = new ManagedObjectCreationExpression(lTypeReference, lInitExpressions);
			else
				lCreationExpression = new ObjectCreationExpression(lTypeReference, lInitExpressions);

			LanguageElement lBuilderDeclaration = null;

			// The language's type suffix for the StringBuilder type is put in front of the
			// variable name.
			builderName = SolriNex.Language.GetTypeSuffix("System::Text::StringBuilder") + builderName;

			if (!shouldUseInitialization)
				lBuilderDeclaration = ElementBuilder.BuildVariable(lTypeReference, builderName);
			else
				lBuilderDeclaration = ElementBuilder.BuildInitializedVariable(lTypeReference, builderName, lCreationExpression);

			return GenerateElement(lBuilderDeclaration);
		}
		/// <summary>
		/// An empty point or empty text leaves the document untouched; the inserted text is
		/// formatted afterwards.
		/// </summary>
		private void InsertNewDeclaration(TextDocument document, SourcePoint insertionPoint, string declaration) {
			if (document == null || insertionPoint == SourcePoint.Empty || declaration == null || declaration == string.Empty)
				return;

			SourceRange lInsertedRange = document.InsertText(insertionPoint, declaration);
			document.Format(lInsertedRange);
		}
		/// <summary>
		/// Replaces the whole old declaration and moves the caret to where it began.
		/// </summary>
		private void InsertBuilderDeclaration(TextDocument document, LanguageElement declaration, string stringBuilder) {
			if (document == null || declaration == null || stringBuilder == null)
				return;

			SourcePoint lDeclarationStartPoint = declaration.Range.Start;
			ReplaceDocumentText(document, declaration.Range, stringBuilder);
			SolriNex.Caret.MoveTo(lDeclarationStartPoint);
		}
		/// <summary>
		/// Called only when NeedToInlineDeclaration found exactly one later reference, so the first
		/// list entry is that use; it is replaced by the builder's ToString, or by the builder name
		/// before Length or ToString.
		/// </summary>
		private void InlineBuilderToLastReference(TextDocument document, ArrayList references, string builderName) {
			if (document == null || references == null || references.Count < 1 || builderName == null)
				return;

			LanguageElement lLastReference = references[0] as LanguageElement;
			if (lLastReference == null)
				return;

			string lToStringCall = GetBuilderToStringCall(builderName, lLastReference);
			ReplaceDocumentText(document, lLastReference.Range, lToStringCall);
		}
		/// <summary>
		/// Matches String.Format(...) with its qualifier spelled String. It also matches s +
		/// String.Format(...), where s is the left operand and the right operand is not binary. A
		/// snippet expression never matches.
		/// </summary>
		private bool IsExpressionStringFormat(Expression expression, string referenceName) {
			if (expression == null || referenceName == null)
				return false;

			if (expression is SnippetExpression)
				return false;

			if (expression is MethodCallExpression && expression.NodeCount == 1) {
				MethodReferenceExpression lMethodReference = expression.Nodes[0] as MethodReferenceExpression;
				if (lMethodReference != null && lMethodReference.Name == "Format" && lMethodReference.Qualifier != null && lMethodReference.Qualifier.Name == "String") {
					return true;
				}
			}
			else if (expression is BinaryOperatorExpression) {
				Expression lLeftSide = ((BinaryOperatorExpression)expression).LeftSide;
				Expression lRightSide = ((BinaryOperatorExpression)expression).RightSide;

				if (lLeftSide != null && lLeftSide.Name == referenceName && !(lRightSide is BinaryOperatorExpression)) {
					return IsExpressionStringFormat(lRightSide, referenceName);
				}
			}

			return false;
		}
		/// <summary>
		/// s = "abc" and s = x + y are initializations, because they are plain and do not use s. s
		/// = s + "a" and s += "a" are not. The test depends on GetReferenceFromExpression finding
		/// the variable.
		/// </summary>
		private bool IsExpressionInitialization(LanguageElement assignment, string referenceName) {
			if (assignment == null || referenceName == null)
				return false;

			if (_EmptyInitializationAndFirstReference)
				return false;

			Expression lAssignmentExpression = GetAssignmentExpression(assignment);
			if (lAssignmentExpression == null)
				return false;

			string lOperator = GetAssignmentOperator(assignment);

			//If expression first assignment is complex assignment then it should be not initialization.
			if (!(lAssignmentExpression is BinaryOperatorExpression) || lAssignmentExpression.DetailNodeCount == 0 || GetReferenceFromExpression(lAssignmentExpression, referenceName) == null) {
				if (lOperator != STR_OperatorPlus && lOperator != STR_OperatorAmpersand) {
					return true;
				}
			}

			return false;
		}
		/// <summary>
		/// Index 0 always counts as first. For a later index, each reference from the index down to
		/// 1 that sits in an assignment must lie in the same else-if-else tree as all references
		/// before it. An index outside the list gives false.
		/// </summary>
		private bool IsFirstAssignment(ArrayList references, int index) {
			if (references == null)
				return false;

			if (references.Count == 0 || references.Count <= index)
				return false;

			if (index == 0)
				return true;

			for (int i = index; i >= 1; i--) {
				LanguageElement lReference = references[i] as LanguageElement;
				if (lReference != null) {
					Assignment lAssignment = lReference.GetParent(LanguageElementType.Assignment) as Assignment;
					if (lAssignment != null && !UnderSameConditionalTree(references, i, lAssignment))
						return false;
				}
			}

			return true;
		}
		/// <summary>
		/// Looks only at the first reference in the selection: it must be the target of its
		/// enclosing assignment, and that assignment must be an initialization.
		/// </summary>
		private bool IsFirstAssignmentInitialization(ArrayList references) {
			if (references == null || references.Count == 0)
				return false;

			LanguageElement lReference = references[0] as LanguageElement;
			if (lReference == null)
				return false;

			Assignment lAssignment = lReference.GetParent(LanguageElementType.Assignment) as Assignment;
			if (lAssignment == null)
				return false;

			Expression lLeftSide = lAssignment.LeftSide;

			if (lLeftSide == null || lLeftSide.Name != lReference.Name)
				return false;

			if (IsExpressionInitialization(lAssignment, lReference.Name))
				return true;

			return false;
		}
		/// <summary>
		/// Walks backwards: an element that completes a previous one moves to that previous
		/// sibling, and an element inside an Else moves up to the Else. The range runs from the
		/// earliest element reached to the end of the element passed in.
		/// </summary>
		private SourceRange GetConditionalTreeRange(LanguageElement parent) {
			if (parent == null)
				return SourceRange.Empty;

			// Find the earliest element in a preposition else-if-else tree.
			SourcePoint lStart = parent.Range.Start;
			SourcePoint lEnd = parent.Range.End;
			while (true) {
				if (parent.CompletesPrevious) {
					parent = parent.PreviousCodeSibling;
					lStart = parent.Range.Start;
				}
				else if (parent.Parent is Else) {
					parent = parent.Parent;
					lStart = parent.Range.Start;
				}
				else
					break;
			}

			return new SourceRange(lStart, lEnd);
		}
		/// <summary>
		/// Needs the assignment to lie inside an Else. All references from the index down to the
		/// first must lie within the range of that Else's whole if tree, or the answer is false.
		/// </summary>
		private bool UnderSameConditionalTree(ArrayList references, int index, Assignment assignment) {
			if (references == null || references.Count == 0 || assignment == null)
				return false;

			Else lElse = assignment.GetParent(LanguageElementType.Else) as Else;
			if (lElse == null)
				return false;

			SourceRange lConditionalTreeRange = GetConditionalTreeRange(lElse);
			for (int i = index; i >= 0; i--) {
				LanguageElement lReference = references[i] as LanguageElement;
				if (lReference != null) {
					if (!lConditionalTreeRange.Contains(lReference.Range))
						return false;
				}
			}

			return true;
		}
		/// <summary>
		/// The same detail-node walk as IsValidExpressionReferenceCount, but matching the given
		/// name and adding to _ExpressionReferencesCount; the caller zeroes it.
		/// </summary>
		private void GetReferencesCount(Expression expression, string referenceName) {
			if (expression == null || referenceName == null)
				return;

			for (int i = 0; i < expression.DetailNodeCount; i++) {
				Expression lExpression = expression.DetailNodes[i] as Expression;
				if (lExpression != null) {
					if (lExpression.Name == referenceName)
						_ExpressionReferencesCount++;
					GetReferencesCount(lExpression, referenceName);
				}
			}
		}
		/// <summary>
		/// A compound operator with any reference is complex. A single reference is simple when it
		/// is the right operand of the top binary (s = x + s), or the left operand of the lowest
		/// binary (s = s + a + b). It is also simple when it is the right operand of a lowest
		/// binary that is the whole expression. s = a + s + b matches none of these and is complex.
		/// </summary>
		private bool IsComplexAssignmentsExpression(LanguageElement assignment, string referenceName, Expression lExpression) {
			if (IsConcatenationOperator(assignment) && _ExpressionReferencesCount > 0)
				return true;

			LanguageElement lRight = GetTopBinaryExpression(lExpression);
			if (lRight != null) {
				LanguageElement lRightSide = ((BinaryOperatorExpression)lRight).RightSide;
				if (lRightSide != null && lRightSide.Name == referenceName && _ExpressionReferencesCount == 1)
					return false;
			}

			BinaryOperatorExpression lLeft = GetLowestBinaryExpression(lExpression) as BinaryOperatorExpression;
			if (lLeft == null)
				return false;

			Expression lLeftSide = lLeft.LeftSide;
			if (lLeft == null)
				return false;
			if (lLeftSide.Name == referenceName && _ExpressionReferencesCount == 1)
				return false;

			if (lExpression.ToString() == lLeft.ToString() && lLeft.RightSide != null && lLeft.RightSide.Name == referenceName && _ExpressionReferencesCount == 1) {
				return false;
			}

			return true;
		}
		/// <summary>
		/// Only binary right sides that mention the variable can be complex; the counter is zeroed
		/// and refilled here for later use by GetComplexMethodCall.
		/// </summary>
		private bool IsComplexAssignment(LanguageElement assignment, string referenceName) {
			if (assignment == null || referenceName == null)
				return false;

			Expression lExpression = GetAssignmentExpression(assignment);
			if (lExpression == null)
				return false;

			if (!(lExpression is BinaryOperatorExpression))
				return false;

			_ExpressionReferencesCount = 0;
			GetReferencesCount(lExpression, referenceName);
			if (_ExpressionReferencesCount == 0)
				return false;

			return IsComplexAssignmentsExpression(assignment, referenceName, lExpression);
		}
		/// <summary>
		/// Under a compound operator the whole right side is appended, so it is treated as if the
		/// reference were on the left.
		/// </summary>
		private bool IsReferenceInLeftSide(LanguageElement reference) {
			if (reference == null)
				return false;

			if (_IsComplexOperator)
				return true;

			BinaryOperatorExpression lBinary = reference.Parent as BinaryOperatorExpression;
			if (lBinary == null)
				return false;

			Expression lLeftSide = lBinary.LeftSide;
			if (lLeftSide.Name == reference.Name)
				return true;

			return false;
		}
		/// <summary>
		/// Anything that is not an assignment gives a null operator and so answers false.
		/// </summary>
		private bool IsConcatenationOperator(LanguageElement assignment) {
			string lOperator = GetAssignmentOperator(assignment);
			return (lOperator == STR_OperatorPlus || lOperator == STR_OperatorAmpersand);
		}
		/// <summary>
		/// Inlining happens only with exactly one later reference. It happens when that reference
		/// is outside any assignment, or is used inside an assignment's right side that is more
		/// than the bare name. Console.WriteLine(s) is inlined, while t = s and s = x get a string
		/// declaration instead.
		/// </summary>
		private bool NeedToInlineDeclaration(ArrayList references) {
			if (references == null)
				return false;

			if (references.Count == 1) {
				LanguageElement lReference = references[0] as LanguageElement;
				if (lReference == null)
					return false;

				Assignment lAssignment = lReference.GetParent(LanguageElementType.Assignment) as Assignment;

				if (lAssignment == null)
					return true;

				Expression lLeftSide = lAssignment.LeftSide;
				if (lLeftSide == null || lLeftSide.Name == lReference.Name)
					return false;

				Expression lExpression = lAssignment.Expression;
				if (lExpression == null || lExpression.Name == lReference.Name)
					return false;

				return true;
			}

			return false;
		}
		/// <summary>
		/// Compound operators append. For plain binaries, Append is used when the right operand is
		/// not the variable: s = s + x appends x, while s = x + s inserts x in front.
		/// </summary>
		private bool ShouldUseAppendExpression(LanguageElement assignment, string referenceName) {
			if (assignment == null || referenceName == null)
				return false;

			if (_EmptyInitializationAndFirstReference)
				return true;

			if (IsConcatenationOperator(assignment))
				return true;

			Expression lAssignmentExpression = GetAssignmentExpression(assignment);
			if (lAssignmentExpression == null)
				return false;

			BinaryOperatorExpression lBinaryOperator = lAssignmentExpression as BinaryOperatorExpression;
			if (lBinaryOperator == null)
				return false;

			LanguageElement lRightSide = lBinaryOperator.RightSide;
			if (lRightSide == null)
				return false;

			if (lRightSide.Name != referenceName)
				return true;

			return false;
		}
		/// <summary>
		/// Recomputed for each assignment being rewritten, so one compound assignment does not
		/// affect the next.
		/// </summary>
		private void SetIsComplexOperatorValue(LanguageElement assignment) {
			if (assignment == null)
				return;

			_IsComplexOperator = IsConcatenationOperator(assignment);
		}
		/// <summary>
		/// An initialized declaration always keeps an initializer. A bare one gets new
		/// StringBuilder() unless the first reference in the selection already assigns a fresh
		/// value, which then becomes the builder's creation.
		/// </summary>
		private bool ShouldUseInitialization(Variable variable, bool firstInitialization) {
			bool lShouldUseInitialization = !firstInitialization;
			if (variable == null)
				return lShouldUseInitialization;

			if (variable is InitializedVariable)
				return true;

			return lShouldUseInitialization;
		}
		/// <summary>
		/// Adds string x = builder.ToString() before the uses after the selection, so they keep
		/// compiling.
		/// </summary>
		private void ReplaceOldDeclaration(TextDocument document, TextViewSelection selection, Variable declaration, ArrayList outsideReferences, string builderName) {
			if (document == null || selection == null || declaration == null || outsideReferences == null || builderName == null)
				return;

			bool lNeedCarriageReturn;
			SourcePoint lInsertionPoint = GetNewDeclarationPoint(selection, declaration, outsideReferences, out lNeedCarriageReturn);
			string lNewDeclarationText = GetNewDeclaration(declaration, builderName, lNeedCarriageReturn);
			InsertNewDeclaration(document, lInsertionPoint, lNewDeclarationText);
		}
		/// <summary>
		/// Deletes the range and inserts the text at its start, then formats what was inserted.
		/// </summary>
		private void ReplaceDocumentText(TextDocument document, SourceRange range, string text) {
			if (document == null || range == SourceRange.Empty || text == null)
				return;

			document.DeleteText(range);
			SourceRange lInsertedRange = document.InsertText(range.Start, text);
			document.Format(lInsertedRange);
		}
		/// <summary>
		/// A read of the variable becomes the builder's ToString, or the builder name where
		/// ToString or Length follows.
		/// </summary>
		private void ReplaceReferenceWithToStringCall(TextDocument document, LanguageElement reference, string builderName) {
			if (document == null || reference == null || builderName == null)
				return;

			string lBuilderToString = GetBuilderToStringCall(builderName, reference);
			ReplaceDocumentText(document, reference.Range, lBuilderToString);
		}
		/// <summary>
		/// Replaces the whole assignment with one that creates a new builder from the old right
		/// side.
		/// </summary>
		private void ReplaceAssignmentWithBuilderNewCall(TextDocument document, SourceRange assignmentRange, Expression expression, string referenceName, string builderName) {
			if (document == null || assignmentRange == SourceRange.Empty || expression == null || referenceName == null || builderName == null)
				return;

			string lAssignmentText = GetBuilderNewBuilderCall(document, expression, referenceName, builderName);
			ReplaceDocumentText(document, assignmentRange, lAssignmentText);
		}
		/// <summary>
		/// The pushable edit point at the assignment's end follows the text growth that
		/// GetBuilderMethodCall can cause, because the scalable path rewrites references in the
		/// document first. The replaced range then still ends at the assignment's real end.
		/// </summary>
		private void ReplaceAssignmentWithBuilderAppropriateCall(TextDocument document, LanguageElement assignment, string referenceName, string builderName, Expression appendExpression) {
			if (document == null || assignment == null || referenceName == null || builderName == null || appendExpression == null)
				return;

			SetIsComplexOperatorValue(assignment);
			SourceRange lAssignmentRange = assignment.Range;
			EditPoint lAssignmentEnd = SolriNex.EditPoints.New(document, lAssignmentRange.End);
			lAssignmentEnd.IsPushable = true;
			string lAssignmentText = GetBuilderMethodCall(document, assignment, appendExpression, referenceName, builderName);
			SourceRange lAssignmentRangePushed = new SourceRange(lAssignmentRange.Start, lAssignmentEnd.ToSourcePoint());
			ReplaceDocumentText(document, lAssignmentRangePushed, lAssignmentText);
		}
		/// <summary>
		/// The assignment is recorded before rewriting, so ReplaceReferences skips its other
		/// references. When no append expression is found, the assignment is left as it is.
		/// </summary>
		private void ReplaceAssignmentWithBuilderCall(TextDocument document, Variable declaration, ArrayList replacedAssignments, LanguageElement assignment, string referenceName, string builderName) {
			if (document == null || declaration == null || replacedAssignments == null || assignment == null || referenceName == null || builderName == null)
				return;

			replacedAssignments.Add(assignment);
			if (IsExpressionInitialization(assignment, referenceName)) {
				ReplaceAssignmentWithBuilderNewCall(document, assignment.Range, GetAssignmentExpression(assignment), referenceName, builderName);
			}
			else {
				Expression lAppendExpression = GetAppendExpression(document, assignment, declaration, referenceName);
				if (lAppendExpression == null)
					return;
				ReplaceAssignmentWithBuilderAppropriateCall(document, assignment, referenceName, builderName, lAppendExpression);
			}
		}
		/// <summary>
		/// Replaces the original declaration with the builder's declaration; this runs last, after
		/// every edit below it.
		/// </summary>
		private void ReplaceBuilderDeclaration(TextDocument document, Variable declaration, string builderName, bool firstInitialization) {
			if (document == null || declaration == null || builderName == null)
				return;

			bool shouldUseInitialization = ShouldUseInitialization(declaration, firstInitialization);
			string lBuilderDeclaration = GetBuilderDeclaration(document, declaration, builderName, shouldUseInitialization);
			InsertBuilderDeclaration(document, declaration, lBuilderDeclaration);
		}
		/// <summary>
		/// Without later references nothing is added. Otherwise the single use is inlined, or a
		/// string declaration is inserted before the uses.
		/// </summary>
		private void ReplaceInlineOldDeclaration(TextDocument document, TextViewSelection selection, Variable declaration, ArrayList outsideReferences, string builderName) {
			if (document == null || selection == null || declaration == null || outsideReferences == null || builderName == null)
				return;

			if (outsideReferences.Count > 0) {
				if (NeedToInlineDeclaration(outsideReferences))
					InlineBuilderToLastReference(document, outsideReferences, builderName);
				else
					ReplaceOldDeclaration(document, selection, declaration, outsideReferences, builderName);
			}
		}
		/// <summary>
		/// Turns the references in the selection into the builder's calls: an assignment to the
		/// variable into a new builder or an append, a read into the builder's ToString. The last
		/// comes first, so each edit leaves the ranges before it in place.
		/// </summary>
		private void ReplaceReferences(TextDocument document, Variable declaration, ArrayList references, string builderName) {
			if (document == null || declaration == null || references == null || builderName == null)
				return;

			ArrayList lReplacedAssignments = new ArrayList();
			for (int i = references.Count - 1; i >= 0; i--) {
				LanguageElement lReference = references[i] as LanguageElement;
				if (lReference == null)
					continue;
				// The nearest enclosing assignment is used, so a reference nested anywhere in an
				// assignment to the variable is handled together with that assignment.
				Assignment lAssignment = lReference.GetParent(LanguageElementType.Assignment) as Assignment;
				if (lAssignment != null && lAssignment.LeftSide != null && lAssignment.LeftSide.Name == declaration.Name) {
					// s = s + x holds two references. Walking backwards, the right-side s comes
					// first and rewrites the whole assignment, and the left-side s is then skipped
					// through the list.
					if (!lReplacedAssignments.Contains(lAssignment))
						ReplaceAssignmentWithBuilderCall(document, declaration, lReplacedAssignments, lAssignment, declaration.Name, builderName);
				}
				else
					ReplaceReferenceWithToStringCall(document, lReference, builderName);
			}
		}
		/// <summary>
		/// What the preview marks: the references that become the builder's calls, the old
		/// declaration that gives way, and where a string declaration comes for the uses after
		/// the selection.
		/// </summary>
		private void GetPreviewRanges(Variable declaration, TextViewSelection selection) {
			// Fresh lists are made on each call, so PreparePreview's null test sees the ranges as
			// computed even when nothing is added.
			_UseCodeRanges = new ArrayList();
			_RemoveCodeRanges = new ArrayList();
			_InsertCodePoints = new ArrayList();
			if (declaration == null || selection == null)
				return;

			ArrayList lAllReferences = GetAllReferences(declaration);
			foreach (LanguageElement lReference in GetReferencesInsideSelection(lAllReferences, selection))
				_UseCodeRanges.Add(lReference.Range);
			_RemoveCodeRanges.Add(declaration.Range);
			ArrayList lOutsideReferences = GetReferencesOutsideSelection(lAllReferences, selection);
			// An insert point is marked only when a string declaration will really be inserted,
			// not when the single later use is inlined.
			if (lOutsideReferences != null && lOutsideReferences.Count > 0 && !NeedToInlineDeclaration(lOutsideReferences)) {
				bool lNeedCarriageReturn;
				_InsertCodePoints.Add(GetNewDeclarationPoint(selection, declaration, lOutsideReferences, out lNeedCarriageReturn));
			}
		}
		/// <summary>
		/// Does nothing without references; the builder name is chosen once and shared by every
		/// edit.
		/// </summary>
		private void ReplaceWithStringBuilder(TextDocument document, TextViewSelection selection, Variable declaration, ArrayList references) {
			if (document == null || selection == null || declaration == null || references == null || references.Count == 0)
				return;

			string lBuilderVariableName = GetBuilderVariableName(declaration);

			ArrayList lReferencesInSelection = GetReferencesInsideSelection(references, selection);
			// Later steps edit the uses after the selection first, then the selection from its
			// end, then the declaration. Each edit lies before the previous one in the text, so
			// earlier ranges stay valid. The first-initialization test runs before the selection
			// is edited.
			ArrayList lOutsideReferences = GetReferencesOutsideSelection(references, selection);

			//We need to remove old declaration and replace it with inlined first value, declaration with first value or nothing.
			ReplaceInlineOldDeclaration(document, selection, declaration, lOutsideReferences, lBuilderVariableName);

			//If the first reference is an initialization the insert operation is not required.
			bool lIsFirstAssignmentInitialization = IsFirstAssignmentInitialization(lReferencesInSelection);

			//Replace all references inside selection with builderName
			ReplaceReferences(document, declaration, lReferencesInSelection, lBuilderVariableName);

			//Create new builder with specified variable name in the first assignment place
			ReplaceBuilderDeclaration(document, declaration, lBuilderVariableName, lIsFirstAssignmentInitialization);
		}
		/// <summary>
		/// Clears the state one check or preview gathers. _IsComplexOperator,
		/// _ExpressionReferencesCount, _CodePreviews and the paint flag are left as they are.
		/// </summary>
		private void InitializeFields() {
			_ReferencesCount = 0;
			_Declaration = null;
			_UseCodeRanges = null;
			_ElementBuilder = null;
			_RemoveCodeRanges = null;
			_InsertCodePoints = null;
			_AreReferencesOutSideSelection = false;
			_EmptyInitializationAndFirstReference = false;
		}
		#endregion

		#region 	Properties
		/// <summary>
		/// Cached until InitializeFields clears it, so a check and the apply that follows share one
		/// builder.
		/// </summary>
		ElementBuilder ElementBuilder {
			get {
				if (_ElementBuilder == null)
					_ElementBuilder = SolriNex.Language.GetActiveElementBuilder();
				return _ElementBuilder;
			}
		}
		#endregion

		#region Event Handlers
		/// <summary>
		/// Resets the fields first, because the availability helpers build up their results in
		/// them.
		/// </summary>
		private void rpUseStringBuilder_CheckAvailability(object sender, CheckAvailabilityEventArgs ea) {
			InitializeFields();
			ea.Availability = GetAvailability(ea);
		}

		/// <summary>
		/// Finds the declaration again from the apply event's element and selection and gives up
		/// without edits when none is found. The reference rewrite still reads _Declaration from
		/// the check.
		/// </summary>
		private void rpUseStringBuilder_Apply(object sender, ApplyRefactoringEventArgs ea) {
			Variable lDeclaration = GetStringDeclaration(ea.Element, ea.TextView.Selection);
			if (lDeclaration == null)
				return;

			ArrayList lAllReferences = GetAllReferences(lDeclaration);
			if (lAllReferences == null || lAllReferences.Count == 0)
				return;

			ReplaceWithStringBuilder(ea.TextDocument, ea.TextView.Selection, lDeclaration, lAllReferences);
		}

		/// <summary>
		/// Starts each run with no compound operator recorded.
		/// </summary>
		private void rpUseStringBuilder_SetUp(object sender, SetUpRefactoringEventArgs ea) {
			_IsComplexOperator = false;
		}

		/// <summary>
		/// Drops the declaration, preview ranges and flags when the refactoring ends.
		/// </summary>
		private void rpUseStringBuilder_TearDown(object sender, TearDownRefactoringEventArgs ea) {
			InitializeFields();
		}
		/// <summary>
		/// Shows the builder declaration at the old declaration's start. When later uses exist and
		/// will not be inlined, a second window shows the string declaration at the element
		/// NearestElementDetection picks.
		/// </summary>
		private void CreateCodePreviewWindows(PrepareRefactoringPreviewEventArgs ea) {
			HideCodePreviewWindows();
			_CodePreviews = new ArrayList();

			Variable lDeclaration = GetStringDeclaration(ea.Element, ea.TextView.Selection);
			if (lDeclaration == null)
				return;

			ArrayList lAllReferences = GetAllReferences(lDeclaration);
			if (lAllReferences == null || lAllReferences.Count == 0)
				return;

			string lBuilderVariableName = GetBuilderVariableName(lDeclaration);

			ArrayList lReferencesInSelection = GetReferencesInsideSelection(lAllReferences, ea.TextView.Selection);
			ArrayList lReferencesOutsideSelection = GetReferencesOutsideSelection(lAllReferences, ea.TextView.Selection);

			bool lIsFirstAssignmentInitialization = IsFirstAssignmentInitialization(lReferencesInSelection);
			bool lShouldUseInitialization = ShouldUseInitialization(lDeclaration, lIsFirstAssignmentInitialization);

			string lNewDeclarationText = GetBuilderDeclaration(ea.TextDocument, lDeclaration, GetBuilderVariableName(lDeclaration), lShouldUseInitialization);

			CodePreviewWindow lDeclarationInitializationPreview = new CodePreviewWindow(ea.TextView, lDeclaration.Range.Start, true);
			lDeclarationInitializationPreview.AddCode(lNewDeclarationText);
			lDeclarationInitializationPreview.ShowPreview();
			_CodePreviews.Add(lDeclarationInitializationPreview);

			if (_AreReferencesOutSideSelection && !NeedToInlineDeclaration(lReferencesOutsideSelection)) {
				LanguageElement lOutsideReference = NearestElementDetection.GetTargetElement(lDeclaration, lReferencesOutsideSelection);
				if (lOutsideReference != null) {
					bool lNeedCarriageReturn;
					SourcePoint lInsertionPoint = GetNewDeclarationPoint(ea.TextView.Selection, lDeclaration, lAllReferences, out lNeedCarriageReturn);

					// The preview text is the same declaration GetNewDeclaration builds, without a
					// line break and without a trailing terminator.
					CodePreviewWindow lNewDeclarationPreview = new CodePreviewWindow(ea.TextView, lOutsideReference.Range.Start, true);
					string lPreviewText = SolriNex.StrUtil.RemoveLastLineTerminator(GetNewDeclaration(lDeclaration, lBuilderVariableName, false));
					lNewDeclarationPreview.AddCode(lPreviewText);
					lNewDeclarationPreview.ShowPreview();
					_CodePreviews.Add(lNewDeclarationPreview);
				}
			}
		}
		/// <summary>
		/// The finally block drops the list even if hiding one window throws, so a later call does
		/// not hide it again.
		/// </summary>
		private void HideCodePreviewWindows() {
			if (_CodePreviews == null)
				return;

			try {
				for (int i = 0; i < _CodePreviews.Count; i++) {
					CodePreviewWindow lPreview = _CodePreviews[i] as CodePreviewWindow;
					if (lPreview != null)
						lPreview.HidePreview();
				}
			}
			finally {
				_CodePreviews = null;
			}
		}
		/// <summary>
		/// Ranges are built once per check, because InitializeFields sets them back to null. The
		/// paint handler is subscribed only when the flag shows it is not yet attached.
		/// </summary>
		private void rpUseStringBuilder_PreparePreview(object sender, PrepareRefactoringPreviewEventArgs ea) {
			if (_UseCodeRanges == null || _RemoveCodeRanges == null) {
				GetPreviewRanges(_Declaration, ea.TextView.Selection);
				if (_UseCodeRanges == null || _RemoveCodeRanges == null)
					return;
			}

			if (!_HandlingEditorForegroundPaint) {
				_HandlingEditorForegroundPaint = true;
				EventNexus.EditorPaintForeground += new EditorPaintEventHandler(EventNexus_EditorPaintForeground);
			}
			InvalidatePreviews(ea);
			CreateCodePreviewWindows(ea);
		}
		/// <summary>
		/// Hides the windows and detaches the paint handler before invalidating, so the repaint no
		/// longer draws the highlights.
		/// </summary>
		private void rpUseStringBuilder_HidePreview(object sender, HideRefactoringPreviewEventArgs ea) {
			HideCodePreviewWindows();

			if (_HandlingEditorForegroundPaint) {
				_HandlingEditorForegroundPaint = false;
				EventNexus.EditorPaintForeground -= new EditorPaintEventHandler(EventNexus_EditorPaintForeground);
			}
			InvalidatePreviews(ea);
		}
		/// <summary>
		/// Only the use and remove ranges are invalidated, each inflated by the margins below.
		/// </summary>
		private void InvalidatePreviews(RefactoringPreviewEventArgs ea) {
			if (_UseCodeRanges == null || _RemoveCodeRanges == null)
				return;

			int horizontal = ea.TextView.SpaceWidth * 2;		//Arbitrary margin to invalidate to keep from trimming curlies & red circles
			int vertical = ea.TextView.LineHeight;				//Insert symbol slightly overlaps the line so we invalidate a bit extra to cover it

			for (int i = 0; i < _UseCodeRanges.Count; i++) {
				Rectangle lInvalidRectangle = ea.TextView.GetRectangleFromRange((SourceRange)_UseCodeRanges[i]);
				lInvalidRectangle.Inflate(horizontal, vertical);
				ea.TextView.Invalidate(lInvalidRectangle);
			}
			for (int i = 0; i < _RemoveCodeRanges.Count; i++) {
				Rectangle lInvalidRectangle = ea.TextView.GetRectangleFromRange((SourceRange)_RemoveCodeRanges[i]);
				lInvalidRectangle.Inflate(horizontal, vertical);
				ea.TextView.Invalidate(lInvalidRectangle);
			}
		}

		/// <summary>
		/// Draws on every editor foreground repaint while subscribed: brush strokes on the uses, a
		/// strike-through on the old declaration and insert symbols at the new declaration points.
		/// Nothing is drawn until all three lists exist.
		/// </summary>
		private void EventNexus_EditorPaintForeground(EditorPaintEventArgs ea) {
			if (_UseCodeRanges == null || _RemoveCodeRanges == null || _InsertCodePoints == null)
				return;

			InsertSymbol lInsertPainter = new InsertSymbol();
			lInsertPainter.TextView = ea.TextView;
			lInsertPainter.FillColor = RefactorColors.InsertSymbol;

			StrikeThrough lStrikeThroughPainter = new StrikeThrough();
			lStrikeThroughPainter.TextView = ea.TextView;
			lStrikeThroughPainter.FillColor = RefactorColors.StrikeThrough;

			BrushStrokeHighlighter lBrushStrokeHighlighter = new BrushStrokeHighlighter();
			lBrushStrokeHighlighter.TextView = ea.TextView;
			lBrushStrokeHighlighter.FillColor = RefactorColors.MoveCode;

			for (int i = 0; i < _UseCodeRanges.Count; i++) {
				lBrushStrokeHighlighter.Range = (SourceRange)_UseCodeRanges[i];
				lBrushStrokeHighlighter.Paint(ea.Graphics);
			}
			for (int i = 0; i < _RemoveCodeRanges.Count; i++) {
				lStrikeThroughPainter.Range = (SourceRange)_RemoveCodeRanges[i];
				lStrikeThroughPainter.Paint(ea.Graphics);
			}
			for (int i = 0; i < _InsertCodePoints.Count; i++) {
				lInsertPainter.Point = (SourcePoint)_InsertCodePoints[i];
				lInsertPainter.Paint(ea.Graphics);
			}
		}
		#endregion
	}
}
