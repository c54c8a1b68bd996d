/*
 * Turns ASP.NET-style server-control style attributes into one inline CSS declaration string. The
 * constructor fills a list of recognized attribute names, and Contains checks against that list.
 * GetStyleCode first emits a single text-decoration declaration built from the three decoration
 * flags. It then adds one declaration per attribute, in collection order, through a name switch;
 * each declaration ends in "; " and the last trailing space is trimmed.
 */
using System;
using System.Collections;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Common;

namespace DevExpress.Refactor.Core.ASP
{
    using SolriNex = DevExpress.SolriNex.Core.SolriNex;
    public class StyleProperties {
        /// <summary>
        /// Recognized attribute names. Contains matches them case-sensitively for every key except
        /// the five boolean font flags.
        /// </summary>
        private ArrayList styleProps = new ArrayList();

        public StyleProperties() {
            InitializeStyleProps();
        }

        private void InitializeStyleProps() {
            styleProps.Clear();
            styleProps.Add("BackColor");
            styleProps.Add("BorderColor");
            styleProps.Add("BorderStyle");
            styleProps.Add("BorderWidth");
            styleProps.Add("Font-Bold");
            styleProps.Add("Font-Italic");
            // Font-Name is recognized only when the host version is at most VS2003, while
            // Font-Names is recognized in every case.
            if (SolriNex.VSSettings.VersionAtMost(VisualStudioVersion.VS2003))
                styleProps.Add("Font-Name");
            styleProps.Add("Font-Names");
            styleProps.Add("Font-Overline");
            styleProps.Add("Font-Size");
            styleProps.Add("Font-Strikeout");
            styleProps.Add("Font-Underline");
            styleProps.Add("ForeColor");
            styleProps.Add("Height");
            styleProps.Add("Width");
        }

        /// <summary>
        /// Returns one CSS declaration ending in "; ", or an empty string. The three decoration
        /// flags fall to the default branch because GetFontOverlineMapping handles them together.
        /// Bold and italic are emitted only when the value equals True, ignoring case.
        /// </summary>
        private string GetSimplePropertyMapping(string propName, string propValue) {
            switch (propName) {
                case "BackColor": return String.Format("background-color:{0}; ", propValue);
                case "BorderColor": return String.Format("border-color:{0}; ", propValue);
                case "BorderStyle": return String.Format("border-style:{0}; ", propValue);
                case "BorderWidth": return String.Format("border-width:{0}; ", GetPropertyWithSizeUnit(propValue));
                case "Font-Bold": return String.Compare(propValue, "True", true) == 0 ? "font-weight:bold; " : "";
                case "Font-Italic": return String.Compare(propValue, "True", true) == 0 ? "font-style:italic; " : "";
                // Font-Names is always added to styleProps, so this branch returns an empty
                // string.
                case "Font-Name": return styleProps.Contains("Font-Names") ? "" : String.Format("font-family:{0}; ", propValue);
                case "Font-Names": return String.Format("font-family:{0}; ", propValue);
                case "Font-Size": return String.Format("font-size:{0}; ", GetPropertyWithSizeUnit(propValue));
                case "ForeColor": return String.Format("color:{0}; ", propValue);
                case "Height": return String.Format("height:{0}; ", GetPropertyWithSizeUnit(propValue));
                case "Width": return String.Format("width:{0}; ", GetPropertyWithSizeUnit(propValue));
                default: return String.Empty;
            }
        }

        /// <summary>
        /// Appends px only to whole integers: 10 becomes 10px, while 10pt or 50% fail to parse and
        /// pass through unchanged.
        /// </summary>
        private string GetPropertyWithSizeUnit(string propValue) {
            try {
                Int32.Parse(propValue);
                return propValue + "px";
            } catch {
                return propValue;
            }
        }

        private string GetFontOverlineMapping(HtmlAttributeCollection styleAttributes) {
            string overline = styleAttributes["Font-Overline"] != null && string.Compare(styleAttributes["Font-Overline"].Value, "True", true) == 0 ? "overline" : "";
            string strikeout = styleAttributes["Font-Strikeout"] != null && string.Compare(styleAttributes["Font-Strikeout"].Value, "True", true) == 0 ? "line-through" : "";
            string underline = styleAttributes["Font-Underline"] != null && string.Compare(styleAttributes["Font-Underline"].Value, "True", true) == 0 ? "underline" : "";

            // With only underline set, the parts are empty, empty and underline, giving "
            // underline", which is trimmed to underline.
            string result = String.Format("{0} {1} {2}", overline, strikeout, underline).Trim();
            // Any set flag yields at least the eight characters of overline, so this rejects only
            // the case where no flag is set.
            if (result.Length <= 5) return "";
            return String.Format("text-decoration: {0}; ", result);
        }

        /// <summary>
        /// For the five boolean font keys, matched ignoring case, the answer is the parsed value,
        /// so Font-Bold=false counts as not contained. A value other than true or false makes
        /// Convert.ToBoolean throw FormatException.
        /// </summary>
        public bool Contains(string key, string value) {
            if (String.Compare("Font-Bold", key, true) == 0 || String.Compare("Font-Italic", key, true) == 0 || String.Compare("Font-Overline", key, true) == 0 || String.Compare("Font-Underline", key, true) == 0 || String.Compare("Font-Strikeout", key, true) == 0)
                return Convert.ToBoolean(value);
            return styleProps.Contains(key);
        }

        public string GetStyleCode(HtmlAttributeCollection styleAttributes) {
            string code = string.Empty;
            code += this.GetFontOverlineMapping(styleAttributes);
            for (int i = 0; i < styleAttributes.Count; i++) {
                HtmlAttribute attrib = styleAttributes[i];
                if (attrib != null)
                    code += this.GetSimplePropertyMapping(attrib.Name, attrib.Value);
            }
            // For BackColor=Red and Width=100, the result is background-color:Red; width:100px;
            // with the final space removed.
            return code.Trim();
        }
    }
}
