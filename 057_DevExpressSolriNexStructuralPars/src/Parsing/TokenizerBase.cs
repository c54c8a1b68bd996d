namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// Reads the tokens of a source reader one after another, as a window of the current and the
	/// next token; comments and string literals it meets are collected beside them. A language's
	/// tokenizer gives its tokens (CreateTokens), readies its lexer (Prepare) and reads the next
	/// token (GotoNext, or GetNextTokenFromLexer where a scanner extension may come first).
	/// </summary>
	public abstract class TokenizerBase : ITokenReader
	{
		ISourceReader _SourceReader;
		readonly ScannerExtension _Extension;
		LanguageTokensBase _Tokens;
		TextStringCollection _TextStrings;
		readonly CommentCollection _Comments = new CommentCollection();
		Token _CurrentToken;
		Token _NextToken;

		protected TokenizerBase(ISourceReader reader)
			: this(reader, null)
		{
		}
		protected TokenizerBase(ISourceReader reader, ScannerExtension extension)
		{
			_SourceReader = reader;
			_Extension = extension;
			CreateTokens();
			Prepare();
			MoveForward();
			MoveForward();
		}

		/// <summary>
		/// Sets the language's tokens (Tokens).
		/// </summary>
		protected abstract void CreateTokens();
		/// <summary>
		/// Readies the lexer over the source reader, before the first tokens are read.
		/// </summary>
		protected virtual void Prepare()
		{
		}
		/// <summary>
		/// The next token of the source; null at its end.
		/// </summary>
		protected virtual Token GotoNext()
		{
			return GotoNextWithScannerExtension();
		}
		/// <summary>
		/// The next token of the lexer; null at the end. A tokenizer that reads its tokens in
		/// GotoNext reads no lexer here.
		/// </summary>
		protected virtual Token GetNextTokenFromLexer()
		{
			return null;
		}
		/// <summary>
		/// The next token of the scanner extension where it reads the source here, else of the
		/// lexer.
		/// </summary>
		protected Token GotoNextWithScannerExtension()
		{
			Token token = _Extension == null ? null : _Extension.GetNextToken(this);
			return token != null ? token : GetNextTokenFromLexer();
		}
		/// <summary>
		/// The token that stands for the code block which starts after token, up to its end; the
		/// window moves past it.
		/// </summary>
		public abstract Token GetCodeBlock(Token token);
		/// <summary>
		/// Reads another source from its start; the language's tokenizer resets its lexer and
		/// reads the first tokens.
		/// </summary>
		public virtual void Reset(ISourceReader sourceReader)
		{
			_SourceReader = sourceReader;
			_Comments.Clear();
			_CurrentToken = null;
			_NextToken = null;
		}
		/// <summary>
		/// Moves the window one token on and returns the new current token.
		/// </summary>
		public Token MoveForward()
		{
			_CurrentToken = _NextToken;
			_NextToken = GotoNext();
			return _CurrentToken;
		}

		public ISourceReader SourceReader
		{
			get { return _SourceReader; }
		}
		public LanguageTokensBase Tokens
		{
			get { return _Tokens; }
			protected set { _Tokens = value; }
		}
		/// <summary>
		/// The collection that the string literals read go into; none are kept without one.
		/// </summary>
		public TextStringCollection TextStrings
		{
			get { return _TextStrings; }
			set { _TextStrings = value; }
		}
		/// <summary>
		/// The comments read so far.
		/// </summary>
		public CommentCollection Comments
		{
			get { return _Comments; }
		}
		public Token CurrentToken
		{
			get { return _CurrentToken; }
			protected set { _CurrentToken = value; }
		}
		public Token NextToken
		{
			get { return _NextToken; }
			protected set { _NextToken = value; }
		}
		public bool Eof
		{
			get { return _CurrentToken == null; }
		}
	}
}
