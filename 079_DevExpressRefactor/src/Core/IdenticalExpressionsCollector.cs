using System;
using System.Collections;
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
		/// The identical value expressions in the scope, in the order of the code, one for each
		/// piece of code (the tree may hold an expression, such as an indexer's argument, at more
		/// than one place).
		/// </summary>
		public LanguageElementCollection GetIdenticalValueExpressions(LanguageElement scope, Expression expression)
		{
			LanguageElementCollection result = new LanguageElementCollection();
			if (scope == null || expression == null)
				return result;
			ArrayList ranges = new ArrayList();
			foreach (Expression candidate in new ElementEnumerable(scope, typeof(Expression), true))
				if (candidate.IsIdenticalTo(expression) && !SourceUtils.IsAssignmentLeftSide(candidate) && !ranges.Contains(candidate.Range))
				{
					ranges.Add(candidate.Range);
					result.Add(candidate);
				}
			return result;
		}
	}
}
