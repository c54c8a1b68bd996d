using System;
using System.Text;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// The parts of a declaration that a language's element reads from its statement's tokens:
	/// its attribute sections and its (qualified) name.
	/// </summary>
	public abstract partial class CodeElement
	{
		static bool IsNameToken(Token token)
		{
			if (token == null)
				return false;
			string value = token.EscapedValue;
			return value != null && value.Length > 0 && (Char.IsLetter(value[0]) || value[0] == '_');
		}
		static bool TokenIs(ParseData data, string value)
		{
			Token token = data.CurrentToken;
			return token != null && token.Value == value;
		}
		/// <summary>
		/// Moves the tokens up to a comma or the given close token outside brackets into a new
		/// queue; neither stop token is taken.
		/// </summary>
		static TokenQueueBase QueueUpToListEnd(ParseData data, string close)
		{
			TokenQueueBase result = new TokenQueueBase();
			int depth = 0;
			while (data.TokenCount > 0)
			{
				string value = data.CurrentToken.Value;
				if (depth == 0 && (value == "," || value == close))
					break;
				if (value == "(" || value == "[" || value == "{")
					depth++;
				else if (value == ")" || value == "]" || value == "}")
					depth--;
				result.Enqueue(data.Dequeue());
			}
			return result;
		}
		/// <summary>
		/// Reads the attribute sections ("[target: A(1), B(X = 2)]") at the start of the tokens
		/// into this element's attributes; a named argument becomes an attribute variable
		/// initializer.
		/// </summary>
		protected void ReadAttributes(ParseData data)
		{
			while (data != null && TokenIs(data, "["))
			{
				Token open = data.Dequeue();
				AttributeSection section = new AttributeSection();
				Token next = data.CurrentToken;
				if (IsNameToken(next) && data.TokenCount > 1)
				{
					ParseData ahead = data.CloneQueue();
					ahead.Dequeue();
					if (TokenIs(ahead, ":"))
					{
						section.Name = data.Dequeue().Value;
						data.Dequeue();
					}
				}
				while (data.TokenCount > 0 && !TokenIs(data, "]"))
				{
					ReadAttribute(data, section);
					if (!TokenIs(data, ","))
						break;
					data.Dequeue();
				}
				Token close = TokenIs(data, "]") ? data.Dequeue() : data.LastDequeuedToken;
				section.SetRange(new SourceRange(open.Range.Start, close.Range.End));
				AddAttributeSection(section);
			}
		}
		void ReadAttribute(ParseData data, AttributeSection section)
		{
			Token start = data.CurrentToken;
			string name;
			SourceRange nameRange;
			ReadNameAndRange(data, out name, out nameRange);
			if (name.Length == 0)
			{
				QueueUpToListEnd(data, "]");
				return;
			}
			Attribute attribute = new Attribute();
			int dot = name.LastIndexOf('.');
			attribute.Name = name.Substring(dot + 1);
			attribute.NameRange = nameRange;
			if (dot > 0 && data.Parser != null && data.Parser.ExpressionParser != null)
				attribute.Qualifier = data.Parser.ExpressionParser.Parse(new SourceStringReader(name.Substring(0, dot), start.Line, start.Column));
			if (TokenIs(data, "("))
			{
				data.Dequeue();
				while (data.TokenCount > 0 && !TokenIs(data, ")"))
				{
					Token argumentStart = data.CurrentToken;
					TokenQueueBase argument = QueueUpToListEnd(data, ")");
					Token last = argument.LastToken;
					Token nameToken = argument.Dequeue();
					if (argument.Count > 1 && IsNameToken(nameToken) && argument.CurrentToken.Value == "=")
					{
						argument.Dequeue();
						ElementReferenceExpression left = new ElementReferenceExpression(nameToken.EscapedValue, nameToken.Range);
						AttributeVariableInitializer initializer = new AttributeVariableInitializer(left, data.Parser == null ? null : data.Parser.ParseExpression(argument));
						initializer.SetRange(new SourceRange(argumentStart.Range.Start, last.Range.End));
						attribute.AddArgument(initializer);
					}
					else
					{
						TokenQueueBase whole = new TokenQueueBase();
						whole.Enqueue(nameToken);
						whole.Append(argument);
						Expression expression = data.Parser == null ? null : data.Parser.ParseExpression(whole);
						if (expression != null)
							attribute.AddArgument(expression);
					}
					if (!TokenIs(data, ","))
						break;
					data.Dequeue();
				}
				if (TokenIs(data, ")"))
					data.Dequeue();
			}
			attribute.SetRange(new SourceRange(start.Range.Start, data.LastDequeuedToken.Range.End));
			section.AddNode(attribute);
		}
		/// <summary>
		/// Reads a name, qualified names joined by dots ("IList.Add", "System.Text"), and the
		/// range it covers; a name is not taken from a token that is no name.
		/// </summary>
		protected void ReadNameAndRange(ParseData data, out string name, out SourceRange range)
		{
			name = String.Empty;
			range = SourceRange.Empty;
			if (data == null || !IsNameToken(data.CurrentToken))
				return;
			StringBuilder text = new StringBuilder();
			Token first = data.Dequeue();
			Token last = first;
			text.Append(first.EscapedValue);
			while (TokenIs(data, ".") && data.TokenCount > 1)
			{
				ParseData ahead = data.CloneQueue();
				ahead.Dequeue();
				if (!IsNameToken(ahead.CurrentToken))
					break;
				data.Dequeue();
				last = data.Dequeue();
				text.Append('.').Append(last.EscapedValue);
			}
			name = text.ToString();
			range = new SourceRange(first.Range.Start, last.Range.End);
		}
	}
}
