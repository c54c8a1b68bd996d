using System;
using System.Collections;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.StructuralParser.Language.Preprocessing;
using TelraTro.CppCompileUnit;
using TelraTro.CppScanner;

namespace TelraTro.NewPreprocessor
{
	/// <summary>
	/// Expands the macros of a compile unit: an object-like macro into its body, a function-like
	/// one into its body with the arguments of the call in place of its parameters (# makes an
	/// argument a string, ## pastes two tokens into one), each result scanned again for the macros
	/// it uses; a macro is not expanded again inside its own expansion. Tokens of a body get an
	/// empty range (the caller gives them the call's) unless SetMacroRanges asks for theirs.
	/// </summary>
	public class MacroHelper
	{
		readonly CompileUnit _CompileUnit;
		public bool SetMacroRanges;
		public SourceFile SourceFile;

		public MacroHelper(CompileUnit unit)
		{
			_CompileUnit = unit;
		}
		public void Reset()
		{
		}
		/// <summary>
		/// The whole expansion of the macro token names, its arguments (if it takes any) read from
		/// list after it.
		/// </summary>
		public ArrayList GetAllTokensFromMacro(Token token, MacroTokenProviderList list, MacroState state)
		{
			return Expand(token, list, new ArrayList());
		}
		/// <summary>
		/// The expansion of the constant define, named name.
		/// </summary>
		public ArrayList GetTokensFromMacro(DefineConst define, MacroState state, string name)
		{
			if (define == null)
				return null;
			ArrayList hidden = new ArrayList();
			hidden.Add(name);
			return Rescan(ScanBody(define.ConstantDefinition, name), hidden);
		}
		/// <summary>
		/// The expansion of the macro token names, its arguments read from list.
		/// </summary>
		public ArrayList GetTokensFromMacro(Token token, MacroTokenProviderList list, MacroState state)
		{
			return Expand(token, list, new ArrayList());
		}

		DefineBase Find(string name)
		{
			if (_CompileUnit == null || name == null)
				return null;
			DefineBase result = _CompileUnit.ReturnDefineLocal(name);
			if (result == null && _CompileUnit.Owner != null)
				result = _CompileUnit.Owner.ReturnDefine(name);
			return result;
		}
		ArrayList Expand(Token token, MacroTokenProviderList list, ArrayList hidden)
		{
			ArrayList result = new ArrayList();
			DefineBase define = token == null ? null : Find(token.Value);
			if (define == null || hidden.Contains(token.Value))
			{
				if (token != null)
					result.Add(token);
				return result;
			}
			ArrayList inner = new ArrayList(hidden);
			inner.Add(token.Value);
			DefineMacro macro = define as DefineMacro;
			if (macro == null)
				return Rescan(ScanBody(define.ConstantDefinition, token.Value), inner);
			ArrayList arguments = ReadArguments(list);
			if (arguments == null)
			{
				result.Add(token);
				return result;
			}
			return Rescan(Substitute(macro, arguments, token.Value), inner);
		}
		/// <summary>
		/// The arguments of a call whose '(' is next in list, each a list of tokens; null when no
		/// '(' follows.
		/// </summary>
		static ArrayList ReadArguments(MacroTokenProviderList list)
		{
			if (list == null)
				return null;
			MacroState state = new MacroState();
			Token open = list.ScannerWhichStep(state);
			if (open.Type != CppTokenType.ParenOpen)
			{
				if (open.Type != CppTokenType.EOF)
					list.DecrList();
				return null;
			}
			ArrayList arguments = new ArrayList();
			ArrayList current = new ArrayList();
			int depth = 0;
			while (true)
			{
				Token token = list.ScannerWhichStep(state);
				if (token.Type == CppTokenType.EOF)
					break;
				if (token.Type == CppScanner.CppScanner.EOL)
					continue;
				if (token.Type == CppTokenType.ParenOpen)
					depth++;
				else if (token.Type == CppScanner.CppScanner.RPAREN)
				{
					if (depth == 0)
						break;
					depth--;
				}
				else if (token.Type == CppScanner.CppScanner.COMMA && depth == 0)
				{
					arguments.Add(current);
					current = new ArrayList();
					continue;
				}
				current.Add(token);
			}
			if (current.Count > 0 || arguments.Count > 0)
				arguments.Add(current);
			return arguments;
		}
		/// <summary>
		/// The tokens of a macro's body, each marked as coming from the macro.
		/// </summary>
		ArrayList ScanBody(string body, string macroName)
		{
			ArrayList result = new ArrayList();
			if (String.IsNullOrEmpty(body))
				return result;
			Scanner scanner = new Scanner(new SourceStringReader(body));
			scanner.ShouldSkipCommentAdding = true;
			for (Token token = scanner.Scan(); token.Type != CppScanner.CppScanner.EOF; token = scanner.Scan())
			{
				if (token.Type == CppScanner.CppScanner.EOL)
					continue;
				if (!SetMacroRanges)
					token.Range = new SourceRange(0, 0, 0, 0);
				CppToken cppToken = token as CppToken;
				if (cppToken != null)
					cppToken.MacroName = macroName;
				result.Add(token);
			}
			return result;
		}
		ArrayList Substitute(DefineMacro macro, ArrayList arguments, string macroName)
		{
			ArrayList body = ScanBody(macro.ConstantDefinition, macroName);
			ArrayList result = new ArrayList();
			for (int i = 0; i < body.Count; i++)
			{
				Token token = (Token)body[i];
				if (token.Type == CppScanner.CppScanner.SHARP && i + 1 < body.Count)
				{
					int index = macro.Params.IndexOf(((Token)body[i + 1]).Value);
					if (index >= 0)
					{
						Token text = new CppToken(CppScanner.CppScanner.STRINGLITERAL);
						text.Range = token.Range;
						text.Value = "\"" + Join(ArgumentAt(arguments, index)).Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
						result.Add(text);
						i++;
						continue;
					}
				}
				if (token.Type == CppTokenType.DoubleSharp && result.Count > 0 && i + 1 < body.Count)
				{
					Token left = (Token)result[result.Count - 1];
					Token next = (Token)body[i + 1];
					int index = macro.Params.IndexOf(next.Value);
					string right = index >= 0 ? Join(ArgumentAt(arguments, index)) : next.Value;
					result[result.Count - 1] = Paste(left, right);
					i++;
					continue;
				}
				int parameter = macro.Params.IndexOf(token.Value);
				if (parameter >= 0 && token.Type == CppScanner.CppScanner.IDENTIFIER)
				{
					foreach (Token argument in ArgumentAt(arguments, parameter))
						result.Add(argument.Clone(ElementCloneOptions.Default));
					continue;
				}
				result.Add(token);
			}
			return result;
		}
		static ArrayList ArgumentAt(ArrayList arguments, int index)
		{
			return index < arguments.Count ? (ArrayList)arguments[index] : new ArrayList();
		}
		static string Join(ArrayList tokens)
		{
			string result = String.Empty;
			foreach (Token token in tokens)
				result += (result.Length > 0 ? " " : String.Empty) + token.Value;
			return result;
		}
		/// <summary>
		/// The token that left and right pasted together make.
		/// </summary>
		static Token Paste(Token left, string right)
		{
			Scanner scanner = new Scanner(new SourceStringReader(left.Value + right));
			scanner.ShouldSkipCommentAdding = true;
			Token result = scanner.Scan();
			result.Range = left.Range;
			CppToken cppToken = result as CppToken;
			if (cppToken != null && left is CppToken)
				cppToken.MacroName = ((CppToken)left).MacroName;
			return result;
		}
		/// <summary>
		/// Expands the macros tokens use, with their arguments from tokens themselves, except those
		/// hidden (being expanded already).
		/// </summary>
		ArrayList Rescan(ArrayList tokens, ArrayList hidden)
		{
			ArrayList result = new ArrayList();
			for (int i = 0; i < tokens.Count; i++)
			{
				Token token = (Token)tokens[i];
				DefineBase define = token.Type == CppScanner.CppScanner.IDENTIFIER ? Find(token.Value) : null;
				if (define == null || hidden.Contains(token.Value))
				{
					result.Add(token);
					continue;
				}
				NodeList rest = new NodeList();
				for (int k = i + 1; k < tokens.Count; k++)
					rest.Add(tokens[k]);
				MacroTokenProviderList list = new MacroTokenProviderList(rest, _CompileUnit);
				if (define is DefineMacro && (rest.Count == 0 || ((Token)rest[0]).Type != CppTokenType.ParenOpen))
				{
					result.Add(token);
					continue;
				}
				result.AddRange(Expand(token, list, hidden));
				i += list.Index;
			}
			return result;
		}
	}
}
