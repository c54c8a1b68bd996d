using System;
using System.Collections;
using System.Collections.Generic;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// The tokens of one statement, taken from the front as an element parses itself. The queue
	/// remembers the token it gave out last.
	/// </summary>
	public class TokenQueueBase : IEnumerable
	{
		readonly List<Token> _Tokens = new List<Token>();
		int _Head;
		Token _LastDequeuedToken;

		public TokenQueueBase()
		{
		}

		public void Enqueue(Token token)
		{
			if (token != null)
				_Tokens.Add(token);
		}
		/// <summary>
		/// Adds the tokens still waiting in queue, which keeps them.
		/// </summary>
		public void Append(TokenQueueBase queue)
		{
			if (queue == null)
				return;
			for (int i = queue._Head; i < queue._Tokens.Count; i++)
				_Tokens.Add(queue._Tokens[i]);
		}
		/// <summary>
		/// Takes the current token off the queue and returns it; null when the queue is empty.
		/// </summary>
		public Token Dequeue()
		{
			if (_Head >= _Tokens.Count)
				return null;
			_LastDequeuedToken = _Tokens[_Head++];
			if (_Head == _Tokens.Count)
			{
				_Tokens.Clear();
				_Head = 0;
			}
			return _LastDequeuedToken;
		}
		public Token DequeueToken()
		{
			return Dequeue();
		}
		/// <summary>
		/// The token offset places after the current one, or null.
		/// </summary>
		public Token LookUpToken(int offset)
		{
			int index = _Head + offset;
			return index >= _Head && index < _Tokens.Count ? _Tokens[index] : null;
		}
		/// <summary>
		/// The place of the first waiting token of the given type (0 for the current token), or
		/// -1 when none waits.
		/// </summary>
		public int TokenPosition(int type)
		{
			for (int i = _Head; i < _Tokens.Count; i++)
				if (_Tokens[i].Type == type)
					return i - _Head;
			return -1;
		}
		public bool ContainsToken(int type)
		{
			for (int i = _Head; i < _Tokens.Count; i++)
				if (_Tokens[i].Type == type)
					return true;
			return false;
		}
		public void Clear()
		{
			_Tokens.Clear();
			_Head = 0;
		}
		/// <summary>
		/// A queue holding the waiting tokens (the tokens themselves are shared).
		/// </summary>
		public TokenQueueBase Clone()
		{
			TokenQueueBase result = new TokenQueueBase();
			result.Append(this);
			result._LastDequeuedToken = _LastDequeuedToken;
			return result;
		}
		public IEnumerator GetEnumerator()
		{
			for (int i = _Head; i < _Tokens.Count; i++)
				yield return _Tokens[i];
		}

		public int Count
		{
			get { return _Tokens.Count - _Head; }
		}
		public Token CurrentToken
		{
			get { return LookUpToken(0); }
		}
		public Token NextToken
		{
			get { return LookUpToken(1); }
		}
		/// <summary>
		/// The last token waiting in the queue.
		/// </summary>
		public Token LastToken
		{
			get { return Count == 0 ? null : _Tokens[_Tokens.Count - 1]; }
		}
		public Token LastDequeuedToken
		{
			get { return _LastDequeuedToken; }
		}
		/// <summary>
		/// True when an opening curly brace waits in the queue outside parentheses and brackets:
		/// the statement opens a block.
		/// </summary>
		public bool HasUnparentedCurlyBraceOpen
		{
			get
			{
				int depth = 0;
				foreach (Token token in this)
				{
					switch (token.Value)
					{
						case "(":
						case "[":
							depth++;
							break;
						case ")":
						case "]":
							depth--;
							break;
						case "{":
							if (depth <= 0)
								return true;
							break;
					}
				}
				return false;
			}
		}
	}
}
