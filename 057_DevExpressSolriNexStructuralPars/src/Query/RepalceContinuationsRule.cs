/*
 * Rewrites a query whose clause list contains an into. The clauses before the into move into an
 * inner query, and a new outer query reads from that inner query.
 */
using System.Collections;

namespace DevExpress.SolriNex.StructuralParser.Query
{
	/// <summary>
	/// Rewrites a query continuation: from ... select v into y rest becomes
	/// from y in (from ... select v) rest, so the later rules see queries without into.
	/// </summary>
	public class RepalceContinuationsRule : QueryTranslationRule
	{
		public RepalceContinuationsRule(QueryExpressionTranslator translator) : base(translator)
		{
		}

		static int IndexOfInto(QueryExpression query)
		{
			if (query == null)
				return -1;
			// Starts at 1, so an into in first position is never found and Supports stays false
			// for it.
			for (int i = 1; i < query.DetailNodeCount; i++)
				if (query.DetailNodes[i] is IntoExpression)
					return i;
			return -1;
		}
		static void MoveClauses(QueryExpression source, int start, int end, QueryExpression target)
		{
			// Clauses are collected first and moved afterwards, because removing them while
			// indexing would shift the later ones.
			ArrayList clauses = new ArrayList();
			for (int i = start; i < end; i++)
				clauses.Add(source.DetailNodes[i]);
			foreach (LanguageElement clause in clauses)
			{
				source.RemoveDetailNode(clause);
				target.AddDetailNode(clause);
			}
		}

		public override bool Supports(LanguageElement element)
		{
			return IndexOfInto(element as QueryExpression) > 0;
		}

		public override LanguageElement Execute(LanguageElement element)
		{
			QueryExpression query = element as QueryExpression;
			int index = IndexOfInto(query);
			if (index <= 0)
				return element;
			IntoExpression into = (IntoExpression)query.DetailNodes[index];
			QueryIdent ident = CreateQueryIdent(into);
			// Nothing has been moved yet, so returning the element leaves the query intact.
			if (ident == null)
				return element;
			QueryExpression inner = new QueryExpression();
			// Example: with clauses [from a, select v, into y, where, select], the index is 2.
			// from and select v go to the inner query and the into is dropped. The outer query
			// gets from y in inner, then where and select. A later into stays among the moved
			// clauses.
			MoveClauses(query, 0, index, inner);
			query.RemoveDetailNode(into);
			QueryExpression result = new QueryExpression();
			FromExpression from = new FromExpression();
			from.AddInExpression(CreateInExpression(ident, inner));
			result.AddDetailNode(from);
			MoveClauses(query, 0, query.DetailNodeCount, result);
			result.SetRange(query.Range);
			return result;
		}
	}
}
