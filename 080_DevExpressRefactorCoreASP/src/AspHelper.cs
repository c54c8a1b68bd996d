/*
 * Static helpers for ASP.NET refactorings that query a parsed markup tree and produce unique
 * names, source ranges and new files. Most tag lookups go through two private depth-first
 * searches: SearchTag finds a named tag, SearchFirstElement finds the first element of a type, and
 * public getters such as GetPageDirective or GetHeadElement wrap them. The unique-name helpers
 * share one pattern: a recursive fill method collects existing names that start with a base, then
 * a loop appends 1, 2 and so on until ExistsInArray, which ignores case, finds no clash.
 * Extraction helpers turn the active selection into top-level nodes, drop attributes and CSS
 * elements, and CanExtractAspNode rejects subtrees that hold directives or placeholders. File
 * helpers build code-behind source, choose file names and write files, pushing undo units onto the
 * shared SolriNex undo stack when asked.
 */
using System;
using System.IO;
using System.Text;
using System.Collections;

using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.Interop.OLE.Helpers;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;
using Parser = DevExpress.SolriNex.StructuralParser.SourceModelUtils;
using Project = EnvDTE.Project;

namespace DevExpress.Refactor.Core.ASP
{
    using SolriNex = DevExpress.SolriNex.Core.SolriNex;

    /// <summary>
    /// Holds no instance state, and IsMasterPageFile is its only non-static member. The constants
    /// below are the tag, attribute, method and language strings the helpers match or emit.
    /// </summary>
    public class AspHelper
    {
        /// <summary>
        /// Literals for markup and code generation. STR_CSharp and STR_Basic also serve as the page
        /// language IDs that GetLanguageString maps to the short forms STR_CS and STR_VB.
        /// </summary>
        private const string STR_ScriptManager = "asp:ScriptManager";
        private const string STR_AspContent = "asp:Content";
        private const string STR_ContentPlaceHolderID = "ContentPlaceHolderID";
		private const string STR_SystemWebUIPage = "System.Web.UI.Page";
        private const string STR_UnderScore = "_";
        private const string STR_Page_Load = "Page_Load";
        private const string STR_EventArgs = "EventArgs";
        private const string STR_CSharp = "CSharp";
        private const string STR_Basic = "Basic";
        private const string STR_CS = "C#";
        private const string STR_VB = "VB";
        private const string STR_Control = "Control";

        /// <summary>
        /// Depth-first search for an element of the given type whose name matches without regard to
        /// case. A node's children are searched only while no match has been recorded, so once a
        /// hit exists, later siblings are tested but not descended. A null list or empty name gives
        /// null, which getters such as GetHeadElement pass on to mean the tag is absent.
        /// </summary>
        private static LanguageElement SearchTag(NodeList nodes, LanguageElementType type, string name)
        {
            if ((nodes == null) || (string.IsNullOrEmpty(name)))
                return null;

            LanguageElement result = null;

            for (int i = 0; i < nodes.Count; i++)
            {
                LanguageElement node = (LanguageElement)nodes[i];

                // The comparison ignores case, so a tag written "HEAD" matches the "head" passed
                // by GetHeadElement.
                if ((node.ElementType == type) && (string.Compare(node.Name, name, true) == 0))
                    result = node;

                if (result == null)
                    if (node.Nodes.Count > 0)
                        result = SearchTag(node.Nodes, type, name);
            }

            return result;
        }

        /// <summary>
        /// Pre-order search that returns the first element of the given type. Each node is tested
        /// before its children, and the first hit from a child subtree ends the loop at once. With
        /// a null name any element of the type matches, which is how GetClassElement(fileNode) gets
        /// the first class.
        /// </summary>
        private static LanguageElement SearchFirstElement(NodeList nodes, LanguageElementType type, string name)
        {
            if (nodes == null)
                return null;

            for (int i = 0; i < nodes.Count; i++)
            {
                LanguageElement node = (LanguageElement)nodes[i];

                if (node.ElementType == type)
                {
                    if (name != null)
                    {
                        // A non-null name must equal the element's Name or its
                        // RootNamespaceLocation exactly, with case counted.
                        if ((node.Name == name) || (node.RootNamespaceLocation == name))
                            return node;
                    }
                    else return node;
                }

				LanguageElement childNode = null;
				
				if (node.Nodes.Count > 0)
                    childNode = SearchFirstElement(node.Nodes, type, name);

                if (childNode != null) return childNode;
            }

            return null;
        }

        /// <summary>
        /// Merges the selected ranges into one span that runs from the first range's start to the
        /// last range's end. A single range is returned unchanged, and null gives
        /// SourceRange.Empty. For example, ranges (2,1)-(2,5) and (4,3)-(4,9) give (2,1)-(4,9).
        /// </summary>
        private static SourceRange GetValidSelectedRange(SourceRangeCollection selectedRanges)
        {
            if (selectedRanges == null)
                return SourceRange.Empty;

            if (selectedRanges.Count == 1)
                return selectedRanges[0];

            SourceRange start = selectedRanges[0];
            SourceRange end = selectedRanges[selectedRanges.Count - 1];

            return new SourceRange(start.Start, end.End);
        }

        /// <summary>
        /// Prefix test used by each name-collecting helper. With ignoreCase both strings are
        /// lowered first, so "Button1" starts with "button". Neither argument may be null, because
        /// both are dereferenced.
        /// </summary>
        private static bool StringStartsWith(string stringToCheck, string startsWithPattern, bool ignoreCase)
        {
            if (ignoreCase)
                return stringToCheck.ToLower().StartsWith(startsWithPattern.ToLower());

            return stringToCheck.StartsWith(startsWithPattern);
        }

        /// <summary>
        /// Recursively collects distinct element names that start with patternName, ignoring case,
        /// and walks both child Nodes and DetailNodes. GetUniqueElementName treats the result as
        /// the set of taken names, so a "Panel2" anywhere in the tree rules out that candidate.
        /// </summary>
        private static void FillArrayWithOccurences(ArrayList list, NodeList nodes, string patternName)
        {
            if ((list == null) || (nodes == null) || (patternName == null))
                return;

            int count = nodes.Count;

            for (int i = 0; i < count; i++)
            {
                LanguageElement node = (LanguageElement)nodes[i];

                string name = node.Name;

                if ((node != null) && (name != null))
				if ((StringStartsWith(node.Name, patternName, true)) && (!ExistsInArray(list, name)))
					list.Add(name);

                if (node.Nodes.Count > 0)
                    FillArrayWithOccurences(list, node.Nodes, patternName);

                // Detail nodes are walked as well as child nodes, so names held outside the main
                // child list also count as taken.
                if (node.DetailNodeCount > 0)
                    FillArrayWithOccurences(list, node.DetailNodes, patternName);
            }
        }

        /// <summary>
        /// Adds the names of CSS selectors in the file's style block that start with patternName.
        /// It adds them without a duplicate check. GetUniqueClassOrIDName only asks whether a
        /// candidate is present, so repeated entries do not change its result.
        /// </summary>
        private static void FillArrayWithCssOccurences(ArrayList list, SourceFile fileNode, string patternName)
        {
            if ((fileNode == null) || (SolriNex.StrUtil.IsNullOrEmpty(patternName)))
                return;

            // Only the one style element returned by GetStyleDefinition is read here; stylesheets
            // referenced through link tags are not examined.
            HtmlStyleDefinition definition = GetStyleDefinition(fileNode);
            if (definition == null)
                return;

            CssSelectorCollection selectors = GetCssSelectors(definition);
            foreach (CssSelector selector in selectors)
            {
                if (StringStartsWith(selector.Name, patternName, true))
                    list.Add(selector.Name);
            }
        }

        /// <summary>
        /// Recursively collects id and class values that start with patternName. Whole attribute
        /// values are compared, so class="box wide" is recorded as one string rather than as two
        /// names. Only HtmlElement nodes are inspected and descended, through both Nodes and
        /// DetailNodes.
        /// </summary>
        private static void FillArrayWithClassOrIDOccurences(ArrayList list, NodeList nodes, string patternName)
        {
            if ((list == null) || (nodes == null) || (patternName == null))
                return;

            int count = nodes.Count;

            for (int i = 0; i < count; i++)
            {
                HtmlElement node = nodes[i] as HtmlElement;

                if (node != null)
                {
                    HtmlAttribute attribute = node.Attributes["id"];
                    if (attribute != null)
                    {
                        string patternValue = attribute.Value;

                        if (!SolriNex.StrUtil.IsNullOrEmpty(patternValue))
                            if (StringStartsWith(patternValue, patternName, true) && !ExistsInArray(list, patternValue))
                                list.Add(patternValue);
                    }

                    // The class attribute is checked after id on the same element, so one tag can
                    // add two values.
                    attribute = node.Attributes["class"];
                    if (attribute != null)
                    {
                        string patternValue = attribute.Value;

                        if (!SolriNex.StrUtil.IsNullOrEmpty(patternValue))
                            if (StringStartsWith(patternValue, patternName, true) && !ExistsInArray(list, patternValue))
                                list.Add(patternValue);
                    }

                    if (node.Nodes.Count > 0)
                        FillArrayWithClassOrIDOccurences(list, node.Nodes, patternName);

                    if (node.DetailNodeCount > 0)
                        FillArrayWithClassOrIDOccurences(list, node.DetailNodes, patternName);
                }
            }
        }

        /// <summary>
        /// Case-insensitive membership test behind the numbered-suffix loops in
        /// GetUniqueAttributeValue, GetUniqueElementName and GetUniqueClassOrIDName. A null list or
        /// empty name counts as absent.
        /// </summary>
        private static bool ExistsInArray(ArrayList list, string name)
        {
            if (list == null || string.IsNullOrEmpty(name))
                return false;

            // The foreach casts each item to string, so the list must hold only strings.
            foreach (string item in list)
                if (string.Compare(item, name, true) == 0)
                    return true;

            return false;
        }

        /// <summary>
        /// Appends each selector of every direct CssStyleRule in the sheet to the shared
        /// collection. Other node kinds in the sheet are skipped.
        /// </summary>
        private static void GetCssSelectorsFromStyleSheet(CssSelectorCollection selectors, CssStyleSheet styleSheet)
        {
            if (selectors == null || styleSheet == null)
                return;

            int count = styleSheet.NodeCount;

            for (int j = 0; j < count; j++)
            {
                CssStyleRule rule = styleSheet.Nodes[j] as CssStyleRule;
                if (rule == null)
                    continue;

                if (rule.Selectors != null)
                    foreach (CssSelector selector in rule.Selectors)
                        selectors.Add(selector);
            }
        }

        /// <summary>
        /// Works like ExistsInArray but compares through ToString, so it also accepts lists of
        /// non-string objects. AreEqualArrayLists depends on it.
        /// </summary>
        private static bool ValueExistsInArray(ArrayList arraylist, string valueToCheck)
        {
            if ((arraylist == null) || (arraylist.Count == 0) || SolriNex.StrUtil.IsNullOrEmpty(valueToCheck))
                return false;

            for (int i = 0; i < arraylist.Count; i++)
                if (string.Compare(valueToCheck, arraylist[i].ToString(), true) == 0)
                    return true;

            return false;
        }

        /// <summary>
        /// Strips any prefix up to the last colon before numbering. For "asp:Button" the base
        /// becomes "Button", and if "Button1" is already used as an id the result is "Button2".
        /// </summary>
        public static string GetUniqueID(LanguageElement fileNode, string baseName)
        {
            if ((fileNode == null) || (string.IsNullOrEmpty(baseName)))
                return string.Empty;

            int count = baseName.LastIndexOf(":");

            string name = (count == -1) ? baseName : baseName.Substring(count + 1);

            return GetUniqueAttributeValue(fileNode, "id", name);
        }

        /// <summary>
        /// Returns baseName followed by the smallest suffix from 1 to 9999 that no existing value
        /// of the attribute uses, ignoring case; the bare baseName is never offered. If all
        /// candidates are taken, the last one tried, baseName9999, is returned.
        /// </summary>
        public static string GetUniqueAttributeValue(LanguageElement fileNode, string patternName, string baseName)
        {
            if ((fileNode == null) || (string.IsNullOrEmpty(patternName)) || (string.IsNullOrEmpty(baseName)))
                return string.Empty;

            ArrayList existingValues = new ArrayList();

            // Only values that begin with baseName are gathered, which is enough because every
            // candidate begins with it.
            GetAllAttributeValues(existingValues, fileNode.Nodes, patternName, baseName);

            const int N = 10000;
            string res = string.Empty;

            for (int i = 1; i < N; i++)
            {
                res = baseName + i.ToString();

                if (!ExistsInArray(existingValues, res))
                    return res;
            }

            return res;
        }

        /// <summary>
        /// Collects distinct values of attributeName that start with patternName, ignoring case.
        /// Recursion passes only through HtmlElement nodes and their Nodes, not DetailNodes, so
        /// elements beneath a non-HTML node are not reached.
        /// </summary>
        public static void GetAllAttributeValues(ArrayList list, NodeList nodes, string attributeName, string patternName)
        {
            if ((list == null) || (nodes == null) || (patternName == null))
                return;

            int count = nodes.Count;

            for (int i = 0; i < count; i++)
            {
                HtmlElement node = nodes[i] as HtmlElement;
 
                if (node != null)
                {
                    HtmlAttribute attribute = node.Attributes[attributeName];

                    if (attribute != null)
                    {
                        string res = attribute.Value;

                        if ((res != null) && (StringStartsWith(res, patternName, true)) && (!ExistsInArray(list, res)))
                            list.Add(res);
                    }

                    if (node.Nodes.Count > 0)
                        GetAllAttributeValues(list, node.Nodes, attributeName, patternName);
                }
            }
        }

        /// <summary>
        /// Adds a FileSourceRange for each place where patternName appears as a whole item in the
        /// attribute's value, walking HtmlElement nodes recursively. elementName and styleScope
        /// decide which elements count, as the inner comment describes.
        /// </summary>
        public static void GetAllAttributeRanges(FileSourceRangeCollection collection, NodeList nodes, 
            string attributeName, string patternName, SourceFile fileNode, 
            string elementName, StyleScopes styleScope)
        {
            if ((collection == null) || (nodes == null) || (patternName == null))
                return;

            int count = nodes.Count;

            for (int i = 0; i < count; i++)
            {
                HtmlElement node = nodes[i] as HtmlElement;

                if (node != null)
                {
                    HtmlAttribute attribute = node.Attributes[attributeName];

                    // GetAttributeValueRanges returns an empty array when the attribute is
                    // missing, so this call needs no null guard of its own.
                    SourceRange[] attributeValueRanges = GetAttributeValueRanges(attribute, patternName);

                    if ( (attribute != null) && (attribute.Value != null) && 
                         (attributeValueRanges != null) && (attributeValueRanges.Length > 0) )
                    {
                        // Without an element name every match is kept, and the same holds for a
                        // non-qualified scope. For a qualified scope the element must match by tag, with
                        // asp: controls mapped to their HTML type first.
                        if (SolriNex.StrUtil.IsNullOrEmpty(elementName)) AddRanges(collection, fileNode, attributeValueRanges);
                        else
                            if (styleScope != StyleScopes.Qualified) AddRanges(collection, fileNode, attributeValueRanges);
                        else
                        {
                            // Server controls are compared through their mapped HTML type, so a
                            // rule qualified by an HTML tag name can reach asp: controls whose
                            // mapping yields that name. The "asp:" check counts case.
                            string htmlName = node.Name;
                            if (htmlName.IndexOf("asp:") != -1) htmlName = ASPControlToHtmlMapping.GetHtmlType(htmlName);
                            
                            if (string.Compare(htmlName, elementName, true) == 0)
                                AddRanges(collection, fileNode, attributeValueRanges);
                        }
                    }

                    // Child elements are scanned even when the current element did not match, so
                    // nested matches are still collected.
                    if (node.Nodes.Count > 0)
                        GetAllAttributeRanges(collection, node.Nodes, attributeName, patternName, fileNode, elementName, styleScope);
                }
            }
        }

        /// <summary>
        /// Pairs each range with fileNode, so one collection can hold ranges from several files.
        /// </summary>
        private static void AddRanges(FileSourceRangeCollection collection, SourceFile fileNode, SourceRange[] ranges)
        {
            if ((collection == null) || (fileNode == null) || (ranges == null))
                return;

            foreach (SourceRange range in ranges)
                collection.Add(new FileSourceRange(fileNode, range));
        }

        /// <summary>
        /// If the whole value equals patternName, ignoring case, the attribute's ValueRange is
        /// returned as is. Otherwise the value is split into lines and space-separated items, and
        /// each item equal to the pattern gives a one-line range. A value that holds the pattern
        /// only inside a longer item gives an empty array.
        /// </summary>
        private static SourceRange[] GetAttributeValueRanges(HtmlAttribute attribute, string patternName)
        {
            if ((attribute == null) || (attribute.Value == null))
                return new SourceRange[0];

            string value = attribute.Value;
            SourceRange valueRange = attribute.ValueRange;
            SourcePoint valueRangeStart = valueRange.Start;

            if (string.Compare(value, patternName, true) == 0)
                return new SourceRange[] { attribute.ValueRange };
            else
                if (value.ToLower().IndexOf(patternName.ToLower()) >= 0)
            {
                ArrayList res = new ArrayList();

                string[] lines = SolriNex.StrUtil.SplitLines(value);
                int count = lines.Length;

                for (int i = 0; i < count; i++)
                {
                    int start = (i == 0) ? valueRangeStart.Offset : 1;

                    string lineOfValue = lines[i];

                    string[] subValues = lineOfValue.Split(' ');

                    foreach (string item in subValues)
                    {
                        string curItem = item.Trim();

                        if (string.Compare(curItem, patternName, true) == 0)
                        {
                            SourceRange newRange = new SourceRange((valueRangeStart.Line + i), start,
                                (valueRangeStart.Line + i), start + curItem.Length);

                            res.Add(newRange);
                        }

                        // The cursor advances by the untrimmed item length plus one for the
                        // separator, so columns stay aligned with the source. Consecutive spaces
                        // produce empty items that still count one column each.
                        start += item.Length + 1;
                    }
                }

                if (res != null && res.Count > 0)
                    return (SourceRange[])res.ToArray(typeof(SourceRange));
            }

            return new SourceRange[] { };
        }

        /// <summary>
        /// Finds a project file whose name without its directory equals name, ignoring case. Files
        /// with the same name in different folders cannot be told apart, and the first in AllFiles
        /// order wins.
        /// </summary>
        private static SourceFile FindFileByName(ProjectElement project, string name)
        {
            if ((project == null) || (string.IsNullOrEmpty(name)))
                return null;

            NodeList files = project.AllFiles;
            int count = files.Count;

            for (int i = 0; i < count; i++)
            {
                SourceFile file = files[i] as SourceFile;

                if (file != null)
                {
                    string fileName = Path.GetFileName(file.Name);

                    if (string.Compare(fileName, name, true) == 0)
                        return file;
                }
            }

            return null;
        }

        /// <summary>
        /// Depth-first check for a server control whose attributeName equals patternName, ignoring
        /// case. Only ServerControlElement nodes are tested and descended, so controls nested under
        /// plain HTML elements are not reached through those elements.
        /// </summary>
        public static bool ServerControlAttributeWithValueExists(NodeList nodes, string attributeName, string patternName)
        {
            if ((nodes == null) || (SolriNex.StrUtil.IsNullOrEmpty(attributeName)) || (SolriNex.StrUtil.IsNullOrEmpty(patternName)))
                return false;

            int count = nodes.Count;

            for (int i = 0; i < count; i++)
            {
                ServerControlElement element = nodes[i] as ServerControlElement;

                if (element != null)
                {
                    HtmlAttribute attribute = element.Attributes[attributeName];

                    if ((attribute != null) && (attribute.Value != null) && (string.Compare(attribute.Value, patternName, true) == 0))
                        return true;

                    if (element.Nodes.Count > 0)
                        if (ServerControlAttributeWithValueExists(element.Nodes, attributeName, patternName))
                            return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns true when an HtmlElement's attributeName equals patternName, either as a whole
        /// or as one of its space- or tab-separated items, so class="box wide" matches "wide".
        /// Recursion runs through HtmlElement nodes only.
        /// </summary>
        public static bool HtmlElementAttributeWithValueExists(NodeList nodes, string elementType, string attributeName, string patternName)
        {
            if ((nodes == null) || (SolriNex.StrUtil.IsNullOrEmpty(attributeName)) || (SolriNex.StrUtil.IsNullOrEmpty(patternName)))
                return false;

            int count = nodes.Count;

            for (int i = 0; i < count; i++)
            {
                HtmlElement element = nodes[i] as HtmlElement;

                if (element != null)
                {
                    HtmlAttribute attribute = element.Attributes[attributeName];

                    if (attribute != null && attribute.Value != null)
                    {
                        string value = attribute.Value;
                        if (String.Compare(value, patternName, true) == 0) return true;
                        string[] values = value.Split(new char[] { ' ', '\t' });
                        if (values != null && values.Length > 0)
                            foreach (string curValue in values)
                                if (string.Compare(curValue, patternName, true) == 0) return true;
                    }

                    if (element.Nodes.Count > 0)
                        if (HtmlElementAttributeWithValueExists(element.Nodes, elementType, attributeName, patternName))
                            return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Collects RegisterDirective nodes that sit directly under the file node, in node order;
        /// nested ones are not searched. A null file gives null rather than an empty list, which
        /// GetRegisterDirectiveInsertionPoint allows for.
        /// </summary>
        public static ArrayList GetRegisterDirectives(SourceFile fileNode)
        {
            if (fileNode == null)
                return null;

            ArrayList res = new ArrayList();

            for (int i = 0; i < fileNode.NodeCount; i++)
            {
                RegisterDirective node = fileNode.Nodes[i] as RegisterDirective;

                if (node != null)
                    res.Add(node);
            }

            return res;
        }

        /// <summary>
        /// Returns the namespace strings of top-level import directives and skips those with an
        /// empty namespace.
        /// </summary>
        public static ArrayList GetImportDirectives(SourceFile fileNode)
        {
            if (fileNode == null)
                return null;

            ArrayList res = new ArrayList();

            for (int i = 0; i < fileNode.NodeCount; i++)
            {
                AspImportDirective node = fileNode.Nodes[i] as AspImportDirective;

                if ((node != null) && (!SolriNex.StrUtil.IsNullOrEmpty(node.Namespace)))
                    res.Add(node.Namespace);
            }

            return res;
        }

        /// <summary>
        /// Finds the page directive by element type and the name "Page" through SearchTag, so a
        /// directive nested anywhere in the tree is also found. The cast gives null if the match is
        /// some other class.
        /// </summary>
        public static PageDirective GetPageDirective(LanguageElement fileNode)
        {
            if (fileNode == null)
                return null;

            LanguageElement directive = SearchTag(fileNode.Nodes, LanguageElementType.PageDirective, "Page");
            PageDirective pageDirective = directive as PageDirective;

            return pageDirective;
        }

		/// <summary>
		/// Same lookup as GetPageDirective, but for a control directive named by STR_Control.
		/// </summary>
		public static ControlDirective GetControlDirective(LanguageElement fileNode)
		{
			if (fileNode == null)
				return null;

			LanguageElement directive = SearchTag(fileNode.Nodes, LanguageElementType.ControlDirective, STR_Control);

			return directive as ControlDirective;
		}
		
        public static bool HasPageDirective(LanguageElement fileNode)
        {
            PageDirective pageDirective = GetPageDirective(fileNode);
            return pageDirective != null;
        }

        /// <summary>
        /// Returns the html element found by SearchTag. The head, body, form, div and style getters
        /// below work the same way with their own tag names.
        /// </summary>
        public static HtmlElement GetHtmlElement(LanguageElement fileNode)
        {
            if (fileNode == null)
                return null;

            LanguageElement html = SearchTag(fileNode.Nodes, LanguageElementType.HtmlElement, "html");

            return html as HtmlElement;
        }

        public static bool HasHtmlElement(LanguageElement fileNode)
        {
            HtmlElement htmlElement = GetHtmlElement(fileNode);

            return htmlElement != null;
        }

        public static HtmlElement GetHeadElement(SourceFile fileNode)
        {
            if (fileNode == null)
                return null;

            LanguageElement head = SearchTag(fileNode.Nodes, LanguageElementType.HtmlElement, "head");

            return head as HtmlElement;
        }

        /// <summary>
        /// Returns the element itself when it is a style definition. Otherwise it asks GetParent
        /// for the enclosing HtmlStyle element, and the cast gives null if there is none.
        /// </summary>
        public static HtmlStyleDefinition GetActiveStyleDefinition(LanguageElement active)
        {
            if (active == null)
                return null;

            if (active is HtmlStyleDefinition)
                return active as HtmlStyleDefinition;

            return active.GetParent(LanguageElementType.HtmlStyle) as HtmlStyleDefinition;
        }

        /// <summary>
        /// Gathers selectors from each stylesheet directly inside the style element, in order. A
        /// null style gives null, while a style without sheets gives an empty collection.
        /// </summary>
        public static CssSelectorCollection GetCssSelectors(HtmlStyleDefinition style)
        {
            if (style == null)
                return null;

            CssSelectorCollection res = new CssSelectorCollection();

            for (int i = 0; i < style.NodeCount; i++)
            {
                CssStyleSheet sheet = style.Nodes[i] as CssStyleSheet;

                if (sheet == null)
                    continue;

                GetCssSelectorsFromStyleSheet(res, sheet);
            }

            return res;
        }

        /// <summary>
        /// Overload for a file whose top-level nodes are stylesheets; only direct children of the
        /// file are read.
        /// </summary>
        public static CssSelectorCollection GetCssSelectors(SourceFile fileNode)
        {
            if (fileNode == null)
                return null;

            CssSelectorCollection res = new CssSelectorCollection();

            for (int i = 0; i < fileNode.NodeCount; i++)
            {
                CssStyleSheet sheet = fileNode.Nodes[i] as CssStyleSheet;

                if (sheet == null)
                    continue;

                GetCssSelectorsFromStyleSheet(res, sheet);
            }

            return res;
        }

        public static HtmlElement GetBodyElement(LanguageElement fileNode)
        {
            if (fileNode == null)
                return null;

            LanguageElement body = SearchTag(fileNode.Nodes, LanguageElementType.HtmlElement, "body");

            return body as HtmlElement;
        }

        public static HtmlElement GetFormElement(LanguageElement fileNode)
        {
            if (fileNode == null)
                return null;

            LanguageElement form = SearchTag(fileNode.Nodes, LanguageElementType.HtmlElement, "form");

            return form as HtmlElement;
        }

        public static HtmlElement GetDivElement(LanguageElement fileNode)
        {
            if (fileNode == null)
                return null;

            LanguageElement div = SearchTag(fileNode.Nodes, LanguageElementType.HtmlElement, "div");

            return div as HtmlElement;
        }

        /// <summary>
        /// Uses SearchTag, so only one style element is returned even when a page has several.
        /// GetStyleDefinitionRange and FillArrayWithCssOccurences therefore see a single style
        /// block.
        /// </summary>
        public static HtmlStyleDefinition GetStyleDefinition(LanguageElement fileNode)
        {
            if (fileNode == null)
                return null;

            LanguageElement style = SearchTag(fileNode.Nodes, LanguageElementType.HtmlStyle, "style");

            return style as HtmlStyleDefinition;
        }

        /// <summary>
        /// Returns the first class met in pre-order, so a class nested inside it is never chosen
        /// over it.
        /// </summary>
        public static DevExpress.SolriNex.StructuralParser.Class GetClassElement(LanguageElement fileNode)
        {
            if (fileNode == null)
                return null;

            LanguageElement element = SearchFirstElement(fileNode.Nodes, LanguageElementType.Class, null);

            return element as DevExpress.SolriNex.StructuralParser.Class;
        }

        /// <summary>
        /// With a name, returns the first class whose Name or RootNamespaceLocation equals that
        /// name exactly.
        /// </summary>
        public static DevExpress.SolriNex.StructuralParser.Class GetClassElement(LanguageElement fileNode, string name)
        {
            if (fileNode == null)
                return null;

            LanguageElement element = SearchFirstElement(fileNode.Nodes, LanguageElementType.Class, name);

            return element as DevExpress.SolriNex.StructuralParser.Class;
        }

        /// <summary>
        /// Maps the selection's logical range to the nodes it affects, then reduces that set with
        /// GetTopLevelNodes. Returns null when there is no selection.
        /// </summary>
        public static LanguageElement[] GetNodesForExtraction(LanguageElement rootElement, TextViewSelection selection)
        {
            if (rootElement == null || !selection.Exists)
                return null;

            SourceRange range = selection.LogicalRange;

            LanguageElement[] allSelectedNodes = Parser.GetNodesAffectedByRange(rootElement, range);

            return Parser.GetTopLevelNodes(allSelectedNodes);
        }

        /// <summary>
        /// Returns the text of a non-empty editor selection when there is one, and otherwise the
        /// text spanning the given nodes. The nodes only matter when nothing is selected.
        /// </summary>
        public static string GetNodesCode(TextDocument document, LanguageElementCollection nodes)
        {
            if ((document == null) || (nodes == null))
                return string.Empty;

            SourceRange range = nodes.GetRange();
            if (!document.Selection.IsEmpty) range = document.Selection.Range;

            return document.GetText(range);
        }

        /// <summary>
        /// True only when every non-text node lies inside range. HtmlText nodes are skipped, so
        /// text or whitespace outside the selection does not fail the check. An empty collection or
        /// empty range gives false.
        /// </summary>
        public static bool RangeContainsAllNodes(LanguageElementCollection nodes, SourceRange range)
        {
            if (nodes == null || nodes.Count == 0) return false;

            if (range.IsEmpty) return false;

            int count = nodes.Count;

            for (int i = 0; i < count; i++)
            {
                LanguageElement node = nodes[i];

                if (!(node is HtmlText))
                    if (!(range.Contains(node.Range)))
                        return false;
            }

            return true;
        }

        /// <summary>
        /// Marks nodes that cannot be extracted on their own: null, attributes and CSS elements.
        /// </summary>
        private static bool CantHtmlNode(LanguageElement element)
        {
            return element == null || (element is HtmlAttribute) || (element is BaseCssElement);
        }

        /// <summary>
        /// The default overload passes clone = true.
        /// </summary>
        public static LanguageElementCollection GetExtractionNodes(LanguageElement rootElement, TextViewSelection selection)
        {
            return GetExtractionNodes(rootElement, selection, true);
        }

        /// <summary>
        /// Builds the extraction list from the selection's top-level nodes and drops those
        /// CantHtmlNode rejects. With clone set, the list holds what each node's Clone returns
        /// instead of the node itself.
        /// </summary>
        public static LanguageElementCollection GetExtractionNodes(LanguageElement rootElement, TextViewSelection selection, bool clone)
        {
            if (rootElement == null || selection == null)
                return null;

            LanguageElement[] nodes = GetNodesForExtraction(rootElement, selection);
            // A null from GetNodesForExtraction, meaning no selection, is passed on as null rather
            // than as an empty collection.
            if (nodes == null)
                return null;

            LanguageElementCollection res = new LanguageElementCollection();
            for (int i = 0; i < nodes.Length; i++)
            {
                if (!CantHtmlNode(nodes[i]))
                {
                    LanguageElement cloned = nodes[i];
                    if (clone)
                        cloned = nodes[i].Clone() as LanguageElement;
                    res.Add(cloned);
                }
            }
            return res;
        }

        /// <summary>
        /// Enumerates elements under element that pass an ElementNameFilter for name and returns
        /// them in enumeration order. A null element or empty name gives
        /// LanguageElementCollection.Empty.
        /// </summary>
        public static LanguageElementCollection GetTagsByName(LanguageElement element, string name)
        {
            if (element == null || string.IsNullOrEmpty(name))
                return LanguageElementCollection.Empty;

            LanguageElementCollection tags = new LanguageElementCollection();
            ElementNameFilter filter = new ElementNameFilter(name, false);
            ElementEnumerable tagEnum = new ElementEnumerable(element, filter, true);

            foreach (LanguageElement tag in tagEnum)
                tags.Add(tag);

            return tags;
        }

        /// <summary>
        /// Returns link elements that have an href and whose rel equals "stylesheet", ignoring
        /// case. So rel="StyleSheet" counts, while rel="alternate stylesheet" does not.
        /// </summary>
        public static LanguageElementCollection GetLinkedStyleSheets(LanguageElement scope)
        {
            if (scope == null)
                return LanguageElementCollection.Empty;

            LanguageElementCollection links = GetTagsByName(scope, "link");

            if (links == null)
                return new LanguageElementCollection();

            LanguageElementCollection styleSheets = new LanguageElementCollection();
            int count = links.Count;

            for (int i = 0; i < count; i++)
            {
                HtmlElement link = links[i] as HtmlElement;

                if (link == null)
                    continue;

                HtmlAttribute href = link.Attributes["href"];
                HtmlAttribute rel = link.Attributes["rel"];

                if ((href != null) && (rel != null) && (string.Compare(rel.Value, "stylesheet", true) == 0))
                    styleSheets.Add(link);
            }

            return styleSheets;
        }

        /// <summary>
        /// Looks up the asp:ScriptManager server control anywhere in the tree, by element type and
        /// case-insensitive name.
        /// </summary>
        public static ServerControlElement GetScriptManager(LanguageElement fileNode)
        {
            if (fileNode == null)
                return null;

            LanguageElement manager = SearchTag(fileNode.Nodes, LanguageElementType.ServerControlElement, STR_ScriptManager);

            return manager as ServerControlElement;
        }

        public static bool HasScriptManager(LanguageElement fileNode)
        {
            return GetScriptManager(fileNode) != null;
        }

        /// <summary>
        /// Returns patternName plus the first free suffix from 1 to 999 among element names in the
        /// file. When "Panel1" and "Panel2" exist it gives "Panel3", and if every candidate is
        /// taken it returns patternName999.
        /// </summary>
        public static string GetUniqueElementName(LanguageElement fileNode, string patternName)
        {
            if ((fileNode == null) || (string.IsNullOrEmpty(patternName)))
                return string.Empty;

            ArrayList existingNames = new ArrayList();

            FillArrayWithOccurences(existingNames, fileNode.Nodes, patternName);

            const int N = 1000;
            string res = string.Empty;

            for (int i = 1; i < N; i++)
            {
                res = patternName + i.ToString();

                if (!ExistsInArray(existingNames, res))
                    return res;
            }

            return res;
        }

        /// <summary>
        /// Works like GetUniqueElementName, but the taken names are id and class values in the
        /// markup plus selector names in the page's style block. The cast requires fileNode to be a
        /// SourceFile; any other type throws InvalidCastException.
        /// </summary>
        public static string GetUniqueClassOrIDName(LanguageElement fileNode, string patternName)
        {
            if ((fileNode == null) || (string.IsNullOrEmpty(patternName)))
                return string.Empty;

            ArrayList existingNames = new ArrayList();

            FillArrayWithClassOrIDOccurences(existingNames, fileNode.Nodes, patternName);
            FillArrayWithCssOccurences(existingNames, (SourceFile)fileNode, patternName);

            const int N = 1000;
            string res = string.Empty;

            for (int i = 1; i < N; i++)
            {
                res = patternName + i.ToString();

                if (!ExistsInArray(existingNames, res))
                    return res;
            }

            return res;
        }

        /// <summary>
        /// True when the selection wholly covers at least one declaration of the attribute's inline
        /// style and cuts through none. A declaration whose start or end lies strictly inside the
        /// selection without being contained fails the check; one that only touches an edge does
        /// not.
        /// </summary>
        public static bool IsPartialSelectionValid(HtmlAttribute attribute)
        {
            if (attribute == null)
                return false;

            CssPropertyDeclarationCollection declarations = attribute.StyleProperties;

            if (declarations == null || declarations.Count == 0)
                return false;

            // The selection comes from the active text view, not from an argument, so the result
            // depends on which view is focused.
            TextViewSelection selection = SolriNex.TextViews.Active.Selection;
            ArrayList fitInDeclarations = new ArrayList();

            for (int i = 0; i < declarations.Count; i++)
            {
                CssPropertyDeclaration declaration = declarations[i];
                if (declaration == null)
                    continue;

                if (selection.Contains(declaration.Range))
                    fitInDeclarations.Add(declaration);
                else
                {
                    if (InnerRangeContainsPoint(selection.Range, declaration.Range.Start))
                        return false;

                    if (InnerRangeContainsPoint(selection.Range, declaration.Range.End))
                        return false;
                }
            }

            return fitInDeclarations.Count > 0;
        }

        /// <summary>
        /// Strict test: a point equal to either end of the range is not inside it.
        /// </summary>
        private static bool InnerRangeContainsPoint(SourceRange range, SourcePoint point)
        {
            return point > range.Start && point < range.End;
        }

        /// <summary>
        /// Exact, case-sensitive match against four markup language names, so "html" in lower case
        /// gives false.
        /// </summary>
        public static bool IsAspLanguage(string language)
        {
            return language == "HTML" || language == "HTML/XML" || language == "XML" || language == "XAML";
        }

        public static HtmlAttribute GetIDAttribute(HtmlElement element)
        {
            if (element == null)
                return null;

            return element.Attributes["id"];
        }

        public static bool HasIDAttribute(HtmlElement element)
        {
            if (element == null)
                return false;

            return GetIDAttribute(element) != null;
        }

        /// <summary>
        /// The base is the text after the last colon plus "Style", or the whole name if there is no
        /// colon, so "asp:Label" becomes "LabelStyle". GetUniqueClassOrIDName then numbers it,
        /// giving "LabelStyle1" when nothing starts with that base yet.
        /// </summary>
        public static string GetStyleName(TextDocument doc, string parentName)
        {
            if (doc == null || SolriNex.StrUtil.IsNullOrEmpty(parentName))
                return string.Empty;

            string styleName = parentName.Substring(parentName.LastIndexOf(":") + 1) + "Style";
            return GetUniqueClassOrIDName(doc.FileNode, styleName);
        }

        /// <summary>
        /// Checks only style elements that are direct children of head, and only id selectors. A
        /// class selector with the same name, or a style block in body, does not count.
        /// </summary>
        public static bool StyleNameDefinitionExists(SourceFile fileNode, string styleName)
        {
            if (fileNode == null || styleName == string.Empty)
                return false;

            HtmlElement head = GetHeadElement(fileNode);

            if (head == null)
                return false;

            for (int i = 0; i < head.NodeCount; i++)
            {
                HtmlStyleDefinition def = head.Nodes[i] as HtmlStyleDefinition;
                if (def != null)
                {
                    CssSelectorCollection selectors = GetCssSelectors(def);

                    if (selectors != null)
                    {
                        foreach (CssSelector selector in selectors)
                            if (selector.SelectorType == CssSelectorType.Id && string.Compare(selector.Name, styleName, true) == 0)
                                return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// First lifts lastSelectedNode to its parent while the node does not end before its parent
        /// and the parent is among selectedNodes, so a fully selected last child stands for its
        /// parent. The selection then qualifies when both ends are sibling HTML elements, the
        /// following node starts at or past the selection end, and the selection does not go beyond
        /// the parent's inner content.
        /// </summary>
        public static bool IsSelectionOfHtmlElementSiblings(LanguageElement firstSelectedNode, LanguageElement lastSelectedNode, TextViewSelection selection, LanguageElement[] selectedNodes)
        {
            if (firstSelectedNode == null || lastSelectedNode == null || selection == null || selectedNodes == null || selectedNodes.Length == 0)
                return false;

            while (lastSelectedNode != null)
            {
                if (!lastSelectedNode.Range.EndsBefore(lastSelectedNode.Parent.Range) && NodeIsContainedBy(lastSelectedNode.Parent, selectedNodes))
                    lastSelectedNode = lastSelectedNode.Parent;
                else
                    break;
            }

            bool firstNodeisElement = firstSelectedNode is HtmlElement;
            bool lastNodeisElement = lastSelectedNode is HtmlElement;
            bool nodesAreSiblings = firstSelectedNode.IsSibling(lastSelectedNode);

            // isNextInSelection detects a selection that reaches into the next sibling, which
            // would extend the selected set past lastSelectedNode.
            bool isNextInSelection = lastSelectedNode.NextNode != null && lastSelectedNode.NextNode.Range.Start < selection.LogicalRange.End;
            bool isParentsEndLaterThanLastSiblingEnd = lastSelectedNode.Parent != null && lastSelectedNode.Parent is HtmlElement
                    && selection.LogicalRange.End > (lastSelectedNode.Parent as HtmlElement).InnerRange.End;

            return firstNodeisElement && lastNodeisElement && nodesAreSiblings && !isNextInSelection && !isParentsEndLaterThanLastSiblingEnd;
        }

        /// <summary>
        /// Membership is decided by reference equality, not by range or name.
        /// </summary>
        public static bool NodeIsContainedBy(LanguageElement element, LanguageElement[] elementArray)
        {
            if (element == null || elementArray == null || elementArray.Length == 0)
                return false;

            foreach (LanguageElement item in elementArray)
                if (item == element)
                    return true;

            return false;
        }

        /// <summary>
        /// Depth-first search for an element whose id matches, ignoring case. Each child is cast to
        /// HtmlElement before recursing, and a non-HTML child becomes null and returns at once, so
        /// the search passes only through HTML elements.
        /// </summary>
        public static HtmlElement FindByID(LanguageElement element, string id)
        {
            if (element == null || SolriNex.StrUtil.IsNullOrEmpty(id))
                return null;

            if (element is HtmlElement)
            {
                HtmlAttribute idAttribute = GetIDAttribute(element as HtmlElement);

                if (idAttribute != null && string.Compare(idAttribute.Value, id, true) == 0)
                    return element as HtmlElement;
            }

            foreach (LanguageElement child in element.Nodes)
            {
                HtmlElement elementFound = FindByID(child as HtmlElement, id);
                if (elementFound != null)
                    return elementFound;
            }

            return null;
        }

        /// <summary>
        /// Works like FindByID for any attribute, but recursion goes into every child node, so HTML
        /// elements below non-HTML nodes are found too. The value comparison ignores case.
        /// </summary>
        public static HtmlElement FindElementByAttributeValue(LanguageElement element, string attributeName, string value)
        {
            if (element == null || attributeName == null || value == null)
                return null;

            if (element is HtmlElement)
            {
                HtmlElement asHtmlElement = element as HtmlElement;

                if (asHtmlElement != null)
                {
                    HtmlAttribute attribute = asHtmlElement.Attributes[attributeName];

                    if (attribute != null && string.Compare(attribute.Value, value, true) == 0)
                        return asHtmlElement;
                }
            }

            foreach (LanguageElement node in element.Nodes)
            {
                HtmlElement res = FindElementByAttributeValue(node, attributeName, value);
                if (res != null)
                    return res;
            }

            return null;
        }

        /// <summary>
        /// Returns the range of the id value on the first element whose id equals id, or
        /// SourceRange.Empty when there is no such element.
        /// </summary>
        public static SourceRange GetElementIdRange(SourceFile fileNode, string id)
        {
            if (fileNode == null)
                return SourceRange.Empty;

            HtmlElement element = FindElementByAttributeValue(fileNode, "id", id);
            if (element == null)
                return SourceRange.Empty;

            HtmlAttribute attribute = element.Attributes["id"];
            if (attribute == null)
                return SourceRange.Empty;

            return attribute.ValueRange;
        }

        /// <summary>
        /// Same as GetElementIdRange, but matches the ContentPlaceHolderID attribute as used on
        /// asp:Content elements.
        /// </summary>
        public static SourceRange GetElementContentPlaceHolderIdRange(SourceFile fileNode, string id)
        {
            if (fileNode == null)
                return SourceRange.Empty;

            HtmlElement element = FindElementByAttributeValue(fileNode, STR_ContentPlaceHolderID, id);
            if (element == null)
                return SourceRange.Empty;

            HtmlAttribute attribute = element.Attributes[STR_ContentPlaceHolderID];
            if (attribute == null)
                return SourceRange.Empty;

            return attribute.ValueRange;
        }

        /// <summary>
        /// Checks each node in turn; if a node is not a placeholder, it asks FindChildByElementType
        /// for one below it. The first hit in collection order is returned.
        /// </summary>
        public static ContentPlaceHolder FindContentPlaceHolderRecursive(LanguageElementCollection nodes)
        {
            if (nodes == null)
                return null;

            int count = nodes.Count;

            for (int i = 0; i < count; i++)
            {
                LanguageElement node = nodes[i];

                ContentPlaceHolder placeHolder = node as ContentPlaceHolder;

                if (placeHolder != null)
                    return placeHolder;
                else
                {
                    placeHolder = node.FindChildByElementType(LanguageElementType.ContentPlaceHolder) as ContentPlaceHolder;

                    if (placeHolder != null)
                        return placeHolder;
                }
            }

            return null;
        }

        public static bool ContainsContentPlaceHolder(LanguageElementCollection nodes)
        {
            return FindContentPlaceHolderRecursive(nodes) != null;
        }

        /// <summary>
        /// Walks up through HTML element parents and returns the first whose name is
        /// asp:ContentPlaceHolder, ignoring case; this can be element itself. The walk stops at the
        /// first parent that is not an HtmlElement.
        /// </summary>
        public static HtmlElement GetContentPlaceHolder(HtmlElement element)
        {
            if (element == null)
                return null;

            if (string.Compare(element.Name, "asp:ContentPlaceHolder", true) == 0)
                return element;

            if (element.Parent != null && element.Parent is HtmlElement)
                return GetContentPlaceHolder(element.Parent as HtmlElement);

            return null;
        }

        /// <summary>
        /// Finds the nearest placeholder at or above element, then asks IsParentedBy whether
        /// element lies beneath it.
        /// </summary>
        public static bool IsInContentPlaceHolder(HtmlElement element)
        {
            if (element == null)
                return false;

            HtmlElement placeHolder = GetContentPlaceHolder(element);

            return element.IsParentedBy(placeHolder);
        }

        /// <summary>
        /// Decides by file extension alone, ignoring case, so ".ascx" and ".ASCX" both count.
        /// </summary>
        public static bool IsInUserControl(LanguageElement element)
        {
            if (element == null || element.FileNode == null)
                return false;

            string ext = Path.GetExtension(element.FileNode.FilePath);

            return String.Compare(ext, ".ascx", true) == 0;
        }

        /// <summary>
        /// True when FindChildByElementType finds a master directive in the file. Because it is not
        /// static, callers need an AspHelper instance.
        /// </summary>
        public bool IsMasterPageFile(SourceFile sourceFile)
        {
            if (sourceFile == null)
                return false;

            return sourceFile.FindChildByElementType(LanguageElementType.MasterDirective) != null;
        }

        /// <summary>
        /// Builds a detached asp:Content server control whose ContentPlaceHolderID is the given id
        /// and which has runat="server", added in that attribute order.
        /// </summary>
        public static ServerControlElement CreateContentElement(string contentPlaceHolderId)
        {
            if (string.IsNullOrEmpty(contentPlaceHolderId))
                return null;

            ServerControlElement serverControl = new ServerControlElement();

            serverControl.Name = STR_AspContent;
            serverControl.AddAttribute(STR_ContentPlaceHolderID, contentPlaceHolderId);
            serverControl.AddAttribute("runat", "server");

            return serverControl;
        }

        /// <summary>
        /// Maps CSharp to "CSharp" and VB to "Basic"; any other language gives an empty string.
        /// </summary>
        public static string GetAspPageLanguageID(DotNetLanguageType type)
        {
            switch (type)
            {
                case DotNetLanguageType.CSharp: return STR_CSharp;
                case DotNetLanguageType.VB: return STR_Basic;
            }
            return string.Empty;
        }
        /// <summary>
        /// Maps "CSharp" to "C#" and "Basic" to "VB". Anything else, including null, gives an empty
        /// string, because a switch on a null string matches no case.
        /// </summary>
        public static string GetLanguageString(string pageLngID)
        {
            string res = string.Empty;

            switch (pageLngID)
            {
                case STR_CSharp: res = STR_CS; break;
                case STR_Basic: res = STR_VB; break;
            }

            return res;
        }

        /// <summary>
        /// Renders each property of the selector's rule as its name, a colon and its terms joined
        /// by single spaces, such as "margin:0 auto"; the Trim removes the trailing space the loop
        /// leaves. Returns null when the selector's parent is not a style rule.
        /// </summary>
        public static ArrayList GetSelectorValues(CssSelector selector)
        {
            if (selector == null)
                return null;

            CssStyleRule ruleSet = selector.Parent as CssStyleRule;
            if (ruleSet == null)
                return null;

            ArrayList values = new ArrayList();
            CssPropertyDeclarationCollection properties = ruleSet.Properties;

            foreach (CssPropertyDeclaration property in properties)
            {
                string value = string.Empty;
                CssTermCollection valueSet = property.Values;

                for (int j = 0; j < valueSet.Count; j++)
                {
                    CssTerm term = valueSet[j];

                    if (term != null)
                        value += term.Name + " ";
                }

                values.Add(property.Name + ":" + value.Trim());
            }

            return values;
        }

        /// <summary>
        /// Treats the lists as equal when their counts match and each item of the first is found in
        /// the second by its string form, ignoring case. Order is ignored, so
        /// {"color:red","margin:0"} equals {"MARGIN:0","color:red"}.
        /// </summary>
        public static bool AreEqualArrayLists(ArrayList existingProperties, ArrayList newProperties)
        {
            if ((existingProperties == null) || (newProperties == null) || (existingProperties.Count != newProperties.Count))
                return false;

            for (int i = 0; i < existingProperties.Count; i++)
                if (!ValueExistsInArray(newProperties, existingProperties[i].ToString()))
                    return false;

            return true;
        }

        /// <summary>
        /// Gets the linked-identifier storage for the document and opens a new list in it.
        /// </summary>
        public static ILinkedIdentifierList CreateNewLIDList(TextDocument doc)
        {
            if (doc == null)
                return null;

            ILinkedIdentifierStorage storage = SolriNex.LinkedIdentifiers.GetStorage(doc);
            ILinkedIdentifierList res = storage.NewList();

            return res;
        }

        /// <summary>
        /// Finds the first selector in the page's style block whose leaf name matches styleName,
        /// ignoring case, and whose type is Id when selectorType is '#' and Element otherwise. It
        /// returns the range of that leaf's name, or SourceRange.Empty when nothing matches.
        /// </summary>
        public static SourceRange GetStyleDefinitionRange(StyleScopes styleScope, SourceFile fileNode, string styleName, char selectorType, string elementType)
        {
            if (fileNode == null || SolriNex.StrUtil.IsNullOrEmpty(styleName))
                return SourceRange.Empty;

            CssSelectorType type = CssSelectorType.Element;
            if (selectorType == '#')
                type = CssSelectorType.Id;

            HtmlStyleDefinition definition = GetStyleDefinition(fileNode);
            if (definition == null)
                return SourceRange.Empty;

            CssSelectorCollection selectors = GetCssSelectors(definition);
            foreach (CssSelector selector in selectors)
            {
                CssSelector leaf = GetLeafSelector(selector);

                if (string.Compare(leaf.Name, styleName, true) == 0 && leaf.SelectorType == type)
                {
                    SourcePoint startingPoint = SourcePoint.Empty;
                    // For id and class selectors, Offset + 1 skips the leading '#' or '.' so the
                    // range covers only the selector's name.
                    bool hasPrefix = leaf.CssElementType == CssLanguageElementType.ClassSelector || leaf.CssElementType == CssLanguageElementType.IdSelector;
                    // For example, an id selector "#header" starting at (3,5) gives a range that
                    // begins at (3,6).
                    startingPoint = new SourcePoint(leaf.Range.Start.Line, leaf.Range.Start.Offset + (hasPrefix ? 1 : 0));
                    SourceRange range = new SourceRange(startingPoint, leaf.Range.End);

                    return range;
                }
            }

            return SourceRange.Empty;
        }

        /// <summary>
        /// Follows ChildSelector links while the next link is a class or id selector. The walk
        /// stops at the current selector as soon as a child of any other kind appears.
        /// </summary>
        public static CssSelector GetLeafSelector(CssSelector selector)
        {
            if (selector == null)
                return null;

            CssSelector leaf = selector;
            
            while (leaf.ChildSelector != null)
            {
                CssSelector sel = leaf.ChildSelector;

                if (sel == null || (sel.CssElementType != CssLanguageElementType.ClassSelector && sel.CssElementType != CssLanguageElementType.IdSelector))
                    break;

                leaf = leaf.ChildSelector;
            }

            return leaf;
        }

        /// <summary>
        /// The default overload also records the addition on the undo stack.
        /// </summary>
        public static void AddFileToProject(Project project, string filePath)
        {
            AddFileToProject(project, filePath, true);
        }

        /// <summary>
        /// Adds the file to the project by project name through the solution service. When
        /// addToUndoStack is set, it then pushes an AddedProjectFileUndoUnit for that project and
        /// path.
        /// </summary>
        public static void AddFileToProject(Project project, string filePath, bool addToUndoStack)
        {
            if (project == null || string.IsNullOrEmpty(filePath))
                return;

            SolriNex.Solution.AddFileToProject(project.Name, filePath);

            if (addToUndoStack)
            {
                AddedProjectFileUndoUnit undoUnit = new AddedProjectFileUndoUnit(project.Name, filePath);
                SolriNex.UndoStack.Add(undoUnit);
            }
        }

        /// <summary>
        /// The default overload also records the new file on the undo stack.
        /// </summary>
        public static void CreateFile(string path, string code)
        {
            CreateFile(path, code, true);
        }

        /// <summary>
        /// Writes code to path with the system default encoding and replaces any existing file. An
        /// empty path or empty code writes nothing. Exceptions from the write reach the caller, and
        /// no undo unit is pushed in that case.
        /// </summary>
        public static void CreateFile(string path, string code, bool addToUndoStack)
        {
            if (string.IsNullOrEmpty(path) || string.IsNullOrEmpty(code))
                return;

            try
            {
                // The using block closes the writer before the undo unit is created, so the file
                // is complete on disk when it is recorded.
                using (StreamWriter textWriter = new StreamWriter(path, false, Encoding.Default))
                    textWriter.Write(code);

                if (addToUndoStack)
                {
                    CreatedFileUndoUnit undoUnit = new CreatedFileUndoUnit(path, code);
                    SolriNex.UndoStack.Add(undoUnit);
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Generates markup for one element by adding it at the root of a fresh AspElementBuilder.
        /// </summary>
        public static string GenerateAspElement(LanguageElement element)
        {
            if (element == null)
                return string.Empty;

            AspElementBuilder builder = new AspElementBuilder();
            builder.AddNode(null, element);

            return builder.GenerateCode();
        }

        /// <summary>
        /// Collects the value of every attribute named id, ignoring case, anywhere under scope, in
        /// enumeration order and with duplicates kept.
        /// </summary>
        public static string[] GetAllTagIdInScope(LanguageElement scope)
        {
            if (scope == null)
                return null;

            ArrayList ids = new ArrayList();

            ElementEnumerable elementEnum = new ElementEnumerable(scope, typeof(HtmlAttribute), true);

            foreach (HtmlAttribute attribute in elementEnum)
            {
                if (string.Compare(attribute.Name, "id", true) == 0)
                    ids.Add(attribute.Value);
            }

            return (string[])ids.ToArray(typeof(string));
        }

        /// <summary>
        /// Case-sensitive check, since ignore is false: "Button1" and "button1" differ here, unlike
        /// in ExistsInArray. A null or empty list makes any name unique.
        /// </summary>
        public static bool IsNameUnique(string[] names, string name)
        {
            if (names == null || names.Length == 0)
                return true;

            int count = names.Length;
            bool ignore = false;

            for (int i = 0; i < count; i++)
            {
                if (string.Compare(names[i], name, ignore) == 0)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Tries name itself first, then name1, name2 and so on until no id under scope matches
        /// exactly. With ids "box" and "box1" the result is "box2". The ids are gathered once
        /// before the loop, and there is no upper bound.
        /// </summary>
        public static string GetUniqueTagId(LanguageElement scope, string name)
        {
            if (scope == null || string.IsNullOrEmpty(name))
                return string.Empty;

            string[] ids = GetAllTagIdInScope(scope);
            int identifier = 0;
            string res = name;

            while (!IsNameUnique(ids, res))
            {
                identifier++;
                res = name + identifier;
            }
            return res;
        }

        /// <summary>
        /// Returns the file name unchanged. BuildCodeBehindCode passes the extension-free name, so
        /// the class takes the file's base name.
        /// </summary>
        public static string GetClassName(string fileName)
        {
            return fileName;
        }

        /// <summary>
        /// Uses System.Web.UI.Page as the default base type.
        /// </summary>
        public static string BuildCodeBehindCode(string languageID, string codeFileName)
        {
            return BuildCodeBehindCode(languageID, codeFileName, STR_SystemWebUIPage);
        }

        public static string BuildCodeBehindCode(string languageID, string codeFileName, string baseType)
        {
            return BuildCodeBehindCode(languageID, null, codeFileName, baseType);
        }

        /// <summary>
        /// Builds a code-behind class with the language's element builder and returns its generated
        /// source. An empty input, or any builder step that returns null, gives an empty string
        /// instead. For "Default.cs" the class is named "Default", derives from baseType and
        /// contains a protected void Page_Load(object sender, EventArgs e), plus innerCode when
        /// given.
        /// </summary>
        public static string BuildCodeBehindCode(string languageID, string innerCode, string codeFileName, string baseType)
        {
            if (string.IsNullOrEmpty(languageID) || string.IsNullOrEmpty(codeFileName) || string.IsNullOrEmpty(baseType))
                return string.Empty;

            string fileName = Path.GetFileNameWithoutExtension(codeFileName);

            if (string.IsNullOrEmpty(fileName))
                return string.Empty;

            ElementBuilder builder = SolriNex.Language.GetElementBuilder(languageID);

            if (builder == null)
                return string.Empty;

            // Add some namespaces
            builder.AddNamespaceReference(null, "System");
            builder.AddNamespaceReference(null, "System.Data");
            builder.AddNamespaceReference(null, "System.Configuration");
            builder.AddNamespaceReference(null, "System.Web");
            builder.AddNamespaceReference(null, "System.Web.Security");
            builder.AddNamespaceReference(null, "System.Web.UI");
            builder.AddNamespaceReference(null, "System.Web.UI.WebControls");
            builder.AddNamespaceReference(null, "System.Web.UI.WebControls.WebParts");
            builder.AddNamespaceReference(null, "System.Web.UI.HtmlControls");

            DevExpress.SolriNex.StructuralParser.Class classToAdd = builder.AddClass(null, GetClassName(fileName));

            if (classToAdd == null)
                return string.Empty;

            classToAdd.Visibility = MemberVisibility.Public;

            // The class is marked partial only when the host version check passes.
            if (SolriNex.VSSettings.VersionAtLeast(DevExpress.SolriNex.Core.VisualStudioVersion.VS2005))
                classToAdd.IsPartial = true;

            classToAdd.PrimaryAncestorType = new TypeReferenceExpression(baseType);

            DevExpress.SolriNex.StructuralParser.Method method = builder.AddMethod(classToAdd, string.Empty, STR_Page_Load);

            if (method == null)
                return string.Empty;

            method.Visibility = MemberVisibility.Protected;
            method.MethodType = MethodTypeEnum.Void;

            // The sender's type name comes from the current language's name for Object, so it fits
            // the language being generated.
            string paramName = SolriNex.Language.GetFullTypeName(PrimitiveType.Object);
            builder.AddInParam(method, paramName, "sender");
            string eventArgsName = STR_EventArgs;
            builder.AddInParam(method, eventArgsName, "e");

            // innerCode is added to the class as a raw snippet after Page_Load has been created.
            if (innerCode != null)
                builder.AddSnippetCodeElement(classToAdd, innerCode);
            
            return builder.GenerateCode(languageID);
        }

        public static string GetCodeBehindFileName(string codeFileName, string pageLngID)
        {
            return GetCodeBehindFileName(codeFileName, pageLngID, ".aspx");
        }

        /// <summary>
        /// Builds the markup file name with GetContentFileName, then appends the first
        /// colon-separated entry of the language's supported extensions. If that entry were ".cs",
        /// "Default" would give "Default.aspx.cs".
        /// </summary>
        public static string GetCodeBehindFileName(string codeFileName, string pageLngID, string ext)
        {
            if (string.IsNullOrEmpty(codeFileName) || string.IsNullOrEmpty(pageLngID) || string.IsNullOrEmpty(ext))
                return string.Empty;

            string name = GetContentFileName(codeFileName, pageLngID, ext);

            string extensions = SolriNex.Language.GetSupportedFileExtensions(pageLngID);
            string[] items = extensions.Split(new char[] { ':' });
            string itemExtension = items[0];

            return string.Format("{0}{1}", name, itemExtension);
        }

		public static string GetContentFileName(string codeFileName, string pageLngID)
		{
			return GetContentFileName(codeFileName, pageLngID, ".aspx");
		}
		
        /// <summary>
        /// Keeps codeFileName when it already has an extension. Otherwise Path.ChangeExtension adds
        /// ext, so "Default" becomes "Default.aspx" while "Default.ascx" is returned as is.
        /// </summary>
        public static string GetContentFileName(string codeFileName, string pageLngID, string ext)
        {
            if (string.IsNullOrEmpty(codeFileName) || string.IsNullOrEmpty(pageLngID) || string.IsNullOrEmpty(ext))
                return string.Empty;

            string fileNameWithExt = codeFileName;

            string itemExtension = Path.GetExtension(fileNameWithExt);

            if (itemExtension == null || itemExtension.Length == 0)
            {
                itemExtension = ext;

                fileNameWithExt = Path.ChangeExtension(codeFileName, itemExtension);
            }

            return fileNameWithExt;
        }

        public static SourcePoint GetRegisterDirectiveInsertionPoint(SourceFile fileNode)
        {
            if (fileNode == null || fileNode.Range.IsEmpty)
                return SourcePoint.Empty;

            SourcePoint pointToInsert = fileNode.Range.Start;

            PageDirective lastPageDirectiveDirective = GetPageDirective(fileNode);

            if (lastPageDirectiveDirective != null)
                pointToInsert = new SourcePoint(lastPageDirectiveDirective.EndLine + 1, 1);

            ArrayList registerDirectives = GetRegisterDirectives(fileNode);
            if (registerDirectives != null && registerDirectives.Count > 0)
            {
                int count = registerDirectives.Count;

                RegisterDirective lastDirective = registerDirectives[count - 1] as RegisterDirective;

                if (lastDirective != null && lastDirective.Range.End >= pointToInsert)
                    pointToInsert = new SourcePoint(lastDirective.EndLine + 1, 1);
            }

            return pointToInsert;
        }

        /// <summary>
        /// Numbers candidates from 0, so "Page" with ".aspx" gives "Page0.aspx" unless a project
        /// file already has that name, then "Page1.aspx" and so on. After 100 tries "Page99.aspx"
        /// is returned even if it is taken.
        /// </summary>
        public static string GenerateUniqueBaseFileName(ProjectElement project, string fileName, string ext)
        {
            if (project == null || string.IsNullOrEmpty(fileName) || string.IsNullOrEmpty(ext))
                return string.Empty;

            string res = string.Format("{0}{1}", fileName, ext);

            const int N = 100;

            for (int i = 0; i < N; i++)
            {
                res = string.Format("{0}{1}{2}", fileName, i, ext);
                if (FindFileByName(project, res) == null)
                    return res;
            }

            return res;
        }

        /// <summary>
        /// True only when every node passes CanExtractAspNode, and through it every descendant. An
        /// empty list is extractable, while an entry that is not a LanguageElement becomes null and
        /// fails.
        /// </summary>
        public static bool CanExtractAspNodes(NodeList nodes)
        {
            if (nodes == null)
                return false;

            int count = nodes.Count;
            for (int i = 0; i < count; i++)
            {
                LanguageElement node = nodes[i] as LanguageElement;
                if (!CanExtractAspNode(node))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Rejects placeholders, page and register directives and attributes at any depth, because
        /// CanExtractAspNodes recurses into the children. A leaf of any other kind is accepted.
        /// </summary>
        public static bool CanExtractAspNode(LanguageElement node)
        {
            if (node == null)
                return false;

            if (node is ContentPlaceHolder)
                return false;

            if (node is PageDirective)
                return false;

            if (node is RegisterDirective)
                return false;

            if (node is HtmlAttribute)
                return false;

            if (node.NodeCount == 0)
                return true;

            return CanExtractAspNodes(node.Nodes);
        }
    }
}
