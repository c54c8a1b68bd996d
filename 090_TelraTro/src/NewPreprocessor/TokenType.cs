namespace TelraTro.NewPreprocessor
{
	/// <summary>
	/// The numbers of the tokens the preprocessor reads, as the C++ scanner gives them: a
	/// directive's name after '#' is its own token; line terminators are the whitespace between
	/// directives. A region is the pragma "#pragma region", so its own numbers are never scanned.
	/// </summary>
	public enum TokenType
	{
		TOKEN_EOF = 0,
		TOKEN_WHITESPACE = 1,
		TOKEN_ParenOpen = 12,
		TOKEN_ParenClose = 13,
		TOKEN_ppIf = 149,
		TOKEN_ppIfdef = 150,
		TOKEN_ppIfndef = 151,
		TOKEN_ppElif = 152,
		TOKEN_ppElse = 153,
		TOKEN_ppEndif = 154,
		TOKEN_ppInclude = 155,
		TOKEN_ppDefine = 156,
		TOKEN_ppUndef = 157,
		TOKEN_ppLine = 158,
		TOKEN_ppError = 159,
		TOKEN_ppPragma = 160,
		TOKEN_ppAssembly = 161,
		TOKEN_ppRegion = 233,
		TOKEN_ppEndregion = 234
	}

	/// <summary>
	/// The token numbers that macro expansion looks for.
	/// </summary>
	public static class CppTokenType
	{
		public const int EOF = 0;
		public const int StringLiteral = 5;
		public const int ParenOpen = 12;
		public const int DoubleSharp = 147;
	}
}
