/*
 * Maps an HTML tag name, and for input tags its type attribute, to a control type name such as
 * HtmlTable or HtmlInputText. Both the tag and the type are matched without regard to case, and
 * anything unlisted falls back to a generic name.
 */
using System;

namespace DevExpress.SolriNex.StructuralParser {
    class HtmlControlHelper {
        static string GetHtmlInputControlSimpleTypeName(string type) {
            string result = String.Empty;
            // An input with no type gives an empty string, while an unrecognised type falls
            // through to HtmlInputControl.
            if (String.IsNullOrEmpty(type))
                return result;
            type = type.ToLower();
            switch(type) {
                case "button":
                    return "HtmlInputButton";
                case "submit":
                    return "HtmlInputSubmit";
                case "reset":
                    return "HtmlInputReset";
                case "checkbox":
                    return "HtmlInputCheckBox";
                case "file":
                    return "HtmlInputFile";
                case "image":
                    return "HtmlInputImage";
                case "password":
                    return "HtmlInputPassword";
                case "radio":
                    return "HtmlInputRadioButton";
                case "text":
                    return "HtmlInputText";
            }
            return "HtmlInputControl";
        }
        /// <summary>
        /// The tag name is lowercased before matching. For example, ("INPUT", "Checkbox") takes the
        /// input branch, the type is lowercased to checkbox, and the result is HtmlInputCheckBox.
        /// Both td and th give HtmlTableCell, any unlisted tag gives HtmlGenericControl, and an
        /// empty tag name returns an empty string.
        /// </summary>
        public static string GetSimpleTypeName(string tagName, string type) {
            string result = String.Empty;
            if (String.IsNullOrEmpty(tagName))
                return result;
            tagName = tagName.ToLower();
            switch(tagName) {
                case "form":
                    return "HtmlForm";
                case "a":
                    return "HtmlAnchor";
                case "button":
                    return "HtmlButton";
                case "head":
                    return "HtmlHead";
                case "img":
                    return "HtmlImage";
                case "meta":
                    return "HtmlMeta";
                case "select":
                    return "HtmlSelect";
                case "table":
                    return "HtmlTable";
                case "td":
                case "th":
                    return "HtmlTableCell";
                case "tr":
                    return "HtmlTableRow";
                case "textarea":
                    return "HtmlTextArea";
                case "title":
                    return "HtmlTitle";
                case "input":
                    return GetHtmlInputControlSimpleTypeName(type);
            }
            return "HtmlGenericControl";
        }
        /// <summary>
        /// Compares the element's Name with input, ignoring case. A null element or an empty name
        /// gives false.
        /// </summary>
        public static bool IsInputControl(HtmlElement control) {
            if (control == null || String.IsNullOrEmpty(control.Name))
                return false;
            return control.Name.ToLower() == "input";
        }
    }
}
