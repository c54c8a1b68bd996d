using System;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// Builds the logical opposite of a condition: a comparison gets the opposite operator, and
	/// and or swap with their sides inverted (De Morgan), a negation loses its not, a boolean
	/// literal becomes the other one; anything else is negated as a whole. The languages derive
	/// from it for their own operators (VB's Is and IsNot).
	/// </summary>
	public class ExpressionInverterBase : IExpressionInverter
	{
		/// <summary>
		/// The inversion of a copy of expression; expression itself is left as it is.
		/// </summary>
		public Expression Invert(Expression expression)
		{
			if (expression == null)
				return null;
			return InvertExpression((Expression)expression.Clone());
		}
		/// <summary>
		/// The inverter for expression: the one its language gives, or this default one.
		/// </summary>
		public static IExpressionInverter GetInverter(Expression expression)
		{
			return new ExpressionInverterBase();
		}

		protected virtual Expression InvertExpression(Expression expression)
		{
			if (expression is Is)
				return InvertIsExpression((Is)expression);
			if (expression is IsNot)
				return InvertIsNotExpression((IsNot)expression);
			if (expression is RelationalOperation)
				return InvertRelationalOperation((RelationalOperation)expression);
			if (expression is LogicalOperation)
				return InvertLogicalOperation((LogicalOperation)expression);
			if (expression is LogicalInversion)
				return InvertLogicalInversion((LogicalInversion)expression);
			if (expression is ParenthesizedExpression)
				return InvertParenthesizedExpression((ParenthesizedExpression)expression);
			PrimitiveExpression primitive = expression as PrimitiveExpression;
			if (primitive != null && primitive.IsBooleanLiteral)
				return InvertBooleanLiteral(primitive);
			return DefaultInvert(expression);
		}
		/// <summary>
		/// a &lt; b gives a &gt;= b; an operator without an opposite is negated as a whole.
		/// </summary>
		protected virtual Expression InvertRelationalOperation(RelationalOperation expression)
		{
			RelationalOperator inverted = RelationalOperation.InvertRelationalOperator(expression.RelationalOperator);
			if (inverted == RelationalOperator.None)
				return DefaultInvert(expression);
			RelationalOperation result = new RelationalOperation(TakeSide(expression.LeftSide), inverted, TakeSide(expression.RightSide));
			result.SetRange(expression.Range);
			return result;
		}
		/// <summary>
		/// a &amp;&amp; b gives !a || !b and a || b gives !a &amp;&amp; b; an exclusive or is negated as a
		/// whole.
		/// </summary>
		protected virtual Expression InvertLogicalOperation(LogicalOperation expression)
		{
			LogicalOperator inverted = InvertLogicalOperator(expression.LogicalOperator);
			if (inverted == LogicalOperator.None)
				return DefaultInvert(expression);
			Expression left = InvertOperand(TakeSide(expression.LeftSide), inverted);
			Expression right = InvertOperand(TakeSide(expression.RightSide), inverted);
			LogicalOperation result = new LogicalOperation(left, inverted, right);
			result.SetRange(expression.Range);
			return result;
		}
		/// <summary>
		/// The inversion of one side of an and or an or; an or inside an and (or the other way
		/// round) keeps its parentheses.
		/// </summary>
		Expression InvertOperand(Expression operand, LogicalOperator parentOperator)
		{
			if (operand == null)
				return null;
			Expression result = InvertExpression(operand);
			LogicalOperation operation = result as LogicalOperation;
			if (operation != null && operation.LogicalOperator != parentOperator)
				return new ParenthesizedExpression(result);
			return result;
		}
		static LogicalOperator InvertLogicalOperator(LogicalOperator logicalOperator)
		{
			switch (logicalOperator)
			{
				case LogicalOperator.And: return LogicalOperator.Or;
				case LogicalOperator.Or: return LogicalOperator.And;
				case LogicalOperator.ShortCircuitAnd: return LogicalOperator.ShortCircuitOr;
				case LogicalOperator.ShortCircuitOr: return LogicalOperator.ShortCircuitAnd;
			}
			return LogicalOperator.None;
		}
		/// <summary>
		/// !a gives a, and !(a) gives a.
		/// </summary>
		protected virtual Expression InvertLogicalInversion(LogicalInversion expression)
		{
			Expression operand = TakeSide(expression.Expression);
			ParenthesizedExpression parenthesized = operand as ParenthesizedExpression;
			while (parenthesized != null && parenthesized.Expression != null)
			{
				operand = TakeSide(parenthesized.Expression);
				parenthesized = operand as ParenthesizedExpression;
			}
			return operand;
		}
		protected virtual Expression InvertParenthesizedExpression(ParenthesizedExpression expression)
		{
			Expression inner = expression.Expression;
			if (inner == null)
				return DefaultInvert(expression);
			Expression inverted = InvertExpression(TakeSide(inner));
			if (inverted is LogicalInversion || inverted is PrimitiveExpression || inverted is ParenthesizedExpression)
				return inverted;
			return new ParenthesizedExpression(inverted);
		}
		/// <summary>
		/// true gives false, keeping the case it was written in (VB's True gives False).
		/// </summary>
		protected virtual Expression InvertBooleanLiteral(PrimitiveExpression expression)
		{
			bool value = expression.EvaluateAsBool();
			string text = value ? "false" : "true";
			string written = expression.Name;
			if (!String.IsNullOrEmpty(written) && Char.IsUpper(written[0]))
				text = Char.ToUpperInvariant(text[0]) + text.Substring(1);
			PrimitiveExpression result = new PrimitiveExpression(text);
			result.SetRange(expression.Range);
			return result;
		}
		protected virtual Expression InvertIsExpression(Is expression)
		{
			return DefaultInvert(expression);
		}
		protected virtual Expression InvertIsNotExpression(IsNot expression)
		{
			return DefaultInvert(expression);
		}
		/// <summary>
		/// The negation of expression as a whole: !expression, with parentheses around an
		/// operation.
		/// </summary>
		public static Expression DefaultInvert(Expression expression)
		{
			if (expression == null)
				return null;
			Expression operand = expression.Parent == null ? expression : TakeSide(expression);
			if (NeedsParentheses(operand))
				operand = new ParenthesizedExpression(operand);
			return new LogicalInversion(operand);
		}
		static bool NeedsParentheses(Expression expression)
		{
			return expression is BinaryOperatorExpression || expression is ConditionalExpression
				|| (expression is UnaryOperatorExpression && ((UnaryOperatorExpression)expression).IsPostOperator == false && !(expression is LogicalInversion));
		}
		/// <summary>
		/// A part of the expression being inverted, taken out of it so that it can join the
		/// result.
		/// </summary>
		static Expression TakeSide(Expression side)
		{
			if (side == null || side.Parent == null)
				return side;
			if (side.IsDetailNode)
				side.Parent.RemoveDetailNode(side);
			else
				side.Parent.RemoveNode(side);
			return side;
		}
	}
}
