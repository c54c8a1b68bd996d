/*
 * Parses CSS in two steps. Scan turns the whole text into a token list with line and column
 * ranges, and then recursive descent methods walk that list with one shared cursor. StyleSheet
 * reads rules, StyleRule reads a selector group and its block, Selector and CompoundSelector chain
 * selectors, and Declarations and Term read property values into a tree of terms. Every grammar
 * method reads only through la, At and Get, so Start must run before any of them. HandleQueue
 * swaps in a queued token list and then puts the old one back, so a queue can be parsed without
 * losing the current position.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using DevExpress.SolriNex.StructuralParser;

namespace DX_CssLanguage {
	/// <summary>
	/// The style sheet parser: reads CSS into a CssStyleSheet (rules, their selectors and property
	/// declarations with their values), with the ranges of the source. The tokens are of the kinds
	/// Tokens names. A parse goes into the context's element (a file, or a page's style block);
	/// ParseDeclarations reads the declarations of a style attribute.
	/// </summary>
	public class CssParser : ParserBase {
		/// <summary>
		/// The scanned tokens and the cursor into them. La, Get and every grammar method share this
		/// pair, and Start and HandleQueue reset it.
		/// </summary>
		List<Token> _Tokens;
		int _Index;

		public CssParser() {
		}

		#region Scanner
		static bool IsNameChar(char c) {
			// Characters above 127 count as name characters, so non-ASCII names scan as one
			// identifier.
			return Char.IsLetterOrDigit(c) || c == '-' || c == '_' || c > 127;
		}
		static bool IsNameStart(char c) {
			return Char.IsLetter(c) || c == '-' || c == '_' || c > 127;
		}
		/// <summary>
		/// The tokens of the text, which starts at line and column; white space and comments are
		/// left out (HasSpaceBefore tells where white space stood, by the tokens' ranges).
		/// </summary>
		static List<Token> Scan(string text, int line, int column) {
			List<Token> result = new List<Token>();
			int i = 0;
			int length = text.Length;
			while (i < length) {
				char c = text[i];
				int start = i;
				int type;
				// Line and column always give the position of text[i]. A newline moves to the next
				// line at column 1, and any other white space moves one column on.
				if (c == '\n') { line++; column = 1; i++; continue; }
				if (Char.IsWhiteSpace(c)) { column++; i++; continue; }
				if (c == '/' && i + 1 < length && text[i + 1] == '*') {
					// An unclosed comment runs to the end of the text. The comment still moves
					// line and column below but is never added.
					int end = text.IndexOf("*/", i + 2, StringComparison.Ordinal);
					i = end < 0 ? length : end + 2;
					type = Tokens.MULTILINECOMMENT;
				}
				else if (c == '"' || c == '\'') {
					i++;
					// A string ends at its matching quote, or unclosed at a line end or the end of
					// the text. A backslash skips the next character, so 'a\'b' stays one token.
					while (i < length && text[i] != c && text[i] != '\n')
						i += text[i] == '\\' && i + 1 < length ? 2 : 1;
					if (i < length && text[i] == c)
						i++;
					type = Tokens.STRING;
				}
				else if (Char.IsDigit(c) || (c == '.' && i + 1 < length && Char.IsDigit(text[i + 1]))) {
					while (i < length && (Char.IsDigit(text[i]) || text[i] == '.'))
						i++;
					if (i < length && text[i] == '%') {
						i++;
						type = Tokens.PERCENTAGE;
					}
					else if (i < length && IsNameStart(text[i])) {
						while (i < length && IsNameChar(text[i]))
							i++;
						type = Tokens.LENGTH;
					}
					else
						type = Tokens.NUMBER;
				}
				else if (IsNameStart(c) && !(c == '-' && (i + 1 >= length || !IsNameStart(text[i + 1])))) {
					while (i < length && IsNameChar(text[i]))
						i++;
					if (i < length && text[i] == '(') {
						i++;
						type = Tokens.FUNCTION;
					}
					else
						type = Tokens.IDENT;
				}
				else if (c == '#' && i + 1 < length && IsNameChar(text[i + 1])) {
					i++;
					while (i < length && IsNameChar(text[i]))
						i++;
					type = Tokens.HASH;
				}
				else if (c == '!' ) {
					i++;
					while (i < length && Char.IsWhiteSpace(text[i]) && text[i] != '\n')
						i++;
					while (i < length && IsNameChar(text[i]))
						i++;
					type = Tokens.IMPORTANTSYM;
				}
				else {
					i++;
					type = SymbolType(c);
				}
				string value = text.Substring(start, i - start);
				int endLine = line;
				int endColumn = column;
				foreach (char taken in value) {
					if (taken == '\n') { endLine++; endColumn = 1; }
					else endColumn++;
				}
				if (type != Tokens.MULTILINECOMMENT)
					result.Add(new Token(line, column, endLine, endColumn, type, value));
				line = endLine;
				column = endColumn;
			}
			return result;
		}
		/// <summary>
		/// Any character not listed, such as '(' or '~', becomes a one-character IDENT.
		/// </summary>
		static int SymbolType(char c) {
			switch (c) {
				case ';': return Tokens.SEMICOLON;
				case ',': return Tokens.COMMA;
				case '{': return Tokens.CURLYOPEN;
				case '}': return Tokens.CURLYCLOSE;
				case ':': return Tokens.COLON;
				case '/': return Tokens.SLASH;
				case '+': return Tokens.PLUS;
				case '>': return Tokens.GREATER;
				case '-': return Tokens.MINUS;
				case '.': return Tokens.DOT;
				case '*': return Tokens.STAR;
				case '[': return Tokens.BRACKETOPEN;
				case ']': return Tokens.BRACKETCLOSE;
				case '=': return Tokens.EQUALSIGN;
				case ')': return Tokens.PARENCLOSE;
				case '@': return Tokens.MEDIASYM;
			}
			return Tokens.IDENT;
		}
		static string ReadAll(ISourceReader reader) {
			return reader.GetStream().ReadToEnd();
		}
		#endregion

		#region Tokens
		Token la {
			// Null once every token is taken; At and Get both treat that as the end.
			get { return _Index < _Tokens.Count ? _Tokens[_Index] : null; }
		}
		bool At(int type) {
			return la != null && la.Type == type;
		}
		Token Get() {
			Token result = la;
			if (result != null)
				_Index++;
			return result;
		}
		/// <summary>
		/// True when white space (or a comment) stands between the last token taken and la.
		/// </summary>
		bool HasSpaceBefore() {
			// Adjacent tokens end and start at the same point, so any other gap means skipped
			// white space or a comment. Example: "a.b" has no gap between 'a' and '.', while "a
			// .b" has one.
			if (la == null || _Index == 0)
				return false;
			Token previous = _Tokens[_Index - 1];
			return previous.EndLine != la.Line || previous.EndColumn != la.Column;
		}
		static SourceRange Range(Token first, Token last) {
			return new SourceRange(first.Line, first.Column, last.EndLine, last.EndColumn);
		}
		#endregion

		#region Grammar
		/// <summary>
		/// Reads the style sheet: its rules in turn; an at-rule is skipped to its end.
		/// </summary>
		CssStyleSheet StyleSheet() {
			CssStyleSheet sheet = new CssStyleSheet();
			// An empty token list leaves the sheet without a range.
			if (_Tokens.Count > 0)
				sheet.SetRange(Range(_Tokens[0], _Tokens[_Tokens.Count - 1]));
			while (la != null) {
				// An at-rule such as "@media" is skipped whole, including the rules inside it.
				// Stray '}' and ';' tokens are dropped, so StyleRule never starts on one.
				if (At(Tokens.MEDIASYM)) {
					SkipAtRule();
					continue;
				}
				if (At(Tokens.CURLYCLOSE) || At(Tokens.SEMICOLON)) {
					Get();
					continue;
				}
				CssStyleRule rule = StyleRule();
				if (rule != null)
					sheet.AddNode(rule);
			}
			return sheet;
		}
		void SkipAtRule() {
			// Braces are counted. "@import x;" ends at the ';' at depth 0, and "@media print { a {
			// } }" ends at the '}' that brings depth back to 0. A '}' at depth 0 also ends the
			// rule.
			int depth = 0;
			while (la != null) {
				Token token = Get();
				if (token.Type == Tokens.CURLYOPEN)
					depth++;
				else if (token.Type == Tokens.CURLYCLOSE && --depth <= 0)
					return;
				else if (token.Type == Tokens.SEMICOLON && depth == 0)
					return;
			}
		}
		CssStyleRule StyleRule() {
			Token first = la;
			CssStyleRule rule = new CssStyleRule();
			// A token that starts no selector is taken and dropped, so the loop always moves on.
			while (la != null && !At(Tokens.CURLYOPEN)) {
				CssSelector selector = Selector();
				if (selector != null)
					rule.AddDetailNode(selector);
				else
					Get();
				if (At(Tokens.COMMA))
					Get();
			}
			// Without a '{' the rule has no block and no range, and it is kept only when it got a
			// selector.
			if (la == null)
				return rule.DetailNodeCount > 0 ? rule : null;
			Get();
			Declarations(rule, true);
			// An unclosed block ends at the last token of the text.
			Token last = At(Tokens.CURLYCLOSE) ? Get() : _Tokens[_Tokens.Count - 1];
			rule.SetRange(Range(first, last));
			return rule;
		}
		/// <summary>
		/// One selector of a group: its compound parts in turn, each the ancestor of the next one
		/// that a space or '>' parts from it. The last one, the subject, is returned.
		/// </summary>
		CssSelector Selector() {
			CssSelector subject = null;
			// '>' and '+' are taken and dropped, so "ul > li" links the same way as "ul li".
			// Example: "ul > li a" gives ul, then li with ul as Ancestor, then a with li as
			// Ancestor, and a is returned.
			while (la != null && !At(Tokens.COMMA) && !At(Tokens.CURLYOPEN)) {
				if (At(Tokens.GREATER) || At(Tokens.PLUS)) {
					Get();
					continue;
				}
				CssSelector compound = CompoundSelector();
				if (compound == null)
					break;
				compound.Ancestor = subject;
				subject = compound;
			}
			return subject;
		}
		CssSelector CompoundSelector() {
			// Simple selectors with no space between them are chained by ChildSelector. For
			// example, "a.x:hover" gives 'a' with the class selector "x:hover" as its
			// ChildSelector. The first selector of the chain is returned.
			CssSelector first = null;
			CssSelector last = null;
			do {
				CssSelector simple = SimpleSelector();
				if (simple == null)
					break;
				if (first == null)
					first = simple;
				else
					last.ChildSelector = simple;
				last = simple;
			} while (la != null && !HasSpaceBefore());
			return first;
		}
		CssSelector SimpleSelector() {
			Token start = la;
			CssSelector selector;
			string name;
			// A '.' not followed by a name gives null, with the '.' already taken.
			if (At(Tokens.DOT)) {
				Get();
				if (!At(Tokens.IDENT))
					return null;
				selector = new CssSelector(CssLanguageElementType.ClassSelector);
				selector.SelectorType = CssSelectorType.Element;
				name = Get().Value;
			}
			else if (At(Tokens.HASH)) {
				selector = new CssSelector(CssLanguageElementType.IdSelector);
				selector.SelectorType = CssSelectorType.Id;
				// The '#' is dropped from the name.
				name = Get().Value.Substring(1);
			}
			else if (At(Tokens.STAR)) {
				selector = new CssSelector();
				selector.SelectorType = CssSelectorType.Universal;
				name = Get().Value;
			}
			else if (At(Tokens.IDENT)) {
				selector = new CssSelector();
				selector.SelectorType = CssSelectorType.Element;
				name = Get().Value;
			}
			else if (At(Tokens.COLON) || At(Tokens.BRACKETOPEN)) {
				selector = new CssSelector();
				name = String.Empty;
			}
			else
				return null;
			// Worked example: for ".nav" at column 5, the IDENT "nav" ends at column 9, so the
			// name starts at 9 - 3 = 6.
			Token end = _Tokens[_Index - 1];
			// The name's range leaves out the '.' or '#' before it.
			SourcePoint nameStart = name.Length > 0 ? new SourcePoint(end.EndLine, end.EndColumn - name.Length) : new SourcePoint(start.Line, start.Column);
			// Pseudo-classes and attribute conditions stay with the selector's name.
			StringBuilder suffix = new StringBuilder();
			// A ':' part ends at the first IDENT and a '[' part ends at ']'. Either part also ends
			// at ')', or stops before a '{'. Examples: "::before" takes ':', ':' and "before";
			// ":nth-child(2n)" takes ':', "nth-child(", "2n" and ')'; "[type=text]" runs to ']'.
			while (la != null && !HasSpaceBefore() && (At(Tokens.COLON) || At(Tokens.BRACKETOPEN))) {
				int closing = At(Tokens.COLON) ? Tokens.IDENT : Tokens.BRACKETCLOSE;
				suffix.Append(Get().Value);
				while (la != null && !At(Tokens.CURLYOPEN)) {
					Token token = Get();
					suffix.Append(token.Value);
					if (token.Type == closing || token.Type == Tokens.PARENCLOSE)
						break;
				}
				end = _Tokens[_Index - 1];
			}
			selector.Name = name + suffix.ToString();
			selector.SetRange(Range(start, end));
			selector.NameRange = new SourceRange(nameStart, new SourcePoint(end.EndLine, end.EndColumn));
			return selector;
		}
		/// <summary>
		/// Reads declarations into target, up to a '}' when inBlock is set, else to the end.
		/// </summary>
		void Declarations(LanguageElement target, bool inBlock) {
			while (la != null && !(inBlock && At(Tokens.CURLYCLOSE))) {
				// Tokens that cannot start a property name are taken and dropped.
				if (!At(Tokens.IDENT) && !At(Tokens.MINUS) && !At(Tokens.STAR)) {
					Get();
					continue;
				}
				Token name = Get();
				// A name without a ':' after it is dropped, and the loop looks again at the next
				// token.
				if (!At(Tokens.COLON))
					continue;
				Get();
				CssPropertyDeclaration declaration = new CssPropertyDeclaration();
				declaration.Name = name.Value;
				declaration.NameRange = name.Range;
				Token last = name;
				ExpressionDelimiter delimiter = ExpressionDelimiter.None;
				// Value terms run to ';' or '}'. A comma is not a term; it marks the next term's
				// Delimiter. So "Arial, serif" gives two terms, the second with Comma, and
				// "margin: 0 auto" gives NUMBER 0 and IDENT auto with no delimiter.
				while (la != null && !At(Tokens.SEMICOLON) && !At(Tokens.CURLYCLOSE)) {
					if (At(Tokens.COMMA)) {
						Get();
						delimiter = ExpressionDelimiter.Comma;
						continue;
					}
					CssTerm term = Term(delimiter, inBlock);
					delimiter = ExpressionDelimiter.None;
					if (term != null)
						declaration.AddDetailNode(term);
					last = _Tokens[_Index - 1];
				}
				// The ';' belongs to the declaration's range, while a '}' is left for the caller.
				// When inBlock is false, a '}' only ends the value and is then dropped by the
				// outer loop.
				if (At(Tokens.SEMICOLON))
					last = Get();
				declaration.SetRange(Range(name, last));
				target.AddNode(declaration);
			}
		}
		CssTerm Term(ExpressionDelimiter delimiter, bool inBlock) {
			PrecedingSign sign = PrecedingSign.None;
			Token first = la;
			// A leading sign is kept on the term, and the term's range starts at the sign. A sign
			// at the very end of the tokens gives null.
			if (At(Tokens.PLUS) || At(Tokens.MINUS)) {
				sign = Get().Type == Tokens.PLUS ? PrecedingSign.Plus : PrecedingSign.Minus;
				if (la == null)
					return null;
			}
			Token token = Get();
			CssTerm term;
			switch (token.Type) {
				case Tokens.NUMBER:
					term = NumberLiteral(new CssNumberLiteral(), token.Value);
					break;
				case Tokens.PERCENTAGE:
					term = NumberLiteral(new CssPercentLiteral(), token.Value.TrimEnd('%'));
					break;
				case Tokens.LENGTH:
					term = LengthLiteral(token.Value);
					break;
				case Tokens.HASH:
					term = new CssColorReference();
					break;
				case Tokens.FUNCTION:
					CssFunctionReference function = new CssFunctionReference();
					function.Name = token.Value.Substring(0, token.Value.Length - 1);
					ExpressionDelimiter parameterDelimiter = ExpressionDelimiter.None;
					// Arguments are terms read the same way, so functions can nest. "rgb(0, 0, 0)"
					// gives three parameters, the last two with a Comma delimiter.
					while (la != null && !At(Tokens.PARENCLOSE) && !At(Tokens.SEMICOLON) && !(inBlock && At(Tokens.CURLYCLOSE))) {
						if (At(Tokens.COMMA)) {
							Get();
							parameterDelimiter = ExpressionDelimiter.Comma;
							continue;
						}
						CssTerm parameter = Term(parameterDelimiter, inBlock);
						parameterDelimiter = ExpressionDelimiter.None;
						if (parameter != null)
							function.AddDetailNode(parameter);
					}
					// An unclosed function ends at the last token taken.
					Token close = At(Tokens.PARENCLOSE) ? Get() : _Tokens[_Index - 1];
					function.Delimiter = delimiter;
					function.Sign = sign;
					function.SetRange(Range(first, close));
					return function;
				default:
					// STRING, IDENT, IMPORTANTSYM and every other kind become identifier
					// references.
					term = new CssIdentifierReference();
					break;
			}
			// A term without a name yet takes the token's text, so a color keeps its '#', as in
			// "#fff".
			if (term.Name == null || term.Name.Length == 0)
				term.Name = token.Value;
			term.Delimiter = delimiter;
			term.Sign = sign;
			term.SetRange(Range(first, token));
			return term;
		}
		static CssTerm NumberLiteral(CssNumberLiteral literal, string number) {
			decimal value;
			// The invariant culture makes "1.5" read the same whatever the machine's settings.
			// Text that does not parse, such as "1.2.3", leaves Value as it was.
			if (Decimal.TryParse(number, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
				literal.Value = value;
			return literal;
		}
		static CssTerm LengthLiteral(string text) {
			int unitStart = 0;
			// The number part is the leading digits and dots: "12px" splits into 12 and "px", and
			// "1.5em" into 1.5 and "em".
			while (unitStart < text.Length && (Char.IsDigit(text[unitStart]) || text[unitStart] == '.'))
				unitStart++;
			CssLengthLiteral literal = new CssLengthLiteral();
			NumberLiteral(literal, text.Substring(0, unitStart));
			string unit = text.Substring(unitStart).ToLowerInvariant();
			// Unit is set only when a CssMeasureUnit name equals the lower-cased unit text
			// exactly; otherwise it keeps the literal's default.
			foreach (CssMeasureUnit known in Enum.GetValues(typeof(CssMeasureUnit)))
				if (known.ToString() == unit)
					literal.Unit = known;
			return literal;
		}
		#endregion

		#region ParserBase
		void Start(ISourceReader reader) {
			// Scanning starts from the reader's StartLine and StartColumn, so ranges match the
			// text's place in the larger document, as for a page's style block.
			_Tokens = Scan(ReadAll(reader), reader.StartLine, reader.StartColumn);
			_Index = 0;
		}
		/// <summary>
		/// Parses the style sheet into the context's element (a new file node when there is none)
		/// and returns that element.
		/// </summary>
		public override LanguageElement Parse(ParserContext context, ISourceReader reader) {
			if (context == null || reader == null)
				return null;
			context.AutoSetValues();
			LanguageElement root = context.Context;
			// With no element in the context, a new source file is made and put back into the
			// context.
			if (root == null) {
				root = GetSourceFile(String.Empty);
				context.Context = root;
			}
			SetContext(root);
			Start(reader);
			CssStyleSheet sheet = StyleSheet();
			root.AddNode(sheet);
			// Only a source file takes the sheet's range; any other context element keeps its own.
			if (root is SourceFile && !sheet.Range.IsEmpty)
				root.SetRange(sheet.Range);
			context.ContextAfterParse = root;
			return root;
		}
		/// <summary>
		/// Reads the declarations of a style attribute's value ("color: red; margin: 0") into
		/// target's nodes.
		/// </summary>
		public void ParseDeclarations(ISourceReader reader, LanguageElement target) {
			if (reader == null || target == null)
				return;
			Start(reader);
			// inBlock is false, so declarations are read to the end of the text.
			Declarations(target, false);
		}
		protected override bool ReadTokenQueue(TokenQueueBase queue) {
			// A rule's or an at-rule's tokens, up to its closing brace (or ';').
			if (_Tokens == null || la == null)
				return false;
			// Depth is counted as in SkipAtRule, so "a { color: red }" is queued up to its '}' and
			// "@import x;" up to its ';'. True means some tokens were queued.
			int depth = 0;
			while (la != null) {
				Token token = Get();
				queue.Enqueue(token);
				if (token.Type == Tokens.CURLYOPEN)
					depth++;
				else if ((token.Type == Tokens.CURLYCLOSE && --depth <= 0) || (token.Type == Tokens.SEMICOLON && depth == 0))
					break;
			}
			return true;
		}
		protected override void HandleQueue(TokenQueueBase queue, NodeList result) {
			// The queue's tokens are read as rules: into result when given, else into the
			// context. The parser's own position is kept.
			if (queue == null || queue.Count == 0)
				return;
			// The current tokens and position are saved and put back at the end, so a parse
			// already under way goes on where it was. The swap must stay around the StyleSheet
			// call, which reads these fields.
			List<Token> tokens = _Tokens;
			int index = _Index;
			_Tokens = new List<Token>();
			while (queue.Count > 0)
				_Tokens.Add(queue.Dequeue());
			_Index = 0;
			CssStyleSheet sheet = StyleSheet();
			// The rules are copied to an array first, so the loop walks a fixed list rather than
			// sheet.Nodes while each rule is added elsewhere.
			LanguageElement[] rules = new LanguageElement[sheet.NodeCount];
			sheet.Nodes.CopyTo(rules, 0);
			foreach (LanguageElement rule in rules) {
				if (result != null)
					result.Add(rule);
				else if (Context != null)
					Context.AddNode(rule);
			}
			_Tokens = tokens;
			_Index = index;
		}
		public override bool SupportsFileExtension(string extension) {
			// The extension is compared without its dot and without case: "css", ".css" and ".CSS"
			// match, and null does not.
			return extension != null && String.Compare(extension.TrimStart('.'), "css", StringComparison.OrdinalIgnoreCase) == 0;
		}
		#endregion
	}
}
