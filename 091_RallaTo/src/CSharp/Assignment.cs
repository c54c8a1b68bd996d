/*
 * Assignment element for the C# parser. Its Parse override does nothing. When the queued statement
 * ends on an opening curly brace, it pulls the rest of the braced block from the token reader into
 * the queue, then the tokens up to and including the closing semicolon. The whole
 * brace-initialized assignment is then handled as one statement.
 */
using System;
using DevExpress.SolriNex.StructuralParser;
using System.Collections;

namespace RallaTo.CSharp
{
	/// <summary>
	/// Managed Assignment element for C-like languages.
	/// </summary>
	public class Assignment : DevExpress.SolriNex.StructuralParser.Assignment
	{		
		public Assignment() : base()
		{			
		}
		public override void Parse(ParseData data)
		{
		}

		public override void GetExtraTokens(ParseData data)
		{
			// Extra tokens are read only when the first OpenCurly in the queue is also the last
			// queued token, meaning the block is open but unread.
			int parenID = data.Queue.TokenPosition(TokenType.OpenCurly);
			int lastTokenID = data.TokenCount - 1;
			if (parenID == lastTokenID)
			{
				ITokenReader reader = data.TokenReader;
				// The level starts at 1 because the opening brace is already queued. For "{ {} }"
				// the level goes 2, 1, 0, and the loop stops after the outer closing brace.
				int parenLevel = 1;
				Token token = reader.CurrentToken;
				while ((parenLevel > 0) && (token != null))
				{
					if (token.Type == TokenType.OpenCurly)
						parenLevel ++;
					else if (token.Type == TokenType.CloseCurly)
						parenLevel --;
					data.Enqueue(token);               
					token = reader.MoveForward();
				}
				// After the block, tokens up to the semicolon are queued too. The semicolon itself
				// is queued only if the reader did not run out first.
				while ((token != null) && (token.Type != TokenType.SemiColon))
				{
					data.Enqueue(token);               
					token = reader.MoveForward();
				}
				if (token != null)
					data.Enqueue(token);               
				token = reader.MoveForward();
			}
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			Assignment result = new Assignment();
			result.CloneDataFrom(this, options);
			return result;
		}
	}
}
