/*
 * Turns markup and style sheet elements back into text. GenerateElement picks a writer by the
 * element's runtime type. Tags and style sheets send each child node back through
 * CodeGen.GenerateElement, so nesting is handled by re-entering this dispatch. Attributes,
 * selectors, declarations and terms are written directly. All output goes through Code, and
 * IncreaseIndent and DecreaseIndent are always called in pairs around nested lines.
 */
using System;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// Writes the markup of a page (tags with their attributes, text, script and style blocks,
	/// ASP.NET directives and code embeddings) and the style sheets it holds. CodeGen hands the
	/// markup and style sheet elements to it when the language creates one (CreateHtmlXmlGen).
	/// A tag whose content is tags alone (no text) writes each on a line of its own, one level in.
	/// </summary>
	public class HtmlXmlCodeGenBase : LanguageElementCodeGenBase
	{
		public HtmlXmlCodeGenBase(CodeGen codeGen) : base(codeGen)
		{
		}
		/// <summary>
		/// Returns false for element kinds it does not write, leaving them to the caller. The tests
		/// run in order, so an element that passes two of them takes the earlier branch.
		/// </summary>
		public override bool GenerateElement(LanguageElement element)
		{
			if (element is AspDirective)
				GenerateDirective((AspDirective)element);
			else if (element is XmlElement)
				GenerateTag((XmlElement)element);
			else if (element is XmlAttribute)
				GenerateAttribute((XmlAttribute)element);
			else if (element is XmlText)
				Code.Write(((XmlText)element).Text);
			else if (element is AspCodeEmbedding)
				Code.Write("<%{0}%>", ((AspCodeEmbedding)element).Code);
			else if (element is CssStyleSheet)
				GenerateStyleSheet(element);
			else if (element is CssStyleRule)
				GenerateStyleRule((CssStyleRule)element);
			else if (element is CssSelector)
				GenerateSelector((CssSelector)element);
			else if (element is CssPropertyDeclaration)
				GenerateDeclaration((CssPropertyDeclaration)element);
			else if (element is CssTerm)
				GenerateTerm((CssTerm)element);
			else
				return false;
			return true;
		}

		#region Markup
		/// <summary>
		/// Only detail nodes that are XmlAttribute are written, each after one space, so two
		/// attributes give ' href="a" id="b"'.
		/// </summary>
		void GenerateAttributes(LanguageElement element)
		{
			for (int i = 0; i < element.DetailNodeCount; i++)
			{
				XmlAttribute attribute = element.DetailNodes[i] as XmlAttribute;
				if (attribute == null)
					continue;
				Code.Write(" ");
				GenerateAttribute(attribute);
			}
		}
		void GenerateAttribute(XmlAttribute attribute)
		{
			Code.Write(attribute.Name);
			HtmlAttribute htmlAttribute = attribute as HtmlAttribute;
			// A plain XmlAttribute always gets double quotes; only an HtmlAttribute can ask for
			// single quotes or none.
			QuoteType quote = htmlAttribute == null ? QuoteType.DoubleQuote : htmlAttribute.AttributeQuoteType;
			// An unquoted, empty attribute is written as its bare name, such as "disabled". A
			// quoted, empty attribute still gives name="".
			if (quote == QuoteType.None && attribute.Value.Length == 0)
				return;
			string mark = quote == QuoteType.None ? String.Empty : quote == QuoteType.SingleQuote ? "'" : "\"";
			Code.Write("={0}{1}{0}", mark, attribute.Value);
		}
		void GenerateDirective(AspDirective directive)
		{
			Code.Write("<%@ {0}", directive.Name);
			GenerateAttributes(directive);
			Code.Write(" %>");
		}
		/// <summary>
		/// Returns false for an element with no nodes, so an empty tag is never split over lines.
		/// </summary>
		static bool HoldsTagsAlone(LanguageElement element)
		{
			for (int i = 0; i < element.NodeCount; i++)
				if (element.Nodes[i] is XmlText)
					return false;
			return element.NodeCount > 0;
		}
		void GenerateTag(XmlElement element)
		{
			HtmlElement htmlElement = element as HtmlElement;
			Code.Write("<{0}", element.Name);
			GenerateAttributes(element);
			HtmlScriptDefinition script = element as HtmlScriptDefinition;
			HtmlStyleDefinition style = element as HtmlStyleDefinition;
			// Script text is used even when empty, but style text only when it is not empty.
			// Otherwise the value is null and the element's nodes are written instead.
			string rawText = script != null ? script.ScriptText : style != null && style.StyleText.Length > 0 ? style.StyleText : null;
			bool hasContent = element.NodeCount > 0 || (rawText != null && rawText.Length > 0);
			// An HtmlElement closes itself when it is marked empty, or when it is a server control
			// with no close tag and no content. Any other element closes itself whenever it has no
			// content.
			if (htmlElement != null ? htmlElement.IsEmptyTag || (element is ServerControlElement && !htmlElement.HasCloseTag && !hasContent) : !hasContent)
			{
				Code.Write(" />");
				return;
			}
			Code.Write(">");
			// An HTML tag with no close tag and no content ends here, as in "<br>".
			if (htmlElement != null && !htmlElement.HasCloseTag && !hasContent)
				return;
			if (rawText != null)
			{
				// A style block's rules stand on lines of their own, between its tags.
				if (style != null && !rawText.StartsWith("\n") && !rawText.StartsWith("\r"))
					Code.WriteLine();
				Code.Write(rawText);
			}
			else if (HoldsTagsAlone(element))
			{
				Code.WriteLine();
				Code.IncreaseIndent();
				foreach (LanguageElement node in element.Nodes)
				{
					CodeGen.GenerateElement(node);
					// A style block ends its own line after its closing tag, so skipping WriteLine
					// here avoids a blank line.
					if (!(node is HtmlStyleDefinition))
						Code.WriteLine();
				}
				Code.DecreaseIndent();
			}
			else
				foreach (LanguageElement node in element.Nodes)
					CodeGen.GenerateElement(node);
			Code.Write("</{0}>", element.Name);
			if (style != null)
				Code.WriteLine();
		}
		#endregion

		#region Style sheets
		void GenerateStyleSheet(LanguageElement sheet)
		{
			foreach (LanguageElement rule in sheet.Nodes)
				CodeGen.GenerateElement(rule);
		}
		void GenerateStyleRule(CssStyleRule rule)
		{
			GenerateElementCollection(rule.Selectors, ", ");
			Code.WriteLine(" {");
			Code.IncreaseIndent();
			foreach (CssPropertyDeclaration declaration in rule.Properties)
			{
				GenerateDeclaration(declaration);
				Code.WriteLine();
			}
			Code.DecreaseIndent();
			Code.WriteLine("}");
		}
		/// <summary>
		/// A selector after the selectors it descends from, with the parts of its compound after
		/// it ("div .note", "div.note").
		/// </summary>
		void GenerateSelector(CssSelector selector)
		{
			// Ancestors are written first through recursion, so the outermost selector comes
			// leftmost.
			if (selector.Ancestor != null)
			{
				GenerateSelector(selector.Ancestor);
				Code.Write(" ");
			}
			// Each part of the compound chain gets its prefix: a type part "div" followed by a
			// class part "note" gives "div.note".
			for (CssSelector part = selector; part != null; part = part.ChildSelector)
			{
				if (part.CssElementType == CssLanguageElementType.ClassSelector)
					Code.Write(".");
				else if (part.CssElementType == CssLanguageElementType.IdSelector)
					Code.Write("#");
				Code.Write(part.Name);
			}
		}
		void GenerateDeclaration(CssPropertyDeclaration declaration)
		{
			Code.Write("{0}:", declaration.Name);
			// Passing true puts a space after the colon, so property color with term red gives
			// "color: red;".
			GenerateTerms(declaration.Values, true);
			Code.Write(";");
		}
		void GenerateTerms(CssTermCollection terms, bool spaceFirst)
		{
			for (int i = 0; i < terms.Count; i++)
			{
				// A comma delimiter takes the place of the space, so Arial followed by a
				// comma-delimited serif gives "Arial, serif".
				if (terms[i].Delimiter == ExpressionDelimiter.Comma)
					Code.Write(", ");
				else if (i > 0 || spaceFirst)
					Code.Write(" ");
				GenerateTerm(terms[i]);
			}
		}
		void GenerateTerm(CssTerm term)
		{
			if (term.Sign == PrecedingSign.Plus)
				Code.Write("+");
			else if (term.Sign == PrecedingSign.Minus)
				Code.Write("-");
			CssNumberLiteral number = term as CssNumberLiteral;
			// A number literal without a name is written with the invariant culture, so 1.5 keeps
			// its point in every locale. Otherwise the term's name is written as it stands.
			Code.Write(number != null && String.IsNullOrEmpty(term.Name) ? Convert.ToString(number.Value, System.Globalization.CultureInfo.InvariantCulture) : term.Name);
			CssFunctionReference function = term as CssFunctionReference;
			if (function == null)
				return;
			// Parameters start with no leading space, so comma-delimited 1 and 2 after rgb give
			// "rgb(1, 2)".
			Code.Write("(");
			GenerateTerms(function.Parameters, false);
			Code.Write(")");
		}
		#endregion
	}
}
