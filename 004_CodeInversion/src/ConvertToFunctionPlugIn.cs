/*
 * Adds two editor refactorings that change a method's return kind. Convert to Function turns a
 * void method (a Basic Sub) into one that returns the type of the return expression under the
 * caret. Convert to Procedure turns a public function whose references are all call statements
 * into a void method. For each provider, CheckAvailability filters by caret position and method
 * shape, and PreparePreview works out source ranges and replacement strings, strikes the ranges
 * through and floats preview windows with the new text. HidePreview removes the preview, and Apply
 * edits the document: Convert to Function rewrites text range by range, while Convert to Procedure
 * clones the method tree, strips return values and regenerates the whole method. Preview state
 * lives in three fields shared by prepare, paint and hide, and the paint handler stays subscribed
 * from the first PreparePreview until HidePreview.
 */
using System;
using System.Collections.Generic;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;
using Constants = DevExpress.ZenmeRix.Constants;
using DevExpress.SolriNex.UserControls;
using DevExpress.ZenmeRix;
using DevExpress.Refactor.Core;
using DevExpress.Refactor;
using DevExpress.SolriNex.Common;

namespace Code_Inversion
{
    public partial class ConvertToFunctionPlugIn : StandardPlugIn
    {
        /// <summary>
        /// The leading and trailing spaces let this be pasted straight after a Basic closing
        /// parenthesis, giving for example ") As Integer".
        /// </summary>
        private const string STR_As = " As ";
        private const string STR_Function = "Function";
        private const string STR_Sub = "Sub";
        /// <summary>
        /// Compared with the full name of a resolved type: a return expression that resolves to
        /// System.Void gets System.Object as the new return type instead.
        /// </summary>
        private const string STR_SystemVoid = "System.Void";
        private const string STR_Void = "void";
        private const string STR_SystemObject = "System.Object";

        /// <summary>
        /// True while EventNexus_EditorPaintForeground is subscribed; it guards against subscribing
        /// twice when a preview is prepared again before being hidden.
        /// </summary>
        private bool _HandlingEditorForegroundPaint;
        /// <summary>
        /// Windows showing the replacement text, one per preview range; HidePreview hides them and
        /// clears the list.
        /// </summary>
        private List<CodePreviewWindow> _PreviewWindows;
        /// <summary>
        /// Ranges struck through while a preview is shown, also used as window anchors; range i
        /// pairs with preview string i.
        /// </summary>
        private List<SourceRange> _PreviewRanges;

        /// <summary>
        /// InitializeComponent creates both code providers and wires their availability, preview
        /// and apply handlers to the methods below.
        /// </summary>
        public ConvertToFunctionPlugIn()
        {
            InitializeComponent();
        }

        public override void InitializePlugIn()
        {
            base.InitializePlugIn();
        }

        public override void FinalizePlugIn()
        {
            base.FinalizePlugIn();
        }

        /// <summary>
        /// Accepts the caret only when there is no selection and it lies between the start of the
        /// return statement and the start of its expression, that is, on the return keyword or the
        /// gap after it. Empty ranges on either element are refused because no such span can be
        /// built.
        /// </summary>
        private bool IsValidCaretOnReturn(Return activeReturn, bool selectionExists, SourcePoint caret)
        {
            Expression expression = activeReturn.Expression;

            if (selectionExists || expression == null)
                return false;

            if (activeReturn.Range == SourceRange.Empty || expression.Range == SourceRange.Empty)
                return false;

            SourceRange _range = new SourceRange(activeReturn.Range.Start, expression.Range.Start);

            if (!_range.Contains(caret))
                return false;

            return true;
        }

        /// <summary>
        /// A return qualifies only if it carries a value and its parent method is void. When the
        /// caret sits inside an anonymous expression the refactoring is not offered, so a return
        /// belonging to a lambda or anonymous method is never taken as the method's own.
        /// </summary>
        private bool IsValidReturn(Return activeReturn)
        {
            Expression expression = activeReturn.Expression;

            if (expression == null)
                return false;

            LanguageElement anonymousExpression = SolriNex.Source.ActiveAnonymousExpression;

            if (anonymousExpression != null)
                return false;

            Method method = activeReturn.GetParentMethod();

            if (method == null || method.MethodType != MethodTypeEnum.Void)
                return false;

            return true;
        }

        /// <summary>
        /// The caret check runs first and is cheap; resolving the parent method only happens once
        /// the caret is on a valued return.
        /// </summary>
        private bool IsAvailableConvertToFunction(LanguageElement active, bool selectionExists, SourcePoint caret)
        {
            Return activeReturn = active as Return;

            if (activeReturn == null)
                return false;

            if (!IsValidCaretOnReturn(activeReturn, selectionExists, caret))
                return false;

            if (!IsValidReturn(activeReturn))
                return false;

            return true;
        }

        /// <summary>
        /// The caret must be on the method name or on its return type, with no selection; an empty
        /// name or type range never matches.
        /// </summary>
        private bool IsValidCaretOnMethod(Method method, bool selectionExists, SourcePoint caret)
        {
            if (selectionExists)
                return false;

            SourceRange nameRange = method.NameRange;

            if (!nameRange.IsEmpty && nameRange.Contains(caret))
                return true;

            SourceRange typeRange = method.TypeRange;

            if (!typeRange.IsEmpty && typeRange.Contains(caret))
                return true;

            return false;
        }

        /// <summary>
        /// Only public functions qualify. Methods that are virtual, override, abstract or extern,
        /// or that implement an interface member, are rejected, because their signature is tied to
        /// other declarations that this edit would leave returning a value.
        /// </summary>
        private bool IsValidTypeMethod(Method method)
        {
            if (method.Visibility != MemberVisibility.Public)
                return false;

            if (method.MethodType != MethodTypeEnum.Function)
                return false;

            if (method.IsVirtual || method.IsOverride || method.IsAbstract || method.IsExtern)
                return false;

            if (LiteModelUtils.IsInterfaceImplementedMember(method))
                return false;

            return true;
        }

        private bool IsValidMethod(Method method)
        {
            if (!IsValidTypeMethod(method))
                return false;

            LanguageElement parent = method.GetParentClassInterfaceStructOrModule();

            if (parent == null)
                return false;

            // This reference search runs on every availability check; the procedure provider is
            // the one registered with SupportsAsyncMode set to true.
            IElementCollection references = method.FindAllReferences();

            if (references == null)
                return false;

            // Every reference must be a stand-alone call statement, so no caller uses the result
            // that is being dropped. A method with no references passes. References across the
            // whole solution are searched.
            foreach (IElement reference in references)
            {
                if (!(reference is IMethodCallStatement))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Availability needs, in order, a method at or around the active element, a caret on its
        /// name or type, and a method that passes the type and reference checks.
        /// </summary>
        private bool IsAvailableConvertToProcedure(LanguageElement active, bool selectionExists, SourcePoint caret)
        {
            Method method = GetActiveMethod(active);

            if (method == null)
                return false;

            if (!IsValidCaretOnMethod(method, selectionExists, caret))
                return false;

            if (!IsValidMethod(method))
                return false;

            return true;
        }

        /// <summary>
        /// Returns the element itself when it is a method, otherwise its enclosing method, or null
        /// when there is none.
        /// </summary>
        private Method GetActiveMethod(LanguageElement element)
        {
            if (element == null)
                return null;

            if (element is Method)
                return (Method)element;

            return element.GetParentMethod();
        }

        /// <summary>
        /// Builds the return type text from what the return expression resolves to. A type
        /// reference expression is regenerated in the active language; a type element is written as
        /// its name without namespace, with System.Void replaced by System.Object. Anything else
        /// resolves to empty. With isNeedSelect the text is wrapped in caret and block-anchor
        /// commands so it ends up selected after insertion, and in Basic " As " is prefixed, e.g. "
        /// As Integer".
        /// </summary>
        private string GetNameType(Return activeReturn, bool isNeedSelect)
        {
            Expression expression = activeReturn.Expression;

            if (expression == null)
                return string.Empty;

            string text = string.Empty;
            IElement element = expression.Resolve(ParserServices.SourceTreeResolver);

            if (element == null)
                return string.Empty;

            if (element is ITypeReferenceExpression)
            {
                TypeReferenceExpression newTypeReference = SourceModelUtils.CreateTypeReferenceExpression(element);
                text = SolriNex.Language.GenerateElement(newTypeReference);
            }
            else if (element is ITypeElement)
            {
                if (element.FullName == STR_SystemVoid)
                {
                    ElementBuilder eb = SolriNex.Language.GetActiveElementBuilder();
                    TypeReferenceExpression newTypeReference = eb.BuildTypeReference(STR_SystemObject);
                    text = SolriNex.Language.GenerateElement(newTypeReference);
                }
                else
                    text = SolriNex.Source.StripNamespace((ITypeElement)element);
            }

            if (string.IsNullOrEmpty(text))
                return string.Empty;

            if (isNeedSelect)
                text = Constants.TextCommands.Caret + text + Constants.TextCommands.BlockAnchor;

            if (SolriNex.Language.IsBasic)
                return STR_As + text;

            return text;
        }

        /// <summary>
        /// Returns the full name of the type the return expression resolves to, or empty when it
        /// does not resolve to a type element.
        /// </summary>
        private string GetFullNameType(Return activeReturn, bool isNeedSelect)
        {
            Expression expression = activeReturn.Expression;

            if (expression == null)
                return string.Empty;

            ITypeElement type = expression.Resolve(ParserServices.SourceTreeResolver) as ITypeElement;

            if (type == null)
                return string.Empty;

            return type.FullName;
        }

        /// <summary>
        /// Zero-width range at the start of the return statement; it is paired with the marker
        /// command so a marker is dropped there.
        /// </summary>
        private SourceRange GetMarkerRange(Return activeReturn)
        {
            return new SourceRange(activeReturn.Range.Start, activeReturn.Range.Start);
        }

        /// <summary>
        /// In C# this is the range of the written return type, such as "void". A Basic Sub has no
        /// type reference, so an insertion point after the parameters is returned instead.
        /// </summary>
        private SourceRange GetTypeRnage(Method method)
        {
            TypeReferenceExpression returnType = method.MemberTypeReference;

            if (returnType == null)
            {
                if (SolriNex.Language.IsBasic)
                {
                    // A Basic Sub has no As clause, so this is a zero-width insertion point just
                    // past the closing parenthesis, where " As Type" goes.
                    SourcePoint samp = method.ParamCloseRange.End;
                    return new SourceRange(samp, samp);
                }

                // An empty range is skipped by ChangeDocument and stops the loops in
                // InvalidatePreviews and the paint handler.
                return SourceRange.Empty;
            }

            return returnType.Range;
        }

        private SourceRange GetRangeStartSub(Method method)
        {
            return method.MethodKeyWordRange;
        }

        /// <summary>
        /// Covers the last three characters of the method, which for a Sub is the "Sub" of its
        /// closing "End Sub"; it is used only when converting a Sub, and is replaced by "Function".
        /// </summary>
        private SourceRange GetRangeEndSub(Method method)
        {
            SourcePoint end = method.Range.End;
            SourcePoint start = end;
            start.Offset = start.Offset - 3; // "End Sub" or "End Function"
            return new SourceRange(start, end);
        }

        /// <summary>
        /// Range order must match the string lists: marker, type, then in Basic the Sub keyword and
        /// the closing keyword. Insert mode yields 2 ranges in C# and 4 in Basic, preview mode 1
        /// and 2. Returns null when the return has no parent method.
        /// </summary>
        private List<SourceRange> GetRefactoringRanges(Return activeReturn, bool isForInsert)
        {
            List<SourceRange> ranges = new List<SourceRange>();

            if (isForInsert)
            {
                SourceRange markerRange = GetMarkerRange(activeReturn);
                ranges.Add(markerRange);
            }

            Method method = activeReturn.GetParentMethod();

            if (method == null)
                return null;

            SourceRange typeRange = GetTypeRnage(method);
            ranges.Add(typeRange);

            if (SolriNex.Language.IsBasic)
            {
                SourceRange startRange = GetRangeStartSub(method);
                ranges.Add(startRange);

                if (isForInsert)
                {
                    SourceRange endRange = GetRangeEndSub(method);
                    ranges.Add(endRange);
                }
            }

            return ranges;
        }

        private List<string> GetRefactoringStringsForInsert(Return activeReturn)
        {
            List<string> strings = new List<string>();
            // The marker command, inserted at the return statement, leaves an editor marker where
            // the refactoring started.
            strings.Add(Constants.TextCommands.Marker);

            string nameType = GetNameType(activeReturn, true);
            strings.Add(nameType);

            if (SolriNex.Language.IsBasic)
            {
                // Added twice, once for the opening Sub keyword and once for the Sub of "End Sub",
                // matching the two Basic ranges.
                strings.Add(STR_Function);
                strings.Add(STR_Function);
            }

            return strings;
        }

        /// <summary>
        /// Same order as the insert strings but without the marker entry and without the selection
        /// commands, since preview windows show plain text.
        /// </summary>
        private List<string> GetRefactoringStringsForPreview(Return activeReturn)
        {
            List<string> strings = new List<string>();

            string nameType = GetNameType(activeReturn, false);
            strings.Add(nameType);

            if (SolriNex.Language.IsBasic)
                strings.Add(STR_Function);

            return strings;
        }

        /// <summary>
        /// Works on a cloned tree: every Return under the element loses its expression, recursing
        /// depth first. A final return that is the method's last direct child is then removed,
        /// since a void method needs none at its end. Returns nested deeper keep their bare form.
        /// </summary>
        private void ChangeReturnsInMethod(LanguageElement element)
        {
            if (element is Return)
                ((Return)element).Expression = null;

            NodeList nodes = element.Nodes;

            if (nodes == null)
                return;

            foreach(LanguageElement node in nodes)
            {
                if (node != null)
                    ChangeReturnsInMethod(node);
            }

            // Nodes are counted after the recursion; the recursion itself removes nothing from
            // this list.
            int last = nodes.Count;          

            if (element is Method && last > 0)
            {
                LanguageElement node = nodes[last - 1] as LanguageElement;

                if (!(node is Return))
                    return;

                nodes.RemoveAt(last - 1);
            }
        }

        /// <summary>
        /// Collects the ranges of every return value under the element, without descending into a
        /// Return's own children; these are struck through in the procedure preview.
        /// </summary>
        private List<SourceRange> GetRangeReturnsExpressions(LanguageElement element)
        {
            List<SourceRange> ranges = new List<SourceRange>();

            if (element != null)
            {
                if (element is Return)
                {
                    Expression expression = ((Return)element).Expression;

                    if (expression != null)
                        ranges.Add(expression.Range);
                }
                else if (element.Nodes != null && element.NodeCount > 0)
                {
                    foreach(LanguageElement node in element.Nodes)
                    {
                        List<SourceRange> expressionRanges = GetRangeReturnsExpressions(node);
                        ranges.AddRange(expressionRanges);
                    }
                }
            }

            return ranges;
        }

        private string GetStringConvertToProcedure(Method method)
        {
            if (SolriNex.Language.IsBasic)
                return STR_Sub;

            return STR_Void;
        }

        /// <summary>
        /// From the end of the closing parenthesis to the end of the return type, so in Basic it
        /// covers the whole " As Integer" clause.
        /// </summary>
        private SourceRange GetAsTypeRnage(Method method)
        {
            SourcePoint start = method.ParamCloseRange.End;
            SourcePoint end = GetTypeRnage(method).End;
            return new SourceRange(start, end);
        }

        /// <summary>
        /// The first range is where the "Sub" or "void" preview window is anchored; the rest are
        /// struck through only, since the preview shows a single window.
        /// </summary>
        private List<SourceRange> GetRefactoringRangesConvertToProcedure(Method method)
        {
            List<SourceRange> ranges = new List<SourceRange>();

            if (SolriNex.Language.IsBasic)
            {
                SourceRange startRange = GetRangeStartSub(method);
                SourceRange asRange = GetAsTypeRnage(method);
                ranges.Add(startRange);
                ranges.Add(asRange);
            }
            else
            {
                SourceRange typeRange = GetTypeRnage(method);
                ranges.Add(typeRange);
            }

            List<SourceRange> expressionRanges = GetRangeReturnsExpressions(method);
            ranges.AddRange(expressionRanges);

            return ranges;
        }

        /// <summary>
        /// Wraps the first occurrence of the method name in caret and block-anchor commands so the
        /// name is selected after insertion. The end index is inclusive: for "public void Foo()"
        /// and "Foo", start is 12 and end is 14.
        /// </summary>
        private string CorrectTextChange(string text, string name)
        {
            int start = text.IndexOf(name);
            int end = start + name.Length - 1;

            string newName = Constants.TextCommands.Caret + name + Constants.TextCommands.BlockAnchor;

            text = SolriNex.StrUtil.RemoveText(text, start, end);
            text = SolriNex.StrUtil.PasteText(text, start, newName);

            // The trailing line break is dropped because the text replaces exactly the old
            // method's range.
            text = SolriNex.StrUtil.RemoveLastLineTerminator(text);

            return text;
        }

        /// <summary>
        /// Replaces one range with text; an empty range or an empty string leaves the document
        /// untouched.
        /// </summary>
        private void ChangeDocument(SourceRange range, string text, TextDocument document)
        {
            if (range.IsEmpty)
                return;

            if (string.IsNullOrEmpty(text))
                return;

            document.DeleteText(range);
            // Insertion goes through the text-expansion engine, which acts on the marker, caret
            // and block-anchor commands placed in the text. It does not format: re-indenting the
            // line would move the ranges that ApplyChanges took before the first edit.
            SolriNex.TextExpansions.Insert(document, range.Start, text, false, false);
        }

        /// <summary>
        /// Ranges and strings are paired by index, and nothing is changed when their counts differ.
        /// Every range is computed from the tree before the first edit, and the edits run in list
        /// order.
        /// </summary>
        private void ApplyChanges(List<SourceRange> ranges, List<string> strings, TextDocument document)
        {
            if (ranges.Count != strings.Count)
                return;
            
            for(int i = 0; i < ranges.Count; i++)
                ChangeDocument(ranges[i], strings[i], document);
        }

        /// <summary>
        /// Text edits only: the return type and, in Basic, the Sub keywords are rewritten in place,
        /// and the method tree is not regenerated.
        /// </summary>
        private void ConvertToFunction(LanguageElement active, TextDocument document)
        {
            Return activeReturn = active as Return;

            if (activeReturn == null)
                return;

            List<SourceRange> ranges = GetRefactoringRanges(activeReturn, true);

            if (ranges == null || ranges.Count == 0)
                return;

            List<string> strings = GetRefactoringStringsForInsert(activeReturn);

            if (strings == null || strings.Count == 0)
                return;

            ApplyChanges(ranges, strings, document);
        }

        /// <summary>
        /// Deletes the whole old method and inserts the generated text of the new one at the same
        /// start point.
        /// </summary>
        private void ReplaceMethod(Method oldMethod, Method newMethod, TextDocument document)
        {
            SourceRange oldMethodRange = oldMethod.Range;

            if (oldMethodRange.IsEmpty)
                return;

            string oldMethodName = oldMethod.Name;

            string newText = SolriNex.Language.GenerateElement(newMethod);

            if (string.IsNullOrEmpty(newText))
                return;

            newText = CorrectTextChange(newText, oldMethodName);

            document.DeleteText(oldMethodRange);
            SolriNex.TextExpansions.Insert(document, oldMethodRange.Start, newText, false, true);
        }

        /// <summary>
        /// The method is cloned so the parsed tree of the open document is not changed; the clone
        /// is made void, its returns are stripped and it is regenerated as text.
        /// </summary>
        private void ConvertToProcedure(LanguageElement element, TextDocument document)
        {
            Method oldMethod = GetActiveMethod(element);

            if (oldMethod == null)
                return;

            Method newMethod = oldMethod.Clone() as Method;

            if (newMethod == null)
                return;

            newMethod.MethodType = MethodTypeEnum.Void;
            ChangeReturnsInMethod(newMethod);
            ReplaceMethod(oldMethod, newMethod, document);
        }

        private void cpConvertToFunction_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea)
        {
            ea.Available = IsAvailableConvertToFunction(ea.Element, ea.Selection.Exists, ea.Caret);
        }

        private void cpConvertToFunction_Apply(object sender, ApplyContentEventArgs ea)
        {
            ConvertToFunction(ea.Element, ea.TextDocument);
        }

        private void cpConvertToFunction_PreparePreview(object sender, PrepareContentPreviewEventArgs ea)
        {
            PreparePreviewConvertToFunction(ea.Element, ea.TextView);
        }

        private void cpConvertToFunction_HidePreview(object sender, HideContentPreviewEventArgs ea)
        {
            HidePreview(ea.TextView);
        }

        /// <summary>
        /// The provider is offered only when IsAvailableConvertToProcedure accepts the active
        /// element and caret.
        /// </summary>
        private void cpConvertToProcedure_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea)
        {
            ea.Available = IsAvailableConvertToProcedure(ea.Element, ea.Selection.Exists, ea.Caret);
        }

        private void cpConvertToProcedure_Apply(object sender, ApplyContentEventArgs ea)
        {
            ConvertToProcedure(ea.Element, ea.TextDocument);
        }

        private void cpConvertToProcedure_PreparePreview(object sender, PrepareContentPreviewEventArgs ea)
        {
            PreparePreviewConvertToProcedure(ea.Element, ea.TextView);
        }

        private void cpConvertToProcedure_HidePreview(object sender, HideContentPreviewEventArgs ea)
        {
            HidePreview(ea.TextView);
        }

        /// <summary>
        /// The strings are computed before the ranges so both follow the same language order;
        /// ranges are stored for the paint handler and window placement.
        /// </summary>
        private void PreparePreviewConvertToFunction(LanguageElement element, TextView textView)
        {
            Return activeReturn = element as Return;

            if (activeReturn == null)
                return;

            List<string> previewStrings = GetRefactoringStringsForPreview(activeReturn);

            _PreviewRanges = GetRefactoringRanges(activeReturn, false);

            if (!_HandlingEditorForegroundPaint)
            {
                _HandlingEditorForegroundPaint = true;
                EventNexus.EditorPaintForeground += EventNexus_EditorPaintForeground;
            }

            // Repaints the areas of the new ranges so the strike-through appears.
            InvalidatePreviews(textView);
            CreatePreviewWindows(textView, previewStrings);
        }

        /// <summary>
        /// Shows a single window with "Sub" or "void" at the first range and strikes through the
        /// old type and every return value.
        /// </summary>
        private void PreparePreviewConvertToProcedure(LanguageElement element, TextView textView)
        {
            Method method = GetActiveMethod(element);

            if (method == null)
                return;

            string previewString = GetStringConvertToProcedure(method);

            _PreviewRanges = GetRefactoringRangesConvertToProcedure(method);

            if (!_HandlingEditorForegroundPaint)
            {
                _HandlingEditorForegroundPaint = true;
                EventNexus.EditorPaintForeground += EventNexus_EditorPaintForeground;
            }

            InvalidatePreviews(textView);
            CreatePreviewWindows(textView, previewString);
        }

        /// <summary>
        /// Hides every window, repaints the preview areas while the ranges are still set, then
        /// clears state and unsubscribes the paint handler, so painting stops.
        /// </summary>
        private void HidePreview(TextView textView)
        {
            if (_PreviewWindows != null)
            {
                for (int i = 0; i < _PreviewWindows.Count; i++)
                {
                    CodePreviewWindow window = _PreviewWindows[i];
                    if (window != null)
                    {
                        window.HidePreview();
                        window = null;
                    }
                }
            }

            InvalidatePreviews(textView);

            _PreviewWindows = null;
            _PreviewRanges = null;

            if (_HandlingEditorForegroundPaint)
            {
                _HandlingEditorForegroundPaint = false;
                EventNexus.EditorPaintForeground -= EventNexus_EditorPaintForeground;
            }
        }

        /// <summary>
        /// Creates one window per range, anchored at the range's top line; nothing is shown when
        /// the string and range counts differ.
        /// </summary>
        private void CreatePreviewWindows(TextView textView, List<string> previewStrings)
        {
            if (previewStrings.Count != _PreviewRanges.Count)
                return;

            _PreviewWindows = new List<CodePreviewWindow>();

            for(int i = 0; i < previewStrings.Count; i++)
            {
                CodePreviewWindow window = new CodePreviewWindow(textView, _PreviewRanges[i].Top);
                window.AddCode(previewStrings[i]);
                window.ShowPreview();
                _PreviewWindows.Add(window);
            }
        }

        /// <summary>
        /// Uses only the first range, which for the procedure conversion is the keyword or type
        /// being replaced.
        /// </summary>
        private void CreatePreviewWindows(TextView textView, string previewString)
        {
            _PreviewWindows = new List<CodePreviewWindow>();
            CodePreviewWindow window = new CodePreviewWindow(textView, _PreviewRanges[0].Top);
            window.AddCode(previewString);
            window.ShowPreview();
            _PreviewWindows.Add(window);
        }

        /// <summary>
        /// Invalidates each preview range grown by two space widths sideways and one line height
        /// vertically, so the strike-through and nearby pixels are redrawn. The loop stops at the
        /// first empty range.
        /// </summary>
        private void InvalidatePreviews(TextView textView)
        {
            if (_PreviewRanges == null)
                return;

            foreach (SourceRange range in _PreviewRanges)
            {
                if (range.IsEmpty)
                    return;

                int inflateX = textView.SpaceWidth * 2;
                int inflateY = textView.LineHeight;

                System.Drawing.Rectangle bounds = textView.GetRectangleFromRange(range);
                bounds.Inflate(inflateX, inflateY);
                textView.Invalidate(bounds);
            }
        }

        /// <summary>
        /// Runs on every foreground paint while subscribed and draws a strike-through over each
        /// preview range, stopping at the first empty one.
        /// </summary>
        private void EventNexus_EditorPaintForeground(EditorPaintEventArgs ea)
        {
            foreach (SourceRange range in _PreviewRanges)
            {
                if (range.IsEmpty)
                    return;

                using (StrikeThrough st = new StrikeThrough())
                {
                    st.TextView = ea.TextView;
                    st.FillColor = Constants.PreviewColors.StrikeThrough;
                    st.Range = range;
                    st.Paint(ea.Graphics);
                }
            }
        }
    }
}
