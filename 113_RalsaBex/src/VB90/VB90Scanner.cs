/*
 * Turns Visual Basic text into the token list the parser reads through ITokenReader. Scan walks
 * the text once with a character cursor that only Next advances, and ScanToken picks the kind of
 * token from its first characters. Each finished token goes to the trivia list, or to the code
 * list while the conditional stack says the code is active. Directive tokens update that stack and
 * the #Const table as soon as they are read. DirectiveEvaluator computes a directive's value by
 * scanning its text with a second scanner and evaluating it by recursive descent. Reading later
 * uses a separate position that never passes the end token.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using DevExpress.SolriNex.StructuralParser;

namespace RalsaBex.VB90
{
	/// <summary>
	/// The Visual Basic scanner: reads source text into tokens of the kinds Tokens names, with the
	/// line and column where each starts and ends (1-based, the end one past the last character)
	/// and its offsets in the text. The code tokens, line ends included, stand in order; comments,
	/// line continuations and directives stand apart (Trivia). Conditional compilation is applied
	/// here: the code of an #If, #ElseIf or #Else branch that does not hold is left out, with the
	/// constants #Const sets. An XML literal that stands where an expression starts is one token.
	/// </summary>
	public class VB90Scanner : ITokenReader
	{
		/// <summary>
		/// Code tokens in order, linked through Next when Add places them; a run of line ends is
		/// kept as one.
		/// </summary>
		readonly List<Token> _Tokens = new List<Token>();
		/// <summary>
		/// Comments, continuations and directives in text order, including those inside branches
		/// that are left out.
		/// </summary>
		readonly List<Token> _Trivia = new List<Token>();
		/// <summary>
		/// #Const values by name, matched without regard to case, as DirectiveEvaluator produced
		/// them: bool, double, string or null.
		/// </summary>
		readonly Dictionary<string, object> _Constants = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
		/// <summary>
		/// One entry per open #If: [0] says whether its current branch holds, [1] whether any
		/// branch of that #If has held.
		/// </summary>
		readonly Stack<bool[]> _Conditions = new Stack<bool[]>();
		/// <summary>
		/// 71, 80 or 90 as GetKeyword reads it; below 80 the words added in 8.0 are names.
		/// </summary>
		readonly int _Version;
		/// <summary>
		/// The EOF token the indexer returns for any index outside the list, placed where the text
		/// or the last token ends.
		/// </summary>
		Token _End;
		/// <summary>
		/// Reading cursor into _Tokens; MoveForward keeps it at Count or below.
		/// </summary>
		int _Position;
		string _Text;
		/// <summary>
		/// Scanning cursor: _Index is the offset into _Text, and _Line and _Column are where that
		/// offset stands; Next moves all three together.
		/// </summary>
		int _Index;
		int _Line;
		int _Column;

		public VB90Scanner(ISourceReader reader)
			: this(reader, 90)
		{
		}
		/// <summary>
		/// Reads the words of the Visual Basic version given (71, 80 or 90) as its keywords.
		/// </summary>
		public VB90Scanner(ISourceReader reader, int version)
		{
			_Version = version;
			// A null reader scans empty text at position 1,1. Otherwise the reader's StartLine and
			// StartColumn give the first character's position, so the tokens of a fragment carry
			// the positions of the larger text.
			if (reader == null)
				Scan(String.Empty, 1, 1, false);
			else
				using (TextReader textReader = reader.GetStream())
					Scan(textReader == null ? String.Empty : textReader.ReadToEnd(), reader.StartLine, reader.StartColumn, false);
		}
		public VB90Scanner(string text, int line, int column)
		{
			_Version = 90;
			Scan(text, line, column, false);
		}
		/// <summary>
		/// Over tokens already read (the tokens of a statement).
		/// </summary>
		public VB90Scanner(List<Token> tokens)
		{
			_Version = 90;
			// The tokens are taken as given: no line ends merged, no conditional compilation
			// applied, and no Next links set.
			_Tokens.AddRange(tokens);
			Token last = _Tokens.Count > 0 ? _Tokens[_Tokens.Count - 1] : null;
			// The EOF token sits at the end of the last token, or at offset 0 and position 1,1 for
			// an empty list.
			if (last == null)
				_End = new Token(0, 0, 1, 1, 1, 1, Tokens.EOF, String.Empty);
			else
				_End = new Token(last.EndPosition, last.EndPosition, last.EndLine, last.EndColumn, last.EndLine, last.EndColumn, Tokens.EOF, String.Empty);
		}
		/// <summary>
		/// Every token of the text in order, comments, continuations and directives among them,
		/// with no branch left out.
		/// </summary>
		public static List<Token> GetAllTokens(string text)
		{
			// keepAll puts every token, trivia included, into _Tokens in text order. Nothing is
			// split off, no directive is applied so no branch is dropped, no line ends are merged,
			// and no Next links are set.
			VB90Scanner scanner = new VB90Scanner(90);
			scanner.Scan(text, 1, 1, true);
			return scanner._Tokens;
		}
		VB90Scanner(int version)
		{
			_Version = version;
		}
		/// <summary>
		/// Line ends removed, the other tokens in their order; DirectiveEvaluator reads a
		/// directive's expression this way.
		/// </summary>
		internal List<Token> AllCodeTokens()
		{
			List<Token> result = new List<Token>();
			foreach (Token token in _Tokens)
				if (token.Type != Tokens.LineTerminator)
					result.Add(token);
			return result;
		}

		#region Reading
		/// <summary>
		/// The code tokens read; the token at Count and past it is the end (EOF).
		/// </summary>
		public Token this[int index]
		{
			// Any index below 0, or at Count and past, yields the same EOF token, so lookahead
			// past the end needs no bounds check.
			get { return index >= 0 && index < _Tokens.Count ? _Tokens[index] : _End; }
		}
		public int Count
		{
			get { return _Tokens.Count; }
		}
		public List<Token> Trivia
		{
			get { return _Trivia; }
		}
		public Token CurrentToken
		{
			get { return this[_Position]; }
		}
		public Token NextToken
		{
			get { return this[_Position + 1]; }
		}
		public bool Eof
		{
			get { return _Position >= _Tokens.Count; }
		}
		public Token MoveForward()
		{
			// The position stops at Count, and further calls keep returning the EOF token.
			if (_Position < _Tokens.Count)
				_Position++;
			return CurrentToken;
		}
		#endregion

		#region Scanning
		void Scan(string text, int line, int column, bool keepAll)
		{
			// Null text is scanned as empty text and gives only the EOF token.
			_Text = text == null ? String.Empty : text;
			_Index = 0;
			_Line = line;
			_Column = column;
			// Directives are recognised only at the start of a line, and the first line counts as
			// one.
			bool lineStart = true;
			while (true)
			{
				SkipBlanks();
				if (_Index >= _Text.Length)
					break;
				int startIndex = _Index;
				int startLine = _Line;
				int startColumn = _Column;
				int type = ScanToken(lineStart);
				// Positions are taken before and after ScanToken, so a CRLF line end spans two
				// offsets but ends one line, and Value is the exact source slice.
				Token token = new Token(startIndex, _Index, startLine, startColumn, _Line, _Column, type, _Text.Substring(startIndex, _Index - startIndex));
				// Curly double quotes become straight ones in the value, so later code can strip
				// and undouble quotes by single characters; offsets are unchanged, as each
				// replacement is one character for one.
				if (type == Tokens.StringLiteral || type == Tokens.CharacterLiteral)
					token.Value = NormalizeQuotes(token.Value);
				// Only a line end starts a new line; blanks skipped before a token do not change
				// this state, so an indented '#' still starts a directive.
				lineStart = type == Tokens.LineTerminator || (lineStart && IsDirective(type));
				// In keepAll mode the token is stored as is, and the trivia split and conditional
				// compilation below are bypassed.
				if (keepAll)
				{
					_Tokens.Add(token);
					continue;
				}
				// Trivia is recorded even inside a branch that does not hold, and every directive
				// is applied there too, which is how the matching #Else and #End If are still
				// seen. Code tokens of such a branch are dropped, but its line ends are kept.
				if (IsTrivia(type))
				{
					_Trivia.Add(token);
					if (IsDirective(type))
						ApplyDirective(token);
				}
				else if (IsActive || type == Tokens.LineTerminator)
					Add(token);
			}
			// The EOF token sits at the offset and position where scanning stopped.
			_End = new Token(_Index, _Index, _Line, _Column, _Line, _Column, Tokens.EOF, String.Empty);
		}
		void Add(Token token)
		{
			// Blank lines, comment-only lines and lines of a skipped branch would each add a line
			// end; a second one in a row is dropped, so statements are split by exactly one.
			if (token.Type == Tokens.LineTerminator && _Tokens.Count > 0 && _Tokens[_Tokens.Count - 1].Type == Tokens.LineTerminator)
				return;
			// Each token is linked from the one before it, so the code tokens form a chain in text
			// order.
			if (_Tokens.Count > 0)
				_Tokens[_Tokens.Count - 1].Next = token;
			_Tokens.Add(token);
		}
		char Current
		{
			// Past the end this yields '\0', which none of the character tests accepts, so
			// lookahead stops there.
			get { return _Index < _Text.Length ? _Text[_Index] : '\0'; }
		}
		char Ahead(int count)
		{
			return _Index + count < _Text.Length ? _Text[_Index + count] : '\0';
		}
		void Next()
		{
			if (_Index >= _Text.Length)
				return;
			char c = _Text[_Index++];
			// A CR followed by LF is stepped over as one line break: _Index moves by two and _Line
			// by one.
			if (c == '\r' && Current == '\n')
				_Index++;
			// The line and paragraph separators also count as line breaks; every other character,
			// a tab included, moves the column by one.
			if (c == '\r' || c == '\n' || c == '\u2028' || c == '\u2029')
			{
				_Line++;
				_Column = 1;
			}
			else
				_Column++;
		}
		static bool IsLineBreak(char c)
		{
			return c == '\r' || c == '\n' || c == '\u2028' || c == '\u2029';
		}
		static bool IsBlank(char c)
		{
			// Besides the ASCII blanks, any other Unicode white space above 127 counts, except the
			// separators that IsLineBreak owns.
			return c == ' ' || c == '\t' || c == '\f' || c == '\v' || c == '\u00A0' || c == '\u3000' || (c > 127 && Char.IsWhiteSpace(c) && !IsLineBreak(c));
		}
		static bool IsIdentifierStart(char c)
		{
			return Char.IsLetter(c) || c == '_';
		}
		static bool IsIdentifierPart(char c)
		{
			// Combining marks and connector punctuation may follow the first character, so names
			// with accents written as separate marks stay one word.
			return Char.IsLetterOrDigit(c) || c == '_' || Char.GetUnicodeCategory(c) == UnicodeCategory.ConnectorPunctuation
				|| Char.GetUnicodeCategory(c) == UnicodeCategory.NonSpacingMark || Char.GetUnicodeCategory(c) == UnicodeCategory.SpacingCombiningMark;
		}
		static bool IsQuote(char c)
		{
			// Curly double quotes open and close strings like the straight quote.
			return c == '"' || c == '\u201C' || c == '\u201D';
		}
		static bool IsApostrophe(char c)
		{
			// Curly single quotes start comments like the straight apostrophe.
			return c == '\'' || c == '\u2018' || c == '\u2019';
		}
		static string NormalizeQuotes(string value)
		{
			return value.Replace('\u201C', '"').Replace('\u201D', '"');
		}
		void SkipBlanks()
		{
			while (_Index < _Text.Length && IsBlank(Current))
				Next();
		}
		int ScanToken(bool lineStart)
		{
			// The checks run in a fixed order that settles overlaps. A '#' starts a directive only
			// at a line start and otherwise may start a date. An '&' followed by a radix letter
			// and digit is a number before it can be an operator. A '.' followed by a digit is a
			// number.
			char c = Current;
			if (IsLineBreak(c))
			{
				Next();
				return Tokens.LineTerminator;
			}
			if (IsApostrophe(c))
			{
				// Exactly three apostrophes mark an XML documentation comment; one, two, four or
				// more make a plain comment. The comment runs up to the line end, which is left
				// for the next token.
				bool isXml = IsApostrophe(Ahead(1)) && IsApostrophe(Ahead(2)) && !IsApostrophe(Ahead(3));
				SkipToLineEnd();
				return isXml ? Tokens.SingleLineXmlComment : Tokens.SingleLineComment;
			}
			if (c == '_' && IsContinuation())
			{
				// The continuation token takes the underscore, the blanks after it and the line
				// break, so no line end token is made and the next line joins this statement.
				Next();
				SkipBlanks();
				if (IsLineBreak(Current))
					Next();
				return Tokens.LineContinuation;
			}
			if (c == '#' && lineStart && IsDirectiveStart())
				return ScanDirective();
			if (c == '[' )
				return ScanEscapedIdentifier();
			if (IsIdentifierStart(c))
				return ScanWord();
			if (Char.IsDigit(c) || (c == '.' && Char.IsDigit(Ahead(1))))
				return ScanNumber();
			// "&H" or "&O" counts as a number only when a valid digit of that radix follows; "&HZ"
			// falls through to the '&' operator.
			if (c == '&' && (Ahead(1) == 'H' || Ahead(1) == 'h' || Ahead(1) == 'O' || Ahead(1) == 'o') && IsRadixDigit(Ahead(2), Ahead(1)))
				return ScanNumber();
			if (IsQuote(c))
				return ScanString();
			if (c == '#' && IsDateLiteral())
				return Tokens.DateLiteral;
			if (c == '<' && IsXmlLiteralStart())
				return ScanXmlLiteral();
			return ScanOperator();
		}
		/// <summary>
		/// True at an underscore that stands alone before the end of the line.
		/// </summary>
		bool IsContinuation()
		{
			// An underscore followed by a name character, as in "_x", is a name. Otherwise it is a
			// continuation when only blanks follow up to the line end, a comment or the end of the
			// text.
			if (IsIdentifierPart(Ahead(1)))
				return false;
			int i = _Index + 1;
			while (i < _Text.Length && IsBlank(_Text[i]))
				i++;
			return i >= _Text.Length || IsLineBreak(_Text[i]) || IsApostrophe(_Text[i]);
		}
		void SkipToLineEnd()
		{
			while (_Index < _Text.Length && !IsLineBreak(Current))
				Next();
		}
		int ScanWord()
		{
			int start = _Index;
			while (IsIdentifierPart(Current))
				Next();
			string word = _Text.Substring(start, _Index - start);
			// Rem as a whole word starts a comment in any casing; "Remark" does not match, because
			// the whole word is compared.
			if (String.Compare(word, "Rem", StringComparison.OrdinalIgnoreCase) == 0)
			{
				SkipToLineEnd();
				return Tokens.SingleLineComment;
			}
			int type = GetKeyword(word, _Version);
			// Only a name, never a keyword, takes a trailing type character, and only when no name
			// character follows it. "name$" is one identifier, while in "a&b" the '&' is left for
			// the operator and in "x&= 1" it stays part of "&=".
			if (type == Tokens.Identifier && IsTypeCharacter(Current) && !IsIdentifierPart(Ahead(1)) && !(Current == '&' && Ahead(1) == '='))
				Next();
			return type;
		}
		static bool IsTypeCharacter(char c)
		{
			return c == '%' || c == '&' || c == '@' || c == '!' || c == '#' || c == '$';
		}
		int ScanEscapedIdentifier()
		{
			// Looks ahead on the same line for ']'; "[Class]" becomes one identifier token with
			// the brackets in its text.
			int i = _Index + 1;
			while (i < _Text.Length && _Text[i] != ']' && !IsLineBreak(_Text[i]))
				i++;
			// An unclosed or empty bracket yields just the '[' as a one-character identifier
			// token.
			if (i >= _Text.Length || _Text[i] != ']' || i == _Index + 1)
			{
				Next();
				return Tokens.Identifier;
			}
			while (_Index <= i)
				Next();
			return Tokens.Identifier;
		}
		static bool IsRadixDigit(char c, char radix)
		{
			// Octal takes 0 to 7; any other radix here is hex, checked with Uri.IsHexDigit.
			if (radix == 'O' || radix == 'o')
				return c >= '0' && c <= '7';
			return Uri.IsHexDigit(c);
		}
		int ScanNumber()
		{
			bool isFloat = false;
			// "&H1F" steps over '&' and the radix letter, then over the digits of that radix.
			if (Current == '&')
			{
				char radix = Ahead(1);
				Next();
				Next();
				while (IsRadixDigit(Current, radix))
					Next();
			}
			else
			{
				while (Char.IsDigit(Current))
					Next();
				// A '.' makes the literal floating only when a digit follows it, so in
				// "1.ToString" the '.' is left as member access.
				if (Current == '.' && Char.IsDigit(Ahead(1)))
				{
					isFloat = true;
					Next();
					while (Char.IsDigit(Current))
						Next();
				}
				// "1E5" and "2e-3" take an exponent; in a bare "1E" the E is left to be read as a
				// name.
				if ((Current == 'E' || Current == 'e') && (Char.IsDigit(Ahead(1)) || ((Ahead(1) == '+' || Ahead(1) == '-') && Char.IsDigit(Ahead(2)))))
				{
					isFloat = true;
					Next();
					if (Current == '+' || Current == '-')
						Next();
					while (Char.IsDigit(Current))
						Next();
				}
			}
			// The type suffix: S, I, L, D, F, R, US, UI, UL, or a type character.
			char s = Char.ToUpperInvariant(Current);
			// The two-letter unsigned suffixes are tried first, so "5UL" takes both letters. No
			// suffix is taken when a name character follows, as in "5Lx", which leaves "Lx" as a
			// word.
			if (s == 'U' && "SIL".IndexOf(Char.ToUpperInvariant(Ahead(1))) >= 0 && !IsIdentifierPart(Ahead(2)))
			{
				Next();
				Next();
			}
			else if ("SILDFR".IndexOf(s) >= 0 && s != '\0' && !IsIdentifierPart(Ahead(1)))
			{
				// D, F and R make the literal floating even without a point: "3D" is a
				// FloatingPointLiteral, "3L" an IntegerLiteral.
				isFloat |= s == 'D' || s == 'F' || s == 'R';
				Next();
			}
			else if ((s == '%' || s == '&' || s == '@' || s == '!' || s == '#') && !IsIdentifierPart(Ahead(1)))
			{
				// The @, ! and # type characters likewise mark floating literals, while % and &
				// keep integers.
				isFloat |= s == '@' || s == '!' || s == '#';
				Next();
			}
			return isFloat ? Tokens.FloatingPointLiteral : Tokens.IntegerLiteral;
		}
		int ScanString()
		{
			// Steps over the opening quote. Inside, a doubled quote is one character of the string
			// and does not close it.
			Next();
			while (_Index < _Text.Length && !IsLineBreak(Current))
			{
				if (IsQuote(Current))
				{
					if (IsQuote(Ahead(1)))
					{
						Next();
						Next();
						continue;
					}
					Next();
					// A closing quote followed by c or C, with no name character after it, makes a
					// character literal such as "a"c.
					if ((Current == 'c' || Current == 'C') && !IsIdentifierPart(Ahead(1)))
					{
						Next();
						return Tokens.CharacterLiteral;
					}
					return Tokens.StringLiteral;
				}
				Next();
			}
			// A string left open stops at the line end and is still a StringLiteral.
			return Tokens.StringLiteral;
		}
		/// <summary>
		/// "#1/2/2008#" or "#10:30 AM#": a date literal runs to the next '#' on the line and holds
		/// only the characters of a date and a time.
		/// </summary>
		bool IsDateLiteral()
		{
			int i = _Index + 1;
			bool digit = false;
			while (i < _Text.Length && _Text[i] != '#')
			{
				char c = _Text[i];
				// Any character other than a digit, a blank, a tab, a separator or the letters A,
				// P and M ends the check. A line break is among those characters, so a date never
				// spans two lines.
				if (Char.IsDigit(c))
					digit = true;
				else if (" /-:.APMapm\t".IndexOf(c) < 0)
					return false;
				i++;
			}
			// With no closing '#', or no digit at all, the cursor stays put; only a date moves it
			// past its closing '#'.
			if (i >= _Text.Length || !digit)
				return false;
			while (_Index <= i)
				Next();
			return true;
		}
		int ScanOperator()
		{
			char c = Current;
			char n = Ahead(1);
			// The cursor moves past c before the switch, so Current is the character after c and
			// Ahead(1) the one after that. For "..." both n and Ahead(1) are dots.
			Next();
			switch (c)
			{
				case '(': return Tokens.ParenOpen;
				case ')': return Tokens.ParenClose;
				case '{': return Tokens.CurlyBraceOpen;
				case '}': return Tokens.CurlyBraceClose;
				case ',': return Tokens.Comma;
				case '?': return Tokens.Question;
				case '!': return Tokens.ExclamationSymbol;
				case '$': return Tokens.DollarSybol;
				case '@': return Tokens.AtSymbol;
				case '#': return Tokens.Sharp;
				case '%': return Tokens.PercentSymbol;
				case '.':
					if (n == '.' && Ahead(1) == '.')
					{
						Next();
						Next();
						return Tokens.TripleDot;
					}
					if (n == '@')
					{
						Next();
						return Tokens.CommAtSymbol;
					}
					return Tokens.Dot;
				case ':':
					if (n == '=')
					{
						Next();
						return Tokens.ColonEquals;
					}
					return Tokens.Colon;
				case '=': return Tokens.EqualsSymbol;
				case '+': return Assigning(Tokens.PlusEqual, Tokens.Plus);
				case '-': return Assigning(Tokens.MinusEqual, Tokens.Minus);
				case '*': return Assigning(Tokens.MulEqual, Tokens.Asterisk);
				case '/': return Assigning(Tokens.DivEqual, Tokens.Slash);
				case '\\': return Assigning(Tokens.BackSlashEquals, Tokens.BackSlash);
				case '^': return Assigning(Tokens.XorEqual, Tokens.XorSymbol);
				case '&': return Assigning(Tokens.AndEqual, Tokens.BitAnd);
				case '<':
					if (n == '>')
					{
						Next();
						return Tokens.NotEquals;
					}
					if (n == '=')
					{
						Next();
						return Tokens.LessOrEqual;
					}
					// "<<" steps past both characters before Assigning checks for '=', which gives
					// "<<=".
					if (n == '<')
					{
						Next();
						return Assigning(Tokens.ShiftLeftEqual, Tokens.ShiftLeft);
					}
					return Tokens.LessThan;
				case '>':
					if (n == '=')
					{
						Next();
						return Tokens.GreaterOrEqual;
					}
					if (n == '>')
					{
						Next();
						return Assigning(Tokens.ShiftRightEqual, Tokens.ShiftRight);
					}
					return Tokens.GreaterThan;
			}
			// A character no token starts with stands as an identifier of its own, so the parser
			// passes over it.
			return Tokens.Identifier;
		}
		int Assigning(int assignment, int plain)
		{
			// Called after the operator's own characters are consumed: an '=' right after turns
			// "+" into "+=", and likewise for the others.
			if (Current == '=')
			{
				Next();
				return assignment;
			}
			return plain;
		}
		#endregion

		#region Directives
		/// <summary>
		/// A '#' followed by any other word, or by none as in a date, is not a directive.
		/// </summary>
		static readonly string[] _DirectiveWords = new string[] { "If", "ElseIf", "Else", "End", "EndIf", "Region", "Const", "ExternalSource" };
		bool IsDirectiveStart()
		{
			int i = _Index + 1;
			while (i < _Text.Length && IsBlank(_Text[i]))
				i++;
			int start = i;
			while (i < _Text.Length && IsIdentifierPart(_Text[i]))
				i++;
			// Blanks may stand between '#' and the word, and the word is matched without regard to
			// case.
			string word = _Text.Substring(start, i - start);
			foreach (string directive in _DirectiveWords)
				if (String.Compare(directive, word, StringComparison.OrdinalIgnoreCase) == 0)
					return true;
			return false;
		}
		int ScanDirective()
		{
			Next();
			SkipBlanks();
			int wordStart = _Index;
			while (IsIdentifierPart(Current))
				Next();
			string word = _Text.Substring(wordStart, _Index - wordStart);
			int restStart = _Index;
			SkipDirectiveLine();
			// rest is the text after the keyword, up to any comment, trimmed.
			string rest = _Text.Substring(restStart, _Index - restStart).Trim();
			switch (word.ToLowerInvariant())
			{
				case "if": return Tokens.IfDirective;
				case "elseif": return Tokens.ElseIfDirective;
				case "else":
					// "#Else If" with a space counts as #ElseIf when If stands as a word of its
					// own.
					return rest.StartsWith("If", StringComparison.OrdinalIgnoreCase) && (rest.Length == 2 || !IsIdentifierPart(rest[2])) ? Tokens.ElseIfDirective : Tokens.ElseDirective;
				case "region": return Tokens.Region;
				case "const": return Tokens.ConstDirective;
				case "externalsource": return Tokens.ExternalSourceDirective;
				// #End followed by Region or ExternalSource ends those blocks; anything else after
				// #End, If included, closes an #If.
				case "end":
					if (rest.StartsWith("Region", StringComparison.OrdinalIgnoreCase))
						return Tokens.EndRegion;
					if (rest.StartsWith("ExternalSource", StringComparison.OrdinalIgnoreCase))
						return Tokens.EndExternalSourceDirective;
					return Tokens.EndifDirective;
			}
			// "EndIf", the one listed word with no case of its own, also closes an #If.
			return Tokens.EndifDirective;
		}
		/// <summary>
		/// The directive runs to the end of its line, a comment on it left out.
		/// </summary>
		void SkipDirectiveLine()
		{
			// A quote toggles the string state, so an apostrophe inside a quoted constant does not
			// start a comment.
			bool inString = false;
			while (_Index < _Text.Length && !IsLineBreak(Current))
			{
				if (IsQuote(Current))
					inString = !inString;
				else if (!inString && IsApostrophe(Current))
					break;
				Next();
			}
			// Trailing blanks before a comment or the line end are given back, so the directive
			// token ends at its last word; the blanks are then skipped as usual.
			while (_Index > 0 && IsBlank(_Text[_Index - 1]) && _Column > 1)
			{
				_Index--;
				_Column--;
			}
		}
		internal static bool IsDirective(int type)
		{
			switch (type)
			{
				case Tokens.IfDirective:
				case Tokens.ElseIfDirective:
				case Tokens.ElseDirective:
				case Tokens.EndifDirective:
				case Tokens.ConstDirective:
				case Tokens.Region:
				case Tokens.EndRegion:
				case Tokens.ExternalSourceDirective:
				case Tokens.EndExternalSourceDirective:
					return true;
			}
			return false;
		}
		/// <summary>
		/// Comments, line continuations and directives: the tokens that stand apart from the code.
		/// </summary>
		public static bool IsTrivia(int type)
		{
			return type == Tokens.SingleLineComment || type == Tokens.SingleLineXmlComment || type == Tokens.LineContinuation || IsDirective(type);
		}
		/// <summary>
		/// True while every open #If branch holds.
		/// </summary>
		bool IsActive
		{
			get
			{
				// Every entry of the stack is checked, so a branch nested inside one that does not
				// hold never holds.
				foreach (bool[] condition in _Conditions)
					if (!condition[0])
						return false;
				return true;
			}
		}
		/// <summary>
		/// Follows the conditional compilation: a branch holds when its condition is true and no
		/// branch before it held; #Const sets a constant in the branch that holds.
		/// </summary>
		void ApplyDirective(Token token)
		{
			string text = DirectiveText(token.Value);
			switch (token.Type)
			{
				case Tokens.IfDirective:
					{
						// An #If inside code that is left out never holds whatever its condition,
						// and the condition is then not evaluated.
						bool holds = IsActive && EvaluateCondition(text);
						// [0]: this branch holds; [1]: a branch of this #If held.
						_Conditions.Push(new bool[] { holds, holds });
						break;
					}
				case Tokens.ElseIfDirective:
					// #ElseIf, #Else and #End If with no open #If are ignored.
					if (_Conditions.Count > 0)
					{
						// The entry is popped before IsActive is read, so that only the enclosing
						// #Ifs decide. For #If A (false), #ElseIf B (true), #Else, the entries go
						// {false,false}, {true,true}, {false,true}.
						bool[] condition = _Conditions.Pop();
						bool holds = !condition[1] && IsActive && EvaluateCondition(text);
						_Conditions.Push(new bool[] { holds, condition[1] || holds });
					}
					break;
				case Tokens.ElseDirective:
					if (_Conditions.Count > 0)
					{
						bool[] condition = _Conditions.Pop();
						// #Else holds only when no branch before it held; [1] becomes true because
						// no branch can follow it.
						_Conditions.Push(new bool[] { !condition[1] && IsActive, true });
					}
					break;
				case Tokens.EndifDirective:
					if (_Conditions.Count > 0)
						_Conditions.Pop();
					break;
				case Tokens.ConstDirective:
					// #Const in a branch that does not hold sets nothing.
					if (IsActive)
					{
						int equals = text.IndexOf('=');
						// "#Const Debug = True" stores True under "Debug"; without a name before
						// '=' nothing is stored. The value is evaluated with the constants set so
						// far, so a constant may use earlier ones.
						if (equals > 0)
							_Constants[text.Substring(0, equals).Trim()] = new DirectiveEvaluator(text.Substring(equals + 1), _Constants).Evaluate();
					}
					break;
			}
		}
		/// <summary>
		/// The directive's text after its keyword: "#If DEBUG Then" gives "DEBUG".
		/// </summary>
		static string DirectiveText(string directive)
		{
			// The keyword is the run of name characters right after '#' and any blanks.
			string text = directive.TrimStart('#').Trim();
			int space = 0;
			while (space < text.Length && IsIdentifierPart(text[space]))
				space++;
			string keyword = text.Substring(0, space);
			text = text.Substring(space).Trim();
			// "#Else If A Then" yields "A", the same as "#ElseIf A Then".
			if (String.Compare(keyword, "Else", StringComparison.OrdinalIgnoreCase) == 0 && text.StartsWith("If", StringComparison.OrdinalIgnoreCase))
				text = text.Substring(2).Trim();
			// Then is removed only as a word of its own: "#If XThen" keeps "XThen", because the
			// character before Then is a name character.
			if (text.EndsWith("Then", StringComparison.OrdinalIgnoreCase) && (text.Length == 4 || !IsIdentifierPart(text[text.Length - 5])))
				text = text.Substring(0, text.Length - 4).Trim();
			return text;
		}
		bool EvaluateCondition(string text)
		{
			// A condition holds only if it evaluates to True or a non-zero number; a string,
			// Nothing or an unknown constant is false.
			return DirectiveEvaluator.IsTrue(new DirectiveEvaluator(text, _Constants).Evaluate());
		}
		#endregion

		#region XML literals
		/// <summary>
		/// True at a '<' that starts an XML literal: after an assignment, Return, an operator or
		/// an opening parenthesis or comma of an expression, followed by a name, "?xml" or "!--".
		/// </summary>
		bool IsXmlLiteralStart()
		{
			// The '<' must be followed by a name start, '?' or "!-", so "<=" and "< 3" stay
			// operators.
			char n = Ahead(1);
			if (!(IsIdentifierStart(n) || n == '?' || (n == '!' && Ahead(2) == '-')))
				return false;
			Token previous = null;
			// The nearest earlier token that is not trivia decides; in keepAll mode comments and
			// directives stand in _Tokens and are passed over here.
			for (int i = _Tokens.Count - 1; i >= 0; i--)
				if (!IsTrivia(_Tokens[i].Type))
				{
					previous = _Tokens[i];
					break;
				}
			// A '<' before any token has been stored is not XML.
			if (previous == null)
				return false;
			// Only after '=', ':=', Return, '&', In or Select is a '<' taken as XML; after a line
			// end or any other token it is an operator.
			switch (previous.Type)
			{
				case Tokens.EqualsSymbol:
				case Tokens.ColonEquals:
				case Tokens.Return:
				case Tokens.BitAnd:
				case Tokens.In:
				case Tokens.Select:
					return LooksLikeXmlElement();
			}
			return false;
		}
		/// <summary>
		/// An attribute "<Name(...)>" ends its tag before the line ends and nothing closes it; an
		/// XML element has a closing tag or ends with "/>".
		/// </summary>
		bool LooksLikeXmlElement()
		{
			// Declarations, processing instructions and comments count as XML at once.
			if (Ahead(1) == '?' || Ahead(1) == '!')
				return true;
			int i = _Index + 1;
			while (i < _Text.Length && (IsIdentifierPart(_Text[i]) || _Text[i] == ':' || _Text[i] == '.' || _Text[i] == '-'))
				i++;
			// After the name, the first '>', '(' or line break decides. A '>' on the same line
			// makes an element, as in "<a>" or "<a/>"; a '(', a line break or the end of the text
			// gives no literal.
			while (i < _Text.Length && _Text[i] != '>' && _Text[i] != '(' && !IsLineBreak(_Text[i]))
				i++;
			return i < _Text.Length && (_Text[i] == '>' || _Text[i] == '/');
		}
		/// <summary>
		/// Reads the XML literal up to the end of its root element (a declaration, comments and
		/// processing instructions before it included); embedded expressions stay in its text.
		/// </summary>
		int ScanXmlLiteral()
		{
			// depth counts open elements; it starts at zero, so a prolog before the root is read
			// at depth 0.
			int depth = 0;
			while (_Index < _Text.Length)
			{
				if (Current != '<')
				{
					// At depth 0 any character other than '<' ends the literal, whether after the
					// root has closed or where something other than markup follows a prolog item.
					if (depth == 0)
						break;
					Next();
					continue;
				}
				// "<%=" embedded expressions are skipped up to their "%>" without changing depth.
				if (Ahead(1) == '%' && Ahead(2) == '=')
				{
					SkipPast("%>");
					continue;
				}
				if (Ahead(1) == '?')
				{
					SkipPast("?>");
					SkipBlanksAndLines(depth);
					continue;
				}
				if (Ahead(1) == '!')
				{
					// "<![" is read as CDATA up to "]]>", and any other "<!" as a comment up to
					// "-->".
					SkipPast(Ahead(2) == '[' ? "]]>" : "-->");
					SkipBlanksAndLines(depth);
					continue;
				}
				// For "<a><b/></a>", <a> raises depth to 1, <b/> leaves it, and </a> brings it to
				// 0 and ends the literal; a lone "<a/>" ends at once.
				bool closing = Ahead(1) == '/';
				bool selfClosing = SkipTag();
				if (closing)
					depth--;
				else if (!selfClosing)
					depth++;
				if (depth <= 0)
					break;
			}
			return Tokens.XmlExpressionNode;
		}
		void SkipBlanksAndLines(int depth)
		{
			// Inside the root, text between elements is read by the main loop, so nothing is
			// skipped here.
			if (depth > 0)
				return;
			while (_Index < _Text.Length && (IsBlank(Current) || IsLineBreak(Current)) && Ahead(1) != '\0')
			{
				int i = _Index;
				while (i < _Text.Length && (IsBlank(_Text[i]) || IsLineBreak(_Text[i])))
					i++;
				// Blanks and line breaks are consumed only when a '<' follows them. Otherwise the
				// literal ends before them, and they are read as ordinary blanks and line ends.
				if (i >= _Text.Length || _Text[i] != '<')
					return;
				Next();
			}
		}
		void SkipPast(string end)
		{
			int found = _Text.IndexOf(end, _Index, StringComparison.Ordinal);
			// An end that is not found moves the cursor to the end of the text; stepping with Next
			// keeps line and column right across skipped lines.
			int stop = found < 0 ? _Text.Length : found + end.Length;
			while (_Index < stop)
				Next();
		}
		/// <summary>
		/// Reads a tag up to its '>', passing over quoted values and embedded expressions; true
		/// when it closes itself ("/>").
		/// </summary>
		bool SkipTag()
		{
			char quote = '\0';
			// Steps past the '<'.
			Next();
			while (_Index < _Text.Length)
			{
				char c = Current;
				// Inside a quoted value, '>' and "<%" are plain characters until the same quote
				// closes it.
				if (quote != '\0')
				{
					if (c == quote)
						quote = '\0';
				}
				else if (c == '"' || c == '\'')
					quote = c;
				else if (c == '<' && Ahead(1) == '%')
				{
					SkipPast("%>");
					continue;
				}
				else if (c == '>')
				{
					// A tag closes itself when '/' comes right before its '>'.
					bool selfClosing = _Index > 0 && _Text[_Index - 1] == '/';
					Next();
					return selfClosing;
				}
				Next();
			}
			// A tag left open runs to the end of the text and counts as not self-closing.
			return false;
		}
		#endregion

		#region Keywords
		/// <summary>
		/// Built once when the class is first used; lookups ignore case, so "dim" and "DIM" both
		/// give Dim.
		/// </summary>
		static readonly Dictionary<string, int> _Keywords = CreateKeywords();
		/// <summary>
		/// The words of Visual Basic 8.0 that Visual Basic 7.1 reads as names.
		/// </summary>
		static readonly string[] _Vb80Words = new string[] {
			"Continue", "CSByte", "CUInteger", "CULng", "CUShort", "Global", "IsNot", "Narrowing", "Of", "Operator", "Partial",
			"SByte", "TryCast", "UInteger", "ULong", "UShort", "Using", "Widening", "CUInt" };

		static Dictionary<string, int> CreateKeywords()
		{
			Dictionary<string, int> result = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
			// Words and token kinds alternate: each even index holds a word and the next odd index
			// its kind. "Rem" is not among them, because ScanWord turns it into a comment before
			// any lookup.
			object[] words = new object[] {
				"AddHandler", Tokens.AddHandler, "AddressOf", Tokens.AddressOf, "Alias", Tokens.Alias, "And", Tokens.And,
				"AndAlso", Tokens.AndAlso, "As", Tokens.As, "Boolean", Tokens.Boolean, "ByRef", Tokens.ByRef, "Byte", Tokens.Byte,
				"ByVal", Tokens.ByVal, "Call", Tokens.Call, "Case", Tokens.Case, "Catch", Tokens.Catch, "CBool", Tokens.CBool,
				"CByte", Tokens.CByte, "CChar", Tokens.CChar, "CDate", Tokens.CDate, "CDbl", Tokens.CDbl, "CDec", Tokens.CDec,
				"Char", Tokens.Char, "CInt", Tokens.CInt, "Class", Tokens.Class, "CLng", Tokens.CLng, "CObj", Tokens.CObj,
				"Const", Tokens.Const, "Continue", Tokens.Continue, "CSByte", Tokens.CSByte, "CShort", Tokens.CShort,
				"CSng", Tokens.CSng, "CStr", Tokens.CStr, "CType", Tokens.CType, "CUInt", Tokens.CUInt, "CULng", Tokens.CULng,
				"CUShort", Tokens.CUShort, "Date", Tokens.Date, "Decimal", Tokens.Decimal, "Declare", Tokens.Declare,
				"Default", Tokens.Default, "Delegate", Tokens.Delegate, "Dim", Tokens.Dim, "DirectCast", Tokens.DirectCast,
				"Do", Tokens.Do, "Double", Tokens.Double, "Each", Tokens.Each, "Else", Tokens.Else, "ElseIf", Tokens.ElseIf,
				"End", Tokens.EndToken, "EndIf", Tokens.EndIf, "Enum", Tokens.Enum, "Erase", Tokens.Erase, "Error", Tokens.Error,
				"Event", Tokens.Event, "Exit", Tokens.Exit, "False", Tokens.False, "Finally", Tokens.Finally, "For", Tokens.For,
				"Friend", Tokens.Friend, "Function", Tokens.Function, "Get", Tokens.Get, "GetType", Tokens.GetTypeToken,
				"Global", Tokens.Global, "GoSub", Tokens.GoSub, "GoTo", Tokens.GoTo, "Handles", Tokens.Handles, "If", Tokens.IfToken,
				"Implements", Tokens.Implements, "Imports", Tokens.Imports, "In", Tokens.In, "Inherits", Tokens.Inherits,
				"Integer", Tokens.Integer, "Interface", Tokens.Interface, "Is", Tokens.Is, "IsNot", Tokens.IsNot,
				"IsFalse", Tokens.IsFalse, "IsTrue", Tokens.IsTrue, "Let", Tokens.Let, "Lib", Tokens.Lib, "Like", Tokens.Like,
				"Long", Tokens.Long, "Loop", Tokens.Loop, "Me", Tokens.Me, "Mod", Tokens.Mod, "Module", Tokens.Module,
				"MustInherit", Tokens.MustInherit, "MustOverride", Tokens.MustOverride, "MyBase", Tokens.MyBase,
				"MyClass", Tokens.MyClass, "Namespace", Tokens.Namespace, "Narrowing", Tokens.Narrowing, "New", Tokens.New,
				"Next", Tokens.Next, "Not", Tokens.Not, "Nothing", Tokens.Nothing, "NotInheritable", Tokens.NotInheritable,
				"NotOverridable", Tokens.NotOverridable, "Object", Tokens.Object, "Of", Tokens.Of, "On", Tokens.On,
				"Operator", Tokens.Operator, "Option", Tokens.Option, "Optional", Tokens.Optional, "Or", Tokens.Or,
				"OrElse", Tokens.OrElse, "Overloads", Tokens.Overloads, "Overridable", Tokens.Overridable,
				"Overrides", Tokens.Overrides, "ParamArray", Tokens.ParamArray, "Partial", Tokens.Partial,
				"Private", Tokens.Private, "Property", Tokens.Property, "Protected", Tokens.Protected, "Public", Tokens.Public,
				"Preserve", Tokens.Preserve, "RaiseEvent", Tokens.RaiseEvent, "ReadOnly", Tokens.ReadOnly, "ReDim", Tokens.ReDim,
				"RemoveHandler", Tokens.RemoveHandler, "Resume", Tokens.Resume, "Return", Tokens.Return, "SByte", Tokens.SByte,
				"Select", Tokens.Select, "Set", Tokens.Set, "Shadows", Tokens.Shadows, "Shared", Tokens.Shared,
				"Short", Tokens.Short, "Single", Tokens.Single, "Static", Tokens.Static, "Step", Tokens.Step, "Stop", Tokens.Stop,
				"String", Tokens.String, "Structure", Tokens.Structure, "Sub", Tokens.Sub, "SyncLock", Tokens.SyncLock,
				"Then", Tokens.Then, "Throw", Tokens.Throw, "To", Tokens.ToToken, "True", Tokens.True, "Try", Tokens.Try,
				"TryCast", Tokens.TryCast, "TypeOf", Tokens.TypeOf, "UInteger", Tokens.UInteger, "ULong", Tokens.ULong,
				"UShort", Tokens.UShort, "Using", Tokens.Using, "Until", Tokens.Until, "Variant", Tokens.Variant,
				"Wend", Tokens.Wend, "When", Tokens.When, "While", Tokens.While, "Widening", Tokens.Widening, "With", Tokens.With,
				"WithEvents", Tokens.WithEvents, "WriteOnly", Tokens.WriteOnly, "Xor", Tokens.Xor, "Ansi", Tokens.Ansi,
				"Assembly", Tokens.Assembly, "Auto", Tokens.Auto, "Unicode", Tokens.Unicode, "Explicit", Tokens.Explicit,
				"Strict", Tokens.Strict, "Compare", Tokens.Compare, "Binary", Tokens.Binary, "Text", Tokens.Text, "Off", Tokens.Off,
				"Custom", Tokens.Custom, "From", Tokens.From, "Where", Tokens.Where, "Join", Tokens.Join, "Equals", Tokens.EqualsToken,
				"Into", Tokens.Into, "Order", Tokens.Order, "By", Tokens.By, "Group", Tokens.Group, "Ascending", Tokens.Ascending,
				"Descending", Tokens.Descending, "Infer", Tokens.Infer, "Distinct", Tokens.Distinct, "Key", Tokens.KeyToken,
				"Aggregate", Tokens.Aggregate, "Skip", Tokens.Skip, "Take", Tokens.Take };
			// Assigning through the indexer means a word listed twice keeps its last kind instead
			// of throwing.
			for (int i = 0; i < words.Length; i += 2)
				result[(string)words[i]] = (int)words[i + 1];
			return result;
		}
		/// <summary>
		/// The kind of a word in the Visual Basic version given (71, 80 or 90): its keyword, or
		/// Identifier (a word that Visual Basic 7.1 does not reserve is a name there).
		/// </summary>
		public static int GetKeyword(string word, int version)
		{
			int type;
			if (word == null || !_Keywords.TryGetValue(word, out type))
				return Tokens.Identifier;
			// GetKeyword("Using", 71) gives Identifier, while GetKeyword("using", 90) gives
			// Tokens.Using.
			if (version < 80)
				foreach (string vb80Word in _Vb80Words)
					if (String.Compare(vb80Word, word, StringComparison.OrdinalIgnoreCase) == 0)
						return Tokens.Identifier;
			return type;
		}
		/// <summary>
		/// Filled on the first GetTokenText call and kept after that.
		/// </summary>
		static Dictionary<int, string> _Texts;
		/// <summary>
		/// The text of a token kind: a keyword's word, a symbol's characters; empty for the kinds
		/// of no fixed text (names, literals, comments).
		/// </summary>
		public static string GetTokenText(int type)
		{
			if (_Texts == null)
			{
				Dictionary<int, string> texts = new Dictionary<int, string>();
				// A kind that already has a text keeps the first one found.
				foreach (KeyValuePair<string, int> keyword in _Keywords)
					if (!texts.ContainsKey(keyword.Value))
						texts.Add(keyword.Value, keyword.Key);
				// Each symbol is scanned by GetAllTokens and kept only when it comes out as one
				// token with exactly that text, so the table follows ScanOperator: "..." gives
				// TripleDot and ".@" gives CommAtSymbol.
				foreach (string symbol in new string[] { "(", ")", "{", "}", ",", ".", ":", ":=", "...", "=", "+", "-", "*", "/", "\\", "^", "&",
					"<", ">", "<>", "<=", ">=", "<<", ">>", "+=", "-=", "*=", "/=", "\\=", "^=", "&=", "<<=", ">>=", "!", "?", "%", ".@" })
					foreach (Token token in GetAllTokens(symbol))
						if (token.Value == symbol && !texts.ContainsKey(token.Type))
							texts.Add(token.Type, symbol);
				// The table is assigned only once it is complete.
				_Texts = texts;
			}
			string text;
			// Kinds with no fixed text give an empty string.
			return _Texts.TryGetValue(type, out text) ? text : String.Empty;
		}
		/// <summary>
		/// The words that are keywords only where the grammar calls for them and names elsewhere
		/// (Option's, Declare's and queries' words, Custom, Preserve...).
		/// </summary>
		public static bool IsContextualKeyword(int type)
		{
			// DirectiveEvaluator uses this list, so a constant named like one of these words, such
			// as Text, is still looked up by name.
			switch (type)
			{
				case Tokens.Ansi: case Tokens.Assembly: case Tokens.Auto: case Tokens.Unicode: case Tokens.Explicit:
				case Tokens.Strict: case Tokens.Compare: case Tokens.Binary: case Tokens.Text: case Tokens.Off:
				case Tokens.Custom: case Tokens.From: case Tokens.Where: case Tokens.Join: case Tokens.EqualsToken:
				case Tokens.Into: case Tokens.Order: case Tokens.By: case Tokens.Group: case Tokens.Ascending:
				case Tokens.Descending: case Tokens.Infer: case Tokens.Distinct: case Tokens.KeyToken: case Tokens.Aggregate:
				case Tokens.Skip: case Tokens.Take: case Tokens.Preserve: case Tokens.Until: case Tokens.IsFalse:
				case Tokens.IsTrue:
					return true;
			}
			return false;
		}
		#endregion
	}
	/// <summary>
	/// Evaluates the condition of an #If or #ElseIf and the value of a #Const: literals, the
	/// constants set so far (an unknown one is Nothing), Not, And, AndAlso, Or, OrElse, Xor,
	/// comparisons, arithmetic and concatenation, with their precedence.
	/// </summary>
	class DirectiveEvaluator
	{
		/// <summary>
		/// The directive's code tokens, read left to right through _Index; Current is null once all
		/// are used.
		/// </summary>
		readonly List<Token> _Tokens;
		readonly Dictionary<string, object> _Constants;
		int _Index;

		public DirectiveEvaluator(string text, Dictionary<string, object> constants)
		{
			// The text is scanned as version 90 by a fresh scanner, with line ends dropped. The
			// constant table is the scanner's own, so a #Const result lands where later directives
			// read it.
			_Tokens = new VB90Scanner(text, 1, 1).AllCodeTokens();
			_Constants = constants;
		}
		public static bool IsTrue(object value)
		{
			// Only a bool, or a double other than zero, can be true; strings, null and any other
			// value are false.
			if (value is bool)
				return (bool)value;
			if (value is double)
				return (double)value != 0;
			return false;
		}
		public object Evaluate()
		{
			// Or is the lowest level; each level reads the next higher one for its operands.
			return Or();
		}
		Token Current
		{
			get { return _Index < _Tokens.Count ? _Tokens[_Index] : null; }
		}
		bool Accept(int type)
		{
			if (Current == null || Current.Type != type)
				return false;
			_Index++;
			return true;
		}
		object Or()
		{
			object left = And();
			while (Current != null)
			{
				// Or, OrElse and Xor share one level and chain from the left, each giving a bool
				// from the truth of both sides. The right side is always evaluated, for OrElse as
				// well.
				if (Accept(Tokens.Or) || Accept(Tokens.OrElse))
					left = IsTrue(left) | IsTrue(And());
				else if (Accept(Tokens.Xor))
					left = IsTrue(left) ^ IsTrue(And());
				else
					break;
			}
			return left;
		}
		object And()
		{
			object left = Not();
			// And and AndAlso read both sides and give a bool.
			while (Accept(Tokens.And) || Accept(Tokens.AndAlso))
				left = IsTrue(left) & IsTrue(Not());
			return left;
		}
		object Not()
		{
			// Not binds tighter than And but applies to a whole comparison: "Not A = B" is Not (A
			// = B).
			if (Accept(Tokens.Not))
				return !IsTrue(Not());
			return Comparison();
		}
		object Comparison()
		{
			object left = Additive();
			// Comparisons chain from the left: "1 < 2 = True" compares True with True and gives
			// True.
			while (Current != null)
			{
				int type = Current.Type;
				if (type != Tokens.EqualsSymbol && type != Tokens.NotEquals && type != Tokens.LessThan && type != Tokens.GreaterThan
					&& type != Tokens.LessOrEqual && type != Tokens.GreaterOrEqual)
					break;
				_Index++;
				object right = Additive();
				int compared = Compare(left, right);
				switch (type)
				{
					case Tokens.EqualsSymbol: left = compared == 0; break;
					case Tokens.NotEquals: left = compared != 0; break;
					case Tokens.LessThan: left = compared < 0; break;
					case Tokens.GreaterThan: left = compared > 0; break;
					case Tokens.LessOrEqual: left = compared <= 0; break;
					default: left = compared >= 0; break;
				}
			}
			return left;
		}
		static int Compare(object left, object right)
		{
			// A number or bool on either side makes the comparison numeric. Otherwise both sides
			// are compared as ordinal strings, with Nothing as the empty string, so "B" sorts
			// before "a".
			if (left is double || right is double || left is bool || right is bool)
				return Number(left).CompareTo(Number(right));
			return String.Compare(left == null ? String.Empty : left.ToString(), right == null ? String.Empty : right.ToString(), StringComparison.Ordinal);
		}
		static double Number(object value)
		{
			if (value is double)
				return (double)value;
			// True counts as -1 and False as 0. A string is parsed as an invariant-culture number,
			// and anything that is not a number is 0.
			if (value is bool)
				return (bool)value ? -1 : 0;
			double result;
			return value != null && Double.TryParse(value.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out result) ? result : 0;
		}
		object Additive()
		{
			object left = Multiplicative();
			while (Current != null)
			{
				// '+' joins two strings and otherwise adds numbers, so "1" + 2 gives 3. '&' always
				// joins, with Nothing as the empty string.
				if (Accept(Tokens.Plus))
				{
					object right = Multiplicative();
					left = left is string && right is string ? (object)((string)left + (string)right) : Number(left) + Number(right);
				}
				else if (Accept(Tokens.Minus))
					left = Number(left) - Number(Multiplicative());
				else if (Accept(Tokens.BitAnd))
					left = String.Concat(left, Multiplicative());
				else
					break;
			}
			return left;
		}
		object Multiplicative()
		{
			object left = Unary();
			while (Current != null)
			{
				if (Accept(Tokens.Asterisk))
					left = Number(left) * Number(Unary());
				else if (Accept(Tokens.Slash))
				{
					double right = Number(Unary());
					// Division by zero yields 0 instead of infinity.
					left = right == 0 ? 0 : Number(left) / right;
				}
				else
					break;
			}
			return left;
		}
		object Unary()
		{
			// Unary signs nest: "--1" gives 1.
			if (Accept(Tokens.Minus))
				return -Number(Unary());
			if (Accept(Tokens.Plus))
				return Number(Unary());
			Token token = Current;
			// At the end of the tokens the operand is Nothing, and nothing is consumed.
			if (token == null)
				return null;
			// The token is consumed before its kind is known, so an unexpected token stands for
			// Nothing and reading goes on after it.
			_Index++;
			switch (token.Type)
			{
				case Tokens.True:
					return true;
				case Tokens.False:
					return false;
				case Tokens.Nothing:
					return null;
				case Tokens.IntegerLiteral:
				case Tokens.FloatingPointLiteral:
					// Type suffixes are trimmed before parsing: "10L" gives 10 and "1.5F" gives
					// 1.5.
					return Number(token.Value.TrimEnd('S', 's', 'I', 'i', 'L', 'l', 'D', 'd', 'F', 'f', 'R', 'r', 'U', 'u', '%', '&', '@', '!', '#'));
				case Tokens.StringLiteral:
					// The surrounding quotes are removed, and each doubled quote inside becomes
					// one.
					return token.Value.Length >= 2 ? token.Value.Substring(1, token.Value.Length - 2).Replace("\"\"", "\"") : String.Empty;
				case Tokens.ParenOpen:
					{
						object value = Or();
						// A missing ')' is let pass.
						Accept(Tokens.ParenClose);
						return value;
					}
			}
			object constant;
			// Names are looked up without regard to case in the shared table; an unknown name is
			// Nothing, so "#If UNDEFINED Then" is false.
			if (token.Type == Tokens.Identifier || VB90Scanner.IsContextualKeyword(token.Type))
				return _Constants.TryGetValue(token.Value, out constant) ? constant : null;
			return null;
		}
	}
}
