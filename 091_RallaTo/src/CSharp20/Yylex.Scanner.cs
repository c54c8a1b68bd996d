using System;
using System.IO;
using System.Text;

namespace RallaTo.CSharp20
{
	/// <summary>
	/// The scanning half of the C# lexer: reads the characters that the reader gives into tokens
	/// (RallaTo.TokenType), keeping the start and end of each (Line, Col, EndLine, EndCol, Start,
	/// End) and its text (value()). White space is skipped; comments and preprocessor lines are
	/// tokens of their own. Each lexical state has its action in accept_dispatch: the code, a
	/// comment that goes on, a doc comment that goes on.
	/// </summary>
	internal partial class Yylex
	{
		/// <summary>
		/// Each lexical state's scanner reads one token and returns its TokenType number.
		/// </summary>
		private delegate int AcceptMethod();

		/// <summary>
		/// Messages for yy_error, looked up by error code.
		/// </summary>
		private static readonly string[] yy_error_string = new string[] {
			"Error: Internal error.\n",
			"Error: Unmatched input.\n",
			"Error: Lexical error.\n"
		};

		internal Yylex()
		{
			this.yy_buffer = new char[YY_BUFFER_SIZE];
			// The input starts at the beginning of a line, so a '#' on the first line starts a
			// directive.
			this.yy_at_bol = true;
			this.yy_lexical_state = YYINITIAL;
			this.comment = new StringBuilder();
			this.accept_dispatch = new AcceptMethod[] {
				new AcceptMethod(this.ScanCode),
				new AcceptMethod(this.ScanComment),
				new AcceptMethod(this.ScanComment),
				new AcceptMethod(this.ScanCode),
				new AcceptMethod(this.ScanCode),
				new AcceptMethod(this.ScanCode)
			};
		}

		#region Characters
		/// <summary>
		/// Reads more of the input into the buffer, keeping the token that is being read at its
		/// front; false at the end of the input.
		/// </summary>
		private bool yy_more()
		{
			if (this.yy_reader == null)
				return false;
			// The current token and any characters not yet read are moved to the front of the
			// buffer, and the indices are shifted by the same amount. For example, with start 100
			// and read 150, the 50 characters move to index 0 and the read index drops by 100.
			if (this.yy_buffer_start > 0)
			{
				int keep = this.yy_buffer_read - this.yy_buffer_start;
				Array.Copy(this.yy_buffer, this.yy_buffer_start, this.yy_buffer, 0, keep);
				this.yy_buffer_index -= this.yy_buffer_start;
				// The end mark can lie before the token start, in which case it is clamped to 0.
				this.yy_buffer_end = Math.Max(0, this.yy_buffer_end - this.yy_buffer_start);
				this.yy_buffer_read = keep;
				this.yy_buffer_start = 0;
			}
			// The buffer doubles only when it is full, so a token longer than the buffer still
			// fits in it.
			if (this.yy_buffer_read == this.yy_buffer.Length)
			{
				char[] buffer = new char[this.yy_buffer.Length * 2];
				Array.Copy(this.yy_buffer, buffer, this.yy_buffer_read);
				this.yy_buffer = buffer;
			}
			int count = this.yy_reader.Read(this.yy_buffer, this.yy_buffer_read, this.yy_buffer.Length - this.yy_buffer_read);
			// A Read that returns 0 means the end of the input. The buffer is left as it is.
			if (count <= 0)
				return false;
			this.yy_buffer_read += count;
			return true;
		}
		/// <summary>
		/// The character ahead places after the next one to read, or -1 past the end.
		/// </summary>
		private int yy_peek(int ahead)
		{
			// The loop repeats because a single Read can return fewer characters than the
			// lookahead needs.
			while (this.yy_buffer_index + ahead >= this.yy_buffer_read)
				if (!this.yy_more())
					return -1;
			return this.yy_buffer[this.yy_buffer_index + ahead];
		}
		private static bool IsLineBreak(int c)
		{
			return c == '\r' || c == '\n' || c == '\u2028' || c == '\u2029' || c == '\u0085';
		}
		private static bool IsBlank(int c)
		{
			// A blank is white space that is not a line break. The end of the input (-1) is not a
			// blank.
			return c >= 0 && !IsLineBreak(c) && Char.IsWhiteSpace((char)c);
		}
		private static bool IsDigit(int c)
		{
			return c >= '0' && c <= '9';
		}
		/// <summary>
		/// Takes the next character, moving the end of the token past it ("\r\n" is one line
		/// break).
		/// </summary>
		private int yy_advance()
		{
			int c = this.yy_peek(0);
			if (c < 0)
				return c;
			this.yy_buffer_index++;
			this.yyendchar++;
			// A '\n' right after a '\r' only resets the column, so "\r\n" counts as one line. For
			// example, in "a\r\nb", 'a' ends at column 1, '\r' moves to the next line at column 0,
			// '\n' keeps it there, and 'b' ends at column 1.
			if (c == '\n' && this.yy_lastend_was_cr)
				this.yyendcol = 0;
			else if (IsLineBreak(c))
			{
				this.yyendline++;
				this.yyendcol = 0;
			}
			else
				this.yyendcol++;
			this.yy_lastend_was_cr = c == '\r';
			return c;
		}
		private void yy_advance(int count)
		{
			for (int i = 0; i < count; i++)
				this.yy_advance();
		}
		/// <summary>
		/// Starts the next token where the last one (or the white space after it) ended.
		/// </summary>
		private void yy_mark_start()
		{
			// The start of the new token is copied from where the previous token, or the white
			// space after it, ended. The CR flag is copied too, so a "\r\n" split across tokens is
			// still counted as one line break.
			this.yy_buffer_start = this.yy_buffer_index;
			this.yychar = this.yyendchar;
			this.yyline = this.yyendline;
			this.yycol = this.yyendcol;
			this.yy_last_was_cr = this.yy_lastend_was_cr;
		}
		#endregion

		/// <summary>
		/// Reads the next token and returns its kind; NULL at the end of the input.
		/// </summary>
		private int yylex()
		{
			// White space is skipped only in the code states. Inside a comment state it belongs to
			// the comment. A line break among the skipped white space allows the next '#' to start
			// a directive.
			if (this.yy_lexical_state == YYINITIAL || this.yy_lexical_state >= IN_ATTRIB)
			{
				int c = this.yy_peek(0);
				while (c >= 0 && Char.IsWhiteSpace((char)c))
				{
					if (IsLineBreak(c))
						this.yy_at_bol = true;
					this.yy_advance();
					c = this.yy_peek(0);
				}
			}
			this.yy_mark_start();
			// The end of the input gives NULL only in the initial state. In a comment state the
			// comment scanner still runs, reaches the end, returns the unfinished comment and
			// resets the state.
			if (this.yy_peek(0) < 0 && this.yy_lexical_state == YYINITIAL)
			{
				this.yy_buffer_end = this.yy_buffer_index;
				return NULL;
			}
			// A lexical state with no scanner is reported as an internal error before the array is
			// indexed.
			if (this.yy_lexical_state < 0 || this.yy_lexical_state >= this.accept_dispatch.Length)
				this.yy_error(YY_E_INTERNAL, true);
			int result = this.accept_dispatch[this.yy_lexical_state]();
			this.yy_buffer_end = this.yy_buffer_index;
			// Any token, comments included, clears the start-of-line flag, so a '#' later on the
			// same line is not a directive.
			this.yy_at_bol = false;
			return result;
		}

		#region Code
		private int ScanCode()
		{
			int c = this.yy_peek(0);
			if (c == '#' && this.yy_at_bol)
				return this.ScanDirective();
			// In a verbatim string, the "@\"" is consumed here, and ScanVerbatimString reads the
			// rest.
			if (c == '@' && this.yy_peek(1) == '"')
			{
				this.yy_advance(2);
				return this.ScanVerbatimString();
			}
			// An '@' before an identifier always gives Identifier, even when the word is a
			// keyword.
			if (c == '@' && IsIdentifierStart(this.yy_peek(1)))
			{
				this.yy_advance();
				this.ScanIdentifierPart();
				return TokenType.Identifier;
			}
			if (IsIdentifierStart(c))
			{
				this.ScanIdentifierPart();
				// yy_buffer_end is moved to the end of the word before value() is read for the
				// keyword lookup; yylex sets it the same way after each token.
				this.yy_buffer_end = this.yy_buffer_index;
				return TokenType.GetKeywordType(this.value());
			}
			// A '.' followed by a digit begins a number, so ".5" is read as a single literal.
			if (Char.IsDigit((char)c) || (c == '.' && IsDigit(this.yy_peek(1))))
				return this.ScanNumber();
			if (c == '"' || c == '\'')
				return this.ScanQuoted((char)c);
			if (c == '/' && this.yy_peek(1) == '/')
				return this.ScanLineComment();
			if (c == '/' && this.yy_peek(1) == '*')
			{
				bool isDoc = this.yy_peek(2) == '*' && this.yy_peek(3) != '/';
				this.yy_advance(2);
				this.yy_lexical_state = isDoc ? IN_XMLCOMMENT : IN_COMMENT;
				return this.accept_dispatch[this.yy_lexical_state]();
			}
			return this.ScanOperator(c);
		}
		private static bool IsHexDigit(int c)
		{
			return IsDigit(c) || (c >= 'a' && c <= 'f') || (c >= 'A' && c <= 'F');
		}
		private static bool IsIdentifierStart(int c)
		{
			return c >= 0 && (c == '_' || Char.IsLetter((char)c));
		}
		private static bool IsIdentifierPart(int c)
		{
			if (c < 0)
				return false;
			char ch = (char)c;
			return ch == '_' || Char.IsLetterOrDigit(ch) || Char.GetUnicodeCategory(ch) == System.Globalization.UnicodeCategory.ConnectorPunctuation
				|| Char.GetUnicodeCategory(ch) == System.Globalization.UnicodeCategory.NonSpacingMark
				|| Char.GetUnicodeCategory(ch) == System.Globalization.UnicodeCategory.SpacingCombiningMark;
		}
		private void ScanIdentifierPart()
		{
			while (IsIdentifierPart(this.yy_peek(0)))
				this.yy_advance();
		}
		private int ScanNumber()
		{
			bool isReal = false;
			if (this.yy_peek(0) == '0' && (this.yy_peek(1) == 'x' || this.yy_peek(1) == 'X'))
			{
				this.yy_advance(2);
				while (IsHexDigit(this.yy_peek(0)))
					this.yy_advance();
			}
			else
			{
				while (IsDigit(this.yy_peek(0)))
					this.yy_advance();
				// A '.' belongs to the number only when a digit follows, so in "1.ToString()" the
				// 1 is an IntegerLiteral followed by a Dot.
				if (this.yy_peek(0) == '.' && IsDigit(this.yy_peek(1)))
				{
					isReal = true;
					this.yy_advance();
					while (IsDigit(this.yy_peek(0)))
						this.yy_advance();
				}
				int e = this.yy_peek(0);
				if (e == 'e' || e == 'E')
				{
					int sign = this.yy_peek(1);
					// digits is the offset of the first exponent digit: 1 for "e5", 2 for "e+5".
					// Without a digit there, the 'e' is not consumed.
					int digits = (sign == '+' || sign == '-') ? 2 : 1;
					if (IsDigit(this.yy_peek(digits)))
					{
						isReal = true;
						this.yy_advance(digits);
						while (IsDigit(this.yy_peek(0)))
							this.yy_advance();
					}
				}
				// The end of the input (-1) is raised to 0 before the cast, so it matches no
				// suffix. An f, d or m suffix makes the number a RealLiteral even without a '.'.
				// This applies only to decimal numbers; the hex branch never reads such a suffix.
				int suffix = Char.ToLowerInvariant((char)Math.Max(0, this.yy_peek(0)));
				if (suffix == 'f' || suffix == 'd' || suffix == 'm')
				{
					this.yy_advance();
					return TokenType.RealLiteral;
				}
			}
			if (isReal)
				return TokenType.RealLiteral;
			// An integer takes up to two u or l letters, in any case and any order, so "10UL" is
			// one IntegerLiteral.
			for (int i = 0; i < 2; i++)
			{
				int suffix = Char.ToLowerInvariant((char)Math.Max(0, this.yy_peek(0)));
				if (suffix != 'u' && suffix != 'l')
					break;
				this.yy_advance();
			}
			return TokenType.IntegerLiteral;
		}
		/// <summary>
		/// A character or string literal, escapes included; a line break ends one that is not
		/// closed.
		/// </summary>
		private int ScanQuoted(char quote)
		{
			this.yy_advance();
			while (true)
			{
				int c = this.yy_peek(0);
				if (c < 0 || IsLineBreak(c))
					break;
				this.yy_advance();
				if (c == quote)
					break;
				// A backslash takes the next character with it, unless that character is a line
				// break or the end. So "a\"b" stays one literal.
				if (c == '\\' && this.yy_peek(0) >= 0 && !IsLineBreak(this.yy_peek(0)))
					this.yy_advance();
			}
			return quote == '"' ? TokenType.StringLiteral : TokenType.CharLiteral;
		}
		private int ScanVerbatimString()
		{
			while (true)
			{
				int c = this.yy_advance();
				if (c < 0)
					break;
				// In a verbatim string, a doubled quote is an escaped quote and stays inside the
				// literal. The literal can span lines, and the end of the input ends it.
				if (c == '"')
				{
					if (this.yy_peek(0) != '"')
						break;
					this.yy_advance();
				}
			}
			return TokenType.VerbatimStringLiteral;
		}
		private int ScanOperator(int c)
		{
			// Each case first checks the longest form it handles and then the shorter ones. ">>"
			// is never joined: it becomes two GreaterThan tokens, while "<<" and "<<=" are single
			// tokens.
			int next = this.yy_peek(1);
			switch (c)
			{
				case '{': return this.Take(1, TokenType.OpenCurly);
				case '}': return this.Take(1, TokenType.CloseCurly);
				case '[': return this.Take(1, TokenType.OpenBracket);
				case ']': return this.Take(1, TokenType.CloseBracket);
				case '(': return this.Take(1, TokenType.OpenParen);
				case ')': return this.Take(1, TokenType.CloseParen);
				case '.': return this.Take(1, TokenType.Dot);
				case ',': return this.Take(1, TokenType.Comma);
				case ';': return this.Take(1, TokenType.SemiColon);
				case '~': return this.Take(1, TokenType.Tilde);
				case ':':
					return next == ':' ? this.Take(2, TokenType.ColonColon) : this.Take(1, TokenType.Colon);
				case '?':
					return next == '?' ? this.Take(2, TokenType.DoubleQuestion) : this.Take(1, TokenType.Question);
				case '+':
					if (next == '+') return this.Take(2, TokenType.Increment);
					return next == '=' ? this.Take(2, TokenType.PlusEqual) : this.Take(1, TokenType.Plus);
				case '-':
					if (next == '-') return this.Take(2, TokenType.Decrement);
					if (next == '>') return this.Take(2, TokenType.Arrow);
					return next == '=' ? this.Take(2, TokenType.MinusEqual) : this.Take(1, TokenType.Minus);
				case '*':
					return next == '=' ? this.Take(2, TokenType.MulEqual) : this.Take(1, TokenType.Asterisk);
				case '/':
					return next == '=' ? this.Take(2, TokenType.DivEqual) : this.Take(1, TokenType.Slash);
				case '%':
					return next == '=' ? this.Take(2, TokenType.ModEqual) : this.Take(1, TokenType.Percent);
				case '&':
					if (next == '&') return this.Take(2, TokenType.LogicalAnd);
					return next == '=' ? this.Take(2, TokenType.AndEqual) : this.Take(1, TokenType.BitwiseAnd);
				case '|':
					if (next == '|') return this.Take(2, TokenType.LogicalOr);
					return next == '=' ? this.Take(2, TokenType.OrEqual) : this.Take(1, TokenType.BitwiseOr);
				case '^':
					return next == '=' ? this.Take(2, TokenType.XorEqual) : this.Take(1, TokenType.XOr);
				case '!':
					return next == '=' ? this.Take(2, TokenType.NotEqual) : this.Take(1, TokenType.Not);
				case '=':
					if (next == '=') return this.Take(2, TokenType.Equal);
					return next == '>' ? this.Take(2, TokenType.Lambda) : this.Take(1, TokenType.Assign);
				case '<':
					if (next == '<')
						return this.yy_peek(2) == '=' ? this.Take(3, TokenType.ShiftLeftEqual) : this.Take(2, TokenType.ShiftLeft);
					return next == '=' ? this.Take(2, TokenType.LessOrEqual) : this.Take(1, TokenType.LessThan);
				case '>':
					return next == '=' ? this.Take(2, TokenType.GreaterOrEqual) : this.Take(1, TokenType.GreaterThan);
			}
			// A character that no case handles becomes a one-character Unknown token.
			return this.Take(1, TokenType.Unknown);
		}
		private int Take(int count, int type)
		{
			this.yy_advance(count);
			return type;
		}
		#endregion

		#region Comments and directives
		private void StartComment()
		{
			// The text of the previous comment is cleared, and the new comment's start line,
			// column and offset are saved.
			this.comment.Length = 0;
			this.commentLine = this.Line;
			this.commentCol = this.Col;
			this.commentStart = this.yychar;
		}
		private void EndComment()
		{
			// The end mark is set before AppendComment; the comment's end offset is then taken
			// from yyendchar.
			this.yy_buffer_end = this.yy_buffer_index;
			this.AppendComment();
			this.commentEnd = this.yyendchar;
		}
		/// <summary>
		/// "//" to the end of the line; "///" (not "////") is a line of a doc comment.
		/// </summary>
		private int ScanLineComment()
		{
			this.StartComment();
			// Exactly three slashes make a doc line, so "////" is a plain comment. Reading stops
			// before the line break, so the next yylex skips it as white space and sets yy_at_bol.
			bool isDoc = this.yy_peek(2) == '/' && this.yy_peek(3) != '/';
			while (this.yy_peek(0) >= 0 && !IsLineBreak(this.yy_peek(0)))
				this.yy_advance();
			this.EndComment();
			return isDoc ? TokenType.XmlDocComment : TokenType.SingleLineComment;
		}
		/// <summary>
		/// The rest of a "/*" comment, up to and with "*/" (or the end of the input, where it stays
		/// unfinished); the state goes back to the code.
		/// </summary>
		private int ScanComment()
		{
			this.StartComment();
			// The lexical state set by ScanCode tells whether this is a doc comment.
			bool isDoc = this.yy_lexical_state == IN_XMLCOMMENT;
			while (true)
			{
				int c = this.yy_advance();
				if (c < 0)
					break;
				if (c == '*' && this.yy_peek(0) == '/')
				{
					this.yy_advance();
					this.yy_lexical_state = YYINITIAL;
					break;
				}
			}
			this.EndComment();
			// At the end of the input the state is reset even for an unclosed comment, so the next
			// yylex returns NULL and the comment state is never resumed.
			if (this.yy_peek(0) < 0)
				this.yy_lexical_state = YYINITIAL;
			return isDoc ? TokenType.XmlMultiLineDocComment : TokenType.MultiLineComment;
		}
		/// <summary>
		/// A preprocessor line: "#" first on its line, up to the end of the line (trailing blanks
		/// left out); the word after "#" gives its kind.
		/// </summary>
		private int ScanDirective()
		{
			this.yy_advance();
			while (IsBlank(this.yy_peek(0)))
				this.yy_advance();
			while (true)
			{
				int c = this.yy_peek(0);
				if (c < 0 || IsLineBreak(c))
					break;
				// A run of blanks is taken only when text follows it on the line. Trailing blanks
				// are left out of the directive, so "#region Foo  " gives the text "#region Foo".
				if (IsBlank(c))
				{
					int ahead = 0;
					while (IsBlank(this.yy_peek(ahead)))
						ahead++;
					int after = this.yy_peek(ahead);
					if (after < 0 || IsLineBreak(after))
						break;
					this.yy_advance(ahead);
				}
				else
					this.yy_advance();
			}
			this.yy_buffer_end = this.yy_buffer_index;
			string word = this.value().Substring(1).TrimStart();
			int length = 0;
			while (length < word.Length && Char.IsLetter(word[length]))
				length++;
			switch (word.Substring(0, length))
			{
				case "region": return TokenType.RegionDirective;
				case "endregion": return TokenType.EndRegionDirective;
				case "if": return TokenType.IfDirective;
				case "elif": return TokenType.ElifDirective;
				case "else": return TokenType.ElseDirective;
				case "endif": return TokenType.EndifDirective;
				case "define": return TokenType.DefineDirective;
				case "undef": return TokenType.UndefDirective;
				case "line": return TokenType.LineDirective;
				case "error": return TokenType.ErrorDirective;
				case "warning": return TokenType.WarningDirective;
				case "pragma": return TokenType.PragmaDirective;
			}
			// Any other word, or no word at all, gives UnknownDirective.
			return TokenType.UnknownDirective;
		}
		#endregion
	}
}
