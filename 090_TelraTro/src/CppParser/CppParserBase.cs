using System;
using System.Collections;
using DevExpress.SolriNex.StructuralParser;
using TelraTro.CppScanner;
using TelraTro.NewPreprocessor;
using TelraTro.CppCompileUnit;
using TelraTro.VariableParametrs;

namespace TelraTro.CppParser
{
	public abstract class CppParserBase : ParserBase
	{
		// The token numbers the parser names (CppParserErrors names each token by its number).
		protected const int _EOL = 1, _INTEGERLITERAL = 2, _FLOATINGLITERAL = 3, _STRINGLITERAL = 5, _IDENTIFIER = 6, _COMMA = 7;
		protected const int _LSQUARE = 8, _LCURLY = 10, _RCURLY = 11, _LPAR = 12, _RPAR = 13, _SEMI = 15, _COLON = 16, _ASSIGN = 27;
		protected const int _GREATERTHAN = 29, _LESSTHAN = 30, _NAMESPACE = 63, _TEMPLATE = 71, _USING = 116, _EXPORT = 185;
		/// <summary>
		/// The number of the last token; a higher number is a pragma.
		/// </summary>
		protected const int maxT = 232;
		const int minErrDist = 2;
		protected int maxTokens;
		/// <summary>
		/// The last token read (t) and the lookahead (la).
		/// </summary>
		protected Token t;
		protected Token la;
		protected int errDist = minErrDist;
		protected bool[,] set;
		public ParserErrorsBase errors;
		Scanner _Scanner;
		readonly Stack _Contexts = new Stack();
		LanguageElement _RootNode;

		protected abstract bool IsKeyword(int type);
		protected abstract void Get();
		protected abstract void HandlePragmas();
		protected abstract LanguageElement DoParse(ParserContext parserContext, ISourceReader reader);
		public abstract Expression ParseExpression(CompileUnit unit, ISourceReader reader);
		public override LanguageElement Parse(ParserContext context, ISourceReader reader)
		{
			return DoParse(context, reader);
		}
		protected override void HandleQueue(TokenQueueBase queue, NodeList result)
		{
		}
		protected override bool ReadTokenQueue(TokenQueueBase queue)
		{
			return false;
		}
		public override bool SupportsFileExtension(string extension)
		{
			return false;
		}

		#region The generated parser's frame
		/// <summary>
		/// The scanner the tokens come from.
		/// </summary>
		protected Scanner scanner
		{
			get { return _Scanner; }
			set { _Scanner = value; }
		}
		protected Scanner CppScanner
		{
			get { return _Scanner; }
		}
		/// <summary>
		/// True when the lookahead is one of set s.
		/// </summary>
		protected bool StartOf(int s)
		{
			return set[s, la.Type];
		}
		protected void Expect(int n)
		{
			if (la.Type == n)
				Get();
			else
				SynErr(n);
		}
		/// <summary>
		/// Reads the weak separator n, or reports it missing and skips to a token of set follow.
		/// </summary>
		protected void ExpectWeak(int n, int follow)
		{
			if (la.Type == n)
				Get();
			else
			{
				SynErr(n);
				while (!StartOf(follow))
					Get();
			}
		}
		/// <summary>
		/// Reports syntax error n at the lookahead, unless an error was reported fewer than two
		/// tokens before, so one fault reports no cascade.
		/// </summary>
		protected void SynErr(int n)
		{
			if (errDist >= minErrDist && errors != null)
				errors.SynErr(la.Line, la.Column, n);
			errDist = 0;
		}
		/// <summary>
		/// The token after the last one peeked, end-of-line tokens passed over.
		/// </summary>
		protected Token Peek()
		{
			Token token = _Scanner.Peek();
			while (token.Type == _EOL)
				token = _Scanner.Peek();
			return token;
		}
		protected void ResetPeek()
		{
			_Scanner.ResetPeek();
		}
		#endregion

		#region Ranges
		static SourceRange RangeOf(object item)
		{
			if (item is Token)
				return ((Token)item).Range;
			if (item is LanguageElement)
				return ((LanguageElement)item).Range;
			if (item is SourceRange)
				return (SourceRange)item;
			return SourceRange.Empty;
		}
		protected SourceRange GetRange(object item)
		{
			return RangeOf(item);
		}
		/// <summary>
		/// From the start of start (a token, an element or a range) to the end of end; the range of
		/// either alone when the other has none.
		/// </summary>
		protected SourceRange GetRange(object start, object end)
		{
			SourceRange first = RangeOf(start);
			SourceRange last = RangeOf(end);
			if (first.IsEmpty)
				return last;
			if (last.IsEmpty)
				return first;
			return new SourceRange(first.Start, last.End);
		}
		/// <summary>
		/// The range that holds both.
		/// </summary>
		protected SourceRange AdditionRange(object first, object second)
		{
			SourceRange a = RangeOf(first);
			SourceRange b = RangeOf(second);
			if (a.IsEmpty)
				return b;
			if (b.IsEmpty)
				return a;
			return SourceRange.Union(a, b);
		}
		#endregion

		#region Context
		/// <summary>
		/// The element being parsed into: the file, or the type, method or block open at the place
		/// being read.
		/// </summary>
		protected LanguageElement RootNode
		{
			get { return _RootNode; }
		}
		protected void SetRootNode(LanguageElement root)
		{
			_RootNode = root;
			_Contexts.Clear();
			SetContext(root);
		}
		protected void OpenRootContext(string path)
		{
			SetRootNode(GetSourceFile(path));
		}
		protected void OpenRootContext(LanguageElement root)
		{
			SetRootNode(root);
		}
		protected void OpenRootContext(CompileUnit unit)
		{
			SetRootNode(GetSourceFile(unit == null ? String.Empty : unit.Name));
		}
		/// <summary>
		/// Adds element to the context, and makes it the context.
		/// </summary>
		protected void OpenContext(LanguageElement element)
		{
			AddNode(element);
			_Contexts.Push(Context);
			SetContext(element);
		}
		/// <summary>
		/// The element that held the context becomes the context again.
		/// </summary>
		protected void CloseContext()
		{
			if (_Contexts.Count > 0)
				SetContext((LanguageElement)_Contexts.Pop());
			else
				GotoParent();
		}
		protected void AddNode(LanguageElement element)
		{
			if (element != null && Context != null)
				Context.AddNode(element);
		}
		protected void AddDetailNode(LanguageElement element)
		{
			if (element != null && Context != null)
				Context.AddDetailNode(element);
		}
		protected void SetContextEnd(SourcePoint end)
		{
			if (Context != null)
				Context.SetEnd(end.Line, end.Offset);
		}
		#endregion
	}
}
