/*
 * Static helpers that classify parsed markup elements and walk the parse tree. The lookup
 * overloads turn a type or a set of types into an ElementTypeFilter and climb Parent links until
 * the filter matches. The classification methods decide whether a tag is a server control (it has
 * a runat attribute), an HTML control (a server control not typed as ServerControlElement), or an
 * Application or WebHandler directive. They also lower the case of attribute text for HTML
 * controls. No state is kept, so the calls can come in any order.
 */
using System;

using System.Collections.Generic;

using DevExpress.SolriNex.StructuralParser;



namespace Refactor_ToggleViewState {

  public class AspHelper {

    private const string STR_APPLICATION_DIRECTIVE_NAME = "Application";

    private const string STR_WEBHANDLER_DIRECTIVE_NAME = "WebHandler";

    private const string STR_RUNAT_ATTRIBUTE_NAME = "runat";



    /// <summary>
    /// Starts with the element itself and climbs Parent links, returning the first element the
    /// filter accepts. Returns null when element is null or no ancestor matches, so callers must
    /// check the result.
    /// </summary>
    private static LanguageElement GetHtmlElementOrParent(LanguageElement element, ElementTypeFilter filter) {

      LanguageElement result = element;

      while (result != null && !filter.Apply(result))

        result = result.Parent;

      return result;

    }



    private static bool IsAspDirective(LanguageElement element) {

      return element is AspDirective;

    }



    #region Public



    public static LanguageElement GetHtmlElementOrParent(LanguageElement element, LanguageElementType type) {

      ElementTypeFilter filter = new ElementTypeFilter(type);

      return AspHelper.GetHtmlElementOrParent(element, filter);

    }

    public static LanguageElement GetHtmlElementOrParent(LanguageElement element, LanguageElementType[] types) {

      ElementTypeFilter filter = new ElementTypeFilter(types);

      return AspHelper.GetHtmlElementOrParent(element, filter);

    }

    public static LanguageElement GetHtmlElementOrParent(LanguageElement element, Type type) {

      ElementTypeFilter filter = new ElementTypeFilter(type);

      return AspHelper.GetHtmlElementOrParent(element, filter);

    }

    public static LanguageElement GetHtmlElementOrParent(LanguageElement element, Type[] types) {

      ElementTypeFilter filter = new ElementTypeFilter(types);

      return AspHelper.GetHtmlElementOrParent(element, filter);

    }

    /// <summary>
    /// Begins at element.Parent, so the element itself is never returned even when it matches;
    /// element must not be null because its Parent is read directly.
    /// </summary>
    public static LanguageElement GetHtmlElementParent(LanguageElement element, LanguageElementType type) {

      return AspHelper.GetHtmlElementOrParent(element.Parent, type);

    }

    public static LanguageElement GetHtmlElementParent(LanguageElement element, LanguageElementType[] types) {

      return AspHelper.GetHtmlElementOrParent(element.Parent, types);

    }

    public static LanguageElement GetHtmlElementParent(LanguageElement element, Type type) {

      return AspHelper.GetHtmlElementOrParent(element.Parent, type);

    }

    public static LanguageElement GetHtmlElementParent(LanguageElement element, Type[] types) {

      return AspHelper.GetHtmlElementOrParent(element.Parent, types);

    }



    /// <summary>
    /// Exact, case-sensitive match on four language IDs; "html" in lower case returns false.
    /// </summary>
    public static bool IsXmlFamilyLanguage(string languageID) {

      return (languageID == "HTML")     ||

             (languageID == "HTML/XML") ||

             (languageID == "XML")      ||

             (languageID == "XAML");

    }



    /// <summary>
    /// Only the presence of a runat attribute is checked, not its value; an element with no
    /// attributes returns false before the indexer is used.
    /// </summary>
    public static bool IsServerControl(HtmlElement htmlElement) {

      if (htmlElement == null)

        return false;

      return htmlElement.HasAttributes && (htmlElement.Attributes[STR_RUNAT_ATTRIBUTE_NAME] != null);

    }

    public static bool IsServerControl(LanguageElement element) {

      HtmlElement htmlElement = (element as HtmlElement);

      return IsServerControl(htmlElement);

    }

    public static bool IsHtmlControl(HtmlElement htmlElement) {

      if (htmlElement == null)

        return false;

      // A server control that the parser did not type as ServerControlElement; null returns false.
      return !(htmlElement is ServerControlElement) && IsServerControl(htmlElement);

    }



    /// <summary>
    /// Looks only at the direct children in parent.Nodes, not deeper descendants, and keeps their
    /// order. The result is a List, which callers cast back to List&lt;HtmlElement&gt;; a null
    /// parent yields an empty list.
    /// </summary>
    public static IEnumerable<HtmlElement> GetNestedServerControls(HtmlElement parent) {

      List<HtmlElement> result = new List<HtmlElement>();

      if (parent == null)

        return result;

      foreach(LanguageElement el in parent.Nodes) {

        if (AspHelper.IsServerControl(el))

          result.Add(el as HtmlElement);

      }

      return result;

    }



    /// <summary>
    /// HTML controls get lower-case text: "EnableViewState" becomes "enableviewstate" and "False"
    /// becomes "false"; otherwise the input is returned unchanged.
    /// </summary>
    public static string CorrectCaseForServerControlIfNeeded(bool isHtmlControl, string targetString) {

      if (isHtmlControl)

        return targetString.ToLowerInvariant();

      return targetString;

    }

    public static string CorrectCaseForServerControlIfNeeded(HtmlElement element, string targetString) {

      return AspHelper.CorrectCaseForServerControlIfNeeded(AspHelper.IsHtmlControl(element), targetString);

    }

    public static bool IsHtmlControl(LanguageElement element) {

      HtmlElement htmlElement = (element as HtmlElement);

      return IsHtmlControl(htmlElement);

    }

    /// <summary>
    /// The name comparison ignores case, so "application" also matches, but the element must also
    /// be an AspDirective.
    /// </summary>
    public static bool IsApplicationDirective(LanguageElement element) {

      return AspHelper.IsAspDirective(element) && (String.Compare(element.Name, STR_APPLICATION_DIRECTIVE_NAME, true) == 0);

    }

    public static bool IsWebHandlerDirective(LanguageElement element) {

      return AspHelper.IsAspDirective(element) && (String.Compare(element.Name, STR_WEBHANDLER_DIRECTIVE_NAME, true) == 0);

    }



    #endregion Public

  }

}
