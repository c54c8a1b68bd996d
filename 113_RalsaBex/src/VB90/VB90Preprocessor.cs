using System;
using System.Collections.Generic;
using DevExpress.SolriNex.StructuralParser.Language.Preprocessing;
using RalsaBex.VB90;

namespace RalsaBex.VB90Preprocessor
{
	/// <summary>
	/// The values of conditional compilation constants as a project defines them: True is the
	/// number -1, as Visual Basic converts it.
	/// </summary>
	public static class Evaluator
	{
		public static Number GetNumberFromCondition(bool condition)
		{
			IntNum result = new IntNum();
			result.Item = condition ? -1 : 0;
			return result;
		}
	}

	/// <summary>
	/// Evaluates the value of a constant that a project defines ("DEBUG=True", "VERSION=2 + 1"),
	/// over the constants defined before it, as an #If condition is evaluated.
	/// </summary>
	public static class Preprocessor
	{
		/// <summary>
		/// A number (IntNum, FloatNum), a Boolean, a string, or Nothing for an unknown name.
		/// </summary>
		public static object GetExpressionValue(string text, Dictionary<string, object> constants)
		{
			Dictionary<string, object> values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
			if (constants != null)
				foreach (KeyValuePair<string, object> constant in constants)
					values[constant.Key] = ToEvaluatorValue(constant.Value);
			object result = new DirectiveEvaluator(text, values).Evaluate();
			if (result is double)
			{
				double number = (double)result;
				if (Math.Floor(number) == number && Math.Abs(number) <= long.MaxValue)
				{
					IntNum integer = new IntNum();
					integer.Item = (long)number;
					return integer;
				}
				FloatNum real = new FloatNum();
				real.Item = (decimal)number;
				return real;
			}
			return result == null ? new Nothing() : result;
		}
		static object ToEvaluatorValue(object value)
		{
			Number number = value as Number;
			if (number != null)
				return (double)number.ToDecimal();
			return value is Nothing ? null : value;
		}
	}
}
