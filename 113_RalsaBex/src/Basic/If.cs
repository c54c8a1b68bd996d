/*
 * Parses a Basic If header: it consumes If, reads the condition, consumes Then, and checks the
 * next token to tell a single-line If from a block If. Only a single-line If parses its own
 * colon-separated statements and then moves the parser back up to the If.
 */
using System;
using System.Collections;

using DevExpress.SolriNex.StructuralParser;

namespace RalsaBex.Basic
{
	public class If : DevExpress.SolriNex.StructuralParser.If
	{
		public If()
		{
		}
		public If(Expression expression, bool isOneLine, 
			LanguageElementCollection nodes, SourceRange range) :
			base(expression, nodes, range)
		{
			_HasBlock = true;
			_IsOneLine = isOneLine;
		}

		/// <summary>
		/// With no tokens left after Then, the If is treated as a block, and a colon or line
		/// terminator next also means block form.
		/// </summary>
		bool OneLine(ParseData data)
		{
			if (data.TokenCount == 0)
			{
				return false;
			}

			return !(data.CurrentTokenMatches((int)CSLexTokenType.Colon)
				|| data.CurrentTokenMatches((int)CSLexTokenType.LineTerminator));
		}

		bool IsEndOneLineIf(TokenQueueBase queue)
		{
			bool result = true;
			if (queue.Count > 0)
			{
				Token current = queue.CurrentToken;
				Token last = queue.LastToken;

				// An empty queue yields true, which ends the statement loop in HandleChildren.
				result = IsOneLine
					&& (current.Type == (int)CSLexTokenType.Else
					|| current.Type == (int)CSLexTokenType.ElseIf
					|| last.Type == (int)CSLexTokenType.LineTerminator);
			}
			return result;
		}

		protected override void HandleChildren(ParseData data)
		{
			while (!IsEndOneLineIf(data.Queue))
			{
				TokenQueueBase q = data.QueueUpTo((int)CSLexTokenType.Colon, false, true);
				data.HandleQueue(q);
				data.NextTokenQueue();
			}

			// Falls back to the last dequeued token when there is no last token, and with neither
			// the parent jump is skipped.
			Token token = data.LastToken;
			if (token == null)
				token = data.LastDequeuedToken;

			data.HandleQueue();

			if (token != null)
			{
				//move up to if to get end info
				data.Parser.GotoParent(token, 0);
			}
		}
		private void GetExtTokens()
		{

		}

		public override void Parse(ParseData data)
		{
			data.SetContext(this);
			_HasBlock = true;
			data.Dequeue(); //if
			_Condition = ReadExpression(data);
			data.Dequeue(); //then
			_IsOneLine = OneLine(data);
			if (IsOneLine)
			{
				HandleChildren(data);
			}
		}

		public override string ToString()
		{
			return "If";
		}

		public override BaseElement Clone(ElementCloneOptions options)
		{
			If newIf = new If();
			newIf.CloneDataFrom(this, options);

			return newIf;
		}
	}
}
