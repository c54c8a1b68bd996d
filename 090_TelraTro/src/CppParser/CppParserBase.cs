using System;
using System.Collections;
using DevExpress.SolriNex.StructuralParser;
using TelraTro.CppScanner;
using TelraTro.NewPreprocessor;
using TelraTro.CppCompileUnit;
using TelraTro.VariableParametrs;
using TelraTro.ParsedFileCache;
using DevExpress.SolriNex.StructuralParser.Language.Preprocessing;

namespace TelraTro.CppParser
{
	/// <summary>
	/// What kind of member a class member declaration declares (a C++/CLI property or event).
	/// </summary>
	public enum MethodType
	{
		Common,
		Property,
		Event
	}

	/// <summary>
	/// Reads a C++ expression (with a parser of its own each time, in a compile unit of its own).
	/// </summary>
	public class CppExpressionParser : ExpressionParserBase
	{
		public CppExpressionParser(ParserBase parser) : base(parser)
		{
		}
		public override Expression Parse(ISourceReader reader)
		{
			return new ParserCpp().ParseExpression(new CompileUnitManager().Add(String.Empty), reader);
		}
		protected override TypeCheck CreateTypeCheckOperator(Expression left, Token token, Expression right)
		{
			return null;
		}
		protected override TypeReferenceExpressionCollection ParseGenericTypeArguments(TokenQueueBase queue)
		{
			return null;
		}
		protected override SourceRange ParseNullableTypeModifier(TokenQueueBase queue)
		{
			return SourceRange.Empty;
		}
	}

	/// <summary>
	/// The frame of the generated C++ parser (the token numbers, the lookahead, the checks of
	/// StartOf and Expect, errors) with what its productions build on: the context the elements
	/// go into, the builders of elements and the resolvers that choose between productions by
	/// looking ahead.
	/// </summary>
	public abstract class CppParserBase : ParserBase
	{
		// The token numbers the parser names (CppParserErrors names each token by its number).
		protected const int _EOF = 0, _EOL = 1, _INTEGERLITERAL = 2, _FLOATINGLITERAL = 3, _STRINGLITERAL = 5, _IDENTIFIER = 6, _COMMA = 7;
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
		protected CompileUnit _CompileUnit;
		protected string _FileName = String.Empty;
		protected ISourceReader _Reader;
		protected NewCppPreprocessor _Preprocessor;
		protected bool _IncludeFilesParsing;
		protected bool _LastParsingHasEOF = true;
		Stack _IncludeFileStack = new Stack();
		// Declarations: what was read before the declaration the parser is at.
		protected LanguageElementCollection _Attributes;
		protected GenericModifier _GenericModifier;
		protected bool _InTemplateArguments, _IsAttributeContext, _IsGenericContext, _IsClassOperator, _IsConversionOperator;
		protected Token _LiteralToken, _InitOnlyToken, _VirtualToken, _StaticToken;
		protected MethodType _MethodType = MethodType.Common;
		protected SourceRange _MethodTypeRange = SourceRange.Empty;
		// The access of the members of the types open at the place being read, innermost on top
		// (null while a type has no access label yet).
		protected readonly Stack _MemberVisibilities = new Stack();
		protected readonly Stack _VisibilityTokens = new Stack();
		SourceRange _StorageClassRange = SourceRange.Empty;
		string _StorageClassSpecifierString = String.Empty;
		Token _FirstExpressionToken;
		uint _MacroNumber;

		protected CppParserBase()
		{
			TextStrings = new TextStringCollection();
		}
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
			switch (extension == null ? String.Empty : extension.ToLowerInvariant())
			{
				case ".cpp": case ".c": case ".h": case ".hpp": case ".cc": case ".cxx": case ".hxx": case ".inl":
					return true;
			}
			return false;
		}
		public override ExpressionParserBase CreateExpressionParser()
		{
			return new CppExpressionParser(this);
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

		#region Parse state
		/// <summary>
		/// The version of the IDE whose C++ the parser reads.
		/// </summary>
		public DevExpress.SolriNex.Core.VisualStudioVersion VsVersion
		{
			get { return _VsVersion; }
			set { _VsVersion = value; }
		}
		DevExpress.SolriNex.Core.VisualStudioVersion _VsVersion;
		/// <summary>
		/// The files being included, innermost on top; a parse of an included file shares its
		/// includer's.
		/// </summary>
		public Stack IncludeFileStack
		{
			get { return _IncludeFileStack; }
			set { _IncludeFileStack = value == null ? new Stack() : value; }
		}
		/// <summary>
		/// True while an included file is parsed: method bodies are passed over.
		/// </summary>
		public bool IncludeFilesParsing
		{
			get { return _IncludeFilesParsing; }
			set { _IncludeFilesParsing = value; }
		}
		/// <summary>
		/// The comments the scanner read.
		/// </summary>
		protected CommentCollection Comments
		{
			get { return _Scanner == null ? null : _Scanner.Comments; }
		}
		/// <summary>
		/// The compile unit of the file the context belongs to: the one its project keeps, else one
		/// of its own.
		/// </summary>
		protected CompileUnit GetCompileUnit(ParserContext context)
		{
			SourceFile file = context.SourceFile;
			if (file == null && context.Context != null)
				file = context.Context as SourceFile ?? context.Context.FileNode;
			string name = file == null || file.FilePath == null ? String.Empty : file.FilePath;
			CompileUnitManager manager = new CompileUnitManager();
			if (file != null)
				manager.Project = file.Project;
			return manager.Add(name);
		}
		/// <summary>
		/// The cache's entry for the file the unit reads, if the unit's project keeps a cache.
		/// </summary>
		protected ParsedFile GetParsedFile(string path)
		{
			if (String.IsNullOrEmpty(path) || _CompileUnit == null || _CompileUnit.Owner == null || !System.IO.File.Exists(path))
				return null;
			FilesCache cache = _CompileUnit.Owner.ParsedFiles;
			if (cache == null)
				return null;
			System.IO.FileInfo info = new System.IO.FileInfo(path);
			return cache.GetFileFromCache(path, info.LastWriteTime, info.Length, _CompileUnit.Defines, _CompileUnit.Owner.GlobalDefines);
		}
		/// <summary>
		/// Nothing to choose before a parse: the parser reads native C++ and C++/CLI alike.
		/// </summary>
		protected void CheckForParseAsNativeCode(ParserContext context)
		{
		}
		/// <summary>
		/// Attaches each comment to the element it stands before or in (a comment at the end of
		/// an element's line to that element), a doc comment to the declaration after it.
		/// </summary>
		protected void BindComments()
		{
			new SourceTreeCommenter(null).CommentNode(RootNode, Comments);
		}
		/// <summary>
		/// Lets go of what one parse held, so the next begins from an empty context.
		/// </summary>
		protected void CleanUpParser()
		{
			_Contexts.Clear();
			_MemberVisibilities.Clear();
			_VisibilityTokens.Clear();
			_Attributes = null;
			_GenericModifier = null;
			_InTemplateArguments = false;
			_StorageClassRange = SourceRange.Empty;
			_StorageClassSpecifierString = String.Empty;
			if (_Preprocessor != null)
				_Preprocessor.Dispose();
			_Preprocessor = null;
			_Reader = null;
		}
		protected void ReadBlockStart(SourceRange range)
		{
			DelimiterCapableBlock block = Context as DelimiterCapableBlock;
			if (block == null)
				return;
			block.SetBlockStart(range);
			block.SetBlockType(DelimiterBlockType.Curly);
		}
		protected void ReadBlockEnd(SourceRange range)
		{
			DelimiterCapableBlock block = Context as DelimiterCapableBlock;
			if (block != null)
				block.SetBlockEnd(range);
		}
		/// <summary>
		/// Adds the string literal to the file's strings.
		/// </summary>
		protected void AddTextString(Token token)
		{
			if (token == null)
				return;
			TextString text = new TextString(token.Value, token.Value.IndexOf('\\') >= 0);
			text.SetRange(token.Range);
			TextStrings.Add(text);
		}
		/// <summary>
		/// Passes a method's body over, braces counted, leaving the closing brace as the lookahead.
		/// </summary>
		protected void SkipMethodBody()
		{
			int depth = 0;
			while (la.Type != Token._EOF && !(depth == 0 && la.Type == _RCURLY))
			{
				if (la.Type == _LCURLY)
					depth++;
				else if (la.Type == _RCURLY)
					depth--;
				Get();
			}
		}
		/// <summary>
		/// One token of the text from start through end, at start's place.
		/// </summary>
		protected Token ConcatTokens(Token start, Token end)
		{
			if (start == null)
				return null;
			Token result = new CppToken();
			result.Line = start.Line;
			result.Column = start.Column;
			result.StartPosition = start.StartPosition;
			string text = String.Empty;
			for (Token token = start; token != null; token = token.Next)
			{
				text += token.Value;
				result.EndLine = token.EndLine;
				result.EndColumn = token.EndColumn;
				if (token == end)
					break;
			}
			result.Value = text;
			return result;
		}
		#endregion

		#region Macros and the preprocessor
		/// <summary>
		/// A number of the macro expansion the lookahead comes from (0 for text of the file), for
		/// the element read from here to be marked with.
		/// </summary>
		protected uint SetMacroNumber()
		{
			CppToken token = la as CppToken;
			_MacroNumber = token == null ? 0 : token.MacroCallNumber;
			return _MacroNumber;
		}
		/// <summary>
		/// Records, for an expression read from the tokens of a macro's expansion, that the file
		/// calls that macro.
		/// </summary>
		protected void AddExpressionMacroName(Expression expression, uint macroNumber)
		{
			if (expression == null || macroNumber == 0)
				return;
			CppToken token = t as CppToken;
			SourceFile file = RootNode as SourceFile;
			if (file != null && token != null && token.MacroCallNumber == macroNumber && token.MacroName != null && !file.MacrosCalls.Contains(token.MacroName))
				file.MacrosCalls.Add(token.MacroName);
		}
		/// <summary>
		/// True for a token that begins a preprocessor directive.
		/// </summary>
		protected static bool IsPreprocessorDirective(Token token)
		{
			return token != null && token.Type >= 149 && token.Type <= 161;
		}
		/// <summary>
		/// Puts the expansion of a macro in place of the token that names it.
		/// </summary>
		protected void ReplaceMacro(ref Token token, bool isGet)
		{
			if (_Preprocessor == null || token == null || token.Type != _IDENTIFIER || _CompileUnit == null)
				return;
			CppToken cppToken = token as CppToken;
			if (cppToken != null && cppToken.TokenWasCheckedForMacro)
				return;
			DefineBase define = _CompileUnit.ReturnDefineLocal(token.Value);
			if (define == null || (define is DefineConst && IsLiteral(define.ConstantDefinition)))
				return;
			Queue expansion = _Preprocessor.ExpandMacro(isGet, token);
			if (expansion == null || expansion.Count == 0)
				return;
			token = _Scanner.InsertTokensToScanPosition(expansion);
		}
		/// <summary>
		/// True for a macro's body that is one literal: its name reads as a name of the constant
		/// (the source keeps it so), not as its value.
		/// </summary>
		static bool IsLiteral(string body)
		{
			Scanner scanner = new Scanner(new SourceStringReader(body == null ? String.Empty : body));
			scanner.ShouldSkipCommentAdding = true;
			int type = scanner.Scan().Type;
			return (type >= _INTEGERLITERAL && type <= _STRINGLITERAL) && scanner.Scan().Type == _EOF;
		}
		/// <summary>
		/// Gives the lookahead the number of a word that is a keyword only in some places: "&gt;&gt;"
		/// inside template arguments is two closing angle brackets.
		/// </summary>
		protected void CheckForContextTokens()
		{
			if (_InTemplateArguments && la.Type == 40)
			{
				Token second = new CppToken(_GREATERTHAN);
				second.Line = la.Line;
				second.Column = la.Column + 1;
				second.EndLine = la.EndLine;
				second.EndColumn = la.EndColumn;
				second.Value = ">";
				second.Next = la.Next;
				la.Type = _GREATERTHAN;
				la.Value = ">";
				la.EndColumn = la.Column + 1;
				la.Next = second;
			}
		}
		/// <summary>
		/// True for an operator or punctuation token, which "##" does not paste a name onto.
		/// </summary>
		public static bool IsDelimiterOperator(int type)
		{
			return (type >= _COMMA && type <= 53) || type == 170 || type == 173;
		}
		#endregion

		#region Resolvers: the choices the grammar leaves to a look ahead
		/// <summary>
		/// The k-th token after the lookahead (1 the next), end-of-line tokens passed over.
		/// </summary>
		protected Token PeekAt(int k)
		{
			ResetPeek();
			Token token = la;
			for (int i = 0; i < k; i++)
				token = Peek();
			ResetPeek();
			return token;
		}
		static bool IsTypeKeyword(int type)
		{
			switch (type)
			{
				case 80: case 81: case 99: case 113: case 122: case 123: case 127: case 131: case 136: case 137:
				case 169: case 212: case 213: case 107: case 135: case 57: case 103: case 110: case 55: case 106:
				case 142: case 65: case 112: case 72: case 56: case 108: case 124: case 98: case 104: case 88:
				case 217: case 218: case 219: case 220: case 221: case 222: case 176:
					return true;
			}
			return false;
		}
		/// <summary>
		/// True for the tokens the Identifier production reads as a name.
		/// </summary>
		protected static bool IsIdentifier(int type)
		{
			switch (type)
			{
				case _IDENTIFIER: case 171: case 183: case 175: case 182: case 145: case 97: case 180: case 172: case 201:
					return true;
			}
			return false;
		}
		/// <summary>
		/// True when name is a type the file has declared (a class, struct, union, enum or typedef)
		/// or a template parameter in scope.
		/// </summary>
		protected bool IsDeclaredType(string name)
		{
			if (name == null || _CompileUnit == null)
				return false;
			if (_CompileUnit.DeclaredTypes.GetType(name, Context, null) != null)
				return true;
			for (LanguageElement scope = Context; scope != null; scope = scope.Parent)
			{
				TemplateModifier template = scope as TemplateModifier;
				if (template != null && template.Parameters != null)
					foreach (LanguageElement parameter in template.Parameters)
						if (parameter.Name == name)
							return true;
				if (scope is TypeDeclaration && scope.Name == name)
					return true;
			}
			return false;
		}
		/// <summary>
		/// Records a type name declared in scope, so later uses of it read as a type.
		/// </summary>
		protected void DeclareType(string name, LanguageElement scope)
		{
			if (String.IsNullOrEmpty(name) || _CompileUnit == null)
				return;
			bool insideMethod = false;
			for (LanguageElement e = scope; e != null; e = e.Parent)
				if (e is Method)
				{
					insideMethod = true;
					break;
				}
			_CompileUnit.DeclaredTypes.AddType(new TypeInformation(name, null, scope, insideMethod));
		}
		/// <summary>
		/// Skips a balanced template argument list whose '&lt;' is token k; the number of the token
		/// after its '&gt;', -1 when none closes it before the statement ends.
		/// </summary>
		int SkipAngles(int k)
		{
			int depth = 0;
			for (int i = k; i < k + 200; i++)
			{
				Token token = PeekAt(i);
				switch (token.Type)
				{
					case _LESSTHAN: depth++; break;
					case _GREATERTHAN: depth--; if (depth == 0) return i + 1; break;
					case 40: depth -= 2; if (depth <= 0) return i + 1; break;
					case _SEMI: case _LCURLY: case _RCURLY: case 0: case 47: case 48:
						return -1;
				}
			}
			return -1;
		}
		/// <summary>
		/// True at a name followed by a template argument list: "Name&lt;...&gt;" where Name is a
		/// type or what follows the list reads as a type's use.
		/// </summary>
		protected bool IsTemplateId()
		{
			if (!IsIdentifier(la.Type) || PeekAt(1).Type != _LESSTHAN)
				return false;
			int after = SkipAngles(1);
			if (after < 0)
				return false;
			if (IsDeclaredType(la.Value))
				return true;
			switch (PeekAt(after).Type)
			{
				case _LPAR: case 170: case _IDENTIFIER: case _GREATERTHAN: case _COMMA: case _RPAR: case _SEMI:
				case 19: case 22: case 26: case 21: case 14: case 53: case _LCURLY:
					return true;
			}
			return false;
		}
		/// <summary>
		/// True at "Name::" or "Name&lt;...&gt;::", the start of a qualified name.
		/// </summary>
		protected bool IsNestedNameSpecifier()
		{
			if (la.Type == 170)
				return IsIdentifier(PeekAt(1).Type) && PeekAt(2).Type == 170;
			if (!IsIdentifier(la.Type) && la.Type != 119)
				return false;
			if (PeekAt(1).Type == 170)
				return true;
			if (IsTemplateId())
				return PeekAt(SkipAngles(1)).Type == 170;
			return false;
		}
		/// <summary>
		/// True when the id expression is not qualified.
		/// </summary>
		protected bool IsUnqualifiedId()
		{
			return la.Type != 170 && !IsNestedNameSpecifier();
		}
		/// <summary>
		/// True at "name :" that labels a statement, or at a switch's "case" or "default" label.
		/// </summary>
		protected bool IsLabel()
		{
			return la.Type == 87 || la.Type == 119 || la.Type == _IDENTIFIER && PeekAt(1).Type == _COLON;
		}
		/// <summary>
		/// True when the statement at the lookahead is an expression, not a declaration: it does
		/// not begin with a type (a keyword of one, or a declared name followed by a declarator, or
		/// a name followed by a pointer or handle and a name that ends there or takes a value:
		/// "X::Y^ s = ...", "List&lt;int&gt;^ s;").
		/// </summary>
		protected bool IsExpressionStatement()
		{
			if (IsTypeKeyword(la.Type) || la.Type == _SEMI || la.Type == _LSQUARE || la.Type == 116 || la.Type == 63 || la.Type == 71)
				return false;
			switch (la.Type)
			{
				case _LCURLY: case 100: case 67: case 84: case 139: case 132: case 83: case 114: case 118: case 96:
				case 94: case 90: case 93: case 101: case 109: case 182: case 64: case 200: case 210: case 87: case 119:
					return false;
			}
			if (!IsIdentifier(la.Type) && la.Type != 170)
				return StartOf(48) || la.Type == 82;
			if (IsLabel())
				return false;
			int k = 0;
			if (la.Type == 170)
				k = 1;
			// a qualified or template name: Name::Name<...>::Name
			while (true)
			{
				if (!IsIdentifier(PeekAt(k).Type))
					return true;
				int next = k + 1;
				if (PeekAt(next).Type == _LESSTHAN)
				{
					int after = SkipAngles(next);
					if (after > 0 && (IsDeclaredType(PeekAt(k).Value) || IsIdentifier(PeekAt(after).Type) || PeekAt(after).Type == 170 || IsPtrOperator(PeekAt(after).Type)))
						next = after;
				}
				if (PeekAt(next).Type == 170)
				{
					k = next + 1;
					continue;
				}
				k = next;
				break;
			}
			Token following = PeekAt(k);
			if (IsIdentifier(following.Type))
				return false;
			int end = PeekAt(k + 2).Type;
			if (IsPtrOperator(following.Type)
				&& (IsDeclaredType(la.Value) || IsIdentifier(PeekAt(k + 1).Type) && (end == _ASSIGN || end == _SEMI || end == _COMMA)))
				return false;
			return true;
		}
		static bool IsPtrOperator(int type)
		{
			return type == 19 || type == 22 || type == 26 || type == 21;
		}
		/// <summary>
		/// True when an if's condition is an expression rather than a declaration.
		/// </summary>
		protected bool IsIfConditionExpression()
		{
			return IsExpressionStatement();
		}
		/// <summary>
		/// True when an argument reads as an expression rather than a type.
		/// </summary>
		protected bool IsAssignmentExpression()
		{
			if (IsTypeKeyword(la.Type))
				return false;
			if (IsIdentifier(la.Type) && IsDeclaredType(la.Value) && (PeekAt(1).Type == _RPAR || PeekAt(1).Type == _COMMA || PeekAt(1).Type == 19 || PeekAt(1).Type == 22))
				return false;
			return true;
		}
		/// <summary>
		/// True at "(type) operand", a cast.
		/// </summary>
		protected bool IsCastExpression()
		{
			if (la.Type != _LPAR)
				return false;
			Token first = PeekAt(1);
			int k = 1;
			if (IsTypeKeyword(first.Type))
			{
				while (IsTypeKeyword(PeekAt(k).Type))
					k++;
			}
			else if (IsIdentifier(first.Type) && IsDeclaredType(first.Value))
			{
				k = 2;
				while (PeekAt(k).Type == 170 && IsIdentifier(PeekAt(k + 1).Type))
					k += 2;
			}
			else
				return false;
			while (PeekAt(k).Type == 19 || PeekAt(k).Type == 22 || PeekAt(k).Type == 26 || PeekAt(k).Type == 107)
				k++;
			if (PeekAt(k).Type != _RPAR)
				return false;
			int next = PeekAt(k + 1).Type;
			return next != _SEMI && next != _RPAR && next != _COMMA && next != 0;
		}
		/// <summary>
		/// True when a parenthesised operand of sizeof or typeid is a type.
		/// </summary>
		protected bool IsTypeId()
		{
			return IsTypeKeyword(la.Type) || (IsIdentifier(la.Type) && IsDeclaredType(la.Value));
		}
		protected bool IsPtrOperator()
		{
			return IsPtrOperator(la.Type) || (la.Type == 76 && PeekAt(1).Type == _LPAR);
		}
		/// <summary>
		/// True at new's placement arguments, "new (args) T".
		/// </summary>
		protected bool IsNewPlacement()
		{
			return la.Type == _LPAR && !IsTypeKeyword(PeekAt(1).Type) && !(IsIdentifier(PeekAt(1).Type) && IsDeclaredType(PeekAt(1).Value) && PeekAt(2).Type == _RPAR);
		}
		protected bool IsGcNewExpression()
		{
			return la.Type == 175;
		}
		protected bool IsSpecialCastExpression()
		{
			return la.Type == 199 || la.Type == 201 || la.Type == 111 || la.Type == 115 || la.Type == 138 || la.Type == 140;
		}
		/// <summary>
		/// True at a constraint keyword that stands alone ("ref class", "value struct").
		/// </summary>
		protected bool IsStandAloneClassModifier()
		{
			return la.Type >= 217 && la.Type <= 222;
		}
		/// <summary>
		/// True at an elaborated type specifier ("class C" used as a type, not declaring one).
		/// </summary>
		protected bool IsElaborated()
		{
			int k = 0;
			while (PeekAt(k).Type == 187 || PeekAt(k).Type == 93 || PeekAt(k).Type == 109)
				k++;
			int keyword = PeekAt(k).Type;
			if (keyword != 103 && keyword != 57 && keyword != 110 && keyword != 55 && !(keyword >= 217 && keyword <= 222) && keyword != 126)
				return false;
			k++;
			while (PeekAt(k).Type == 171 || PeekAt(k).Type == 172)
				k++;
			if (!IsIdentifier(PeekAt(k).Type))
				return false;
			k++;
			while (PeekAt(k).Type == 170 && IsIdentifier(PeekAt(k + 1).Type))
				k += 2;
			int next = PeekAt(k).Type;
			return next != _LCURLY && next != _COLON && next != 171 && next != 172;
		}
		/// <summary>
		/// True at an unnamed bit field, ": width".
		/// </summary>
		protected bool IsBitField()
		{
			return la.Type == _COLON || (IsIdentifier(la.Type) && PeekAt(1).Type == _COLON && PeekAt(2).Type != 170);
		}
		/// <summary>
		/// True when the parenthesis after a declared name holds arguments (an object created by
		/// its constructor, "T x(1, y);") rather than parameters.
		/// </summary>
		protected bool IsConstructorCall()
		{
			if (la.Type != _LPAR || Context is TypeDeclaration)
				return false;
			Token first = PeekAt(1);
			if (first.Type == _RPAR || IsTypeKeyword(first.Type))
				return false;
			if (IsIdentifier(first.Type) && IsDeclaredType(first.Value))
				return false;
			return Context is Method || Context is Statement || Context is Block;
		}
		/// <summary>
		/// True when a class member declaration is the usual one (a declaration specifier and
		/// declarators), not a using declaration, template, generic, event, delegate or property
		/// (property and delegate are names too, keywords where a type follows them).
		/// </summary>
		protected bool IsFirstAlternativeOfMemberDeclaration()
		{
			if (la.Type == 97 && IsTypeStart(1) || IsDelegate(0))
				return false;
			return la.Type != 116 && la.Type != 71 && la.Type != 185 && la.Type != 184 && la.Type != 181;
		}
		/// <summary>
		/// True at the k-th token when it is delegate or __delegate before a type (delegate is a
		/// name too).
		/// </summary>
		protected bool IsDelegate(int k)
		{
			return PeekAt(k).Type == 196 || PeekAt(k).Type == 183 && IsTypeStart(k + 1);
		}
		bool IsTypeStart(int k)
		{
			int type = PeekAt(k).Type;
			return IsTypeKeyword(type) || IsIdentifier(type) || type == 170;
		}
		/// <summary>
		/// True at a constructor's name in a class ("Name(" with the class's name) or at a
		/// constructor defined outside it ("C::C(").
		/// </summary>
		protected bool IsConstructor()
		{
			if (la.Type == 170 || !IsIdentifier(la.Type))
				return false;
			int k = 0;
			string last = la.Value;
			string previous = null;
			while (PeekAt(k + 1).Type == 170 && IsIdentifier(PeekAt(k + 2).Type))
			{
				previous = last;
				last = PeekAt(k + 2).Value;
				k += 2;
			}
			return previous != null && previous == last && PeekAt(k + 1).Type == _LPAR;
		}
		protected bool IsConstructor(string className)
		{
			return la.Value == className && PeekAt(1).Type == _LPAR;
		}
		protected bool IsDestructor()
		{
			if (la.Type == 25)
				return true;
			int k = 0;
			while (IsIdentifier(PeekAt(k).Type) && PeekAt(k + 1).Type == 170)
				k += 2;
			return k > 0 && PeekAt(k).Type == 25;
		}
		protected bool IsDestructor(string className)
		{
			return la.Type == 25 && PeekAt(1).Value == className;
		}
		protected bool IsFunctionDeclaration(CppDeclarator declarator)
		{
			return declarator != null && declarator.IsFunction && !declarator.IsFunctionPointer;
		}
		/// <summary>
		/// True when the function just declared has no body here: what follows its declarator is
		/// ';' or "= 0".
		/// </summary>
		protected bool IsMethodPrototype()
		{
			return la.Type == _SEMI || la.Type == _ASSIGN;
		}
		protected bool ContextIsTypeDeclarationOrSourceFile()
		{
			return Context is TypeDeclaration || Context is SourceFile || Context is Namespace;
		}
		/// <summary>
		/// True for a token no expression goes on with, which error recovery passes over.
		/// </summary>
		protected bool ShouldSkipBadToken(Token token)
		{
			return token != null && token.Type == maxT;
		}
		protected void UpdateFirstExpressionToken(Token token)
		{
			_FirstExpressionToken = token;
		}
		#endregion

		#region Declarations: state the productions share
		/// <summary>
		/// The range of the storage class words (static, extern, ...) before the declaration the
		/// parser is at, for the first element declared after them to take.
		/// </summary>
		protected SourceRange StorageClassRange
		{
			get { return _StorageClassRange; }
			set { _StorageClassRange = value; }
		}
		protected string StorageClassSpecifierString
		{
			get { return _StorageClassSpecifierString; }
			set { _StorageClassSpecifierString = value == null ? String.Empty : value; }
		}
		/// <summary>
		/// The access the members of the innermost type get: the last label read in it, else the
		/// type's own default (public in a struct or union, private in a class).
		/// </summary>
		protected MemberVisibility CurrentMemberVisibility
		{
			get
			{
				if (_MemberVisibilities.Count > 0 && _MemberVisibilities.Peek() != null)
					return (MemberVisibility)_MemberVisibilities.Peek();
				return Context is Struct || Context is Union ? MemberVisibility.Public : MemberVisibility.Private;
			}
			set
			{
				if (_MemberVisibilities.Count > 0)
					_MemberVisibilities.Pop();
				_MemberVisibilities.Push(value);
			}
		}
		/// <summary>
		/// The access label the members of the innermost type come after, null before any.
		/// </summary>
		protected Token CurrentVisibilityToken
		{
			get { return _VisibilityTokens.Count > 0 ? (Token)_VisibilityTokens.Peek() : null; }
			set
			{
				if (_VisibilityTokens.Count > 0)
					_VisibilityTokens.Pop();
				_VisibilityTokens.Push(value);
			}
		}
		/// <summary>
		/// Gives a type declaration the storage class words read before it ("typedef struct").
		/// </summary>
		protected void SetStorageClassSpecifier(LanguageElement element)
		{
			if (element == null || _StorageClassRange.IsEmpty)
				return;
			element.SetRange(SourceRange.Union(element.Range, _StorageClassRange));
			_StorageClassRange = SourceRange.Empty;
		}
		protected bool HasTypedefPrefix(CppDeclarator declarator)
		{
			return declarator != null && declarator.TypeDefToken != null;
		}
		/// <summary>
		/// True when the declaration names a type: a type word, __abstract or __sealed (a class's) or a delegate (a C++/CLI type declared
		/// at namespace scope may have public or private before it), a name after new or gcnew, or a name
		/// that is no declarator of its own (what follows it is a name, '*', '&amp;' or '::').
		/// </summary>
		protected bool HasType(CppDeclarator declarator)
		{
			if (IsTypeKeyword(la.Type) || la.Type == 170 || la.Type == 71 || la.Type == 192 || la.Type == 106 || la.Type == 189 || la.Type == 197)
				return true;
			int k = la.Type == 109 || la.Type == 93 ? 1 : 0;
			if (k == 1 && IsTypeKeyword(PeekAt(1).Type) || IsDelegate(k))
				return true;
			if (!IsIdentifier(la.Type))
				return false;
			if (IsDeclaredType(la.Value) || IsNestedNameSpecifier() || IsTemplateId() || t != null && (t.Type == 66 || t.Type == 175))
				return true;
			int next = PeekAt(1).Type;
			return IsIdentifier(next) || IsPtrOperator(next) || next == 107 || IsCallingConvention(next);
		}
		static bool IsCallingConvention(int type)
		{
			switch (type)
			{
				case 73: case 88: case 95: case 104: case 144: case 186: case 202: case 203: case 204: case 205:
				case 206: case 207: case 208: case 209:
					return true;
			}
			return false;
		}
		/// <summary>
		/// Gives element the attribute sections read before it (those of the declarator, or the
		/// pending ones), and clears the pending ones.
		/// </summary>
		protected void AddAttributes(LanguageElement element)
		{
			AddAttributes(element, _Attributes);
			_Attributes = null;
		}
		protected void AddAttributes(LanguageElement element, LanguageElementCollection attributes)
		{
			CodeElement code = element as CodeElement;
			if (attributes == null)
				return;
			foreach (LanguageElement section in attributes)
			{
				SupportElement support = section as SupportElement;
				if (support != null)
					support.SetTarget(element);
				if (code != null)
					code.AttributeSections.Add(section);
			}
		}
		/// <summary>
		/// What a const or volatile qualifier makes of a type.
		/// </summary>
		protected CppDeclaratorType SetDeclarator(ConstVolatileQualifier qualifier)
		{
			if (qualifier == null)
				return CppDeclaratorType.Variable;
			if (qualifier.IsConst && qualifier.IsVolatile)
				return CppDeclaratorType.ConstVolatile;
			if (qualifier.IsConst)
				return CppDeclaratorType.Const;
			if (qualifier.IsVolatile)
				return CppDeclaratorType.Volatile;
			return CppDeclaratorType.Variable;
		}
		protected void SetConstVolatile(PostfixDeclarator declarator, ConstVolatileQualifier qualifier)
		{
			if (declarator != null)
				declarator.MemberType = SetDeclarator(qualifier);
		}
		protected void SetConstVolatileQualifier(FunctionPointerTypeReference type, ConstVolatileQualifier qualifier)
		{
			if (type != null && qualifier != null)
				type.IsConst = qualifier.IsConst;
		}
		/// <summary>
		/// Gives member the specifier words of its declarator (static, virtual, inline, ...).
		/// </summary>
		protected void WritePrefixFlags(CppDeclarator declarator, AccessSpecifiedElement member)
		{
			if (declarator == null || member == null)
				return;
			member.IsStatic = declarator.StaticToken != null;
			member.IsVirtual = declarator.VirtualToken != null;
			member.IsInline = declarator.InlineToken != null;
			member.IsExplicit = declarator.ExplicitToken != null;
			member.IsFriend = declarator.FriendToken != null;
			member.IsAbstract = declarator.AbstractToken != null || declarator.IsNullBody;
			member.IsSealed = declarator.SealedToken != null;
			member.IsOverride = declarator.OverrideToken != null || declarator.IsOverriding;
			member.IsNew = declarator.NewToken != null;
			member.IsTypeDef = declarator.TypeDefToken != null;
			if (declarator.IsMemberFunctionConst)
				member.IsConst = true;
		}
		/// <summary>
		/// Widens member's range back to its static or virtual word.
		/// </summary>
		protected void SetStaticVirtualRanges(LanguageElement member, CppDeclarator declarator)
		{
			if (member == null || declarator == null)
				return;
			if (declarator.StaticToken != null)
				member.SetRange(AdditionRange(declarator.StaticToken, member));
			if (declarator.VirtualToken != null)
				member.SetRange(AdditionRange(declarator.VirtualToken, member));
		}
		protected void SetStaticVirtual(AccessSpecifiedElement member)
		{
			if (member == null)
				return;
			if (_StaticToken != null)
			{
				member.IsStatic = true;
				member.SetRange(AdditionRange(_StaticToken, member));
			}
			if (_VirtualToken != null)
			{
				member.IsVirtual = true;
				member.SetRange(AdditionRange(_VirtualToken, member));
			}
			_StaticToken = null;
			_VirtualToken = null;
		}
		/// <summary>
		/// The names a member's "= Base::f, I::g" says it overrides.
		/// </summary>
		protected void AddOverridenList(MemberWithParameters member, CppDeclarator declarator)
		{
			if (member == null || declarator == null)
				return;
			foreach (object item in declarator.OverrideList)
			{
				Expression name = item as Expression;
				if (name != null)
					member.AddDetailNode(name);
			}
		}
		#endregion

		#region Declarations: types and names
		/// <summary>
		/// The type the declarator makes of its base type: each pointer, reference, handle and
		/// array part of it in turn, a const before the type included.
		/// </summary>
		protected TypeReferenceExpression GetFullType(CppDeclarator declarator, TypeReferenceExpression type)
		{
			if (type == null || declarator == null)
				return type;
			TypeReferenceExpression result = type;
			if (declarator.ForwardBaseType == CppDeclaratorType.Const || declarator.ForwardBaseType == CppDeclaratorType.ConstVolatile)
				result.IsConst = true;
			foreach (object branch in declarator.NestedList)
			{
				ArrayList parts = branch as ArrayList;
				if (parts != null)
					result = GetTypeFromPtrOperator(result, parts);
			}
			if (declarator.IsFunctionPointer)
				result = ConvertToFunctionPointer(result, declarator.ParameterCollection);
			return result;
		}
		/// <summary>
		/// The type that pointer, reference, handle and array parts make of type, in their order.
		/// </summary>
		protected TypeReferenceExpression GetTypeFromPtrOperator(TypeReferenceExpression type, ArrayList parts)
		{
			if (type == null || parts == null)
				return type;
			TypeReferenceExpression result = type;
			foreach (object item in parts)
			{
				PostfixDeclarator part = item as PostfixDeclarator;
				if (part == null)
					continue;
				TypeReferenceExpression outer;
				if (part.TypeValue == TypeReferenceType.Array)
				{
					ExpressionCollection bounds = new ExpressionCollection();
					if (part.Size != null)
						bounds.Add(part.Size);
					outer = new TypeReferenceExpression(result, part.Rank < 1 ? 1 : part.Rank, bounds);
				}
				else
					outer = new TypeReferenceExpression(result, part.TypeValue == TypeReferenceType.Managed ? TypeReferenceType.Pointer : part.TypeValue);
				outer.Name = result.Name;
				outer.IsManaged = part.IsManaged;
				if (part.GCType != GCReferenceType.None)
					outer.GCType = part.GCType;
				if (part.MemberType == CppDeclaratorType.Const || part.MemberType == CppDeclaratorType.ConstVolatile)
					outer.IsConst = true;
				outer.SetRange(part.RangeValue.IsEmpty ? result.Range : AdditionRange(result, part.RangeValue));
				result = outer;
			}
			return result;
		}
		/// <summary>
		/// An array part "[n]" (or "__gc[,]") of a declarator.
		/// </summary>
		protected PostfixDeclarator CreatePostfixDeclarator(GCReferenceType gcType, int rank, Token start, Expression size, bool convert)
		{
			PostfixDeclarator result = new PostfixDeclarator();
			result.TypeValue = TypeReferenceType.Array;
			result.GCType = gcType;
			result.IsManaged = gcType != GCReferenceType.None;
			result.Rank = convert ? rank : 1;
			result.Size = size;
			result.RangeValue = GetRange(start, t);
			return result;
		}
		/// <summary>
		/// The type of a pointer to a function returning type, with its parameters.
		/// </summary>
		protected TypeReferenceExpression ConvertToFunctionPointer(TypeReferenceExpression type, LanguageElementCollection parameters)
		{
			FunctionPointerTypeReference result = new FunctionPointerTypeReference();
			result.Name = type == null ? String.Empty : type.Name;
			if (type != null)
			{
				result.ReturnType = type;
				result.SetRange(type.Range);
			}
			if (parameters != null)
				foreach (LanguageElement parameter in parameters)
					result.AddParameter(parameter);
			return result;
		}
		protected TypeReferenceExpression ConvertToFunctionPointer(CppDeclarator declarator, TypeReferenceExpression type)
		{
			if (declarator == null || !declarator.IsFunctionPointer)
				return type;
			return ConvertToFunctionPointer(type, declarator.ParameterCollection);
		}
		/// <summary>
		/// The pointer parts of a function pointer's declarator, "(*f)" or "(__stdcall *f)".
		/// </summary>
		protected ArrayList GetFunctionPointerModifiers(ArrayList nestedList)
		{
			ArrayList result = new ArrayList();
			if (nestedList != null)
				foreach (object branch in nestedList)
					if (branch is ArrayList)
						result.AddRange((ArrayList)branch);
			return result;
		}
		/// <summary>
		/// A reference to a qualified name: the nested name specifier with name after it, and "::"
		/// at the global scope's start.
		/// </summary>
		protected Expression GetElementReference(Token globalToken, Expression qualifier, Expression name)
		{
			if (name == null)
				return qualifier;
			if (qualifier == null)
			{
				if (globalToken != null)
					name.SetRange(GetRange(globalToken, name));
				return name;
			}
			ReferenceExpressionBase reference = name as ReferenceExpressionBase;
			if (reference != null && reference.Qualifier == null)
			{
				reference.Qualifier = qualifier;
				reference.SetRange(GetRange(globalToken != null ? (object)globalToken : qualifier, name));
				return reference;
			}
			CppQualifiedElementReference result = new CppQualifiedElementReference(qualifier, name.Name, name.NameRange);
			result.SetRange(GetRange(globalToken != null ? (object)globalToken : qualifier, name));
			return result;
		}
		/// <summary>
		/// A type named by a qualified name, "::N::T".
		/// </summary>
		protected TypeReferenceExpression GetTypeReference(Token globalToken, Expression qualifier, Expression name)
		{
			if (name == null)
				return qualifier as TypeReferenceExpression;
			TypeReferenceExpression result = name as TypeReferenceExpression;
			if (result == null)
			{
				result = new TypeReferenceExpression(name.Name, name.Range);
				result.NameRange = name.NameRange;
				CopyTypeArguments(name as ReferenceExpressionBase, result);
			}
			if (qualifier != null)
				result.Qualifier = qualifier;
			object start = globalToken != null ? (object)globalToken : (qualifier != null ? (object)qualifier : name);
			result.SetRange(GetRange(start, name));
			return result;
		}
		/// <summary>
		/// Hangs the name a "template" keyword marks under it; the name when there is none.
		/// </summary>
		protected Expression SetTemplateExpressionSource(TemplateExpression template, Expression name)
		{
			if (template == null || name == null)
				return name;
			name.SetRange(GetRange(template, name));
			return name;
		}
		protected void SetTypeArguments(ReferenceExpressionBase reference, ArrayList arguments)
		{
			if (reference == null || arguments == null)
				return;
			foreach (object argument in arguments)
			{
				TypeReferenceExpression type = argument as TypeReferenceExpression;
				if (type == null && argument is Expression)
				{
					Expression expression = (Expression)argument;
					type = new TypeReferenceExpression(expression.ToString(), expression.Range);
				}
				if (type != null)
					reference.AddTypeArgument(type);
			}
		}
		protected void CopyTypeArguments(ReferenceExpressionBase source, ReferenceExpressionBase target)
		{
			if (source == null || target == null || source == target)
				return;
			foreach (TypeReferenceExpression argument in source.TypeArguments)
				target.AddTypeArgument((TypeReferenceExpression)argument.Clone());
		}
		/// <summary>
		/// Puts a template's or generic's parameters on its modifier or parameter.
		/// </summary>
		protected void SetTemplateParameters(LanguageElementCollection parameters, TemplateModifier modifier)
		{
			if (parameters == null || modifier == null)
				return;
			foreach (LanguageElement parameter in parameters)
			{
				modifier.AddParameter(parameter);
				if (parameter is TemplateParameter)
					DeclareType(parameter.Name, modifier);
			}
		}
		protected void SetTemplateParameters(LanguageElementCollection parameters, TemplateParameter owner)
		{
			if (parameters == null || owner == null)
				return;
			foreach (LanguageElement parameter in parameters)
				owner.AddDetailNode(parameter);
		}
		/// <summary>
		/// Gives element the generic modifier read before it, "generic &lt;class T&gt;".
		/// </summary>
		protected void LinkGeneric(LanguageElement element)
		{
			AccessSpecifiedElement declaration = element as AccessSpecifiedElement;
			if (declaration == null || _GenericModifier == null)
				return;
			declaration.SetGenericModifier(_GenericModifier);
			_GenericModifier = null;
		}
		#endregion

		#region Declarations: namespaces
		protected Namespace GetNamespace(Token name)
		{
			Namespace result = new Namespace(name == null ? String.Empty : name.Value);
			if (name != null)
				result.NameRange = name.Range;
			return result;
		}
		protected NamespaceReference GetNamespaceReference(Token alias, string name, ElementReferenceExpression expression)
		{
			NamespaceReference result = alias == null ? new NamespaceReference(name) : new NamespaceReference(alias.Value, name);
			if (expression != null)
				result.NameRange = expression.Range;
			return result;
		}
		/// <summary>
		/// Records "namespace alias = N;" in the file's aliases.
		/// </summary>
		protected void SetAliases(string name, Token alias, Expression expression)
		{
			SourceFile file = RootNode as SourceFile;
			if (file == null || alias == null || name == null)
				return;
			file.AliasList[alias.Value] = name;
			if (expression != null)
				file.AliasHash[alias.Value] = expression;
		}
		/// <summary>
		/// "using namespace N;": a namespace reference in the context, from "using" to ';'.
		/// </summary>
		protected void ProcessUsingNamespaceDirective(string name, ElementReferenceExpression expression, Token usingToken)
		{
			NamespaceReference reference = GetNamespaceReference(null, name, expression);
			reference.SetRange(GetRange(usingToken, t));
			AddNode(reference);
			SourceFile file = RootNode as SourceFile;
			if (file != null && name != null && !file.UsingList.ContainsKey(name))
				file.UsingList.Add(name, reference);
		}
		protected UsingDeclaration GetUsingDeclaration(Expression reference)
		{
			return new UsingDeclaration(reference);
		}
		/// <summary>
		/// Nothing to record for a namespace: a name qualified by one is read by its "::".
		/// </summary>
		protected void AddNamespaceToDeclaredList(Namespace space)
		{
		}
		#endregion

		#region Declarations: members
		static string NameOf(Expression name)
		{
			return name == null || name.Name == null ? String.Empty : name.Name.Trim();
		}
		void SetMember(Member member, CppDeclarator declarator, TypeReferenceExpression type, Expression name)
		{
			member.Name = NameOf(name);
			if (name != null)
			{
				member.NameRange = name.NameRange.IsEmpty ? name.Range : name.NameRange;
				ReferenceExpressionBase reference = name as ReferenceExpressionBase;
				if (reference != null && reference.Qualifier != null)
					member.NameQualifier = (Expression)reference.Qualifier.Clone();
			}
			if (type != null)
			{
				member.MemberTypeReference = type;
				member.TypeRange = type.Range;
				if (member is BaseVariable)
					((BaseVariable)member).SetFullTypeName(GetFullTypeName(type.ToString()));
			}
			WritePrefixFlags(declarator, member);
			object start = !declarator.RangePrefix.IsEmpty ? (object)declarator.RangePrefix : type != null && !type.Range.IsEmpty ? (object)type : name;
			member.SetRange(GetRange(start, t));
		}
		void SetParameters(MemberWithParameters member, CppDeclarator declarator)
		{
			if (declarator.ParameterCollection != null)
				foreach (LanguageElement parameter in declarator.ParameterCollection)
				{
					Param param = parameter as Param;
					if (param != null)
						member.AddParameter(param);
				}
			if (!declarator.ParamOpenRange.IsEmpty && !declarator.ParamCloseRange.IsEmpty)
				member.SetParensRange(declarator.ParamOpenRange, declarator.ParamCloseRange);
		}
		/// <summary>
		/// A function with a body: its name (the last part of a qualified one, the class before it
		/// its name qualifier), return type, parameters and specifiers; no return type makes a
		/// constructor.
		/// </summary>
		protected Method GetMethod(CppDeclarator declarator, TypeReferenceExpression returnType, Expression name)
		{
			return FillMethod(new Method(), declarator, returnType, name);
		}
		/// <summary>
		/// A function declared without a body.
		/// </summary>
		protected Method GetMethodPrototype(CppDeclarator declarator, TypeReferenceExpression returnType, Expression name)
		{
			return FillMethod(new MethodPrototype(), declarator, returnType, name);
		}
		Method FillMethod(Method method, CppDeclarator declarator, TypeReferenceExpression returnType, Expression name)
		{
			SetMember(method, declarator, returnType, name);
			SetParameters(method, declarator);
			string methodName = method.Name;
			if (returnType == null && methodName.Length > 0 && methodName[0] != '~' && methodName[0] != '!' && !methodName.StartsWith("operator"))
				method.IsConstructor = true;
			else if (returnType != null && (returnType.HasElementType || returnType.Name != "void"))
				method.MethodType = MethodTypeEnum.Function;
			if (_IsClassOperator)
			{
				method.IsClassOperator = true;
				_IsClassOperator = false;
			}
			if (_IsConversionOperator)
			{
				method.IsExplicitCast = true;
				_IsConversionOperator = false;
			}
			return method;
		}
		/// <summary>
		/// A variable (a field, a local, a global): with an initializer an initialized variable,
		/// a const one of it a constant.
		/// </summary>
		protected BaseVariable CreatorVariable(CppDeclarator declarator, TypeReferenceExpression type, string typeName, Expression name, Expression initializer, SourceRange initializerRange)
		{
			BaseVariable result;
			bool isConst = declarator.ForwardBaseType == CppDeclaratorType.Const || declarator.BackwardBaseType == CppDeclaratorType.Const || (type != null && type.IsConst && type.TypeReferenceType == TypeReferenceType.None);
			if (initializer != null && isConst)
			{
				Const constant = new Const();
				constant.Expression = initializer;
				result = constant;
			}
			else if (initializer != null)
			{
				InitializedVariable initialized = new InitializedVariable();
				initialized.Expression = initializer;
				result = initialized;
			}
			else
				result = new Variable();
			SetMember(result, declarator, type, name);
			if (isConst)
				result.IsConst = true;
			result.IsMutable = declarator.IsMutable;
			result.IsAuto = declarator.IsAuto;
			result.IsRegister = declarator.IsRegister;
			return result;
		}
		/// <summary>
		/// A parameter, named or not, with its type.
		/// </summary>
		protected Param CreateParameter(CppDeclarator declarator, TypeReferenceExpression type, string typeName, string name, Expression initializer, Expression nameExpression)
		{
			Param result = new Param(typeName, name);
			if (type != null)
			{
				result.MemberTypeReference = type;
				result.TypeRange = type.Range;
				result.SetFullTypeName(GetFullTypeName(type.ToString()));
			}
			if (nameExpression != null)
				result.NameRange = nameExpression.Range;
			if (initializer != null)
				result.AddDetailNode(initializer);
			return result;
		}
		protected BaseVariable GetBitField(CppDeclarator declarator, TypeReferenceExpression type, string typeName, Token name, Expression width)
		{
			BitFieldVariable result = new BitFieldVariable(name == null ? String.Empty : name.Value);
			if (type != null)
			{
				result.MemberTypeReference = type;
				result.TypeRange = type.Range;
			}
			if (name != null)
				result.NameRange = name.Range;
			if (width != null)
				result.AddDetailNode(width);
			WritePrefixFlags(declarator, result);
			return result;
		}
		Accessor FillAccessor(Accessor accessor, CppDeclarator declarator, TypeReferenceExpression type, Expression name)
		{
			SetMember(accessor, declarator, type, name);
			SetParameters(accessor, declarator);
			return accessor;
		}
		protected Accessor GetAccessorGet(CppDeclarator declarator, TypeReferenceExpression type, Expression name)
		{
			return FillAccessor(new Get(), declarator, type, name);
		}
		protected Accessor GetAccessorSet(CppDeclarator declarator, TypeReferenceExpression type, Expression name)
		{
			return FillAccessor(new Set(), declarator, type, name);
		}
		protected Accessor GetAccessorAdd(CppDeclarator declarator, TypeReferenceExpression type, Expression name)
		{
			return FillAccessor(new EventAdd(), declarator, type, name);
		}
		protected Accessor GetAccessorRemove(CppDeclarator declarator, TypeReferenceExpression type, Expression name)
		{
			return FillAccessor(new EventRemove(), declarator, type, name);
		}
		protected Accessor GetAccessorRaise(CppDeclarator declarator, TypeReferenceExpression type, Expression name)
		{
			return FillAccessor(new EventRaise(), declarator, type, name);
		}
		/// <summary>
		/// A C++/CLI property, opened as the context with a visibility scope of its own (the
		/// caller closes both after its accessors).
		/// </summary>
		protected Property CreateProperty(TypeReferenceExpression type, Expression name, SourceRange start)
		{
			if (name == null)
				return null;
			Property result = new Property();
			result.Name = NameOf(name);
			result.NameRange = name.Range;
			if (type != null)
			{
				result.MemberTypeReference = type;
				result.TypeRange = type.Range;
			}
			result.Visibility = CurrentMemberVisibility;
			if (CurrentVisibilityToken != null)
				result.SetVisibility(CurrentMemberVisibility, CurrentVisibilityToken);
			SetStaticVirtual(result);
			result.SetRange(GetRange(start, t));
			OpenContext(result);
			_MemberVisibilities.Push(null);
			_VisibilityTokens.Push(null);
			return result;
		}
		/// <summary>
		/// A property whose accessors are all abstract is abstract.
		/// </summary>
		protected void CheckPropertyForAbstract(Property property)
		{
			if (property == null)
				return;
			bool any = false;
			foreach (LanguageElement node in property.Nodes)
			{
				Accessor accessor = node as Accessor;
				if (accessor == null)
					continue;
				if (!accessor.IsAbstract)
					return;
				any = true;
			}
			if (any)
				property.IsAbstract = true;
		}
		protected void CreatePropertyIndexerParam(TypeReferenceExpression type, LanguageElementCollection indexers)
		{
			if (type == null || indexers == null)
				return;
			Param result = new Param(type.ToString(), String.Empty);
			result.MemberTypeReference = type;
			result.TypeRange = type.Range;
			result.SetRange(type.Range);
			indexers.Add(result);
		}
		/// <summary>
		/// A delegate declaration, added to the context.
		/// </summary>
		protected DelegateDefinition GetDelegate(TypeReferenceExpression type, Expression name, CppDeclarator declarator, Token visibilityToken, MemberVisibility visibility, SourceRange start, SourceRange end)
		{
			if (name == null)
				return null;
			DelegateDefinition result = new DelegateDefinition();
			result.Name = NameOf(name);
			result.NameRange = name.Range;
			if (type != null)
			{
				result.MemberTypeReference = type;
				result.TypeRange = type.Range;
			}
			if (declarator != null)
				SetParameters(result, declarator);
			if (visibilityToken != null)
				result.SetVisibility(visibility, visibilityToken);
			result.SetRange(GetRange(start, end));
			AddNode(result);
			DeclareType(result.Name, Context);
			return result;
		}
		#endregion

		#region Expressions
		protected Expression GetPrimitiveExpression(Token token, PrimitiveType type)
		{
			PrimitiveExpression result = new PrimitiveExpression(token.Value, token.Range);
			result.PrimitiveType = type;
			switch (type)
			{
				case PrimitiveType.Int32:
				case PrimitiveType.UInt32:
				case PrimitiveType.Int64:
				case PrimitiveType.UInt64:
					long number;
					string digits = token.Value.TrimEnd('u', 'U', 'l', 'L');
					if (digits.StartsWith("0x") || digits.StartsWith("0X"))
					{
						if (long.TryParse(digits.Substring(2), System.Globalization.NumberStyles.HexNumber, null, out number))
							result.PrimitiveValue = number;
					}
					else if (long.TryParse(digits, out number))
						result.PrimitiveValue = number <= int.MaxValue && number >= int.MinValue && type == PrimitiveType.Int32 ? (object)(int)number : number;
					break;
				case PrimitiveType.Double:
				case PrimitiveType.Single:
					double real;
					if (double.TryParse(token.Value.TrimEnd('f', 'F', 'l', 'L'), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out real))
						result.PrimitiveValue = real;
					break;
			}
			return result;
		}
		protected Expression GetPrimitiveForStringLiteral(string value, SourceRange range)
		{
			PrimitiveExpression result = new PrimitiveExpression(value, range);
			result.PrimitiveType = PrimitiveType.String;
			return result;
		}
		protected Expression GetBinaryExpression(Expression left, Token operatorToken, Expression right)
		{
			BinaryOperatorExpression result = new BinaryOperatorExpression(left, operatorToken.Value, right);
			result.OperatorRange = operatorToken.Range;
			result.SetRange(GetRange(left, right != null ? (object)right : operatorToken));
			return result;
		}
		protected Expression GetRelationalOperation(Expression left, Token operatorToken, Expression right)
		{
			RelationalOperator relation = RelationalOperator.None;
			switch (operatorToken.Value)
			{
				case "==": relation = RelationalOperator.Equality; break;
				case "!=": relation = RelationalOperator.Inequality; break;
				case "<": relation = RelationalOperator.LessThan; break;
				case ">": relation = RelationalOperator.GreaterThan; break;
				case "<=": relation = RelationalOperator.LessOrEqual; break;
				case ">=": relation = RelationalOperator.GreaterOrEqual; break;
			}
			RelationalOperation result = new RelationalOperation(left, relation, right);
			result.OperatorRange = operatorToken.Range;
			result.SetRange(GetRange(left, right != null ? (object)right : operatorToken));
			return result;
		}
		protected Expression GetLogicalOperation(Expression left, LogicalOperator logicalOperator, Expression right, Token operatorToken)
		{
			LogicalOperation result = new LogicalOperation(left, logicalOperator, right);
			if (operatorToken != null)
				result.OperatorRange = operatorToken.Range;
			result.SetRange(GetRange(left, right != null ? (object)right : operatorToken));
			return result;
		}
		protected Expression GetAssignmentExpression(Expression left, Token operatorToken, AssignmentOperatorType operatorType, Expression right)
		{
			AssignmentExpression result = new AssignmentExpression(left, operatorType, right);
			if (operatorToken != null)
				result.OperatorRange = operatorToken.Range;
			result.SetRange(GetRange(left, right != null ? (object)right : operatorToken));
			SetElementReferenceModified(left);
			return result;
		}
		/// <summary>
		/// The unary operation the operator token makes of operand: ++ and -- before it, !, &amp;
		/// (address of), and the arithmetic ones.
		/// </summary>
		protected Expression GetExpressionForUnaryOperation(Token operatorToken, Expression operand)
		{
			Expression result;
			switch (operatorToken.Type)
			{
				case 51:
					result = new UnaryIncrement(operand, false);
					SetElementReferenceModified(operand);
					break;
				case 52:
					result = new UnaryDecrement(operand, false);
					SetElementReferenceModified(operand);
					break;
				case 24:
					result = new LogicalInversion(operand);
					break;
				case 22:
					result = new AddressOfExpression(operand);
					break;
				default:
					result = new UnaryOperatorExpression(operatorToken.Value, operand, false);
					break;
			}
			result.Name = operatorToken.Value;
			result.SetRange(GetRange(operatorToken, operand != null ? (object)operand : operatorToken));
			return result;
		}
		/// <summary>
		/// A call of method with arguments, the closing parenthesis its end.
		/// </summary>
		protected Expression GetMethodCallExpression(Expression method, ExpressionCollection arguments, Token closeParen, SourceRange parensRange)
		{
			if (method == null)
				return null;
			Expression target = method;
			ElementReferenceExpression plain = method as ElementReferenceExpression;
			if (plain != null && plain.Qualifier == null)
			{
				MethodReferenceExpression reference = new MethodReferenceExpression(plain.Name);
				reference.NameRange = plain.NameRange;
				reference.SetRange(plain.Range);
				CopyTypeArguments(plain, reference);
				target = reference;
			}
			MethodCallExpression result = new MethodCallExpression(target);
			if (arguments != null)
				foreach (Expression argument in arguments)
					if (argument != null)
						result.AddArgument(argument);
			result.ParensRange = parensRange;
			result.Name = method.Name;
			result.NameRange = method.NameRange;
			result.SetRange(GetRange(method, closeParen));
			return result;
		}
		/// <summary>
		/// What of a member access's left side is not yet a node of the access: nothing when its
		/// qualifier holds it already.
		/// </summary>
		protected Expression GetUnderlyingExpression(Expression left, ReferenceExpressionBase right)
		{
			if (left == null || left.Parent != null)
				return null;
			return left;
		}
		/// <summary>
		/// Marks a reference that an assignment or increment writes.
		/// </summary>
		protected void SetElementReferenceModified(Expression expression)
		{
			ElementReferenceExpression reference = expression as ElementReferenceExpression;
			if (reference != null)
				reference.IsModified = true;
		}
		#endregion
	}
}
