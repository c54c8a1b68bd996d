/*
 * Registers six language extensions with the host: ASP.NET markup, CSS, XML, XAML, plain HTML and
 * JavaScript. InitializeComponent gives each one its file extensions, syntax flags and event
 * handlers. The host raises these events to get a parser, code generator, element builder,
 * tokenizer or project loader, and each handler returns a new instance. For ASP.NET and plain
 * HTML, GetActiveLanguageID walks an element's parents to decide which embedded .NET language
 * applies at that element. Several handlers are shared: CSS, XML and XAML reuse the ASP.NET
 * token-category handler, and XML and XAML share one parser and tokenizer.
 */
using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.Extensions;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.Core;
using EnvDTE;
using System;

namespace BradaLor
{
    public class HtmlLanguagePlugin : StandardPlugIn
    {
        /// <summary>
        /// Language IDs returned by GetLanguageID. STR_Html is also the ASP.NET extension's own ID
        /// and is the ID given to directives in web handler files.
        /// </summary>
        private const string STR_Basic = "Basic";
        private const string STR_CSharp = "CSharp";
        private const string STR_Html = "HTML";
        private const string STR_JavaScript = "JavaScript";

        private LanguageExtension leAspHtml;
        private LanguageExtension leCSS;
        private LanguageExtension lngExtPureXml;
        private LanguageExtension lngExtXAML;
        private LanguageExtension lePureHtml;
        private LanguageExtension leJavaScript;
        /// <summary>
        /// Container that owns all six extensions, so they are disposed with it.
        /// </summary>
        private System.ComponentModel.IContainer components;

        public HtmlLanguagePlugin()
        {
            InitializeComponent();
        }

        public override void InitializePlugIn()
        {
            base.InitializePlugIn();
        }

        public override void FinalizePlugIn()
        {
            base.FinalizePlugIn();
        }

        /// <summary>
        /// Every extension gets BeginInit before any property is set and EndInit only after all of
        /// them are configured, so each one finishes initializing with its handlers already
        /// attached. leJavaScript sets only its identity and a code generator and keeps defaults
        /// for every other setting.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.leAspHtml = new LanguageExtension(this.components);
            this.leCSS = new LanguageExtension(this.components);
            this.lngExtPureXml = new LanguageExtension(this.components);
            this.lngExtXAML = new LanguageExtension(this.components);
            this.lePureHtml = new LanguageExtension(this.components);
            this.leJavaScript = new LanguageExtension(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.leAspHtml)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.leCSS)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lngExtPureXml)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lngExtXAML)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lePureHtml)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.leJavaScript)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            //
            // leAspHtml
            //
            this.leAspHtml.BaseInstanceKeyword = null;
            this.leAspHtml.CheckBaseMemberVirtualModifier = true;
            this.leAspHtml.ClassInstanceKeyword = null;
            this.leAspHtml.DeclaresTypeBeforeName = true;
            this.leAspHtml.Description = "Asp.NET Html language plugin";
            this.leAspHtml.DotNetLanguageType = DotNetLanguageType.None;
            this.leAspHtml.ExtensionName = "HtmlLanguage";
            this.leAspHtml.HasSerialMembersOrder = false;
            this.leAspHtml.IsCaseSensitive = false;
            this.leAspHtml.LanguageID = STR_Html;
            this.leAspHtml.LineContinuationCharacter = null;
            this.leAspHtml.MemberAccessOperator = null;
            this.leAspHtml.PointerAccessOperator = null;
            this.leAspHtml.RegionKeywords.End = "";
            this.leAspHtml.RegionKeywords.Start = "";
            this.leAspHtml.Register = true;
            this.leAspHtml.SingleLineCommentBegin = null;
            this.leAspHtml.StatementTerminator = null;
            this.leAspHtml.SupportedFileExtensions = ".aspx;.ascx;.skin;.master;.asmx;.ashx;.asax;";
            this.leAspHtml.SupportsCLRSettings = false;
            this.leAspHtml.SupportsConstantDeclarations = false;
            this.leAspHtml.SupportsDecoupledForeachDeclaration = false;
            this.leAspHtml.SupportsFileBuildAction = false;
            this.leAspHtml.SupportsImplicitPointers = false;
            this.leAspHtml.SupportsIncrementalParsing = false;
            this.leAspHtml.SupportsMacroses = false;
            this.leAspHtml.SupportsMultiLineComments = false;
            this.leAspHtml.SupportsNestedLanguages = true;
            this.leAspHtml.SupportsNestedNamespaceSearch = true;
            this.leAspHtml.SupportsObjectCreationFromMethod = false;
            this.leAspHtml.SupportsOutParameters = false;
            this.leAspHtml.SupportsParenslessCalls = false;
            this.leAspHtml.SupportsPrototypesAndImplementations = false;
            this.leAspHtml.SupportsRootMembers = false;
            this.leAspHtml.SupportsRootNamespace = false;
            this.leAspHtml.SupportsTypes = false;
            this.leAspHtml.SupportsWithStatement = false;
            this.leAspHtml.TypeAccessOperator = null;
            this.leAspHtml.VariableModifier = "";
            this.leAspHtml.XMLDocCommentBegin = null;
            this.leAspHtml.XMLMultilineDocCommentBegin = null;
            this.leAspHtml.XMLMultilineDocCommentEnd = null;
            this.leAspHtml.FormatUsingDirective += new FormatUsingDirectiveEventHandler(this.leAspHtml_FormatUsingDirective);
            this.leAspHtml.GetProjectLoader += new GetProjectLoaderEventHandler(this.leAspHtml_GetProjectLoader);
            this.leAspHtml.GetActiveLanguageID += new GetActiveLanguageIDHandler(this.leAspHtml_GetActiveLanguageID);
            this.leAspHtml.GetCaretLocation += new GetCaretLocationEventHandler(this.leAspHtml_GetCaretLocation);
            this.leAspHtml.CheckProject += new CheckProjectEventHandler(this.leAspHtml_CheckProject);
            this.leAspHtml.GetTokenCategory += new GetTokenCategoryEventHandler(this.leAspHtml_GetTokenCategory);
            this.leAspHtml.GetParser += new GetParserEventHandler(this.leHtml_GetParser);
            this.leAspHtml.GetCodeGenerator += new GetCodeGeneratorEventHandler(this.leAspHtml_GetCodeGenerator);
            this.leAspHtml.GetTokens += new GetTokensEventHandler(this.leAspHtml_GetTokens);
            this.leAspHtml.NeedChangeLanguage += new NeedChangeLanguageHandler(this.leAspHtml_NeedChangeLanguage);
            this.leAspHtml.GetElementBuilder += new GetElementBuilderEventHandler(this.leAspHtml_GetElementBuilder);
            //
            // leCSS
            //
            this.leCSS.BaseInstanceKeyword = null;
            this.leCSS.CheckBaseMemberVirtualModifier = true;
            this.leCSS.ClassInstanceKeyword = null;
            this.leCSS.DeclaresTypeBeforeName = true;
            this.leCSS.Description = "CSS language extension";
            this.leCSS.DisplayName = "CSS language";
            this.leCSS.DotNetLanguageType = DotNetLanguageType.None;
            this.leCSS.ExtensionName = ".css;";
            this.leCSS.HasSerialMembersOrder = false;
            this.leCSS.IsCaseSensitive = false;
            this.leCSS.LanguageID = "CSS";
            this.leCSS.LineContinuationCharacter = null;
            this.leCSS.MemberAccessOperator = null;
            this.leCSS.PointerAccessOperator = null;
            this.leCSS.RegionKeywords.End = "";
            this.leCSS.RegionKeywords.Start = "";
            this.leCSS.Register = true;
            this.leCSS.SingleLineCommentBegin = null;
            this.leCSS.StatementTerminator = null;
            this.leCSS.SupportedFileExtensions = ".css";
            this.leCSS.SupportsCLRSettings = false;
            this.leCSS.SupportsConstantDeclarations = false;
            this.leCSS.SupportsDecoupledForeachDeclaration = false;
            this.leCSS.SupportsFileBuildAction = false;
            this.leCSS.SupportsImplicitPointers = false;
            this.leCSS.SupportsIncrementalParsing = false;
            this.leCSS.SupportsMacroses = false;
            this.leCSS.SupportsMultiLineComments = false;
            this.leCSS.SupportsNestedLanguages = false;
            this.leCSS.SupportsNestedNamespaceSearch = true;
            this.leCSS.SupportsObjectCreationFromMethod = false;
            this.leCSS.SupportsOutParameters = false;
            this.leCSS.SupportsParenslessCalls = false;
            this.leCSS.SupportsPrototypesAndImplementations = false;
            this.leCSS.SupportsRootMembers = false;
            this.leCSS.SupportsRootNamespace = false;
            this.leCSS.SupportsTypes = true;
            this.leCSS.SupportsWithStatement = false;
            this.leCSS.TypeAccessOperator = null;
            this.leCSS.VariableModifier = "";
            this.leCSS.XMLDocCommentBegin = null;
            this.leCSS.XMLMultilineDocCommentBegin = null;
            this.leCSS.XMLMultilineDocCommentEnd = null;
            this.leCSS.GetTokenCategory += new GetTokenCategoryEventHandler(this.leAspHtml_GetTokenCategory);
            this.leCSS.GetParser += new GetParserEventHandler(this.leCSS_GetParser);
            this.leCSS.GetCodeGenerator += new GetCodeGeneratorEventHandler(this.leCSS_GetCodeGenerator);
            this.leCSS.GetTokens += new GetTokensEventHandler(this.leAspHtml_GetTokens);
            this.leCSS.GetElementBuilder += new GetElementBuilderEventHandler(this.leCSS_GetElementBuilder);
            //
            // lngExtPureXml
            //
            this.lngExtPureXml.BaseInstanceKeyword = null;
            this.lngExtPureXml.CheckBaseMemberVirtualModifier = true;
            this.lngExtPureXml.ClassInstanceKeyword = null;
            this.lngExtPureXml.DeclaresTypeBeforeName = true;
            this.lngExtPureXml.Description = "";
            this.lngExtPureXml.DisplayName = "XmlExtension";
            this.lngExtPureXml.DotNetLanguageType = DotNetLanguageType.None;
            this.lngExtPureXml.ExtensionName = "PureXmlExtension";
            this.lngExtPureXml.HasSerialMembersOrder = false;
            this.lngExtPureXml.IsCaseSensitive = true;
            this.lngExtPureXml.LanguageID = "XML";
            this.lngExtPureXml.LineContinuationCharacter = null;
            this.lngExtPureXml.MemberAccessOperator = null;
            this.lngExtPureXml.PointerAccessOperator = null;
            this.lngExtPureXml.RegionKeywords.End = "";
            this.lngExtPureXml.RegionKeywords.Start = "";
            this.lngExtPureXml.Register = true;
            this.lngExtPureXml.SingleLineCommentBegin = null;
            this.lngExtPureXml.StatementTerminator = null;
            this.lngExtPureXml.SupportedFileExtensions = ".xml;.config;.settings";
            this.lngExtPureXml.SupportsCLRSettings = false;
            this.lngExtPureXml.SupportsConstantDeclarations = false;
            this.lngExtPureXml.SupportsDecoupledForeachDeclaration = false;
            this.lngExtPureXml.SupportsFileBuildAction = false;
            this.lngExtPureXml.SupportsImplicitPointers = false;
            this.lngExtPureXml.SupportsIncrementalParsing = false;
            this.lngExtPureXml.SupportsMacroses = false;
            this.lngExtPureXml.SupportsMultiLineComments = false;
            this.lngExtPureXml.SupportsNestedLanguages = true;
            this.lngExtPureXml.SupportsNestedNamespaceSearch = true;
            this.lngExtPureXml.SupportsObjectCreationFromMethod = false;
            this.lngExtPureXml.SupportsOutParameters = false;
            this.lngExtPureXml.SupportsParenslessCalls = false;
            this.lngExtPureXml.SupportsPrototypesAndImplementations = false;
            this.lngExtPureXml.SupportsRootMembers = false;
            this.lngExtPureXml.SupportsRootNamespace = false;
            this.lngExtPureXml.SupportsTypes = false;
            this.lngExtPureXml.SupportsWithStatement = false;
            this.lngExtPureXml.TypeAccessOperator = null;
            this.lngExtPureXml.VariableModifier = "";
            this.lngExtPureXml.XMLDocCommentBegin = null;
            this.lngExtPureXml.XMLMultilineDocCommentBegin = null;
            this.lngExtPureXml.XMLMultilineDocCommentEnd = null;
            this.lngExtPureXml.GetTokenCategory += new GetTokenCategoryEventHandler(this.leAspHtml_GetTokenCategory);
            this.lngExtPureXml.GetParser += new GetParserEventHandler(this.lngExtXAML_GetParser);
            this.lngExtPureXml.GetCodeGenerator += new GetCodeGeneratorEventHandler(this.leAspHtml_GetCodeGenerator);
            this.lngExtPureXml.GetTokens += new GetTokensEventHandler(this.lngExtXAML_GetTokens);
            this.lngExtPureXml.GetElementBuilder += new GetElementBuilderEventHandler(this.leAspHtml_GetElementBuilder);
            //
            // lngExtXAML
            //
            this.lngExtXAML.BaseInstanceKeyword = null;
            this.lngExtXAML.CheckBaseMemberVirtualModifier = true;
            this.lngExtXAML.ClassInstanceKeyword = null;
            this.lngExtXAML.DeclaresTypeBeforeName = false;
            this.lngExtXAML.Description = "";
            this.lngExtXAML.DotNetLanguageType = DotNetLanguageType.None;
            this.lngExtXAML.ExtensionName = "XAMLExtension";
            this.lngExtXAML.HasSerialMembersOrder = false;
            this.lngExtXAML.IsCaseSensitive = true;
            this.lngExtXAML.LanguageID = "XAML";
            this.lngExtXAML.LineContinuationCharacter = null;
            this.lngExtXAML.MemberAccessOperator = null;
            this.lngExtXAML.PointerAccessOperator = null;
            this.lngExtXAML.RegionKeywords.End = "";
            this.lngExtXAML.RegionKeywords.Start = "";
            this.lngExtXAML.Register = true;
            this.lngExtXAML.SingleLineCommentBegin = null;
            this.lngExtXAML.StatementTerminator = null;
            this.lngExtXAML.SupportedFileExtensions = ".xaml";
            this.lngExtXAML.SupportsCLRSettings = false;
            this.lngExtXAML.SupportsConstantDeclarations = false;
            this.lngExtXAML.SupportsDecoupledForeachDeclaration = false;
            this.lngExtXAML.SupportsFileBuildAction = false;
            this.lngExtXAML.SupportsImplicitPointers = false;
            this.lngExtXAML.SupportsIncrementalParsing = false;
            this.lngExtXAML.SupportsMacroses = false;
            this.lngExtXAML.SupportsMultiLineComments = false;
            this.lngExtXAML.SupportsNestedLanguages = true;
            this.lngExtXAML.SupportsNestedNamespaceSearch = true;
            this.lngExtXAML.SupportsObjectCreationFromMethod = false;
            this.lngExtXAML.SupportsOutParameters = false;
            this.lngExtXAML.SupportsParenslessCalls = false;
            this.lngExtXAML.SupportsPrototypesAndImplementations = false;
            this.lngExtXAML.SupportsRootMembers = false;
            this.lngExtXAML.SupportsRootNamespace = false;
            this.lngExtXAML.SupportsTypes = false;
            this.lngExtXAML.SupportsWithStatement = false;
            this.lngExtXAML.TypeAccessOperator = null;
            this.lngExtXAML.VariableModifier = "";
            this.lngExtXAML.XMLDocCommentBegin = null;
            this.lngExtXAML.XMLMultilineDocCommentBegin = null;
            this.lngExtXAML.XMLMultilineDocCommentEnd = null;
            this.lngExtXAML.GetTokenCategory += new GetTokenCategoryEventHandler(this.leAspHtml_GetTokenCategory);
            this.lngExtXAML.GetParser += new GetParserEventHandler(this.lngExtXAML_GetParser);
            this.lngExtXAML.GetCodeGenerator += new GetCodeGeneratorEventHandler(this.leAspHtml_GetCodeGenerator);
            this.lngExtXAML.GetTokens += new GetTokensEventHandler(this.lngExtXAML_GetTokens);
            this.lngExtXAML.GetElementBuilder += new GetElementBuilderEventHandler(this.leAspHtml_GetElementBuilder);
            //
            // lePureHtml
            //
            this.lePureHtml.BaseInstanceKeyword = null;
            this.lePureHtml.CheckBaseMemberVirtualModifier = true;
            this.lePureHtml.ClassInstanceKeyword = null;
            this.lePureHtml.DeclaresTypeBeforeName = true;
            this.lePureHtml.Description = "Html language plugin";
            this.lePureHtml.DotNetLanguageType = DotNetLanguageType.None;
            this.lePureHtml.ExtensionName = ".htm; .html";
            this.lePureHtml.HasSerialMembersOrder = false;
            this.lePureHtml.IsCaseSensitive = false;
            this.lePureHtml.LanguageID = "HTML/XML";
            this.lePureHtml.LineContinuationCharacter = null;
            this.lePureHtml.MemberAccessOperator = null;
            this.lePureHtml.PointerAccessOperator = null;
            this.lePureHtml.RegionKeywords.End = "";
            this.lePureHtml.RegionKeywords.Start = "";
            this.lePureHtml.Register = true;
            this.lePureHtml.SingleLineCommentBegin = null;
            this.lePureHtml.StatementTerminator = null;
            this.lePureHtml.SupportedFileExtensions = ".htm;.html";
            this.lePureHtml.SupportsCLRSettings = false;
            this.lePureHtml.SupportsConstantDeclarations = false;
            this.lePureHtml.SupportsDecoupledForeachDeclaration = false;
            this.lePureHtml.SupportsFileBuildAction = false;
            this.lePureHtml.SupportsImplicitPointers = false;
            this.lePureHtml.SupportsIncrementalParsing = false;
            this.lePureHtml.SupportsMacroses = false;
            this.lePureHtml.SupportsMultiLineComments = false;
            this.lePureHtml.SupportsNestedLanguages = true;
            this.lePureHtml.SupportsNestedNamespaceSearch = true;
            this.lePureHtml.SupportsObjectCreationFromMethod = false;
            this.lePureHtml.SupportsOutParameters = false;
            this.lePureHtml.SupportsParenslessCalls = false;
            this.lePureHtml.SupportsPrototypesAndImplementations = false;
            this.lePureHtml.SupportsRootMembers = false;
            this.lePureHtml.SupportsRootNamespace = false;
            this.lePureHtml.SupportsTypes = false;
            this.lePureHtml.SupportsWithStatement = false;
            this.lePureHtml.TypeAccessOperator = null;
            this.lePureHtml.VariableModifier = "";
            this.lePureHtml.XMLDocCommentBegin = null;
            this.lePureHtml.XMLMultilineDocCommentBegin = null;
            this.lePureHtml.XMLMultilineDocCommentEnd = null;
            this.lePureHtml.FormatUsingDirective += new FormatUsingDirectiveEventHandler(this.lePureHtml_FormatUsingDirective);
            this.lePureHtml.GetProjectLoader += new GetProjectLoaderEventHandler(this.lePureHtml_GetProjectLoader);
            this.lePureHtml.GetActiveLanguageID += new GetActiveLanguageIDHandler(this.leAspHtml_GetActiveLanguageID);
            this.lePureHtml.GetTokenCategory += new GetTokenCategoryEventHandler(this.lePureHtml_GetTokenCategory);
            this.lePureHtml.GetParser += new GetParserEventHandler(this.lePureHtml_GetParser);
            this.lePureHtml.GetCodeGenerator += new GetCodeGeneratorEventHandler(this.lePureHtml_GetCodeGenerator);
            this.lePureHtml.GetTokens += new GetTokensEventHandler(this.lePureHtml_GetTokens);
            this.lePureHtml.NeedChangeLanguage += new NeedChangeLanguageHandler(this.leAspHtml_NeedChangeLanguage);
            this.lePureHtml.GetElementBuilder += new GetElementBuilderEventHandler(this.lePureHtml_GetElementBuilder);
            //
            // leJavaScript
            //
            this.leJavaScript.Description = "JavaScript language extension";
            this.leJavaScript.DisplayName = "JavaScript language";
            this.leJavaScript.LanguageID = STR_JavaScript;
            this.leJavaScript.Register = true;
            this.leJavaScript.GetCodeGenerator += new GetCodeGeneratorEventHandler(this.leJavaScript_GetCodeGenerator);
            ((System.ComponentModel.ISupportInitialize)(this.leAspHtml)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.leCSS)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lngExtPureXml)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lngExtXAML)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lePureHtml)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.leJavaScript)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
        }

        /// <summary>
        /// For "System.Data" this produces &lt;%@ Import Namespace="System.Data" %&gt;, an ASP.NET
        /// import directive rather than a C# using line.
        /// </summary>
        private string FormatUsingDirective(string name)
        {
            return String.Format("<%@ Import Namespace=\"{0}\" %>", name);
        }
        /// <summary>
        /// Shared by the ASP.NET, plain HTML and CSS code generator handlers, and it returns a new
        /// generator on each call.
        /// </summary>
        private CodeGen GetCodeGenerator()
        {
            return new DX_HtmlXmlGen.HtmlXmlCodeGen();
        }
        /// <summary>
        /// True when any ancestor is an HtmlScript definition; a null element gives false.
        /// </summary>
        private bool ElementIsInsideScript(LanguageElement element)
        {
            if(element == null)
                return false;
            HtmlScriptDefinition scriptDefinition = element.GetParent(LanguageElementType.HtmlScript) as HtmlScriptDefinition;
            return scriptDefinition != null;
        }
        /// <summary>
        /// Only CSharp, VB and JavaScript map to an ID. None and every other type give an empty
        /// string, which callers read as "no embedded language here".
        /// </summary>
        private string GetLanguageID(DotNetLanguageType languageType)
        {
            if(languageType == DotNetLanguageType.CSharp)
                return STR_CSharp;
            else if(languageType == DotNetLanguageType.VB)
                return STR_Basic;
            else if(languageType == DotNetLanguageType.JavaScript)
                return STR_JavaScript;

            return string.Empty;
        }
        /// <summary>
        /// Checks run in a fixed order. A script definition that contains the caret wins first.
        /// Elements outside code embeddings, scripts, event-handler attributes and
        /// inline-expression attributes get an empty ID. The remaining cases resolve to the page
        /// language, the attribute's script language, or the script block's language.
        /// </summary>
        private string GetLangaugeID(LanguageElement element, SourcePoint caret)
        {
            if(element == null)
                return string.Empty;
            // An empty caret skips the containment test, so a script definition then falls through
            // to the parent-based checks.
            if(!caret.IsEmpty)
            {
                HtmlScriptDefinition htmlScript = element as HtmlScriptDefinition;
                if(htmlScript != null)
                {
                    if(htmlScript.Range.Contains(caret))
                        return GetLanguageID(htmlScript.Language);
                }
            }
            if(!(element is AspCodeEmbedding) && !ElementIsInsideScript(element) && !ElementIsInsideWebEventHandler(element) && !ElementIsInsideAttributeWithCodeEmbedding(element))
                return string.Empty;
            string result = string.Empty;
            string fileLanguageID = GetFileLanguageID(element.FileNode);
            // This runs before the event-handler check, so an attribute that has both an inline
            // expression and a script language resolves to the page language.
            if((element is AspCodeEmbedding) || ElementIsInsideAttributeWithCodeEmbedding(element))
            {
                if(element.FileNode == null)
                    return string.Empty;
                return fileLanguageID;
            }
            if(ElementIsInsideWebEventHandler(element))
            {
                HtmlAttribute htmlAttribute = element.GetParent(LanguageElementType.HtmlAttribute) as HtmlAttribute;
                // htmlAttribute is non-null here, because ElementIsInsideWebEventHandler already
                // found it.
                return GetLanguageID(htmlAttribute.ScriptLanguage);
            }
            else
            {
                HtmlScriptDefinition htmlScript = element.GetParent(LanguageElementType.HtmlScript) as HtmlScriptDefinition;
                if(htmlScript == null)
                    return string.Empty;
                result = GetLanguageID(htmlScript.Language);
                // A script whose Language is None maps to an empty string, so it inherits the page
                // language, for example CSharp for a C# page.
                if(result == null || result.Length == 0)
                    return fileLanguageID;
            }
            return result;
        }
        /// <summary>
        /// In web handler files, directives and anything under an opening tag format count as HTML.
        /// Everything else takes the page's declared language.
        /// </summary>
        private string GetLanguageIDInWebHandler(LanguageElement element)
        {
            if(element == null)
                return string.Empty;
            if((element is AspDirective) || element.GetParent(LanguageElementType.OpenTagFormat) != null)
                return STR_Html;
            return GetFileLanguageID(element.FileNode);
        }
        /// <summary>
        /// A null file, or a page language outside CSharp, VB and JavaScript, gives an empty ID.
        /// </summary>
        private string GetFileLanguageID(SourceFile fileNode)
        {
            if(fileNode == null)
                return string.Empty;
            return GetLanguageID(fileNode.AspPageLanguage);
        }
        private void leHtml_GetParser(ref ParserBase parser)
        {
            parser = new HtmlParser();
        }
        private void lePureHtml_GetParser(ref ParserBase parser)
        {
            parser = new HtmlParser();
        }
        private void leAspHtml_GetCodeGenerator(ref CodeGen generator)
        {
            generator = GetCodeGenerator();
        }
        private void leAspHtml_GetElementBuilder(ref ElementBuilder builder)
        {
            builder = new AspElementBuilder();
        }
        /// <summary>
        /// CSS gets its own parser but shares the HTML/XML code generator and AspElementBuilder.
        /// </summary>
        private void leCSS_GetParser(ref DevExpress.SolriNex.StructuralParser.ParserBase parser)
        {
            parser = new DX_CssLanguage.CssParser();
        }
        private void lePureHtml_GetCodeGenerator(ref CodeGen generator)
        {
            generator = GetCodeGenerator();
        }
        private void leCSS_GetCodeGenerator(ref DevExpress.SolriNex.StructuralParser.CodeGen generator)
        {
            generator = this.GetCodeGenerator();
        }
        private void leJavaScript_GetCodeGenerator(ref CodeGen generator)
        {
            generator = new JavaScriptCodeGen();
        }
        private void lePureHtml_GetElementBuilder(ref ElementBuilder builder)
        {
            builder = new AspElementBuilder();
        }
        private void leCSS_GetElementBuilder(ref DevExpress.SolriNex.StructuralParser.ElementBuilder builder)
        {
            builder = new AspElementBuilder();
        }
        private void lePureHtml_FormatUsingDirective(string namespaceName, ref string usingDirective)
        {
            usingDirective = FormatUsingDirective(namespaceName);
        }
        private void leAspHtml_FormatUsingDirective(string namespaceName, ref string usingDirective)
        {
            usingDirective = FormatUsingDirective(namespaceName);
        }
        private TokenCollection leAspHtml_GetTokens(string text)
        {
            return HtmlTokensHelper.GetTokens(text);
        }
        private string leAspHtml_GetTokenCategory(Token token)
        {
            return HtmlTokensHelper.GetTokenCategory(token);
        }
        private TokenCollection lePureHtml_GetTokens(string text)
        {
            return HtmlTokensHelper.GetTokens(text);
        }
        private string lePureHtml_GetTokenCategory(Token token)
        {
            return HtmlTokensHelper.GetTokenCategory(token);
        }
        private void leAspHtml_GetProjectLoader(ref ProjectLoaderBase loader)
        {
            loader = new HtmlProjectLoader();
        }
        private void lePureHtml_GetProjectLoader(ref ProjectLoaderBase loader)
        {
            loader = new HtmlProjectLoader();
        }
        /// <summary>
        /// A null project leaves isSupported at whatever value the caller passed in.
        /// </summary>
        private void leAspHtml_CheckProject(Project project, ref bool isSupported)
        {
            if(project == null)
                return;
            isSupported = DevExpress.SolriNex.VSCore.Manager.WebProject.IsWebProject(project);
        }
        /// <summary>
        /// True only when an ancestor attribute has a script language other than None.
        /// </summary>
        private bool ElementIsInsideWebEventHandler(LanguageElement element)
        {
            if(element == null)
                return false;
            HtmlAttribute htmlAttribute = element.GetParent( LanguageElementType.HtmlAttribute) as HtmlAttribute;
            if(htmlAttribute == null)
                return false;
            if(htmlAttribute.ScriptLanguage == DotNetLanguageType.None)
                return false;
            return true;
        }
        /// <summary>
        /// True only when an ancestor attribute carries a non-null inline expression.
        /// </summary>
        private bool ElementIsInsideAttributeWithCodeEmbedding(LanguageElement element)
        {
            if(element == null)
                return false;
            HtmlAttribute htmlAttribute = element.GetParent( LanguageElementType.HtmlAttribute) as HtmlAttribute;
            if(htmlAttribute == null || htmlAttribute.InlineExpression == null)
                return false;
            return true;
        }
        /// <summary>
        /// Reports a language switch under the same conditions GetActiveLanguageID inspects, plus
        /// any element in a web handler file.
        /// </summary>
        private bool leAspHtml_NeedChangeLanguage(LanguageElement element, SourcePoint caret)
        {
            if(element == null)
                return false;
            return (element is AspCodeEmbedding) || (element is HtmlScriptDefinition) || ElementIsInsideScript(element) || AspHelper.IsWebHandlerFile(element.FileNode) || ElementIsInsideWebEventHandler(element) || ElementIsInsideAttributeWithCodeEmbedding(element);
        }
        /// <summary>
        /// A non-LanguageElement falls back to the language of its first file. If that file is not
        /// a SourceFile, the cast yields null and the result is empty.
        /// </summary>
        private string leAspHtml_GetActiveLanguageID(IElement element, SourcePoint caret)
        {
            if(element == null)
                return string.Empty;
            if(element is LanguageElement)
            {
                if(AspHelper.IsWebHandlerFile((element as LanguageElement).FileNode))
                    return GetLanguageIDInWebHandler(element as LanguageElement);
                return GetLangaugeID(element as LanguageElement, caret);
            }
            return GetFileLanguageID(element.FirstFile as SourceFile);
        }
        /// <summary>
        /// XML and XAML both use this parser.
        /// </summary>
        private void lngExtXAML_GetParser(ref ParserBase parser)
        {
            parser = new HtmlParser(true);
        }
        /// <summary>
        /// Tokenizes in XML mode, which XML and XAML files share.
        /// </summary>
        private TokenCollection lngExtXAML_GetTokens(string text)
        {
            return HtmlTokensHelper.GetTokens(text, LanguageKind.Xml);
        }
        /// <summary>
        /// Empty text on either side returns Initial. FullStart is returned only when both sides
        /// contain an odd number of double quotes. For example, left a="x (1 quote) and right y" (1
        /// quote) give FullStart, but left a="x" (2 quotes) gives Initial.
        /// </summary>
        private CaretLocation leAspHtml_GetCaretLocation(string leftText, string rightText, LanguageElement activeElement)
        {
            CaretLocation result = CaretLocation.Initial;
            if(String.IsNullOrEmpty(leftText) || String.IsNullOrEmpty(rightText))
                return result;
            bool isLeftQuotesBalanced = GetQuotesCount(leftText) % 2 != 0;
            bool isRightQuotesBalanced = GetQuotesCount(rightText) % 2 != 0;
            if(isLeftQuotesBalanced)
                if(isRightQuotesBalanced)
                    result = CaretLocation.FullStart;
            return result;
        }
        /// <summary>
        /// Counts every double-quote character, with no special handling for escaped quotes.
        /// </summary>
        private int GetQuotesCount(string text)
        {
            int result = 0;
            if(String.IsNullOrEmpty(text))
                return result;
            foreach(char currentChar in text)
            {
                if(currentChar == '\"')
                    ++result;
            }
            return result;
        }
    }
}
