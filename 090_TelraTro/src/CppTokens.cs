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
		public const int Identifier = CppScanner.CppScanner.IDENTIFIER;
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
			return typeName != null && Array.IndexOf(_StandardTypes, typeName.Trim()) >= 0;
		}
		/// <summary>
		/// The tokens of text, line terminators left out; its comments go to comments.
		/// </summary>
		public TokenCollection GetTokenCollection(string text, out CommentCollection comments)
		{
			TokenCollection result = new TokenCollection();
			Scanner scanner = new Scanner(new SourceStringReader(text == null ? String.Empty : text));
			for (Token token = scanner.Scan(); token.Type != CppScanner.CppScanner.EOF; token = scanner.Scan())
				if (token.Type != CppScanner.CppScanner.EOL)
					result.Add(token);
			comments = scanner.Comments;
			return result;
		}
	}
}
