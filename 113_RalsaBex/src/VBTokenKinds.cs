using RalsaBex.VB90;

namespace RalsaBex
{
	/// <summary>
	/// The token kinds that the Visual Basic elements read from their statements' tokens, by the
	/// names they use, over the kinds the scanner reads (VB90.Tokens).
	/// </summary>
	public enum CSLexTokenType
	{
		LineTerminator = Tokens.LineTerminator,
		Colon = Tokens.Colon,
		Assignment = Tokens.EqualsSymbol,
		As = Tokens.As,
		New = Tokens.New,
		Case = Tokens.Case,
		Else = Tokens.Else,
		ElseIf = Tokens.ElseIf
	}

	/// <summary>
	/// Token kinds by the names shared with the other languages: the line end and the statement
	/// separator (":"), and the words the elements test for.
	/// </summary>
	public sealed class TokenType
	{
		public const int LineEnd = Tokens.LineTerminator;
		public const int Statement = Tokens.Colon;
		public const int Equals = Tokens.EqualsSymbol;
		public const int As = Tokens.As;
		public const int New = Tokens.New;
		public const int While = Tokens.While;
		public const int Until = Tokens.Until;

		TokenType()
		{
		}
	}

	/// <summary>
	/// Token kinds by the names common to the languages' declarations: ACTIVATE is the word that
	/// brings in a declared type (As), EOL and CRLF the line end, ASSIGN the "=". The access
	/// words that Visual Basic writes as two words (Protected Friend) have no kind of their own.
	/// </summary>
	public sealed class LanguageTokenType
	{
		public const int IDENT = Tokens.Identifier;
		public const int ACTIVATE = Tokens.As;
		public const int As = Tokens.As;
		public const int ASSIGN = Tokens.EqualsSymbol;
		public const int EOL = Tokens.LineTerminator;
		public const int CRLF = Tokens.LineTerminator;
		public const int COLON = Tokens.Colon;
		public const int COMMA = Tokens.Comma;
		public const int LineContinuation = Tokens.LineContinuation;
		public const int QuestionMark = Tokens.Question;
		public const int OpenParen = Tokens.ParenOpen;
		public const int CloseParen = Tokens.ParenClose;
		public const int PARA_OPEN = Tokens.ParenOpen;
		public const int PARA_CLOSE = Tokens.ParenClose;
		public const int END = Tokens.EndToken;
		public const int PUBLIC = Tokens.Public;
		public const int PRIVATE = Tokens.Private;
		public const int PROTECTED = Tokens.Protected;
		public const int FRIEND = Tokens.Friend;
		public const int INTERNAL = Tokens.Friend;
		public const int PROTECTED_INTERNAL = Tokens.MaxTokens + 1;
		public const int PRIVATE_PROTECTED = Tokens.MaxTokens + 2;
		public const int STATIC = Tokens.Static;
		public const int SHARED = Tokens.Shared;
		public const int Shared = Tokens.Shared;
		public const int MODULE = Tokens.Module;
		public const int EVENT = Tokens.Event;
		public const int DELEGATE = Tokens.Delegate;
		public const int FUNCTION = Tokens.Function;
		public const int Function = Tokens.Function;
		public const int Sub = Tokens.Sub;
		public const int Dim = Tokens.Dim;
		public const int New = Tokens.New;
		public const int IMPLEMENTS = Tokens.Implements;
		public const int Implements = Tokens.Implements;
		public const int INHERITS = Tokens.Inherits;
		public const int Handles = Tokens.Handles;
		public const int Overloads = Tokens.Overloads;
		public const int Operator = Tokens.Operator;
		public const int Narrowing = Tokens.Narrowing;
		public const int Widening = Tokens.Widening;
		public const int Extern = Tokens.Declare;
		public const int Ansi = Tokens.Ansi;
		public const int Auto = Tokens.Auto;
		public const int Unicode = Tokens.Unicode;

		LanguageTokenType()
		{
		}
	}
}
