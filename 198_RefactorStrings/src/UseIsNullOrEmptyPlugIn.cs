/*
 * Offers two editor code actions that rewrite string tests, such as a null comparison combined
 * with an emptiness comparison on the same reference, into a call to String.IsNullOrEmpty.
 * Availability checks, previews and application share one pipeline. Candidate checks are gathered
 * from the selection, from the head of an if statement under the caret, or from the enclosing
 * logical expression, and are then filtered by a ConditionCheckMode. The topmost logical
 * expression is then cloned, rewritten node by node and regenerated as text that replaces the
 * original range. The refactoring provider runs in NullAndEmpty mode, and the code provider runs
 * in NullOrEmpty mode, where it is marked available only when the stricter mode finds nothing;
 * preview fields are shared between the prepare and hide handlers, so a hide must follow a prepare
 * to drop the paint subscription.
 */
using System;
using System.ComponentModel;
using System.Drawing;

using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.UserControls;

using DevExpress.Refactor.Core;

namespace Refactor_Strings {
	public class UseIsNullOrEmptyPlugIn : StandardPlugIn {
		private DevExpress.Refactor.Core.RefactoringProvider rpUseIsNullOrEmpty;
		private System.ComponentModel.IContainer components;
		private DevExpress.SolriNex.Core.CodeProvider cpUseIsNullOrEmpty;
		/// <summary>
		/// Lazily filled by the ElementBuilder property and reset to null by InitializeFields
		/// before every availability check.
		/// </summary>
		private ElementBuilder _ElementBuilder;

		public UseIsNullOrEmptyPlugIn() {
			//
			// Required for Windows.Forms Class Composition Designer support
			//
			InitializeComponent();
			// Must run after InitializeComponent: the providers are created there, and the
			// designer assigns its own text, which this call then overwrites.
			LoadUserInterfaceText();
		}

		/// <summary>
		/// Only the refactoring provider gets these texts; the code provider keeps the strings set
		/// in InitializeComponent.
		/// </summary>
		public void LoadUserInterfaceText() {
			rpUseIsNullOrEmpty.ActionHintText = DevExpress.Refactor.Core.UI.UseIsNullOrEmpty.Name;
			rpUseIsNullOrEmpty.Description = DevExpress.Refactor.Core.UI.UseIsNullOrEmpty.Description;
			rpUseIsNullOrEmpty.DisplayName = DevExpress.Refactor.Core.UI.UseIsNullOrEmpty.Name;
		}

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

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UseIsNullOrEmptyPlugIn));
			this.rpUseIsNullOrEmpty = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
			this.cpUseIsNullOrEmpty = new DevExpress.SolriNex.Core.CodeProvider(this.components);
			((System.ComponentModel.ISupportInitialize)(this.rpUseIsNullOrEmpty)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cpUseIsNullOrEmpty)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			// 
			// rpUseIsNullOrEmpty
			// 
			this.rpUseIsNullOrEmpty.ActionHintText = "$Use IsNullOrEmpty";
			this.rpUseIsNullOrEmpty.AutoActivate = true;
			this.rpUseIsNullOrEmpty.AutoUndo = true;
			this.rpUseIsNullOrEmpty.Description = "Converts one or more expressions that test a string for null or empty values into" +
				" a single call to String.IsNullOrEmpty.";
			this.rpUseIsNullOrEmpty.Image = ((System.Drawing.Bitmap)(resources.GetObject("rpUseIsNullOrEmpty.Image")));
			this.rpUseIsNullOrEmpty.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(254)))), ((int)(((byte)(0)))));
			this.rpUseIsNullOrEmpty.NeedsSelection = false;
			this.rpUseIsNullOrEmpty.ProviderName = "Use IsNullOrEmpty";
			this.rpUseIsNullOrEmpty.Register = true;
			this.rpUseIsNullOrEmpty.SupportsAsyncMode = false;
			this.rpUseIsNullOrEmpty.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpUseIsNullOrEmpty_Apply);
			this.rpUseIsNullOrEmpty.HidePreview += new DevExpress.Refactor.Core.HideRefactoringPreviewEventHandler(this.rpUseIsNullOrEmpty_HidePreview);
			this.rpUseIsNullOrEmpty.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpUseIsNullOrEmpty_CheckAvailability);
			this.rpUseIsNullOrEmpty.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpUseIsNullOrEmpty_PreparePreview);
			// 
			// cpUseIsNullOrEmpty
			// 
			this.cpUseIsNullOrEmpty.ActionHintText = "Use IsNullOrEmpty";
			this.cpUseIsNullOrEmpty.AutoActivate = true;
			this.cpUseIsNullOrEmpty.AutoUndo = true;
			this.cpUseIsNullOrEmpty.Description = "Converts one or more expressions that test a string for null or empty values into" +
				" a single call to String.IsNullOrEmpty.";
			this.cpUseIsNullOrEmpty.DisplayName = "Use IsNullOrEmpty";
			this.cpUseIsNullOrEmpty.Image = ((System.Drawing.Bitmap)(resources.GetObject("cpUseIsNullOrEmpty.Image")));
			this.cpUseIsNullOrEmpty.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(254)))), ((int)(((byte)(0)))));
			this.cpUseIsNullOrEmpty.NeedsSelection = false;
			this.cpUseIsNullOrEmpty.ProviderName = "Use IsNullOrEmpty (cp)";
			this.cpUseIsNullOrEmpty.Register = true;
			this.cpUseIsNullOrEmpty.SupportsAsyncMode = false;
			this.cpUseIsNullOrEmpty.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.cpUseIsNullOrEmpty_Apply);
			this.cpUseIsNullOrEmpty.HidePreview += new DevExpress.Refactor.Core.HideRefactoringPreviewEventHandler(this.rpUseIsNullOrEmpty_HidePreview);
			this.cpUseIsNullOrEmpty.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.cpUseIsNullOrEmpty_CheckAvailability);
			this.cpUseIsNullOrEmpty.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.cpUseIsNullOrEmpty_PreparePreview);
			((System.ComponentModel.ISupportInitialize)(this.rpUseIsNullOrEmpty)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cpUseIsNullOrEmpty)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
		}
		#endregion

		#region Integrity Check

		/// <summary>
		/// Accepts the caret only between the start of the if statement and the start of its
		/// condition, excluding the condition's first point. For "if (s == null)" starting at
		/// column 1 with the condition at column 5, columns 1 to 4 qualify and column 5 does not.
		/// </summary>
		private bool IsValidCaretLocation(If activeIf, SourcePoint caretPos) {
			if (activeIf == null || activeIf.Expression == null || caretPos == SourcePoint.Empty)
				return false;
			SourcePoint ifConditionStart = activeIf.Expression.Range.Start;
			SourceRange ifActionsRange = new SourceRange(activeIf.Range.Start, ifConditionStart);
			if (ifActionsRange.Contains(caretPos) && ifConditionStart.Equals(caretPos) == false) // SourceRange.Contains question fix
				return true;
			else
				return false;
		}
		#endregion //IntegrityCheck
		#region Collection Fillers

		/// <summary>
		/// Wraps the comparison in a NullOrEmptyCheck and drops it when unrecognized. With a
		/// non-empty selection, the check is kept only if its whole range lies inside the
		/// selection.
		/// </summary>
		private void AddFromRelationalOperation(NullOrEmptyCheckCollection result, RelationalOperation relationalOperation, SourceRange selectionRange) {
			if (result == null || relationalOperation == null)
				return;
			NullOrEmptyCheck check = new NullOrEmptyCheck(relationalOperation);
			if (check.IsValid == false)
				return;
			if (selectionRange.IsEmpty || selectionRange.Contains(check.Range))
				result.Add(check);
		}
		/// <summary>
		/// Both sides are searched recursively whatever the operator, so a chain like "a &amp;&amp;
		/// b || c" flattens into one list of leaf checks.
		/// </summary>
		private void AddFromLogicalOperation(NullOrEmptyCheckCollection result, LogicalOperation logicalOperation, SourceRange selectionRange) {
			if (result == null || logicalOperation == null)
				return;
			Expression leftOperation = logicalOperation.LeftSide;
			Expression rightOperation = logicalOperation.RightSide;
			AddFromAnyOperation(result, leftOperation, selectionRange);
			AddFromAnyOperation(result, rightOperation, selectionRange);
		}
		/// <summary>
		/// Same acceptance rules as AddFromRelationalOperation, applied to type checks.
		/// </summary>
		private void AddFromTypeCheckOperation(NullOrEmptyCheckCollection result, TypeCheck typeCheckOperation, SourceRange selectionRange) {
			if (result == null || typeCheckOperation == null)
				return;
			NullOrEmptyCheck check = new NullOrEmptyCheck(typeCheckOperation);
			if (check.IsValid == false)
				return;
			if (selectionRange.IsEmpty || selectionRange.Contains(check.Range))
				result.Add(check);
		}
		
		/// <summary>
		/// Passing SourceRange.Empty disables the selection filter, so every recognized check is
		/// added.
		/// </summary>
		private void AddFromAnyOperation(NullOrEmptyCheckCollection result, LanguageElement currentOperation) {
			AddFromAnyOperation(result, currentOperation, SourceRange.Empty);
		}
		
		/// <summary>
		/// Dispatches on element kind; parentheses are unwrapped, and any other element kind, such
		/// as a method call or literal, contributes nothing.
		/// </summary>
		private void AddFromAnyOperation(NullOrEmptyCheckCollection result, LanguageElement currentOperation, SourceRange selectionRange) {
			if (result == null || currentOperation == null)
				return;
			if (currentOperation is LogicalOperation)
				AddFromLogicalOperation(result, (LogicalOperation) currentOperation, selectionRange);
			else if (currentOperation is RelationalOperation)
				AddFromRelationalOperation(result, (RelationalOperation) currentOperation, selectionRange);
			else if (currentOperation is TypeCheck)
				AddFromTypeCheckOperation(result, (TypeCheck) currentOperation, selectionRange);
			else if (currentOperation is ParenthesizedExpression)
				AddFromAnyOperation(result, ((ParenthesizedExpression) currentOperation).Expression, selectionRange);
		}
		/// <summary>
		/// Starts from the topmost logical expression around the active element, not from the
		/// selection, and relies on the range filter to trim the result to the selection.
		/// </summary>
		private void AddElementsFromSelection(NullOrEmptyCheckCollection result, LanguageElement active, SourceRange selectionRange) {
			if (result == null || active == null)
				return;
			LanguageElement topEl = GetTopLogicalOperationElement(active);
			if (topEl == null)
				return;
			AddFromAnyOperation(result, topEl, selectionRange);
		}
		/// <summary>
		/// The caret is only checked for emptiness here; the whole if condition is gathered without
		/// a range filter.
		/// </summary>
		private void AddElementsFromIfStatement(NullOrEmptyCheckCollection result, If ifStatement, SourcePoint caret) {
			if (result == null || ifStatement == null || caret == SourcePoint.Empty)
				return;
			if (ifStatement.Expression == null)
				return;
			AddFromAnyOperation(result, ifStatement.Expression);
		}
		/// <summary>
		/// Gathers every check in the topmost logical expression with no selection filter;
		/// RemoveInvalidNullElements also uses this to see checks outside the selection.
		/// </summary>
		private void AddElementsFromActive(NullOrEmptyCheckCollection result, LanguageElement active) {
			if (result == null || active == null)
				return;
			LanguageElement topEl = GetTopLogicalOperationElement(active);
			if (topEl == null)
				return;
			AddFromAnyOperation(result, topEl);
		}
		#endregion

		#region NullOrEmtyCheck Array Refinements

		/// <summary>
		/// Used for a null check whose operator is equality: a partner qualifies if it is
		/// IntReferenceAndZero with == or &lt;=, IntReferenceAndOne with &lt;, or
		/// StringReferenceEmpty with ==; any other type or operator is rejected.
		/// </summary>
		private bool IsValidEqualityCheckExists(NullOrEmptyCheck check) {
			if (check == null)
				return false;
			switch(check.CheckType) {
				case NullOrEmptyCheckType.IntReferenceAndZero:
					if (check.Operator == RelationalOperator.Equality || check.Operator == RelationalOperator.LessOrEqual)
						return true;
					break;
				case NullOrEmptyCheckType.IntReferenceAndOne:
					if (check.Operator == RelationalOperator.LessThan)
						return true;
					break;
				case NullOrEmptyCheckType.StringReferenceEmpty:
					if (check.Operator == RelationalOperator.Equality)
						return true;
					break;
			}
			return false;
		}
		/// <summary>
		/// Used for a null check whose operator is inequality: only IntReferenceAndZero with &gt;
		/// or !=, or StringReferenceEmpty with !=, qualifies; IntReferenceAndOne never does here.
		/// </summary>
		private bool IsValidInequalityCheckExists(NullOrEmptyCheck check) {
			if (check == null)
				return false;
			switch(check.CheckType) {
				case NullOrEmptyCheckType.IntReferenceAndZero:
					if (check.Operator == RelationalOperator.GreaterThan || check.Operator == RelationalOperator.Inequality)
						return true;
					break;
				case NullOrEmptyCheckType.StringReferenceEmpty:
					if (check.Operator == RelationalOperator.Inequality)
						return true;
					break;
			}
			return false;
		}
		/// <summary>
		/// Reference names are compared as exact strings. The null check's own operator selects
		/// which partner table applies, and any operator other than == or != yields false.
		/// </summary>
		private bool AppropriateNullOrEmptyCheckExists(NullOrEmptyCheckCollection coll, NullOrEmptyCheck nullCheck) {
			if (coll == null || nullCheck == null)
				return false;
			foreach(NullOrEmptyCheck check in coll) {
				if (check.ReferenceName != nullCheck.ReferenceName)
					continue;
				if (nullCheck.Operator == RelationalOperator.Equality && IsValidEqualityCheckExists(check))
					return true;
				if (nullCheck.Operator == RelationalOperator.Inequality && IsValidInequalityCheckExists(check))
					return true;
			}
			return false;
		}

		#endregion //NulOrEmptyCheck Array Optimization

		#region NullOrEmptyCheckCollection Filteration

		/// <summary>
		/// Two checks count as the same when both Range and ReferenceName match.
		/// </summary>
		private bool CheckExistsInCollection(NullOrEmptyCheckCollection coll, NullOrEmptyCheck check) {
			if (coll == null || check == null)
				return false;
			foreach(NullOrEmptyCheck nullCheck in coll) {
				if (nullCheck.Range == check.Range && nullCheck.ReferenceName == check.ReferenceName)
					return true;
			}
			return false;
		}
		/// <summary>
		/// Returns the members of allElements, in their order, that also appear in coll by range
		/// and name.
		/// </summary>
		private NullOrEmptyCheckCollection FilterSelectedElements(NullOrEmptyCheckCollection coll, NullOrEmptyCheckCollection allElements) {
			NullOrEmptyCheckCollection result = new NullOrEmptyCheckCollection();
			if (coll == null || allElements == null)
				return result;
			foreach(NullOrEmptyCheck check in allElements) {
				if (CheckExistsInCollection(coll, check))
					result.Add(check);
			}
			return result;
		}
		/// <summary>
		/// Recomputes checks from the whole top expression, so partners outside the selection still
		/// count. In NullAndEmpty mode, a null check survives only with a matching partner, and any
		/// other check survives only if coll holds a null check on the same name; in NullOrEmpty
		/// mode, all survive. For example, "s == null || s == """ keeps both checks, while "s ==
		/// """ alone is dropped in NullAndEmpty mode.
		/// </summary>
		private NullOrEmptyCheckCollection RemoveInvalidNullElements(NullOrEmptyCheckCollection coll, LanguageElement active, ConditionCheckMode mode) {
			NullOrEmptyCheckCollection result = new NullOrEmptyCheckCollection();
			if (coll == null)
				return result;
			NullOrEmptyCheckCollection activeElements = new NullOrEmptyCheckCollection();
			AddElementsFromActive(activeElements, active);
			foreach (NullOrEmptyCheck nullCheck in activeElements) {
				if (nullCheck.CheckType == NullOrEmptyCheckType.StringReferenceNull) {
					if (mode == ConditionCheckMode.NullAndEmpty && AppropriateNullOrEmptyCheckExists(activeElements, nullCheck) == false) // eliminates check if non-combined with lenth or string check
						continue;
					// ...but keeps it if combinedd with another ==length or string==
					result.Add(nullCheck);
					// Null checks are decided above, so the search below is only for non-null
					// checks.
					continue;
				}
				// This search looks in coll, the originally gathered set, not in activeElements,
				// so a null check outside the selection does not validate this check.
				bool bNullCheckExists = false;
				foreach (NullOrEmptyCheck validNullCheck in coll) {
					if (validNullCheck.ReferenceName == nullCheck.ReferenceName && validNullCheck.CheckType == NullOrEmptyCheckType.StringReferenceNull) {
						bNullCheckExists = true;
						break;
					}
				}
				if (mode == ConditionCheckMode.NullAndEmpty && bNullCheckExists == false)
					continue;
				result.Add(nullCheck);
			}
			// Intersecting with coll removes checks that were seen only through activeElements,
			// leaving only those inside the selection or if condition.
			return FilterSelectedElements(coll, result);
		}

		#endregion //NullOrEmptyCheckCollection Filteration

		#region Refactoring Avilability Determination
		
		/// <summary>
		/// When the caret is in an if statement but outside its head, nothing is returned rather
		/// than falling back to the enclosing expression.
		/// </summary>
		private NullOrEmptyCheckCollection GetNullOrEmptyChecksToConvert(TextViewSelection selection, SourcePoint caretPos,
			LanguageElement active, ConditionCheckMode mode) {

			NullOrEmptyCheckCollection result = new NullOrEmptyCheckCollection();
			if (selection == null || caretPos == SourcePoint.Empty || active == null)
				return result;
			if (selection.Exists)
				AddElementsFromSelection(result, active, selection.Range);
			else if (active is If) {
				if (IsValidCaretLocation((If) active, caretPos))
					AddElementsFromIfStatement(result, (If) active, caretPos);
				else
					return result;
			}
			else
				AddElementsFromActive(result, active);

			return RemoveInvalidNullElements(result, active, mode);
		}
		
		private ExpressionCollection GetExpressionColllection(LanguageElement element) {
			ExpressionCollection result = new ExpressionCollection();
			if (element == null)
				return result;

			return result;
		}
		
		/// <summary>
		/// Reports Available only when the host version check passes and at least one convertible
		/// check remains after filtering.
		/// </summary>
		private RefactoringAvailability GetAvailability(CheckAvailabilityEventArgs ea, ConditionCheckMode mode) {
			if (ea == null)
				return RefactoringAvailability.None;
			if (SolriNex.VSSettings.VersionAtLeast(VisualStudioVersion.VS2005) == false)
				return RefactoringAvailability.None;
			NullOrEmptyCheckCollection checks = GetNullOrEmptyChecksToConvert(
				ea.TextView.Selection, ea.Caret, ea.Element, mode);
			if (checks == null || checks.Count < 1)
				return RefactoringAvailability.None;
			return RefactoringAvailability.Available;
		}
		
		#endregion //Refactoring Availability Determination
		#region Refactoring Actions
		
		/// <summary>
		/// Matches by exact range and marks the matched check as used before returning it.
		/// </summary>
		private NullOrEmptyCheck GetNullOrEmptyCheckByRange(NullOrEmptyCheckCollection collection, SourceRange range) {
			if (collection == null || collection.Count == 0 || range == SourceRange.Empty)
				return null;
			for(int i = 0; i < collection.Count; i++) {
				NullOrEmptyCheck check = collection[i];
				if (check.Range.Equals(range)) {
					check.IsUsed = true;
					collection[i] = check;
					return check;
				}
			}
			return null;
		}
		
		private bool IsNullOrEmtyCheckUsed(NullOrEmptyCheckCollection collection, NullOrEmptyCheck nullCheck) {
			if (collection == null || nullCheck == null)
				return false;
			for(int i = 0; i < collection.Count; i++) {
				NullOrEmptyCheck check = collection[i];
				if (check.ReferenceName == nullCheck.ReferenceName && check.IsInvertion == nullCheck.IsInvertion
					&& check.Range != nullCheck.Range && check.IsUsed)
					return true;
			}
			return false;
		}
		/// <summary>
		/// Returns true for a null check on a name that also has a non-null check in a different
		/// parent logical operation.
		/// </summary>
		private bool IsDuplicateNullCheck(NullOrEmptyCheckCollection collection, NullOrEmptyCheck check) {
			if (collection == null || check == null)
				return false;
			// (str != null) OR (str.Lengh < 0) -> the first element
			// (str != null) OR (str == "") -> the first element
			// combination does not matter
			if (check.CheckType == NullOrEmptyCheckType.StringReferenceNull) {
				foreach (NullOrEmptyCheck validCheck in collection) {
					if (validCheck.ReferenceName == check.ReferenceName && validCheck.Range != check.Range
						&& validCheck.CheckType != NullOrEmptyCheckType.StringReferenceNull && validCheck.ParentLogicalOperationRange != check.ParentLogicalOperationRange)
						return true;
				}
			}
			return false;
		}
		
		private Expression GetMethodCallExpression(NullOrEmptyCheckCollection collection, NullOrEmptyCheck check) {
			if (collection == null || check == null)
				return null;
			// A duplicate null check is replaced by the language's null reference expression
			// instead of a second IsNullOrEmpty call.
			if (IsDuplicateNullCheck(collection, check))
				return SolriNex.Language.GetNullReferenceExpression();	
			string code = check.ReferenceName;
			if (SolriNex.StrUtil.IsNullOrEmpty(code))
				return null;
			
			MethodCallExpression mce;
			// With "." as the type access operator, this builds the name "String.IsNullOrEmpty".
			string methodCallName = string.Format("String{0}IsNullOrEmpty", SolriNex.Language.TypeAccessOperator);
			mce = ElementBuilder.BuildMethodCallExpression(methodCallName);
			Expression expr = new SnippetExpression(code);
			// For an indexer reference, the snippet is wrapped in an indexer expression carrying
			// the original arguments, so the call receives the element rather than the collection.
			if (check.IsIndexer && check.IndexerArguments != null) {
				expr = new IndexerExpression(expr);
				((IndexerExpression) expr).Arguments = check.IndexerArguments;
			}
			mce.Arguments.Add(expr);

			// Checks flagged IsInvertion get the call wrapped in a logical inversion.
			if (check.IsInvertion)
				return new LogicalInversion(mce);
			else
				return mce;
		}
		
		/// <summary>
		/// When the expression has no parent, only the ref variable changes, and the caller
		/// generates code from that new value; otherwise the parent swaps the node in the tree.
		/// </summary>
		private void ReplaceNodeWithMethodCall(ref Expression expression, Expression methodCall) {
			if (expression == null || methodCall == null)
				return;
			LanguageElement parent = expression.Parent;
			if (parent == null) {
				expression = methodCall;
				return;
			}
			if (expression.IsDetailNode)
				parent.ReplaceDetailNode(expression, methodCall);
			else
				parent.ReplaceNode(expression, methodCall);
		}
		
        /// <summary>
        /// Only expressions whose exact range matches a gathered check are converted; any other
        /// comparison is left untouched.
        /// </summary>
        private void ConvertRelationalOperationExpression(NullOrEmptyCheckCollection collection, ref Expression expression) {
		    if(collection == null || expression == null) return;
		    var nullOrEmptyCheckByRange = GetNullOrEmptyCheckByRange(collection, expression.Range);
		    if(nullOrEmptyCheckByRange == null) return;
		    var methodCallExpression = GetMethodCallExpression(collection, nullOrEmptyCheckByRange);
		    if(methodCallExpression == null) return;
		    ReplaceNodeWithMethodCall(ref expression, methodCallExpression);
		}

		/// <summary>
		/// The children are replaced in place through their parent, so the strings returned by the
		/// recursive calls are not needed.
		/// </summary>
		private void ConvertLogicalOperationExpression(NullOrEmptyCheckCollection collection, LogicalOperation expression) {
			if (collection == null || expression == null)
				return;
			Expression leftExpr = expression.LeftSide;
			Expression rightExpr = expression.RightSide;
		    if(leftExpr == null || rightExpr == null) return;
		    ConvertToIsNullOrEmptyCall( collection, leftExpr);
		    ConvertToIsNullOrEmptyCall( collection, rightExpr);
		}
		
		/// <summary>
		/// Recurses through logical and parenthesized expressions; only the outermost call's string
		/// is used by GetIsNullOrEmptyCall, and nested calls return early when the collection is
		/// empty.
		/// </summary>
		private string ConvertToIsNullOrEmptyCall(NullOrEmptyCheckCollection collection, Expression expression) {
			if (expression == null || collection == null || collection.Count < 1) 
				return string.Empty;

			if (expression is RelationalOperation || expression is TypeCheck)
				ConvertRelationalOperationExpression(collection, ref expression);
			else if (expression is LogicalOperation)
				ConvertLogicalOperationExpression(collection, (LogicalOperation) expression);
			else if (expression is ParenthesizedExpression)
				ConvertToIsNullOrEmptyCall(collection, ((ParenthesizedExpression) expression).Expression);

			// Simplify runs after all replacements, so it sees the tree with the method calls
			// already in it.
			expression = expression.Simplify();

			// The trailing line terminator is removed below so the text can be inserted inline
			// where the expression was deleted.
			string result = SolriNex.Language.GenerateElement(expression); // The "GenerateElement" method generates a string that represents the passed element.
			return SolriNex.StrUtil.RemoveLastLineTerminator(result);
		}
		
		private Expression GetTopLogicalOperationElement(LanguageElement active) {
			return NullOrEmptyUtils.GetTopLogicalOperationElement(active);
		}
		
		private void ReplaceStringChecks(TextDocument document, LanguageElement topElement, string isNullOrEmptyCall) {
			if (document == null || topElement == null || isNullOrEmptyCall == null)
				return;
            SourcePoint insertPosition;
			SourcePoint elementInsertPosition = topElement.Range.Start; // Remember insert position
			// The start is copied into a separate point before the range's text is deleted, and
			// the insertion uses that copy.
			insertPosition = elementInsertPosition.Clone();
			document.DeleteText(topElement.Range);
			document.InsertText(insertPosition, isNullOrEmptyCall);
		}
		
		/// <summary>
		/// The conversion works on a clone of the top expression, so the parsed tree stays
		/// unchanged; the document edit is done separately by ReplaceStringChecks.
		/// </summary>
		private string GetIsNullOrEmptyCall(TextViewSelection selection, SourcePoint caretPos,
			LanguageElement active, ConditionCheckMode mode, out Expression topElement) {

			topElement = null;
			NullOrEmptyCheckCollection checks = GetNullOrEmptyChecksToConvert(
				 selection, caretPos, active, mode);
			if (checks == null || checks.Count < 1)
				return string.Empty;
			// A non-empty checks set implies this is non-null: RemoveInvalidNullElements yields
			// nothing when no top logical element exists.
			topElement = GetTopLogicalOperationElement(active);
			topElement = (Expression) topElement.Clone();
			return ConvertToIsNullOrEmptyCall(checks, topElement);
		}
		
		private void DeclareNamespaceReference() {
			// does nothing since it uses neither namespace nor alias references
		}

		/// <summary>
		/// When no checks are found, topElement stays null and ReplaceStringChecks returns without
		/// editing.
		/// </summary>
		private void ApplyRefactoring(ApplyRefactoringEventArgs ea, ConditionCheckMode mode) {
			Expression topElement;
			string isNullOrEmptyCall = GetIsNullOrEmptyCall(
				ea.TextView.Selection, ea.Caret, ea.Element, mode, out topElement);
			ReplaceStringChecks(ea.TextDocument, topElement, isNullOrEmptyCall);
			DeclareNamespaceReference();
		}
		
		/// <summary>
		/// Clearing the cache makes the next ElementBuilder access fetch the active builder again.
		/// </summary>
		private void InitializeFields() {
			_ElementBuilder = null;
		}

		private ElementBuilder ElementBuilder { // internal helper
			get {
				// ElementBuilder caches individual elements, so for best
				// performance, keep around a local instance rather than
				// getting it from SolriNex.Language during every method call.
				if (_ElementBuilder == null)
					_ElementBuilder = SolriNex.Language.GetActiveElementBuilder();
				return _ElementBuilder;
			}
		}
		#endregion // Refactoring Actions

		/// <summary>
		/// NullAndEmpty requires a null test paired with an emptiness test on the same reference;
		/// NullOrEmpty accepts any single recognized check.
		/// </summary>
		private enum ConditionCheckMode {
			NullAndEmpty,
			NullOrEmpty
		}

		/// <summary>
		/// Ensures the paint handler is subscribed at most once between a prepare and a hide.
		/// </summary>
		private bool _HandlingEditorForegroundPaint;
		private void rpUseIsNullOrEmpty_CheckAvailability(object sender, CheckAvailabilityEventArgs ea) {
			InitializeFields();
			ea.Availability = GetAvailability (ea, ConditionCheckMode.NullAndEmpty);
		}

		private void rpUseIsNullOrEmpty_Apply(object sender, ApplyRefactoringEventArgs ea) {
			ApplyRefactoring (ea, ConditionCheckMode.NullAndEmpty);
		}
		//--------------------------------Preview------------------
		CodePreviewWindow _CodePreviewWindow;
		/// <summary>
		/// Range struck through by the paint handler and invalidated on the screen; it is cleared
		/// on hide.
		/// </summary>
		SourceRange _ExpressionRange;
		/// <summary>
		/// Hides any earlier window first, so only one preview is shown, placed at the top of the
		/// expression range.
		/// </summary>
		private void CreateCodePreviewWindow(RefactoringPreviewEventArgs ea, string isNullOrEmptyCall) {
			if (SolriNex.StrUtil.IsNullOrEmpty(isNullOrEmptyCall))
				return;
			if (_CodePreviewWindow != null)
				_CodePreviewWindow.HidePreview();
			_CodePreviewWindow = new CodePreviewWindow(ea.TextView, _ExpressionRange.Top);
			_CodePreviewWindow.AddHighlightedCode(isNullOrEmptyCall);
			_CodePreviewWindow.ShowPreview();
		}
		
		private void PreparePreview(PrepareRefactoringPreviewEventArgs ea, ConditionCheckMode mode) {
			Expression topElement;
			string isNullOrEmptyCall = GetIsNullOrEmptyCall(
				ea.TextView.Selection, ea.Caret, ea.Element, mode, out topElement);
			if (topElement == null || SolriNex.StrUtil.IsNullOrEmpty(isNullOrEmptyCall))
				return;

			// Must be set before subscribing and invalidating, since both the paint handler and
			// InvalidatePreviews read this range.
			_ExpressionRange = topElement.Range.Clone();
			if (_HandlingEditorForegroundPaint == false) {
				_HandlingEditorForegroundPaint = true;
				EventNexus.EditorPaintForeground += new EditorPaintEventHandler(EventNexus_EditorPaintForeground);
			}
			InvalidatePreviews(ea);
			CreateCodePreviewWindow(ea, isNullOrEmptyCall);
		}

		private void rpUseIsNullOrEmpty_PreparePreview(object sender, PrepareRefactoringPreviewEventArgs ea) {
			PreparePreview (ea, ConditionCheckMode.NullAndEmpty);
		}

		private void rpUseIsNullOrEmpty_HidePreview(object sender, HideContentPreviewEventArgs ea) {
			if (_CodePreviewWindow != null) {
				_CodePreviewWindow.HidePreview();
				_CodePreviewWindow = null;
			}
			if (_HandlingEditorForegroundPaint) {
				_HandlingEditorForegroundPaint = false;
				EventNexus.EditorPaintForeground -= new EditorPaintEventHandler(EventNexus_EditorPaintForeground);
			}
			// Invalidation must happen before the range is cleared, because InvalidatePreviews
			// uses _ExpressionRange to find the area to repaint.
			InvalidatePreviews(ea);
			_ExpressionRange = SourceRange.Empty;
		}

		/// <summary>
		/// Inflate grows each side by the given amounts; with a space width of 7 and a line height
		/// of 16, the rectangle widens by 14 on each side and by 16 above and below.
		/// </summary>
		private	void InvalidatePreviews(RefactoringPreviewEventArgs ea) {
			int fudge = ea.TextView.SpaceWidth * 2;
			int fudgeLine = ea.TextView.LineHeight;
			Rectangle r = ea.TextView.GetRectangleFromRange(_ExpressionRange);
			r.Inflate(fudge, fudgeLine);
			ea.TextView.Invalidate(r);
		}
		
		/// <summary>
		/// Strikes through the text that will be replaced, using the range stored by
		/// PreparePreview.
		/// </summary>
		private void EventNexus_EditorPaintForeground(EditorPaintEventArgs ea) {
			StrikeThrough painter = new StrikeThrough();
			painter.TextView = ea.TextView;
			painter.FillColor = RefactorColors.StrikeThrough;
			painter.Range = _ExpressionRange;
			painter.Paint(ea.Graphics);
		}

		

		/// <summary>
		/// ea.Available is set only when NullOrEmpty mode finds checks, and it is true only when
		/// NullAndEmpty mode finds none, so the two providers are not offered for the same code.
		/// </summary>
		private void cpUseIsNullOrEmpty_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea) {
			InitializeFields();
			RefactoringAvailability availabilities = GetAvailability (ea, ConditionCheckMode.NullOrEmpty);
			if (availabilities == RefactoringAvailability.Available)
				ea.Available = (GetAvailability(ea, ConditionCheckMode.NullAndEmpty) == RefactoringAvailability.Available) ? false : true;
		}

		/// <summary>
		/// Uses the looser mode, so a lone null or emptiness test is also converted.
		/// </summary>
		private void cpUseIsNullOrEmpty_Apply(object sender, ApplyContentEventArgs ea) {
			ApplyRefactoring(ea, ConditionCheckMode.NullOrEmpty);
		}

		private void cpUseIsNullOrEmpty_PreparePreview(object sender, PrepareContentPreviewEventArgs ea) {
			PreparePreview (ea, ConditionCheckMode.NullOrEmpty);
		}
	}
}
