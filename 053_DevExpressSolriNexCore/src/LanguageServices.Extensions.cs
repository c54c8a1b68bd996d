/*
 * Resolves language IDs, file extensions and elements to a registered language extension and
 * forwards each language-specific question to that extension through its On... methods or
 * properties. The service registers itself as the parser model's language service when it
 * initializes and unregisters when it finalizes. The extension list is rebuilt from the plug-ins
 * in the "Language" category on every read, leaving out any disabled IDs. Through GetExtension, a
 * null language ID stands for the active document's language. When no extension answers, each call
 * falls back to a default value: null, empty, false, or a plain object. Parsers are made on first
 * request and cached per language, while separately registered parsers take precedence when a
 * parser is looked up by file extension.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Text;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.ZenmeRix.Constants;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The language services over the language extensions that the language plug-ins register
	/// (category "Language"): each call without a language ID works on the active document's
	/// language, and each asks the extension of that language through its events. The parser
	/// model reaches them as its language service (ParserServices.LanguageService).
	/// </summary>
	public sealed partial class LanguageServices : ILanguageService
	{
		/// <summary>
		/// Holds the parsers added by RegisterParsers, in registration order. GetParserFromFileExt
		/// searches this list before it falls back to any language's own parser.
		/// </summary>
		readonly List<ParserBase> _Parsers = new List<ParserBase>();
		/// <summary>
		/// Caches one parser per language ID, with IDs compared without case.
		/// GetParserFromLanguageID fills it. A language whose extension supplies no parser is not
		/// cached, so its extension is asked again on the next call.
		/// </summary>
		readonly Dictionary<string, ParserBase> _LanguageParsers = new Dictionary<string, ParserBase>(StringComparer.OrdinalIgnoreCase);

		protected internal override void InitializeService(InitializeCause cause)
		{
			// Once registered, the parser model reaches this service through
			// ParserServices.LanguageService.
			ParserServices.RegisterLanguageService(this);
		}

		protected internal override void FinalizeService(FinalizeCause cause)
		{
			// Removes the registration made in InitializeService, so the parser model stops
			// calling this service.
			ParserServices.UnregisterLanguageService();
		}
		/// <summary>
		/// Stores language IDs exactly as they were given and matches them with List.Contains
		/// against each extension's LanguageID.
		/// </summary>
		readonly List<string> _DisabledLanguages = new List<string>();

		#region The extensions
		/// <summary>
		/// The registered, enabled language extensions.
		/// </summary>
		LanguageExtensionBase[] Extensions
		{
			// The list is rebuilt on each read, so a disabled or newly loaded language takes
			// effect at once. As a result, every lookup below scans all the plug-in extensions
			// again.
			get
			{
				List<LanguageExtensionBase> result = new List<LanguageExtensionBase>();
				foreach (PlugInExtension extension in SolriNex.PlugInExtensions["Language"])
				{
					LanguageExtensionBase language = extension as LanguageExtensionBase;
					// Skips extensions in the category that are not language extensions, and skips
					// disabled languages.
					if (language != null && !_DisabledLanguages.Contains(language.LanguageID))
						result.Add(language);
				}
				return result.ToArray();
			}
		}
		/// <summary>
		/// The tokens of the text as the language's extension reads them; empty when no extension
		/// of the language tokenizes.
		/// </summary>
		public TokenCollection GetTokens(string text, string languageID)
		{
			LanguageExtensionBase extension = GetLanguageExtension(languageID);
			// Returns an empty collection instead of null, so callers can enumerate the result
			// without a null check.
			return extension == null ? new TokenCollection() : extension.OnGetTokens(text);
		}
		/// <summary>
		/// The extension of the language, the ID compared without case; null when none is
		/// registered.
		/// </summary>
		public LanguageExtensionBase GetLanguageExtension(string languageID)
		{
			// A null or empty ID returns null here and is not mapped to the active language; only
			// GetExtension maps a null ID to the active language.
			if (string.IsNullOrEmpty(languageID))
				return null;
			// When two extensions share an ID, the first one in plug-in order wins.
			foreach (LanguageExtensionBase extension in Extensions)
				if (string.Compare(extension.LanguageID, languageID, StringComparison.OrdinalIgnoreCase) == 0)
					return extension;
			return null;
		}
		public LanguageExtensionBase ActiveExtension
		{
			get { return GetLanguageExtension(Active); }
		}
		/// <summary>
		/// The language of the active text document; null when none is active.
		/// </summary>
		public string Active
		{
			get
			{
				// Both a missing Documents service and the absence of an active text document lead
				// to null.
				TextDocument document = SolriNex.Documents == null ? null : SolriNex.Documents.ActiveTextDocument;
				return document == null ? null : document.Language;
			}
		}
		public ArrayList AllKnownLanguages
		{
			get
			{
				ArrayList result = new ArrayList();
				foreach (LanguageExtensionBase extension in Extensions)
					result.Add(extension.LanguageID);
				return result;
			}
		}
		public void DisableLanguage(string languageID)
		{
			// Duplicate IDs are not added. An ID that no extension has is still stored.
			if (!_DisabledLanguages.Contains(languageID))
				_DisabledLanguages.Add(languageID);
		}
		public void EnableAllLanguages()
		{
			// The disabled IDs can only be cleared all at once, so enabling one language again
			// means calling this and then disabling the others again.
			_DisabledLanguages.Clear();
		}
		/// <summary>
		/// The language of the extension that reads files of the extension (".cs"); null when none
		/// does.
		/// </summary>
		public string GetLanguageID(string fileExt)
		{
			if (string.IsNullOrEmpty(fileExt))
				return null;
			// The file extension is lowercased before it is offered to each extension, so ".CS" is
			// asked as ".cs". The first extension that claims it wins.
			foreach (LanguageExtensionBase extension in Extensions)
				if (extension.SupportsFileExtension(fileExt.ToLowerInvariant()))
					return extension.LanguageID;
			return null;
		}
		/// <summary>
		/// The language of the document that holds the element (of its file's extension when the
		/// file is not open); the active language when it has no file.
		/// </summary>
		public string GetLanguageID(IElement element)
		{
			// An element that is itself a file is used directly; any other element uses its first
			// file.
			ISourceFile file = element as ISourceFile;
			if (file == null && element != null)
				file = element.FirstFile;
			// A null element, or an element with no file, falls back to the active language, which
			// may itself be null.
			if (file == null)
				return Active;
			SourceFile sourceFile = file as SourceFile;
			// The language of an open document takes precedence over the file extension, so a file
			// open under another language keeps that language.
			TextDocument document = sourceFile == null ? null : sourceFile.Document as TextDocument;
			if (document != null)
				return document.Language;
			// Path.GetExtension keeps only the last extension, so "Form1.Designer.cs" gives ".cs".
			// When no language claims the extension, the result falls back to the active language.
			string result = GetLanguageID(Path.GetExtension(file.Name));
			return result != null ? result : Active;
		}
		public string GetLanguageID(DotNetLanguageType type)
		{
			foreach (LanguageExtensionBase extension in Extensions)
				if (extension.DotNetLanguageType == type)
					return extension.LanguageID;
			return null;
		}
		/// <summary>
		/// The language a document is worked on in: the host's language when an extension knows it,
		/// else the language of the file's extension, else the host's.
		/// </summary>
		public string MapDocumentLanguage(string language, string fileName)
		{
			// A host language that some extension knows is kept as it is. Otherwise, for example,
			// an unknown host language together with "a.cs" becomes the language that reads ".cs",
			// if any language does.
			if (GetLanguageExtension(language) != null || string.IsNullOrEmpty(fileName))
				return language;
			string result = GetLanguageID(Path.GetExtension(fileName));
			return result != null ? result : language;
		}
		/// <summary>
		/// The first file extension of the language (".cs" for "CSharp"); the ID itself when it has
		/// none.
		/// </summary>
		public string ToFileExt(string languageID)
		{
			LanguageExtensionBase extension = GetLanguageExtension(languageID);
			if (extension == null || string.IsNullOrEmpty(extension.SupportedFileExtensions))
				return languageID;
			// SupportedFileExtensions is a list separated by ';', so a value of ".cs;.csx" gives
			// ".cs".
			return extension.SupportedFileExtensions.Split(';')[0];
		}
		#endregion

		#region The active language
		/// <summary>
		/// Compares ordinally and ignores case. A null languageID never equals a non-null expected
		/// ID, so with no active document every Is... property below returns false.
		/// </summary>
		static bool IsLanguage(string languageID, string expected)
		{
			return string.Compare(languageID, expected, StringComparison.OrdinalIgnoreCase) == 0;
		}
		public bool IsCSharpLanguage(string languageID) { return IsLanguage(languageID, Str.Language.CSharp); }
		public bool IsBasicLanguage(string languageID) { return IsLanguage(languageID, Str.Language.VisualBasic); }
		public bool IsJavaScriptLanguage(string languageID) { return IsLanguage(languageID, Str.Language.JavaScript); }
		public bool IsXAMLLanguage(string languageID) { return IsLanguage(languageID, Str.Language.XAML); }
		public bool IsHtmlOrXmlLanguage(string languageID)
		{
			return IsLanguage(languageID, Str.Language.HTML) || IsLanguage(languageID, Str.Language.XML)
				|| IsLanguage(languageID, Str.Language.XMLOnly) || IsLanguage(languageID, Str.Language.XAML);
		}
		public bool IsCSharp { get { return IsCSharpLanguage(Active); } }
		public bool IsBasic { get { return IsBasicLanguage(Active); } }
		public bool IsCPlusPlus { get { return IsLanguage(Active, Str.Language.CPlusPlus); } }
		/// <summary>
		/// C++ whose extension supports no CLR settings.
		/// </summary>
		public bool IsNativeCPlusPlus { get { return IsCPlusPlus && !SupportsCLRSettings; } }
		public bool IsJavaScript { get { return IsJavaScriptLanguage(Active); } }
		public bool IsXAML { get { return IsLanguage(Active, Str.Language.XAML); } }
		public bool IsXML { get { return IsLanguage(Active, Str.Language.XMLOnly); } }
		public bool IsHtml { get { return IsLanguage(Active, Str.Language.HTML); } }
		public bool IsHTML_XML { get { return IsHtmlOrXmlLanguage(Active); } }

		/// <summary>
		/// This is the central null rule. A null ID means the active document's extension, while an
		/// empty ID goes to GetLanguageExtension and therefore returns null.
		/// </summary>
		LanguageExtensionBase GetExtension(string languageID)
		{
			return languageID == null ? ActiveExtension : GetLanguageExtension(languageID);
		}
		public bool IsCaseSensitiveLanguage(string languageID)
		{
			LanguageExtensionBase extension = GetExtension(languageID);
			// With no extension the answer is false, so an unknown language is treated as
			// case-insensitive.
			return extension != null && extension.IsCaseSensitive;
		}
		public bool IsCaseSensitive { get { return IsCaseSensitiveLanguage(null); } }
		public string StatementTerminator { get { return ActiveExtension == null ? null : ActiveExtension.StatementTerminator; } }
		public string MemberAccessOperator { get { return ActiveExtension == null ? null : ActiveExtension.MemberAccessOperator; } }
		public string PointerAccessOperator { get { return ActiveExtension == null ? null : ActiveExtension.PointerAccessOperator; } }
		public string TypeAccessOperator { get { return ActiveExtension == null ? null : ActiveExtension.TypeAccessOperator; } }
		/// <summary>
		/// Returns an empty string rather than null when no language is active, unlike the operator
		/// properties above.
		/// </summary>
		public string SupportedFileExtensions { get { return ActiveExtension == null ? string.Empty : ActiveExtension.SupportedFileExtensions; } }
		public bool SupportsCLRSettings { get { return ActiveExtension != null && ActiveExtension.SupportsCLRSettings; } }
		public bool SupportsOutParameters()
		{
			return ActiveExtension != null && ActiveExtension.SupportsOutParameters;
		}
		#endregion

		#region Names, keywords and types
		public bool IsLeadingIdentifierChar(char ch)
		{
			// These identifier rules do not depend on the language: "_x1" is a simple identifier,
			// while "1x" and "a-b" are not.
			return char.IsLetter(ch) || ch == '_';
		}
		public bool IsTrailingIdentifierChar(char ch)
		{
			return char.IsLetterOrDigit(ch) || ch == '_';
		}
		public bool IsSimpleIdentifier(string text)
		{
			if (string.IsNullOrEmpty(text) || !IsLeadingIdentifierChar(text[0]))
				return false;
			for (int i = 1; i < text.Length; i++)
				if (!IsTrailingIdentifierChar(text[i]))
					return false;
			return true;
		}
		/// <summary>
		/// Compares two names by the active language's case rule.
		/// </summary>
		public bool IdentifiersMatch(string identifier1, string identifier2)
		{
			// The third argument of Compare is ignoreCase. With no active extension
			// IsCaseSensitive is false, so "Foo" matches "foo".
			return string.Compare(identifier1, identifier2, !IsCaseSensitive) == 0;
		}
		public bool IsKeyword(string text)
		{
			// The extension sets the result by reference; when no language is active the answer
			// stays false.
			bool result = false;
			if (ActiveExtension != null)
				ActiveExtension.OnCheckKeyword(text, ref result);
			return result;
		}
		/// <summary>
		/// The language's check of a number; without one, any decimal number.
		/// </summary>
		public bool IsNumber(string text)
		{
			double value;
			if (ActiveExtension == null || !ActiveExtension.SupportsCheckNumber)
				return double.TryParse(text, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out value);
			bool result = false;
			ActiveExtension.OnCheckNumber(text, ref result);
			return result;
		}
		public bool IsBuiltInType(string typeName, string languageID)
		{
			bool result = false;
			LanguageExtensionBase extension = GetExtension(languageID);
			if (extension != null)
				extension.OnCheckBuiltInType(typeName, ref result);
			return result;
		}
		public bool IsBuiltInType(string typeName)
		{
			return IsBuiltInType(typeName, null);
		}
		public string GetSimpleTypeName(string fullName, string languageID)
		{
			// The result starts as the input, so when an extension does not handle the event the
			// name comes back unchanged.
			string result = fullName;
			LanguageExtensionBase extension = GetExtension(languageID);
			if (extension != null)
				extension.OnGetSimpleTypeName(fullName, ref result);
			return result;
		}
		public string GetSimpleTypeName(string fullName)
		{
			return GetSimpleTypeName(fullName, null);
		}
		public string GetFullTypeName(string simpleName, string languageID)
		{
			string result = simpleName;
			LanguageExtensionBase extension = GetExtension(languageID);
			if (extension != null)
				extension.OnGetFullTypeName(simpleName, ref result);
			return result;
		}
		public string GetFullTypeName(string simpleName)
		{
			return GetFullTypeName(simpleName, null);
		}
		/// <summary>
		/// The full name of the primitive type ("System.Object").
		/// </summary>
		public string GetFullTypeName(PrimitiveType type)
		{
			return PrimitiveTypeUtils.GetFullTypeName(type);
		}
		/// <summary>
		/// The language's name of a System type given without its namespace ("int" for "Int32" in
		/// C#); other names as they are.
		/// </summary>
		public string GetBaseTypeName(string typeName)
		{
			if (string.IsNullOrEmpty(typeName) || IsQualifiedName(typeName))
				return typeName;
			// For example, "Int32" becomes "System.Int32", and an extension that maps that to
			// "int" makes the result "int". When the simple name comes back unchanged, the
			// original name is returned.
			string fullName = "System." + typeName;
			string simpleName = GetSimpleTypeName(fullName);
			return simpleName != fullName ? simpleName : typeName;
		}
		/// <summary>
		/// Whether two type names name the same type: compared by their full names.
		/// </summary>
		public bool TypesMatch(string type1, string type2)
		{
			// Both names are expanded through the active language and then compared by its case
			// rule, so "int" and "System.Int32" match when the extension maps "int" to that full
			// name.
			return IdentifiersMatch(GetFullTypeName(type1), GetFullTypeName(type2));
		}
		/// <summary>
		/// The language's name of the visibility ("Friend" for internal in Basic); false when the
		/// language has none for it.
		/// </summary>
		public bool GetVisibility(MemberVisibility visibility, LanguageExtensionBase extension, out string name)
		{
			// The default name is the enum name in lowercase, so Public becomes "public". The
			// visibility counts as supported unless the extension clears the flag.
			name = visibility.ToString().ToLowerInvariant();
			bool supported = true;
			if (extension != null)
				extension.OnGetVisibility(visibility, ref name, ref supported);
			return supported;
		}
		public bool GetVisibility(MemberVisibility visibility, string languageID, out string name)
		{
			return GetVisibility(visibility, GetExtension(languageID), out name);
		}
		public bool GetVisibility(MemberVisibility visibility, out string name)
		{
			return GetVisibility(visibility, ActiveExtension, out name);
		}
		public string GetUsingDirective(string namespaceName, LanguageExtensionBase extension)
		{
			// Returns an empty string when no extension is given, and also when the extension does
			// not format the directive.
			string result = string.Empty;
			if (extension != null)
				extension.OnFormatUsingDirective(namespaceName, ref result);
			return result;
		}
		public string GetUsingDirective(string namespaceName)
		{
			return GetUsingDirective(namespaceName, ActiveExtension);
		}
		public string GetContinueStatement()
		{
			return ActiveExtension == null ? string.Empty : ActiveExtension.OnGetContinueStatement();
		}
		/// <summary>
		/// The continue statement of the language; empty where it has none.
		/// </summary>
		public string GetContinueStatement(string languageID)
		{
			LanguageExtensionBase extension = GetExtension(languageID);
			return extension == null ? string.Empty : extension.OnGetContinueStatement();
		}
		#endregion

		#region The caret
		/// <summary>
		/// Where the caret stands (in a comment, a string, code), as the active language reads the
		/// text around it.
		/// </summary>
		public CaretLocation GetCaretLocation()
		{
			if (ActiveExtension == null)
				return CaretLocation.Unknown;
			// The extension reads the caret's left and right text together with the active source
			// file to decide where the caret stands.
			return ActiveExtension.OnGetCaretLocation(SolriNex.Caret.LeftText, SolriNex.Caret.RightText, SolriNex.Source.Active);
		}
		public bool IsComment(CaretLocation location)
		{
			return location == CaretLocation.InSingleLineComment || location == CaretLocation.InDocComment
				|| location == CaretLocation.InEmbeddedComment1 || location == CaretLocation.InEmbeddedComment2;
		}
		public bool IsString(CaretLocation location)
		{
			return location == CaretLocation.InStringQuotes || location == CaretLocation.InCharQuotes;
		}
		public bool IsCode(CaretLocation location)
		{
			// Unknown counts as neither code, a comment nor a string, so IsCode returns false when
			// no language is active.
			return location != CaretLocation.Unknown && !IsComment(location) && !IsString(location);
		}
		public void GetCodeBlockStart(LanguageElement element, ref SourcePoint start)
		{
			// The language comes from the element's file, not from the active document. If no
			// extension matches, start is left as the caller passed it.
			LanguageExtensionBase extension = GetExtension(GetLanguageID(element));
			if (extension != null)
				extension.OnGetCodeBlockStart(element, ref start);
		}
		public BlockInformationArgs GetBlockNecessityInformation(DelimiterCapableBlock block)
		{
			// The as cast turns a block that is not a ParentingStatement into null, which then
			// gets back arguments that nothing has filled in.
			return GetBlockNecessityInformation(block as ParentingStatement);
		}
		public BlockInformationArgs GetBlockNecessityInformation(ParentingStatement statement)
		{
			BlockInformationArgs args = new BlockInformationArgs();
			LanguageExtensionBase extension = GetExtension(GetLanguageID(statement));
			// The arguments object is returned even when neither an extension nor a statement is
			// present, so callers always get an object.
			if (extension != null && statement != null)
				extension.OnGetBlockNecessityInformation(statement, args);
			return args;
		}
		#endregion

		#region Parsing
		public void RegisterParsers(ParserBase[] parsers)
		{
			// Null parsers and parsers already in the list are skipped. A null array throws when
			// the loop starts.
			foreach (ParserBase parser in parsers)
				if (parser != null && !_Parsers.Contains(parser))
					_Parsers.Add(parser);
		}
		/// <summary>
		/// A new parser of the language; null when the language has none.
		/// </summary>
		public ParserBase CreateParserFromLanguageID(string languageID)
		{
			ParserBase parser = null;
			LanguageExtensionBase extension = GetExtension(languageID);
			if (extension != null)
				extension.OnGetParser(ref parser);
			return parser;
		}
		/// <summary>
		/// The language's parser, made on the first call.
		/// </summary>
		public ParserBase GetParserFromLanguageID(string languageID)
		{
			ParserBase parser;
			// A null ID means the active language. When both are null the method returns null
			// without touching the cache.
			string key = languageID == null ? Active : languageID;
			if (key == null)
				return null;
			// The key is stored as given, and because the cache ignores case, "csharp" and
			// "CSharp" share one parser instance.
			if (!_LanguageParsers.TryGetValue(key, out parser))
			{
				parser = CreateParserFromLanguageID(key);
				if (parser != null)
					_LanguageParsers.Add(key, parser);
			}
			return parser;
		}
		public ParserBase ActiveParser
		{
			get { return GetParserFromLanguageID(Active); }
		}
		/// <summary>
		/// A registered parser that reads the extension, else the parser of the language that does.
		/// </summary>
		public ParserBase GetParserFromFileExt(string fileExt)
		{
			// Registered parsers are tried first, in registration order. The extension is passed
			// to them unchanged, while the language fallback below lowercases it.
			foreach (ParserBase parser in _Parsers)
				if (parser.SupportsFileExtension(fileExt))
					return parser;
			string languageID = GetLanguageID(fileExt);
			return languageID == null ? null : GetParserFromLanguageID(languageID);
		}
		/// <summary>
		/// Parses the document's text with its language's parser; null when the language has none.
		/// </summary>
		public LanguageElement Parse(TextDocument document)
		{
			if (document == null)
				return null;
			ParserBase parser = GetParserFromLanguageID(document.Language);
			if (parser == null)
				return null;
			// The source file comes from the parser and is bound to the document before parsing,
			// and the context points at both so the parser can reach them.
			SourceFile file = parser.GetSourceFile(document.FullName);
			file.SetDocument(document);
			ParserContext context = new ParserContext();
			context.Context = file;
			context.SourceFile = file;
			context.Document = document;
			// The document's current text in memory is parsed, not the file on disk. The reader is
			// disposed once Parse returns, and the returned file holds the parse result.
			using (ISourceReader reader = new SourceStringReader(document.Text))
			{
				context.SourceReader = reader;
				parser.Parse(context, reader);
			}
			return file;
		}
		public Expression ParseExpression(string expression, int startLine, int startColumn, string languageID)
		{
			// The start line and column place the expression within the source's coordinates; the
			// shorter overloads use 1,1. Null is returned when the language has no parser or its
			// parser has no expression parser.
			ParserBase parser = GetParserFromLanguageID(languageID == null ? Active : languageID);
			if (parser == null || parser.ExpressionParser == null)
				return null;
			return parser.ExpressionParser.Parse(new SourceStringReader(expression, startLine, startColumn));
		}
		public Expression ParseExpression(string expression)
		{
			return ParseExpression(expression, 1, 1, null);
		}
		public Expression ParseExpression(string expression, int startLine, int startColumn)
		{
			return ParseExpression(expression, startLine, startColumn, null);
		}
		/// <summary>
		/// Parses the file from disk with the parser of its extension; null when none reads it.
		/// </summary>
		public LanguageElement Parse(string fileName, Encoding encoding)
		{
			// The parser is chosen by file extension alone. A missing file returns null before any
			// reader is opened.
			ParserBase parser = GetParserFromFileExt(Path.GetExtension(fileName));
			if (parser == null || !File.Exists(fileName))
				return null;
			SourceFile file = parser.GetSourceFile(fileName);
			ParserContext context = new ParserContext();
			context.Context = file;
			context.SourceFile = file;
			// A null encoding uses the one-argument SourceReader constructor instead of passing an
			// encoding.
			using (ISourceReader reader = encoding == null ? new SourceReader(fileName) : new SourceReader(fileName, encoding))
			{
				context.SourceReader = reader;
				parser.Parse(context, reader);
			}
			return file;
		}
		public LanguageElement Parse(string fileName)
		{
			return Parse(fileName, null);
		}
		#endregion

		#region Code generation
		/// <summary>
		/// The code generator of the language that reads files of the extension.
		/// </summary>
		public CodeGen GetCodeGenerator(string extension)
		{
			// The extension goes through GetLanguageID, which lowercases it, and null comes back
			// when no language reads it.
			string languageID = GetLanguageID(extension);
			return languageID == null ? null : GetLanguageCodeGenerator(languageID);
		}
		CodeGen GetLanguageCodeGenerator(string languageID)
		{
			CodeGen generator = null;
			LanguageExtensionBase extension = GetExtension(languageID);
			if (extension != null)
				extension.OnGetCodeGenerator(ref generator);
			return generator;
		}
		/// <summary>
		/// The code of the element in the language; empty when the language generates none.
		/// </summary>
		public string GenerateElement(LanguageElement element, string languageID)
		{
			// A null language ID means the element's own language, not the active one. The
			// overloads without an ID pass Active, so they only reach the element's language when
			// no document is active.
			CodeGen generator = GetLanguageCodeGenerator(languageID == null ? GetLanguageID(element) : languageID);
			if (generator == null || element == null)
				return string.Empty;
			return generator.GenerateCode(element);
		}
		public string GenerateElement(LanguageElement element)
		{
			return GenerateElement(element, Active);
		}
		/// <summary>
		/// The code after as many spaces as precedingWhiteSpaceCount.
		/// </summary>
		public string GenerateElement(LanguageElement element, string languageID, int precedingWhiteSpaceCount)
		{
			// Negative counts are treated as zero; for example, a count of 4 puts four spaces
			// before the code. Only the start of the generated text is indented.
			return new string(' ', Math.Max(0, precedingWhiteSpaceCount)) + GenerateElement(element, languageID);
		}
		public string GenerateElement(LanguageElement element, int precedingWhiteSpaceCount)
		{
			return GenerateElement(element, Active, precedingWhiteSpaceCount);
		}
		public string GenerateExpressionCode(Expression expression, string languageID)
		{
			return GenerateElement(expression, languageID);
		}
		public string GenerateExpressionCode(Expression expression)
		{
			return GenerateElement(expression, Active);
		}
		public string GenerateXmlCode(XmlDocComment xmlComment, string languageID)
		{
			return GenerateElement(xmlComment, languageID);
		}
		public string GenerateXmlCode(XmlDocComment xmlComment)
		{
			return GenerateElement(xmlComment, Active);
		}
		public ElementBuilder GetElementBuilder(string languageID)
		{
			ElementBuilder builder = null;
			LanguageExtensionBase extension = GetExtension(languageID);
			if (extension != null)
				extension.OnGetElementBuilder(ref builder);
			// Never returns null: when the extension supplies no builder, a plain ElementBuilder
			// is made.
			return builder != null ? builder : new ElementBuilder();
		}
		public ElementBuilder GetActiveElementBuilder()
		{
			return GetElementBuilder(Active);
		}
		public CodeDomProvider GetActiveCodeDomProvider()
		{
			CodeDomProvider provider = null;
			if (ActiveExtension != null)
				ActiveExtension.OnGetCodeDomProvider(ref provider);
			return provider;
		}
		/// <summary>
		/// The language's reference to the root type (System.Object).
		/// </summary>
		public TypeReferenceExpression GetObjectTypeReferenceExpression()
		{
			TypeReferenceExpression result = null;
			if (ActiveExtension != null)
				ActiveExtension.OnGetObjectTypeReferenceExpression(ref result);
			// Falls back to a reference to "System.Object" when the language supplies no
			// expression of its own.
			return result != null ? result : new TypeReferenceExpression("System.Object");
		}
		public Expression GetNullReferenceExpression()
		{
			Expression result = null;
			if (ActiveExtension != null)
				ActiveExtension.OnGetNullReferenceExpression(ref result);
			return result;
		}
		#endregion

		#region The language service of the parser model
		/// <summary>
		/// Shared helper for the capability checks below: false when no extension matches, true
		/// only when the extension reports the capability.
		/// </summary>
		bool Supports(string languageID, Predicate<LanguageExtensionBase> capability)
		{
			LanguageExtensionBase extension = GetExtension(languageID);
			return extension != null && capability(extension);
		}
		public bool SupportsRootNamespace(string language) { return Supports(language, delegate(LanguageExtensionBase e) { return e.SupportsRootNamespace; }); }
		public bool SupportsMacroses() { return SupportsMacroses(null); }
		public bool SupportsMacroses(string language) { return Supports(language, delegate(LanguageExtensionBase e) { return e.SupportsMacroses; }); }
		public bool SupportsNestedNamespaceSearch() { return SupportsNestedNamespaceSearch(null); }
		public bool SupportsNestedNamespaceSearch(string language) { return Supports(language, delegate(LanguageExtensionBase e) { return e.SupportsNestedNamespaceSearch; }); }
		public bool SupportsPrototypesAndImplementations() { return SupportsPrototypesAndImplementations(null); }
		public bool SupportsPrototypesAndImplementations(string language) { return Supports(language, delegate(LanguageExtensionBase e) { return e.SupportsPrototypesAndImplementations; }); }
		public bool SupportsObjectCreationFromMethod() { return SupportsObjectCreationFromMethod(null); }
		public bool SupportsObjectCreationFromMethod(string language) { return Supports(language, delegate(LanguageExtensionBase e) { return e.SupportsObjectCreationFromMethod; }); }
		public bool SupportsRootMembers() { return SupportsRootMembers(null); }
		public bool SupportsRootMembers(string language) { return Supports(language, delegate(LanguageExtensionBase e) { return e.SupportsRootMembers; }); }
		public bool SupportsTypes() { return SupportsTypes(null); }
		public bool SupportsTypes(string language) { return Supports(language, delegate(LanguageExtensionBase e) { return e.SupportsTypes; }); }
		public bool SupportsOutParameters(string language) { return Supports(language, delegate(LanguageExtensionBase e) { return e.SupportsOutParameters; }); }
		public bool CheckBaseMemberVirtualModifier() { return CheckBaseMemberVirtualModifier(null); }
		public bool CheckBaseMemberVirtualModifier(string language) { return Supports(language, delegate(LanguageExtensionBase e) { return e.CheckBaseMemberVirtualModifier; }); }
		public bool SupportsParenslessCalls() { return Supports(null, delegate(LanguageExtensionBase e) { return e.SupportsParenslessCalls; }); }
		public bool SupportsImplicitPointers() { return Supports(null, delegate(LanguageExtensionBase e) { return e.SupportsImplicitPointers; }); }
		/// <summary>
		/// Managed C++ (C++ with CLR settings) has managed pointers (handles).
		/// </summary>
		public bool HasManagedPointers() { return IsCPlusPlus && SupportsCLRSettings; }
		/// <summary>
		/// The .NET languages that declare a type across files: C# and Basic.
		/// </summary>
		public bool SupportsPartialClasses() { return IsCSharp || IsBasic; }
		public bool SupportsFileBuildAction(ISourceFile fileNode)
		{
			// The language comes from the file. A null file falls back to the active language
			// through GetLanguageID.
			return Supports(GetLanguageID(fileNode), delegate(LanguageExtensionBase e) { return e.SupportsFileBuildAction; });
		}
		public bool IsPlainText { get { return IsLanguage(Active, "Plain Text"); } }
		public bool IsVisualJSharp { get { return Supports(null, delegate(LanguageExtensionBase e) { return e.DotNetLanguageType == DotNetLanguageType.JSharp; }); } }

		public bool IsLanguageCaseSensitive(IElement node)
		{
			return IsCaseSensitiveLanguage(GetLanguageID(node));
		}
		public bool IsBaseInstanceKeyword(string str) { return IsBaseInstanceKeyword(null, str); }
		public bool IsBaseInstanceKeyword(string language, string str)
		{
			LanguageExtensionBase extension = GetExtension(language);
			// A null or empty keyword gives false. Otherwise the keyword is compared by the
			// language's case rule, so in a case-insensitive language differing case still
			// matches.
			return extension != null && !string.IsNullOrEmpty(str) && string.Compare(extension.BaseInstanceKeyword, str, !extension.IsCaseSensitive) == 0;
		}
		public bool IsClassInstanceKeyword(string str) { return IsClassInstanceKeyword(null, str); }
		public bool IsClassInstanceKeyword(string language, string str)
		{
			LanguageExtensionBase extension = GetExtension(language);
			return extension != null && !string.IsNullOrEmpty(str) && string.Compare(extension.ClassInstanceKeyword, str, !extension.IsCaseSensitive) == 0;
		}

		/// <summary>
		/// The operators of the language that qualify a name (".", and "->" and "::" in C++).
		/// </summary>
		string[] GetQualifiers(string language)
		{
			LanguageExtensionBase extension = GetExtension(language);
			// MemberAccessOperator may list several operators separated by ';', such as ".;->;::".
			// When no language is active or the operator is empty, "." is used.
			string operators = extension == null || string.IsNullOrEmpty(extension.MemberAccessOperator) ? "." : extension.MemberAccessOperator;
			return operators.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
		}
		public bool IsQualifiedName(string name) { return IsQualifiedName(name, null); }
		public bool IsQualifiedName(string name, string language)
		{
			if (string.IsNullOrEmpty(name))
				return false;
			foreach (string qualifier in GetQualifiers(language))
				if (name.IndexOf(qualifier, StringComparison.Ordinal) >= 0)
					return true;
			return false;
		}
		/// <summary>
		/// The last part of a qualified name ("C" for "A.B.C").
		/// </summary>
		public string GetSimpleName(string name) { return GetSimpleName(name, null); }
		public string GetSimpleName(string name, string language)
		{
			// The operators are joined again with ';' to match the format CheckSimpleName expects.
			return CheckSimpleName(name, string.Join(";", GetQualifiers(language)));
		}
		/// <summary>
		/// The part of the name after its last operator (operators separated by ';').
		/// </summary>
		public string CheckSimpleName(string name, string operators)
		{
			if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(operators))
				return name;
			string result = name;
			// Each operator is applied in turn to what is left. For example, "A.B::C" with ".;::"
			// gives "B::C" after "." and then "C" after "::".
			foreach (string op in operators.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
			{
				int index = result.LastIndexOf(op, StringComparison.Ordinal);
				if (index >= 0)
					result = result.Substring(index + op.Length);
			}
			return result;
		}
		/// <summary>
		/// Whether every part of the name between the operators is a simple identifier.
		/// </summary>
		public bool CheckQualifiedName(string name, string operators)
		{
			if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(operators))
				return false;
			// Splitting on several separators at once leaves empty parts where an operator starts,
			// ends or repeats, and an empty part fails IsSimpleIdentifier, so "A..B" and "A." give
			// false.
			foreach (string part in name.Split(operators.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries), StringSplitOptions.None))
				if (!IsSimpleIdentifier(part))
					return false;
			return true;
		}
		/// <summary>
		/// Takes the first identifier off the qualified name and gives it back ("A" from "A.B.C",
		/// which becomes "B.C").
		/// </summary>
		public string ExtractFirstIdentifier(ref string qualifiedName)
		{
			if (string.IsNullOrEmpty(qualifiedName))
				return qualifiedName;
			int index = -1;
			string found = null;
			// The earliest operator in the name wins. For example, "A::B.C" with ".;::" finds "::"
			// at index 1, returns "A" and leaves "B.C".
			foreach (string qualifier in GetQualifiers(null))
			{
				int at = qualifiedName.IndexOf(qualifier, StringComparison.Ordinal);
				if (at >= 0 && (index < 0 || at < index))
				{
					index = at;
					found = qualifier;
				}
			}
			// The result is taken before qualifiedName is reassigned. With no operator, the whole
			// name is returned and qualifiedName becomes empty.
			string result = index < 0 ? qualifiedName : qualifiedName.Substring(0, index);
			qualifiedName = index < 0 ? string.Empty : qualifiedName.Substring(index + found.Length);
			return result;
		}
		public string GetIdentifierFromKeyword(string keyword)
		{
			string result = keyword;
			if (ActiveExtension != null)
				ActiveExtension.OnGetIdentifierFromKeyword(ref result);
			return result;
		}
		public string GetEscapedString(string language, string value, bool isVerbatim)
		{
			string result = value;
			LanguageExtensionBase extension = GetExtension(language);
			if (extension != null)
				extension.OnGetEscapedString(value, isVerbatim, ref result);
			return result;
		}
		public string GetOverloadableOperatorName(OperatorType op, int count)
		{
			return ActiveExtension == null ? null : ActiveExtension.OnGetOverloadableOperatorName(op, count);
		}
		public PrimitiveType GetBinaryOperatorType(PrimitiveType first, PrimitiveType second)
		{
			// Undefined serves as the marker for "not handled", which sends the pair on to the
			// general promotion rules.
			PrimitiveType result = PrimitiveType.Undefined;
			if (ActiveExtension != null)
				ActiveExtension.OnGetBinaryOperatorType(first, second, ref result);
			// A language that does not handle the event (C#) takes the general promotion rules.
			return result == PrimitiveType.Undefined ? PrimitiveTypeUtils.PromoteTypes(first, second) : result;
		}
		public Hashtable GetBuiltInTypeWideningConversionTable() { return GetBuiltInTypeWideningConversionTable(null); }
		public Hashtable GetBuiltInTypeWideningConversionTable(string languageID)
		{
			Hashtable result = null;
			LanguageExtensionBase extension = GetExtension(languageID);
			// The extension fills the table through an out parameter. Null is returned when no
			// extension matches.
			if (extension != null)
				extension.OnGetBuiltInTypeWideningConversionTable(out result);
			return result;
		}
		public Hashtable GetBuiltInTypeNarrowingConversionTable() { return GetBuiltInTypeNarrowingConversionTable(null); }
		public Hashtable GetBuiltInTypeNarrowingConversionTable(string languageID)
		{
			Hashtable result = null;
			LanguageExtensionBase extension = GetExtension(languageID);
			if (extension != null)
				extension.OnGetBuiltInTypeNarrowingConversionTable(out result);
			return result;
		}
		public StringCollection GetDefaultAssemblyReferences(string language)
		{
			// Never returns null: an empty collection is returned when no extension matches, and
			// the extension adds to it or replaces it.
			StringCollection result = new StringCollection();
			LanguageExtensionBase extension = GetExtension(language);
			if (extension != null)
				extension.OnGetDefaultAssemblyReferences(ref result);
			return result;
		}
		public Expression GetTypeParameterInitializer(string name)
		{
			Expression result = null;
			if (ActiveExtension != null)
				ActiveExtension.OnGetTypeParameterInitializer(name, ref result);
			return result;
		}
		public Expression GetNullCheck(string valueName)
		{
			Expression result = null;
			if (ActiveExtension != null)
				ActiveExtension.OnGetNullCheckExpression(valueName, out result);
			return result;
		}
		public Expression GetDefaultValueExpression(PrimitiveExpression primitive) { return GetDefaultValueExpression(primitive, null); }
		public Expression GetDefaultValueExpression(PrimitiveExpression primitive, string language)
		{
			Expression result = null;
			LanguageExtensionBase extension = GetExtension(language);
			if (extension != null)
				extension.OnGetDefaultValueExpression(primitive, out result);
			return result;
		}
		/// <summary>
		/// Whether the expression is the value a field of the type holds before it is set: null
		/// for a reference type, false, zero or '\0' for a primitive one.
		/// </summary>
		public bool IsDefaultPrimitiveValue(ITypeElement typeElement, IExpression expression)
		{
			PrimitiveExpression primitive = expression == null ? null : expression.ToLanguageElement() as PrimitiveExpression;
			if (typeElement == null || primitive == null)
				return false;
			// A null literal is the default value of any type except a struct or an enum.
			if (primitive.IsNullLiteral)
				return typeElement.ElementType != LanguageElementType.Struct && typeElement.ElementType != LanguageElementType.Enum;
			object value = primitive.PrimitiveValue;
			if (value is bool)
				return !(bool)value;
			if (value is char)
				return (char)value == '\0';
			// Numbers are compared as decimals, so 0, 0.0 and 0L all count as zero. Strings are
			// left out because they are IConvertible too.
			if (value is IConvertible && !(value is string))
				return Convert.ToDecimal(value, System.Globalization.CultureInfo.InvariantCulture) == 0;
			return false;
		}
		public bool IsExtensionMethod(IMethodElement method)
		{
			LanguageExtensionBase extension = GetExtension(GetLanguageID(method));
			return extension != null && extension.OnCheckExtensionMethod(method);
		}
		public bool IsCollapsible(LanguageElement element)
		{
			LanguageExtensionBase extension = GetExtension(GetLanguageID(element));
			return extension != null && extension.OnGetLanguageElementIsCollapsible(element);
		}
		public SourceRange GetCollapsibleRange(LanguageElement element)
		{
			LanguageExtensionBase extension = GetExtension(GetLanguageID(element));
			// Returns SourceRange.Empty when the element's language has no extension.
			return extension == null ? SourceRange.Empty : extension.OnGetLanguageElementCollapsibleRange(element);
		}
		/// <summary>
		/// Comments stay in the tree the parser built; the language's parser places them.
		/// </summary>
		public void IntroduceComments(ParserContext parserContext)
		{
			// Only sets the flag on the context; a null context is ignored.
			if (parserContext != null)
				parserContext.AllowCommentsInParseTree = true;
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public BraceSettings LoadBraceSettings()
		{
			// Returns a new default object on each call and reads no stored settings.
			return new BraceSettings();
		}

		public ProjectLoaderBase GetProjectLoader(EnvDTE.Project project)
		{
			// The language ID comes from the host project through EnvDTEUtils. A null project, or
			// a language with no extension, gives a null loader.
			LanguageExtensionBase extension = project == null ? null : GetExtension(EnvDTEUtils.GetLanguageId(project));
			return extension == null ? null : extension.OnGetProjectLoader();
		}
		public ProjectElement LoadProject(EnvDTE.Project project)
		{
			ProjectLoaderBase loader = GetProjectLoader(project);
			return loader == null ? null : loader.LoadProject(project);
		}
		public void ReloadProjectDefines(ProjectElement project)
		{
			// The host project is found by the model project's name. When it is not found, the
			// loader is null and nothing is reloaded.
			EnvDTE.Project hostProject = project == null ? null : SolriNex.Solution.FindEnvDTEProject(project.Name);
			ProjectLoaderBase loader = GetProjectLoader(hostProject);
			if (loader != null)
				loader.ReloadDefines(project, hostProject);
		}
		public void ReloadProjectOptions(ProjectElement project)
		{
			EnvDTE.Project hostProject = project == null ? null : SolriNex.Solution.FindEnvDTEProject(project.Name);
			ProjectLoaderBase loader = GetProjectLoader(hostProject);
			if (loader != null)
				loader.ReloadOptions(project, hostProject);
		}
		public bool IsOptionStrictOff(IElement element)
		{
			ProjectElement project = element == null ? null : element.Project as ProjectElement;
			SourceFile file = element == null ? null : element.FirstFile as SourceFile;
			// Option Strict Off in either the project or the file counts, so a file cannot switch
			// it back on for itself here.
			return (project != null && project.OptionStrict == OptionStrict.Off) || (file != null && file.OptionStrict == OptionStrict.Off);
		}
		public bool IsOptionInferOff(IElement element)
		{
			ProjectElement project = element == null ? null : element.Project as ProjectElement;
			return project != null && project.OptionInfer == OptionInfer.Off;
		}
		/// <summary>
		/// In Basic an event E is raised through its hidden delegate field EEvent.
		/// </summary>
		public bool IsBasicEventExpression(IExpression expression)
		{
			string name = expression == null ? null : expression.Name;
			// The name must be longer than the 5 characters of "Event", so "Event" alone does not
			// count. For example, "ClickEvent" in Basic gives true.
			return IsBasicLanguage(GetLanguageID(expression)) && name != null && name.Length > 5 && name.EndsWith("Event", StringComparison.OrdinalIgnoreCase);
		}
		public string GetBasicEventName(IExpression expression)
		{
			// Removes the 5 characters of "Event", so "ClickEvent" gives "Click". Returns null for
			// anything that is not a Basic event expression.
			return IsBasicEventExpression(expression) ? expression.Name.Substring(0, expression.Name.Length - 5) : null;
		}
		#endregion

		#region Code of the active language
		/// <summary>
		/// The header and footer of a region of the caption, as the language formats them (by
		/// default its region keywords, the caption after the start one).
		/// </summary>
		public void GetRegionHeaderAndFooter(string caption, out string header, out string footer)
		{
			header = string.Empty;
			footer = string.Empty;
			LanguageExtensionBase extension = ActiveExtension;
			if (extension == null)
				return;
			// The default header is the start keyword, a space and the caption, trimmed so that an
			// empty caption leaves no trailing space. The extension can then change both the
			// header and the footer in OnFormatRegion.
			header = (extension.RegionKeywords.Start + " " + caption).TrimEnd();
			footer = extension.RegionKeywords.End;
			extension.OnFormatRegion(caption, ref header, ref footer);
		}
		public string GetRegionHeader(string caption)
		{
			string header, footer;
			GetRegionHeaderAndFooter(caption, out header, out footer);
			return header;
		}
		public string GetRegionFooter()
		{
			string header, footer;
			// The footer does not depend on the caption, so an empty caption is enough here.
			GetRegionHeaderAndFooter(string.Empty, out header, out footer);
			return footer;
		}
		/// <summary>
		/// The text as a single line comment of the language.
		/// </summary>
		public string GetComment(string text, string languageID)
		{
			LanguageExtensionBase extension = GetExtension(languageID);
			if (extension == null || string.IsNullOrEmpty(extension.SingleLineCommentBegin))
				return text;
			// Puts a space between the comment start and the text, so "//" and "x" give "// x".
			// Languages with no single-line comment return the text unchanged.
			return extension.SingleLineCommentBegin + " " + text;
		}
		public string GetComment(string text)
		{
			return GetComment(text, null);
		}
		public string GetSupportedFileExtensions(string languageID)
		{
			LanguageExtensionBase extension = GetExtension(languageID);
			return extension == null ? string.Empty : extension.SupportedFileExtensions;
		}
		public string GetFileLanguageID(SourceFile fileNode)
		{
			return GetLanguageID(fileNode);
		}
		public bool SupportsMultiLineComments() { return Supports(null, delegate(LanguageExtensionBase e) { return e.SupportsMultiLineComments; }); }
		public bool SupportsDecoupledForeachDeclaration() { return Supports(null, delegate(LanguageExtensionBase e) { return e.SupportsDecoupledForeachDeclaration; }); }
		public bool HasSerialMembersOrder() { return Supports(null, delegate(LanguageExtensionBase e) { return e.HasSerialMembersOrder; }); }
		public bool SupportsVisibilitySections { get { return Supports(null, delegate(LanguageExtensionBase e) { return e.SupportsVisibilitySections; }); } }
		public bool SupportsConstantDeclarations { get { return Supports(null, delegate(LanguageExtensionBase e) { return e.SupportsConstantDeclarations; }); } }
		public string GetVariableModifier()
		{
			return ActiveExtension == null ? string.Empty : ActiveExtension.VariableModifier;
		}
		public ILinkClient GetLinkClient()
		{
			// Default link clients are made when no language is active.
			return ActiveExtension == null ? new DefaultLinkClient() : ActiveExtension.GetLinkClient();
		}
		public ITypeLinkClient GetTypeLinkClient()
		{
			return ActiveExtension == null ? new DefaultTypeLinkClient() : ActiveExtension.GetTypeLinkClient();
		}
		public ITextLinkClient GetTextLinkClient()
		{
			return ActiveExtension == null ? new DefaultTextLinkClient() : ActiveExtension.GetTextLinkClient();
		}
		public string GetTypeSuffix(Expression expression, string type)
		{
			string result = string.Empty;
			if (ActiveExtension != null)
				ActiveExtension.OnGetTypeSuffix(expression, type, out result);
			return result;
		}
		public string GetTypeSuffix(string type)
		{
			return GetTypeSuffix(null, type);
		}
		/// <summary>
		/// The element's full name as its language writes it; the model's full name where the language gives none.
		/// </summary>
		public string GetElementFullName(IElement element)
		{
			string result = string.Empty;
			LanguageExtensionBase extension = GetExtension(GetLanguageID(element));
			if (extension != null)
				extension.OnGetElementFullName(element, out result);
			// An empty or null name from the extension falls back to the element's own FullName. A
			// null element gets the extension's result as it is.
			return String.IsNullOrEmpty(result) && element != null ? element.FullName : result;
		}
		public string GetImplementsCode(Interface element, Member member, bool isFirstImplement)
		{
			string result = string.Empty;
			if (ActiveExtension != null)
				ActiveExtension.OnGetImplementsCode(element, member, isFirstImplement, out result);
			return result;
		}
		public string GetMacroExpansion(SourceFile file, TextDocument document, SourceRange range)
		{
			string result = string.Empty;
			// The language comes from the document passed in, not from the active document. A null
			// document maps to the active language through GetExtension.
			LanguageExtensionBase extension = GetExtension(document == null ? null : document.Language);
			if (extension != null)
				extension.OnGetMacroExpansion(file, document, range, ref result);
			return result;
		}
		public bool IsNativeType(TypeDeclaration type)
		{
			LanguageExtensionBase extension = GetExtension(GetLanguageID(type));
			return extension != null && extension.OnCheckNativeType(type);
		}
		public void ChangeElementSectionVisibility(AccessSpecifiedElement element, MemberVisibility newVisibility)
		{
			LanguageExtensionBase extension = GetExtension(GetLanguageID(element));
			if (extension != null && element != null)
				extension.OnChangeElementSectionVisibility(element, newVisibility);
		}
		public void RemoveKeywordEscapeCharactersFromIdentifier(ref string identifier)
		{
			if (ActiveExtension != null)
				ActiveExtension.OnRemoveKeywordEscapeCharactersFromIdentifier(ref identifier);
		}
		#endregion
	}
}
