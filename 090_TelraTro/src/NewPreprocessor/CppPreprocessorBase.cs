/*
 * Base for a C/C++ preprocessor whose grammar rules live in a derived class. The derived class
 * supplies the start rule, the token-set table and Get, while this class keeps the last and
 * lookahead tokens, the conditional stack and error throttling. PreProcess feeds directives
 * through ApplyStartRule until a non-directive token appears. Include names are resolved against
 * the user, system and additional directories, then either restored from the shared parsed-file
 * cache or parsed by a nested ParserCpp, whose top-level elements are stored on the cache record.
 * Macro uses become token queues through MacroHelper, and each use's source range is recorded in
 * the source file's MacroRanges map.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Specialized;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.StructuralParser.Language.Preprocessing;
using DevExpress.SolriNex.Diagnostics.Parser;
using TelraTro.ParsedFileCache;
using TelraTro.CppCompileUnit;
using TelraTro.CppScanner;
using TelraTro.CppParser;

namespace TelraTro.NewPreprocessor
{
	//-----------------------------------------------------------------------------------------

	public abstract class CppPreprocessorBase {
		/// <summary>
		/// Token-set table from CreateSetArray, indexed first by set number and then by token type;
		/// StartOf and WeakSeparator read it.
		/// </summary>
		private bool[,] set;

		private Token _t;					// last recognized token

		/// <summary>
		/// Filled either by the scanner or from the macro queue through PreprocessorQueue; most
		/// checks in this class read its Type.
		/// </summary>
		protected Token la;					// lookahead token
		// make current token visible to the language specific parser for error messages

		public ParserErrorsBase errors;

		/// <summary>
		/// An error is reported only when the distance counter has reached this value. SynErr and
		/// SemErr reset the counter to zero, and only derived code can raise it again, through
		/// errDist.
		/// </summary>
		private const int min_errDist = 2;
		private int _errDist = min_errDist;
		private CompileUnit _CompileUnit;
		/// <summary>
		/// Stack of boxed bools for nested conditionals; ConditionWasTrue reads the top entry.
		/// </summary>
		private Stack _IfConditions;
		private bool _ShouldUpdateCacheInfo;
		/// <summary>
		/// Cache record for the file being preprocessed. It is null on a cache miss, and then every
		/// dependency- and declaration-recording method does nothing.
		/// </summary>
		private ParsedFile _CacheEntry;
		/// <summary>
		/// When an include resolves to this path (compared case-insensitively), StopPreprocess
		/// turns the lookahead into EOF.
		/// </summary>
		public	string _StopIncludeFile = string.Empty;

		private SourceFile _SourceFile;
		private Scanner _scanner;
		/// <summary>
		/// Tokens from the most recent macro expansion; derived code drains it through
		/// PreprocessorQueue.
		/// </summary>
		Queue _MacrosQueue = new Queue();
		/// <summary>
		/// True until the first PreprocessorQueue call after PreProcess, so that call does not
		/// shift the previous lookahead into _t.
		/// </summary>
		private bool _IsFirstBoot = true;
		/// <summary>
		/// Set by the derived expression rules; EvaluateExpression returns whatever value it holds
		/// after the start rule has run.
		/// </summary>
		private Number _LastEvaluatedExpression;

		private bool _IsPlugInMode;
		private string _CurrentDirectory;
		private StringCollection userPathFilesList;
		private StringCollection systemPathFilesList;
		private StringCollection _AdditionalIncludeDirectories;


		/// <summary>
		/// Short names used when building the boolean set table in CreateSetArray.
		/// </summary>
		protected const bool T = true;
		protected const bool x = false;
		private ArrayList _MacroRanges = new ArrayList();
		/// <summary>
		/// Stamped on every token of one expansion and then incremented, so tokens from different
		/// expansions can be told apart; starts at 1.
		/// </summary>
		private uint _MacroCallCounter = 1;
		private const int INT_MaxIncludeDepth = 1024;

		/// <summary>
		/// Lower-cased paths of the includes currently being processed. It is handed to nested
		/// parsers, so a file already on the stack is skipped instead of being recursed into.
		/// </summary>
		private Stack _IncludeStack = new Stack();
		
		
		private MacroHelper MacroHelperExpander;

		protected LanguageElement _PreProcessContext = null;
		/// <summary>
		/// Copied into MacroHelper instances; while it is false, PrePreprocessMacroDefinition does
		/// nothing.
		/// </summary>
		public bool SetMacroRangesIntoMacroExpansion = false;
		/// <summary>
		/// Text of the last macro token list built by ExpandMacroCore.
		/// </summary>
		public string CurrentMacro = null;
        protected RegionDirective _RegionElement;
		#region protected abstract methods
		protected abstract Token ApplyStartRule(Token token);
		protected abstract bool[,] CreateSetArray();
		protected abstract void Get();
		protected abstract void PreprocessDefineDirective();
		#endregion


		/// <summary>
		/// Clears the references this instance holds; code that uses these fields sees null
		/// afterwards.
		/// </summary>
		public virtual void Dispose()
		{
			_IfConditions = null;
			_CacheEntry = null;
			_MacrosQueue = null;
			userPathFilesList = null;
			systemPathFilesList = null;
			_AdditionalIncludeDirectories = null;
			_MacroRanges = null;
			_SourceFile = null;
			set = null;
			_t = null;
			la = null;
			errors = null;
			_CompileUnit = null;
			_scanner = null;
			CurrentMacro = null;
			_LastEvaluatedExpression = null;
			_CurrentDirectory = null;
			MacroHelperExpander = null;
		}

		public bool IsPlugInMode
		{
			get { return _IsPlugInMode; }
			set { _IsPlugInMode = value; }
		}

		public SourceFile CppSourceFile
		{
			get { return _SourceFile; }
			set { _SourceFile = value; }
		}

		/// <summary>
		/// Prefers the owning project's file path and falls back to the compile unit manager's
		/// name. Returns null when neither is available; FindFile takes the directory of whichever
		/// is returned.
		/// </summary>
		private string ProjectPath
		{
			get
			{
				if(SourceFile != null && _SourceFile.Project != null)
				{
					return _SourceFile.Project.FilePath;
				}
				if(_CompileUnit != null && _CompileUnit.Owner != null)
				{
					return _CompileUnit.Owner.FullName;
				}
				return null;
			}
		}

		public ArrayList MacroRanges
		{
			get { return _MacroRanges; }
			set { _MacroRanges = value; }
		}

		/// <summary>
		/// Paths are loaded before anything can resolve includes. CreateSetArray is a virtual call
		/// made from the base constructor, so the derived override runs before the derived
		/// constructor body. MacroHelper receives the macro-range flag as it is at this point,
		/// which is always false; PreProcessMacroCore refreshes the flag before each expansion.
		/// </summary>
		public CppPreprocessorBase(CompileUnit unit)
		{
			_CompileUnit = unit;
			LoadPreprocessorPaths(unit);
			_IfConditions = new Stack();
			errors = new CppPreprocessorErrors();
			set = CreateSetArray();
			MacroHelperExpander = new MacroHelper(_CompileUnit);
			MacroHelperExpander.SetMacroRanges = SetMacroRangesIntoMacroExpansion;
		}

		public CppPreprocessorBase(CompileUnit unit, string fileName) : this(unit)
		{
			// Looks up the cache record for fileName by path, timestamp, length and current
			// defines; it stays null on a miss.
			_CacheEntry = GetParsedFile(fileName);
		}


		/// <summary>
		/// Records that the cached file uses an object-like macro defined elsewhere, together with
		/// its definition text. Nothing is added when there is no cache entry, when the file
		/// declares the name itself, or when a DependsConst with that name is already recorded.
		/// </summary>
		private void AddDependConstSymbol(string name, DefineConst define)
		{
			if(_CacheEntry != null)
			{
				if(_CacheEntry.ContainsMacro(name)) return;

				for(int i = 0;i < _CacheEntry.DependsOnSymbols.Count;++i)
				{
					DependsSymbolBase symbol = _CacheEntry.DependsOnSymbols[i];
					if(symbol is DependsConst && symbol.Name == name)
					{
						return;
					}
				}
				// add macro to the file cache
				DependsConst item = new DependsConst(name, define.ConstantDefinition);
				_CacheEntry.DependsOnSymbols.Add(item);
			}
		}

		/// <summary>
		/// Same as AddDependConstSymbol but for function-like macros; duplicates are checked only
		/// among DependsMacro entries.
		/// </summary>
		private void AddDependMacroSymbol(string name, DefineMacro define)
		{
			if(_CacheEntry != null)
			{
				if(_CacheEntry.ContainsMacro(name)) return;

				for(int i = 0;i < _CacheEntry.DependsOnSymbols.Count;++i)
				{
					DependsSymbolBase symbol = _CacheEntry.DependsOnSymbols[i];
					if(symbol is DependsMacro && symbol.Name == name)
					{
						return;
					}
				}
				// add macro to the file cache
				DependsMacro item = new DependsMacro(name, define.ConstantDefinition);
				_CacheEntry.DependsOnSymbols.Add(item);
			}
		}

		/// <summary>
		/// Inserts or overwrites, so for a duplicate name the last declaration wins. Any null
		/// argument makes the call a no-op.
		/// </summary>
		private void AddDefineDeclarationToHashtable(DefineBase declaration, Hashtable hashtable, string name)
		{
			if(declaration == null || hashtable == null || name == null) return;

			if(hashtable.Contains(name))
			{
				hashtable[name] = declaration;
			}
			else
			{
				hashtable.Add(name, declaration);
			}
		}

		/// <summary>
		/// Trims the value and adds it as both key and value only if the key is absent, so the
		/// sorted list never holds duplicates.
		/// </summary>
		private void AddStringToList(SortedList list, string value)
		{
			if(list == null || value == null) return;

			value = value.Trim();
			if(list.IndexOfKey(value) < 0)
			{
				list.Add(value, value);
			}
		}

		/// <summary>
		/// True when the first and last characters match the pair, e.g. "&lt;stdio.h&gt;" with
		/// '&lt;' and '&gt;'. A one-character name such as a lone quote also passes, because its
		/// first and last character are the same; GetIncludeFileName later yields an empty name for
		/// it.
		/// </summary>
		private bool CheckIncludeName(string name, char start, char end)
		{
			if(name == null || name.Length == 0) return false;

			int iLastChar = name.Length - 1;
			char charFirst = name[0];
			char charLast = name[iLastChar];
			return charFirst == start && charLast == end;
		}

		private void ClearPeekQueueHelper(Token lHelper)
		{
			_t = lHelper;
		}

		/// <summary>
		/// Snapshots the file's write time and length, which the cache lookup compares later. The
		/// record is registered in the owner's cache when one exists, and it is returned even when
		/// there is no cache.
		/// </summary>
		private ParsedFile CreateParsedFile(string path)
		{
			FileInfo fileInfo = new FileInfo(path);
			ParsedFile parsedFile = new ParsedFile(path);
			parsedFile.LastWriteTime = fileInfo.LastWriteTime;
			parsedFile.Length = fileInfo.Length;
			parsedFile.VersionIsUpToDate = true;
			CompileUnitManager manager = _CompileUnit.Owner;
			FilesCache fCache = manager.ParsedFiles;
			if (fCache != null)
			{
				fCache.AddParsedFile(parsedFile);
			}
			return parsedFile;
		}

		/// <summary>
		/// Consumes token n if present; otherwise reports it and discards tokens until one in the
		/// follow set appears.
		/// </summary>
		private void ExpectWeak (int n, int follow) {
			if (la.Type == n) {
				Get();
			} else {
				SynErr(n);
				while (!StartOf(follow)) Get();
			}
		}

		/// <summary>
		/// Tries each directory in order and returns the first full path that exists, or null. When
		/// a source file is set, each entry is first combined with the project file's directory, or
		/// with the source file's directory when no project path is known. An absolute entry stays
		/// as it is, since Path.Combine keeps a rooted second argument. Entries that produce an
		/// invalid or too-long path are skipped instead of ending the search.
		/// </summary>
		private string FindFile(StringCollection pathFileList, string fileName)
		{
			if(pathFileList == null) return null;

			int iCount = pathFileList.Count;
			for(int i = 0;i < iCount;++i)
			{
				string path = string.Empty;
				try
				{
					string pathFile = pathFileList[i];
					if(!System.IO.Path.IsPathRooted(path))
					{
						if(_SourceFile != null)
						{
							string projectPath = ProjectPath;
							if(projectPath != null && projectPath != string.Empty)
							{
								projectPath = System.IO.Path.GetDirectoryName(projectPath);
								pathFile = System.IO.Path.Combine(projectPath, pathFile);
							}
							else
							{
								string sourceFilePath = System.IO.Path.GetDirectoryName(_SourceFile.Name);
								pathFile = System.IO.Path.Combine(sourceFilePath, pathFile);
							}
						}

						path = System.IO.Path.Combine(pathFile, fileName);
					}
					else
					{
						path = System.IO.Path.Combine(pathFile, fileName);
					}
					path = System.IO.Path.GetFullPath(path);
				}
				catch(ArgumentException)
				{
					continue;
				}
				catch(PathTooLongException)
				{
					continue;
				}
				catch(NotSupportedException)
				{
					continue;
				}

				if(File.Exists(path)) return path;
			}

			return null;
		}
		
		/// <summary>
		/// Search order for quoted includes: the including file's own directory (or the compile
		/// unit's path when there is no source file name), then the user include paths, then the
		/// additional include directories. Returns null if the first path cannot be formed.
		/// </summary>
		private string FindUserFile(string fileName)
		{
			string path = string.Empty;
			try
			{
				if(CppSourceFile != null && CppSourceFile.Name != null && CppSourceFile.Name.Length > 0)
				{
					path = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(CppSourceFile.Name), fileName);
				}
				else
				{
					path = System.IO.Path.Combine(_CurrentDirectory, fileName);
				}
				path = System.IO.Path.GetFullPath(path);
			}
			catch(ArgumentException)
			{
				return null;
			}
			catch(PathTooLongException)
			{
				return null;
			}

			if(File.Exists(path)) return path;
			path = FindFile(userPathFilesList, fileName);
			if(path == null || path == string.Empty)
			{
				return FindAdditionalIncludeFiles(fileName);
			}
			return path;
		}

		private string FindSystemFile(string fileName)
		{
			return FindFile(systemPathFilesList, fileName);
		}

		private string FindAdditionalIncludeFiles(string fileName)
		{
			return FindFile(_AdditionalIncludeDirectories, fileName);
		}

		private string FindResolveUsingFile(string name)
		{
			return null;
		}

		/// <summary>
		/// Strips the delimiters and chooses the search by them. Quoted names use the user search;
		/// angle-bracket names try the system paths and then the additional directories. For
		/// example, "&lt;vector&gt;" becomes "vector" and is looked up only in the system and
		/// additional paths.
		/// </summary>
		private string FindIncludeFile(string name)
		{
			string fileName = GetIncludeFileName(name);
			if(fileName == null || fileName.Length == 0)
			{
				return null;
			}

			if(IsUserFile(name))
			{
				return FindUserFile(fileName);
			}

			string path = FindSystemFile(fileName);
			if(path != null) return path;
			return FindAdditionalIncludeFiles(fileName);
		}
		
		/// <summary>
		/// Drops a trailing .dll, matched case-insensitively, so "System.Xml.DLL" is passed on as
		/// "System.Xml".
		/// </summary>
		private string FindSystemAssembly(string name)
		{
			string lowerName = name.ToLower();
			if(lowerName.EndsWith(".dll"))
			{
				name = name.Remove(name.Length - 4, 4);
			}
			return FrameworkHelper.GetAssemblyPath(name);
		}

		/// <summary>
		/// Follows the same dispatch as FindIncludeFile for assembly names. Angle-bracket names
		/// missing from the system paths end in a framework assembly lookup rather than a search of
		/// the additional directories.
		/// </summary>
		private string FindAssemblyFile(string name)
		{
			string fileName = GetIncludeFileName(name);
			if(fileName == null || fileName.Length == 0)
			{
				return null;
			}

			if(IsUserFile(name))
			{
				return FindUserFile(fileName);
			}

			string path = FindSystemFile(fileName);
			if(path != null) return path;

			path = FindResolveUsingFile(fileName);
			if(path != null) return path;

			return FindSystemAssembly(fileName);
		}

		/// <summary>
		/// Normalizes only paths that contain a relative ".\" segment, which also covers "..\";
		/// other paths are returned as given. Null, empty or invalid input gives an empty string.
		/// </summary>
		private string GetFullFilePath(string path)
		{
			if(path == null || path.Length == 0) return string.Empty;

			try
			{
				if(path.IndexOf("..\\") >= 0 || path.IndexOf(".\\") >= 0)
				{
					path = System.IO.Path.GetFullPath(path);
				}
			}
			catch(ArgumentException)
			{
				return string.Empty;
			}
			catch(PathTooLongException)
			{
				return string.Empty;
			}
			return path;
		}

		/// <summary>
		/// Empty input gives an empty string, while a badly delimited name gives null;
		/// AddAssemblyFile treats both as no result.
		/// </summary>
		private string GetAssemblyPath(string assembly)
		{
			if(assembly == null || assembly.Length == 0)
			{
				return string.Empty;
			}

			if(!IsIncludeNameValid(assembly))
			{
				return null;
			}
			
			string path = FindAssemblyFile(assembly);
			return GetFullFilePath(path);
		}
		
		private ParsedFile GetParsedFile(string path) {
			return GetParsedFile(path, _CompileUnit);
		}

		/// <summary>
		/// Cache lookup keyed by the path, the file's current write time and length, and the unit's
		/// and global defines, so a changed file or different defines will not match. Returns null
		/// for an empty path, a null unit or when there is no cache.
		/// </summary>
		private ParsedFile GetParsedFile(string path, CompileUnit unit)
		{
			if (path == null || path.Length == 0 || unit == null) return null;
			FileInfo fileInfo = new FileInfo(path);
			CompileUnitManager cManager = unit.Owner;
			FilesCache fCache = cManager.ParsedFiles;
			if (fCache != null)
			{
				return fCache.GetFileFromCache(path, fileInfo.LastWriteTime, fileInfo.Length, unit.Defines, cManager.GlobalDefines);
			}
			return null;
		}

		/// <summary>
		/// Null collections from the manager leave the current lists unchanged, because the setters
		/// ignore null.
		/// </summary>
		private void LoadPreprocessorPaths(CompileUnit unit)
		{
			if(unit == null || unit.Owner == null) return;
			CompileUnitManager manager = unit.Owner;
			_CurrentDirectory = unit.Path;
			SetPathToUserFiles(manager.UserPathFileList);
			SetPathToSystemFiles(manager.SystemPathFileList);
			SetPathToAdditionalIncludeFiles(unit.AdditionalIncludeDirectories);
		}

		private LanguageElement ParseFile(string path)
		{
			return ParseFile(path, null, true);
		}

		/// <summary>
		/// Runs a fresh ParserCpp, made the global active parser for the duration. The previous
		/// active parser is restored in finally even if parsing throws. The parser shares
		/// _IncludeStack, so the recursion guard also covers nested includes. Exceptions are logged
		/// and give a null result. skipMembers becomes IncludeFilesParsing; the one-argument
		/// overload passes true.
		/// </summary>
		private LanguageElement ParseFile(string path, SourceFile rootNode, bool skipMembers)
		{
			LanguageElement el		= null;
			ParserCpp cppParser		= new ParserCpp();

			cppParser.IncludeFileStack = _IncludeStack;

			ParserBase oldParser = Parser.ActiveParser;

			try
			{
				Parser.ActiveParser = cppParser;
				cppParser.IncludeFilesParsing = skipMembers;
				el = cppParser.Parse(_CompileUnit, path, rootNode);
			}
			catch (Exception exception)
			{
				Log.Send("exception in file "+path);
				Log.SendException(exception);
			}
			finally
			{
				Parser.ActiveParser = oldParser;
			}
			return el;
		}

		/// <summary>
		/// Like PreProcess, but leaves the context and first-boot flag alone and does not skip
		/// whitespace between directives.
		/// </summary>
		private Token PreProcessHeader(Scanner scanner, Token token)
		{
			_t = new CppToken();
			_t.Value = "";
			
			this.scanner = scanner;
			while (IsPreprocessorDirective(token))
			{
				token = ApplyStartRule(token);
			}
			
			return token;
		}
		
		/// <summary>
		/// Directive kinds the start rule accepts; PreProcess stops at the first token that is not
		/// one of them.
		/// </summary>
		private bool IsPreprocessorDirective(Token t)
		{
			return (
				t.Type == (int)TokenType.TOKEN_ppIf			||
				t.Type == (int)TokenType.TOKEN_ppIfdef		||
				t.Type == (int)TokenType.TOKEN_ppIfndef		||
				t.Type == (int)TokenType.TOKEN_ppElse		||
				t.Type == (int)TokenType.TOKEN_ppElif		||
				t.Type == (int)TokenType.TOKEN_ppEndif		||
				t.Type == (int)TokenType.TOKEN_ppDefine		||
				t.Type == (int)TokenType.TOKEN_ppUndef		||
				t.Type == (int)TokenType.TOKEN_ppInclude	||
				t.Type == (int)TokenType.TOKEN_ppLine		||
				t.Type == (int)TokenType.TOKEN_ppError		||
				t.Type == (int)TokenType.TOKEN_ppPragma		||
				t.Type == (int)TokenType.TOKEN_ppAssembly	||
				t.Type == (int)TokenType.TOKEN_ppRegion		||
				t.Type == (int)TokenType.TOKEN_ppEndregion);
		}
		
		private bool IsConditionalDirective(Token t)
		{
			return (t.Type == (int)TokenType.TOKEN_ppIf ||
					t.Type == (int)TokenType.TOKEN_ppIfdef ||
					t.Type == (int)TokenType.TOKEN_ppIfndef ||
					t.Type == (int)TokenType.TOKEN_ppElif ||
					t.Type == (int)TokenType.TOKEN_ppElse ||
					t.Type == (int)TokenType.TOKEN_ppEndif);
		}

		/// <summary>
		/// A leading quote marks a user include; anything else, such as a &lt;...&gt; name, is
		/// searched as a system include.
		/// </summary>
		private bool IsUserFile(string name)
		{
			if(name == null || name.Length == 0) return false;
			return name[0] == '"';
		}

		private bool IsIncludeNameValid(string name)
		{
			return (CheckIncludeName(name, '<', '>') || CheckIncludeName(name, '"', '"'));
		}

		/// <summary>
		/// Skips tokens until the #endif that matches the current level, counting nested #if (but
		/// not #ifdef or #ifndef) to find it. Returns the lookahead after that #endif, or the EOF
		/// lookahead if the input ends first.
		/// </summary>
		private Token WaitEndIf() {
			int tSeen = 0;
			while (_t.Type != (int)TokenType.TOKEN_ppEndif) {
				if (la.Type == (int)TokenType.TOKEN_EOF) return la;

				_t = la;
				_scanner.SkipNonPreprocessorSymbols();
				la = _scanner.Scan();

				if (_t.Type == (int)TokenType.TOKEN_ppIf) tSeen++;
				if (_t.Type == (int)TokenType.TOKEN_ppEndif) {
					if (tSeen == 0) return la;
					tSeen--;
				}
			}
			return null;
		}

		/// <summary>
		/// Consumes n if present. If the lookahead already starts the repeated part, returns false
		/// without an error. Otherwise it reports the error, skips to a token in the union of
		/// syFol, repFol and set 0, and returns whether the lookahead now starts syFol.
		/// </summary>
		private bool WeakSeparator(int n, int syFol, int repFol) {
			bool[] s = new bool[187];
			if (la.Type == n) {Get(); return true;}
			else if (StartOf(repFol)) return false;
			else {
				for (int i = 0; i <= 186; i++) {
					s[i] = set[syFol, i] || set[repFol, i] || set[0, i];
				}
				SynErr(n);
				while (!s[la.Type]) Get();
				return StartOf(syFol);
			}
		}
		#region protected methods
		/// <summary>
		/// Records the raw include text, trimmed and without duplicates, on the current source
		/// file.
		/// </summary>
		protected void AddIncludeFile(string include)
		{
			if(SourceFile == null) return;
			AddStringToList(SourceFile.IncludeDirectiveList, include);
		}

		/// <summary>
		/// Only a resolved, non-empty assembly path is recorded; names that cannot be resolved are
		/// dropped without an error.
		/// </summary>
		protected void AddAssemblyFile(string assembly)
		{
			if(SourceFile == null || assembly == null) return;
			
			assembly = assembly.Trim();
			string assemblyPath = GetAssemblyPath(assembly);
			if(assemblyPath != null && assemblyPath.Length > 0)
			{
				AddStringToList(SourceFile.AssemblyList, assemblyPath);
			}
		}

		protected void AddDefineDeclarationToCache(DefineBase define, string name)
		{
			if(define != null && _CacheEntry != null)
			{
				AddDefineDeclarationToHashtable(define, _CacheEntry.DeclaredSymbols, name);
			}
		}

		/// <summary>
		/// Declares a name with no value, stored as a DefineConst with an empty definition; an
		/// existing entry under that name is replaced.
		/// </summary>
		protected void AddDefineDeclarationToCache(string name)
		{
			if(_CacheEntry != null)
			{
				DefineConst declaration = new DefineConst(string.Empty);
				AddDefineDeclarationToHashtable(declaration, _CacheEntry.DeclaredSymbols, name);
			}
		}

		/// <summary>
		/// Records, once per name, whether a symbol tested by the file was defined locally or
		/// globally at this point. Skipped when there is no cache entry, when the file declares the
		/// name itself, or when a DependsDefined entry for it already exists.
		/// </summary>
		protected void AddDependsDefinedSymbol(string name)
		{
			if(_CacheEntry != null)
			{
				if(_CacheEntry.ContainsMacro(name)) return;

				for(int i = 0;i < _CacheEntry.DependsOnSymbols.Count;++i)
				{
					DependsSymbolBase symbol = _CacheEntry.DependsOnSymbols[i];
					if((symbol is DependsDefined) && symbol.Name == name)
					{
						return;
					}
				}
				bool lDefinedLocal = false;
				bool lLocalCondition = false;
				bool lGlobalCondition = false;

				if(_CompileUnit != null)
				{
					lLocalCondition = _CompileUnit.IsDefinedLocal(name);
					CompileUnitManager manager = _CompileUnit.Owner;
					if(manager != null)
					{
						lGlobalCondition = manager.IsDefined(name);
					}
				}
				
				lDefinedLocal = lLocalCondition || lGlobalCondition;
				DependsDefined define = new DependsDefined(name, lDefinedLocal);
				_CacheEntry.DependsOnSymbols.Add(define);
			}
		}

		/// <summary>
		/// Returns a full path for a delimited include name. The result is null when the name is
		/// empty or badly delimited, and an empty string when the file is not found, because
		/// GetFullFilePath maps a null search result to empty.
		/// </summary>
		protected string GetFilePath(string fileName)
		{
			if(fileName == null || fileName.Length == 0)
			{
				return null;
			}

			if(!IsIncludeNameValid(fileName))
			{
				return null;
			}

			string path = FindIncludeFile(fileName);
			return GetFullFilePath(path);
		}
		
		/// <summary>
		/// Drops the first and last characters and trims, so "&lt; map &gt;" gives "map". Names
		/// shorter than two characters give an empty string.
		/// </summary>
		protected string GetIncludeFileName(string name)
		{
			if(name == null || name.Length < 2) return string.Empty;
			return name.Substring(1, name.Length - 2).Trim();
		}

		/// <summary>
		/// Removes the enclosing quotes of a literal, including a leading L prefix: L"abc" gives
		/// abc and 'x' gives x. The input must contain at least its delimiters, since the first
		/// character is read unconditionally.
		/// </summary>
		protected string ClearApostrophes(string param)
		{
			string erg = param;
			if (erg[0] == 'L')
			{
				erg = erg.Substring(2, erg.Length - 3);
			}
			else
			{
				erg = erg.Substring(1, erg.Length - 2);
			}
			return erg;
		}

		/// <summary>
		/// A name counts as defined if either the compile unit or its manager's global defines know
		/// it; without a compile unit the result is false.
		/// </summary>
		protected bool Defined(string constantName)
		{
			bool lDefined		= false;
			bool lLocal			= false;
			bool lGlobal		= false;

			if(_CompileUnit != null)
			{
				lLocal = _CompileUnit.IsDefinedLocal(constantName);
 
				CompileUnitManager manager = _CompileUnit.Owner;
				if(manager != null)
				{
					lGlobal = manager.IsDefined(constantName);
				}
			}

			lDefined = lLocal || lGlobal;
			return lDefined;
		}
		
		/// <summary>
		/// For the given macro (which may result in possible sub macro) overwrites the current macro
		///  with the value of the new macro. expands macro according to listed path to macro definition
		/// </summary>
		protected void DefineSubstitutionTokens(string name)
		{
			// Only locally visible defines are expanded. The dependency is recorded first, then
			// the expansion starts from the current lookahead and replaces MacrosQueue. Get runs
			// for any locally defined name, even one that is neither a DefineConst nor a
			// DefineMacro.
			if(_CompileUnit.IsDefinedLocal(name))
			{
				DefineBase define		    = _CompileUnit.ReturnDefineLocal(name);
		
				if(define is DefineConst)
				{
					AddDependConstSymbol(name, (DefineConst)define);
					_MacrosQueue = ExpandMacro(true, la);
				}

				if(define is DefineMacro)
				{
					AddDependMacroSymbol(name, (DefineMacro)define);
					_MacrosQueue = ExpandMacro(true, la);
				}
				Get();
			}
		}
		
		/// <summary>
		/// Reports a syntax error for a missing n without consuming anything.
		/// </summary>
		protected void Expect (int n) {
			if (la.Type == n) Get(); else { SynErr(n); }
		}
		
		/// <summary>
		/// Counts leading space characters only, so a tab ends the count: "  \tx" gives 2.
		/// </summary>
		protected int CountStartWhiteSpace(string str)
		{
			int iCounter = 0;
			for(int i = 0;i < str.Length;++i)
			{
				if(str[i] != ' ') break;
				++iCounter;
			}

			return iCounter;
		}
		#endregion protected methods
		
		#region public methods
		/// <summary>
		/// Runs the derived start rule on the first scanned token and returns the value it stored
		/// in LastEvaluatedExpression. If the rule stores nothing, the value from an earlier
		/// evaluation comes back. The scan immediately replaces the new Token assigned on the line
		/// above.
		/// </summary>
		public Number EvaluateExpression(Scanner scanner)
		{
			Token token = new CppToken();
			token = scanner.Scan();
						
			_t = new CppToken();
			_t.Value = "";
					
			ApplyStartRule(token);
			return _LastEvaluatedExpression;
		}
		
		/// <summary>
		/// Installs a new scanner over the reader as this instance's scanner, so later calls keep
		/// using it.
		/// </summary>
		public Number EvaluateExpression(ISourceReader s)
		{
			scanner = new Scanner(s);
			return EvaluateExpression(scanner);
		}
		
		/// <summary>
		/// Preprocessor truth values as integers: true is 1 and false is 0.
		/// </summary>
		protected IntNum GetIntNumForBoolValue(bool value)
		{
			IntNum int_num = new IntNum();
			if(value)
			{
				int_num.Item = 1;
			}
			else
			{
				int_num.Item = 0;
			}
			return int_num;
		}
		
		protected IntNum GetZeroInt()
		{
			IntNum int_num = new IntNum();
			int_num.Item = 0;
			return int_num;
		}
		
		/// <summary>
		/// Advances one token and returns the new lookahead.
		/// </summary>
		public Token GetToken()
		{
			Get();
			return la;
		}
		
		/// <summary>
		/// Skips a false branch by walking forward to the #elif, #else or #endif at nesting depth
		/// zero, leaving that directive in la. #if, #ifdef and #ifndef raise the depth so nested
		/// blocks are passed over. Returns 0 when the directive is found, or the current depth if
		/// EOF or a null lookahead comes first. For example, in #if A, #if B, #endif, #else, the
		/// inner #endif brings the depth back to 0 and the #else stops the walk.
		/// </summary>
		protected int IfWaitEndIf()
		{
			int tSeen = 0;
			while (true)
			{
				if(la == null || la.Type ==  (int)TokenType.TOKEN_EOF) return tSeen;

				if(la.Type == (int)TokenType.TOKEN_ppIf || la.Type == (int)TokenType.TOKEN_ppIfdef || la.Type == (int)TokenType.TOKEN_ppIfndef)
				{
					++tSeen;
				}

				if(la.Type ==  (int)TokenType.TOKEN_ppElif || la.Type ==  (int)TokenType.TOKEN_ppElse)
				{
					if(tSeen == 0) return tSeen;
				}

				if(la.Type ==  (int)TokenType.TOKEN_ppEndif)
				{
					if (tSeen == 0)	 return tSeen;
					--tSeen;
				}
				
				// Only a conditional directive is stepped over here; all other tokens are consumed
				// inside SkipNotPreprocessorTokens.
				_t = la;	
				if(IsCondPrepDirective(la))
				{
					la = scanner.Scan();
				}
				SkipNotPreprocessorTokens();
			}
		}


		private bool IsCondPrepDirective(Token token)
		{
			if(token == null) return false;
			int tokenType = token.Type;
			if( (tokenType == (int)TokenType.TOKEN_ppIf) ||
				(tokenType == (int)TokenType.TOKEN_ppIfdef) ||
				(tokenType == (int)TokenType.TOKEN_ppIfndef) ||
				(tokenType == (int)TokenType.TOKEN_ppElif) ||
				(tokenType == (int)TokenType.TOKEN_ppElse) ||
				(tokenType == (int)TokenType.TOKEN_ppEndif))
			{
				return true;
			}
			return false;
		}
		
		private bool IsDefineDirective(Token token)
		{
			if(token == null) return false;
			int tokenType = token.Type;
			if(tokenType == (int)TokenType.TOKEN_ppDefine)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Scans forward until the lookahead is a conditional directive or EOF. Any #define met on
		/// the way is still passed to PreprocessDefineDirective, and each scanned token's text is
		/// checked for a macro range.
		/// </summary>
		private void SkipNotPreprocessorTokens()
		{
			while(!IsCondPrepDirective(la))
			{
				if(la == null || la.Type == (int)TokenType.TOKEN_EOF) return;

				if(IsDefineDirective(la))
				{
					PreprocessDefineDirective();
				}

				la = scanner.Scan();
				SetMacroRange(la.Value, la.Range);
			}
		}

		/// <summary>
		/// Reports at the lookahead's position unless the previous error was too recent, and resets
		/// the distance counter in either case.
		/// </summary>
		protected void SynErr(int n) 
		{
			if (_errDist >= min_errDist) errors.SynErr(la.Line, la.Column, n);
			_errDist = 0;
		}

		/// <summary>
		/// True when the lookahead's token type belongs to set s of the table.
		/// </summary>
		protected bool StartOf(int s) {
			return set[s, la.Type];
		}

		/// <summary>
		/// Null is ignored and the previous list is kept; the two setters below behave the same
		/// way.
		/// </summary>
		public void SetPathToSystemFiles(StringCollection lsystemPathFilesList)
		{
			if(lsystemPathFilesList != null)
			{
				systemPathFilesList = lsystemPathFilesList;
			}
		}

		public void SetPathToUserFiles(StringCollection userPath)
		{
			if(userPath != null) userPathFilesList = userPath;
		}

		public void SetPathToAdditionalIncludeFiles(StringCollection additionalPath)
		{
			if(additionalPath != null) _AdditionalIncludeDirectories = additionalPath;
		}

		/// <summary>
		/// Same throttling as SynErr, but for semantic errors, positioned at the last consumed
		/// token.
		/// </summary>
		public void SemErr (string msg)
		{
			if(_errDist >= min_errDist) errors.Error(_t.Line, _t.Column, msg);
			_errDist = 0;
		}
		
		#endregion public methods

		#region private methods		
		/// <summary>
		/// Elements are added only for files that do not belong to the active project.
		/// </summary>
		private bool CanAddRootElements(ParsedFile file)
		{
			if(file == null) return false;
			return !IsInActiveProject(file.Path);
		}

		private void SetIncludeProject(SourceFile includeFile)
		{
			if(includeFile == null || _CompileUnit == null) return;
			ProjectElement project = _CompileUnit.Project;
			if(project == null) return;

			includeFile.AssignProject(project);
		}

		/// <summary>
		/// Replaces the include record's root elements with converted copies of the parsed file's
		/// top-level nodes. When the include is not the compile unit's own include file, the nodes
		/// are first attached to a temporary SourceFile named after the parsed one. Finally
		/// detaches them and cleans that file up even if conversion throws. Nothing happens when
		/// the parse produced no nodes, including a cache hit that left sourceFile null.
		/// </summary>
		private void AddRootElements(ParsedFile include, LanguageElement sourceFile, bool storeInclude)
		{
			if(include == null || sourceFile == null) return;

			NodeList elements = sourceFile.Nodes;
			
			if(elements == null || elements.Count == 0) return;
			if(include.RootElements == null) return;

			SourceFile fictiveFile = null;
			try
			{	
				if(!storeInclude)
				{
					fictiveFile = new SourceFile(sourceFile.Name);
					LanguageElementCollection tempCollection = new LanguageElementCollection();
					tempCollection.AddRange(elements);
					fictiveFile.AddNodes((LanguageElementCollectionBase)tempCollection);
				}
				include.RootElements.Clear();
				ConvertAndAddRootElements(elements, include.RootElements, include);
			}
			finally
			{
				if(fictiveFile != null)
				{
					fictiveFile.RemoveAllNodes();
					fictiveFile.CleanUpOwnedReferences();
				}
			}
		}

		/// <summary>
		/// Namespace references are not stored themselves; recursion flattens their children into
		/// the same list. Elements that convert to null are skipped, and each converted element
		/// that supports IElementModifier is parented to the include record.
		/// </summary>
		private void ConvertAndAddRootElements(NodeList nodes, IElementCollection rootElements, ParsedFile include)
		{
			if(nodes == null || nodes.Count == 0) return;
			LiteConverter converter = new LiteConverter();

			int iCount = nodes.Count;
			for(int i = 0;i < iCount;++i)
			{
				LanguageElement lElement = nodes[i] as LanguageElement;
				if(lElement != null && lElement.ElementType == LanguageElementType.NamespaceReference)
				{
					ConvertAndAddRootElements(lElement.Nodes, rootElements, include);
					continue;
				}
				IElement iElement = converter.ConvertElement(lElement);

				if(iElement != null) rootElements.Add(iElement);
				IElementModifier iElementModifier = iElement as IElementModifier;
				if(iElementModifier != null) iElementModifier.SetParent(include);
			}
		}
		private string GetActiveFilename()
		{
			if(CppSourceFile != null)
			{
				return CppSourceFile.Name;
			}

			return string.Empty;
		}

		/// <summary>
		/// Passes the active file and header pair to the shared storage's cycling check. A result
		/// below 100 records the header use and returns false; any other result returns true.
		/// </summary>
		private bool IsIncludeFilesCycling(string fileName)
		{
			string activeFilename = GetActiveFilename();
			if (PreprocessingContextStorage.CheckForCycling(activeFilename, fileName) < 100)
			{
				PreprocessingContextStorage.UseHeaderFile(activeFilename, fileName);
			}
			else
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// On a case-insensitive match with _StopIncludeFile, forces the lookahead to EOF so the
		/// directive loop ends. ProcessInclude still handles the matched include itself.
		/// </summary>
		private bool StopPreprocess(string includeFile)
		{
			if(_StopIncludeFile == string.Empty || _StopIncludeFile == null || includeFile == null || includeFile == string.Empty)
			{
				return false;
			}
			if(String.Compare(_StopIncludeFile, includeFile, true) == 0)
			{
				la.Type = (int)TokenType.TOKEN_EOF;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Decides whether the cached record can be used as it is. A null record cannot. With no
		/// compile-unit include file to look for, it can. Otherwise it is used only when it does
		/// not contain that file, so a record that contains it gets reparsed.
		/// </summary>
		private bool NeedGetIncludeFile(ParsedFile include, string includeFilePath)
		{
			if(include == null)
			{
				return false;
			}

			if(String.IsNullOrEmpty(includeFilePath))
			{
				return true;
			}

			if(include.HasIncludeFile(includeFilePath))
			{
				return false; 
			}

			return true;
		}

		public Stack IncludeStack
		{
			get 
			{
				// Recreated lazily if it was set to null.
				if(_IncludeStack == null) _IncludeStack = new Stack();
				return _IncludeStack;
			}
			set { _IncludeStack = value; }
		}

		/// <summary>
		/// With storeInclude, the file is parsed with members into the compile unit's existing
		/// include node, and that node is adopted as IncludeFile if none was set. Otherwise a
		/// lighter parse that skips members creates a new tree. A parse that yields a SourceFile
		/// marks the record as parsed from C++ and copies its macro ranges. User files are
		/// synchronised with the C++ project unless plug-in mode is on.
		/// </summary>
		private LanguageElement ParseInclude(ParsedFile include, string path, bool storeInclude, LanguageElement sourceFile, bool isSystemFile)
		{
			if(storeInclude)
			{
				sourceFile = ParseFile(path, sourceFile as SourceFile, false);
				
				if(_CompileUnit.IncludeFile == null)
				{
					_CompileUnit.IncludeFile = sourceFile;   
				}
			}
			else
			{
				sourceFile = ParseFile(path);
			}
			
			SourceFile sFile = sourceFile as SourceFile;
			if(include != null && sFile != null)
			{
				include.FileWasParsedFromCpp = true;
				include.SetMacroRanges(sFile.MacroRanges);
			}

			if(sFile != null && !isSystemFile && !IsPlugInMode)
			{
				CppProjectElement cppProject = _CompileUnit.Project as CppProjectElement;
				string filePath = sFile.Name;
				if (cppProject != null && filePath != null)
				{
					cppProject.SynchronizeCppDiskFile(filePath, sFile);
				}
			}
			return sourceFile;
		}

		/// <summary>
		/// True when the owner's active project has a disk file at this path.
		/// </summary>
		private bool IsInActiveProject(string path)
		{
			ProjectElement project = _CompileUnit.Owner.Project;
			if(project == null) return false;
			SourceFile sourceFile = project.FindDiskFile(path);
			return sourceFile != null;
		}

		/// <summary>
		/// True for a file that belongs to the solution but not to the active project. False for an
		/// empty path, or when no project or solution is known.
		/// </summary>
		private bool IsCrossProjectFile(string path)
		{
			if(string.IsNullOrEmpty(path)) return false;

			ProjectElement project = _CompileUnit.Owner.Project;
			if(project == null) return false;
			SolutionElement solution = project.Solution;
			if(solution == null) return false;
			SourceFile sourceFile = solution.FindSourceFile(path);
			bool isSolutionFile = sourceFile != null;
			return	isSolutionFile && IsInActiveProject(path) == false;
		}

		/// <summary>
		/// Handles one #include. The lower-cased path guards against recursion: an include already
		/// on IncludeStack is ignored. A usable cached record has its data copied into the compile
		/// unit without parsing; otherwise the record is created or cleared and the file is parsed.
		/// In both cases the record is linked to the cache entry and the compile unit and marked
		/// not up to date. Root elements are refreshed only when a parse produced a tree.
		/// </summary>
		protected void ProcessInclude(string fileName, bool isSystemFile)
		{
			string path = GetFilePath(fileName);
			// Computed first; a match ends preprocessing by setting the lookahead to EOF.
			bool bStop = StopPreprocess(path);
			if(path == null || path.Length == 0)
			{
				return;
			}

			string lower_path = path.ToLower();
			if(IncludeStack.Contains(lower_path)) return;
			IncludeStack.Push(lower_path);

			try
			{
				ParsedFile include				= null;
				bool storeInclude				= false;
				string lCompileUnitIncludeFile  = _CompileUnit.IncludeFilePath;
				LanguageElement sourceFile		= null;

				// The compile unit's own include file is parsed in full into its existing tree,
				// unless this include is also the stop file.
				if(lCompileUnitIncludeFile != null && String.Compare(lCompileUnitIncludeFile, path, true) == 0 && !bStop)
				{
					storeInclude = true;
					sourceFile = _CompileUnit.IncludeFile;
				}

				include = GetParsedFile(path);
				if(include != null && !storeInclude && NeedGetIncludeFile(include, lCompileUnitIncludeFile))
				{
					include.AddDataToCompileUnit(_CompileUnit);
					if(!isSystemFile && !IsPlugInMode)
					{
						CppProjectElement cppProject = _CompileUnit.Project as CppProjectElement;
						if(cppProject != null && path != null)
						{
							cppProject.SynchronizeCppDiskFile(path, include);
						}
					}
				}
				else
				{
					if(include == null)
					{
						include = CreateParsedFile(path);
					}
					else
					{
						include.Clear();
					}
					
					sourceFile = ParseInclude(include, path, storeInclude, sourceFile, isSystemFile);
				}
				
				if(_CacheEntry != null) _CacheEntry.AddInclude(include);
				if(_CompileUnit != null) _CompileUnit.AddInclude(include);
				
				include.VersionIsUpToDate = false;

				AddRootElements(include, sourceFile, storeInclude);
			}
			finally
			{
				// Popped in finally, so a failed parse cannot leave the path on the stack and
				// block later includes of the same file.
				IncludeStack.Pop();
			}
		}
		#endregion
		public Token PreProcess(Scanner scanner, Token token) { return PreProcess(scanner, token, null); }
		/// <summary>
		/// Entry point for a run of directives. It sets the context, resets the first-boot flag and
		/// starts _t as an empty token. The start rule is applied to each directive in turn, with
		/// whitespace tokens between directives skipped. Returns the first non-directive token,
		/// which may be EOF.
		/// </summary>
		public Token PreProcess(Scanner scanner, Token token, LanguageElement context)
		{
			_PreProcessContext = context;
			_IsFirstBoot = true;
			
			_t = new CppToken();
			_t.Value = "";
			this.scanner = scanner;
			while (IsPreprocessorDirective(token))
			{
				token = ApplyStartRule(token);
				while(token.Type == (int)TokenType.TOKEN_WHITESPACE)
				{
					token = scanner.Scan();
				}
			}

			return token;
		}

		public void Reset()
		{
			// Clears only the conditional stack; tokens, queues and cached data are kept.
			_IfConditions.Clear();
		}
		
		protected void SetMacroFullRanges(SourceRange macroNameRange, SourceRange macroFullRange, string definitionPath, SourceRange definitionNameRange )
		{
			// Ignores calls made without a source file, a macro-range map, a name range or a
			// definition path.
			if(CppSourceFile == null || CppSourceFile.MacroRanges == null || macroNameRange == SourceRange.Empty || definitionPath == null || definitionPath == string.Empty)
			{
				return;
			}

			SetMacroRanges(macroNameRange, macroFullRange, definitionPath, definitionNameRange, CppSourceFile);
		}

		/// <summary>
		/// Rescans the text of a macro definition token with a reader anchored at the token's start
		/// line and offset, so recorded ranges are in file coordinates. Does nothing unless macro
		/// ranges are being set into expansions.
		/// </summary>
		protected void PrePreprocessMacroDefinition(Token otherPpToken)
		{
			if(otherPpToken == null || !SetMacroRangesIntoMacroExpansion)
			{
				return;
			}
			string value = otherPpToken.Value;
			SourcePoint start = otherPpToken.Range.Start;
			ISourceReader reader = new SourceStringReader(value, start.Line, start.Offset);
			Scanner scanner = new Scanner(reader);
			PreProcessMacroDefinition(scanner);
		}

		/// <summary>
		/// Each non-empty token is looked up, and only names with a local define get a range
		/// recorded.
		/// </summary>
		private void PreProcessMacroDefinition(Scanner scanner)
		{
			if(scanner == null)
			{
				return;
			}
			Token token = scanner.Scan();
			while(token != null && token.Type != (int)TokenType.TOKEN_EOF)
			{
				string tokenValue = token.Value;
				if(tokenValue != null && tokenValue != string.Empty)
				{
					SetMacroRange(tokenValue, token.Range);
				}
				token = scanner.Scan();
			}
		}

		/// <summary>
		/// Expands through the shared MacroHelper, which is reset and given the current file and
		/// range flag before each use. Every resulting token gets the current call number. Tokens
		/// whose range is all zero receive the range from the first macro token's top to the
		/// provider list's bottom. The counter then advances, so the third expansion that returns
		/// tokens carries 3. Returns null for a null token or when the helper produces no list.
		/// </summary>
		public Queue PreProcessMacroCore(Token token, MacroTokenProviderList mtp, SourceRange firstTokenRange, SourcePoint endMacroPoint, MacroState ms)
		{
			if(token == null)
			{
				return null;
			}

			SourcePoint macroExpansionStartRangePoint = firstTokenRange.Top;

			if(ms == null)
			{
				ms = new MacroState();
			}

			MacroHelperExpander.Reset();
			SourcePoint macroExpansionEndRangePoint = mtp.GetBottom();

			MacroHelperExpander.SourceFile = CppSourceFile;
			MacroHelperExpander.SetMacroRanges = SetMacroRangesIntoMacroExpansion;

			ArrayList tokens = MacroHelperExpander.GetAllTokensFromMacro(token, mtp, ms);
			if(tokens != null)
			{
				CppToken lScannerToken = null;
				SourcePoint startTokenRange = SourcePoint.Empty;
				SourcePoint endTokenRange = SourcePoint.Empty;
				SourceRange range = SourceRange.Empty;
				int iCount = tokens.Count;
				for(int i = 0;i < iCount;++i)
				{
					lScannerToken = (CppToken)tokens[i];
					range = lScannerToken.Range;

					startTokenRange = range.Top;
					endTokenRange = range.Bottom;
					lScannerToken.MacroCallNumber = _MacroCallCounter;
					if(startTokenRange.Line == 0 && startTokenRange.Offset == 0
						&& endTokenRange.Line == 0 && endTokenRange.Offset == 0)
					{
						lScannerToken.Range = new SourceRange(macroExpansionStartRangePoint, macroExpansionEndRangePoint);
					}
				}

				++_MacroCallCounter;
				return new Queue(tokens);
			}
			return null;
		}

        /// <summary>
        /// Moves the lookahead into _t and takes the next queued token; on the first call after
        /// PreProcess the shift is skipped. The queue must not be empty, since Queue.Dequeue throws
        /// on an empty queue.
        /// </summary>
        protected void PreprocessorQueue(Queue queue) {
			if(_IsFirstBoot)
				_IsFirstBoot = false;
			else
				_t = la;
            la = (Token)queue.Dequeue();
        }
		#region properties

		private bool ShouldUpdateCacheInfo
		{
			get { return _ShouldUpdateCacheInfo; }
			set { _ShouldUpdateCacheInfo = value; }
		}
		
		protected Stack IfConditions { get { return _IfConditions; } }
		protected Queue MacrosQueue { get { return _MacrosQueue; } }
		protected int errDist { get { return _errDist; } set { _errDist = value; } }
		public Scanner scanner { get { return _scanner; } set { _scanner = value; } }
		
		protected Token t { get { return _t; } set { _t = value; } }

		
		protected SourceFile SourceFile { get { return _SourceFile; } }
		protected Number LastEvaluatedExpression { get { return _LastEvaluatedExpression; } set { _LastEvaluatedExpression = value; } }
		
		/// <summary>
		/// True only when a condition is on the stack and its top entry is true.
		/// </summary>
		public bool ConditionWasTrue	
		{
			get
			{
				return _IfConditions.Count > 0 && (bool)_IfConditions.Peek();
			}
		}

		public CompileUnit FileCompileUnit
		{
			get { return _CompileUnit; }
			set	{ _CompileUnit = value; }
		}

		public bool ShouldReturnPpToken
		{
			get {return scanner.ShouldReturnPpToken;}
			set {scanner.ShouldReturnPpToken = value;}
		}
		
		protected bool InIncludeDirective
		{
			get {return scanner.InIncludeDirective;}
			set {scanner.InIncludeDirective = value;}
		}
		

		public ParsedFile CacheEntry
		{
			get {return _CacheEntry;}
		}
		
		private bool IsNextParenOpen()
		{
			if(scanner == null) return false;
			return scanner.IsNextParenOpen();
		}
		
		public Queue ExpandMacro(bool isGet, Token token)
		{
			return ExpandMacroCore(isGet, token, true);
		}

		/// <summary>
		/// Builds the token provider list for the macro at token and returns null when the name has
		/// no local define. It records the list's text in CurrentMacro, then expands from the token
		/// the list selects for the current state. setDummyRanges reaches the helper through
		/// MacroState.
		/// </summary>
		public Queue ExpandMacroCore(bool isGet, Token token, bool setDummyRanges)
		{
			SourceRange ppTokenRange = token.Range;
			MacroState ms = new MacroState();
			ms.SetDummyRange = setDummyRanges;
			MacroTokenProviderList list = GetMacroList(token, scanner, isGet, ms);
			if(list == null) { return null; }
			CurrentMacro = list.ToString();
			SourcePoint endMacroPoint = token.Range.End;
			return PreProcessMacroCore(list.ScannerWhichStep(ms), list, ppTokenRange, endMacroPoint, ms);
		}

		/// <summary>
		/// Replaces this instance's scanner with externalScanner before expanding; the replacement
		/// remains after the call.
		/// </summary>
		public Queue ExpandMacro(bool isGet, Token token, Scanner externalScanner)
		{
			scanner = externalScanner;
			return ExpandMacro(isGet, token);
		}
		
		/// <summary>
		/// Same as the overload above, but with dummy ranges turned off in the macro state.
		/// </summary>
		public Queue ExpandMacroWithSaveRanges(bool isGet, Token token, Scanner externalScanner)
		{
			scanner = externalScanner;
			return ExpandMacroCore(isGet, token, false);
		}

		public Token GetToken(bool isGet)
		{
			// True consumes the next token; false only peeks at it.
			if(isGet) return scanner.Scan();
			return scanner.Peek();
		}

		/// <summary>
		/// Records a range for one identifier if it names a local define; the name range also
		/// serves as the full range.
		/// </summary>
		protected void SetMacroRange(string macroName, SourceRange nameRange)
		{
			if(macroName == null || macroName == string.Empty) return;
			DefineBase macroDefinition = _CompileUnit.ReturnDefineLocal(macroName);
				
			if(macroDefinition == null) return;
			SourceRange definitionNameRange = macroDefinition.NameRange;
			string definitionPath = macroDefinition.Path;
			SetMacroFullRanges(nameRange, nameRange, definitionPath, definitionNameRange);
		}
		
		/// <summary>
		/// Object-like defines are tried first. If the const expands to the name of a function-like
		/// macro, its prefix tokens become the head list, and token and the define are switched by
		/// reference to that macro so its arguments are collected next. The finally block records
		/// the full range from the original macro name to wherever token ended up, such as the
		/// closing parenthesis of the argument list.
		/// </summary>
		public MacroTokenProviderList GetMacroList(Token token, Scanner sc, bool isGet, MacroState ms)
		{		
			if(token == null) return null;
			SourceRange startMacroRange = token.Range;
			DefineBase defineConst		= _CompileUnit.ReturnDefineLocal(token.Value);
			if(defineConst == null) return null;
			string definitionPath =	defineConst.Path;
			SourceRange definitionRange = defineConst.NameRange;
			ArrayList headList = null;
			try
			{
				MacroTokenProviderList defineConstList = GetMacroListFromDefineConst(ref defineConst, ref token, sc, ms, out headList);
				if(defineConstList != null) return defineConstList;
				
				MacroTokenProviderList defineMacroList = GetMacroListFromDefineMacro(defineConst, ref token, sc, isGet, ms);
				if(defineMacroList == null) return null;
				if(headList != null && headList.Count > 0)
				{
					defineMacroList.HeadList = headList;
				}
				return defineMacroList;
			}
			finally
			{
				if(token != null)
				{
					SourceRange macroRange = new SourceRange(startMacroRange.Top, token.Range.End);
					SetMacroFullRanges(startMacroRange, macroRange, definitionPath, definitionRange);
				}
			}
		}
		
		/// <summary>
		/// Without a following '(' the const stands alone and a one-token list is returned. With
		/// '(' the const is expanded. If its last token names a function-like macro, that token is
		/// removed, the remaining tokens take the original token's range and go to headList, the
		/// ref parameters are redirected to the macro, and null is returned so the caller collects
		/// arguments. For example, with CALL defined as F and F function-like, CALL(1) gives an
		/// empty head and token F. Otherwise a one-token list of the original token is returned; an
		/// empty expansion gives null.
		/// </summary>
		public MacroTokenProviderList GetMacroListFromDefineConst(ref DefineBase defineConst, ref Token token, Scanner sc, MacroState ms, out ArrayList headList)
		{
			headList = null;
			if(defineConst == null || !(defineConst is DefineConst) || token == null)
			{
				return null;
			}

			MacroTokenProviderList defineListResult = null;
			NodeList arg = new NodeList();

			if(!IsNextParenOpen())
			{
				ArrayList tokenList = new ArrayList();
				tokenList.Add(token);
				arg.AddRange(tokenList);
				defineListResult = new MacroTokenProviderList(arg, _CompileUnit);
				return defineListResult;
			}
			
			MacroHelper helper = new MacroHelper(_CompileUnit);
			helper.SetMacroRanges = SetMacroRangesIntoMacroExpansion;
			helper.SourceFile = CppSourceFile;
			ArrayList result = helper.GetTokensFromMacro((DefineConst)defineConst, ms, token.Value);

			if(result == null || result.Count == 0) return null;

			int lastIndex = result.Count - 1;
			Token lastToken = result[lastIndex] as Token;
			DefineBase newDefineConst = _CompileUnit.ReturnDefineLocal(lastToken.Value);

			if(newDefineConst != null && newDefineConst is DefineMacro)
			{
				result.RemoveAt(lastIndex);

				foreach(Token tokenItem in result)
				{
					tokenItem.Range = token.Range;
				}
				
				headList = result;
				token = lastToken;
				defineConst = newDefineConst;
			}
			else
			{
				arg.Add(token);
				defineListResult = new MacroTokenProviderList(arg, _CompileUnit);
				return defineListResult;
			}
			return null;
		}
		
		/// <summary>
		/// Collects the macro name and every token through the matching ')' by tracking parenthesis
		/// depth; EOF ends the loop early. For F(a, G(b)) the depth becomes 1 at the first '(' and
		/// 2 at G's '(', then drops to 1 and finally 0 at the last ')', which ends the loop. Inner
		/// macro names get a range recorded when seen, and each ')' pops the range of the most
		/// recent function-like inner name. FirstToken is set to the last token read.
		/// </summary>
		public MacroTokenProviderList GetMacroListFromDefineMacro(DefineBase defineMacro, ref Token token, Scanner sc, bool isGet, MacroState ms)
		{
			if(defineMacro == null || !(defineMacro is DefineMacro) || !IsNextParenOpen() || token == null)
			{
				return null;
			}

			ArrayList list = new ArrayList();
			int parenPlusCount = 0;
			DefineBase innerMacro = null;
			NodeList arg = new NodeList();
			ArrayList macroRanges = new ArrayList();
			list.Add(token);
			
			while (token.Type != (int)TokenType.TOKEN_ParenClose || parenPlusCount != 0)
			{
				if (token.Type == (int)TokenType.TOKEN_EOF) break;
				token = GetToken(isGet);

				innerMacro = _CompileUnit.ReturnDefineLocal(token.Value);
				if(innerMacro != null)
				{
					SetMacroFullRanges(token.Range, token.Range, innerMacro.Path, innerMacro.NameRange);
					if(innerMacro is DefineMacro && IsNextParenOpen())
					{
						macroRanges.Add(token.Range);
					}
				}

				if (token.Type == (int)TokenType.TOKEN_ParenOpen) parenPlusCount++;
				if (token.Type == (int)TokenType.TOKEN_ParenClose)
				{
					if(macroRanges != null && macroRanges.Count > 0)
					{
						int lastIndex = macroRanges.Count - 1;
						SourceRange innerMacroRange = (SourceRange)macroRanges[lastIndex];
						macroRanges.RemoveAt(lastIndex);
						
						if(innerMacro != null)
						{
							SetMacroFullRanges(innerMacroRange, new SourceRange(innerMacroRange.Top, token.Range.End), innerMacro.Path, innerMacro.NameRange);
						}
					}

					--parenPlusCount;
				}
				
				list.Add(token);
			}
			
			arg.AddRange(list);
			MacroTokenProviderList mtpList = new MacroTokenProviderList(arg, _CompileUnit);
			mtpList.FirstToken = token;
			return mtpList;
		}

		protected void GetMacrosesFromDefinition(string definition, SourceRange ppTokenRange)
		{
			if(CppSourceFile == null)
			{
				return;
			}
			// Moves the anchor one column left before delegating, so with AddRange's first-line
			// formula a token at offset k lands at the directive's start offset plus k minus 2.
			SourcePoint ppTokenNextPoint = ppTokenRange.Start;
			ppTokenNextPoint.Offset -= 1;
			GetMacrosesFromDefinition(definition, ppTokenNextPoint, SourceFile, _CompileUnit);
		}

		/// <summary>
		/// Scans a definition's text and records a range for each object-like define and for each
		/// function-like define followed by '('. AddRange maps the ranges into the file; after the
		/// first newline token the mapping switches to the later-line form.
		/// </summary>
		public static void GetMacrosesFromDefinition(string definition, SourcePoint ppTokenStartPoint, SourceFile sourceFile, CompileUnit unit)
		{
			if(sourceFile == null)
			{
				return;
			}

			ISourceReader reader = new SourceStringReader(definition);
			Scanner scanner = new Scanner(reader);

			CppToken token = scanner.Scan() as CppToken;

			DefineBase define = null;
			string key = string.Empty;
			bool lFirstLine = true;

			while(token != null && token.Type != (int)TokenType.TOKEN_EOF)
			{
				if(token.Value == "\n") lFirstLine = false;
				
				key = token.Value;
				
				define = unit.ReturnDefineLocal(key);
				if(define != null)
				{
					if(define is DefineConst || (define is DefineMacro && scanner.IsNextParenOpen()))
					{
						SourceRange newRange = AddRange(token.Range, ppTokenStartPoint, lFirstLine);
						SetMacroRanges(newRange, newRange, define.Path, define.NameRange, sourceFile);
					}
				}

				token = scanner.Scan() as CppToken;
			}
		}

		/// <summary>
		/// Maps a range from a rescanned string into file coordinates. Lines are shifted by the
		/// anchor's line minus one; on the first line offsets are also shifted by the anchor's
		/// offset minus one, while later lines keep their offsets. Example: with anchor (10, 20), a
		/// first-line token (1,3)-(1,6) becomes (10,22)-(10,25), and a later token (2,5)-(2,8)
		/// becomes (11,5)-(11,8). The end point reuses the start line, so a multi-line range
		/// becomes single-line.
		/// </summary>
		protected static SourceRange AddRange(SourceRange range, SourcePoint ppTokenStartPoint, bool isFirstLine)
		{
			int ScannerLine			= ppTokenStartPoint.Line;
			int ScannerOffset		= ppTokenStartPoint.Offset;

			int TokenStartOffset	= range.Start.Offset;
			int TokenEndOffset		= range.End.Offset;
			int TokenStartLine		= range.Start.Line;

			int NewStartLine;
			int NewStartOffset;
			if(isFirstLine)
			{
				NewStartOffset		= ScannerOffset + TokenStartOffset - 1;
				NewStartLine		= ScannerLine + TokenStartLine - 1;
			}
			else
			{
				NewStartOffset		= TokenStartOffset;
				NewStartLine		= ScannerLine + TokenStartLine - 1;
			}

			SourcePoint NewStart	= new SourcePoint(NewStartLine, NewStartOffset);
			if(isFirstLine)
			{
				NewStartOffset		= ScannerOffset + TokenEndOffset - 1;
				NewStartLine		= ScannerLine + TokenStartLine - 1;
			}
			else
			{
				NewStartOffset		= TokenEndOffset;
				NewStartLine		= ScannerLine + TokenStartLine - 1;
			}

			SourcePoint NewEnd		= new SourcePoint(NewStartLine, NewStartOffset);
			return new SourceRange(NewStart, NewEnd);
		}

		/// <summary>
		/// Adds a MacroInfo keyed by the name range. If that range already has an entry, or a
		/// required input is missing, nothing changes, so the first recording for a position wins.
		/// </summary>
		public static void SetMacroRanges(SourceRange macroNameRange, SourceRange macroFullRange, string definitionPath, SourceRange definitionNameRange, SourceFile sourceFile)
		{
			if(sourceFile == null || sourceFile.MacroRanges == null || macroNameRange == SourceRange.Empty || definitionPath == null || definitionPath == string.Empty || sourceFile.MacroRanges.ContainsKey(macroNameRange))
			{
				return;
			}

			MacroInfo macroInfo = new MacroInfo(macroFullRange, definitionPath);
			macroInfo.MacroNameRange = macroNameRange;
			macroInfo.MacroDefinitionNameRange = definitionNameRange;
			MacroInfoCollection macrosCollection = sourceFile.MacroRanges;
			if(macrosCollection.ContainsKey(macroNameRange))
			{
				macrosCollection[macroNameRange] = macroInfo;
			}
			else
			{
				macrosCollection.Add(macroNameRange, macroInfo);
			}
		}
		#endregion

		#region Region directive
		/// <summary>
		/// Resets the scanner's peek position and compares the next non-whitespace token's text
		/// with str, which is "region" or "endregion" for the callers below.
		/// </summary>
		bool IsRegionBase(string str)
		{
			ResetPeek();
			Token nextToken = Peek();
			if(nextToken == null)
			{
				return false;
			}
			string tokenValue = nextToken.Value;
			if(tokenValue != null && tokenValue == str)
			{
				return true;
			}
			return false;
		}

		protected bool IsEndRegion()
		{
			return IsRegionBase("endregion");
		}

		protected bool IsRegion()
		{
			return IsRegionBase("region");
		}

		/// <summary>
		/// Peeks past whitespace tokens without consuming them.
		/// </summary>
		private Token Peek()
		{
			Token token = scanner.Peek();
            while (token.Type == (int)TokenType.TOKEN_WHITESPACE)
            {
                token = scanner.Peek();
            }
			return token;
		}

		private void ResetPeek()
		{
			scanner.ResetPeek();
		}		
		#endregion //Region Directive
	}

	//-----------------------------------------------------------------------------------------
}
