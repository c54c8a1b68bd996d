using System;
using System.Text;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// What an element gets to parse itself: the tokens of its statement (Queue), the parser and
	/// its current context (the element new elements go into), and the token reader.
	/// </summary>
	public class ParseData
	{
		readonly ParserBase _Parser;
		TokenQueueBase _Queue;
		readonly ITokenReader _TokenReader;

		public ParseData(ParserBase parser, TokenQueueBase queue, ITokenReader tokenReader)
		{
			_Parser = parser;
			_Queue = queue == null ? new TokenQueueBase() : queue;
			_TokenReader = tokenReader;
			if (parser != null)
			{
				ParserBase.Active = parser;
				parser.StatementQueue = _Queue;
			}
		}

		#region Tokens
		public Token Dequeue()
		{
			return _Queue.Dequeue();
		}
		public void Enqueue(Token token)
		{
			_Queue.Enqueue(token);
		}
		public bool CurrentTokenMatches(int type)
		{
			Token token = CurrentToken;
			return token != null && token.Type == type;
		}
		/// <summary>
		/// Takes tokens off until one of the given type is current; with inclusive that token is
		/// taken off too.
		/// </summary>
		public void SkipUpTo(int type, bool inclusive)
		{
			while (TokenCount > 0 && CurrentTokenType != type)
				Dequeue();
			if (inclusive && TokenCount > 0)
				Dequeue();
		}
		public void SkipUpTo(int type)
		{
			SkipUpTo(type, false);
		}
		/// <summary>
		/// Takes tokens off until one of the given type is current and returns their text, one
		/// space where the source had white space between them; with inclusive the stop token is
		/// taken and added too.
		/// </summary>
		public string StringUpTo(int type, bool inclusive)
		{
			StringBuilder text = new StringBuilder();
			Token previous = null;
			while (TokenCount > 0 && (CurrentTokenType != type || inclusive))
			{
				bool stop = CurrentTokenType == type;
				Token token = Dequeue();
				if (previous != null && (token.Line != previous.EndLine || token.Column > previous.EndColumn))
					text.Append(' ');
				text.Append(token.Value);
				previous = token;
				if (stop)
					break;
			}
			return text.ToString();
		}
		/// <summary>
		/// Takes a qualified identifier ("A.B.C") off the front and returns it; the element's name
		/// range covers it.
		/// </summary>
		public string ReadQualifiedIdentifier(LanguageElement element)
		{
			StringBuilder text = new StringBuilder();
			Token first = null;
			Token last = null;
			while (TokenCount > 0)
			{
				Token token = CurrentToken;
				bool isDot = token.Value == ".";
				string name = token.EscapedValue;
				if (isDot ? last == null || text.Length == 0 || text[text.Length - 1] == '.'
					: name.Length == 0 || !(Char.IsLetter(name[0]) || name[0] == '_') || (last != null && text[text.Length - 1] != '.'))
					break;
				Dequeue();
				text.Append(isDot ? "." : name);
				if (isDot)
					continue;
				if (first == null)
					first = token;
				last = token;
			}
			if (element != null && first != null)
				element.NameRange = new SourceRange(first.Range.Start, last.Range.End);
			return text.ToString().TrimEnd('.');
		}
		/// <summary>
		/// Moves the tokens up to the first one of the given type into a new queue; the stop token
		/// goes with them when inclusive. With outsideBrackets a stop token inside parentheses,
		/// brackets or braces does not count. Without a stop token every token moves.
		/// </summary>
		public TokenQueueBase QueueUpTo(int type, bool inclusive, bool outsideBrackets)
		{
			TokenQueueBase result = new TokenQueueBase();
			int depth = 0;
			while (TokenCount > 0)
			{
				Token token = CurrentToken;
				if (token.Type == type && (depth <= 0 || !outsideBrackets))
				{
					if (inclusive)
						result.Enqueue(Dequeue());
					break;
				}
				switch (token.Value)
				{
					case "(":
					case "[":
					case "{":
						depth++;
						break;
					case ")":
					case "]":
					case "}":
						depth--;
						break;
				}
				result.Enqueue(Dequeue());
			}
			return result;
		}
		public void ClearQueue()
		{
			_Queue.Clear();
		}
		/// <summary>
		/// Data for the same parser over a copy of the waiting tokens, to read ahead without
		/// taking them off.
		/// </summary>
		public ParseData CloneQueue()
		{
			ParseData result = new ParseData(_Parser, _Queue.Clone(), _TokenReader);
			if (_Parser != null)
				_Parser.StatementQueue = _Queue;
			return result;
		}
		#endregion

		#region Parser
		/// <summary>
		/// Has the parser read the waiting tokens into elements of the current context.
		/// </summary>
		public void HandleQueue()
		{
			HandleQueue(_Queue, null);
		}
		public void HandleQueue(TokenQueueBase queue)
		{
			HandleQueue(queue, null);
		}
		/// <summary>
		/// Has the parser read the tokens of queue into elements; they go into result, or into the
		/// current context when result is null.
		/// </summary>
		public void HandleQueue(TokenQueueBase queue, NodeList result)
		{
			if (_Parser != null && queue != null && queue.Count > 0)
				_Parser.HandleQueue(queue, result);
		}
		/// <summary>
		/// Replaces the waiting tokens with those of the next statement.
		/// </summary>
		public void NextTokenQueue()
		{
			_Queue.Clear();
			if (_Parser != null)
				_Parser.ReadTokenQueue(_Queue);
		}
		/// <summary>
		/// Makes element the context: the statements that follow go into it.
		/// </summary>
		public void SetContext(LanguageElement element)
		{
			if (_Parser != null)
				_Parser.SetContext(element);
		}
		/// <summary>
		/// Closes the context: its parent becomes the context again.
		/// </summary>
		public void GotoParent()
		{
			if (_Parser != null)
				_Parser.GotoParent();
		}
		#endregion

		#region Properties
		public ParserBase Parser
		{
			get { return _Parser; }
		}
		public TokenQueueBase Queue
		{
			get { return _Queue; }
		}
		public ITokenReader TokenReader
		{
			get { return _TokenReader; }
		}
		public LanguageElement Context
		{
			get { return _Parser == null ? null : _Parser.Context; }
		}
		public int TokenCount
		{
			get { return _Queue.Count; }
		}
		public Token CurrentToken
		{
			get { return _Queue.CurrentToken; }
		}
		/// <summary>
		/// The type of the current token, or -1 when no token waits.
		/// </summary>
		public int CurrentTokenType
		{
			get
			{
				Token token = CurrentToken;
				return token == null ? -1 : token.Type;
			}
		}
		public string TokenEscapedValue
		{
			get
			{
				Token token = CurrentToken;
				return token == null ? String.Empty : token.EscapedValue;
			}
		}
		public SourceRange TokenRange
		{
			get
			{
				Token token = CurrentToken;
				return token == null ? SourceRange.Empty : token.Range;
			}
		}
		public Token LastDequeuedToken
		{
			get { return _Queue.LastDequeuedToken; }
		}
		public Token LastToken
		{
			get { return _Queue.LastToken; }
		}
		#endregion
	}
}
