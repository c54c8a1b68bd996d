using System;

namespace DevExpress.SolriNex.StructuralParser.CodeAnalysis
{
	/// <summary>
	/// Whether the parentheses of a parenthesized expression can go without changing what it
	/// means: where what they hold is not an operation, where nothing outside binds (a statement,
	/// an argument, other parentheses), and where the operation inside binds tighter than the one
	/// outside, or as tight on the left of a left-associative one. Any other expression has none
	/// to remove.
	/// </summary>
	public class RedundantParensCheck
	{
		const int Primary = 14;

		public bool IsAvailable(Expression expression)
		{
			ParenthesizedExpression parens = expression as ParenthesizedExpression;
			if (parens == null)
				return false;
			Expression inner = parens.Expression;
			if (inner == null)
				return false;
			int innerLevel = GetLevel(inner);
			if (innerLevel == Primary)
				return true;
			Expression outer = expression.Parent as Expression;
			if (outer == null || outer is ParenthesizedExpression)
				return true;
			IHasArguments call = outer as IHasArguments;
			if (call != null)
				return call.Arguments != null && call.Arguments.Contains(expression);
			int outerLevel = GetLevel(outer);
			if (innerLevel > outerLevel)
				return true;
			if (innerLevel < outerLevel)
				return false;
			BinaryOperatorExpression outerBinary = outer as BinaryOperatorExpression;
			BinaryOperatorExpression innerBinary = inner as BinaryOperatorExpression;
			if (outerBinary == null || innerBinary == null || outerBinary is AssignmentExpression || outerBinary is NullCoalescingExpression)
				return false;
			if (outerBinary.LeftSide == expression)
				return true;
			// The same logical operator on both sides groups either way.
			LogicalOperation outerLogical = outer as LogicalOperation;
			LogicalOperation innerLogical = inner as LogicalOperation;
			return outerLogical != null && innerLogical != null && outerLogical.LogicalOperator == innerLogical.LogicalOperator;
		}

		/// <summary>
		/// How tight the expression binds its operands; operands of a higher level need no
		/// parentheses inside a lower one.
		/// </summary>
		static int GetLevel(Expression expression)
		{
			if (expression is AssignmentExpression || expression is AnonymousMethodExpression)
				return 0;
			if (expression is ConditionalExpression)
				return 1;
			if (expression is NullCoalescingExpression)
				return 2;
			LogicalOperation logical = expression as LogicalOperation;
			if (logical != null)
				return GetLevel(logical.LogicalOperator);
			RelationalOperation relational = expression as RelationalOperation;
			if (relational != null)
				return relational.RelationalOperator == RelationalOperator.Equality || relational.RelationalOperator == RelationalOperator.Inequality ? 8 : 9;
			if (expression is TypeCheck || expression is ConditionalTypeCast || expression is Is || expression is IsNot)
				return 9;
			BinaryOperatorExpression binary = expression as BinaryOperatorExpression;
			if (binary != null)
				return GetLevel(binary.BinaryOperator);
			UnaryOperatorExpression unary = expression as UnaryOperatorExpression;
			if (unary != null)
				return unary.IsPostOperator ? Primary : 13;
			if (expression is TypeCastExpression)
				return 13;
			return Primary;
		}

		static int GetLevel(LogicalOperator op)
		{
			switch (op)
			{
				case LogicalOperator.ShortCircuitOr:
					return 3;
				case LogicalOperator.ShortCircuitAnd:
					return 4;
				case LogicalOperator.Or:
					return 5;
				case LogicalOperator.ExclusiveOr:
					return 6;
				default:
					return 7;
			}
		}

		static int GetLevel(BinaryOperatorType op)
		{
			switch (op)
			{
				case BinaryOperatorType.BooleanOr:
					return 3;
				case BinaryOperatorType.BooleanAnd:
					return 4;
				case BinaryOperatorType.BitwiseOr:
					return 5;
				case BinaryOperatorType.LogicalXOr:
					return 6;
				case BinaryOperatorType.BitwiseAnd:
					return 7;
				case BinaryOperatorType.ValueEquality:
				case BinaryOperatorType.ValueInequality:
				case BinaryOperatorType.IdentityEquality:
				case BinaryOperatorType.IdentityInequality:
					return 8;
				case BinaryOperatorType.LessThan:
				case BinaryOperatorType.LessThanOrEqual:
				case BinaryOperatorType.GreaterThan:
				case BinaryOperatorType.GreaterThanOrEqual:
				case BinaryOperatorType.Like:
					return 9;
				case BinaryOperatorType.ShiftLeft:
				case BinaryOperatorType.ShiftRight:
				case BinaryOperatorType.UnsignedShiftRight:
					return 10;
				case BinaryOperatorType.Add:
				case BinaryOperatorType.Subtract:
				case BinaryOperatorType.Concat:
					return 11;
				case BinaryOperatorType.Exponent:
					return 13;
				default:
					return 12;
			}
		}
	}
}
