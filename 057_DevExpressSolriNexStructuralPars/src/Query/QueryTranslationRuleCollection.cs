using System.Collections;

namespace DevExpress.SolriNex.StructuralParser.Query
{
	/// <summary>
	/// The rules of a query translation, in the order they run.
	/// </summary>
	public class QueryTranslationRuleCollection : CollectionBase
	{
		public void Add(QueryTranslationRule rule)
		{
			List.Add(rule);
		}
		public QueryTranslationRule this[int index]
		{
			get { return (QueryTranslationRule)List[index]; }
		}
	}
}
