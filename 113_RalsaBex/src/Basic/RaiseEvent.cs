/*
 * Parses a Basic RaiseEvent statement: the keyword is dropped, the rest is read as one expression,
 * and the statement's end position is set from the parse data.
 */
using DevExpress.SolriNex.StructuralParser;

namespace RalsaBex.Basic
{
	public class RaiseEvent : DevExpress.SolriNex.StructuralParser.RaiseEvent
	{
		public RaiseEvent()
		{
		}

		public RaiseEvent(Expression expression)
			: base(expression)
		{
		}

		public override void Parse(ParseData data)
		{
			data.Dequeue(); //raise event
			_Expression = ReadExpression(data);
			SetEndPosition(data);
		}

		public override BaseElement Clone(ElementCloneOptions options)
		{
			RaiseEvent newRE = new RaiseEvent();
			newRE.CloneDataFrom(this, options);

			return newRE;
		}

	}
}
