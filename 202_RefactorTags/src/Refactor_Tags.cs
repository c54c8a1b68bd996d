/*
 * Holds the helpers shared by the tag refactorings: finding the HTML element at a language
 * element, and regenerating an element's source with or without a close tag. TagType selects
 * start-tag or end-tag text in SurroundWithTagPlugIn.
 */
using System;
using DevExpress.SolriNex.Core;
using DevExpress.ZenmeRix;
using Constants = DevExpress.ZenmeRix.Constants;
using DevExpress.SolriNex.StructuralParser;

namespace Refactor_Tags {
    public sealed class TagHelper {
        private TagHelper() { }

        /// <summary>
        /// The tag the element is, or the tag it lies in; null outside a tag.
        /// </summary>
        public static HtmlElement GetHtmlElement(LanguageElement element) {
            if(element == null)
                return null;
            HtmlElement htmlElement = element as HtmlElement;
            if(htmlElement != null)
                return htmlElement;
            return element.GetParent(LanguageElementType.HtmlElement) as HtmlElement;
        }

        /// <summary>
        /// The flags are set on a clone, so the element passed in keeps its own flags. If the
        /// generated text is "&lt;p&gt;\r\n&lt;/p&gt;", it becomes "&lt;p&gt;" + Caret +
        /// "\r\n&lt;/p&gt;", and then the last line terminator is removed. Null input gives an
        /// empty string.
        /// </summary>
        public static string GetNewElementCode(HtmlElement element, bool hasCloseTag) {
            if(element == null)
                return string.Empty;
            HtmlElement NewElement = element.Clone() as HtmlElement;
            NewElement.HasCloseTag = hasCloseTag;
            NewElement.IsEmptyTag = !hasCloseTag;
            string NewElementCode = SolriNex.Language.GenerateElement(NewElement);
            NewElementCode = NewElementCode.Replace(">\r\n</", ">" + Constants.TextCommands.Caret + "\r\n</");
            return SolriNex.StrUtil.RemoveLastLineTerminator(NewElementCode);
        }
    }

    public enum TagType {
        Start,
        End
    }
}
