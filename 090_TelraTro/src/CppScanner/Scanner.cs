/*
 * A hand-written scanner that turns C++ text into a chain of tokens for the parser.
 * GeneratedScannerBase holds the whole text and a cursor, where ch is the character at pos and
 * line/lineStart give the column. It collects each token's characters in tval and keeps the
 * read-ahead chain: Scan moves tokens forward, while Peek moves pt ahead without consuming. The
 * static CppScanner class holds the token numbers plus the keyword and directive tables that both
 * the scanner and CppTokens look up. Scanner.ReadToken skips blanks and comments, then dispatches
 * on the current character to read directives, words, numbers, quoted literals or operators. Each
 * of these reads with AddCh and finishes with EndToken.
 */
using System;
using System.Collections;
using System.IO;
using DevExpress.SolriNex.StructuralParser;

namespace TelraTro.CppScanner
{
	/// <summary>
	/// The character and token machinery of a generated scanner: the text of the reader with the
	/// current character (ch) and its place (pos, line, lineStart), the text of the token being
	/// read (tval, tlen), and the chain of tokens already read ahead (tokens, the one last handed
	/// out; pt, the one last peeked).
	/// </summary>
	public abstract class GeneratedScannerBase
	{
		/// <summary>
		/// Returned as ch once pos is past the end of the text. A '\0' inside the text is turned
		/// into a space (see NextCh), so this value always means the end.
		/// </summary>
		protected const char EofChar = '\0';
		/// <summary>
		/// The whole source is read into memory at Init. Every position is then an index into this
		/// string.
		/// </summary>
		string _Text = String.Empty;
		/// <summary>
		/// _LineOffset and _ColumnOffset shift the reported line and column so that a fragment
		/// reports positions in the file it came from.
		/// </summary>
		int _LineOffset;
		int _ColumnOffset;
		protected char ch;
		/// <summary>
		/// pos starts before the first character; Init's first NextCh call moves it to index 0.
		/// </summary>
		protected int pos = -1;
		protected int line = 1;
		protected int lineStart;
		/// <summary>
		/// The buffer starts at 128 characters and doubles in AddCh whenever a token is longer.
		/// </summary>
		protected char[] tval = new char[128];
		protected int tlen;
		/// <summary>
		/// tokens is the last token handed out by Scan; pt is the last token Peek reached. Both
		/// always point into the same singly linked chain.
		/// </summary>
		protected Token tokens;
		protected Token pt;

		/// <summary>
		/// Init must run before Scan or Peek. It reads the text, sets the offsets, loads the first
		/// character and plants a starting token.
		/// </summary>
		protected void Init(ISourceReader reader)
		{
			if (reader != null)
			{
				// The using block disposes the stream after ReadToEnd. A reader that returns no
				// stream gives an empty text, and the first token is then EOF.
				using (TextReader text = reader.GetStream())
					_Text = text == null ? String.Empty : text.ReadToEnd();
				_LineOffset = reader.StartLine - 1;
				_ColumnOffset = reader.StartColumn - 1;
			}
			line = 1 + _LineOffset;
			// A negative lineStart makes the first line's columns start at the reader's column.
			// For example, with StartColumn 5, lineStart is -4, so Column at pos 0 is 0 - (-4) + 1
			// = 5. After the first line break, lineStart is a real index and columns start from 1
			// again.
			lineStart = -_ColumnOffset;
			pos = -1;
			NextCh();
			// This empty token is never returned. Because its Next is null, the first Scan or Peek
			// reads a real token after it.
			pt = tokens = CreateToken();
		}
		/// <summary>
		/// Moves to the next character; a line break starts a new line.
		/// </summary>
		protected void NextCh()
		{
			if (pos >= 0 && pos < _Text.Length && _Text[pos] == '\n')
			{
				line++;
				lineStart = pos + 1;
			}
			pos++;
			ch = pos < _Text.Length ? _Text[pos] : EofChar;
			// A NUL character inside the text is read as a blank, so only the true end of the text
			// reads as EofChar.
			if (ch == EofChar && pos < _Text.Length)
				ch = ' ';
		}
		/// <summary>
		/// Adds the current character to the token's text and moves on.
		/// </summary>
		protected void AddCh()
		{
			// When the buffer is full it doubles, from 128 to 256 characters on the 129th, and the
			// characters collected so far are copied over.
			if (tlen >= tval.Length)
			{
				char[] newBuf = new char[2 * tval.Length];
				Array.Copy(tval, 0, newBuf, 0, tval.Length);
				tval = newBuf;
			}
			tval[tlen++] = ch;
			NextCh();
		}
		/// <summary>
		/// The offset is relative to the current character, so CharAt(0) is the text at pos and
		/// CharAt(1) is the character after it. Any index outside the text, before or after, gives
		/// EofChar, so lookahead near either end needs no bounds check.
		/// </summary>
		protected char CharAt(int offset)
		{
			int index = pos + offset;
			return index >= 0 && index < _Text.Length ? _Text[index] : EofChar;
		}
		protected int Column
		{
			// The column is 1-based: the first character after a line break is column 1.
			get { return pos - lineStart + 1; }
		}
		/// <summary>
		/// Subclasses can override this to create their own Token type. It is used both for Init's
		/// starting token and for every token StartToken begins.
		/// </summary>
		protected virtual Token CreateToken()
		{
			return new Token();
		}
		/// <summary>
		/// Reads the next token of the text.
		/// </summary>
		protected abstract Token NextToken();
		/// <summary>
		/// The next token: one read ahead by Peek, else a new one.
		/// </summary>
		public Token Scan()
		{
			// When nothing has been peeked beyond tokens, a new token is read. Otherwise the next
			// token in the peeked chain is handed out. Either way pt is reset, so a later Peek
			// starts right after the token returned. For example, after two Peek calls, Scan
			// returns the first of the two peeked tokens without reading again.
			if (tokens.Next == null)
			{
				Token token = NextToken();
				pt = tokens = token;
				return token;
			}
			pt = tokens = tokens.Next;
			return tokens;
		}
		/// <summary>
		/// The token after the one last peeked, read ahead without taking it.
		/// </summary>
		public Token Peek()
		{
			// A token is read only when the chain ends at pt. Repeating Peek after ResetPeek walks
			// the tokens that were already read.
			if (pt.Next == null)
				pt.Next = NextToken();
			pt = pt.Next;
			return pt;
		}
		/// <summary>
		/// The next Peek starts after the token last handed out.
		/// </summary>
		public void ResetPeek()
		{
			pt = tokens;
		}
		protected SourceRange GetRange(LanguageElement element, Token token)
		{
			// The range runs from the element's start to the end of the token, which can be a
			// later token than the one the element began with.
			return new SourceRange(element.Range.Start, token.Range.End);
		}
		protected abstract int CommentData { get; }
		protected abstract int EolData { get; }
		protected abstract int ParenOpenData { get; }
		protected abstract int PreprocessorData { get; }
		protected abstract int StringData { get; }
	}

	/// <summary>
	/// The token numbers of the C++ scanner, as the parser knows them (CppParserErrors names each),
	/// and the words it reads as keywords.
	/// </summary>
	public static class CppScanner
	{
		/// <summary>
		/// These numbers must match the ones the parser uses. The list has gaps: numbers left out
		/// here appear only in the tables and arrays below, such as the keyword pairs and
		/// _OperatorTypes.
		/// </summary>
		public const int EOF = 0, EOL = 1, INTEGERLITERAL = 2, FLOATINGLITERAL = 3, CHARACTERLITERAL = 4, STRINGLITERAL = 5, IDENTIFIER = 6;
		public const int COMMA = 7, LBRACKET = 8, RBRACKET = 9, LBRACE = 10, RBRACE = 11, LPAREN = 12, RPAREN = 13, DOT = 14, SC = 15, COLON = 16;
		public const int PLUS = 17, MINUS = 18, ASTERISK = 19, SLASH = 20, PERCENT = 21, AND = 22, OR = 23, NOT = 24, TILDE = 25, XOR = 26, ASSIGN = 27, QUESTION = 28, GT = 29, LT = 30;
		public const int SHL = 39, SHR = 40, EQ = 43, NOTEQ = 44, LEQ = 45, GEQ = 46, SHARP = 146, DOUBLESHARP = 147, DOUBLECOLON = 170;
		public const int KEYWORD__ASM = 64, KEYWORD___FINALLY = 77, KEYWORD_THROW = 82, KEYWORD_BREAK = 83, KEYWORD_FOR = 84, KEYWORD_CASE = 87, KEYWORD___TRY = 90, KEYWORD_CATCH = 91;
		public const int KEYWORD_PRIVATE = 93, KEYWORD_TRY = 94, KEYWORD_GOTO = 96, KEYWORD_IF = 100, KEYWORD_PROTECTED = 101, KEYWORD_PUBLIC = 109, KEYWORD_CONTINUE = 114;
		public const int KEYWORD_RETURN = 118, KEYWORD_DEFAULT = 119, KEYWORD_DO = 132, KEYWORD_WHILE = 139, KEYWORD_ELSE = 143, KEYWORD_SWITCH = 67, KEYWORD___CATCH = 59;
		public const int KEYWORD_EACH = 174, KEYWORD_INTERNAL = 182, KEYWORD_DECLSPEC__WIN32_DLLIMPORT_OR_DLLEXPORT_PARENTHESIS = 200, KEYWORD_CLI__RAISE = 210, KEYWORD_IN = 216;
		public const int OTHERPPTOKEN = 214, PREPROCESSORTOKEN = 215, SINGLELINECOMMENT = 167, MULTILINECOMMENT = 168;
		/// <summary>
		/// The number of the last token (maxT): a higher number is a pragma.
		/// </summary>
		public const int MaxT = 232;

		/// <summary>
		/// Both tables are built once, when CppScanner is first used, and are only read after that.
		/// </summary>
		static readonly Hashtable _Keywords = CreateKeywords();
		static readonly Hashtable _Directives = CreateDirectives();

		static Hashtable CreateKeywords()
		{
			Hashtable result = new Hashtable();
			// Word and number alternate, so the array must have an even length. Several spellings
			// share one number, for example "__cdecl" and "_cdecl" both map to 95, and "__int8",
			// "__int16" and "__int32" all map to 212.
			string[] words = {
				"enum", "55", "mutable", "56", "struct", "57", "__alignof", "58", "__except", "59", "explicit", "62", "namespace", "63", "__asm", "64",
				"extern", "65", "new", "66", "switch", "67", "__assume", "68", "false", "69", "template", "71", "auto", "72", "__fastcall", "73",
				"__noop", "74", "this", "75", "__based", "76", "__finally", "77", "bool", "80", "float", "81", "throw", "82", "break", "83", "for", "84",
				"true", "86", "case", "87", "__forceinline", "88", "operator", "89", "__try", "90", "catch", "91", "private", "93", "try", "94",
				"__cdecl", "95", "goto", "96", "property", "97", "typedef", "98", "char", "99", "if", "100", "protected", "101", "typeid", "102",
				"class", "103", "__inline", "104", "__ptr64", "105", "typename", "106", "const", "107", "inline", "108", "public", "109", "union", "110",
				"const_cast", "111", "register", "112", "unsigned", "113", "continue", "114", "reinterpret_cast", "115", "using", "116",
				"__declspec", "117", "return", "118", "default", "119", "delete", "121", "int", "122", "short", "123", "virtual", "124",
				"__interface", "126", "signed", "127", "__virtual_inheritance", "128", "__single_inheritance", "130", "void", "131", "do", "132",
				"__leave", "133", "sizeof", "134", "volatile", "135", "double", "136", "long", "137", "static_cast", "138", "while", "139",
				"dynamic_cast", "140", "__multiple_inheritance", "141", "static", "142", "else", "143", "__stdcall", "144", "nullptr", "145",
				"__if_exists", "163", "__if_not_exists", "164", "wchar_t", "169", "abstract", "171", "sealed", "172", "gcnew", "175", "friend", "176",
				"asm", "177", "initonly", "178", "literal", "179", "override", "180", "event", "181", "internal", "182", "delegate", "183",
				"generic", "184", "export", "185", "__export", "186", "__gc", "187", "__nogc", "188", "__abstract", "189", "__pin", "190",
				"__typeof", "191", "__box", "192", "__identifier", "193", "__property", "194", "__value", "195", "__delegate", "196", "__sealed", "197",
				"__event", "198", "__try_cast", "199", "_asm", "200", "safe_cast", "201", "_fastcall", "202", "__clrcall", "203", "__thiscall", "204",
				"__vectorcall", "205", "__pascal", "206", "__fortran", "207", "__syscall", "208", "_far", "209", "__raise", "210", "_declspec", "211",
				"__int8", "212", "__int16", "212", "__int32", "212", "__int64", "213", "_int64", "213",
				"_cdecl", "95", "_stdcall", "144", "_inline", "104", "__near", "104" };
			// The Hashtable indexer overwrites an entry, so if a word were listed twice, the later
			// number would win. Lookups are case-sensitive, so "If" is not a keyword.
			for (int i = 0; i < words.Length; i += 2)
				result[words[i]] = int.Parse(words[i + 1]);
			return result;
		}
		static Hashtable CreateDirectives()
		{
			Hashtable result = new Hashtable();
			string[] words = { "if", "149", "ifdef", "150", "ifndef", "151", "elif", "152", "else", "153", "endif", "154", "include", "155",
				"define", "156", "undef", "157", "line", "158", "error", "159", "pragma", "160", "using", "161", "import", "162" };
			for (int i = 0; i < words.Length; i += 2)
				result[words[i]] = int.Parse(words[i + 1]);
			return result;
		}
		/// <summary>
		/// The token number of a keyword, IDENTIFIER for any other word.
		/// </summary>
		public static int GetKeyword(string word)
		{
			// A null word, or any word not in the table, gives IDENTIFIER, because the Hashtable
			// returns null for a missing key.
			object result = word == null ? null : _Keywords[word];
			return result == null ? IDENTIFIER : (int)result;
		}
		public static bool IsKeyword(string word)
		{
			return GetKeyword(word) != IDENTIFIER;
		}
		/// <summary>
		/// The token number of a directive's name (the word after '#'), -1 for none.
		/// </summary>
		public static int GetDirective(string word)
		{
			// For example, GetDirective("include") gives 155. Any other word, null included, gives
			// -1, and ReadDirective then picks SHARP or PREPROCESSORTOKEN.
			object result = word == null ? null : _Directives[word];
			return result == null ? -1 : (int)result;
		}
		/// <summary>
		/// The keywords that C++/CLI spells as two words ("ref class") and reads as one token.
		/// </summary>
		public static int GetTwoWordKeyword(string first, string second)
		{
			// The two words are joined with a single space, whatever blanks separated them in the
			// source. For example, "ref" and "class" give 219; every other pair gives -1.
			switch (first + " " + second)
			{
				case "value class": return 217;
				case "value struct": return 218;
				case "ref class": return 219;
				case "ref struct": return 220;
				case "interface struct": return 221;
				case "interface class": return 222;
			}
			return -1;
		}
	}

	/// <summary>
	/// Reads C++ text into tokens: keywords, identifiers, literals, operators, a line terminator
	/// at each line break, and a preprocessor directive's name as its own token after '#' (the
	/// rest of its line as one token when the preprocessor asks for it); comments go to Comments.
	/// </summary>
	public class Scanner : CppScannerBase
	{
		/// <summary>
		/// Operators are tried in order, and longer ones come before their prefixes ("&lt;&lt;="
		/// before "&lt;&lt;" before "&lt;"), so the first match is the longest.
		/// </summary>
		static readonly string[] _Operators = {
			"->*", "<<=", ">>=", "...", "::", "->", "++", "--", "<<", ">>", "<=", ">=", "==", "!=", "&&", "||", "+=", "-=", "*=", "/=",
			"%=", "^=", "&=", "|=", ".*", "##", "#@", ",", "[", "]", "{", "}", "(", ")", ".", ";", ":", "+", "-", "*", "/", "%", "&", "|",
			"!", "~", "^", "=", "?", ">", "<", "#" };
		/// <summary>
		/// The type of the operator at the same index in _Operators; both arrays hold 52 entries
		/// and must stay in step. For example, "::" is at index 4, which gives 170 (DOUBLECOLON).
		/// </summary>
		static readonly int[] _OperatorTypes = {
			50, 42, 41, 173, 170, 53, 51, 52, 39, 40, 45, 46, 43, 44, 47, 48, 31, 32, 33, 34,
			35, 36, 37, 38, 49, 147, 148, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16, 17, 18, 19, 20, 21, 22, 23,
			24, 25, 26, 27, 28, 29, 30, 146 };
		/// <summary>
		/// _LineHasToken records whether a token other than a comment has been read on the current
		/// line. A '#' starts a directive only while it is false.
		/// </summary>
		bool _LineHasToken;
		/// <summary>
		/// Set by ReadDirective and cleared at each line break. While it is true, the word
		/// "defined" gets its own token number.
		/// </summary>
		bool _InDirectiveLine;

		public Scanner(ISourceReader reader)
		{
			Init(reader);
		}

		/// <summary>
		/// These overrides supply this scanner's token numbers to the base class for comments, line
		/// ends, '(', preprocessor text and strings.
		/// </summary>
		protected override int CommentData { get { return CppScanner.SINGLELINECOMMENT; } }
		protected override int EolData { get { return CppScanner.EOL; } }
		protected override int ParenOpenData { get { return CppScanner.LPAREN; } }
		protected override int PreprocessorData { get { return CppScanner.OTHERPPTOKEN; } }
		protected override int StringData { get { return CppScanner.STRINGLITERAL; } }

		Token StartToken()
		{
			// Records where the token begins and empties tval, so the token's text is exactly the
			// characters added by AddCh from this point on.
			Token token = CreateToken();
			token.StartPosition = pos;
			token.Line = line;
			token.Column = Column;
			tlen = 0;
			return token;
		}
		Token EndToken(Token token, int type)
		{
			token.Type = type;
			// The value is interned through GlobalStringStorage. The end position is the index
			// just past the token's last character.
			token.Value = GlobalStringStorage.Intern(new string(tval, 0, tlen));
			token.EndPosition = pos;
			token.EndLine = line;
			token.EndColumn = Column;
			return token;
		}
		protected override Token NextToken()
		{
			// The type of the last token that is not a line end is remembered, so "for" and "each"
			// are paired even across a line break.
			Token token = ReadToken();
			if (token.Type != CppScanner.EOL)
				_LastType = token.Type;
			return token;
		}
		Token ReadToken()
		{
			while (true)
			{
				// When the base class asks for it, the rest of the line is handed over as one
				// preprocessor token. That also ends the directive line here.
				if (ShouldReturnPpToken)
				{
					_InDirectiveLine = false;
					return GetPpToken();
				}
				// Blanks are skipped, but '\n' is not, because it becomes an EOL token. A
				// backslash followed by a line break is skipped together with the next character,
				// so a line continued with "\\\n" produces no EOL token.
				while (ch == ' ' || ch == '\t' || ch == '\r' || ch == '\f' || ch == '\v' || (ch == '\\' && (CharAt(1) == '\n' || CharAt(1) == '\r')))
				{
					if (ch == '\\')
						NextCh();
					NextCh();
				}
				// Comments are never returned as tokens. ReadComment stores them, and the loop
				// goes on to the next token.
				if (ch == '/' && (CharAt(1) == '/' || CharAt(1) == '*'))
				{
					ReadComment();
					continue;
				}
				Token token = StartToken();
				// The end of the text gives an EOF token with empty text. Each further Scan gives
				// another EOF token.
				if (ch == EofChar)
					return EndToken(token, CppScanner.EOF);
				if (ch == '\n')
				{
					// The line break is the EOL token's text. Resetting both flags lets the next
					// line start a directive again.
					AddCh();
					_LineHasToken = false;
					_InDirectiveLine = false;
					return EndToken(token, CppScanner.EOL);
				}
				_PreviousTokenWasComment = false;
				bool firstOnLine = !_LineHasToken;
				_LineHasToken = true;
				// A '#' that is not the first token on its line falls through to the operator
				// table and becomes SHARP.
				if (ch == '#' && firstOnLine)
					return ReadDirective(token);
				// A character or string literal with a prefix. The prefix letter is added first,
				// so ch is the quote when ReadQuoted is called; for example, L"ab" gives
				// STRINGLITERAL with the text L"ab".
				if ((ch == 'L' || ch == 'u' || ch == 'U') && (CharAt(1) == '"' || CharAt(1) == '\''))
				{
					AddCh();
					return ReadQuoted(token, ch);
				}
				// '$' is accepted in words as well as letters and '_'.
				if (char.IsLetter(ch) || ch == '_' || ch == '$')
					return ReadWord(token);
				// A '.' followed by a digit begins a number, so ".5" is one FLOATINGLITERAL rather
				// than DOT and 5.
				if (char.IsDigit(ch) || (ch == '.' && char.IsDigit(CharAt(1))))
					return ReadNumber(token);
				if (ch == '"' || ch == '\'')
					return ReadQuoted(token, ch);
				for (int i = 0; i < _Operators.Length; i++)
				{
					string op = _Operators[i];
					if (Matches(op))
					{
						for (int k = 0; k < op.Length; k++)
							AddCh();
						return EndToken(token, _OperatorTypes[i]);
					}
				}
				// A character that matches nothing becomes a one-character token with the number
				// MaxT.
				AddCh();
				return EndToken(token, CppScanner.MaxT);
			}
		}
		bool Matches(string text)
		{
			// Each character is compared through CharAt, so an operator can never match past the
			// end of the text, where EofChar is read.
			for (int i = 0; i < text.Length; i++)
				if (CharAt(i) != text[i])
					return false;
			return true;
		}
		void ReadComment()
		{
			Token token = StartToken();
			bool singleLine = CharAt(1) == '/';
			AddCh();
			AddCh();
			if (singleLine)
			{
				// A single-line comment stops before "\r\n" or "\n", so the line break still
				// produces its EOL token.
				while (ch != '\n' && ch != EofChar && !(ch == '\r' && CharAt(1) == '\n'))
					AddCh();
			}
			else
			{
				while (ch != EofChar && !(ch == '*' && CharAt(1) == '/'))
					AddCh();
				if (ch != EofChar)
				{
					AddCh();
					AddCh();
				}
			}
			// EndToken is called here only to fill in the comment's type, text and end position;
			// the token is not returned.
			EndToken(token, singleLine ? CppScanner.SINGLELINECOMMENT : CppScanner.MULTILINECOMMENT);
			if (!ShouldSkipCommentAdding)
				AddCommentNode(token);
			// Set after every comment, and cleared again by ReadToken once a token other than a
			// line end is read.
			_PreviousTokenWasComment = true;
		}
		Token ReadDirective(Token token)
		{
			// The '#' and any blanks after it stay in the token's text; the name is cut out from
			// nameStart. For example, "#  include" gives the name "include", type 155 and
			// InIncludeDirective true.
			AddCh();
			while (ch == ' ' || ch == '\t')
				AddCh();
			int nameStart = tlen;
			while (char.IsLetterOrDigit(ch) || ch == '_')
				AddCh();
			string name = new string(tval, nameStart, tlen - nameStart);
			int type = CppScanner.GetDirective(name);
			// A '#' with no name after it gives SHARP. A name that is not in the directive table,
			// "1" as in "# 1" included, gives PREPROCESSORTOKEN.
			if (type < 0)
				type = name.Length == 0 ? CppScanner.SHARP : CppScanner.PREPROCESSORTOKEN;
			_InDirectiveLine = true;
			InIncludeDirective = type == 155;
			return EndToken(token, type);
		}
		Token ReadWord(Token token)
		{
			while (char.IsLetterOrDigit(ch) || ch == '_' || ch == '$')
				AddCh();
			string word = new string(tval, 0, tlen);
			// "defined" gets the number 165 only inside a directive line; elsewhere it is an
			// ordinary identifier.
			if (_InDirectiveLine && word == "defined")
				return EndToken(token, 165);
			int type = CppScanner.GetKeyword(word);
			// The lookahead does not move the cursor. It skips blanks and tabs on the same line
			// and reads the letters that follow. For "ref class X", next is 1 and end is 6, so
			// TextAt gives "class" and the result is 219. The six AddCh calls then take in "
			// class", and the value is "ref class".
			if (word == "value" || word == "ref" || word == "interface")
			{
				int next = 0;
				while (CharAt(next) == ' ' || CharAt(next) == '\t')
					next++;
				int end = next;
				while (char.IsLetter(CharAt(end)))
					end++;
				int twoWords = CppScanner.GetTwoWordKeyword(word, TextAt(next, end));
				if (twoWords > 0)
				{
					for (int i = 0; i < end; i++)
						AddCh();
					return EndToken(token, twoWords);
				}
			}
			// "each" is a keyword only straight after "for". It then arms "in", which is a keyword
			// only while that flag is set. For example, "for each (x in xs)" gives KEYWORD_FOR,
			// KEYWORD_EACH, … KEYWORD_IN. Otherwise both words stay identifiers, because neither
			// one is in _Keywords.
			if (word == "each" && _LastType == CppScanner.KEYWORD_FOR)
			{
				type = CppScanner.KEYWORD_EACH;
				_PendingEach = true;
			}
			else if (word == "in" && _PendingEach)
			{
				type = CppScanner.KEYWORD_IN;
				_PendingEach = false;
			}
			return EndToken(token, type);
		}
		string TextAt(int start, int end)
		{
			// start and end are offsets from the current character, as with CharAt, and the method
			// does not move the cursor.
			char[] result = new char[end - start];
			for (int i = start; i < end; i++)
				result[i - start] = CharAt(i);
			return new string(result);
		}
		bool _PendingEach;
		int _LastType;
		Token ReadNumber(Token token)
		{
			bool isFloat = false;
			// In a hex number, the letters a to f are taken as digits, so "0x1F" stays an
			// INTEGERLITERAL.
			if (ch == '0' && (CharAt(1) == 'x' || CharAt(1) == 'X'))
			{
				AddCh();
				AddCh();
				while (Uri.IsHexDigit(ch))
					AddCh();
			}
			else
			{
				while (char.IsDigit(ch))
					AddCh();
				// A '.' followed by another '.' is not part of the number, so "1..." stays the
				// number 1 followed by an ellipsis.
				if (ch == '.' && CharAt(1) != '.')
				{
					isFloat = true;
					AddCh();
					while (char.IsDigit(ch))
						AddCh();
				}
				// An 'e' counts as an exponent only when a digit follows it, directly or after a
				// sign. For example, "1.5e-3" takes in "e-" and then "3".
				if ((ch == 'e' || ch == 'E') && (char.IsDigit(CharAt(1)) || ((CharAt(1) == '+' || CharAt(1) == '-') && char.IsDigit(CharAt(2)))))
				{
					isFloat = true;
					AddCh();
					AddCh();
					while (char.IsDigit(ch))
						AddCh();
				}
			}
			// Every letter or digit that follows is taken as a suffix. An 'f' or 'F' among them
			// makes the number floating, so "2.f" and "1e5" are FLOATINGLITERAL, and "10UL" is
			// INTEGERLITERAL.
			while (char.IsLetterOrDigit(ch))
			{
				if (ch == 'f' || ch == 'F')
					isFloat = true;
				AddCh();
			}
			return EndToken(token, isFloat ? CppScanner.FLOATINGLITERAL : CppScanner.INTEGERLITERAL);
		}
		Token ReadQuoted(Token token, char quote)
		{
			AddCh();
			while (ch != quote && ch != '\n' && ch != EofChar)
			{
				// A backslash takes the next character with it, so an escaped quote does not close
				// the literal.
				if (ch == '\\')
					AddCh();
				AddCh();
			}
			// A line break or the end of the text ends an unclosed literal without a closing
			// quote. The token's type depends only on which quote opened it.
			if (ch == quote)
				AddCh();
			return EndToken(token, quote == '"' ? CppScanner.STRINGLITERAL : CppScanner.CHARACTERLITERAL);
		}
	}
}
