using System;
using System.Collections.Generic;
using DevExpress.SolriNex.StructuralParser;
using DX_CssLanguage;
using DX_XmlLanguage;

namespace BradaLor {
	/// <summary>
	/// The parser of markup: HTML and ASP.NET pages, or XML and XAML when made for XML. It reads
	/// the text into tokens (tag delimiters, names, attribute values, text, comments, code
	/// embeddings), then builds the tags into the element tree with their ranges: a tag
	/// (HtmlElement, a server control, a script or style block) holds its attributes as detail
	/// nodes and its content as nodes; ASP.NET directives and code embeddings have their own
	/// elements. A close tag closes the open tag of its name and those left open inside it; in
	/// HTML the void tags (br, img, ...) hold nothing and names compare ignoring case.
	/// </summary>
	public class HtmlParser : XmlLanguageParserBase {
		public const int TextToken = 1;
		public const int TagOpenToken = 2;
		public const int CloseTagOpenToken = 3;
		public const int DirectiveOpenToken = 4;
		public const int TagCloseToken = 5;
		public const int EmptyTagCloseToken = 6;
		public const int NameToken = 7;
		public const int AttributeNameToken = 8;
		public const int EqualsToken = 9;
		public const int AttributeValueToken = 10;
		public const int CommentToken = 11;
		public const int CodeEmbeddingToken = 12;
		public const int DeclarationToken = 13;
		public const int CDataToken = 14;

		static readonly string[] _VoidTags = new string[] { "area", "base", "basefont", "br", "col", "embed", "frame", "hr",
			"img", "input", "isindex", "link", "meta", "param", "source", "wbr" };

		readonly bool _IsXml;
		bool _SetTokensCategory;
		TokenCollection _SavedTokens;
		List<Token> _Tokens;
		int _Index;
		readonly List<HtmlElement> _Open = new List<HtmlElement>();
		readonly List<Token> _OpenTagEnds = new List<Token>();

		public HtmlParser() : this(false) {
		}
		/// <summary>
		/// isXml: read XML (or XAML): names keep their case, no tag is void and script or style
		/// tags are tags like any other.
		/// </summary>
		public HtmlParser(bool isXml) {
			_IsXml = isXml;
		}

		#region Scanner
		static bool IsNameChar(char c) {
			return !Char.IsWhiteSpace(c) && c != '>' && c != '<' && c != '/' && c != '=' && c != '"' && c != '\'';
		}
		static bool StartsWith(string text, int index, string value) {
			return String.Compare(text, index, value, 0, value.Length, StringComparison.OrdinalIgnoreCase) == 0;
		}
		static int EndOf(string text, int index, string terminator) {
			int end = text.IndexOf(terminator, index, StringComparison.Ordinal);
			return end < 0 ? text.Length : end + terminator.Length;
		}
		static TokenCategory CategoryOf(int type) {
			switch (type) {
				case TagOpenToken:
				case CloseTagOpenToken:
				case TagCloseToken:
				case EmptyTagCloseToken:
				case DeclarationToken:
					return TokenCategory.HtmlTagDelimiter;
				case DirectiveOpenToken:
				case CodeEmbeddingToken:
					return TokenCategory.HtmlServerSideScript;
				case NameToken:
					return TokenCategory.HtmlElementName;
				case AttributeNameToken:
					return TokenCategory.HtmlAttributeName;
				case EqualsToken:
					return TokenCategory.HtmlOperator;
				case AttributeValueToken:
					return TokenCategory.HtmlAttributeValue;
				case CommentToken:
					return TokenCategory.HtmlComment;
			}
			return TokenCategory.Text;
		}
		/// <summary>
		/// The tokens of the text, which starts at line and column.
		/// </summary>
		List<Token> Scan(string text, int line, int column) {
			List<Token> result = new List<Token>();
			int i = 0;
			bool inTag = false;
			bool inDirective = false;
			bool expectName = false;
			string rawTag = null;
			while (i < text.Length) {
				int start = i;
				int type;
				if (!inTag) {
					if (rawTag != null) {
						// The content of a script or style block, up to its close tag, as it is.
						i = text.IndexOf("</" + rawTag, i, StringComparison.OrdinalIgnoreCase);
						if (i < 0)
							i = text.Length;
						rawTag = null;
						type = TextToken;
						if (i == start)
							continue;
					}
					else if (StartsWith(text, i, "<%--")) {
						i = EndOf(text, i + 4, "--%>");
						type = CommentToken;
					}
					else if (StartsWith(text, i, "<%@")) {
						i += 3;
						type = DirectiveOpenToken;
						inTag = inDirective = expectName = true;
					}
					else if (StartsWith(text, i, "<%")) {
						i = EndOf(text, i + 2, "%>");
						type = CodeEmbeddingToken;
					}
					else if (StartsWith(text, i, "<!--")) {
						i = EndOf(text, i + 4, "-->");
						type = CommentToken;
					}
					else if (StartsWith(text, i, "<![CDATA[")) {
						i = EndOf(text, i + 9, "]]>");
						type = CDataToken;
					}
					else if (StartsWith(text, i, "<?")) {
						i = EndOf(text, i + 2, "?>");
						type = DeclarationToken;
					}
					else if (StartsWith(text, i, "<!")) {
						i = EndOf(text, i + 2, ">");
						type = DeclarationToken;
					}
					else if (StartsWith(text, i, "</") && i + 2 < text.Length && IsNameChar(text[i + 2])) {
						i += 2;
						type = CloseTagOpenToken;
						inTag = expectName = true;
					}
					else if (text[i] == '<' && i + 1 < text.Length && IsNameChar(text[i + 1])) {
						i++;
						type = TagOpenToken;
						inTag = expectName = true;
					}
					else {
						// Text up to the next '<' (a '<' that opens nothing is text).
						i = text.IndexOf('<', i + 1);
						if (i < 0)
							i = text.Length;
						type = TextToken;
					}
				}
				else {
					char c = text[i];
					if (Char.IsWhiteSpace(c)) {
						while (i < text.Length && Char.IsWhiteSpace(text[i]))
							i++;
						AdvanceOver(text, start, i, ref line, ref column);
						continue;
					}
					if (inDirective && StartsWith(text, i, "%>")) {
						i += 2;
						type = TagCloseToken;
						inTag = inDirective = false;
					}
					else if (StartsWith(text, i, "/>")) {
						i += 2;
						type = EmptyTagCloseToken;
						inTag = false;
					}
					else if (c == '>') {
						i++;
						type = TagCloseToken;
						inTag = false;
						rawTag = RawContentTag(result);
					}
					else if (c == '=') {
						i++;
						type = EqualsToken;
					}
					else if (c == '"' || c == '\'') {
						i = text.IndexOf(c, i + 1);
						i = i < 0 ? text.Length : i + 1;
						type = AttributeValueToken;
					}
					else if (result.Count > 0 && result[result.Count - 1].Type == EqualsToken) {
						while (i < text.Length && !Char.IsWhiteSpace(text[i]) && text[i] != '>')
							i++;
						type = AttributeValueToken;
					}
					else if (IsNameChar(c)) {
						while (i < text.Length && IsNameChar(text[i]) && !(inDirective && StartsWith(text, i, "%>")))
							i++;
						type = expectName ? NameToken : AttributeNameToken;
						expectName = false;
					}
					else {
						i++;
						type = TextToken;
					}
				}
				int startLine = line;
				int startColumn = column;
				AdvanceOver(text, start, i, ref line, ref column);
				result.Add(new CategorizedToken(startLine, startColumn, line, column, type, text.Substring(start, i - start), CategoryOf(type)));
			}
			return result;
		}
		static void AdvanceOver(string text, int start, int end, ref int line, ref int column) {
			for (int i = start; i < end; i++) {
				if (text[i] == '\n') {
					line++;
					column = 1;
				}
				else
					column++;
			}
		}
		/// <summary>
		/// The name of the script or style tag that the tokens just opened (in HTML), whose content
		/// is read as it is; null for any other tag.
		/// </summary>
		string RawContentTag(List<Token> tokens) {
			if (_IsXml)
				return null;
			for (int i = tokens.Count - 1; i >= 0; i--) {
				if (tokens[i].Type == NameToken) {
					bool opens = i > 0 && tokens[i - 1].Type == TagOpenToken;
					string name = tokens[i].Value.ToLowerInvariant();
					return opens && (name == "script" || name == "style") ? name : null;
				}
			}
			return null;
		}
		#endregion

		#region Tree
		Token la {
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
		Token LastTaken {
			get { return _Tokens[_Index - 1]; }
		}
		static SourceRange Range(Token first, Token last) {
			return new SourceRange(first.Range.Start, last.Range.End);
		}
		bool NamesMatch(string name1, string name2) {
			return String.Compare(name1, name2, _IsXml ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0;
		}
		LanguageElement Parent {
			get { return _Open.Count > 0 ? (LanguageElement)_Open[_Open.Count - 1] : Context; }
		}
		/// <summary>
		/// A JavaScript block's code as the script's nodes: each comment (// or /* */) a Comment, the
		/// code between comments a SnippetCodeElement that holds its text as it is.
		/// </summary>
		static void ScriptNodes(HtmlScriptDefinition script, Token content) {
			string text = content.Value;
			int codeStart = 0;
			for (int i = 0; i < text.Length; i++) {
				char c = text[i];
				if (c == '"' || c == '\'') {
					for (i++; i < text.Length && text[i] != c && text[i] != '\n'; i++)
						if (text[i] == '\\')
							i++;
					continue;
				}
				if (c != '/' || i + 1 >= text.Length || (text[i + 1] != '/' && text[i + 1] != '*'))
					continue;
				AddScriptCode(script, content, codeStart, i);
				bool singleLine = text[i + 1] == '/';
				int close = singleLine ? text.IndexOf('\n', i) : text.IndexOf("*/", i + 2);
				if (close < 0)
					close = text.Length;
				int end = singleLine || close == text.Length ? close : close + 2;
				string commentText = text.Substring(i + 2, close - i - 2);
				Comment comment = new Comment(singleLine ? commentText.TrimEnd('\r') : commentText, singleLine ? CommentType.SingleLine : CommentType.MultiLine);
				comment.SetRange(new SourceRange(ScriptPoint(content, i), ScriptPoint(content, end)));
				script.AddNode(comment);
				codeStart = end;
				i = end - 1;
			}
			AddScriptCode(script, content, codeStart, text.Length);
		}
		static void AddScriptCode(HtmlScriptDefinition script, Token content, int start, int end) {
			string code = content.Value.Substring(start, end - start);
			if (code.Trim().Length == 0)
				return;
			SnippetCodeElement snippet = new SnippetCodeElement(code);
			snippet.SetRange(new SourceRange(ScriptPoint(content, start), ScriptPoint(content, end)));
			script.AddNode(snippet);
		}
		/// <summary>
		/// The point of the script's text at the offset.
		/// </summary>
		static SourcePoint ScriptPoint(Token content, int offset) {
			int line = content.Line, column = content.Column;
			for (int i = 0; i < offset; i++)
				if (content.Value[i] == '\n') {
					line++;
					column = 1;
				}
				else
					column++;
			return new SourcePoint(line, column);
		}
		/// <summary>
		/// Builds the tokens from the current one on into the context's element.
		/// </summary>
		void BuildElements() {
			while (la != null) {
				switch (la.Type) {
					case TagOpenToken:
						OpenTag();
						break;
					case CloseTagOpenToken:
						CloseTag();
						break;
					case DirectiveOpenToken:
						Directive();
						break;
					case CodeEmbeddingToken:
						Token code = Get();
						AspCodeEmbedding embedding = new AspCodeEmbedding();
						embedding.Code = code.Value.Substring(2, Math.Max(0, code.Value.Length - (code.Value.EndsWith("%>") ? 4 : 2)));
						embedding.SetRange(code.Range);
						Parent.AddNode(embedding);
						break;
					case TextToken:
					case CDataToken:
						Text(Get());
						break;
					default:
						// Comments, declarations and stray tag tokens hold no elements.
						Get();
						break;
				}
			}
			while (_Open.Count > 0)
				CloseOpenTag(null, null);
		}
		void Text(Token token) {
			string value = token.Value;
			if (token.Type == CDataToken)
				value = value.Substring(9, Math.Max(0, value.Length - (value.EndsWith("]]>") ? 12 : 9)));
			if (value.Trim().Length == 0)
				return;
			HtmlText text = new HtmlText();
			text.Text = value;
			text.SetRange(token.Range);
			Parent.AddNode(text);
		}
		HtmlElement CreateTag(string name) {
			if (_IsXml)
				return new HtmlElement();
			string lowerName = name.ToLowerInvariant();
			if (lowerName == "script")
				return new HtmlScriptDefinition();
			if (lowerName == "style")
				return new HtmlStyleDefinition();
			if (lowerName == "asp:contentplaceholder")
				return new ContentPlaceHolder();
			if (name.IndexOf(':') > 0)
				return new ServerControlElement();
			return new HtmlElement();
		}
		static AspDirective CreateDirective(string name) {
			switch (name.ToLowerInvariant()) {
				case "page":
					return new PageDirective();
				case "control":
					return new ControlDirective();
				case "register":
					return new RegisterDirective();
				case "import":
					return new AspImportDirective();
			}
			return new AspDirective();
		}
		static DotNetLanguageType LanguageOf(string name) {
			if (name == null)
				return DotNetLanguageType.None;
			name = name.ToLowerInvariant();
			if (name.IndexOf("javascript") >= 0 || name.IndexOf("jscript") >= 0 || name.IndexOf("ecmascript") >= 0)
				return DotNetLanguageType.JavaScript;
			if (name == "c#" || name == "cs" || name == "csharp")
				return DotNetLanguageType.CSharp;
			if (name == "vb" || name == "vbscript" || name == "visualbasic")
				return DotNetLanguageType.VB;
			return DotNetLanguageType.None;
		}
		/// <summary>
		/// Reads the attributes of the tag being read into element, up to the token that ends
		/// the tag.
		/// </summary>
		void Attributes(HtmlElement element) {
			while (la != null && (At(AttributeNameToken) || At(NameToken) || At(EqualsToken) || At(AttributeValueToken))) {
				Token name = Get();
				if (name.Type != AttributeNameToken && name.Type != NameToken)
					continue;
				HtmlAttribute attribute = new HtmlAttribute();
				attribute.Name = name.Value;
				attribute.NameRange = name.Range;
				attribute.AttributeQuoteType = QuoteType.None;
				bool isEvent = !_IsXml && !(element is ServerControlElement) && name.Value.StartsWith("on", StringComparison.OrdinalIgnoreCase);
				attribute.ScriptLanguage = isEvent ? DotNetLanguageType.JavaScript : DotNetLanguageType.None;
				Token last = name;
				if (At(EqualsToken)) {
					last = Get();
					if (At(AttributeValueToken)) {
						last = Get();
						AttributeValue(attribute, last);
					}
				}
				attribute.SetRange(Range(name, last));
				element.AddDetailNode(attribute);
			}
		}
		void AttributeValue(HtmlAttribute attribute, Token token) {
			string value = token.Value;
			SourceRange range = token.Range;
			char quote = value.Length > 0 ? value[0] : ' ';
			if (quote == '"' || quote == '\'') {
				attribute.AttributeQuoteType = quote == '"' ? QuoteType.DoubleQuote : QuoteType.SingleQuote;
				bool closed = value.Length > 1 && value[value.Length - 1] == quote;
				value = value.Substring(1, value.Length - (closed ? 2 : 1));
				range = new SourceRange(range.Start.Line, range.Start.Offset + 1, range.End.Line, range.End.Offset - (closed ? 1 : 0));
			}
			attribute.Value = value;
			attribute.ValueRange = range;
			if (!_IsXml && String.Compare(attribute.Name, "style", StringComparison.OrdinalIgnoreCase) == 0)
				new CssParser().ParseDeclarations(new SourceStringReader(value, range.Start.Line, range.Start.Offset), attribute);
		}
		/// <summary>
		/// The token that ends the tag ('>' or '/>'); null when the tag is left unended.
		/// </summary>
		Token TagEnd() {
			while (la != null && !At(TagCloseToken) && !At(EmptyTagCloseToken) && !At(TagOpenToken) && !At(CloseTagOpenToken)
				&& !At(DirectiveOpenToken) && !At(CodeEmbeddingToken))
				Get();
			return At(TagCloseToken) || At(EmptyTagCloseToken) ? Get() : null;
		}
		void OpenTag() {
			Token start = Get();
			if (!At(NameToken))
				return;
			Token name = Get();
			HtmlElement element = CreateTag(name.Value);
			element.Name = name.Value;
			element.NameRange = name.Range;
			Attributes(element);
			Token end = TagEnd();
			Parent.AddNode(element);
			element.SetRange(Range(start, end != null ? end : LastTaken));
			if (end == null)
				return;
			if (end.Type == EmptyTagCloseToken) {
				element.IsEmptyTag = true;
				return;
			}
			if (!_IsXml && Array.IndexOf(_VoidTags, name.Value.ToLowerInvariant()) >= 0)
				return;
			if (element is HtmlScriptDefinition || element is HtmlStyleDefinition) {
				if (element is HtmlStyleDefinition)
					((HtmlStyleDefinition)element).TextRange = new SourceRange(end.Range.End);
				Token content = At(TextToken) ? Get() : null;
				if (content != null)
					RawContent(element, content);
			}
			_Open.Add(element);
			_OpenTagEnds.Add(end);
		}
		void RawContent(HtmlElement element, Token content) {
			HtmlScriptDefinition script = element as HtmlScriptDefinition;
			if (script != null) {
				script.ScriptText = content.Value;
				HtmlAttribute language = element.GetAttribute("language");
				if (language == null)
					language = element.GetAttribute("type");
				// A server script without a language is in the page's language, a client one in
				// JavaScript.
				if (language != null)
					script.Language = LanguageOf(language.Value);
				else if (element.GetAttribute("runat") != null && Context is SourceFile)
					script.Language = ((SourceFile)Context).AspPageLanguage;
				else
					script.Language = DotNetLanguageType.JavaScript;
				if (script.Language == DotNetLanguageType.JavaScript)
					ScriptNodes(script, content);
				return;
			}
			HtmlStyleDefinition style = (HtmlStyleDefinition)element;
			style.StyleText = content.Value;
			style.TextRange = content.Range;
			ParserContext context = new ParserContext();
			context.Context = element;
			using (ISourceReader reader = new SourceStringReader(content.Value, content.Line, content.Column))
				new CssParser().Parse(context, reader);
		}
		/// <summary>
		/// Closes the innermost open tag; closeStart and closeEnd are its close tag, or null
		/// when a tag of another name closes it or the text ends.
		/// </summary>
		void CloseOpenTag(Token closeStart, Token closeEnd) {
			int index = _Open.Count - 1;
			HtmlElement element = _Open[index];
			Token openEnd = _OpenTagEnds[index];
			_Open.RemoveAt(index);
			_OpenTagEnds.RemoveAt(index);
			if (closeStart != null) {
				element.HasCloseTag = true;
				element.InnerRange = new SourceRange(openEnd.Range.End, closeStart.Range.Start);
				element.SetEnd(closeEnd.Range);
				return;
			}
			SourcePoint end = element.NodeCount > 0 ? ((LanguageElement)element.Nodes[element.NodeCount - 1]).Range.End : openEnd.Range.End;
			element.InnerRange = new SourceRange(openEnd.Range.End, end);
			element.SetEnd(end);
		}
		void CloseTag() {
			Token start = Get();
			if (!At(NameToken))
				return;
			Token name = Get();
			Token end = TagEnd();
			int index = _Open.Count - 1;
			while (index >= 0 && !NamesMatch(_Open[index].Name, name.Value))
				index--;
			// A close tag that closes no open tag is left out.
			if (index < 0)
				return;
			while (_Open.Count - 1 > index)
				CloseOpenTag(null, null);
			HtmlElement element = _Open[index];
			element.CloseTagNameRange = name.Range;
			CloseOpenTag(start, end != null ? end : name);
		}
		void Directive() {
			Token start = Get();
			if (!At(NameToken))
				return;
			Token name = Get();
			AspDirective directive = CreateDirective(name.Value);
			directive.Name = name.Value;
			directive.NameRange = name.Range;
			Attributes(directive);
			Token end = TagEnd();
			directive.SetRange(Range(start, end != null ? end : LastTaken));
			Parent.AddNode(directive);
			SourceFile file = Context as SourceFile;
			HtmlAttribute language = directive.GetAttribute("Language");
			if (file != null && language != null && (directive is PageDirective || directive is ControlDirective
				|| String.Compare(name.Value, "Master", StringComparison.OrdinalIgnoreCase) == 0
				|| String.Compare(name.Value, "WebHandler", StringComparison.OrdinalIgnoreCase) == 0))
				file.AspPageLanguage = LanguageOf(language.Value);
		}
		#endregion

		#region Entry points
		void Start(ISourceReader reader) {
			_Tokens = Scan(reader.GetStream().ReadToEnd(), reader.StartLine, reader.StartColumn);
			_Index = 0;
			_Open.Clear();
			_OpenTagEnds.Clear();
			if (_SetTokensCategory) {
				_SavedTokens = new TokenCollection();
				foreach (Token token in _Tokens)
					_SavedTokens.Add(token);
			}
		}
		/// <summary>
		/// Parses the markup into the context's element (a new file node when there is none) and
		/// returns that element.
		/// </summary>
		public override LanguageElement Parse(ParserContext context, ISourceReader reader) {
			if (context == null || reader == null)
				return null;
			context.AutoSetValues();
			LanguageElement root = context.Context;
			if (root == null) {
				root = GetSourceFile(String.Empty);
				context.Context = root;
			}
			SetContext(root);
			Start(reader);
			BuildElements();
			if (root is SourceFile && _Tokens.Count > 0)
				root.SetRange(Range(_Tokens[0], _Tokens[_Tokens.Count - 1]));
			context.ContextAfterParse = root;
			return root;
		}
		/// <summary>
		/// Parses the markup into a new file node and returns it.
		/// </summary>
		public LanguageElement Parse(ISourceReader reader) {
			ParserContext context = new ParserContext();
			context.SourceReader = reader;
			return Parse(context, reader);
		}
		protected override bool ReadTokenQueue(TokenQueueBase queue) {
			// A tag's tokens, from its '<' to its '>', or the next token of anything else.
			if (_Tokens == null || la == null)
				return false;
			Token first = Get();
			queue.Enqueue(first);
			if (first.Type == TagOpenToken || first.Type == CloseTagOpenToken || first.Type == DirectiveOpenToken) {
				while (la != null) {
					Token token = Get();
					queue.Enqueue(token);
					if (token.Type == TagCloseToken || token.Type == EmptyTagCloseToken)
						break;
				}
			}
			return true;
		}
		protected override void HandleQueue(TokenQueueBase queue, NodeList result) {
			// The queue's tokens are built into elements: into result when given, else into the
			// context. The parser's own position and open tags are kept.
			if (queue == null || queue.Count == 0)
				return;
			List<Token> tokens = _Tokens;
			int index = _Index;
			LanguageElement context = Context;
			HtmlElement[] open = _Open.ToArray();
			Token[] openEnds = _OpenTagEnds.ToArray();
			_Tokens = new List<Token>();
			while (queue.Count > 0)
				_Tokens.Add(queue.Dequeue());
			_Index = 0;
			_Open.Clear();
			_OpenTagEnds.Clear();
			HtmlElement holder = result == null ? null : new HtmlElement();
			if (holder != null)
				SetContext(holder);
			BuildElements();
			if (holder != null)
				foreach (LanguageElement element in holder.Nodes)
					result.Add(element);
			_Tokens = tokens;
			_Index = index;
			_Open.AddRange(open);
			_OpenTagEnds.AddRange(openEnds);
			SetContext(context);
		}
		public override bool SupportsFileExtension(string extension) {
			if (extension == null)
				return false;
			string[] extensions = _IsXml ? new string[] { "xml", "xaml", "xsd", "xsl", "xslt", "config" }
				: new string[] { "htm", "html", "xhtml", "aspx", "ascx", "asmx", "ashx", "asax", "master", "skin" };
			return Array.IndexOf(extensions, extension.TrimStart('.').ToLowerInvariant()) >= 0;
		}
		#endregion

		/// <summary>
		/// "Html", or "Xml" for a parser made for XML.
		/// </summary>
		public override string Language {
			get { return _IsXml ? base.Language : "Html"; }
		}
		/// <summary>
		/// When set, a parse keeps the tokens it read, each with its category (SavedTokens).
		/// </summary>
		public bool SetTokensCategory {
			get { return _SetTokensCategory; }
			set { _SetTokensCategory = value; }
		}
		/// <summary>
		/// The tokens of the last parse (CategorizedToken) while SetTokensCategory is set.
		/// </summary>
		public TokenCollection SavedTokens {
			get { return _SavedTokens; }
		}
	}
}
