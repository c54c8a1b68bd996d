using DevExpress.SolriNex.StructuralParser;

namespace RalsaBex
{
	/// <summary>
	/// The overloadable Visual Basic operators: the kind an operator word or symbol has with a
	/// number of parameters ("-" with one is a negation, with two a subtraction), and the name
	/// the framework gives its method (op_UnaryNegation, op_Subtraction).
	/// </summary>
	public sealed class VBOperatorHelper
	{
		private VBOperatorHelper()
		{
		}
		public static OperatorType GetOperatorType(string symbol, int parameterCount)
		{
			bool unary = parameterCount == 1;
			switch (symbol == null ? string.Empty : symbol.ToLowerInvariant())
			{
				case "+": return unary ? OperatorType.UnaryPlus : OperatorType.Addition;
				case "-": return unary ? OperatorType.UnaryNegation : OperatorType.Subtraction;
				case "not": return OperatorType.LogicalNot;
				case "*": return OperatorType.Multiply;
				case "/": return OperatorType.Division;
				case "mod": return OperatorType.Modulus;
				case "and": return OperatorType.BitwiseAnd;
				case "or": return OperatorType.BitwiseOr;
				case "xor": return OperatorType.ExclusiveOr;
				case "<<": return OperatorType.LeftShift;
				case ">>": return OperatorType.RightShift;
				case "=": return OperatorType.Equality;
				case "<>": return OperatorType.Inequality;
				case "<": return OperatorType.LessThan;
				case ">": return OperatorType.GreaterThan;
				case "<=": return OperatorType.LessThanOrEqual;
				case ">=": return OperatorType.GreaterThanOrEqual;
			}
			return OperatorType.None;
		}
		/// <summary>
		/// The method name of the operator ("op_Addition"); + and - take the unary or binary name
		/// by the number of parameters. Empty for None.
		/// </summary>
		public static string GetOperatorName(OperatorType operatorType, int parameterCount)
		{
			if (parameterCount == 1 && operatorType == OperatorType.Addition)
				operatorType = OperatorType.UnaryPlus;
			else if (parameterCount == 1 && operatorType == OperatorType.Subtraction)
				operatorType = OperatorType.UnaryNegation;
			else if (parameterCount == 2 && operatorType == OperatorType.UnaryPlus)
				operatorType = OperatorType.Addition;
			else if (parameterCount == 2 && operatorType == OperatorType.UnaryNegation)
				operatorType = OperatorType.Subtraction;
			if (operatorType == OperatorType.None)
				return string.Empty;
			return "op_" + operatorType.ToString();
		}
	}
}
