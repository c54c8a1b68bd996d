namespace DevExpress.SolriNex.StructuralParser
{
	public abstract partial class LanguageElement
	{
		/// <summary>
		/// Reads the expression at the start of the waiting tokens through the language's
		/// expression parser, as a detail node of this element.
		/// </summary>
		protected Expression ReadExpression(ParseData data)
		{
			return data == null ? null : ReadExpression(data, data.Queue, true);
		}
		/// <summary>
		/// Reads the expression at the start of queue through the language's expression parser;
		/// with addAsDetail it becomes a detail node of this element.
		/// </summary>
		protected Expression ReadExpression(ParseData data, TokenQueueBase queue, bool addAsDetail)
		{
			if (data == null || data.Parser == null || queue == null || queue.Count == 0)
				return null;
			Expression expression = data.Parser.ParseExpression(queue);
			if (expression != null && addAsDetail && expression.Parent != this)
				AddDetailNode(expression);
			return expression;
		}
	}
}
