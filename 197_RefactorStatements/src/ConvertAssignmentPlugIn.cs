/*
 * Adds two editor refactorings: Compress turns a plain assignment such as "a = a + b" into its
 * compound form "a += b", and Expand turns it back. For each refactoring, the availability check
 * finds the assignment around the active element, requires the selection to match that statement
 * or its expression exactly, and then runs a test specific to the action. Apply and PreparePreview
 * rebuild the assignment through the same CompressAssignment or ExpandAssignment path, so the
 * preview shows the text that Apply later inserts and selects. ShowPreview, HidePreview and the
 * paint handler share the preview state through three fields: the struck-through range, the
 * floating code window and the paint subscription flag.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.Refactor.Core;
using DevExpress.SolriNex.UserControls;

namespace Refactor_Statements {
	/// <summary>
	/// Holds both refactoring providers and the shared preview state; every conversion rebuilds a
	/// fresh syntax tree and regenerates its text through the active language.
	/// </summary>
	public class ConvertAssignmentPlugIn : StandardPlugIn {
		/// <summary>
		/// True while EventNexus_EditorPaintForeground is attached, so ShowPreview never subscribes
		/// twice and HidePreview only unsubscribes a handler that is attached.
		/// </summary>
		bool _HandlingEditorForegroundPaint;
		/// <summary>
		/// Floating window that shows the generated code; HidePreview sets it back to null.
		/// </summary>
		CodePreviewWindow _PreviewWindow;
		/// <summary>
		/// Range of the statement that would be replaced; it is struck through while non-empty, and
		/// HidePreview resets it to SourceRange.Empty, which turns off both painting and
		/// invalidation.
		/// </summary>
		SourceRange _PreviewRange;

		#region Component Designer generated code

		System.ComponentModel.IContainer components;
		DevExpress.Refactor.Core.RefactoringProvider rpCompressAssignment;
		DevExpress.Refactor.Core.RefactoringProvider rpExpandAssignment;

		/// <summary>
		/// Creates both providers inside components, so Dispose releases them, and attaches four
		/// handlers to each; the constructor calls LoadUserInterfaceText afterwards, which replaces
		/// the Description values set here.
		/// </summary>
		void InitializeComponent() { 
			this.components = new System.ComponentModel.Container();
			this.rpCompressAssignment = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
			this.rpExpandAssignment = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
			((System.ComponentModel.ISupportInitialize)(this.rpCompressAssignment)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.rpExpandAssignment)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			// 
			// rpCompressAssignment
			// 
			this.rpCompressAssignment.ActionHintText = "";
			this.rpCompressAssignment.AutoActivate = true;
			this.rpCompressAssignment.AutoUndo = true;
			this.rpCompressAssignment.Description = "Compresses a assignment to assignment in short form.";
			this.rpCompressAssignment.NeedsSelection = false;
			this.rpCompressAssignment.ProviderName = "Compress Assignment";
			this.rpCompressAssignment.Register = true;
			this.rpCompressAssignment.SupportsAsyncMode = false;
			this.rpCompressAssignment.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(rpCompressAssignment_Apply);
			this.rpCompressAssignment.HidePreview += new DevExpress.Refactor.Core.HideRefactoringPreviewEventHandler(rpCompressAssignment_HidePreview);
			this.rpCompressAssignment.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(rpCompressAssignment_CheckAvailability);
			this.rpCompressAssignment.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(rpCompressAssignment_PreparePreview);
			// 
			// rpExpandAssignment
			// 
			this.rpExpandAssignment.ActionHintText = "";
			this.rpExpandAssignment.AutoActivate = true;
			this.rpExpandAssignment.AutoUndo = true;
			this.rpExpandAssignment.Description = "Expands a assignment to assignment in short form.";
			this.rpExpandAssignment.NeedsSelection = false;
			this.rpExpandAssignment.ProviderName = "Expand Assignment";
			this.rpExpandAssignment.Register = true;
			this.rpExpandAssignment.SupportsAsyncMode = false;
			this.rpExpandAssignment.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(rpExpandAssignment_Apply);
			this.rpExpandAssignment.HidePreview += new DevExpress.Refactor.Core.HideRefactoringPreviewEventHandler(rpExpandAssignment_HidePreview);
			this.rpExpandAssignment.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(rpExpandAssignment_CheckAvailability);
			this.rpExpandAssignment.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(rpExpandAssignment_PreparePreview);
			((System.ComponentModel.ISupportInitialize)(this.rpCompressAssignment)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.rpExpandAssignment)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
		}

		#endregion

		public override void InitializePlugIn() {
			base.InitializePlugIn();
		}
		public override void FinalizePlugIn() {
			base.FinalizePlugIn();
		}

		// Returns true if active element is Assignment in Short Form or possible to Compress.
		bool IsAvailable(LanguageElement active, bool selectionExists, SourceRange selection, AssignmentActions action) {
			// Accepts the active element itself or its nearest ancestor assignment, so an element
			// inside an operand still finds the whole statement.
			Assignment activeAssignment = GetActiveAssignment(active);
			if (activeAssignment == null)
				return false;

			if (!IsValidSelection(activeAssignment, selectionExists, selection))
				return false;

			return IsValidAssignment(activeAssignment, action);
		}

		/// <summary>
		/// Only an exact match counts: the selection must equal the range of the whole statement or
		/// of its SourceExpression. A partial selection, a larger one, an empty one, or no
		/// selection at all makes both refactorings unavailable.
		/// </summary>
		bool IsValidSelection(Statement active, bool selectionExists, SourceRange selection) {
			if (active == null || !selectionExists || selection.IsEmpty)
				return false;

			if (selection == active.Range)
				return true;

			Expression expression = active.SourceExpression;
			if (expression != null && selection == expression.Range)
				return true;

			return false;
		}

		/// <summary>
		/// An action value not listed in the switch makes the refactoring unavailable.
		/// </summary>
		bool IsValidAssignment(Assignment assignment, AssignmentActions action) {
			switch (action) {
				case AssignmentActions.Compress:
					return IsValidAssignmentForCompress(assignment);
				case AssignmentActions.Expand:
					return IsValidAssignmentForExpand(assignment);
			}
			return false;
		}

		/// <summary>
		/// Compress needs a plain "=" whose value, once outer parentheses are stripped, is a binary
		/// expression that starts with the assigned variable. For example, "x = (x * 2)" qualifies,
		/// but "x = 2 * x" does not, because only the leftmost operand is compared.
		/// </summary>
		bool IsValidAssignmentForCompress(Assignment assignment) {
			if (assignment == null || assignment.AssignmentOperator != AssignmentOperatorType.Assignment)
				return false;

			Expression expression = assignment.Expression;
			if (expression == null)
				return false;

			expression = GetExpressionWithoutBrackets(expression);
			return CheckForBinaryOperator(expression, assignment.LeftSide);
		}

		bool IsValidAssignmentForExpand(Assignment assignment) {
			if (assignment == null)
				return false;
			
			// Any compound operator can be expanded; only a plain "=" or no operator at all is
			// rejected.
			return IsValidAssignmentOperatorType(assignment.AssignmentOperator);
		}

		/// <summary>
		/// Walks down the chain of left operands and returns the operator closest to the leftmost
		/// leaf. For "a + b * c - d", parsed as "(a + (b * c)) - d", the walk visits "-" and then
		/// "+", and returns Add.
		/// </summary>
		BinaryOperatorType GetLeftPartBinaryOperator(BinaryOperatorExpression binaryOperator) {
			if (binaryOperator == null)
				return BinaryOperatorType.None;

			BinaryOperatorType operatorType = BinaryOperatorType.None;
			for (BinaryOperatorExpression expression = binaryOperator; expression != null; expression = expression.LeftSide as BinaryOperatorExpression)
				operatorType = expression.BinaryOperator;

			return operatorType;
		}

		/// <summary>
		/// Same walk as GetLeftPartBinaryOperator, but returns the leftmost operand itself, which
		/// is "a" in that example.
		/// </summary>
		Expression GetLeftElementBinaryOperator(BinaryOperatorExpression binaryOperator) {
			if (binaryOperator == null)
				return null;

			Expression expression = null;
			for (BinaryOperatorExpression operatorExpression = binaryOperator; operatorExpression != null; operatorExpression = operatorExpression.LeftSide as BinaryOperatorExpression)
				expression = operatorExpression.LeftSide;

			return expression;
		}

		/// <summary>
		/// Performs the same conversion as the preview; when the conversion yields null, the
		/// document is left untouched.
		/// </summary>
		void ApplyRefactoring(LanguageElement active, TextDocument document, AssignmentActions action) {
			Assignment activeAssignment = GetActiveAssignment(active);
			if (activeAssignment == null)
				return;

			Assignment newAssignment = null;
			switch (action) {
				case AssignmentActions.Compress:
					newAssignment = CompressAssignment(activeAssignment);
					break;
				case AssignmentActions.Expand:
					newAssignment = ExpandAssignment(activeAssignment);
					break;
			}
			if (newAssignment == null)
				return;

			ReplaceAssignment(activeAssignment, newAssignment, document);
		}

		/// <summary>
		/// Keeps the right operand of the top-level operator and turns that operator into its
		/// compound form, so "x = x + y * 2" becomes "x += y * 2". Both sides are cloned rather
		/// than taken out of the existing statement.
		/// </summary>
		Assignment CompressAssignment(Assignment activeAssignment) {
			if (activeAssignment == null || activeAssignment.LeftSide == null)
				return null;

			Expression newLeftSide = activeAssignment.LeftSide.Clone() as Expression;
			if (newLeftSide == null)
				return null;

			Expression oldExpression = GetExpressionWithoutBrackets(activeAssignment.Expression);
			BinaryOperatorExpression oldBinaryOperator = oldExpression as BinaryOperatorExpression;
			if (oldBinaryOperator == null || oldBinaryOperator.RightSide == null)
				return null;

			Expression newRightSide = oldBinaryOperator.RightSide.Clone() as Expression;
			if (newRightSide == null)
				return null;

			AssignmentOperatorType typeOperator = ConvertToAssignmentOperator(oldBinaryOperator.BinaryOperator);
			return GenerateAssignment(newLeftSide, typeOperator, newRightSide);
		}

		/// <summary>
		/// Rebuilds "x op= y" as "x = x op y", using the cloned left side both as the target and as
		/// the first operand; GetBinaryOperatorExpression adds parentheses around y where they are
		/// needed.
		/// </summary>
		Assignment ExpandAssignment(Assignment activeAssignment) {
			if (activeAssignment == null || activeAssignment.LeftSide == null || activeAssignment.Expression == null)
				return null;

			Expression newLeftSide = activeAssignment.LeftSide.Clone() as Expression;
			Expression oldRightSide = activeAssignment.Expression.Clone() as Expression;

			if (newLeftSide == null || oldRightSide == null)
				return null;

			BinaryOperatorType typeOperator = ConvertToBinaryOperator(activeAssignment.AssignmentOperator);
			BinaryOperatorExpression newRightSide = GetBinaryOperatorExpression(newLeftSide, oldRightSide, typeOperator);
			if (newRightSide == null)
				return null;

			return GenerateAssignment(newLeftSide, AssignmentOperatorType.Assignment, newRightSide);
		}

		/// <summary>
		/// Strips redundant outer parentheses from the value, so "x = x + (y)" compresses to "x +=
		/// y". If the active language supplies no builder, the result is null, which cancels Apply
		/// or the preview.
		/// </summary>
		Assignment GenerateAssignment(Expression leftSide, AssignmentOperatorType typeOperator, Expression rightSide) {
			ElementBuilder builder = SolriNex.Language.GetActiveElementBuilder();
			if (builder == null)
				return null;

			Expression newValue = GetExpressionWithoutBrackets(rightSide);
			if (newValue == null)
				return null;

			return builder.BuildAssignment(leftSide, newValue, typeOperator);
		}

		/// <summary>
		/// Wraps the right side in parentheses when it is itself a binary expression and either one
		/// of its operators binds no tighter than the new one, or the new operator has level 6. For
		/// "a *= b + c", Add has level 1 and Multiply has 0; since 1 &gt;= 0, the result is "a = a
		/// * (b + c)". For "a += b * c", 0 &lt; 1, so "a = a + b * c" needs no parentheses.
		/// </summary>
		BinaryOperatorExpression GetBinaryOperatorExpression(Expression leftSide, Expression rightSide, BinaryOperatorType typeOperator) {
			Expression bracketsRightSide = rightSide;
			if (rightSide is BinaryOperatorExpression) {
				bool needBrackets = false;
				List<BinaryOperatorType> operators = GetOperatorsFromBinaryOperator(rightSide);
				if (operators == null || operators.Count == 0)
					needBrackets = true;
				else {
					int level = GetLevelOperator(typeOperator);
					if (level == 6)
						needBrackets = true;
					foreach (BinaryOperatorType currentType in operators) {
						int currentLevel = GetLevelOperator(currentType);
						if (currentLevel >= level)
							needBrackets = true;
					}
				}

				if (needBrackets)
					bracketsRightSide = new ParenthesizedExpression(rightSide);
			}
			return new BinaryOperatorExpression(leftSide, typeOperator, bracketsRightSide);
		}

		void ReplaceAssignment(LanguageElement oldAssignment, LanguageElement newAssignment, TextDocument document) {
			if (oldAssignment == null || newAssignment == null || document == null)
				return;

			// The range and its start are copied before DeleteText; the generated text is then
			// inserted at the old start and selected, which leaves the new statement highlighted.
			SourceRange range = oldAssignment.Range.Clone();
			SourcePoint startPoint = range.Start.Clone();

			string newText = SolriNex.Language.GenerateElement(newAssignment);
			if (string.IsNullOrEmpty(newText))
				return;

			// Drops any trailing line break the generator adds, so the inserted statement does not
			// push the following code onto a new line.
			newText = SolriNex.StrUtil.RemoveLastLineTerminator(newText);

			document.DeleteText(range);
			SourceRange newRange = document.InsertText(startPoint, newText);
			SolriNex.Selection.SelectRange(newRange);
		}

		/// <summary>
		/// Unwraps nesting of any depth, so "((x + 1))" returns "x + 1"; an expression without
		/// parentheses comes back unchanged.
		/// </summary>
		Expression GetExpressionWithoutBrackets(Expression expressionWithBrackets) {
			if (expressionWithBrackets == null)
				return null;

			Expression currentExpression = expressionWithBrackets;
			while (currentExpression is ParenthesizedExpression)
				currentExpression = (currentExpression as ParenthesizedExpression).Expression;

			return currentExpression;
		}

		Assignment GetActiveAssignment(LanguageElement active) {
			if (active == null)
				return null;

			// Checks the element itself first, then searches its parents for an Assignment; null
			// input yields null.
			Assignment assignment = active as Assignment;
			if (assignment != null)
				return assignment;

			return active.GetParent(LanguageElementType.Assignment) as Assignment;
		}

		/// <summary>
		/// Lists the operators Compress accepts. In Basic, "&amp;" and "|" are refused.
		/// IntegerDivide, Exponent and Concat are never accepted here, even though
		/// ConvertToAssignmentOperator maps them.
		/// </summary>
		bool IsValidBinaryOperatorType(BinaryOperatorType operatorType) {
			switch (operatorType) {
				case BinaryOperatorType.BitwiseAnd:
				case BinaryOperatorType.BitwiseOr:
					if (SolriNex.Language.IsBasic)
						return false;
					return true;
				case BinaryOperatorType.Add:
				case BinaryOperatorType.LogicalXOr:
				case BinaryOperatorType.Divide:
				case BinaryOperatorType.Modulus:
				case BinaryOperatorType.Multiply:
				case BinaryOperatorType.Subtract:
				case BinaryOperatorType.ShiftLeft:
				case BinaryOperatorType.ShiftRight:
					return true;
				default:
					return false;
			}
		}

		bool IsValidAssignmentOperatorType(AssignmentOperatorType typeOperaror) {
			if (typeOperaror == AssignmentOperatorType.Assignment || typeOperaror == AssignmentOperatorType.None)
				return false;
			return true;
		}

		/// <summary>
		/// In Basic, "&amp;=" concatenates and "^=" raises to a power, so those two map to Concat
		/// and Exponent there. Any operator not listed yields None.
		/// </summary>
		BinaryOperatorType ConvertToBinaryOperator(AssignmentOperatorType assignmentOperator) {
			switch (assignmentOperator) {
				case AssignmentOperatorType.BitAndEquals:
					if (SolriNex.Language.IsBasic)
						return BinaryOperatorType.Concat;
					return BinaryOperatorType.BitwiseAnd;
				case AssignmentOperatorType.BitOrEquals:
					return BinaryOperatorType.BitwiseOr;
				case AssignmentOperatorType.MinusEquals:
					return BinaryOperatorType.Subtract;
				case AssignmentOperatorType.PercentEquals:
					return BinaryOperatorType.Modulus;
				case AssignmentOperatorType.PlusEquals:
					return BinaryOperatorType.Add;
				case AssignmentOperatorType.ShiftLeftEquals:
					return BinaryOperatorType.ShiftLeft;
				case AssignmentOperatorType.ShiftRightEquals:
					return BinaryOperatorType.ShiftRight;
				case AssignmentOperatorType.SlashEquals:
					return BinaryOperatorType.Divide;
				case AssignmentOperatorType.StarEquals:
					return BinaryOperatorType.Multiply;
				case AssignmentOperatorType.XorEquals:
					if (SolriNex.Language.IsBasic)
						return BinaryOperatorType.Exponent;
					return BinaryOperatorType.LogicalXOr;
				case AssignmentOperatorType.BackSlashEquals:
					return BinaryOperatorType.IntegerDivide;
			}
			return BinaryOperatorType.None;
		}

		/// <summary>
		/// Inverse of ConvertToBinaryOperator: Exponent and Concat map back to the Basic meanings
		/// of "^=" and "&amp;=", and any operator not listed yields None.
		/// </summary>
		AssignmentOperatorType ConvertToAssignmentOperator(BinaryOperatorType typeOperator) {
			switch (typeOperator) {
				case BinaryOperatorType.Add:
					return AssignmentOperatorType.PlusEquals;
				case BinaryOperatorType.BitwiseAnd:
					return AssignmentOperatorType.BitAndEquals;
				case BinaryOperatorType.BitwiseOr:
					return AssignmentOperatorType.BitOrEquals;
				case BinaryOperatorType.LogicalXOr:
					return AssignmentOperatorType.XorEquals;
				case BinaryOperatorType.Divide:
					return AssignmentOperatorType.SlashEquals;
				case BinaryOperatorType.Modulus:
					return AssignmentOperatorType.PercentEquals;
				case BinaryOperatorType.Multiply:
					return AssignmentOperatorType.StarEquals;
				case BinaryOperatorType.Subtract:
					return AssignmentOperatorType.MinusEquals;
				case BinaryOperatorType.ShiftLeft:
					return AssignmentOperatorType.ShiftLeftEquals;
				case BinaryOperatorType.ShiftRight:
					return AssignmentOperatorType.ShiftRightEquals;
				case BinaryOperatorType.IntegerDivide:
					return AssignmentOperatorType.BackSlashEquals;
				case BinaryOperatorType.Exponent:
					return AssignmentOperatorType.XorEquals;
				case BinaryOperatorType.Concat:
					return AssignmentOperatorType.BitAndEquals;
			}
			return AssignmentOperatorType.None;
		}

		/// <summary>
		/// The two sides count as the same variable only when both resolve to the same declaration
		/// and are generated as the same text (a "this" or "Me" qualifier aside; case aside in Basic).
		/// Unresolvable expressions such as literals or unknown members are never treated as equal.
		/// </summary>
		bool Compare(Expression leftSideAssignment, Expression leftSideBinary) {
			if (leftSideAssignment == null || leftSideBinary == null)
				return false;

			IElement leftAssignment = leftSideAssignment.GetDeclaration();
			IElement leftBinary = leftSideBinary.GetDeclaration();
			if (leftAssignment == null || leftBinary == null)
				return false;

			if (!leftAssignment.Equals(leftBinary))
				return false;

			// Text is compared without regard to case only in Basic; the declarations must already
			// be equal before this comparison is reached.
			return string.Compare(GetComparedText(leftSideAssignment), GetComparedText(leftSideBinary), SolriNex.Language.IsBasic) == 0;
		}

		/// <summary>
		/// A reference qualified by this or Me is compared by its bare name, so "this.count = count
		/// + 1" can still be compressed when both sides resolve to the same field.
		/// </summary>
		string GetComparedText(Expression expression) {
			ReferenceExpressionBase reference = expression as ReferenceExpressionBase;
			if (reference != null && reference.Qualifier is ThisReferenceExpression)
				return reference.Name;
			return SolriNex.Language.GenerateElement(expression);
		}

		/// <summary>
		/// Collects operators in source order: left subtree, then its own operator, then right
		/// subtree. Recursion stops at any operand that is not a BinaryOperatorExpression, such as
		/// a parenthesized group, so operators inside such an operand are not collected.
		/// </summary>
		List<BinaryOperatorType> GetOperatorsFromBinaryOperator(LanguageElement element) {
			List<BinaryOperatorType> operators = new List<BinaryOperatorType>();

			BinaryOperatorExpression binaryOperator = element as BinaryOperatorExpression;
			if (binaryOperator == null)
				return operators;

			List<BinaryOperatorType> leftOperators = GetOperatorsFromBinaryOperator(binaryOperator.LeftSide);
			List<BinaryOperatorType> rightOperators = GetOperatorsFromBinaryOperator(binaryOperator.RightSide);

			operators.AddRange(leftOperators);
			operators.Add(binaryOperator.BinaryOperator);
			operators.AddRange(rightOperators);

			return operators;
		}

		/// <summary>
		/// Smaller numbers bind tighter: multiplicative is 0, additive 1, shifts 2, "&amp;" 3, "^"
		/// 4, "|" 5. Every other operator falls into 6, including IntegerDivide, Power
		/// and Concatenation. Compress and Expand both compare these levels, so changing a value
		/// changes the result of both.
		/// </summary>
		int GetLevelOperator(BinaryOperatorType typeOperator) {
			switch (typeOperator) {
				case BinaryOperatorType.Divide:
				case BinaryOperatorType.Modulus:
				case BinaryOperatorType.Multiply:
					return 0;
				case BinaryOperatorType.Add:
				case BinaryOperatorType.Subtract:
					return 1;
				case BinaryOperatorType.ShiftLeft:
				case BinaryOperatorType.ShiftRight:
				case BinaryOperatorType.UnsignedShiftRight:
					return 2;
				case BinaryOperatorType.BitwiseAnd:
					return 3;
				case BinaryOperatorType.LogicalXOr:
					return 4;
				case BinaryOperatorType.BitwiseOr:
					return 5;
				default:
					return 6;
			}
		}

		/// <summary>
		/// Compress test: the leftmost operator must be one that IsValidBinaryOperatorType allows,
		/// no other operator in the expression may be at its precedence level or looser, and its
		/// left operand must be the assigned variable.
		/// </summary>
		bool CheckForBinaryOperator(Expression expression, Expression leftSideAssignment) {
			BinaryOperatorExpression binaryOperator = expression as BinaryOperatorExpression;
			if (binaryOperator == null)
				return false;

			BinaryOperatorType operatorType = GetLeftPartBinaryOperator(binaryOperator);
			if (!IsValidBinaryOperatorType(operatorType) || !CheckValidBinaryOperator(operatorType, binaryOperator))
				return false;

			Expression leftElement = GetLeftElementBinaryOperator(binaryOperator);
			if (leftSideAssignment == null || leftElement == null)
				return false;

			return Compare(leftSideAssignment, leftElement);
		}

		/// <summary>
		/// Counts operators whose level is greater than or equal to that of the leftmost operator,
		/// which itself always counts, and fails on the second match. "a + b * c" gives levels 1
		/// and 0, one match, so it passes; "a + b - c" gives 1 and 1 and fails, as does "a * b +
		/// c", where 0 and 1 are both &gt;= 0.
		/// </summary>
		bool CheckValidBinaryOperator(BinaryOperatorType typeOperator, BinaryOperatorExpression binaryOperator) {
			List<BinaryOperatorType> typeOperators = GetOperatorsFromBinaryOperator(binaryOperator);
			if (typeOperators == null || typeOperators.Count == 0)
				return false;

			int level = GetLevelOperator(typeOperator);
			bool isChangeLevel = false;
			for (int i = 0; i < typeOperators.Count; i++) {
				int currentLevel = GetLevelOperator(typeOperators[i]);
				if (currentLevel >= level) {
					if (isChangeLevel)
						return false;
					isChangeLevel = true;
				}
			}
			return true;
		}

		/// <summary>
		/// The four handlers of each provider differ only in the AssignmentActions value they pass
		/// on.
		/// </summary>
		void rpCompressAssignment_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea) {
			ea.Available = IsAvailable(ea.Element, ea.Selection.Exists, ea.SelectionRange, AssignmentActions.Compress);
		}

		void rpCompressAssignment_Apply(object sender, ApplyContentEventArgs ea) {
			ApplyRefactoring(ea.Element, ea.TextDocument, AssignmentActions.Compress);
		}

		void rpCompressAssignment_PreparePreview(object sender, PrepareContentPreviewEventArgs ea) {
			PreparePreview(ea.Element, ea.TextView, AssignmentActions.Compress);
		}

		void rpCompressAssignment_HidePreview(object sender, HideContentPreviewEventArgs ea) {
			HidePreview(ea.TextView);
		}

		void rpExpandAssignment_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea) {
			ea.Available = IsAvailable(ea.Element, ea.Selection.Exists, ea.SelectionRange, AssignmentActions.Expand);
		}

		void rpExpandAssignment_Apply(object sender, ApplyContentEventArgs ea) {
			ApplyRefactoring(ea.Element, ea.TextDocument, AssignmentActions.Expand);
		}

		void rpExpandAssignment_PreparePreview(object sender, PrepareContentPreviewEventArgs ea) {
			PreparePreview(ea.Element, ea.TextView, AssignmentActions.Expand);
		}

		void rpExpandAssignment_HidePreview(object sender, HideContentPreviewEventArgs ea) {
			HidePreview(ea.TextView);
		}

		/// <summary>
		/// Builds the same replacement as Apply, stores the old statement's range for
		/// strike-through painting, then shows the generated text in a floating window. Nothing is
		/// shown when the conversion returns null.
		/// </summary>
		void PreparePreview(LanguageElement active, TextView textView, AssignmentActions action) {
			Assignment activeAssignment = GetActiveAssignment(active);
			if (activeAssignment == null)
				return;

			Assignment newAssignment = null;
			string textPreview;
			switch (action) {
				case AssignmentActions.Compress:
					newAssignment = CompressAssignment(activeAssignment);
					break;
				case AssignmentActions.Expand:
					newAssignment = ExpandAssignment(activeAssignment);
					break;
			}
			if (newAssignment == null)
				return;

			textPreview = SolriNex.Language.GenerateElement(newAssignment);
			textPreview = SolriNex.StrUtil.RemoveLastLineTerminator(textPreview);

			_PreviewRange = activeAssignment.Range;
			ShowPreview(textView, textPreview);
		}

		void ShowPreview(TextView textView, string textPreview) {
			// The flag lets repeated previews share one paint subscription. Invalidating the
			// stored range forces a repaint, which draws the strike-through before the window
			// opens.
			if (!_HandlingEditorForegroundPaint) {
				_HandlingEditorForegroundPaint = true;
				EventNexus.EditorPaintForeground += EventNexus_EditorPaintForeground;
			}
			InvalidatePreviews(textView);
			CreatePreviewWindow(textView, textPreview);
		}

		/// <summary>
		/// The range is invalidated before it is cleared, because InvalidatePreviews does nothing
		/// for an empty range, and the struck-through text would otherwise stay on screen.
		/// </summary>
		void HidePreview(TextView textView) {
			if (_PreviewWindow != null) {
				_PreviewWindow.HidePreview();
				_PreviewWindow = null;
			}
			if (_HandlingEditorForegroundPaint) {
				_HandlingEditorForegroundPaint = false;
				EventNexus.EditorPaintForeground -= EventNexus_EditorPaintForeground;
			}
			InvalidatePreviews(textView);
			_PreviewRange = SourceRange.Empty;
		}

		void InvalidatePreviews(TextView textView) {
			if (_PreviewRange.IsEmpty)
				return;

			// Rectangle.Inflate grows each side, so the repainted area extends two space widths to
			// the left and right and one line height above and below the statement.
			int spaceWidth = textView.SpaceWidth * 2;
			int lineHeight = textView.LineHeight;

			Rectangle invalidatedRectangle = textView.GetRectangleFromRange(_PreviewRange);
			invalidatedRectangle.Inflate(spaceWidth, lineHeight);
			textView.Invalidate(invalidatedRectangle);
		}

		/// <summary>
		/// Runs on every editor foreground paint while subscribed, and strikes through the
		/// statement that the refactoring would replace.
		/// </summary>
		void EventNexus_EditorPaintForeground(EditorPaintEventArgs ea) {
			if (_PreviewRange.IsEmpty)
				return;

			using (StrikeThrough highlighter = new StrikeThrough()) {
				highlighter.TextView = ea.TextView;
				highlighter.FillColor = DevExpress.Refactor.Core.RefactorColors.StrikeThrough;
				highlighter.Range = _PreviewRange;
				highlighter.Paint(ea.Graphics);
			}
		}

		void CreatePreviewWindow(TextView textView, string textPreview) {
			if (textPreview == null)
				return;
			// The window is anchored at the top line of the statement being replaced.
			_PreviewWindow = new CodePreviewWindow(textView, _PreviewRange.Top);
			_PreviewWindow.AddCode(textPreview);
			_PreviewWindow.ShowPreview();
		}

		public ConvertAssignmentPlugIn() {
			// Required for Visual Studio Designer support
			InitializeComponent();

			// Set user-visible name on ALL RefactoringProviders, ActionProviders, and ToolProviders.
			LoadUserInterfaceText();
		}
		/// <summary>
		/// Overwrites the names and descriptions set in InitializeComponent with localized text.
		/// </summary>
		public void LoadUserInterfaceText() {
			// Respecting the user's language, set each visible component's text.
			this.rpCompressAssignment.DisplayName = DevExpress.Refactor.Core.UI.CompressAssignment.Name;
			this.rpCompressAssignment.Description = DevExpress.Refactor.Core.UI.CompressAssignment.Description;

			this.rpExpandAssignment.DisplayName = DevExpress.Refactor.Core.UI.ExpandAssignment.Name;
			this.rpExpandAssignment.Description = DevExpress.Refactor.Core.UI.ExpandAssignment.Description;
		}

		/// <summary>
		/// Disposing the container also disposes both refactoring providers that
		/// InitializeComponent created in it.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}
	}
}
