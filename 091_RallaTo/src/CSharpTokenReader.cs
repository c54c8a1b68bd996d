using System;
using System.Collections.Generic;
using System.IO;
using DevExpress.SolriNex.StructuralParser;
using RallaTo.CSharp20;

namespace RallaTo
{
	/// <summary>
	/// The tokens of a C# source, read with the lexer (CSharp20.Yylex): the code tokens in
	/// order, and apart from them the comments and preprocessor lines. Conditional compilation is
	/// applied here: the code of a branch whose #if, #elif or #else does not hold is left out,
	/// with the symbols that #define and #undef set.
	/// </summary>
	public class CSharpTokenReader : ITokenReader
	{
		readonly List<Token> _Tokens = new List<Token>();
		readonly List<Token> _Trivia = new List<Token>();
		readonly Dictionary<string, bool> _Symbols = new Dictionary<string, bool>();
		readonly Stack<bool[]> _Conditions = new Stack<bool[]>();
		int _Position;
		Token _End;

		public CSharpTokenReader(ISourceReader reader)
		{
			if (reader != null)
				Read(reader.GetStream(), reader.StartLine, reader.StartColumn);
			else
				Read(null, 1, 1);
		}
		public CSharpTokenReader(string text, int line, int column)
		{
			Read(new StringReader(text == null ? String.Empty : text), line, column);
		}
		/// <summary>
		/// Over tokens already read (an element's statement).
		/// </summary>
		public CSharpTokenReader(List<Token> tokens)
		{
			_Tokens.AddRange(tokens);
			Token last = _Tokens.Count > 0 ? _Tokens[_Tokens.Count - 1] : null;
			if (last == null)
				SetEnd(0, 1, 1);
			else
				SetEnd(last.EndPosition, last.EndLine, last.EndColumn);
		}

		void Read(TextReader textReader, int line, int column)
		{
			int endLine = line;
			int endColumn = column;
			int textEnd = 0;
			if (textReader != null)
			{
				Yylex lexer = new Yylex(textReader, line, column);
				while (lexer.advance())
				{
					Token token = new Token(lexer.Start, lexer.End, lexer.Line, lexer.Col, lexer.EndLine, lexer.EndCol, lexer.token(), lexer.value());
					if (IsTrivia(token.Type))
					{
						_Trivia.Add(token);
						if (IsDirective(token.Type))
							ApplyDirective(token);
					}
					else if (IsActive)
					{
						if (_Tokens.Count > 0)
							_Tokens[_Tokens.Count - 1].Next = token;
						_Tokens.Add(token);
					}
				}
				endLine = lexer.Line;
				endColumn = lexer.Col;
				textEnd = lexer.Start;
			}
			SetEnd(textEnd, endLine, endColumn);
		}
		/// <summary>
		/// The EOF token stands where the text ends.
		/// </summary>
		void SetEnd(int position, int line, int column)
		{
			_End = new Token(position, position, line, column, line, column, TokenType.EOF, String.Empty);
		}

		#region Kinds
		public static bool IsComment(int type)
		{
			return type >= TokenType.SingleLineComment && type <= TokenType.XmlMultiLineDocComment;
		}
		public static bool IsDirective(int type)
		{
			return (type >= TokenType.RegionDirective && type <= TokenType.EndifDirective)
				|| (type >= TokenType.DefineDirective && type <= TokenType.UnknownDirective);
		}
		public static bool IsTrivia(int type)
		{
			return IsComment(type) || IsDirective(type);
		}
		#endregion

		#region Conditional compilation
		/// <summary>
		/// True while the code read is compiled: every enclosing #if branch holds.
		/// </summary>
		bool IsActive
		{
			get { return _Conditions.Count == 0 || _Conditions.Peek()[0]; }
		}
		/// <summary>
		/// The text after the directive's word: "#if A &amp;&amp; B" gives "A &amp;&amp; B".
		/// </summary>
		static string GetDirectiveArgument(Token token)
		{
			string text = token.Value.Substring(1).TrimStart();
			int length = 0;
			while (length < text.Length && Char.IsLetter(text[length]))
				length++;
			string argument = text.Substring(length);
			int comment = argument.IndexOf("//");
			if (comment >= 0)
				argument = argument.Substring(0, comment);
			return argument.Trim();
		}
		void ApplyDirective(Token token)
		{
			// Each open #if keeps: is its current branch compiled, has a branch been compiled, was
			// the code around it compiled.
			switch (token.Type)
			{
				case TokenType.IfDirective:
				{
					bool outer = IsActive;
					bool holds = outer && Evaluate(GetDirectiveArgument(token));
					_Conditions.Push(new bool[] { holds, holds, outer });
					break;
				}
				case TokenType.ElifDirective:
					if (_Conditions.Count > 0)
					{
						bool[] condition = _Conditions.Peek();
						condition[0] = condition[2] && !condition[1] && Evaluate(GetDirectiveArgument(token));
						condition[1] |= condition[0];
					}
					break;
				case TokenType.ElseDirective:
					if (_Conditions.Count > 0)
					{
						bool[] condition = _Conditions.Peek();
						condition[0] = condition[2] && !condition[1];
						condition[1] = true;
					}
					break;
				case TokenType.EndifDirective:
					if (_Conditions.Count > 0)
						_Conditions.Pop();
					break;
				case TokenType.DefineDirective:
					if (IsActive)
						_Symbols[GetDirectiveArgument(token)] = true;
					break;
				case TokenType.UndefDirective:
					if (IsActive)
						_Symbols.Remove(GetDirectiveArgument(token));
					break;
			}
		}
		/// <summary>
		/// Evaluates a conditional expression: symbols, true, false, !, ==, !=, &amp;&amp;, || and
		/// parentheses.
		/// </summary>
		bool Evaluate(string text)
		{
			List<Token> tokens = new List<Token>();
			Yylex lexer = new Yylex(new StringReader(text), 1, 1);
			while (lexer.advance())
				tokens.Add(new Token(1, 1, 1, 1, lexer.token(), lexer.value()));
			int position = 0;
			return EvaluateOr(tokens, ref position);
		}
		bool EvaluateOr(List<Token> tokens, ref int position)
		{
			bool result = EvaluateAnd(tokens, ref position);
			while (position < tokens.Count && tokens[position].Type == TokenType.LogicalOr)
			{
				position++;
				result = EvaluateAnd(tokens, ref position) | result;
			}
			return result;
		}
		bool EvaluateAnd(List<Token> tokens, ref int position)
		{
			bool result = EvaluateEquality(tokens, ref position);
			while (position < tokens.Count && tokens[position].Type == TokenType.LogicalAnd)
			{
				position++;
				result = EvaluateEquality(tokens, ref position) & result;
			}
			return result;
		}
		bool EvaluateEquality(List<Token> tokens, ref int position)
		{
			bool result = EvaluateUnary(tokens, ref position);
			while (position < tokens.Count && (tokens[position].Type == TokenType.Equal || tokens[position].Type == TokenType.NotEqual))
			{
				bool equal = tokens[position].Type == TokenType.Equal;
				position++;
				bool right = EvaluateUnary(tokens, ref position);
				result = equal ? result == right : result != right;
			}
			return result;
		}
		bool EvaluateUnary(List<Token> tokens, ref int position)
		{
			if (position >= tokens.Count)
				return false;
			Token token = tokens[position++];
			switch (token.Type)
			{
				case TokenType.Not:
					return !EvaluateUnary(tokens, ref position);
				case TokenType.OpenParen:
				{
					bool result = EvaluateOr(tokens, ref position);
					if (position < tokens.Count && tokens[position].Type == TokenType.CloseParen)
						position++;
					return result;
				}
				case TokenType.True:
					return true;
				case TokenType.False:
					return false;
			}
			return _Symbols.ContainsKey(token.EscapedValue);
		}
		#endregion

		#region ITokenReader
		/// <summary>
		/// The token at the reader's position; null past the last one.
		/// </summary>
		public Token CurrentToken
		{
			get { return _Position < _Tokens.Count ? _Tokens[_Position] : null; }
		}
		public Token NextToken
		{
			get { return _Position + 1 < _Tokens.Count ? _Tokens[_Position + 1] : null; }
		}
		public bool Eof
		{
			get { return _Position >= _Tokens.Count; }
		}
		public Token MoveForward()
		{
			if (_Position < _Tokens.Count)
				_Position++;
			return CurrentToken;
		}
		#endregion

		/// <summary>
		/// The code token at index; past the last one, a token of type EOF where the code ends.
		/// </summary>
		public Token this[int index]
		{
			get { return index >= 0 && index < _Tokens.Count ? _Tokens[index] : _End; }
		}
		public int Position
		{
			get { return _Position; }
			set { _Position = value; }
		}
		public int Count
		{
			get { return _Tokens.Count; }
		}
		/// <summary>
		/// The comments and preprocessor lines, in the order of the source.
		/// </summary>
		public List<Token> Trivia
		{
			get { return _Trivia; }
		}
	}
}
