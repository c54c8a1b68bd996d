/*
 * Declares the delegate signatures a language service uses to supply language-specific pieces:
 * parsers, code generators, element builders, conversion tables, type names, tokens, visibility
 * names and smart tag items. Three result styles recur: a return value, a ref parameter the
 * handler may replace in place, or an out parameter the handler must assign before returning. A
 * few delegates instead take an event-args object for the handler to fill.
 */
using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Specialized;
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// type is ref, so a handler can read the incoming result for the two operand types and
	/// overwrite it.
	/// </summary>
	public delegate void GetBinaryOperatorTypeEventHandler(PrimitiveType first, PrimitiveType second, ref PrimitiveType type);
	public delegate void GetBlockNecessityInformationEventHandler(ParentingStatement statement, BlockInformationArgs ea);
	/// <summary>
	/// Both conversion-table delegates return a non-generic Hashtable through out, so every handler
	/// must assign it, even if only to null.
	/// </summary>
	public delegate void GetBuiltInTypeNarrowingConversionTableEventHandler(out Hashtable conversionTable);
	public delegate void GetBuiltInTypeWideningConversionTableEventHandler(out Hashtable conversionTable);
	public delegate CaretLocation GetCaretLocationEventHandler(string leftText, string rightText, LanguageElement activeElement);
	/// <summary>
	/// start is ref: the handler receives a starting point for the element and may move it.
	/// </summary>
	public delegate void GetCodeBlockStartEventHandler(LanguageElement element, ref SourcePoint start);
	public delegate void GetCodeDomProviderEventHandler(ref CodeDomProvider provider);
	public delegate void GetCodeGeneratorEventHandler(ref CodeGen generator);
	public delegate string GetContinueStatementEventHandler();
	public delegate void GetDefaultAssemblyReferencesEventHandler(ref StringCollection assemblyNames);
	public delegate Expression GetDefaultValueExpressionHandler(PrimitiveExpression primitive);
	public delegate void GetElementBuilderEventHandler(ref ElementBuilder builder);
	public delegate string GetElementFullNameEventHandler(IElement element);
	public delegate void GetExpressionCodeGeneratorEventHandler(ref ExpressionCodeGenBase generator);
	/// <summary>
	/// This and the two smart tag delegates follow the sender-plus-args event pattern; the other
	/// args-based delegates here take no sender.
	/// </summary>
	public delegate void GetFeatureAssistanceHandler(object sender, GetFeatureAssistanceEventArgs ea);
	public delegate void GetFullTypeNameEventHandler(string simpleTypeName, ref string fullTypeName);
	/// <summary>
	/// keyword is ref, so the handler rewrites the string in place rather than returning one.
	/// </summary>
	public delegate void GetIdentifierFromKeywordEventHandler(ref string keyword);
	public delegate string GetImplementsCodeEventHandler(Interface element, Member member, bool isFirstImplement);
	public delegate void GetLanguageElementCodeGeneratorEventHandler(LanguageElement element, ref LanguageElementCodeGenBase generator);
	public delegate SourceRange GetLanguageElementCollapsibleRangeEventHandler(LanguageElement element);
	public delegate bool GetLanguageElementIsCollapsibleEventHandler(LanguageElement element);
	public delegate void GetListsEventHandler(GetDynamicListsEventArgs ea);
	/// <summary>
	/// The @ prefix lets file be used as the parameter name.
	/// </summary>
	public delegate string GetMacroExpansionEventHandler(SourceFile @file, TextDocument document, SourceRange range);
	public delegate void GetNamedListsEventHandler(GetNamedDynamicListsEventArgs ea);
	public delegate Expression GetNullCheckExpressionHandler(string valueName);
	public delegate void GetNullReferenceExpressionEventHandler(ref Expression expr);
	public delegate void GetObjectTypeReferenceExpressionEventHandler(ref TypeReferenceExpression expr);
	/// <summary>
	/// The name comes back through ref operatorName, chosen from both the operator type and count.
	/// </summary>
	public delegate void GetOverloadableOperatorNameEventHandler(OperatorType op, int count, ref string operatorName);
	public delegate void GetParserEventHandler(ref ParserBase parser);
	public delegate void GetProjectLoaderEventHandler(ref ProjectLoaderBase loader);
	public delegate void GetSimpleTypeNameEventHandler(string fullTypeName, ref string simpleTypeName);
	public delegate void GetSmartTagItemColorsEventHandler(object sender, GetSmartTagItemColorsEventArgs ea);
	public delegate void GetSmartTagItemsEventHandler(object sender, GetSmartTagItemsEventArgs ea);
	public delegate void GetStringEventHandler(GetStringEventArgs ea);
	public delegate string GetTokenCategoryEventHandler(Token token);
	public delegate TokenCollection GetTokensEventHandler(string text);
	public delegate void GetTypeParameterInitializerEventHandler(string name, ref Expression initializer);
	public delegate string GetTypeSuffixEventHandler(Expression expression, string type);
	/// <summary>
	/// The handler returns nothing, so any result must go into the ranges ArrayList it is given.
	/// </summary>
	public delegate void GetVariableRemoveRangesEventHandler(Variable variable, ArrayList ranges);
	/// <summary>
	/// Two ref outputs: the visibility's name and a flag saying whether it is supported.
	/// </summary>
	public delegate void GetVisibilityEventHandler(MemberVisibility visibility, ref string name, ref bool supported);
	public delegate void GetXmlCodeGeneratorEventHandler(ref XmlCodeGenBase generator);
	public delegate void HookWindowEventHandler(HookWindowEventArgs ea);
}
