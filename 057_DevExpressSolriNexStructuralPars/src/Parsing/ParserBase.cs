using System;
using System.IO;
using System.Text;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// The base of a language's parser. It keeps the context, the element that the statements
	/// being parsed go into; the language's parser reads tokens into statements and elements.
	/// </summary>
	public abstract class ParserBase
	{
		LanguageElement _Context;
		RegionDirective _RegionContext;
		CompilerDirective _CompilerDirectiveContext;
		TextStringCollection _TextStrings;
		ExpressionParserBase _ExpressionParser;
		ElementParserBase _ElementParser;
		ElementFactoryBase _ElementFactory;
		TokenQueueBase _StatementQueue;
		TokenizerBase _Tokenizer;
		bool _UsePostponedParse;
		bool _LastParsingHasEOF = true;
		[ThreadStatic]
		static ParserBase _Active;

		/// <summary>
		/// Parses what the reader holds into elements under the context's element, and returns
		/// the root of what was parsed.
		/// </summary>
		public abstract LanguageElement Parse(ParserContext context, ISourceReader reader);
		/// <summary>
		/// Parses what the reader holds into the context element, the regions, strings and
		/// directives read going to the given roots.
		/// </summary>
		public LanguageElement Parse(LanguageElement context, RegionDirective regionContext, TextStringCollection textStrings, CompilerDirective compilerDirectiveContext, ISourceReader reader)
		{
			ParserContext parserContext = new ParserContext();
			parserContext.Context = context;
			parserContext.RegionContext = regionContext;
			parserContext.TextStrings = textStrings;
			parserContext.CompilerDirectiveContext = compilerDirectiveContext;
			parserContext.SourceReader = reader;
			return Parse(parserContext, reader);
		}
		/// <summary>
		/// Reads the tokens of queue into elements: into result, or into the context when result
		/// is null.
		/// </summary>
		protected internal abstract void HandleQueue(TokenQueueBase queue, NodeList result);
		/// <summary>
		/// Adds the tokens of the next statement to queue; false at the end of the input.
		/// </summary>
		protected internal abstract bool ReadTokenQueue(TokenQueueBase queue);
		/// <summary>
		/// True for the extensions of the files this parser reads, such as ".cs".
		/// </summary>
		public abstract bool SupportsFileExtension(string extension);

		/// <summary>
		/// Reads one expression from the tokens of queue, taking them off: their text, where the
		/// source has it, goes to the expression parser. Null when the language has none.
		/// </summary>
		public virtual Expression ParseExpression(TokenQueueBase queue)
		{
			ExpressionParserBase expressionParser = ExpressionParser;
			if (queue == null || queue.Count == 0 || expressionParser == null)
				return null;
			Token first = queue.CurrentToken;
			StringBuilder text = new StringBuilder();
			int line = first.Line;
			int column = first.Column;
			while (queue.Count > 0)
			{
				Token token = queue.Dequeue();
				for (; line < token.Line; line++)
				{
					text.Append("\r\n");
					column = 1;
				}
				if (token.Column > column)
					text.Append(' ', token.Column - column);
				text.Append(token.Value);
				line = token.EndLine;
				column = token.EndColumn;
			}
			return expressionParser.Parse(new SourceStringReader(text.ToString(), first.Line, first.Column));
		}
		/// <summary>
		/// The full name of a type the language names by a keyword ("System.Int32" for C#'s
		/// "int"); other names as they are.
		/// </summary>
		public virtual string GetFullTypeName(string simpleName)
		{
			return simpleName;
		}
		/// <summary>
		/// The language's expression parser, made on first use (none for a language that reads
		/// no expressions apart).
		/// </summary>
		public ExpressionParserBase ExpressionParser
		{
			get
			{
				if (_ExpressionParser == null)
					_ExpressionParser = CreateExpressionParser();
				return _ExpressionParser;
			}
		}
		public virtual ExpressionParserBase CreateExpressionParser()
		{
			return null;
		}
		/// <summary>
		/// What the elements of this language read from their statement's tokens in its own way,
		/// made on first use (none for a language whose elements read no tokens).
		/// </summary>
		public ElementParserBase ElementParser
		{
			get
			{
				if (_ElementParser == null)
					_ElementParser = CreateElementParser();
				return _ElementParser;
			}
		}
		public virtual ElementParserBase CreateElementParser()
		{
			return null;
		}
		/// <summary>
		/// Makes the elements that elements create as they read themselves, made on first use.
		/// </summary>
		public ElementFactoryBase ElementFactory
		{
			get
			{
				if (_ElementFactory == null)
					_ElementFactory = CreateElementFactory();
				return _ElementFactory;
			}
		}
		public virtual ElementFactoryBase CreateElementFactory()
		{
			return new ElementFactoryBase();
		}
		/// <summary>
		/// The parser whose tokens elements read on this thread: the one the last ParseData was
		/// made for.
		/// </summary>
		internal static ParserBase Active
		{
			get { return _Active; }
			set { _Active = value; }
		}

		/// <summary>
		/// The file node for a file of this language.
		/// </summary>
		public virtual SourceFile GetSourceFile(string fileName)
		{
			return new SourceFile(fileName);
		}
		public void SetContext(LanguageElement context)
		{
			_Context = context;
		}
		/// <summary>
		/// Closes the context: its parent becomes the context.
		/// </summary>
		public void GotoParent()
		{
			if (_Context != null && _Context.Parent != null)
				_Context = _Context.Parent;
		}
		/// <summary>
		/// Closes the context at token, which ends it.
		/// </summary>
		public void GotoParent(Token token)
		{
			if (_Context != null && token != null)
				_Context.SetEnd(token.Range);
			GotoParent();
		}
		/// <summary>
		/// Closes the context at token, its end moved by offset columns.
		/// </summary>
		public void GotoParent(Token token, int offset)
		{
			if (_Context != null && token != null)
				_Context.SetEnd(token.EndLine, token.EndColumn + offset);
			GotoParent();
		}
		/// <summary>
		/// Parses the file from disk into its file node.
		/// </summary>
		public void ParseFile(SourceFile file)
		{
			if (file == null || !File.Exists(file.FilePath))
				return;
			ParserContext context = new ParserContext();
			context.Context = file;
			context.SourceFile = file;
			using (ISourceReader reader = new SourceReader(file.FilePath))
			{
				context.SourceReader = reader;
				Parse(context, reader);
			}
		}
		/// <summary>
		/// Replaces the tokens of queue with those of the next statement.
		/// </summary>
		public void NextTokenQueue(TokenQueueBase queue)
		{
			queue.Clear();
			ReadTokenQueue(queue);
		}
		/// <summary>
		/// Replaces the waiting tokens of the statement being read with those of the next one.
		/// </summary>
		public void NextTokenQueue()
		{
			if (StatementQueue != null)
				NextTokenQueue(StatementQueue);
		}
		/// <summary>
		/// True when members keep their bodies to be parsed when they are needed.
		/// </summary>
		public bool UsePostponedParse
		{
			get { return _UsePostponedParse; }
			set { _UsePostponedParse = value; }
		}
		/// <summary>
		/// Adds the tokens of the next statement to those of the statement being read; false at
		/// the end of the input.
		/// </summary>
		public bool AddNextTokenQueue()
		{
			return StatementQueue != null && ReadTokenQueue(StatementQueue);
		}
		/// <summary>
		/// The tokenizer whose tokens the parser reads, for a parser that reads one: elements read
		/// the tokens that follow their statement from it.
		/// </summary>
		public TokenizerBase Tokenizer
		{
			get { return _Tokenizer; }
			protected set { _Tokenizer = value; }
		}
		/// <summary>
		/// Reads the waiting tokens of data into elements of the current context.
		/// </summary>
		public void HandleQueue(ParseData data)
		{
			if (data != null)
				data.HandleQueue();
		}
		/// <summary>
		/// The tokens of the statement being read: those of the last ParseData made for this parser.
		/// </summary>
		internal TokenQueueBase StatementQueue
		{
			get { return _StatementQueue; }
			set { _StatementQueue = value; }
		}
		/// <summary>
		/// Takes the access words that start an accessor ("Private", "Protected Friend") off the
		/// tokens; None when it writes none.
		/// </summary>
		public virtual MemberVisibility ParseAccessorVisibility(ParseData data)
		{
			MemberVisibility result = MemberVisibility.None;
			while (data != null && data.TokenCount > 0)
			{
				MemberVisibility word = GetAccessWord(data.CurrentToken.Value);
				if (word == MemberVisibility.None)
					break;
				data.Dequeue();
				if (result == MemberVisibility.Protected || word == MemberVisibility.Protected)
				{
					MemberVisibility other = word == MemberVisibility.Protected ? result : word;
					if (other == MemberVisibility.Friend)
						word = MemberVisibility.ProtectedFriend;
					else if (other == MemberVisibility.Internal)
						word = MemberVisibility.ProtectedInternal;
				}
				result = word;
			}
			return result;
		}
		static MemberVisibility GetAccessWord(string word)
		{
			switch (word == null ? String.Empty : word.ToLowerInvariant())
			{
				case "public": return MemberVisibility.Public;
				case "private": return MemberVisibility.Private;
				case "protected": return MemberVisibility.Protected;
				case "friend": return MemberVisibility.Friend;
				case "internal": return MemberVisibility.Internal;
			}
			return MemberVisibility.None;
		}
		/// <summary>
		/// Parses the text into a new file node, of no file on disk.
		/// </summary>
		public LanguageElement ParseString(string text)
		{
			if (text == null)
				return null;
			SourceFile file = GetSourceFile(String.Empty);
			ParserContext context = new ParserContext();
			context.Context = file;
			context.SourceFile = file;
			using (ISourceReader reader = new SourceStringReader(text))
			{
				context.SourceReader = reader;
				Parse(context, reader);
			}
			return file;
		}

		public LanguageElement Context
		{
			get { return _Context; }
		}
		/// <summary>
		/// False when the last parse stopped before the end of what it read: the text did not
		/// make one whole block of its context.
		/// </summary>
		public bool LastParsingHasEOF
		{
			get { return _LastParsingHasEOF; }
			protected set { _LastParsingHasEOF = value; }
		}
		/// <summary>
		/// The region open at the place being parsed: #region directives nest under it, #endregion
		/// closes it. A file's parse starts at the file's root region.
		/// </summary>
		public RegionDirective RegionContext
		{
			get { return _RegionContext; }
			set { _RegionContext = value; }
		}
		/// <summary>
		/// The compiler directive open at the place being parsed: directives nest under it.
		/// </summary>
		public CompilerDirective CompilerDirectiveContext
		{
			get { return _CompilerDirectiveContext; }
			set { _CompilerDirectiveContext = value; }
		}
		/// <summary>
		/// The collection that the string literals being parsed go into.
		/// </summary>
		public TextStringCollection TextStrings
		{
			get { return _TextStrings; }
			set { _TextStrings = value; }
		}
		/// <summary>
		/// Closes the region context: the region that holds it becomes the context.
		/// </summary>
		public void GotoParentRegion()
		{
			if (_RegionContext != null && _RegionContext.Parent is RegionDirective)
				_RegionContext = (RegionDirective)_RegionContext.Parent;
		}
	}
}
