/*
 * Parses one clause of a Case into one of three shapes. A comparison clause is a leading token of
 * type 62, then an operator and a start expression. A range clause is a start expression, a token
 * of type 1083 and an end expression. Otherwise the clause is a single start expression. The
 * constructor sets the same fields directly from already-parsed parts.
 */
using DevExpress.SolriNex.StructuralParser;
using System;

namespace RalsaBex.Basic
{
	public class CaseClause : DevExpress.SolriNex.StructuralParser.CaseClause
	{
		public CaseClause() : base() { }
		public CaseClause(bool IsComparisonClause, bool IsRangeCheckClause, Expression EndExpression, Expression StartExpression, string ComparisonOperator, SourceRange range) : this()
		{
			this.IsComparisonClause = IsComparisonClause;
			this.IsRangeCheckClause = IsRangeCheckClause;
			this.EndExpression = EndExpression;
			this.StartExpression = StartExpression;
			this.ComparisonOperator = ComparisonOperator;
			SetRange(range);
		}

		public override void Parse(ParseData data)
		{
			if (data.TokenCount == 0)
				return;

			if (data.CurrentTokenType == 62)
			{
				data.Dequeue();
				IsComparisonClause = true;

				ComparisonOperator = ReadComparisonOperator(data);

				Token firstToken = data.CurrentToken;

				StartExpression = this.ReadExpression(data);
				// The expression's start is forced back to the token that was current before
				// ReadExpression ran.
				if (firstToken != null)
					StartExpression.SetStart(firstToken.Range.Start);

			} else {

				StartExpression = this.ReadExpression(data);
				if (data.CurrentTokenType == 1083)
				{
					data.Dequeue();
					IsRangeCheckClause = true;

					EndExpression = this.ReadExpression(data);
				}
			}
			// The end position is marked after whichever branch ran; an empty token stream returns
			// earlier with no fields set.
			MarkEndPosition(data);
		}

    public override BaseElement Clone(ElementCloneOptions options)
		{
			CaseClause result = new CaseClause();
			result.CloneDataFrom(this, options);
			return result;
		}
	}
}
