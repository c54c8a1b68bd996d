/*
 * Answers the editor core's questions about C++ tokens by drawing on the CppScanner tables. It
 * tells whether a word is a keyword, a token type is a number or a type name is built from
 * standard types, and it gives the name of a token's coloring category. GetTokenCollection runs a
 * fresh Scanner over a string and keeps every token except line ends. The comments that the
 * Scanner set aside while reading are passed back through the out parameter.
 */
using System;
using System.Collections;
using DevExpress.SolriNex.StructuralParser;
using TelraTro.CppScanner;

namespace TelraTro
{
	/// <summary>
	/// The C++ language's tokens as the core asks about them: its keywords, numbers and standard
	/// types, and a text read into tokens (comments apart).
	/// </summary>
	public class CppTokens : LanguageTokensBase
	{
		/// <summary>
		/// The same number the scanner gives to words that are not keywords.
		/// </summary>
		public const int Identifier = CppScanner.CppScanner.IDENTIFIER;
		/// <summary>
		/// The words that can make up a built-in type name. IsStandardType accepts any combination
		/// of them, repeats included.
		/// </summary>
		static readonly string[] _StandardTypes = { "bool", "char", "wchar_t", "short", "int", "long", "float", "double", "void", "signed", "unsigned", "__int8", "__int16", "__int32", "__int64" };

		public override bool IsKeyword(string value)
		{
			return CppScanner.CppScanner.IsKeyword(value);
		}
		public override bool IsNumber(int tokenType)
		{
			return tokenType == CppScanner.CppScanner.INTEGERLITERAL || tokenType == CppScanner.CppScanner.FLOATINGLITERAL;
		}
		public override bool IsStandardType(string typeName)
		{
			// The name is split on whitespace, and every word must be one of the standard types.
			// For example, "unsigned long" is true and "unsigned foo" is false. Null, empty and
			// all-blank names are always false.
			return typeName != null && typeName.Trim().Length > 0 && Array.TrueForAll(typeName.Split((char[])null, StringSplitOptions.RemoveEmptyEntries), word => Array.IndexOf(_StandardTypes, word) >= 0);
		}
		/// <summary>
		/// The name of the token's category (TokenCategory) for coloring.
		/// </summary>
		public static string GetTokenCategory(Token token)
		{
			// Operator is the default, so any token that matches none of the checks below,
			// punctuation and MaxT tokens included, is colored as an operator.
			TokenCategory category = TokenCategory.Operator;
			if (token == null)
				category = TokenCategory.Unknown;
			else if (token.Type == LanguageParserBase.CommentTokenType || token.Type == CppScanner.CppScanner.SINGLELINECOMMENT || token.Type == CppScanner.CppScanner.MULTILINECOMMENT)
				category = token.Value != null && (token.Value.StartsWith("///") || token.Value.StartsWith("/**")) ? TokenCategory.XmlComment : TokenCategory.Comment;
			else if ((token.Type >= 149 && token.Type <= 165) || token.Type == CppScanner.CppScanner.PREPROCESSORTOKEN || token.Type == CppScanner.CppScanner.OTHERPPTOKEN)
				category = TokenCategory.PreprocessorKeyword;
			else if (token.Type == CppScanner.CppScanner.IDENTIFIER)
				category = TokenCategory.Identifier;
			else if (CppScanner.CppScanner.IsKeyword(token.Value))
				category = TokenCategory.Keyword;
			else if (token.Type == CppScanner.CppScanner.INTEGERLITERAL || token.Type == CppScanner.CppScanner.FLOATINGLITERAL)
				category = TokenCategory.Number;
			else if (token.Type == CppScanner.CppScanner.STRINGLITERAL || token.Type == CppScanner.CppScanner.CHARACTERLITERAL)
				category = TokenCategory.String;
			return category.ToString();
		}
		/// <summary>
		/// The tokens of text, line terminators left out; its comments go to comments.
		/// </summary>
		public TokenCollection GetTokenCollection(string text, out CommentCollection comments)
		{
			TokenCollection result = new TokenCollection();
			// A null text is scanned as an empty string, which gives no tokens.
			Scanner scanner = new Scanner(new SourceStringReader(text == null ? String.Empty : text));
			// The loop starts with the first real token, because Init's starting token is never
			// handed out by Scan. It stops at the first EOF token, which is left out of the
			// result.
			for (Token token = scanner.Scan(); token.Type != CppScanner.CppScanner.EOF; token = scanner.Scan())
				if (token.Type != CppScanner.CppScanner.EOL)
					result.Add(token);
			// The scanner collects comments while reading, so they can be taken only after the
			// loop has read to the end.
			comments = scanner.Comments;
			return result;
		}
	}
}
