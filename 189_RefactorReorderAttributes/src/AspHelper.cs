/*
 * Walks up a parsed language-element tree to find the nearest element that matches a type filter,
 * and tests whether a language identifier is one of a fixed set of markup languages. Every public
 * lookup builds an ElementTypeFilter from one or several LanguageElementType values or System.Type
 * objects and hands it to one private loop. The Parent variants start that walk one level above
 * the given element, so the element itself is never a candidate.
 */
namespace Refactor_ReorderAttributes
{
    #region Using Directives

    using System;

    using DevExpress.SolriNex.StructuralParser;

    #endregion Using Directives

    public class AspHelper
    {
        /// <summary>
        /// Climbs Parent links starting at element itself until the filter accepts one, and returns
        /// that element. It returns null when the root is passed without a match or when element is
        /// null. Example: for text inside a tag whose grandparent matches, the loop takes two steps
        /// and returns the grandparent.
        /// </summary>
        static LanguageElement GetHtmlElementOrParent(LanguageElement element, ElementTypeFilter filter)
        {
            LanguageElement currentElement = element;
            while (currentElement != null && !filter.Apply(currentElement))
                currentElement = currentElement.Parent;
            return currentElement;
        }

        public static LanguageElement GetHtmlElementOrParent(LanguageElement element, LanguageElementType type)
        {
            ElementTypeFilter filter = new ElementTypeFilter(type);
            return GetHtmlElementOrParent(element, filter);
        }

        public static LanguageElement GetHtmlElementOrParent(LanguageElement element, LanguageElementType[] types)
        {
            ElementTypeFilter filter = new ElementTypeFilter(types);
            return GetHtmlElementOrParent(element, filter);
        }

        public static LanguageElement GetHtmlElementOrParent(LanguageElement element, Type type)
        {
            ElementTypeFilter filter = new ElementTypeFilter(type);
            return GetHtmlElementOrParent(element, filter);
        }

        public static LanguageElement GetHtmlElementOrParent(LanguageElement element, Type[] types)
        {
            ElementTypeFilter filter = new ElementTypeFilter(types);
            return GetHtmlElementOrParent(element, filter);
        }

        /// <summary>
        /// Skips element itself by starting the search at its Parent, so element must not be null
        /// because its Parent is read before any check.
        /// </summary>
        public static LanguageElement GetHtmlElementParent(LanguageElement element, LanguageElementType type)
        {
            return GetHtmlElementOrParent(element.Parent, type);
        }

        public static LanguageElement GetHtmlElementParent(LanguageElement element, LanguageElementType[] types)
        {
            return GetHtmlElementOrParent(element.Parent, types);
        }

        public static LanguageElement GetHtmlElementParent(LanguageElement element, Type type)
        {
            return GetHtmlElementOrParent(element.Parent, type);
        }

        public static LanguageElement GetHtmlElementParent(LanguageElement element, Type[] types)
        {
            return GetHtmlElementOrParent(element.Parent, types);
        }

        /// <summary>
        /// Makes an exact, case-sensitive comparison against four identifiers, so any other casing
        /// or a null identifier returns false.
        /// </summary>
        public static Boolean IsXmlFamilyLanguage(String languageID)
        {
            return languageID == "HTML" || languageID == "HTML/XML" || languageID == "XML" || languageID == "XAML";
        }
    }
}
