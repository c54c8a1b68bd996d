/*
 * Parses a RemoveHandler statement into two expressions, the event and the handler address.
 */
using DevExpress.SolriNex.StructuralParser;

namespace RalsaBex.Basic
{
	public class RemoveHandler : DevExpress.SolriNex.StructuralParser.RemoveHandler
	{
		public RemoveHandler()
		{
		}
		public RemoveHandler(Expression expression, Expression address) :
			base(expression, address)
		{
		}

		public override void Parse(ParseData data)
		{
			// Drops the RemoveHandler keyword, and the second Dequeue below drops the separator
			// token between the two expressions.
			data.Dequeue();
			Expression = ReadExpression(data, data.Queue, false);
			data.Dequeue();
			AddressExpression = ReadExpression(data, data.Queue, false);
			SetEndPosition(data);
		}

		public override BaseElement Clone(ElementCloneOptions options)
		{
			RemoveHandler newRH = new RemoveHandler();
			newRH.CloneDataFrom(this, options);

			return newRH;
		}

	}
}
