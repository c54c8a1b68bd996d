using DevExpress.SolriNex.StructuralParser.Query;

namespace DevExpress.SolriNex.StructuralParser
{
	public partial class QueryExpression : IQueryExpression
	{
		/// <summary>
		/// The query in its method call form (source.Where(x => ...).Select(x => ...)), as the
		/// query translator makes it from a copy of this query; a query that cannot be translated
		/// further is marked as a translation.
		/// </summary>
		public Expression Translation
		{
			get
			{
				Expression result = new QueryExpressionTranslator().Translate(this) as Expression;
				QueryExpression query = result as QueryExpression;
				if (query != null)
					query.IsTranslation = true;
				return result;
			}
		}
		IExpression IQueryExpression.Translation
		{
			get { return Translation; }
		}
	}
}
