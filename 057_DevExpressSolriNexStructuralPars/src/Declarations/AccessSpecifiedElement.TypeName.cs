using System;
using System.Text;

namespace DevExpress.SolriNex.StructuralParser
{
	public abstract partial class AccessSpecifiedElement
	{
		/// <summary>
		/// Reads the type at the start of the tokens: a destructor's "~", or a qualified name with
		/// its type arguments, followed by array ranks, pointer and nullable marks. Gives its text,
		/// its range and its tokens (for ParseMemberTypeReference); nothing is taken from a token
		/// that starts no type.
		/// </summary>
		protected void ReadTypeName(ParseData data, out string typeName, out SourceRange range, out TokenQueueBase queue)
		{
			typeName = String.Empty;
			range = SourceRange.Empty;
			queue = new TokenQueueBase();
			Token first = data == null ? null : data.CurrentToken;
			if (first == null)
				return;
			StringBuilder text = new StringBuilder();
			if (first.Value == "~")
				TakeTypeToken(data, queue, text);
			else
			{
				int depth = 0;
				bool expectName = true;
				while (data.TokenCount > 0)
				{
					string value = data.CurrentToken.Value;
					string name = data.CurrentToken.EscapedValue;
					bool isName = name.Length > 0 && (Char.IsLetter(name[0]) || name[0] == '_');
					if (expectName ? !isName : !(value == "." || value == "::" || value == "<" || (depth > 0 && (value == "," || value == ">" || value == ">>"))))
						break;
					TakeTypeToken(data, queue, text);
					if (value == "<")
						depth++;
					else if (value == ">")
						depth--;
					else if (value == ">>")
						depth -= 2;
					expectName = value == "." || value == "::" || value == "<" || value == ",";
				}
				while (data.TokenCount > 0 && text.Length > 0)
				{
					string value = data.CurrentToken.Value;
					if (value == "?" || value == "*")
						TakeTypeToken(data, queue, text);
					else if (value == "[" && IsArrayRank(data))
					{
						while (data.TokenCount > 0 && data.CurrentToken.Value != "]")
							TakeTypeToken(data, queue, text);
						TakeTypeToken(data, queue, text);
					}
					else
						break;
				}
			}
			typeName = text.ToString();
			if (queue.Count > 0)
				range = new SourceRange(first.Range.Start, data.LastDequeuedToken.Range.End);
		}
		static void TakeTypeToken(ParseData data, TokenQueueBase queue, StringBuilder text)
		{
			if (data.TokenCount == 0)
				return;
			Token token = data.Dequeue();
			queue.Enqueue(token);
			text.Append(token.EscapedValue);
		}
		/// <summary>
		/// True when the bracket at the start of the tokens is an array rank ("[]", "[,]").
		/// </summary>
		static bool IsArrayRank(ParseData data)
		{
			ParseData ahead = data.CloneQueue();
			ahead.Dequeue();
			while (ahead.TokenCount > 0 && ahead.CurrentToken.Value == ",")
				ahead.Dequeue();
			return ahead.TokenCount > 0 && ahead.CurrentToken.Value == "]";
		}
		/// <summary>
		/// Reads the type name as the queue form does, giving its text and range.
		/// </summary>
		protected void ReadTypeName(ParseData data, out string typeName, out SourceRange range)
		{
			TokenQueueBase queue;
			ReadTypeName(data, out typeName, out range, out queue);
		}
	}
}
