using System;
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.Refactor.Core
{
	/// <summary>
	/// Finds the expressions of a scope that are identical to a given one and are read there as a
	/// value: an expression that an assignment writes to is not a value.
	/// </summary>
	public class IdenticalExpressionsCollector
	{
		/// <summary>
		/// The identical value expressions in the scope, in the order of the code.
		/// </summary>
		public LanguageElementCollection GetIdenticalValueExpressions(LanguageElement scope, Expression expression)
		{
			LanguageElementCollection result = new LanguageElementCollection();
			if (scope == null || expression == null)
				return result;
			foreach (Expression candidate in new ElementEnumerable(scope, typeof(Expression), true))
				if (candidate.IsIdenticalTo(expression) && !SourceUtils.IsAssignmentLeftSide(candidate))
					result.Add(candidate);
			return result;
		}
	}
}
