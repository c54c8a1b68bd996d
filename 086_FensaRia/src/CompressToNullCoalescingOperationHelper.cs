/*
 * Decides whether a conditional expression tests a value for null or HasValue and yields that same
 * value in the branch taken when it is present, the shape a null-coalescing operator can replace.
 * IsAvailable first analyses the condition, which records the tested operand in _NullExpression
 * and which branch must hold it in _ValidExpression. It then checks that branch against the
 * recorded operand. The two fields are shared by these private methods, so the condition must be
 * analysed before the branch, and _NullExpression is cleared after each call.
 */
using DevExpress.SolriNex.StructuralParser;
namespace FensaRia {
	internal class CompressToNullCoalescingOperationHelper : ContentAvailabilityHelperBase {
		private const string STR_Hasvalue = "hasvalue";
		private const string STR_Value = "value";
		/// <summary>
		/// Clone of the operand tested in the condition, e.g. x in x != null or in x.HasValue.
		/// </summary>
		private IExpression _NullExpression = null;
		/// <summary>
		/// Left means the FalseExpression must repeat the tested operand; Right means the
		/// TrueExpression must.
		/// </summary>
		private ValidExpression _ValidExpression = ValidExpression.None;
        #region IsAvailable
		public override bool IsAvailable(ScopeResolveResult resolveResult, IElement element) {
			IConditionalExpression conditional = element as IConditionalExpression;
			if (conditional == null)
				return false;
			try {
				if (!IsValidConditional(conditional))
					return false;
				if (!IsValidConditionalExpression(conditional))
					return false;
			} finally {
				// Cleared even when analysis throws, so the next call never compares against an
				// operand from an earlier conditional.
				_NullExpression = null;
			}
			return true;
		}
		private IExpression GetRealExpression(IExpression exp) {
			if (exp == null)
				return null;
			while (exp is IParenthesizedExpression)
				exp = ((IParenthesizedExpression)exp).Expression;
			return exp;
		}
		private void InvertValidExpression() {
			if (_ValidExpression == ValidExpression.Left)
				_ValidExpression = ValidExpression.Right;
			else
				_ValidExpression = ValidExpression.Left;
		}
		private bool IsBooleanTrueExpression(IExpression exp) {
			if (exp == null)
				return false;
			// Lower-casing the name accepts both true and True literals.
			return exp is IPrimitiveExpression && ((IPrimitiveExpression)exp).IsBooleanLiteral && exp.Name.ToLower() == "true";
		}
		private bool IsHasValueExpression(IExpression exp) {
			if (exp == null)
				return false;
			return IsValidReferenceExpression(exp as IElementReferenceExpression);
		}
		private bool IsNullExpression(IExpression exp) {
			if (exp == null)
				return false;
			// Treats a primitive whose PrimitiveType is Void as the null literal.
			return exp is IPrimitiveExpression && ((IPrimitiveExpression)exp).PrimitiveType == PrimitiveType.Void;
		}
		/// <summary>
		/// The branch matches when it has the same name as the tested operand. For x.HasValue tests
		/// it also matches when it is x.Value and x is declared with a nullable type, so x.HasValue
		/// ? x.Value : y passes because the branch named Value has source x. Both sides must also
		/// be method calls with equal arguments, or both not method calls.
		/// </summary>
		private bool IsValidExpression(IExpression exp) {
			if (exp == null)
				return false;
			if (_NullExpression == null)
				return false;
			if (!IsValidMethodCalls(_NullExpression as IMethodCallExpression, exp as IMethodCallExpression))
				return false;
			string exp1Name = exp.Name;
			string exp2Name = _NullExpression.Name;
			if (exp1Name == exp2Name)
				return true;
			if (exp1Name.ToLower() == STR_Value && exp is IWithSource) {
				IExpression source = ((IWithSource)exp).Source;
				if (source != null && source.Name == exp2Name) {
					IHasType refType = source.GetDeclaration() as IHasType;
					if (refType == null || refType.Type.IsNullable == false)
						return false;
					return true;
				}
			}
			return false;
		}
		private bool IsValidMethodCalls(IMethodCallExpression nullExpression, IMethodCallExpression expression) {
			if (nullExpression == null)
				return expression == null;
			if (expression == null)
				return false;
			int anglesCount = nullExpression.Arguments.Count;
			if (anglesCount != expression.Arguments.Count)
				return false;
			// Argument names are compared with or without case according to the language of the
			// tested call.
			bool compareAsCaseSensitive = ParserServices.LanguageService.IsLanguageCaseSensitive(nullExpression);
			for (int i = 0; i < anglesCount; ++i) {
				if (!ExpressionsAreEqual(nullExpression.Arguments[i], expression.Arguments[i], compareAsCaseSensitive))
					return false;
			}
			return true;
		}
		private bool ExpressionsAreEqual(IExpression expr1, IExpression expr2, bool isCaseSensitive) {
			if (expr1 == null)
				return expr2 == null;
			if (expr2 == null)
				return false;
			// Primitive arguments compare by their values; other arguments compare by element type
			// and name.
			IPrimitiveExpression prExpr1 = expr1 as IPrimitiveExpression;
			IPrimitiveExpression prExpr2 = expr2 as IPrimitiveExpression;
			if (prExpr1 != null) {
				if (prExpr2 == null)
					return false;
				if (prExpr1.Value != null) {
					if (prExpr2.Value == null)
						return false;
					return prExpr1.Value.Equals(prExpr2.Value);
				}
				return prExpr2.Value == null;
			}
			if (prExpr2 != null)
				return false;
			return expr1.ElementType == expr2.ElementType && string.Compare(expr1.Name, expr2.Name, !isCaseSensitive) == 0;
		}
		private bool IsValidLogicalInversion(ILogicalInversionExpression expression) {
			if (expression == null)
				return false;
			IExpression exp = GetRealExpression(expression.Expression);
			if (exp == null)
				return false;
			bool result = IsHasValueExpression(exp);
			// The inversion flips the branch chosen while matching HasValue, so !x.HasValue ? y :
			// x.Value checks the false branch.
			InvertValidExpression();
			return result;
		}
		private bool IsValidRelationalOperation(IRelationalOperationExpression expression) {
			if (expression == null)
				return false;
			IExpression leftExp = GetRealExpression(expression.LeftSide);
			IExpression rightExp = GetRealExpression(expression.RightSide);
			if (leftExp == null || rightExp == null)
				return false;
			bool isLeftNullExp = IsNullExpression(leftExp);
			bool isRightNullExp = IsNullExpression(rightExp);
			// These calls already record the HasValue source and set Right as a side effect; the
			// lines below then overwrite _ValidExpression.
			bool isLeftHasValueExp = IsHasValueExpression(leftExp);
			bool isRightHasValueExp = IsHasValueExpression(rightExp);
			if (isLeftNullExp)
				_NullExpression = (IExpression)rightExp.Clone();
			else if (isRightNullExp)
				_NullExpression = (IExpression)leftExp.Clone();
			// x == null or null == x puts the value in the false branch (Left). Any other
			// operator, or a HasValue comparison, starts from the true branch (Right).
			if (expression.RelationalOperator == RelationalOperator.Equality && (isLeftNullExp || isRightNullExp))
				_ValidExpression = ValidExpression.Left;
			else
				_ValidExpression = ValidExpression.Right;
			// A HasValue compared with anything but true flips the branch. x.HasValue == false ? y
			// : x.Value starts at Right and becomes Left, so x.Value in the false branch is
			// checked.
			if (isLeftHasValueExp && !IsBooleanTrueExpression(rightExp) || isRightHasValueExp && !IsBooleanTrueExpression(leftExp))
				InvertValidExpression();
			return isLeftNullExp || isRightNullExp || isLeftHasValueExp || isRightHasValueExp;
		}
		private bool IsValidReferenceExpression(IElementReferenceExpression reference) {
			if (reference == null)
				return false;
			// Only a member named HasValue, in any case, that has a source counts; a bare
			// identifier named hasvalue has no source and is rejected.
			bool result = reference.Name.ToLower() == STR_Hasvalue && reference.Source != null;
			if (result) {
				_NullExpression = (IExpression)reference.Source.Clone();
				_ValidExpression = ValidExpression.Right;
			}
			return result;
		}
		private bool IsValidConditional(IConditionalExpression conditional) {
			if (conditional == null)
				return false;
			IExpression conditionalExp = GetRealExpression(conditional.Condition);
			if (conditionalExp == null)
				return false;
			if (conditionalExp is IRelationalOperationExpression)
				return IsValidRelationalOperation((IRelationalOperationExpression)conditionalExp);
			if (conditionalExp is IElementReferenceExpression)
				return IsValidReferenceExpression((IElementReferenceExpression)conditionalExp);
			if (conditionalExp is ILogicalInversionExpression)
				return IsValidLogicalInversion((ILogicalInversionExpression)conditionalExp);
			return false;
		}
		private bool IsValidConditionalExpression(IConditionalExpression conditional) {
			if (conditional == null)
				return false;
			switch (_ValidExpression) {
				case ValidExpression.None:
					return false;
				case ValidExpression.Left:
					return IsValidExpression(conditional.FalseExpression);
				case ValidExpression.Right:
					return IsValidExpression(conditional.TrueExpression);
				default:
					return false;
			}
		}
        #endregion
		private enum ValidExpression : int {
			None = 0,
			Left = 1,
			Right = 2
		}
	}
}
