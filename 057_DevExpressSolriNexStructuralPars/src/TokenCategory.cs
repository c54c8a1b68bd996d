/*
 * Token categories for code, CSS and HTML text; Text is 0 and so the default, while Unknown is
 * last and is never the default.
 */
#region Usings

using System;

#endregion

#region #NameSpace
namespace DevExpress.SolriNex.StructuralParser
{
	#region #TokenType
	public enum TokenCategory
	{
		Text,
		Keyword,
		Operator,
		PreprocessorKeyword,
		String,
		Number,
		Comment,
		XmlComment,
		Identifier,
		CssComment,
		CssKeyword,
		CssPropertyName,
		CssPropertyValue,
		CssSelector,
		CssStringValue,
		HtmlServerSideScript,
		HtmlElementName,
		HtmlEntity,
		HtmlOperator,
		HtmlComment,
		HtmlAttributeName,
		HtmlAttributeValue,
		HtmlString,
		HtmlTagDelimiter,
		Unknown
	}
	#endregion
}
#endregion
