using System;
using System.Text;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// Builds the elements of an HTML or ASP.NET page (tags, server controls, directives, comments
	/// and snippets of markup) and writes them out as markup.
	/// </summary>
	public class AspElementBuilder : ElementBuilder
	{
		public HtmlElement AddHtmlElement(LanguageElement parent, string name, bool isEmptyTag, bool hasCloseTag)
		{
			HtmlElement element = new HtmlElement();
			element.Name = name;
			element.IsEmptyTag = isEmptyTag;
			element.HasCloseTag = hasCloseTag;
			return (HtmlElement)AddNode(parent, element);
		}
		/// <summary>
		/// A CSS function call ("rgb(...)") with no parameters yet.
		/// </summary>
		public CssFunctionReference BuildCssFunctionReference(string name, ExpressionDelimiter delimiter, PrecedingSign sign)
		{
			CssFunctionReference result = new CssFunctionReference();
			result.Name = name;
			result.Delimiter = delimiter;
			result.Sign = sign;
			return result;
		}
		public Comment AddHtmlComment(string text)
		{
			return (Comment)AddNode(null, BuildComment(text, CommentType.HTML));
		}

		/// <summary>
		/// The markup of the top-level elements, one after another.
		/// </summary>
		public new string GenerateCode()
		{
			StringBuilder result = new StringBuilder();
			foreach (LanguageElement element in TopLevelElements)
				Write(result, element);
			return result.ToString();
		}

		static void WriteAttributes(StringBuilder result, HtmlElement element)
		{
			foreach (HtmlAttribute attribute in element.Attributes)
				result.Append(' ').Append(attribute.Name).Append("=\"").Append(attribute.Value).Append('"');
		}
		static void WriteChildren(StringBuilder result, LanguageElement element)
		{
			for (int i = 0; i < element.NodeCount; i++)
				Write(result, element.Nodes[i] as LanguageElement);
		}
		static void Write(StringBuilder result, LanguageElement element)
		{
			if (element == null)
				return;
			if (element is AspDirective)
			{
				result.Append("<%@ ").Append(element.Name);
				WriteAttributes(result, (HtmlElement)element);
				result.Append(" %>").Append(Environment.NewLine);
			}
			else if (element is HtmlElement)
			{
				HtmlElement tag = (HtmlElement)element;
				result.Append('<').Append(tag.Name);
				WriteAttributes(result, tag);
				// A tag with no children and no close tag closes in itself.
				if (tag.IsEmptyTag || (tag.NodeCount == 0 && !tag.HasCloseTag))
				{
					result.Append(" />");
					return;
				}
				result.Append('>');
				WriteChildren(result, tag);
				result.Append("</").Append(tag.Name).Append('>');
			}
			else if (element is XmlText)
				result.Append(((XmlText)element).Text);
			else if (element is AspCodeEmbedding)
				result.Append("<%").Append(((AspCodeEmbedding)element).Code).Append("%>");
			else if (element is Comment)
				result.Append("<!--").Append(element.Name).Append("-->");
			else if (element is SnippetCodeElement)
				result.Append(((SnippetCodeElement)element).Code);
			else
				WriteChildren(result, element);
		}
	}
}
