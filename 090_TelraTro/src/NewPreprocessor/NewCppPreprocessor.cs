using System;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.StructuralParser.Language.Preprocessing;
using TelraTro.CppCompileUnit;
using TelraTro.CppParser;
using TelraTro.CppScanner;

namespace TelraTro.NewPreprocessor
{
	/// <summary>
	/// The syntax errors of the preprocessor's directives.
	/// </summary>
	public class CppPreprocessorErrors : ParserErrorsBase
	{
		protected override string GetSyntaxErrorText(int n)
		{
			switch (n)
			{
				case NewCppPreprocessor.ErrName: return "name expected";
				case NewCppPreprocessor.ErrParen: return "')' expected";
				case NewCppPreprocessor.ErrOperand: return "invalid constant expression";
				case NewCppPreprocessor.ErrEndif: return "#endif without #if";
			}
			return "error " + n;
		}
	}

	/// <summary>
	/// The C++ preprocessor: reads a directive where the scanner meets one and does what it says
	/// (#define and #undef change the compile unit's macros; #if, #ifdef, #ifndef, #elif, #else and
	/// #endif pass over the text of the branches not taken; #include parses the header it names;
	/// #pragma region marks a region; #using notes the assembly; #line and #error are read over),
	/// and evaluates the constant expression of an #if, macros and defined(name) in it expanded.
	/// </summary>
	public class NewCppPreprocessor : CppPreprocessorBase
	{
		internal const int ErrName = 1, ErrParen = 2, ErrOperand = 3, ErrEndif = 4;
		Token _Directive;
		const int EOL = 1, Identifier = 6, IntegerLiteral = 2, CharacterLiteral = 4, LParen = 12, RParen = 13, Comma = 7;

		public NewCppPreprocessor(CompileUnit unit)
			: base(unit)
		{
		}
		public NewCppPreprocessor(CompileUnit unit, string fileName)
			: base(unit, fileName)
		{
		}
		/// <summary>
		/// The preprocessor chooses by the directive's token, so it needs only the set of end of
		/// file (set 0 of a generated parser).
		/// </summary>
		protected override bool[,] CreateSetArray()
		{
			bool[,] set = new bool[1, CppScanner.CppScanner.MaxT + 3];
			set[0, 0] = true;
			return set;
		}
		/// <summary>
		/// The next token: one of a macro expansion first, then the scanner's.
		/// </summary>
		protected override void Get()
		{
			t = la;
			if (MacrosQueue != null && MacrosQueue.Count > 0)
				la = (Token)MacrosQueue.Dequeue();
			else
				la = scanner.Scan();
		}
		/// <summary>
		/// Reads the directive token begins, or, for a token of an expression, evaluates the
		/// expression into LastEvaluatedExpression; gives the token after it.
		/// </summary>
		protected override Token ApplyStartRule(Token token)
		{
			la = token;
			_Directive = token;
			switch ((TokenType)token.Type)
			{
				case TokenType.TOKEN_ppDefine:
					PreprocessDefineDirective();
					break;
				case TokenType.TOKEN_ppUndef:
					Get();
					if (la.Type == Identifier)
					{
						FileCompileUnit.UnDefineLocal(la.Value);
						UndefDirective undef = new UndefDirective();
						undef.Symbol = la.Value;
						undef.Name = la.Value;
						undef.NameRange = la.Range;
						undef.SetRange(new SourceRange(token.Range.Start, la.Range.End));
						AddDirective(undef);
						Get();
					}
					else
						SynErr(ErrName);
					SkipLine();
					break;
				case TokenType.TOKEN_ppIfdef:
				case TokenType.TOKEN_ppIfndef:
				{
					bool negate = token.Type == (int)TokenType.TOKEN_ppIfndef;
					Get();
					bool value = false;
					if (la.Type == Identifier)
					{
						AddDependsDefinedSymbol(la.Value);
						value = Defined(la.Value);
						Get();
					}
					else
						SynErr(ErrName);
					SkipLine();
					Branch(negate ? !value : value);
					break;
				}
				case TokenType.TOKEN_ppIf:
					Get();
					Branch(Condition());
					break;
				case TokenType.TOKEN_ppElif:
				case TokenType.TOKEN_ppElse:
					// reached at the end of a branch that was taken: the rest of the #if is passed
					// over
					SkipLine();
					SkipToEndif();
					break;
				case TokenType.TOKEN_ppEndif:
					if (IfConditions.Count > 0)
						IfConditions.Pop();
					else
						SynErr(ErrEndif);
					Get();
					SkipLine();
					break;
				case TokenType.TOKEN_ppInclude:
				{
					ShouldReturnPpToken = true;
					Get();
					string name = la.Value == null ? String.Empty : la.Value.Trim();
					InIncludeDirective = false;
					Get();
					if (name.Length > 0)
					{
						AddIncludeFile(name);
						ProcessInclude(name, name[0] == '<');
					}
					SkipLine();
					break;
				}
				case TokenType.TOKEN_ppAssembly:
				{
					ShouldReturnPpToken = true;
					Get();
					string name = la.Value == null ? String.Empty : la.Value.Trim();
					Get();
					if (name.Length > 2)
						AddAssemblyFile(GetIncludeFileName(name));
					SkipLine();
					break;
				}
				case TokenType.TOKEN_ppPragma:
					Pragma(token);
					break;
				case TokenType.TOKEN_ppLine:
				case TokenType.TOKEN_ppError:
				case TokenType.TOKEN_ppRegion:
				case TokenType.TOKEN_ppEndregion:
					ShouldReturnPpToken = true;
					Get();
					Get();
					SkipLine();
					break;
				default:
					LastEvaluatedExpression = ConstantExpression();
					return la;
			}
			return la;
		}
		/// <summary>
		/// "#define NAME body" or "#define NAME(a, b) body": the macro goes to the compile unit (and
		/// the cache), the body read as the rest of the line.
		/// </summary>
		protected override void PreprocessDefineDirective()
		{
			Get();
			if (la.Type != Identifier && !CppScanner.CppScanner.IsKeyword(la.Value))
			{
				SynErr(ErrName);
				SkipLine();
				return;
			}
			Token name = la;
			ParamsStringCollection parameters = null;
			// a '(' right after the name, with no space, makes a function-like macro
			if (scanner.GetCurrentChar() == '(')
			{
				parameters = new ParamsStringCollection();
				Get();
				Get();
				while (la.Type != RParen && la.Type != EOL && la.Type != 0)
				{
					if (la.Type == Identifier || la.Type == 173)
						parameters.Add(la.Type == 173 ? "__VA_ARGS__" : la.Value);
					Get();
				}
				if (la.Type != RParen)
					SynErr(ErrParen);
			}
			ShouldReturnPpToken = true;
			Get();
			string body = la.Type == CppScanner.CppScanner.OTHERPPTOKEN ? la.Value.Trim() : String.Empty;
			Token bodyToken = la.Type == CppScanner.CppScanner.OTHERPPTOKEN ? la : null;
			ShouldReturnPpToken = false;
			DefineBase define = parameters == null ? (DefineBase)new DefineConst(body) : new DefineMacro(body, parameters);
			define.NameRange = name.Range;
			define.Path = CppSourceFile == null ? null : CppSourceFile.FilePath;
			FileCompileUnit.DefineLocal(name.Value, define, name.Range, define.Path);
			AddDefineDeclarationToCache(define, name.Value);
			DefineDirective directive = new DefineDirective();
			directive.Name = name.Value;
			directive.NameRange = name.Range;
			directive.Expression = body.Length > 0 ? body : null;
			directive.Params = parameters;
			directive.SetRange(new SourceRange(_Directive.Range.Start, bodyToken != null && body.Length > 0 ? bodyToken.Range.End : t.Range.End));
			AddDirective(directive);
			if (bodyToken != null)
				PrePreprocessMacroDefinition(bodyToken);
			if (bodyToken != null)
				Get();
			SkipLine();
		}
		/// <summary>
		/// Puts a directive the file holds into its tree of directives (where the parser is at).
		/// </summary>
		void AddDirective(CompilerDirective directive)
		{
			if (_PreProcessContext != null)
				_PreProcessContext.AddNode(directive);
		}
		/// <summary>
		/// "#pragma region name" and "#pragma endregion" open and close a region; any other pragma
		/// is read over.
		/// </summary>
		void Pragma(Token pragma)
		{
			bool region = IsRegion();
			bool endRegion = !region && IsEndRegion();
			ShouldReturnPpToken = true;
			Get();
			string text = la.Value == null ? String.Empty : la.Value.Trim();
			Token line = la;
			Get();
			if (region || endRegion)
				SetRegion(pragma, line, text, region);
			SkipLine();
		}
		void SetRegion(Token pragma, Token line, string text, bool open)
		{
			SourceFile file = CppSourceFile;
			if (file == null)
				return;
			if (open)
			{
				RegionDirective region = new RegionDirective();
				string name = text.StartsWith("region") ? text.Substring("region".Length).Trim() : text;
				region.Name = name;
				region.SetRange(new SourceRange(pragma.Range.Start, line.Range.End));
				RegionDirective parent = _RegionElement != null ? _RegionElement : file.RegionRootNode;
				parent.AddNode(region);
				_RegionElement = region;
			}
			else if (_RegionElement != null)
			{
				_RegionElement.SetRange(new SourceRange(_RegionElement.Range.Start, line.Range.End));
				_RegionElement = _RegionElement.Parent as RegionDirective;
				if (_RegionElement == file.RegionRootNode)
					_RegionElement = null;
			}
		}
		/// <summary>
		/// Leaves the lookahead on the end of the directive's line.
		/// </summary>
		void SkipLine()
		{
			ShouldReturnPpToken = false;
			while (la.Type != EOL && la.Type != 0)
				Get();
		}
		/// <summary>
		/// After an #if's condition: a true one is taken (the text goes on to the parser); a false
		/// one passes over its branch to the #elif, #else or #endif that ends it.
		/// </summary>
		void Branch(bool value)
		{
			if (value)
			{
				IfConditions.Push(true);
				return;
			}
			while (true)
			{
				la = scanner.Scan();
				IfWaitEndIf();
				if (la == null || la.Type == 0)
					return;
				if (la.Type == (int)TokenType.TOKEN_ppElse)
				{
					Get();
					SkipLine();
					IfConditions.Push(true);
					return;
				}
				if (la.Type == (int)TokenType.TOKEN_ppElif)
				{
					Get();
					if (Condition())
					{
						IfConditions.Push(true);
						return;
					}
					continue;
				}
				// #endif
				Get();
				SkipLine();
				return;
			}
		}
		/// <summary>
		/// Passes over the rest of an #if whose taken branch has ended, to its #endif.
		/// </summary>
		void SkipToEndif()
		{
			if (IfConditions.Count > 0)
				IfConditions.Pop();
			while (true)
			{
				la = scanner.Scan();
				IfWaitEndIf();
				if (la == null || la.Type == 0)
					return;
				if (la.Type == (int)TokenType.TOKEN_ppEndif)
				{
					Get();
					SkipLine();
					return;
				}
				Get();
			}
		}
		/// <summary>
		/// The condition of an #if or #elif, to the end of its line.
		/// </summary>
		bool Condition()
		{
			Number value = ConstantExpression();
			SkipLine();
			return value != null && value.ToDecimal() != 0;
		}

		#region Constant expressions
		Number ConstantExpression()
		{
			long value = Conditional();
			IntNum result = new IntNum();
			result.Item = value;
			return result;
		}
		long Conditional()
		{
			long condition = Binary(0);
			if (la.Type != 28)
				return condition;
			Get();
			long whenTrue = Conditional();
			if (la.Type == 16)
				Get();
			long whenFalse = Conditional();
			return condition != 0 ? whenTrue : whenFalse;
		}
		static readonly int[][] _Levels = {
			new int[] { 48 }, new int[] { 47 }, new int[] { 23 }, new int[] { 26 }, new int[] { 22 }, new int[] { 43, 44 },
			new int[] { 30, 29, 45, 46 }, new int[] { 39, 40 }, new int[] { 17, 18 }, new int[] { 19, 20, 21 } };
		long Binary(int level)
		{
			if (level == _Levels.Length)
				return Unary();
			long left = Binary(level + 1);
			while (Array.IndexOf(_Levels[level], la.Type) >= 0)
			{
				int op = la.Type;
				Get();
				long right = Binary(level + 1);
				left = Apply(op, left, right);
			}
			return left;
		}
		static long Apply(int op, long left, long right)
		{
			switch (op)
			{
				case 48: return left != 0 || right != 0 ? 1 : 0;
				case 47: return left != 0 && right != 0 ? 1 : 0;
				case 23: return left | right;
				case 26: return left ^ right;
				case 22: return left & right;
				case 43: return left == right ? 1 : 0;
				case 44: return left != right ? 1 : 0;
				case 30: return left < right ? 1 : 0;
				case 29: return left > right ? 1 : 0;
				case 45: return left <= right ? 1 : 0;
				case 46: return left >= right ? 1 : 0;
				case 39: return left << (int)right;
				case 40: return left >> (int)right;
				case 17: return left + right;
				case 18: return left - right;
				case 19: return left * right;
				case 20: return right == 0 ? 0 : left / right;
				case 21: return right == 0 ? 0 : left % right;
			}
			return 0;
		}
		long Unary()
		{
			switch (la.Type)
			{
				case 24: Get(); return Unary() == 0 ? 1 : 0;
				case 25: Get(); return ~Unary();
				case 18: Get(); return -Unary();
				case 17: Get(); return Unary();
				case LParen:
				{
					Get();
					long value = Conditional();
					if (la.Type == RParen)
						Get();
					else
						SynErr(ErrParen);
					return value;
				}
				case 165:
				{
					Get();
					bool paren = la.Type == LParen;
					if (paren)
						Get();
					string name = la.Value;
					AddDependsDefinedSymbol(name);
					long value = Defined(name) ? 1 : 0;
					Get();
					if (paren)
					{
						if (la.Type == RParen)
							Get();
						else
							SynErr(ErrParen);
					}
					return value;
				}
				case IntegerLiteral:
				{
					long value = ParseInteger(la.Value);
					Get();
					return value;
				}
				case CharacterLiteral:
				{
					string text = la.Value;
					Get();
					return text.Length >= 3 ? text[text.Length - 2] : 0;
				}
				case 86:
					Get();
					return 1;
				case 69:
					Get();
					return 0;
			}
			if (la.Type == Identifier || CppScanner.CppScanner.IsKeyword(la.Value))
			{
				string name = la.Value;
				if (FileCompileUnit != null && FileCompileUnit.ReturnDefineLocal(name) != null)
				{
					// the macro's expansion stands in for its name
					DefineSubstitutionTokens(name);
					return Unary();
				}
				// a name that is no macro is 0
				Get();
				if (la.Type == LParen)
					SkipParens();
				return 0;
			}
			SynErr(ErrOperand);
			if (la.Type != EOL && la.Type != 0)
				Get();
			return 0;
		}
		void SkipParens()
		{
			int depth = 0;
			do
			{
				if (la.Type == LParen)
					depth++;
				else if (la.Type == RParen)
					depth--;
				Get();
			}
			while (depth > 0 && la.Type != EOL && la.Type != 0);
		}
		static long ParseInteger(string text)
		{
			string digits = text.TrimEnd('u', 'U', 'l', 'L');
			long value;
			if (digits.StartsWith("0x") || digits.StartsWith("0X"))
				return long.TryParse(digits.Substring(2), System.Globalization.NumberStyles.HexNumber, null, out value) ? value : 0;
			if (digits.Length > 1 && digits[0] == '0')
			{
				try { return Convert.ToInt64(digits, 8); }
				catch (FormatException) { return 0; }
			}
			return long.TryParse(digits, out value) ? value : 0;
		}
		#endregion
	}
}
