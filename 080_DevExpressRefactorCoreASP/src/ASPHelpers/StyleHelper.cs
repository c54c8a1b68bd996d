/*
 * Converts between ASP-style element attributes such as BackColor and Font-Bold and CSS property
 * declarations, and searches parsed CSS trees for style rules and selectors. StylePropertyHelper
 * holds two static tables: one maps attribute names to CSS property names, the other maps flag
 * attributes to the CSS keyword they set. Attributes become CSS through
 * GetHtmlElementStyleAttributes and then ExtractPropertyName and ExtractPropertyValue; CSS becomes
 * attributes through StyleHelper.GetCssPropertiesAsStringDictionary and then ExtractAttributeName
 * and ExtractAttributeValue. CssSelectorsSearchParameter is the filter that StyleHelper's
 * recursive searches apply to each CssSelector node, and it reads a selector's declarations back
 * through StyleHelper.
 */
using System;
using System.Collections.Generic;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.Refactor.Core.ASP.ASPHelpers;

namespace DevExpress.Refactor.Core.ASP.ASPHelpers {
    public class StylePropertyHelper {
        /// <summary>
        /// Maps an attribute name to its CSS property name, e.g. BackColor to background-color; its
        /// keys are also the only attribute names GetHtmlElementStyleAttributes looks for.
        /// </summary>
        static Dictionary<String, String> nameDictionary;
        /// <summary>
        /// Maps a flag attribute to the CSS keyword it stands for when set; it is looked up by key
        /// when attributes become CSS and searched by value when CSS becomes attributes.
        /// </summary>
        static Dictionary<String, String> valueDictionary;

        /// <summary>
        /// Runs once before the type is first used, so both tables are filled before any static
        /// method reads them; Add throws on a repeated key, so each name may appear only once per
        /// table.
        /// </summary>
        static StylePropertyHelper() {
            nameDictionary = new Dictionary<string, string>();
            valueDictionary = new Dictionary<string, string>();

            InitializeDictionaries();
        }
        static void InitializeDictionaries() {
            nameDictionary.Add("BackColor", "background-color");
            nameDictionary.Add("BorderColor", "border-color");
            nameDictionary.Add("BorderStyle", "border-style");
            nameDictionary.Add("BorderWidth", "border-width");
            nameDictionary.Add("Font-Bold", "font-weight");
            nameDictionary.Add("Font-Italic", "font-style");
            nameDictionary.Add("Font-Names", "font-family");
            nameDictionary.Add("Font-Size", "font-size");
            nameDictionary.Add("Forecolor", "color");
            nameDictionary.Add("Height", "height");
            nameDictionary.Add("Width", "width");

            valueDictionary.Add("Font-Overline", "overline");
            valueDictionary.Add("Font-Strikeout", "line-through");
            valueDictionary.Add("Font-Underline", "underline");
            valueDictionary.Add("Font-Bold", "bold");
            valueDictionary.Add("Font-Italic", "italic");
        }
        /// <summary>
        /// Returns one attribute for each nameDictionary key the element carries, in the
        /// dictionary's enumeration order; it returns null only for a null element and an empty
        /// list when none are present. Font-Underline, Font-Overline and Font-Strikeout are keys of
        /// valueDictionary only, so they are not collected here.
        /// </summary>
        public static List<HtmlAttribute> GetHtmlElementStyleAttributes(HtmlElement element) {
            if (element == null)
                return null;
            List<HtmlAttribute> resultCollection = new List<HtmlAttribute>();
            foreach (KeyValuePair<String, String> item in nameDictionary){
                HtmlAttribute attr = AttributeHelper.GetAttributeWithSpecificName(element, item.Key);
                if (attr != null)
                    resultCollection.Add(attr);
            }
            return resultCollection;
        }
        /// <summary>
        /// Tries the value before the name: text-decoration: underline gives Font-Underline and
        /// font-weight: bold gives Font-Bold through valueDictionary, while width: 100px falls
        /// through to the name table and gives Width. Both comparisons ignore case. No match, or an
        /// empty name, gives an empty string, so the caller drops the declaration; a multi-word
        /// value such as underline overline matches no keyword.
        /// </summary>
        static String ExtractAttributeName(String name, String propertyValue) {
            if (String.IsNullOrEmpty(name))
                return String.Empty;

            foreach (KeyValuePair<String, String> item in valueDictionary) {
                if (String.Compare(item.Value, propertyValue, true) == 0)
                    return item.Key;
            }
            foreach (KeyValuePair<String, String> item in nameDictionary) {
                if (String.Compare(item.Value, name, true) == 0)
                    return item.Key;
            }

            return String.Empty;
        }
        /// <summary>
        /// Exact, case-sensitive key lookup; an unknown name leaves propertyName null, which the
        /// caller treats the same as empty.
        /// </summary>
        static String ExtractPropertyName(String name) {
            if (String.IsNullOrEmpty(name))
                return String.Empty;

            String propertyName;
            nameDictionary.TryGetValue(name, out propertyName);
            return propertyName;
        }
        /// <summary>
        /// A value that is one of the CSS keywords in valueDictionary becomes True, so font-weight:
        /// bold ends up as Font-Bold="True"; any other value is kept as written. This check is
        /// case-sensitive, unlike the comparisons in ExtractAttributeName.
        /// </summary>
        static String ExtractAttributeValue(String value) {
            if (String.IsNullOrEmpty(value))
                return String.Empty;

            if (valueDictionary.ContainsValue(value) == true)
                return "True";

            return value;
        }
        /// <summary>
        /// For attributes listed in valueDictionary, the CSS keyword replaces the attribute value
        /// whatever that value is, so Font-Italic with any non-empty value yields italic; other
        /// attributes keep their value. An empty value returns null, so the pair is skipped.
        /// </summary>
        static String ExtractPropertyValue(String value, String attributeName) {
            if (String.IsNullOrEmpty(value))
                return null;

            String convertedValue;
            if (valueDictionary.TryGetValue(attributeName, out convertedValue)) {
                return convertedValue;
            }
            return value;
            
        }
        /// <summary>
        /// Builds new HtmlAttribute objects that belong to no element; declarations whose name or
        /// value can't be mapped are dropped, so the result can be shorter than the input or empty.
        /// Null input returns null.
        /// </summary>
        public static List<HtmlAttribute> ExtractStyleAttributesFromStyleProperties(CssPropertyDeclarationCollection properties) {
            if (properties == null)
                return null;
            Dictionary<String, String> dictionary = StyleHelper.GetCssPropertiesAsStringDictionary(properties);

            List<HtmlAttribute> resultAttributeCollection = new List<HtmlAttribute>();
            foreach (KeyValuePair<String, String> keyValuePair in dictionary) {
                String name = ExtractAttributeName(keyValuePair.Key, keyValuePair.Value);
                String value = ExtractAttributeValue(keyValuePair.Value);
                if (!String.IsNullOrEmpty(name) && !String.IsNullOrEmpty(value)) {
                    HtmlAttribute attribute = new HtmlAttribute();
                    attribute.Name = name;
                    attribute.Value = value;
                    resultAttributeCollection.Add(attribute);
                }
            }

            return resultAttributeCollection;
        }
        /// <summary>
        /// Returns a map from CSS property name to value. It returns null both for a null element
        /// and for an element with none of these attributes, but an empty dictionary when
        /// attributes were found and none produced both a name and a value.
        /// </summary>
        public static Dictionary<String, String> ExtractStylePropertiesFromStyleAttributes(HtmlElement element) {
            if (element == null)
                return null;
            List<HtmlAttribute> list = GetHtmlElementStyleAttributes(element);
            if (list == null || list.Count <= 0)
                return null;

            Dictionary<String, String> dictionary = new Dictionary<String, String>();
            foreach (HtmlAttribute attribute in list) {
                String name = ExtractPropertyName(attribute.Name);
                String value = ExtractPropertyValue(attribute.Value, attribute.Name);
                if (!String.IsNullOrEmpty(name) && !String.IsNullOrEmpty(value))
                    dictionary.Add(name, value);
            }

            return dictionary;
        }
    }
    /// <summary>
    /// Criteria for matching a CssSelector: Match applies each criterion that is set, and a
    /// selector passes only if all of them hold.
    /// </summary>
    public class CssSelectorsSearchParameter {
        CssSelectorType _SearchType;
        String _SearchName;
        String _SearchAncestorName;
        String _SearchChildSelectorName;
        Dictionary<String, String> _SearchExistProperties;
        Boolean _SkipTypeValidation;

        /// <summary>
        /// With this overload, Match also requires the selector's SelectorType to equal type.
        /// </summary>
        public CssSelectorsSearchParameter(CssSelectorType type, String name, String ancestorName, String childSelectorName, Dictionary<String, String> existProperties) {
            _SearchType = type;
            _SearchName = name;
            _SearchAncestorName = ancestorName;
            _SearchChildSelectorName = childSelectorName;
            _SearchExistProperties = existProperties;
            _SkipTypeValidation = false;
        }
        /// <summary>
        /// With this overload the selector type is never checked; SearchType is set to None.
        /// </summary>
        public CssSelectorsSearchParameter(String name, String ancestorName, String childSelectorName, Dictionary<String, String> existProperties) {
            _SearchType = CssSelectorType.None;
            _SearchName = name;
            _SearchAncestorName = ancestorName;
            _SearchChildSelectorName = childSelectorName;
            _SearchExistProperties = existProperties;
            _SkipTypeValidation = true;
        }

        /// <summary>
        /// Each Match helper takes hit by ref and returns at once when an earlier check has already
        /// cleared it, so the first failing criterion decides the result.
        /// </summary>
        void MatchType(CssSelector element, ref Boolean hit) {
            if (!hit)
                return;
            if (element.SelectorType != _SearchType)
                hit = false;
        }
        /// <summary>
        /// An empty search name matches any selector; otherwise the comparison is exact and
        /// case-sensitive.
        /// </summary>
        void MatchName(CssSelector selector, ref Boolean hit) {
            if (String.IsNullOrEmpty(_SearchName) || !hit)
                return;
            if (_SearchName != selector.Name)
                hit = false;
        }
        /// <summary>
        /// Only the direct Ancestor is compared, not ancestors further up; a selector with no
        /// ancestor fails whenever an ancestor name is required.
        /// </summary>
        void MatchAncestorName(CssSelector selector, ref Boolean hit) {
            if (String.IsNullOrEmpty(_SearchAncestorName) || !hit)
                return;
            CssSelector ancestorSelector = selector.Ancestor;
            if (ancestorSelector ==null || ancestorSelector.Name != _SearchAncestorName)
                hit = false;
        }
        void MatchChildSelectorName(CssSelector selector, ref Boolean hit) {
            if (String.IsNullOrEmpty(_SearchChildSelectorName) || !hit)
                return;
            CssSelector childSelector = selector.ChildSelector;
            if (childSelector == null || childSelector.Name != _SearchChildSelectorName)
                hit = false;
        }
        /// <summary>
        /// Every non-empty key must exist among the selector's declarations; if a value is also
        /// given, the declaration text must equal it ignoring case, so {color: Red} matches color:
        /// red. A pair with an empty key and a value passes when any declaration has exactly that
        /// value. A selector whose rule has no declarations fails as soon as any properties are
        /// required.
        /// </summary>
        void MatchExistProperties(CssSelector selector, ref Boolean hit) {
            if (_SearchExistProperties == null || _SearchExistProperties.Count <= 0 || !hit)
                return;
            // Values here are term names joined by single spaces, so a search value for a
            // multi-term declaration must be written the same way, e.g. 1px solid.
            Dictionary<String, String> cleanedList = StyleHelper.GetCssPropertiesForSelectorAsStringDictionary(selector);
            if (cleanedList == null || cleanedList.Count <= 0) {
                hit = false;
                return;
            }

            foreach (KeyValuePair<String, String> keyValuePair in _SearchExistProperties) {
                if (!String.IsNullOrEmpty(keyValuePair.Key)) {
                    if (!cleanedList.ContainsKey(keyValuePair.Key)) {
                        hit = false;
                        break;
                    }
                    if (!String.IsNullOrEmpty(keyValuePair.Value)) {
                        String value;
                        if (!cleanedList.TryGetValue(keyValuePair.Key, out value) || String.Compare(value, keyValuePair.Value, true) != 0) {
                            hit = false;
                            break;
                        }
                    }
                }
                else {
                    if (!String.IsNullOrEmpty(keyValuePair.Value) && !cleanedList.ContainsValue(keyValuePair.Value)) {
                        hit = false;
                    }
                }
            }
        }
        /// <summary>
        /// A null selector counts as a match; the StyleHelper searches only pass non-null
        /// selectors.
        /// </summary>
        public Boolean Match(CssSelector selector) {
            Boolean result = true;
            if (selector == null)
                return result;
            if (!_SkipTypeValidation)
                MatchType(selector, ref result);
            MatchName(selector, ref result);
            MatchAncestorName(selector, ref result);
            MatchChildSelectorName(selector, ref result);
            MatchExistProperties(selector, ref result);

            return result;
        }
        public String SearchAncestorName {
            get { return _SearchAncestorName; }
            set { _SearchAncestorName = value; }
        }
        public String SearchChildSelectorName {
            get { return _SearchChildSelectorName; }
            set { _SearchChildSelectorName = value; }
        }
        public Dictionary<String, String> SearchExistProperties {
            get { return _SearchExistProperties; }
            set { _SearchExistProperties = value; }
        }
        public String SearchName {
            get { return _SearchName; }
            set { _SearchName = value; }
        }
        public CssSelectorType SearchType {
            get { return _SearchType; }
            set { _SearchType = value; }
        }
    }
    /// <summary>
    /// Depth-first walks over parser node lists, plus accessors that reach a selector's rule and
    /// its declarations.
    /// </summary>
    public class StyleHelper {
        /// <summary>
        /// Appends each CssStyleRule found in scope to collection in document order; it does not
        /// descend into a rule once the rule is found, so nodes below a rule are not searched.
        /// </summary>
        public static void SearchStyleRules(List<CssStyleRule> collection, NodeList scope) {
            if (collection == null)
                return;
            if (scope == null)
                return;
            for (int i = 0; i < scope.Count; i++) {
                LanguageElement element = scope[i] as LanguageElement;
                if (element != null) {
                    CssStyleRule rule = element as CssStyleRule;
                    if (rule != null)
                        collection.Add(rule);
                    else if (element.Nodes.Count > 0)
                        SearchStyleRules(collection, element.Nodes);
                }
            }
        }
        /// <summary>
        /// Unlike SearchStyleRules, children are visited even when the node itself matched, so a
        /// matching selector nested under another one is also added.
        /// </summary>
        public static void SearchSelectors(List<CssSelector> collection, NodeList scope, CssSelectorsSearchParameter param) {
            if (collection == null)
                return;
            if (scope == null)
                return;
            if (param == null)
                return;
            for (int i = 0; i < scope.Count; i++) {
                LanguageElement element = scope[i] as LanguageElement;
                if (element != null) {
                    if (element is CssSelector && param.Match((CssSelector)element))
                        collection.Add((CssSelector)element);
                    if (element.Nodes.Count > 0)
                        SearchSelectors(collection, element.Nodes, param);
                }
            }
        }
        /// <summary>
        /// Pre-order search: a node is tested before its children, and the first match ends the
        /// whole walk.
        /// </summary>
        public static CssSelector SearchFirstSelectorSpecified(NodeList scope, CssSelectorsSearchParameter param) {
            if (scope == null)
                return null;
            if (param == null)
                return null;
            for (int i = 0; i < scope.Count; i++) {
                LanguageElement element = scope[i] as LanguageElement;
                if (element != null) {
                    if (element is CssSelector && param.Match((CssSelector)element))
                        return (CssSelector)element;
                    if (element.Nodes.Count > 0) {
                        CssSelector result = SearchFirstSelectorSpecified(element.Nodes, param);
                        if (result != null)
                            return result;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Unlike the other members this is an instance method; it returns an empty list rather
        /// than null when the scope holds no rules.
        /// </summary>
        public List<CssStyleRule> GetListOfStyleRulesInScope(NodeList scope) {
            if (scope == null)
                return null;
            List<CssStyleRule> collection = new List<CssStyleRule>();
            SearchStyleRules(collection, scope);
            return collection;
        }
        /// <summary>
        /// Works only when the selector is a direct child of its rule; any other parent gives null.
        /// </summary>
        public static CssStyleRule GetStyleRuleForSelector(CssSelector selector) { 
            if (selector == null)
                return null;

            return selector.Parent as CssStyleRule;
        }
        public static CssPropertyDeclarationCollection GetCssPropertiesForSelector(CssSelector selector) {
            if (selector == null)
                return null;
            CssStyleRule rule = GetStyleRuleForSelector(selector);
            if (rule == null)
                return null;
            return rule.Properties;
        }
        /// <summary>
        /// Each term name is followed by a space and the result is trimmed, for example terms "1px"
        /// and "solid" give "1px solid". Declarations with no term list are skipped. A repeated
        /// property name keeps the last value.
        /// </summary>
        public static Dictionary<String, String> GetCssPropertiesAsStringDictionary(CssPropertyDeclarationCollection properties) {
            if (properties == null)
                return null;

            Dictionary<String, String> dictionary = new Dictionary<String,String>();
            foreach (CssPropertyDeclaration declaration in properties) {
                String value = String.Empty;
                CssTermCollection termList = declaration.Values;
                if (termList != null) {
                    for (int i = 0; i < termList.Count; i++) {
                        CssTerm term = termList[i];
                        if (term != null)
                            value += term.Name + " ";
                    }
                    dictionary[declaration.Name] = value.Trim();
                }
            }
            return dictionary;
        }
        /// <summary>
        /// Returns null rather than an empty dictionary when the selector has no rule or the rule
        /// has no declarations.
        /// </summary>
        public static Dictionary<String, String> GetCssPropertiesForSelectorAsStringDictionary(CssSelector selector) {
            if (selector == null)
                return null;
            CssPropertyDeclarationCollection collection = GetCssPropertiesForSelector(selector);
            if (collection == null || collection.Count <= 0)
                return null;

            return GetCssPropertiesAsStringDictionary(collection);
        }
    }
}
