/*
 * Maps XAML namespace URIs to the CLR namespaces they bring into scope, and lists the CLR
 * namespaces a XAML file declares before a given position. A static table is built once in the
 * type initializer and shared by every lookup. GetNameSpaces and XmlnsContains read that table
 * directly. GetNameSpacesBeforePoint walks the file's attributes, combining table hits for mapped
 * URI values with namespaces parsed out of clr-namespace declarations.
 */
using DevExpress.SolriNex.StructuralParser;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using DevExpress.SolriNex.Core;

namespace Refactor_ExtractionsXAML {
    internal static class NamespaceHelper {
        /// <summary>
        /// Runs once before the first member access, so the shared table exists before any public
        /// method reads it.
        /// </summary>
        static NamespaceHelper() {
            _MappedNamespaces = GetMappedNamespaces();
        }

        /// <summary>
        /// Keys are exact URI strings under default string equality, so a URI that differs in case
        /// or has a trailing slash finds nothing. The two presentation URIs map to equal lists, but
        /// each list is a separate instance.
        /// </summary>
        private static Hashtable GetMappedNamespaces() {
            Hashtable mappedNamespaces = new Hashtable();
            mappedNamespaces.Add("http://schemas.microsoft.com/netfx/2007/xaml/presentation", GetNetfxNamespaces());
            mappedNamespaces.Add("http://schemas.microsoft.com/winfx/2006/xaml/presentation", GetNetfxNamespaces());
            mappedNamespaces.Add("http://schemas.microsoft.com/winfx/2006/xaml", GetWinfxNamespaces());
            mappedNamespaces.Add("http://schemas.microsoft.com/winfx/2006/xaml/composite-font", GetFontNamespaces());
            mappedNamespaces.Add("http://schemas.microsoft.com/xps/2005/06", GetXpsNamespaces());
            mappedNamespaces.Add("http://schemas.microsoft.com/xps/2005/06/documentstructure", GetXpsDocNamespaces());
            return mappedNamespaces;
        }

        /// <summary>
        /// The XPS list below is this list without System.Windows.Controls and System.Windows.Ink.
        /// </summary>
        private static StringCollection GetNetfxNamespaces() {
            StringCollection netNamespaces = new StringCollection();
            netNamespaces.Add("System.Windows");
            netNamespaces.Add("System.Windows.Automation");
            netNamespaces.Add("System.Windows.Controls");
            netNamespaces.Add("System.Windows.Controls.Primitives");
            netNamespaces.Add("System.Windows.Data");
            netNamespaces.Add("System.Windows.Documents");
            netNamespaces.Add("System.Windows.Ink");
            netNamespaces.Add("System.Windows.Input");
            netNamespaces.Add("System.Windows.Media");
            netNamespaces.Add("System.Windows.Media.Animation");
            netNamespaces.Add("System.Windows.Media.Effects");
            netNamespaces.Add("System.Windows.Media.Imaging");
            netNamespaces.Add("System.Windows.Media.Media3D");
            netNamespaces.Add("System.Windows.Media.TextFormatting");
            netNamespaces.Add("System.Windows.Navigation");
            netNamespaces.Add("System.Windows.Shapes");
            return netNamespaces;
        }

        private static StringCollection GetWinfxNamespaces() {
            StringCollection winNamespaces = new StringCollection();
            winNamespaces.Add("System.Windows.Markup");
            return winNamespaces;
        }

        private static StringCollection GetFontNamespaces() {
            StringCollection fontNamespaces = new StringCollection();
            fontNamespaces.Add("System.Windows.Media");
            return fontNamespaces;
        }

        private static StringCollection GetXpsNamespaces() {
            StringCollection xpsNamespaces = new StringCollection();
            xpsNamespaces.Add("System.Windows");
            xpsNamespaces.Add("System.Windows.Automation");
            xpsNamespaces.Add("System.Windows.Controls.Primitives");
            xpsNamespaces.Add("System.Windows.Data");
            xpsNamespaces.Add("System.Windows.Documents");
            xpsNamespaces.Add("System.Windows.Input");
            xpsNamespaces.Add("System.Windows.Media");
            xpsNamespaces.Add("System.Windows.Media.Animation");
            xpsNamespaces.Add("System.Windows.Media.Effects");
            xpsNamespaces.Add("System.Windows.Media.Imaging");
            xpsNamespaces.Add("System.Windows.Media.Media3D");
            xpsNamespaces.Add("System.Windows.Media.TextFormatting");
            xpsNamespaces.Add("System.Windows.Navigation");
            xpsNamespaces.Add("System.Windows.Shapes");
            return xpsNamespaces;
        }

        private static StringCollection GetXpsDocNamespaces() {
            StringCollection docNamespaces = new StringCollection();
            docNamespaces.Add("System.Windows.Documents.DocumentStructures");
            return docNamespaces;
        }

        /// <summary>
        /// Matches the marker anywhere in the value, not only at its start.
        /// </summary>
        private static bool IsContainsClrNamespace(HtmlAttribute attr) {
            return attr.Value.IndexOf("clr-namespace:") != -1;
        }

        /// <summary>
        /// Lowercasing lets "HTTP:" match, but an "https:" value does not, because its colon
        /// follows the "s".
        /// </summary>
        private static bool IsContainsHttp(HtmlAttribute attr) {
            return attr.Value.ToLower().Contains("http:");
        }

        /// <summary>
        /// Cuts from just after the first colon up to the first semicolon, or to the end if there
        /// is no semicolon. For example, "clr-namespace:App.Views;assembly=App" has its colon at 13
        /// and its semicolon at 25, so Substring(14, 11) gives "App.Views". With no colon, IndexOf
        /// returns -1, the start becomes 0, and the whole string is returned.
        /// </summary>
        private static string GetNamespaceFromLink(string LinkValue) {
            if (LinkValue.IndexOf(";") == -1)
                return LinkValue.Substring(LinkValue.IndexOf(":") + 1);
            return LinkValue.Substring(LinkValue.IndexOf(":") + 1, LinkValue.IndexOf(";") - LinkValue.IndexOf(":") - 1);
        }

        /// <summary>
        /// Substring(0, 6) throws for names shorter than six characters, so callers must check the
        /// length first. GetNameSpacesBeforePoint requires Length &gt; 6, which also skips a bare
        /// "xmlns:".
        /// </summary>
        private static bool IsContainsXmlns(HtmlAttribute attr) {
            return attr.Name.Substring(0, 6).ToLower() == "xmlns:";
        }

        /// <summary>
        /// This is a lazy iterator, so the null and empty checks run only on the first MoveNext.
        /// The loop stops at the first attribute that starts on a later line than the point.
        /// Attributes on the point's own line are included even if they begin after its column. The
        /// early exit treats attributes as arriving in ascending line order.
        /// </summary>
        public static IEnumerable<string> GetNameSpacesBeforePoint(ISourceFile ifile, SourcePoint point) {
            if (ifile == null || point.IsEmpty)
                yield break;
            SourceFile file = ifile.ToLanguageElement() as SourceFile;
            foreach (LanguageElement element in new ElementEnumerable(file, LanguageElementType.HtmlAttribute, true)) {
                HtmlAttribute htmlAttr = (HtmlAttribute)element;
                SourcePoint attributeStartPoint = htmlAttr.Range.Start;
                if (attributeStartPoint.Line > point.Line)
                    yield break;
                // The test looks at the value, not the name. A prefixed declaration such as
                // xmlns:x with a mapped URI is therefore looked up here too, and URIs missing from
                // the table add nothing.
                if (((htmlAttr.Name.ToLower() == "xmlns") || IsContainsHttp(htmlAttr))) {
                    // Hashtable returns null for an absent key, so the as-cast plus the null check
                    // covers unknown URIs.
                    StringCollection attributeCollection = _MappedNamespaces[htmlAttr.Value] as StringCollection;
                    if (attributeCollection != null) {
                        foreach (string attr in attributeCollection)
                            yield return attr;
                    }
                }
                // A prefixed clr-namespace declaration yields its parsed namespace; for example,
                // xmlns:local="clr-namespace:App.Views;assembly=App" gives App.Views. Duplicates
                // are not removed: declaring both presentation URIs yields the WPF list twice.
                if ((htmlAttr.Name.Length > 6) && (IsContainsXmlns(htmlAttr)) && (IsContainsClrNamespace(htmlAttr)))
                    yield return GetNamespaceFromLink(htmlAttr.Value);
            } 
        }
        /// <summary>
        /// Returns null for an unmapped URI. Otherwise it returns the table's own collection, so
        /// changes to it show up in later lookups.
        /// </summary>
        public static StringCollection GetNameSpaces(string xmlNameSpace) {
            return _MappedNamespaces[xmlNameSpace] as StringCollection;
        }

        /// <summary>
        /// Uses an exact, case-sensitive comparison. For example, "System.Windows.Controls" is
        /// found under either presentation URI but not under the XPS URI.
        /// </summary>
        public static bool XmlnsContains(string xmlns, string nameSpace) {
            if ((String.IsNullOrEmpty(xmlns)) || (String.IsNullOrEmpty(nameSpace)))
                return false;
            StringCollection nameSpaces = GetNameSpaces(xmlns);
            if (nameSpaces == null)
                return false;
            foreach (string xmlNameSpace in nameSpaces) {
                if (xmlNameSpace == nameSpace)
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Filled once by the static constructor and only read afterwards.
        /// </summary>
        static Hashtable _MappedNamespaces;
    }
} // Refactor_ExtractionsXAML
