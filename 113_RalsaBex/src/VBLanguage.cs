/*
 * Plugs Visual Basic into the host's language services. InitializeComponent fills one
 * LanguageExtension with the language's fixed traits (the words for Me and MyBase, comment and
 * region markers, file extension, case rules) and hooks every question the services can ask. Each
 * handler forwards its question to LanguageExtension, a version-specific object made on first use,
 * so nothing about Visual Basic's grammar or types is decided in this class. The only answer given
 * here directly is the CodeDom provider.
 */
using System.CodeDom.Compiler;
using System.Collections;
using System.ComponentModel;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Extensions;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;

namespace RalsaBex
{
	/// <summary>
	/// The Visual Basic language plug-in: registers the language "Basic" (.vb files) with the
	/// core's language services and answers their questions from the Visual Basic language of
	/// the running IDE's version (VBLanguageExtensionBase.FromVisualStudioVersion).
	/// </summary>
	public class VBLanguage : StandardPlugIn
	{
		/// <summary>
		/// The extension whose properties and events InitializeComponent sets; the core asks this
		/// plug-in about Visual Basic through it.
		/// </summary>
		private LanguageExtension lngExtVB;
		private IContainer components;
		/// <summary>
		/// Backing field of LanguageExtension; it stays null until the first handler needs it.
		/// </summary>
		private VBLanguageExtensionBase _LanguageExtension;

		public VBLanguage()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Every property is set and every event hooked between BeginInit and EndInit on both the
		/// extension and the plug-in, the ISupportInitialize pattern that applies the settings
		/// together. StatementTerminator is empty and LineContinuationCharacter is "_" because a
		/// Visual Basic statement ends at its line's end unless continued. IsCaseSensitive is false
		/// because Visual Basic names ignore case.
		/// </summary>
		private void InitializeComponent()
		{
			components = new Container();
			lngExtVB = new LanguageExtension(components);
			((ISupportInitialize)(lngExtVB)).BeginInit();
			((ISupportInitialize)(this)).BeginInit();
			lngExtVB.BaseInstanceKeyword = "MyBase";
			lngExtVB.ClassInstanceKeyword = "Me";
			lngExtVB.DotNetLanguageType = DotNetLanguageType.VB;
			lngExtVB.ExtensionName = "VBExtension";
			lngExtVB.IsCaseSensitive = false;
			lngExtVB.LanguageID = "Basic";
			lngExtVB.LineContinuationCharacter = "_";
			lngExtVB.MemberAccessOperator = ".";
			lngExtVB.TypeAccessOperator = ".";
			lngExtVB.RegionKeywords.Start = "#Region";
			lngExtVB.RegionKeywords.End = "#End Region";
			lngExtVB.Register = true;
			lngExtVB.SingleLineCommentBegin = "'";
			lngExtVB.StatementTerminator = "";
			lngExtVB.SupportedFileExtensions = ".vb";
			lngExtVB.SupportsImplicitPointers = true;
			lngExtVB.SupportsTypes = true;
			lngExtVB.SupportsWithStatement = true;
			lngExtVB.SupportsParenslessCalls = true;
			lngExtVB.SupportsRootNamespace = true;
			lngExtVB.XMLDocCommentBegin = "'''";
			lngExtVB.GetParser += lngExtVB_GetParser;
			lngExtVB.GetCodeGenerator += lngExtVB_GetCodeGenerator;
			lngExtVB.GetXmlCodeGenerator += lngExtVB_GetXmlCodeGenerator;
			lngExtVB.GetElementBuilder += lngExtVB_GetElementBuilder;
			lngExtVB.GetCodeDomProvider += lngExtVB_GetCodeDomProvider;
			lngExtVB.GetTokens += lngExtVB_GetTokens;
			lngExtVB.GetTokenCategory += lngExtVB_GetTokenCategory;
			lngExtVB.CheckKeyword += lngExtVB_CheckKeyword;
			lngExtVB.CheckNumber += lngExtVB_CheckNumber;
			lngExtVB.CheckBuiltInType += lngExtVB_CheckBuiltInType;
			lngExtVB.GetFullTypeName += lngExtVB_GetFullTypeName;
			lngExtVB.GetSimpleTypeName += lngExtVB_GetSimpleTypeName;
			lngExtVB.GetBinaryOperatorType += lngExtVB_GetBinaryOperatorType;
			lngExtVB.GetBuiltInTypeWideningConversionTable += lngExtVB_GetBuiltInTypeWideningConversionTable;
			lngExtVB.GetBuiltInTypeNarrowingConversionTable += lngExtVB_GetBuiltInTypeNarrowingConversionTable;
			lngExtVB.GetContinueStatement += lngExtVB_GetContinueStatement;
			lngExtVB.GetProjectLoader += lngExtVB_GetProjectLoader;
			lngExtVB.CheckProject += lngExtVB_CheckProject;
			lngExtVB.GetImplementsCode += lngExtVB_GetImplementsCode;
			lngExtVB.ImplementInterface += lngExtVB_ImplementInterface;
			lngExtVB.InheritType += lngExtVB_InheritType;
			lngExtVB.GetNullReferenceExpression += lngExtVB_GetNullReferenceExpression;
			lngExtVB.GetObjectTypeReferenceExpression += lngExtVB_GetObjectTypeReferenceExpression;
			lngExtVB.GetDefaultValueExpression += lngExtVB_GetDefaultValueExpression;
			lngExtVB.GetLanguageElementIsCollapsible += lngExtVB_GetLanguageElementIsCollapsible;
			lngExtVB.GetLanguageElementCollapsibleRange += lngExtVB_GetLanguageElementCollapsibleRange;
			lngExtVB.ProvideLinkClient += lngExtVB_ProvideLinkClient;
			lngExtVB.ProvideTypeLinkClient += lngExtVB_ProvideTypeLinkClient;
			((ISupportInitialize)(lngExtVB)).EndInit();
			((ISupportInitialize)(this)).EndInit();
		}

		/// <summary>
		/// Made on first use, for the version of the IDE then running; an IDE newer than Visual
		/// Studio 2008 reads Visual Basic 9.0.
		/// </summary>
		public VBLanguageExtensionBase LanguageExtension
		{
			get
			{
				// Each handler below reads this property, so whichever handler runs first makes
				// the extension.
				if (_LanguageExtension == null)
				{
					_LanguageExtension = VBLanguageExtensionBase.FromVisualStudioVersion(SolriNex.VSSettings.VisualStudioVersion);
					// When FromVisualStudioVersion gives no extension for the running version, the
					// VB90 one is used, so the property never returns null.
					if (_LanguageExtension == null)
						_LanguageExtension = new VB90.VB90LanguageExtension();
				}
				return _LanguageExtension;
			}
		}

		private void lngExtVB_GetParser(ref ParserBase parser)
		{
			// Every handler passes its question to LanguageExtension unchanged. It hands the
			// answer back through the ref or out parameter or the return value that the event's
			// signature asks for.
			parser = LanguageExtension.Parser;
		}
		private void lngExtVB_GetCodeGenerator(ref CodeGen generator)
		{
			generator = LanguageExtension.GetCodeGenerator();
		}
		private void lngExtVB_GetXmlCodeGenerator(ref XmlCodeGenBase generator)
		{
			// The XML generator wraps whatever LanguageExtension.GetCodeGenerator returns, and a
			// new wrapper is made on each request.
			generator = new VBXmlCodeGen(LanguageExtension.GetCodeGenerator());
		}
		private void lngExtVB_GetElementBuilder(ref ElementBuilder builder)
		{
			builder = LanguageExtension.GetElementBuilder();
		}
		private void lngExtVB_GetCodeDomProvider(ref CodeDomProvider provider)
		{
			// A new VBCodeProvider from the framework is made for each request; this answer does
			// not depend on LanguageExtension.
			provider = new Microsoft.VisualBasic.VBCodeProvider();
		}
		private TokenCollection lngExtVB_GetTokens(string text)
		{
			return LanguageExtension.GetTokenCollection(text);
		}
		private string lngExtVB_GetTokenCategory(Token token)
		{
			return LanguageExtension.GetTokenCategory(token);
		}
		private void lngExtVB_CheckKeyword(string keyword, ref bool result)
		{
			result = LanguageExtension.CheckKeyword(keyword);
		}
		private void lngExtVB_CheckNumber(string number, ref bool result)
		{
			result = LanguageExtension.CheckNumber(number);
		}
		private void lngExtVB_CheckBuiltInType(string typeName, ref bool result)
		{
			// The built-in type check is answered by IsStandardType.
			result = LanguageExtension.IsStandardType(typeName);
		}
		private void lngExtVB_GetFullTypeName(string simpleName, ref string fullName)
		{
			fullName = LanguageExtension.GetFullTypeName(simpleName);
		}
		private void lngExtVB_GetSimpleTypeName(string fullName, ref string simpleName)
		{
			simpleName = LanguageExtension.GetSimpleTypeName(fullName);
		}
		private void lngExtVB_GetBinaryOperatorType(PrimitiveType first, PrimitiveType second, ref PrimitiveType type)
		{
			type = LanguageExtension.GetBinaryOperatorType(first, second);
		}
		private void lngExtVB_GetBuiltInTypeWideningConversionTable(out Hashtable conversionTable)
		{
			conversionTable = LanguageExtension.GetBuiltInTypeWideningConversionTable();
		}
		private void lngExtVB_GetBuiltInTypeNarrowingConversionTable(out Hashtable conversionTable)
		{
			conversionTable = LanguageExtension.GetBuiltInTypeNarrowingConversionTable();
		}
		private string lngExtVB_GetContinueStatement()
		{
			return LanguageExtension.GetContinueStatement();
		}
		private void lngExtVB_GetProjectLoader(ref ProjectLoaderBase loader)
		{
			loader = LanguageExtension.CreateProjectLoader();
		}
		private void lngExtVB_CheckProject(EnvDTE.Project project, ref bool isSupported)
		{
			isSupported = LanguageExtension.IsProjectSupported(project);
		}
		private string lngExtVB_GetImplementsCode(Interface element, Member member, bool isFirstImplements)
		{
			return LanguageExtension.GenerateImplementsCode(element, member, isFirstImplements);
		}
		private void lngExtVB_ImplementInterface(TypeDeclaration type, Interface newInterface)
		{
			LanguageExtension.ImplementInterfaceForType(type, newInterface);
		}
		private void lngExtVB_InheritType(TypeDeclaration type, TypeDeclaration ancestor)
		{
			LanguageExtension.InheritType(type, ancestor);
		}
		private void lngExtVB_GetNullReferenceExpression(ref Expression expr)
		{
			expr = LanguageExtension.GetNullReferenceExpression();
		}
		private void lngExtVB_GetObjectTypeReferenceExpression(ref TypeReferenceExpression expr)
		{
			expr = LanguageExtension.GetObjectTypeReferenceExpression();
		}
		private Expression lngExtVB_GetDefaultValueExpression(PrimitiveExpression primitive)
		{
			return LanguageExtension.GetDefaultValueExpression(primitive);
		}
		private bool lngExtVB_GetLanguageElementIsCollapsible(LanguageElement element)
		{
			return LanguageExtension.IsLanguageElementCollapsible(element);
		}
		private SourceRange lngExtVB_GetLanguageElementCollapsibleRange(LanguageElement element)
		{
			return LanguageExtension.GetCollapsibleRangeFromLanguageElement(element);
		}
		private ILinkClient lngExtVB_ProvideLinkClient()
		{
			return LanguageExtension.GetLinkClient();
		}
		private ITypeLinkClient lngExtVB_ProvideTypeLinkClient()
		{
			return LanguageExtension.GetTypeLinkClient();
		}
	}
}
