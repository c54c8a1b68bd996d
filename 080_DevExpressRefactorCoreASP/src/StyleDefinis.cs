/*
 * Builds the text of one CSS rule, made of an indicator character, a name and a body, and inserts
 * it into the document's style block, generating a head element or a style element when the
 * document lacks one. The constructor picks InsertionPoint and PreviewPoint from the document's
 * current structure. StyleCode builds text that fits that same structure, and
 * LinkedIndentifierRange reports where the style name lands inside the inserted text. Insert
 * writes StyleCode at InsertionPoint; subclasses supply only the indicator, '.' or '#'.
 */
using System;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.Core;

namespace DevExpress.Refactor.Core.ASP {
    public abstract class StyleDefinition {
        private TextDocument _Doc;
        StyleScopesOptions _Options;
        string _styleName;
        SourcePoint _insertionPoint, _previewPoint;
        string _styleValue;
        string _elementType;
        public StyleDefinition(TextDocument document)
            : this(document, string.Empty, string.Empty, string.Empty, null) {

        }
        public StyleDefinition(TextDocument document, string styleName, string styleValue, string elementType, StyleScopesOptions options) {
            _Doc = document;
            _styleName = styleName;
            _styleValue = styleValue;
            _elementType = elementType;
            // Null options default to the universal scope, where no element type is written before
            // the indicator.
            _Options = options != null ? options : new StyleScopesOptions(StyleScopes.Universal);
            DetermineInsertionPoint();
        }
        /// <summary>
        /// There are four cases. With no head, the text goes before the html element's first child.
        /// With a head but no style element, it goes before the head's first child. With a style
        /// element that has selectors, it goes at column 1 of the style's end line, after the last
        /// rule. With an empty style element, it goes at the end of its text range. A .skin file
        /// returns early and leaves both points unchanged.
        /// </summary>
        void DetermineInsertionPoint() {
            if (_Doc.FileNode.Name.ToLower().EndsWith(".skin"))
                return;
            HtmlElement head = AspHelper.GetHeadElement(_Doc.FileNode);
            if (head == null) {
                HtmlElement htmlElement = AspHelper.GetHtmlElement(_Doc.FileNode);
                _insertionPoint = GetStartFirstChild(htmlElement);
                _previewPoint = htmlElement.InnerRange.Start;
                return;
            }
            HtmlStyleDefinition styleDefinition = AspHelper.GetStyleDefinition(_Doc.FileNode);
            if (styleDefinition == null) {
                _insertionPoint = GetStartFirstChild(head);
                _previewPoint = head.InnerRange.End;
                return;
            }
            CssSelectorCollection selectors = AspHelper.GetCssSelectors(styleDefinition);
            if (selectors != null && selectors.Count > 0) {
                _insertionPoint = new SourcePoint(styleDefinition.EndLine, 1);
                _previewPoint = styleDefinition.InnerRange.End;
            } else {
                _insertionPoint = styleDefinition.TextRange.End;
                _previewPoint = styleDefinition.TextRange.End;
            }
        }
        /// <summary>
        /// Returns the start of the element's first child node, or the end of the element's inner
        /// range when that child is null.
        /// </summary>
        SourcePoint GetStartFirstChild(HtmlElement element) {
            HtmlElement child = (HtmlElement)element.Nodes[0];
            if (child != null)
                return child.Range.Start;
            return element.InnerRange.End;
        }
        /// <summary>
        /// StyleCode is built from the document as it is now, while InsertionPoint is the value
        /// stored at construction or at the last StyleName change.
        /// </summary>
        public void Insert() {
            _Doc.InsertText(InsertionPoint, StyleCode);
        }
        public StyleScopesOptions Options {
            get { return _Options; }
            set { _Options = value; }
        }
        public string StyleName {
            get { return _styleName; }
            // Setting the name recomputes the insertion point; setting Options or ElementType does
            // not.
            set { _styleName = value; DetermineInsertionPoint(); }
        }
        public SourcePoint InsertionPoint {
            get { return _insertionPoint; }
        }
        public SourcePoint PreviewPoint {
            get { return _previewPoint; }
        }
        /// <summary>
        /// The start offsets follow the same structural cases that StyleCode uses, so a change to
        /// the text layout in either member needs a matching change in the other. The third case
        /// tests whether the style text is blank, not whether selectors exist.
        /// </summary>
        public SourceRange LinkedIndentifierRange {
            get {
                SourcePoint start;
                HtmlElement head = AspHelper.GetHeadElement(_Doc.FileNode);
                if (head == null) {
                    start = _insertionPoint.OffsetPoint(2, 4);
                    start.Offset = 5;
                }
                else {
                    HtmlStyleDefinition definition = AspHelper.GetStyleDefinition(_Doc.FileNode);
                    if (definition == null) {
                        start = _insertionPoint.OffsetPoint(1, 0);
                        start.Offset = 3;
                    }
                    else if (definition.StyleText.Trim().Length == 0) {
                        start = _insertionPoint.OffsetPoint(0, 0);
                        start.Offset = 7;
                    }
                    else {
                        start = _insertionPoint.OffsetPoint(0,0);
                        start.Offset = 3;
                    }
                
                
                }
                // Outside the universal scope the element type precedes the indicator and shifts the name.
                if (_Options.StyleScope != StyleScopes.Universal)
                    start = start.OffsetPoint(0, (ElementType == null ? 0 : ElementType.Length));
                // The range covers only the name, e.g. a name of header spans six columns from
                // start.
                return new SourceRange(start, start.OffsetPoint(0, (StyleName == null ? 0 : StyleName.Length)));
            }
        }
        /// <summary>
        /// With no head it generates a whole head element holding a new style element; with a head
        /// but no style it generates a style element; otherwise it returns only the rule line for
        /// the existing block. Universal scope writes indicator, name and body, e.g. '.', title and
        /// color: red give .title{ color: red }; other scopes put ElementType first, giving
        /// div.title{ color: red }.
        /// </summary>
        public string StyleCode {
            get {
                AspElementBuilder builder = new AspElementBuilder();
                HtmlElement head = AspHelper.GetHeadElement(_Doc.FileNode);
                if (head == null) {
                    HtmlElement headElement = builder.AddHtmlElement(null, "head", false, true);
                    HtmlStyleDefinition definition = new HtmlStyleDefinition();
                    definition.AddAttribute("type", "text/css");
                    if (_Options.StyleScope == StyleScopes.Universal) 
                        definition.StyleText = string.Format("\t\t\t{0}{1}{{ {2} }}\n", CssClassIndicator, _styleName, _styleValue);
                    else 
                        definition.StyleText = string.Format("\t\t\t{0}{1}{2}{{ {3} }}\n", ElementType, CssClassIndicator, _styleName, _styleValue);
                    headElement.AddNode(definition);
                    return DevExpress.SolriNex.Core.SolriNex.Language.GenerateElement(headElement);
                }

                HtmlStyleDefinition styleDefinition = AspHelper.GetStyleDefinition(_Doc.FileNode);
                if (styleDefinition == null) {
                    string whiteSpace = string.Empty;
                    // Indentation is copied from the line of the head's first child, or from the
                    // head's own line when the head is empty, so the new style element lines up
                    // with its siblings.
                    if (head.NodeCount > 0) {
                        string s = _Doc.GetLine((head.Nodes[0] as HtmlElement).StartLine);
                        whiteSpace = DevExpress.SolriNex.Core.SolriNex.StrUtil.GetLeadingWhiteSpace(s);
                    }
                    else {
                        string s = _Doc.GetLine(head.StartLine);
                        whiteSpace = DevExpress.SolriNex.Core.SolriNex.StrUtil.GetLeadingWhiteSpace(s);
                    }
                    styleDefinition = new HtmlStyleDefinition();
                    styleDefinition.AddAttribute("type", "text/css");
                    if (_Options.StyleScope == StyleScopes.Universal)
                        styleDefinition.StyleText = string.Format("\t{3}{0}{1}{{ {2} }}\n{3}", CssClassIndicator, _styleName, _styleValue, whiteSpace);
                    else
                        styleDefinition.StyleText = string.Format("\t{0}{1}{2}{{ {3} }}\n", ElementType,CssClassIndicator, _styleName, _styleValue);
                    // The trailing whitespace restores the indentation of whatever followed the
                    // insertion point.
                    return DevExpress.SolriNex.Core.SolriNex.Language.GenerateElement(styleDefinition) + whiteSpace;
                }

                string resultWhiteSpace = string.Empty;
                CssSelectorCollection selectors = AspHelper.GetCssSelectors(styleDefinition);
                if (selectors != null && selectors.Count > 0) {
                    // The new rule copies the indentation of the line holding the last existing
                    // selector.
                    CssSelector selector = selectors[selectors.Count - 1];
                    string s = _Doc.GetLine(selector.StartLine);
                    resultWhiteSpace = DevExpress.SolriNex.Core.SolriNex.StrUtil.GetLeadingWhiteSpace(s);
                    if (_Options.StyleScope == StyleScopes.Universal)
                        return string.Format("{0}{1}{2}{{ {3} }}\n", resultWhiteSpace, CssClassIndicator, _styleName, _styleValue);
                    else
                        return string.Format("{0}{1}{2}{3}{{ {4} }}\n",resultWhiteSpace, ElementType, CssClassIndicator, _styleName, _styleValue);
                }

                string str = _Doc.GetLine(styleDefinition.StartLine);
                resultWhiteSpace = DevExpress.SolriNex.Core.SolriNex.StrUtil.GetLeadingWhiteSpace(str);
                // In an empty style block the rule is indented like the style tag's line and ends
                // with that indentation again, so the text after the rule stays aligned.
                if (_Options.StyleScope == StyleScopes.Universal)
                    return string.Format("{0}{1}{2}{{ {3} }}\n{0}", resultWhiteSpace, CssClassIndicator, _styleName, _styleValue);
                else
                    return string.Format("{0}{1}{2}{3}{{ {4} }}\n{0}", resultWhiteSpace, ElementType, CssClassIndicator, _styleName, _styleValue);
            }
        }
        public string StyleValue {
            get { return _styleValue; }
        }
        public string ElementType {
            get { return _elementType; }
            set { _elementType = value; }
        }
        public abstract char CssClassIndicator {
            get;
        }
    }
    public class StyleClassDefinition : StyleDefinition {
        public StyleClassDefinition(TextDocument document)
            : base(document) { }
        public StyleClassDefinition(TextDocument document, string styleName, string styleValue, string elementType, StyleScopesOptions options)
            : base(document, styleName, styleValue, elementType, options) { }
        public override char CssClassIndicator {
            get { return '.'; }
        }
    }
    public class StyleCssClassDefinition : StyleDefinition {
        public StyleCssClassDefinition(TextDocument document)
            : base(document) { }
        /// <summary>
        /// This overload takes no options, so the style always uses the universal scope.
        /// </summary>
        public StyleCssClassDefinition(TextDocument document, string styleName, string styleValue, string elementType)
            : base(document, styleName, styleValue, elementType, null) { }
        public override char CssClassIndicator {
            get { return '.'; }
        }
    }
    public class StyleIDDefinition : StyleDefinition {
        public StyleIDDefinition(TextDocument document)
            : base(document) { }
        public StyleIDDefinition(TextDocument document, string styleName, string styleValue, string elementType, StyleScopesOptions options)
            : base(document, styleName, styleValue, elementType, options) { }
        public override char CssClassIndicator {
            get { return '#'; }
        }
    }
}
