/*
 * Parses a C# method call. The name-only overload reads the name and its range, then passes them
 * to the overload that consumes the parenthesized argument list.
 */
using System;
using DevExpress.SolriNex.StructuralParser;

namespace RallaTo.CSharp
{
	public class MethodCall : DevExpress.SolriNex.StructuralParser.MethodCall
	{		
		public MethodCall()
			: base()
		{
		}
		public override void Parse(ParseData data, string name, SourceRange range)
		{
			// Returns with nothing parsed when data is null or the queue is empty.
			if ((data == null) || (data.TokenCount == 0))
				return;
			base.Parse(data, name, range);
			// The token after the base call is taken as the opening parenthesis. Arguments are
			// read only if the next token is not a closing parenthesis, so "f()" gets no
			// arguments.
			Token openParen = data.Dequeue();
			Token token = data.CurrentToken;
			if ((token != null) && (token.Type != TokenType.CloseParen))
				SetArguments(_ElementParser.ReadArguments(data, this));
			// The closing parenthesis sets both the parentheses range and the element's end.
			Token closeParen = data.Dequeue();
			SetParensRange(openParen, closeParen);
			MarkEndPosition(data, closeParen);
		}
		public override void Parse(ParseData data)
		{
			if ((data == null) || (data.TokenCount == 0))
				return;
			ReadNameAndRange(data, out _Name, out _NameRange);
			Parse(data, _Name, NameRange);
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			MethodCall result = new MethodCall();
			result.CloneDataFrom(this, options);
			return result;
		}
	}
}
