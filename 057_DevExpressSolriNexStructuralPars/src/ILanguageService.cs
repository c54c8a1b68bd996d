/*
 * Central language contract for the parser. It compares and splits identifiers, maps simple names
 * to full type names and back, and classifies keywords and built-in types. It looks up or creates
 * parsers and code generators, parses files and expressions, and generates code for elements,
 * expressions and XML comments. It also reports language capabilities. Many members come in pairs,
 * one taking an explicit language ID string and one without it, and project loading works on
 * EnvDTE Project objects.
 */
using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Text;
using EnvDTE;

namespace DevExpress.SolriNex.StructuralParser {
	public interface ILanguageService {
		bool IdentifiersMatch(string identifier1, string identifier2);
		/// <summary>
		/// The qualified name is passed by ref, so an implementation can change the caller's string
		/// as well as return the extracted identifier.
		/// </summary>
		string ExtractFirstIdentifier(ref string qualifiedName);
		string GetEscapedString(string language, string value, bool isVerbatim);
		void IntroduceComments(ParserContext parserContext);
		string GetSimpleTypeName(string fullName);
		/// <summary>
		/// Gives the PrimitiveType of a binary operation whose two operands have the given
		/// primitive types.
		/// </summary>
		PrimitiveType GetBinaryOperatorType(PrimitiveType first, PrimitiveType second);
		string GetSimpleTypeName(string fullName, string languageID);
		string GetFullTypeName(string simpleName);
		string GetFullTypeName(string simpleName, string languageID);
		/// <summary>
		/// Conversion tables come back as untyped Hashtables, and the overloads that follow take a
		/// language ID.
		/// </summary>
		Hashtable GetBuiltInTypeWideningConversionTable();
		Hashtable GetBuiltInTypeNarrowingConversionTable();
		Hashtable GetBuiltInTypeWideningConversionTable(string languageID);
		Hashtable GetBuiltInTypeNarrowingConversionTable(string languageID);
		/// <summary>
		/// Hidden from IntelliSense by EditorBrowsable Never, but still part of the contract.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		BraceSettings LoadBraceSettings();
		string GetSimpleName(string name);
		string GetSimpleName(string name, string language);
		/// <summary>
		/// Both the Get and Create variants map a language ID string to a ParserBase.
		/// </summary>
		ParserBase GetParserFromLanguageID(string languageID);
		ParserBase CreateParserFromLanguageID(string languageID);
		CodeGen GetCodeGenerator(string extension);
		bool IsBaseInstanceKeyword(string str);
		bool IsBaseInstanceKeyword(string language, string str);
		bool IsClassInstanceKeyword(string str);
		bool IsClassInstanceKeyword(string language, string str);
		bool IsTrailingIdentifierChar(char testChar);
		bool IsQualifiedName(string name);
		bool IsQualifiedName(string name, string language);
		/// <summary>
		/// CheckQualifiedName answers yes or no, while CheckSimpleName returns a string; both take
		/// the operators to consider as a single string.
		/// </summary>
		bool CheckQualifiedName(string name, string operators);
		string CheckSimpleName(string name, string operators);
		bool IsLanguageCaseSensitive(IElement node);
		bool IsDefaultPrimitiveValue(ITypeElement typeElement, IExpression expression);
		LanguageElement Parse(string fileName);
		/// <summary>
		/// The second overload lets the caller state the file's text Encoding instead of leaving it
		/// to the implementation.
		/// </summary>
		LanguageElement Parse(string fileName, Encoding encoding);
		bool IsCollapsible(LanguageElement element);
		string GenerateElement(LanguageElement element, string languageID);
		/// <summary>
		/// precedingWhiteSpaceCount is an extra integer passed to generation, with and without an
		/// explicit language ID.
		/// </summary>
		string GenerateElement(LanguageElement element, string languageID, int precedingWhiteSpaceCount);
		string GenerateElement(LanguageElement element);
		string GenerateElement(LanguageElement element, int precedingWhiteSpaceCount);

		Expression GetNullCheck(string valueName);
		string GenerateExpressionCode(Expression expression, string languageID);
		string GenerateExpressionCode(Expression expression);
		string GenerateXmlCode(XmlDocComment xmlComment, string languageID);
		string GenerateXmlCode(XmlDocComment xmlComment);
		SourceRange GetCollapsibleRange(LanguageElement element);
		CodeDomProvider GetActiveCodeDomProvider();
		ParserBase GetParserFromFileExt(string fileExt);
		Expression GetTypeParameterInitializer(string name);
		Expression GetNullReferenceExpression();
		/// <summary>
		/// Takes a whole array of ParserBase instances in one call.
		/// </summary>
		void RegisterParsers(ParserBase[] parsers);
		bool IsBuiltInType(string typeName);
		bool IsBuiltInType(string typeName, string languageID);
		StringCollection GetDefaultAssemblyReferences(string language);
		ElementBuilder GetActiveElementBuilder();
		bool IsCaseSensitiveLanguage(string languageID);
		/// <summary>
		/// Project loading takes an EnvDTE Project and returns either a ProjectElement or the
		/// ProjectLoaderBase for that project.
		/// </summary>
		ProjectElement LoadProject(Project project);
		ProjectLoaderBase GetProjectLoader(Project project);
		Expression GetDefaultValueExpression(PrimitiveExpression primitive);
		Expression GetDefaultValueExpression(PrimitiveExpression primitive, string language);
		bool IsExtensionMethod(IMethodElement method);
		Expression ParseExpression(string expression);
		/// <summary>
		/// Overloads add a start line and column, and then a language ID, to the plain string form.
		/// </summary>
		Expression ParseExpression(string expression, int startLine, int startColumn);
		Expression ParseExpression(string expression, int startLine, int startColumn, string languageID);
		bool IsKeyword(string s);
		string GetIdentifierFromKeyword(string keyword);
		string GetOverloadableOperatorName(OperatorType op, int count);
		/// <summary>
		/// Active, IsCaseSensitive and the three access-operator strings take no language argument,
		/// unlike most query methods here.
		/// </summary>
		string Active { get; }
		bool IsCaseSensitive { get; }
		string MemberAccessOperator { get; }
		string PointerAccessOperator { get; }
		string TypeAccessOperator { get; }
		bool SupportsRootNamespace(string language);

		/// <summary>
		/// Support queries mostly come in pairs, with and without a language string;
		/// SupportsRootNamespace, SupportsPartialClasses, SupportsParenslessCalls and
		/// SupportsFileBuildAction have only one form.
		/// </summary>
		bool SupportsMacroses();
		bool SupportsMacroses(string language);
		bool SupportsNestedNamespaceSearch();
		bool SupportsNestedNamespaceSearch(string language);
		bool SupportsPrototypesAndImplementations();
		bool SupportsPrototypesAndImplementations(string language);
		bool SupportsObjectCreationFromMethod();
		bool SupportsObjectCreationFromMethod(string language);
		bool SupportsRootMembers();
		bool SupportsRootMembers(string language);
		bool SupportsTypes();
		bool SupportsTypes(string language);
		bool SupportsPartialClasses();
		bool SupportsParenslessCalls();
		bool SupportsFileBuildAction(ISourceFile fileNode);

		/// <summary>
		/// CheckBaseMemberVirtualModifier and SupportsOutParameters follow the same paired pattern,
		/// while HasManagedPointers and SupportsImplicitPointers have only one form.
		/// </summary>
		bool CheckBaseMemberVirtualModifier();
		bool CheckBaseMemberVirtualModifier(string language);
		bool HasManagedPointers();
		bool SupportsImplicitPointers();
		bool SupportsOutParameters();
		bool SupportsOutParameters(string language);
		/// <summary>
		/// A language ID can be read from an element or from a DotNetLanguageType value.
		/// </summary>
		string GetLanguageID(IElement element);
		string GetLanguageID(DotNetLanguageType type);

		string SupportedFileExtensions { get; }
		bool SupportsCLRSettings { get; }
		/// <summary>
		/// Flags that name the language kind, separate from the string-based
		/// IsCaseSensitiveLanguage and GetLanguageID queries.
		/// </summary>
		bool IsCSharp { get; }
		bool IsBasic { get; }
		bool IsCPlusPlus { get; }
		bool IsNativeCPlusPlus { get; }
		bool IsHTML_XML { get; }
		bool IsPlainText { get; }
		bool IsVisualJSharp { get; }

		bool IsBasicEventExpression(IExpression expression);
		string GetBasicEventName(IExpression expression);

        /// <summary>
        /// These project reload calls and option checks are hidden from IntelliSense by
        /// EditorBrowsable Never, yet remain callable through the interface.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
		void ReloadProjectDefines(ProjectElement project);
        [EditorBrowsable(EditorBrowsableState.Never)]
        void ReloadProjectOptions(ProjectElement project);
        [EditorBrowsable(EditorBrowsableState.Never)]
        bool IsOptionStrictOff(IElement element);
        [EditorBrowsable(EditorBrowsableState.Never)]
        bool IsOptionInferOff(IElement element);
    }
}
