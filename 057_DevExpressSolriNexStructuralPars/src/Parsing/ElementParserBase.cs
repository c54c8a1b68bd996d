using System;
using System.Collections.Specialized;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// The parts of declarations and calls that an element reads from its statement's tokens the
	/// way its language writes them: modifiers, ancestors, type parameters, arguments and
	/// parameter lists. Each language's parser hands out its own (ParserBase.ElementParser).
	/// </summary>
	public abstract class ElementParserBase
	{
		readonly ParserBase _Parser;

		protected ElementParserBase(ParserBase parser)
		{
			_Parser = parser;
		}

		/// <summary>
		/// Reads the modifiers at the start of the tokens into the element's visibility and
		/// flags.
		/// </summary>
		public abstract void ReadAccessSpecifiers(ParseData data, AccessSpecifiedElement element);
		/// <summary>
		/// Reads the names of the ancestors and interfaces listed at the start of the tokens.
		/// </summary>
		public abstract StringCollection ReadImplements(ParseData data, LanguageElement element);
		/// <summary>
		/// Reads the type parameter list at the start of the tokens; null when none stands there.
		/// </summary>
		public abstract GenericModifier ParseGenericModifier(ParseData data);

		/// <summary>
		/// Reads the arguments of a call, each up to a comma outside brackets, up to the closing
		/// parenthesis or bracket that ends the list (which is not taken).
		/// </summary>
		public virtual ExpressionCollection ReadArguments(ParseData data, LanguageElement element)
		{
			ExpressionCollection result = new ExpressionCollection();
			while (data != null && data.TokenCount > 0 && !IsListEnd(data.CurrentToken))
			{
				TokenQueueBase argument = new TokenQueueBase();
				int depth = 0;
				while (data.TokenCount > 0)
				{
					Token token = data.CurrentToken;
					if (depth == 0 && (token.Value == "," || IsListEnd(token)))
						break;
					if (token.Value == "(" || token.Value == "[" || token.Value == "{")
						depth++;
					else if (IsListEnd(token) || token.Value == "}")
						depth--;
					argument.Enqueue(data.Dequeue());
				}
				Expression expression = _Parser == null ? null : _Parser.ParseExpression(argument);
				if (expression != null)
					result.Add(expression);
				if (data.TokenCount == 0 || data.CurrentToken.Value != ",")
					break;
				data.Dequeue();
			}
			return result;
		}
		/// <summary>
		/// Reads the parameters up to the token of the given type that ends the list (which is not
		/// taken): each the language's parameter element, reading itself, and a detail node of the
		/// element.
		/// </summary>
		public virtual LanguageElementCollection ReadParameterList(ParseData data, LanguageElement element, int closeTokenType)
		{
			LanguageElementCollection result = new LanguageElementCollection();
			while (data != null && data.TokenCount > 0 && data.CurrentTokenType != closeTokenType)
			{
				Token start = data.CurrentToken;
				Param parameter = _Parser.ElementFactory.NewParam();
				parameter.Parse(data);
				if (parameter.Name != null && parameter.Name.Length > 0)
				{
					result.Add(parameter);
					if (element != null)
						element.AddDetailNode(parameter);
				}
				if (data.TokenCount > 0 && data.CurrentToken.Value == ",")
					data.Dequeue();
				else if (data.CurrentToken == start)
					data.Dequeue();
			}
			return result;
		}

		/// <summary>
		/// Marks the current token, which closes the element's block ("}" or "End ..."), as the
		/// block's end.
		/// </summary>
		public virtual void ReadBlockEnd(ParseData data, LanguageElement element)
		{
			DelimiterCapableBlock block = element as DelimiterCapableBlock;
			if (block != null && data != null && data.TokenCount > 0)
				block.SetBlockEnd(data.CurrentToken.Range);
		}

		/// <summary>
		/// Reads the array modifier that follows a declared name ("(3)", "[]") into an element;
		/// null when none stands there or the language writes none.
		/// </summary>
		public virtual ArrayNameModifier ParseArrayNameModifier(ParseData data)
		{
			return null;
		}
		/// <summary>
		/// Reads the array modifiers that follow a declared name, one after the other.
		/// </summary>
		public LanguageElementCollection ParseArrayNameModifiers(ParseData data)
		{
			LanguageElementCollection result = new LanguageElementCollection();
			ArrayNameModifier modifier = ParseArrayNameModifier(data);
			while (modifier != null)
			{
				result.Add(modifier);
				modifier = ParseArrayNameModifier(data);
			}
			return result;
		}
		/// <summary>
		/// The text and tokens of the array modifiers that follow a declared name; null when the
		/// language writes none.
		/// </summary>
		public virtual SourceTextRange ParseArrayNameModifierString(ParseData data)
		{
			return null;
		}

		static bool IsListEnd(Token token)
		{
			return token.Value == ")" || token.Value == "]";
		}

		public ParserBase Parser
		{
			get { return _Parser; }
		}
	}
}
