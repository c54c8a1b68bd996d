using System.IO;
using DevExpress.SolriNex.StructuralParser;
using RallaTo.CSharp20;

namespace RallaTo
{
	/// <summary>
	/// The words and token kinds of C#, read with its lexer: its keywords, its built-in types
	/// (by keyword or full name) and its numeric literals.
	/// </summary>
	public class CSharpTokens : LanguageTokensBase
	{
		public static readonly CSharpTokens Instance = new CSharpTokens();
		static readonly CSharp30Parser _Parser = new CSharp30Parser();

		/// <summary>
		/// The tokens of the text as the lexer reads them, comments and preprocessor lines
		/// included, in the order of the text.
		/// </summary>
		public static TokenCollection GetTokens(string text)
		{
			TokenCollection result = new TokenCollection();
			if (text == null)
				return result;
			Yylex lexer = new Yylex(new StringReader(text), 1, 1);
			while (lexer.advance())
				result.Add(new Token(lexer.Start, lexer.End, lexer.Line, lexer.Col, lexer.EndLine, lexer.EndCol, lexer.token(), lexer.value()));
			return result;
		}
		public static bool IsKeywordType(int tokenType)
		{
			return tokenType >= TokenType.Abstract && tokenType <= TokenType.While;
		}
		/// <summary>
		/// True when the text is one keyword.
		/// </summary>
		public override bool IsKeyword(string value)
		{
			if (value == null || value.Length == 0)
				return false;
			TokenCollection tokens = GetTokens(value);
			return tokens.Count == 1 && tokens[0].Value == value && IsKeywordType(tokens[0].Type);
		}
		public override bool IsNumber(int tokenType)
		{
			return tokenType == TokenType.IntegerLiteral || tokenType == TokenType.RealLiteral;
		}
		public override bool IsStandardType(string typeName)
		{
			if (typeName == null || typeName.Length == 0)
				return false;
			return CSharp30Parser.GetSimpleTypeName(typeName) != typeName || _Parser.GetFullTypeName(typeName) != typeName;
		}
	}
}
