/*
 * Plugs HTML and XML into a language-parser framework by overriding LanguageParserBase. Only
 * parsing, project loading, tokenizing, token categories and code generation get real behavior,
 * each handed to an Html helper type. Every type-system and keyword query answers with an empty
 * string, false or null, and the type-editing methods do nothing. XmlLanguageExtension reuses all
 * of that and changes only how text is tokenized and how the parser is built.
 */
using DevExpress.SolriNex.StructuralParser;
using DX_HtmlXmlGen;

namespace BradaLor
{
    #region HtmlLanguageExtension

    /// <summary>
    /// The members below treat the language as having no types, keywords, numbers or operators.
    /// GetSimpleTypeName, GetFullTypeName, GenerateInheritsCode and GetContinueStatement return
    /// string.Empty, while GenerateImplementsCode and MemberAccessOperator return null. The boolean
    /// checks, IsProjectSupported included, return false, the other object-returning members return
    /// null, and InheritType and ImplementInterfaceForType leave their arguments unchanged.
    /// </summary>
    public class HtmlLanguageExtension : LanguageParserBase
    {
        public override string GetSimpleTypeName(string fullName)
        {
            return string.Empty;
        }

        public override string GetFullTypeName(string simpleName)
        {
            return string.Empty;
        }

        public override bool CheckKeyword(string keyword)
        {
            return false;
        }

        public override bool CheckNumber(string number)
        {
            return false;
        }

        public override void InheritType(TypeDeclaration type, TypeDeclaration ancestor)
        {
        }

        public override string GenerateInheritsCode(TypeDeclaration type)
        {
            return string.Empty;
        }

        public override TypeReferenceExpression GetObjectTypeReferenceExpression()
        {
            return null;
        }

        public override bool IsStandardType(string typeName)
        {
            return false;
        }

        public override string GetContinueStatement()
        {
            return string.Empty;
        }

        public override bool IsProjectSupported(EnvDTE.Project project)
        {
            return false;
        }

        public override ElementBuilder GetElementBuilder()
        {
            return null;
        }

        public override void ImplementInterfaceForType(TypeDeclaration type, Interface newInterface)
        {
        }

        public override Expression GetNullReferenceExpression()
        {
            return null;
        }

        protected override Expression GetQualifiedElementReferernce(string qualifier, string reference)
        {
            return null;
        }

        public override string GenerateImplementsCode(Interface element, Member member, bool isFirstImplements)
        {
            return null;
        }

        public override string MemberAccessOperator
        {
            get
            {
                return null;
            }
        }

        public override LanguageTokensBase Tokens
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Each call builds a new HtmlParser with the parameterless constructor;
        /// XmlLanguageExtension overrides this to pass true.
        /// </summary>
        protected override ParserBase CreateParser()
        {
            return new HtmlParser();
        }

        public override ProjectLoaderBase CreateProjectLoader()
        {
            return new HtmlProjectLoader();
        }

        /// <summary>
        /// Uses the one-argument GetTokens overload; the XML subclass calls the overload that also
        /// takes LanguageKind.Xml.
        /// </summary>
        public override TokenCollection GetTokenCollection(string text)
        {
            return HtmlTokensHelper.GetTokens(text);
        }

        public override CodeGen GetCodeGenerator()
        {
            return new HtmlXmlCodeGen();
        }

        public override string GetTokenCategory(Token token)
        {
            return HtmlTokensHelper.GetTokenCategory(token);
        }
    }
    #endregion

    #region XmlLanguageExtension
    /// <summary>
    /// Inherits every HTML answer, including the project loader, code generator and token
    /// categories, and overrides only tokenizing and parser creation.
    /// </summary>
    public class XmlLanguageExtension : HtmlLanguageExtension
    {
        public override TokenCollection GetTokenCollection(string text)
        {
            return HtmlTokensHelper.GetTokens(text, LanguageKind.Xml);
        }

        protected override ParserBase CreateParser()
        {
            return new HtmlParser(true);
        }
    }

    #endregion
}
