/*
 * Turns C++ source into a tree of language elements, starting from a compile unit, a file path, a
 * source reader or an existing element to re-parse. The Parse overloads store the compile unit and
 * file name, open a root context, wrap the input in a Scanner and pass it to Parse(unit, scanner).
 * ParseTypeReferenceExpression and ParseExpression use PrepParse, which also creates a
 * preprocessor and primes the lookahead before one grammar rule runs. DoParse re-parses an element
 * already in the tree, and CallAppropriateParseRule picks the rule by element type. Each entry
 * point ends in a finally block that calls CleanUpParser, whether parsing returns or throws.
 */
using System;
using System.Collections.Generic;

using DevExpress.SolriNex.StructuralParser;

using TelraTro.CppScanner;
using TelraTro.CppCompileUnit;
using TelraTro.NewPreprocessor;
using TelraTro.VariableParametrs;

namespace TelraTro.CppParser
{
    public partial class ParserCpp : CppParserBase
	{
		#region Ctor & Parser
		/// <summary>
		/// Expects the scanner to be set up and the first token already read, as DoParse does just
		/// before calling it. A null context returns without parsing anything.
		/// </summary>
		void CallAppropriateParseRule(LanguageElement context) {
			if (context == null) return ;
            // Each group of ElementType cases picks the grammar rule that can
            // re-parse that kind of element. Unlisted types leave the tree as it was.
            switch (context.ElementType)
            {
                // A whole file is parsed to the end. Expect(_EOF) consumes the end token, so
                // t.Range.End marks where the file ends and the root context is stretched to it.
                case LanguageElementType.SourceFile:
                    Parser();
                    Expect(CppToken._EOF);
                    SetContextEnd(t.Range.End);
                    break;
                // These containers hold top-level declarations, so their bodies are read with the
                // translation-unit rule.
                case LanguageElementType.Namespace:
                case LanguageElementType.TemplateModifier:
                case LanguageElementType.ExternDeclaration:
                    TranslationUnit();
                    break;
                // Anything whose body is a block of statements is re-read as a statement sequence.
                case LanguageElementType.Method:
                case LanguageElementType.Do:
                case LanguageElementType.PropertyAccessorGet:
                case LanguageElementType.PropertyAccessorSet:
                case LanguageElementType.If:
                case LanguageElementType.Else:
                case LanguageElementType.Case:
                case LanguageElementType.Switch:
                case LanguageElementType.For:
                case LanguageElementType.ForEach:
                case LanguageElementType.While:
                case LanguageElementType.Try:
                case LanguageElementType.Catch:
                case LanguageElementType.Finally:
                case LanguageElementType.EventAdd:
                case LanguageElementType.EventRemove:
                case LanguageElementType.EventRaise:
                    StatementSeq();
                    break;
                case LanguageElementType.Property:
                case LanguageElementType.Event:
                    AccessorSpecification();
                    break;
                case LanguageElementType.Class:
                case LanguageElementType.Interface:
                case LanguageElementType.Struct:
                case LanguageElementType.Union:
                case LanguageElementType.ManagedClass:
                case LanguageElementType.ManagedStruct:
                case LanguageElementType.InterfaceClass:
                case LanguageElementType.ValueClass:
                case LanguageElementType.ValueStruct:
                    MemberSpecification();
                    break;
                case LanguageElementType.Enum:
                    EnumeratorList();
                    break;
                default:
                    return ;
			}
		}

		/// <summary>
		/// Reentrent parse method for the structural parser engine
		/// </summary>
		/// <param name="unit">The current compile unit</param>
		/// <returns>The parsed structure</returns>
		public LanguageElement Parse(CppCompileUnit.CompileUnit unit) {
			// A null unit returns null before its Name is read.
			if (unit == null)
				return null;
			// With no explicit path, the unit's Name is used as the file to open.
			return Parse(unit, unit.Name);
		}

		/// <summary>
		/// Reentrent parse method for the structural parser engine
		/// </summary>
		/// <param name="unit">The current compile unit</param>
		/// <param name="path">The full name of the file to parse</param>
		public LanguageElement Parse(CppCompileUnit.CompileUnit unit, string path)
		{
			// Passing no root node makes the three-argument overload open a fresh root context
			// from the path.
			return Parse(unit, path, null);
		}

		/// <summary>
		/// A non-null rootNode becomes the root context instead of a new one built from the path.
		/// </summary>
		public LanguageElement Parse(CompileUnit unit, String path, SourceFile rootNode)
		{
            // Declared outside the try so the finally block can dispose it. It stays null if the
            // method returns early or GetSourceReader throws.
            ISourceReader fileReader = null;
			try {
				// _FileName is set before the null check, and the finally block still runs
				// CleanUpParser on that early return.
				_FileName = path;
				if (unit == null)
					return null;
				// save the reference to the current compile unit
                _CompileUnit = unit;

				// push the context on the top of the stack
				GetParsedFile(_FileName);
                if (rootNode == null)
					OpenRootContext(path);
                else
                    OpenRootContext(rootNode);
                // This overload opens the reader itself, so it also disposes it in the finally
                // block.
                fileReader = CppFileHelper.GetSourceReader(path);
                Scanner fileScanner = new Scanner(fileReader);
                Parse(unit, fileScanner);
                return RootNode;
			}
			finally {
                if (fileReader != null)
                    fileReader.Dispose();
                CleanUpParser();
			}
		}

		/// <summary>
		/// Reentrent parse method for the structural parser engine
		/// </summary>
		/// <param name="unit">The current compile unit</param>
		/// <param name="reader">A source reader for providing the raw input to parse</param>
		public LanguageElement Parse(CppCompileUnit.CompileUnit unit, ISourceReader reader)
		{
			// Unlike the path overloads, unit is dereferenced with no null check, so callers must
			// pass a non-null unit.
			try
			{
				// save the reference to the current compile unit
				_CompileUnit = unit;

				// push the context on the top of the stack
				_FileName = unit.Name;
				GetParsedFile(_FileName);
				OpenRootContext(unit);
				Scanner readerScanner = new Scanner(reader);
				// The reader belongs to the caller and is not disposed here; it is only kept in
				// _Reader for the parse.
				_Reader = reader;
				Parse(unit, readerScanner);
				return RootNode;
			}
			finally {
				CleanUpParser();
			}
		}

        /// <summary>
        /// Shared setup for the single-rule entry points. It must run before any grammar rule,
        /// because it creates the scanner, the preprocessor and the first lookahead.
        /// </summary>
        private void PrepParse(CompileUnit unit, ISourceReader reader)
        {
			// save the reference to the current compile unit
			_CompileUnit = unit;

			// push the context on the top of the stack
			_FileName = unit.Name;
			GetParsedFile(_FileName);
			OpenRootContext(unit);
            scanner = new Scanner(reader);
            _Reader = reader;
			scanner = scanner;
            // The preprocessor shares IncludeFileStack, so nested includes are tracked in the same
            // stack the parser uses.
            _Preprocessor = new NewCppPreprocessor(unit, _FileName);
			_Preprocessor.IncludeStack = IncludeFileStack;
            if (RootNode is SourceFile)
                _Preprocessor.CppSourceFile = (SourceFile)RootNode;
            // While include files are being parsed, the scanner is told not to add comments.
            if (_IncludeFilesParsing)
                CppScanner.ShouldSkipCommentAdding = true;
            // An empty placeholder token sits in la so that Get() can move past it and load the
            // first real token.
            la = new CppToken();
            la.Value = "";
            Get();
        }

        /// <summary>
        /// Returns null when the declaration specifiers yield no type. In that case the declarator
        /// is never parsed.
        /// </summary>
        public TypeReferenceExpression ParseTypeReferenceExpression(CompileUnit unit, ISourceReader reader)
        {
            try
            {
                PrepParse(unit, reader);

                TypeReferenceExpression typeExpr = null;
                CppDeclarator decl = new CppDeclarator();
                decl.ParseWithoutVarName = false;
                DeclSpecifier(ref decl, out typeExpr);

                if (typeExpr == null)
                    return null;

                Expression exprName;
                
                // The name expression from Declarator is discarded. Only the parts recorded in
                // decl are merged into the base type by GetFullType.
                Declarator(ref decl, out exprName);
                typeExpr = GetFullType(decl, typeExpr);
                
                return typeExpr;
            }
            finally
            {
                CleanUpParser();
            }
        }

        /// <summary>
        /// Reads exactly one expression from the start of the input. Any text after it is left
        /// unread.
        /// </summary>
        public override Expression ParseExpression(CompileUnit unit, ISourceReader reader)
        {
            try
            {
                PrepParse(unit, reader);

				Expression exprContext = null;
                Expression(out exprContext);

                return exprContext;
            }
            finally
            {
                CleanUpParser();
            }
        }

        /// <summary>
        /// Re-parses the text of an existing element in place, using that element as the root.
        /// </summary>
        protected override LanguageElement DoParse(ParserContext parserContext, ISourceReader reader)
        {
            try
            {
                LanguageElement context = parserContext.Context;
                if (context == null)
                    return null;
                SetRootNode(context);

                CheckForParseAsNativeCode(parserContext);

                _CompileUnit = GetCompileUnit(parserContext);
                _FileName = _CompileUnit.Name;
                GetParsedFile(_FileName);
                _Reader = reader;
                _Preprocessor = new NewCppPreprocessor(_CompileUnit, _FileName);
                _Preprocessor.IncludeStack = IncludeFileStack;

                SourceFile sourceFile = context as SourceFile;
                // A source file is being rebuilt from scratch. Its defines, declared types, text
                // strings and macro ranges are cleared so that nothing from the previous parse
                // remains.
                if (sourceFile != null)
                {
                    sourceFile.SetDocument(parserContext.Document);
                    sourceFile.TextStrings = TextStrings;
                    TextStrings.Clear();
                    _CompileUnit.ClearDefines();
                    _CompileUnit.DeclaredTypes.Clear();
                    if (sourceFile.MacroRanges != null)
                        sourceFile.MacroRanges.Clear();
                    _Preprocessor.CppSourceFile = sourceFile;
                }

                // Unlike PrepParse, there is no OpenRootContext call here, because SetRootNode has
                // already made the existing element the root.
                scanner = new Scanner(reader);
                if (_IncludeFilesParsing)
                    CppScanner.ShouldSkipCommentAdding = true;
                
                la = new CppToken();
                la.Value = "";
                Get();

                CallAppropriateParseRule(context);

                // Comments collected during this parse are copied to the caller's context before
                // BindComments attaches them to elements.
                if (parserContext != null && Comments != null)
                    parserContext.Comments.AddRange(Comments);

                BindComments();
                // The SourceFile rule consumes EOF through Expect, so it ends up in t. Other rules
                // stop before it, so EOF can only still be in la.
                if (context is SourceFile)
                    _LastParsingHasEOF = t != null && t.Type == CppToken._EOF;
                else
                    _LastParsingHasEOF = la != null && la.Type == CppToken._EOF;

                return RootNode;
            }
            finally
            {
                CleanUpParser();
            }
        }
		#endregion Ctor & Parser
	}
}
