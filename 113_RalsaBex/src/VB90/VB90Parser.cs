using System;
using System.Collections.Generic;
using System.Text;
using DevExpress.SolriNex.StructuralParser;

namespace RalsaBex.VB90
{
	/// <summary>
	/// The Visual Basic parser (Visual Basic 7.1, 8.0 and 9.0, as VsVersion says): reads source
	/// with the scanner (VB90Scanner, tokens of the kinds Tokens names) and builds the element
	/// tree by recursive descent, one method a grammar rule, with the ranges of the source:
	/// Option and Imports statements, namespaces, types and their members, statements and
	/// expressions (generics, lambdas, object initializers, anonymous types and queries
	/// included), with regions and comments. A parse goes into the context's element: a file or
	/// namespace reads namespace members, a type reads type members, an enumeration its elements,
	/// anything else statements.
	/// </summary>
	public partial class VB90Parser : ParserBase
	{
		VB90Scanner _Reader;
		int _Index;
		/// <summary>
		/// The token taken last.
		/// </summary>
		Token t;
		readonly Stack<LanguageElement> _Contexts = new Stack<LanguageElement>();
		/// <summary>
		/// The version of Visual Basic read (71, 80 or 90).
		/// </summary>
		int _LanguageVersion = 90;
		int _ErrorCount;

		public VB90Parser()
		{
		}

		#region Entry points
		/// <summary>
		/// Parses the reader's text into the context's element and returns that element.
		/// </summary>
		public override LanguageElement Parse(ParserContext context, ISourceReader reader)
		{
			if (context == null || reader == null)
				return null;
			context.AutoSetValues();
			LanguageElement root = context.Context;
			if (root == null)
			{
				root = GetSourceFile(String.Empty);
				context.Context = root;
			}
			StartParse(new VB90Scanner(reader, _LanguageVersion), root);
			SourceFile file = root as SourceFile;
			if (file != null)
				RegionContext = file.RegionRootNode;
			ParseContextContent(root);
			if (file != null)
				file.SetRange(new SourceRange(reader.StartLine, reader.StartColumn, _Reader[_Reader.Count].EndLine, _Reader[_Reader.Count].EndColumn));
			ApplyTrivia(root, context.AllowCommentsInParseTree);
			context.ContextAfterParse = Context;
			return root;
		}
		/// <summary>
		/// Reads one expression from the reader; null when it holds none.
		/// </summary>
		public Expression ParseExpression(ISourceReader reader)
		{
			if (reader == null)
				return null;
			StartParse(new VB90Scanner(reader, _LanguageVersion), null);
			SkipLineEnds();
			if (la.Type == Tokens.EOF)
				return null;
			return Expression();
		}
		/// <summary>
		/// Reads one type reference from the reader; null when it holds none.
		/// </summary>
		public TypeReferenceExpression ParseTypeReferenceExpression(ISourceReader reader)
		{
			if (reader == null)
				return null;
			StartParse(new VB90Scanner(reader, _LanguageVersion), null);
			SkipLineEnds();
			if (!IsTypeStart(la))
				return null;
			return TypeName();
		}
		void StartParse(VB90Scanner reader, LanguageElement context)
		{
			_Reader = reader;
			_Index = 0;
			t = null;
			_ErrorCount = 0;
			_PendingNexts = 0;
			_Contexts.Clear();
			SetContext(context);
		}
		static List<Token> CodeTokens(TokenQueueBase queue)
		{
			List<Token> tokens = new List<Token>();
			while (queue.Count > 0)
			{
				Token token = queue.Dequeue();
				if (!VB90Scanner.IsTrivia(token.Type))
					tokens.Add(token);
			}
			return tokens;
		}
		/// <summary>
		/// Reads what the context element holds: namespace members into a file or namespace, type
		/// members into a type, elements into an enumeration, statements into anything else.
		/// </summary>
		void ParseContextContent(LanguageElement root)
		{
			if (root is SourceFile)
				FileMembers();
			else if (root is Namespace)
				NamespaceMembers();
			else if (root is Enumeration)
				EnumMembers((Enumeration)root);
			else if (root is TypeDeclaration)
				TypeMembers((TypeDeclaration)root);
			else
				Statements();
		}
		#endregion

		#region ParserBase
		protected override bool ReadTokenQueue(TokenQueueBase queue)
		{
			// A statement's tokens: up to the end of its line or a colon that ends it, outside
			// parentheses and braces.
			if (_Reader == null || la.Type == Tokens.EOF)
				return false;
			SkipLineEnds();
			int depth = 0;
			while (la.Type != Tokens.EOF)
			{
				int type = la.Type;
				if (depth <= 0 && (type == Tokens.LineTerminator || type == Tokens.Colon))
				{
					Get();
					break;
				}
				queue.Enqueue(la);
				Get();
				if (type == Tokens.ParenOpen || type == Tokens.CurlyBraceOpen)
					depth++;
				else if (type == Tokens.ParenClose || type == Tokens.CurlyBraceClose)
					depth--;
			}
			return true;
		}
		protected override void HandleQueue(TokenQueueBase queue, NodeList result)
		{
			// The queue's tokens are read as statements (members in a type): into result when
			// given, else into the context. The parser's own position is kept.
			if (queue == null || queue.Count == 0)
				return;
			List<Token> tokens = CodeTokens(queue);
			VB90Scanner reader = _Reader;
			int index = _Index;
			Token last = t;
			LanguageElement context = Context;
			Statement holder = result == null ? null : new Statement();
			_Reader = new VB90Scanner(tokens);
			_Index = 0;
			if (holder != null)
				SetContext(holder);
			if (context is TypeDeclaration && holder == null)
				TypeMembers((TypeDeclaration)context);
			else
				Statements();
			if (holder != null)
				foreach (LanguageElement element in holder.Nodes)
					result.Add(element);
			_Reader = reader;
			_Index = index;
			t = last;
			SetContext(context);
		}
		public override bool SupportsFileExtension(string extension)
		{
			return extension != null && String.Compare(extension.TrimStart('.'), "vb", StringComparison.OrdinalIgnoreCase) == 0;
		}
		/// <summary>
		/// The framework name of a Visual Basic type keyword ("Integer" gives "System.Int32");
		/// other names as they are.
		/// </summary>
		internal static string FullTypeName(string simpleName)
		{
			if (simpleName == null)
				return null;
			for (int i = 0; i < _TypeNames.Length; i += 2)
				if (String.Compare(_TypeNames[i], simpleName, StringComparison.OrdinalIgnoreCase) == 0)
					return _TypeNames[i + 1];
			return simpleName;
		}
		/// <summary>
		/// The Visual Basic keyword of a framework type ("System.Int32" gives "Integer"); other
		/// names as they are.
		/// </summary>
		public static string GetSimpleTypeName(string fullName)
		{
			if (fullName == null)
				return null;
			for (int i = 1; i < _TypeNames.Length; i += 2)
				if (_TypeNames[i] == fullName)
					return _TypeNames[i - 1];
			return fullName;
		}
		static readonly string[] _TypeNames = new string[] {
			"Boolean", "System.Boolean", "Byte", "System.Byte", "SByte", "System.SByte", "Char", "System.Char",
			"Date", "System.DateTime", "Decimal", "System.Decimal", "Double", "System.Double", "Single", "System.Single",
			"Integer", "System.Int32", "UInteger", "System.UInt32", "Long", "System.Int64", "ULong", "System.UInt64",
			"Short", "System.Int16", "UShort", "System.UInt16", "Object", "System.Object", "String", "System.String" };
		#endregion

		#region Comments and regions
		/// <summary>
		/// Adds what the scanner set aside: #Region and #End Region make the file's region tree; a
		/// comment goes to the element it stands before (or the one it stands in), a run of "'''"
		/// lines is one doc comment of the declaration after it.
		/// </summary>
		void ApplyTrivia(LanguageElement root, bool allowCommentsInTree)
		{
			XmlDocComment docComment = null;
			Token lastDocLine = null;
			foreach (Token token in _Reader.Trivia)
			{
				if (token.Type == Tokens.SingleLineXmlComment && docComment != null && lastDocLine != null && token.Line == lastDocLine.EndLine + 1)
				{
					docComment.Name = docComment.Name + "\r\n" + new string(' ', token.Column - 1) + token.Value;
					docComment.SetRange(new SourceRange(docComment.Range.Start, token.Range.End));
					docComment.EndPos = token.EndPosition;
					lastDocLine = token;
					continue;
				}
				if (docComment != null)
					AttachComment(root, docComment, allowCommentsInTree);
				docComment = null;
				switch (token.Type)
				{
					case Tokens.Region:
						if (RegionContext != null)
						{
							RegionDirective region = new RegionDirective(RegionName(token.Value));
							region.SetRange(token.Range);
							region.SetStartTokenLength(RegionKeywordLength(token.Value));
							RegionContext.AddNode(region);
							RegionContext = region;
						}
						break;
					case Tokens.EndRegion:
						if (RegionContext != null && RegionContext.Parent is RegionDirective)
						{
							RegionContext.SetEndTokenLength(token);
							RegionContext.SetEnd(token.Range);
							GotoParentRegion();
						}
						break;
					case Tokens.SingleLineXmlComment:
						docComment = new XmlDocComment();
						docComment.SetCommentType(CommentType.SingleLine);
						docComment.SetTextStartOffset(3);
						InitComment(docComment, token);
						lastDocLine = token;
						break;
					case Tokens.SingleLineComment:
						Comment comment = new Comment();
						comment.SetCommentType(CommentType.SingleLine);
						comment.SetTextStartOffset(token.Value.StartsWith("'") || token.Value.StartsWith("\u2018") || token.Value.StartsWith("\u2019") ? 1 : 3);
						InitComment(comment, token);
						AttachComment(root, comment, allowCommentsInTree);
						break;
				}
			}
			if (docComment != null)
				AttachComment(root, docComment, allowCommentsInTree);
		}
		/// <summary>
		/// The name of a region: the text of its string, or what follows #Region.
		/// </summary>
		static string RegionName(string directive)
		{
			int open = directive.IndexOf('"');
			int close = directive.LastIndexOf('"');
			if (open >= 0 && close > open)
				return directive.Substring(open + 1, close - open - 1).Replace("\"\"", "\"");
			int space = directive.IndexOf(' ');
			return space < 0 ? String.Empty : directive.Substring(space + 1).Trim();
		}
		/// <summary>
		/// The length of "#Region " before the region's name.
		/// </summary>
		static int RegionKeywordLength(string directive)
		{
			int open = directive.IndexOf('"');
			if (open >= 0)
				return open;
			int space = directive.IndexOf(' ');
			return space < 0 ? directive.Length : space + 1;
		}
		static void InitComment(Comment comment, Token token)
		{
			comment.Name = token.Value;
			comment.SetRange(token.Range);
			comment.StartPos = token.StartPosition;
			comment.EndPos = token.EndPosition;
		}
		/// <summary>
		/// Gives the comment to the first element after it among the nodes of the innermost
		/// element holding it, or to that element when none follows.
		/// </summary>
		static void AttachComment(LanguageElement root, Comment comment, bool allowCommentsInTree)
		{
			LanguageElement container = root;
			int nextIndex = -1;
			while (container != null)
			{
				LanguageElement inner = null;
				nextIndex = -1;
				for (int i = 0; i < container.NodeCount; i++)
				{
					LanguageElement child = container.Nodes[i] as LanguageElement;
					if (child == null || child is Comment || child.Range.IsEmpty)
						continue;
					if (child.Range.Contains(comment.Range))
					{
						inner = child;
						break;
					}
					if (nextIndex < 0 && child.Range.Start >= comment.Range.End)
						nextIndex = i;
				}
				if (inner == null)
					break;
				container = inner;
			}
			if (container == null)
				return;
			LanguageElement next = nextIndex < 0 ? null : container.Nodes[nextIndex] as LanguageElement;
			XmlDocComment docComment = comment as XmlDocComment;
			if (docComment != null && next is CodeElement)
				((CodeElement)next).SetDocComment(docComment);
			else if ((next != null ? next : container) is CodeElement)
				((CodeElement)(next != null ? next : container)).AddCommentNode(comment);
			else
				comment.SetTarget(container);
			if (allowCommentsInTree)
				container.InsertNode(nextIndex < 0 ? container.NodeCount : nextIndex, comment);
		}
		#endregion

		#region Tokens
		/// <summary>
		/// The token to read next (of type EOF past the end).
		/// </summary>
		Token la
		{
			get { return _Reader[_Index]; }
		}
		Token Peek(int ahead)
		{
			return _Reader[_Index + ahead];
		}
		void Get()
		{
			if (_Index < _Reader.Count)
			{
				t = _Reader[_Index];
				_Index++;
			}
		}
		/// <summary>
		/// Takes the next token when it is of the given type; else it is an error and nothing is
		/// taken.
		/// </summary>
		bool Expect(int type)
		{
			if (la.Type == type)
			{
				Get();
				return true;
			}
			_ErrorCount++;
			return false;
		}
		bool Accept(int type)
		{
			if (la.Type != type)
				return false;
			Get();
			return true;
		}
		/// <summary>
		/// True for a token that names something: an identifier, or a word that is a keyword
		/// only where the grammar calls for it.
		/// </summary>
		static bool IsIdentifier(Token token)
		{
			return token.Type == Tokens.Identifier || VB90Scanner.IsContextualKeyword(token.Type);
		}
		/// <summary>
		/// Takes a name (an identifier, or after a dot any word); else it is an error.
		/// </summary>
		bool ExpectIdentifier()
		{
			if (IsIdentifier(la))
			{
				Get();
				return true;
			}
			_ErrorCount++;
			return false;
		}
		/// <summary>
		/// True at the end of a statement: its line's end, a colon or the end of the input.
		/// </summary>
		bool AtStatementEnd
		{
			get { return la.Type == Tokens.LineTerminator || la.Type == Tokens.Colon || la.Type == Tokens.EOF; }
		}
		/// <summary>
		/// Ends a statement: what is left of it is passed over (an error); its line end or colon
		/// stays for the statements that follow to pass over, so the token taken last is the
		/// statement's last one.
		/// </summary>
		void EndStatement()
		{
			if (!AtStatementEnd)
			{
				_ErrorCount++;
				SkipToLineEnd();
			}
		}
		/// <summary>
		/// Passes over the rest of the line, leaving its end to be read.
		/// </summary>
		void SkipToLineEnd()
		{
			while (la.Type != Tokens.LineTerminator && la.Type != Tokens.EOF)
				Get();
		}
		/// <summary>
		/// Passes over line ends and colons between statements; they do not become the token
		/// taken last, so a statement's or a block's range ends with its last word.
		/// </summary>
		void SkipLineEnds()
		{
			while (la.Type == Tokens.LineTerminator || la.Type == Tokens.Colon)
				_Index++;
		}
		/// <summary>
		/// Takes a token when a rule read none at start, so that a loop over a rule always moves
		/// on past what it cannot read.
		/// </summary>
		void SkipIfStuck(int start)
		{
			if (_Index == start && la.Type != Tokens.EOF)
			{
				_ErrorCount++;
				Get();
			}
		}
		/// <summary>
		/// True when "End" and the given keyword stand next ("End Sub").
		/// </summary>
		bool IsEnd(int keyword)
		{
			return la.Type == Tokens.EndToken && Peek(1).Type == keyword;
		}
		/// <summary>
		/// Reads "End keyword" when it stands next and gives its range; an empty range when it is
		/// missing (an error).
		/// </summary>
		SourceRange EndBlock(int keyword)
		{
			if (!IsEnd(keyword))
			{
				_ErrorCount++;
				return SourceRange.Empty;
			}
			Get();
			Token start = t;
			Get();
			SourceRange result = GetRange(start, t);
			EndStatement();
			return result;
		}
		/// <summary>
		/// The source text of the tokens from start to end, as it stands on one line.
		/// </summary>
		string SourceText(Token start, Token end)
		{
			StringBuilder text = new StringBuilder();
			int index = IndexOf(start);
			if (index < 0)
				return start.Value;
			Token previous = null;
			for (int i = index; i < _Reader.Count; i++)
			{
				Token token = _Reader[i];
				if (previous != null && token.StartPosition > previous.EndPosition)
					text.Append(' ');
				text.Append(token.Value);
				previous = token;
				if (token == end)
					break;
			}
			return text.ToString();
		}
		int IndexOf(Token token)
		{
			for (int i = Math.Min(_Index, _Reader.Count - 1); i >= 0; i--)
				if (_Reader[i] == token)
					return i;
			return -1;
		}
		/// <summary>
		/// The number of syntax errors of the last parse.
		/// </summary>
		public int ErrorCount
		{
			get { return _ErrorCount; }
		}
		#endregion

		#region Ranges
		static SourceRange GetRange(Token start, Token end)
		{
			if (start == null)
				return end == null ? SourceRange.Empty : end.Range;
			if (end == null)
				return start.Range;
			return new SourceRange(start.Range.Start, end.Range.End);
		}
		static SourceRange GetRange(LanguageElement start, Token end)
		{
			if (start == null)
				return end == null ? SourceRange.Empty : end.Range;
			if (end == null)
				return start.Range;
			return new SourceRange(start.Range.Start, end.Range.End);
		}
		static SourceRange GetRange(Token start, LanguageElement end)
		{
			if (end == null)
				return start == null ? SourceRange.Empty : start.Range;
			if (start == null)
				return end.Range;
			return new SourceRange(start.Range.Start, end.Range.End);
		}
		static SourceRange GetRange(LanguageElement start, LanguageElement end)
		{
			if (start == null)
				return end == null ? SourceRange.Empty : end.Range;
			if (end == null)
				return start.Range;
			return new SourceRange(start.Range.Start, end.Range.End);
		}
		#endregion

		#region Context
		void AddNode(LanguageElement element)
		{
			if (element != null && Context != null)
				Context.AddNode(element);
		}
		/// <summary>
		/// Adds element to the context and makes it the context.
		/// </summary>
		void OpenContext(LanguageElement element)
		{
			AddNode(element);
			EnterContext(element);
		}
		/// <summary>
		/// Makes element the context without adding it anywhere.
		/// </summary>
		void EnterContext(LanguageElement element)
		{
			_Contexts.Push(Context);
			SetContext(element);
		}
		void CloseContext()
		{
			SetContext(_Contexts.Count > 0 ? _Contexts.Pop() : null);
		}
		/// <summary>
		/// Sets the block of a statement or declaration that Visual Basic closes with an End
		/// statement (or Next, Loop, Wend): the header is its start, the closing statement its
		/// end.
		/// </summary>
		static void SetBlock(DelimiterCapableBlock element, SourceRange header, SourceRange end)
		{
			element.SetBlockStart(header);
			if (!end.IsEmpty)
				element.SetBlockEnd(end);
			element.SetBlockType(DelimiterBlockType.StartWithEnd);
		}
		#endregion
	}
}
