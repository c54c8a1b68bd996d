using System;
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.Refactor.Core
{
	/// <summary>
	/// What an extraction takes out of a VB XML literal: the whole literal, or the value of one of
	/// its attributes or a piece of its text. It holds a copy of that node and stands under the
	/// node's parent, over the selected range.
	/// </summary>
	public class XmlLiteralExtraction : XmlExpression
	{
		bool _IsPartial;

		public XmlLiteralExtraction(LanguageElement literal, SourceRange range)
		{
			_IsPartial = IsPartialXmlLiteral(literal);
			AddNode((LanguageElement)literal.Clone());
			SetParent(literal.Parent);
			SetRange(range);
		}

		/// <summary>
		/// An attribute or a text of an XML literal: its value is a string, not XML.
		/// </summary>
		public static bool IsPartialXmlLiteral(LanguageElement node)
		{
			return (node is HtmlAttribute || node is HtmlText) && node.Parent is HtmlElement;
		}

		/// <summary>
		/// The code of the extracted value as an expression: a whole literal stands as it is; an
		/// attribute value or a text becomes a string literal (its own quotes, if it has them,
		/// give way to double quotes).
		/// </summary>
		public string QuoteValue(string value)
		{
			if (!_IsPartial || value == null)
				return value;
			if (value.Length >= 2 && (value[0] == '"' || value[0] == '\'') && value[value.Length - 1] == value[0])
				value = value.Substring(1, value.Length - 2);
			return "\"" + value.Replace("\"", "\"\"") + "\"";
		}
	}
}
