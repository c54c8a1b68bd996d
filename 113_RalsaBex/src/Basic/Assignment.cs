/*
 * Builds assignment elements either from already-parsed parts or from tokens. When parsing, the
 * left side is read from a sub-queue that stops at the token of type 42. The current token then
 * supplies the operator's text and range, and the remaining tokens are read as the right-hand
 * expression.
 */
using DevExpress.SolriNex.StructuralParser;

namespace RalsaBex.Basic
{
	public class Assignment : DevExpress.SolriNex.StructuralParser.Assignment
	{
		public Assignment() : base() { }
		public Assignment(Expression leftside, SourceTextRange _operator, Expression expression, SourceRange range) : this()
		{
			if (leftside != null)
			{
				_LeftSide = leftside;
				AddDetailNode(leftside);
			}
			AddDetailNode(expression);
			_Operator = _operator;
			_Expression = expression;
			SetRange(range);

			// An element reference on the left side is flagged as modified, so the assignment
			// marks it as written.
			if(leftside is ElementReferenceExpression)
				(leftside as ElementReferenceExpression).IsModified = true;
		}

		// Standard Assignment
		public override void Parse(ParseData data)
		{
			// An empty token stream leaves every field unset.
			if (data.TokenCount == 0)
				return;

			// QueueUpTo stops at the first token of type 42, so the left-side read cannot consume
			// the operator.
			TokenQueueBase queue =
        data.QueueUpTo(42, false, true);

			_LeftSide = this.ReadExpression(data, queue, true);

			_Operator = new SourceTextRange(data.TokenEscapedValue, data.TokenRange);
			data.Dequeue(); // Operator
			_Expression = this.ReadExpression(data);

			SetEndPosition(data);
		}

    public override BaseElement Clone(ElementCloneOptions options)
		{
			Assignment result = new Assignment();
			result.CloneDataFrom(this, options);
			return result;
		}
	}
}
