using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using DevExpress.SolriNex.StructuralParser;

namespace RallaTo
{
	/// <summary>
	/// The C# 3.0 parser: reads C# source with the lexer (CSharpTokenReader over CSharp20.Yylex)
	/// and builds the element tree by recursive descent, one method a grammar rule, with the
	/// ranges of the source: namespaces and usings, types and their members, statements and
	/// expressions (generics, lambdas, anonymous methods, initializers, anonymous types and
	/// queries included), with regions and comments. A parse goes into the context's element: a
	/// file or namespace reads namespace members, a type reads type members, an enumeration its
	/// elements, anything else statements. As an expression parser (ShouldWorkAsExpressionParser)
	/// it reads one expression or type reference.
	/// </summary>
	public partial class CSharp30Parser : ParserBase
	{
		CSharpTokenReader _Reader;
		int _Index;
		CommentCollection _Comments;
		/// <summary>
		/// The token taken last.
		/// </summary>
		Token t;
		readonly Stack<LanguageElement> _Contexts = new Stack<LanguageElement>();
		bool _ShouldWorkAsExpressionParser;
		int _ErrorCount;

		public CSharp30Parser()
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
			StartParse(new CSharpTokenReader(reader), root);
			SourceFile file = root as SourceFile;
			if (file != null)
				RegionContext = file.RegionRootNode;
			ParseContextContent(root);
			LastParsingHasEOF = la.Type == TokenType.EOF;
			if (file != null)
				file.SetRange(new SourceRange(reader.StartLine, reader.StartColumn, _Reader[_Reader.Count].EndLine, _Reader[_Reader.Count].EndColumn));
			_Comments = context.Comments;
			ApplyTrivia(root, context.AllowCommentsInParseTree);
			_Comments = null;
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
			StartParse(new CSharpTokenReader(reader), null);
			if (la.Type == TokenType.EOF)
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
			StartParse(new CSharpTokenReader(reader), null);
			if (!IsTypeStart(la))
				return null;
			return Type();
		}
		/// <summary>
		/// Reads one expression from the tokens of the queue, taking them off.
		/// </summary>
		public override Expression ParseExpression(TokenQueueBase queue)
		{
			if (queue == null || queue.Count == 0)
				return null;
			List<Token> tokens = new List<Token>();
			while (queue.Count > 0)
			{
				Token token = queue.Dequeue();
				if (!CSharpTokenReader.IsTrivia(token.Type))
					tokens.Add(token);
			}
			StartParse(new CSharpTokenReader(tokens), null);
			if (la.Type == TokenType.EOF)
				return null;
			return Expression();
		}
		/// <summary>
		/// True when the parser reads expressions and type references rather than files.
		/// </summary>
		public bool ShouldWorkAsExpressionParser
		{
			get { return _ShouldWorkAsExpressionParser; }
			set { _ShouldWorkAsExpressionParser = value; }
		}
		void StartParse(CSharpTokenReader reader, LanguageElement context)
		{
			_Reader = reader;
			_Index = 0;
			t = null;
			_ErrorCount = 0;
			_Contexts.Clear();
			SetContext(context);
		}
		/// <summary>
		/// Reads what the context element holds: namespace members into a file or namespace, type
		/// members into a type, elements into an enumeration, statements into anything else.
		/// </summary>
		void ParseContextContent(LanguageElement root)
		{
			if (root is SourceFile || root is Namespace)
				NamespaceMembers();
			else if (root is Enumeration)
				EnumMembers((Enumeration)root);
			else if (root is TypeDeclaration)
				TypeMembers((TypeDeclaration)root);
			else
			{
				while (la.Type != TokenType.EOF)
				{
					int start = _Index;
					Statement();
					SkipIfStuck(start);
				}
			}
		}
		#endregion

		#region ParserBase
		protected override bool ReadTokenQueue(TokenQueueBase queue)
		{
			// A statement's tokens: up to a semicolon, or up to the brace that opens or closes a
			// block, outside parentheses and brackets.
			if (_Reader == null || la.Type == TokenType.EOF)
				return false;
			int depth = 0;
			while (la.Type != TokenType.EOF)
			{
				int type = la.Type;
				queue.Enqueue(la);
				Get();
				if (type == TokenType.OpenParen || type == TokenType.OpenBracket)
					depth++;
				else if (type == TokenType.CloseParen || type == TokenType.CloseBracket)
					depth--;
				else if (depth <= 0 && (type == TokenType.SemiColon || type == TokenType.OpenCurly || type == TokenType.CloseCurly))
					break;
			}
			return true;
		}
		protected override void HandleQueue(TokenQueueBase queue, NodeList result)
		{
			// The queue's tokens are read as statements: into result when given, else into the
			// context. The parser's own position is kept.
			if (queue == null || queue.Count == 0)
				return;
			List<Token> tokens = new List<Token>();
			foreach (Token token in queue)
				if (!CSharpTokenReader.IsTrivia(token.Type))
					tokens.Add(token);
			queue.Clear();
			CSharpTokenReader reader = _Reader;
			int index = _Index;
			Token last = t;
			LanguageElement context = Context;
			Block holder = result == null ? null : new Block();
			_Reader = new CSharpTokenReader(tokens);
			_Index = 0;
			if (holder != null)
				SetContext(holder);
			if (context is TypeDeclaration && holder == null)
				TypeMembers((TypeDeclaration)context);
			else
				while (la.Type != TokenType.EOF)
				{
					int start = _Index;
					Statement();
					SkipIfStuck(start);
				}
			if (holder != null)
				foreach (LanguageElement element in holder.Nodes)
					result.Add(element);
			_Reader = reader;
			_Index = index;
			t = last;
			SetContext(context);
		}
		public override ExpressionParserBase CreateExpressionParser()
		{
			return new CSharp30ExpressionParser(this);
		}
		public override ElementParserBase CreateElementParser()
		{
			return new CSharpElementParser(this);
		}
		public override ElementFactoryBase CreateElementFactory()
		{
			return new CSharpElementFactory();
		}
		public override bool SupportsFileExtension(string extension)
		{
			return extension != null && String.Compare(extension.TrimStart('.'), "cs", StringComparison.OrdinalIgnoreCase) == 0;
		}
		public override SourceFile GetSourceFile(string fileName)
		{
			return new RallaTo.CSharp.SourceFile(fileName);
		}
		/// <summary>
		/// The framework name of a C# type keyword ("int" gives "System.Int32"); other names as
		/// they are.
		/// </summary>
		public override string GetFullTypeName(string simpleName)
		{
			if (simpleName == null)
				return null;
			for (int i = 0; i < _TypeNames.Length; i += 2)
				if (_TypeNames[i] == simpleName)
					return _TypeNames[i + 1];
			return simpleName;
		}
		/// <summary>
		/// The C# keyword of a framework type ("System.Int32" gives "int"); other names as they
		/// are.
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
			"bool", "System.Boolean", "byte", "System.Byte", "sbyte", "System.SByte", "char", "System.Char",
			"decimal", "System.Decimal", "double", "System.Double", "float", "System.Single",
			"int", "System.Int32", "uint", "System.UInt32", "long", "System.Int64", "ulong", "System.UInt64",
			"short", "System.Int16", "ushort", "System.UInt16", "object", "System.Object",
			"string", "System.String", "void", "System.Void" };
		#endregion

		#region Element parts
		/// <summary>
		/// Reads with rule from the tokens waiting in queue and takes off those it read, leaving
		/// the parser where it was.
		/// </summary>
		T ReadFromQueue<T>(TokenQueueBase queue, Func<T> rule)
		{
			List<Token> tokens = new List<Token>();
			foreach (Token token in queue)
				if (!CSharpTokenReader.IsTrivia(token.Type))
					tokens.Add(token);
			CSharpTokenReader reader = _Reader;
			int index = _Index;
			Token last = t;
			_Reader = new CSharpTokenReader(tokens);
			_Index = 0;
			T result = rule();
			int taken = _Index;
			_Reader = reader;
			_Index = index;
			t = last;
			while (taken > 0 && queue.Count > 0)
				if (!CSharpTokenReader.IsTrivia(queue.Dequeue().Type))
					taken--;
			return result;
		}
		/// <summary>
		/// The modifiers at the start of queue, given to element.
		/// </summary>
		internal void ReadModifiers(TokenQueueBase queue, AccessSpecifiedElement element)
		{
			ApplyModifiers(element, ReadFromQueue(queue, Modifiers));
		}
		/// <summary>
		/// The types listed at the start of queue, up to the first that is none.
		/// </summary>
		internal StringCollection ReadTypeNames(TokenQueueBase queue)
		{
			return ReadFromQueue(queue, delegate
			{
				StringCollection result = new StringCollection();
				do
				{
					TypeReferenceExpression type = Type();
					if (type == null)
						break;
					result.Add(type.ToString());
				}
				while (Accept(TokenType.Comma));
				return result;
			});
		}
		internal GenericModifier ReadTypeParameterList(TokenQueueBase queue)
		{
			if (queue.CurrentToken == null || queue.CurrentToken.Type != TokenType.LessThan)
				return null;
			return ReadFromQueue(queue, TypeParameterList);
		}
		/// <summary>
		/// The arguments at the start of queue, up to the closing parenthesis (not taken).
		/// </summary>
		internal ExpressionCollection ReadArguments(TokenQueueBase queue)
		{
			return ReadFromQueue(queue, delegate { return ArgumentList(TokenType.CloseParen); });
		}
		#endregion

		#region Comments and regions
		/// <summary>
		/// Adds what the lexer set aside: #region and #endregion make the file's region tree; a
		/// comment goes to the element it stands before (or the one it stands in), a run of "///"
		/// lines is one doc comment of the declaration after it.
		/// </summary>
		void ApplyTrivia(LanguageElement root, bool allowCommentsInTree)
		{
			XmlDocComment docComment = null;
			Token lastDocLine = null;
			foreach (Token token in _Reader.Trivia)
			{
				if (token.Type == TokenType.XmlDocComment && docComment != null && lastDocLine != null && token.Line == lastDocLine.EndLine + 1)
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
					case TokenType.RegionDirective:
						if (RegionContext != null)
						{
							RallaTo.CSharp.RegionDirective region = new RallaTo.CSharp.RegionDirective();
							region.SetRange(token.Range);
							region.Parse(NewDirectiveData(token));
						}
						break;
					case TokenType.EndRegionDirective:
						if (RegionContext != null)
						{
							EndRegionDirective endRegion = new EndRegionDirective();
							endRegion.SetRange(token.Range);
							endRegion.Parse(NewDirectiveData(token));
						}
						break;
					case TokenType.XmlDocComment:
					case TokenType.XmlMultiLineDocComment:
						docComment = new XmlDocComment();
						docComment.SetCommentType(token.Type == TokenType.XmlDocComment ? CommentType.MultipleSlashes : CommentType.MultiLine);
						docComment.SetTextStartOffset(3);
						InitComment(docComment, token);
						lastDocLine = token.Type == TokenType.XmlDocComment ? token : null;
						break;
					case TokenType.SingleLineComment:
					case TokenType.MultiLineComment:
						Comment comment = new Comment();
						comment.SetCommentType(token.Type == TokenType.SingleLineComment ? CommentType.SingleLine : CommentType.MultiLine);
						comment.SetTextStartOffset(2);
						InitComment(comment, token);
						AttachComment(root, comment, allowCommentsInTree);
						break;
				}
			}
			if (docComment != null)
				AttachComment(root, docComment, allowCommentsInTree);
		}
		ParseData NewDirectiveData(Token token)
		{
			TokenQueueBase queue = new TokenQueueBase();
			queue.Enqueue(token);
			return new ParseData(this, queue, _Reader);
		}
		void InitComment(Comment comment, Token token)
		{
			if (_Comments != null)
				_Comments.Add(comment);
			comment.Name = token.Value;
			comment.SetRange(token.Range);
			comment.StartPos = token.StartPosition;
			comment.EndPos = token.EndPosition;
			if (token.Type == TokenType.MultiLineComment || token.Type == TokenType.XmlMultiLineDocComment)
				comment.SetUnfinished(!token.Value.EndsWith("*/") || token.Value.Length < 4);
		}
		/// <summary>
		/// Gives the comment to the element it follows on the same line, else to the first element
		/// after it, among the nodes of the innermost element holding it; to that element when
		/// none follows. A doc comment goes to the declaration after it.
		/// </summary>
		static void AttachComment(LanguageElement root, Comment comment, bool allowCommentsInTree)
		{
			LanguageElement container = root;
			int nextIndex = -1;
			LanguageElement previous = null;
			while (container != null)
			{
				LanguageElement inner = null;
				nextIndex = -1;
				previous = null;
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
					if (child.Range.Start >= comment.Range.End)
					{
						nextIndex = i;
						break;
					}
					previous = child;
				}
				if (inner == null)
					break;
				container = inner;
			}
			if (container == null)
				return;
			LanguageElement next = nextIndex < 0 ? null : container.Nodes[nextIndex] as LanguageElement;
			LanguageElement target = next != null ? next : container;
			XmlDocComment docComment = comment as XmlDocComment;
			if (docComment == null && previous != null && previous.Range.End.Line == comment.Range.Start.Line)
				target = previous;
			if (docComment != null && next is CodeElement)
				((CodeElement)next).SetDocComment(docComment);
			else if (target is CodeElement)
				((CodeElement)target).AddCommentNode(comment);
			else
				comment.SetTarget(target);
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
		/// True when the next token is the identifier word (a contextual keyword such as "get").
		/// </summary>
		bool IsWord(Token token, string word)
		{
			return token.Type == TokenType.Identifier && token.Value == word;
		}
		/// <summary>
		/// Takes a token when a rule read none at start, so that a loop over a rule always moves
		/// on past what it cannot read.
		/// </summary>
		void SkipIfStuck(int start)
		{
			if (_Index == start && la.Type != TokenType.EOF)
			{
				_ErrorCount++;
				Get();
			}
		}
		/// <summary>
		/// After an error: skips to the end of the statement (its semicolon is taken) or to the
		/// brace that ends the block.
		/// </summary>
		void SkipToStatementEnd()
		{
			int depth = 0;
			while (la.Type != TokenType.EOF)
			{
				if (depth == 0 && la.Type == TokenType.CloseCurly)
					return;
				if (depth == 0 && la.Type == TokenType.SemiColon)
				{
					Get();
					return;
				}
				if (la.Type == TokenType.OpenCurly)
					depth++;
				else if (la.Type == TokenType.CloseCurly)
					depth--;
				Get();
			}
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
			// A statement's name is its keyword, the token just read (a block has none).
			if (element is Statement && !(element is Block))
				element.NameRange = t.Range;
			AddNode(element);
			EnterContext(element);
		}
		/// <summary>
		/// Makes element the context without adding it anywhere (a lambda or anonymous method
		/// that holds statements).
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
		#endregion
	}
}
