/*
 * Parses an AddHandler statement by dropping the leading keyword token, reading the first
 * expression, dropping the separator token, reading the address expression and setting the end
 * position.
 */
using DevExpress.SolriNex.StructuralParser;

namespace RalsaBex.Basic
{
	public class AddHandler : DevExpress.SolriNex.StructuralParser.AddHandler
	{
		public AddHandler() : base() { }
		public AddHandler(Expression expression, Expression address) : base(expression, address) { }

		public override void Parse(ParseData data)
		{
			data.Dequeue(); // AddHandler

			Expression = ReadExpression(data, data.Queue, false);

			data.Dequeue();  // Comma

			AddressExpression = ReadExpression(data, data.Queue, false);
			SetEndPosition(data);
		}

    public override BaseElement Clone(ElementCloneOptions options)
		{
			AddHandler result = new AddHandler();
			result.CloneDataFrom(this, options);
			return result;
		}
	}
}
