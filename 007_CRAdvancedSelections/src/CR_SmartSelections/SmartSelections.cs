/*
 * The plugin hooks the IDE's Copy and Cut commands so that, when nothing is selected, it first
 * selects the code element under the caret. It also offers two actions: one replaces the word or
 * element at the caret with clipboard text, and one toggles single-line comments on the selected
 * lines. All selection work goes through the three-argument SmartSelect. It reads the text around
 * the caret through GetIdentifier, GetWord and GetPosition, and the parser's active element, then
 * picks a range. Options load lazily through the Options property and reload on OptionsChanged.
 * Comment toggling uses the active language's comment prefix and edits each non-empty line inside
 * one undo unit.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.ComponentModel;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;
using DocumentElement = DevExpress.SolriNex.StructuralParser.LanguageElement;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.Extensions;
using DevExpress.SolriNex.Diagnostics.Templates;
using DevExpress.SolriNex.Menus;

namespace CR_SmartSelections {
    public class SmartSelections : StandardPlugIn {
        /// <summary>
        /// Tested as a bit flag against the file's source-control status; when the bit is clear,
        /// the file is checked out before any text is changed.
        /// </summary>
        const int SccStatusCheckedOut = 2;
        DevExpress.SolriNex.Core.Action cmdPasteReplaceWord;
        DevExpress.SolriNex.Core.Action cmdCommentToggle;
        ActionHint actHntPasteReplace;
        ActionHint actHntSmartCut;
        ActionHint actHntSmartCopy;
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Cached options; null until the Options getter first loads them, and replaced whenever
        /// OptionsChanged fires.
        /// </summary>
        SelectionOptions _Options;
        /// <summary>
        /// InitializeComponent must run first, because LoadUserInterfaceText assigns to the actions
        /// and hints that it creates.
        /// </summary>
        public SmartSelections() {
            InitializeComponent();
            LoadUserInterfaceText();
        }

        /// <summary>
        /// Replaces the designer's literal texts with localized ones; the second argument is the
        /// fallback text, and the action and its hint share one key for Paste Replace.
        /// </summary>
        private void LoadUserInterfaceText() {
            cmdPasteReplaceWord.ButtonText = DevExpress.ZenmeRix.Localization.Loc.GetString(441, "Paste Replace");
            cmdPasteReplaceWord.Description = DevExpress.ZenmeRix.Localization.Loc.GetString(442, "Replaces the word at the cursor with the contents of the clipboard.");
            actHntSmartCut.Text = DevExpress.ZenmeRix.Localization.Loc.GetString(443, "Smart Cut");
            actHntPasteReplace.Text = DevExpress.ZenmeRix.Localization.Loc.GetString(441, "Paste Replace");
            actHntSmartCopy.Text = DevExpress.ZenmeRix.Localization.Loc.GetString(444, "Smart Copy");
        }

        /// <summary>
        /// Creates the actions and hints inside the components container. Inside the
        /// BeginInit/EndInit pairs it sets their properties and wires the Execute,
        /// CheckAvailability, OptionsChanged and CommandExecuting handlers.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SmartSelections));
            this.cmdPasteReplaceWord = new DevExpress.SolriNex.Core.Action(this.components);
            this.cmdCommentToggle = new DevExpress.SolriNex.Core.Action(this.components);
            this.actHntSmartCut = new DevExpress.SolriNex.PlugInCore.ActionHint(this.components);
            this.actHntPasteReplace = new DevExpress.SolriNex.PlugInCore.ActionHint(this.components);
            this.actHntSmartCopy = new DevExpress.SolriNex.PlugInCore.ActionHint(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.cmdPasteReplaceWord)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cmdCommentToggle)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.actHntSmartCut)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.actHntPasteReplace)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.actHntSmartCopy)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // cmdPasteReplaceWord
            // 
            this.cmdPasteReplaceWord.ActionName = "PasteReplaceWord";
            this.cmdPasteReplaceWord.ButtonText = "Paste Replace";
            this.cmdPasteReplaceWord.CommonMenu = DevExpress.SolriNex.Menus.VsCommonBar.None;
            this.cmdPasteReplaceWord.Description = "Replaces the word at the cursor with the contents of the clipboard.";
            this.cmdPasteReplaceWord.Image = ((System.Drawing.Bitmap)(resources.GetObject("cmdPasteReplaceWord.Image")));
            this.cmdPasteReplaceWord.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            this.cmdPasteReplaceWord.Execute += new DevExpress.SolriNex.Core.CommandExecuteEventHandler(this.cmdPasteReplaceWord_Execute);
            this.cmdPasteReplaceWord.CheckAvailability += new DevExpress.SolriNex.Core.CheckActionAvailabilityEventHandler(this.cmdPasteReplaceWord_CheckAvailability);
            // 
            // cmdCommentToggle
            // 
            this.cmdCommentToggle.ActionName = "SelectionComment";
            this.cmdCommentToggle.ButtonText = "Comment Selection";
            this.cmdCommentToggle.CommonMenu = DevExpress.SolriNex.Menus.VsCommonBar.None;
            this.cmdCommentToggle.Description = "Comments or uncomments the selection";
            this.cmdCommentToggle.Image = ((System.Drawing.Bitmap)(resources.GetObject("cmdCommentToggle.Image")));
            this.cmdCommentToggle.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            this.cmdCommentToggle.Execute += new DevExpress.SolriNex.Core.CommandExecuteEventHandler(this.cmdCommentToggle_Execute);
            // 
            // actHntSmartCut
            // 
            this.actHntSmartCut.Color = System.Drawing.Color.LightSeaGreen;
            this.actHntSmartCut.DisplayLimit = 4;
            this.actHntSmartCut.Feature = "Clipboard Ops";
            this.actHntSmartCut.OptionsPath = null;
            this.actHntSmartCut.ResetDisplayCountOnStartup = false;
            this.actHntSmartCut.Text = "Smart Cut";
            // 
            // actHntPasteReplace
            // 
            this.actHntPasteReplace.Color = System.Drawing.Color.OrangeRed;
            this.actHntPasteReplace.DisplayLimit = 4;
            this.actHntPasteReplace.Feature = "Clipboard Ops";
            this.actHntPasteReplace.OptionsPath = null;
            this.actHntPasteReplace.ResetDisplayCountOnStartup = false;
            this.actHntPasteReplace.Text = "Paste Replace";
            // 
            // actHntSmartCopy
            // 
            this.actHntSmartCopy.Color = System.Drawing.Color.LightSeaGreen;
            this.actHntSmartCopy.DisplayLimit = 4;
            this.actHntSmartCopy.Feature = "Clipboard Ops";
            this.actHntSmartCopy.OptionsPath = null;
            this.actHntSmartCopy.ResetDisplayCountOnStartup = false;
            this.actHntSmartCopy.Text = "Smart Copy";
            // 
            // SmartSelections
            // 
            this.OptionsChanged += new DevExpress.SolriNex.Core.OptionsChangedEventHandler(this.SmartSelections_OptionsChanged);
            this.CommandExecuting += new DevExpress.SolriNex.Core.CommandExecutingEventHandler(this.SmartSelections_CommandExecuting);
            ((System.ComponentModel.ISupportInitialize)(this.cmdPasteReplaceWord)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cmdCommentToggle)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.actHntSmartCut)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.actHntPasteReplace)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.actHntSmartCopy)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

        }

        /// <summary>
        /// No work here; handlers are wired in the constructor and options load on first access.
        /// </summary>
        public override void InitializePlugIn() {
        }
        public override void FinalizePlugIn() {
        }

        /// <summary>
        /// SendShortcutToIDE stays true on the early returns, so with no view or no selection the
        /// key press goes on to the IDE. It is cleared only once this handler takes over.
        /// </summary>
        private void cmdCommentToggle_Execute(DevExpress.SolriNex.Core.ExecuteEventArgs ea) {
            SolriNex.Key.SendShortcutToIDE = true;
            TextView view = SolriNex.TextViews.Active;
            if (view == null)
                return;
            TextViewSelection selection = view.Selection;
            if (!selection.Exists)
                return;
            SolriNex.Key.SendShortcutToIDE = false;
            // Extending before reading Text makes the commented test and the per-line edits see
            // complete lines, so prefixes land at line columns rather than mid-selection.
            selection.ExtendToWholeLines();
            string text = selection.Text;
            // Source updates and the parent undo unit nest, so all per-line inserts or deletes
            // become one undo step. The finally blocks commit and close them even if an edit
            // throws.
            SolriNex.Source.BeginUpdate();
            try {
                DevExpress.SolriNex.Interop.OLE.Helpers.ParentUndoUnit parentUndoUnit = SolriNex.UndoStack.OpenParentUnit("Comment Toggle", true);
                try {
                    DevExpress.SolriNex.StructuralParser.SourceFile sourceFile = view.FileNode as DevExpress.SolriNex.StructuralParser.SourceFile;
                    // Checks the file out before editing, so the edits below apply to a
                    // checked-out file.
                    if (sourceFile != null && SCCUtils.FileIsUnderSourceControl(sourceFile)) {
                        Microsoft.VisualStudio.Shell.Interop.__SccStatus sccStatus = (Microsoft.VisualStudio.Shell.Interop.__SccStatus)SCCUtils.GetFileSccStatus(sourceFile);
                        if (((int)sccStatus & SccStatusCheckedOut) != SccStatusCheckedOut) {
                            NodeList nodes = new NodeList();
                            nodes.Add(sourceFile);
                            SCCUtils.CheckOutFiles(nodes, true);
                        }
                    }

                    // The prefix is removed only when every non-empty line already starts with it
                    // and the text is not an XML doc comment. A mixed selection is therefore
                    // commented.
                    if (IsCommented(text))
                        UncommentSelection(selection);
                    else
                        CommentSelection(selection);
                    // Line lengths changed during the edits, so the selection is widened to whole
                    // lines again and its range is re-applied.
                    selection.ExtendToWholeLines();
                    SourceRange range = selection.Range;
                    selection.Set(range);
                } finally {
                    if (parentUndoUnit != null)
                        SolriNex.UndoStack.CommitParentUnit(parentUndoUnit, true);
                }
            } finally {
                SolriNex.Source.EndUpdate();
            }
            // Reached only when a selection existed, so early returns are not reported as feature
            // use.
            EventNexus.OnFeatureInvoked("Selection Tools", "Comment Toggle");
        }

        /// <summary>
        /// Picks the target through SmartSelect with the clipboard text, deletes that selection,
        /// inserts the clipboard text at its start and formats the inserted range. The undo update
        /// and the text expansion bracket everything as one step and are closed in finally even if
        /// the caret is null.
        /// </summary>
        private void cmdPasteReplaceWord_Execute(DevExpress.SolriNex.Core.ExecuteEventArgs ea) {
            TextDocument doc = SolriNex.Documents.ActiveTextDocument;
            if (doc == null)
                return;
            SolriNex.UndoStack.BeginUpdate("Paste replace");
            SolriNex.TextExpansions.BeginExpansion();
            try {
                string text = SolriNex.Clipboard.GetText();
                EnvDTE.EditPoint caret = SolriNex.Caret.Active;
                if (caret != null) {
                    SmartSelect(text);
                    SourceRange selectionRange = doc.ActiveView.Selection.Range;
                    SourcePoint selStart = selectionRange.Start;
                    // The start point is taken before deletion so the paste lands where the
                    // removed text began.
                    doc.DeleteText(selectionRange);
                    SourceRange pasteRange = SolriNex.TextExpansions.Insert(doc, selStart, text, false);
                    doc.Format(pasteRange, true);
                    actHntPasteReplace.PointToCaret();
                }
            } finally {
                SolriNex.UndoStack.EndUpdate();
                SolriNex.TextExpansions.EndExpansion();
            }

        }

        /// <summary>
        /// The action is offered only when options are enabled and the clipboard holds non-empty
        /// text.
        /// </summary>
        private void cmdPasteReplaceWord_CheckAvailability(DevExpress.SolriNex.Core.CheckActionAvailabilityEventArgs ea) {
            ea.Available = IsPasteReplaceAvailable();
        }

        /// <summary>
        /// For Edit.Copy and Edit.Cut it tries a smart selection, which does nothing if a selection
        /// already exists or the editor lacks focus. Other commands, and a disabled option set, are
        /// ignored.
        /// </summary>
        private void SmartSelections_CommandExecuting(DevExpress.SolriNex.Core.CommandExecutingEventArgs ea) {
            if (!this.Options.Enabled)
                return;
            if (ea.CommandName == "Edit.Copy") {
                SmartSelect(actHntSmartCopy, "Smart copy place logical blocks of code onto the clipboard in a single keystroke.");
            } else if (ea.CommandName == "Edit.Cut") {
                SmartSelect(actHntSmartCut, "Smart cut place logical blocks of code onto the clipboard in a single keystroke.");
            }
        }
        void CommentSelection() {
            SolriNex.Command.Execute("Edit.CommentSelection");
        }
        /// <summary>
        /// Element types rejected here never get a full-block selection; SmartSelect then falls to
        /// its last branch, which selects a word or a variable's range. Example: with the caret in
        /// a switch, SelectWord runs.
        /// </summary>
        private bool ElementCanBeBlockSelected(LanguageElement element) {
            if (element.ElementType == LanguageElementType.Variable)
                return false;
            if (element.ElementType == LanguageElementType.Namespace)
                return false;
            if (element.ElementType == LanguageElementType.Condition)
                return false;
            if (element.ElementType == LanguageElementType.CaseFragment)
                return false;
            if (element.ElementType == LanguageElementType.Switch)
                return false;
            if (element.ElementType == LanguageElementType.Type)
                return false;
            if (element.ElementType == LanguageElementType.Named)
                return false;
            // Inside a method or property, type references, invocations and implicitly typed
            // variables are also kept from block selection.
            if ((element.GetMethod() != null) || (element.GetProperty() != null)) {
                if (element.ElementType == LanguageElementType.TypeReferenceExpression)
                    return false;
                if (element.ElementType == LanguageElementType.ImplicitVariable)
                    return false;
                if (element.ElementType == LanguageElementType.MethodCallExpression)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// The left scan excludes '.', so only the last name segment left of the caret is gathered.
        /// The right scan accepts dots, so a qualified tail is kept. Example: caret in
        /// "Foo.Ba|r.Baz" gives "Bar.Baz" with a left count of 2.
        /// </summary>
        bool IsLeftSideIdentifierChar(char ch) {
            return Char.IsLetterOrDigit(ch) || (ch == '_');
        }
        bool IsRightSideIdentifierChar(char ch) {
            return Char.IsLetterOrDigit(ch) || (ch == '_') || (ch == '.');
        }

        /// <summary>
        /// Matches when the point equals either the element's start or its end, so a caret at
        /// either boundary of a block counts.
        /// </summary>
        private bool NodeStartsAt(LanguageElement element, int line, int offset) {
            if (element == null)
                return false;
            if ((element.StartLine == line && element.StartOffset == offset) ||
               (element.EndLine == line && element.EndOffset == offset))
                return true;
            return false;
        }

        private void SmartSelect() {
            SmartSelect(null, String.Empty, String.Empty);
        }
        /// <summary>
        /// An empty string rather than null for the replacement text makes SmartSelect's paste
        /// branch trim it to nothing and skip the quick path.
        /// </summary>
        private void SmartSelect(ActionHint actionHint, string actionDescription) {
            // Called from SmartSelections_CommandExecuting.
            SmartSelect(actionHint, String.Empty, actionDescription);
        }
        /// <summary>
        /// Clipboard text may be null, in which case SmartSelect skips the paste branch entirely.
        /// </summary>
        private void SmartSelect(string replacementText) {
            // Called from cmdPasteReplaceWord_Execute.
            SmartSelect(null, replacementText, String.Empty);
        }
        /// <summary>
        /// True only for a member's declared type reference when the member sits directly in a type
        /// and has no visibility range. SmartSelect then selects the whole member instead of just
        /// the type name.
        /// </summary>
        private bool NeedToSelectMember(LanguageElement element) {
            LanguageElement parent = element.Parent;
            if (!(parent is Member))
                return false;
            if (!ElementFilters.IsType(parent.Parent))
                return false;
            Member member = (Member)parent;
            if (!member.VisibilityRange.IsEmpty)
                return false;
            return element is TypeReferenceExpression && member.MemberTypeReference == element;
        }
        /// <summary>
        /// Widens a type reference to a nullable parent type reference, so a caret on the inner
        /// type of a nullable form selects the whole nullable reference.
        /// </summary>
        private bool NeedToSelectParent(LanguageElement element, LanguageElement parent) {
            if (element == null || parent == null)
                return false;
            if (element is TypeReferenceExpression && parent is TypeReferenceExpression && ((TypeReferenceExpression)parent).IsNullable)
                return true;
            return false;
        }
        /// <summary>
        /// True only when the element itself is a nullable type reference.
        /// </summary>
        private bool NeedToSelectElement(LanguageElement element) {
            if (element == null)
                return false;
            TypeReferenceExpression expression = element as TypeReferenceExpression;
            return expression != null && expression.IsNullable;
        }
        /// <summary>
        /// Does nothing if the editor lacks focus, a selection already exists, or the feature tied
        /// to the hint may not run. Otherwise a quick path for single-word paste text runs first.
        /// Then element-based selection runs, and the result may be widened with whitespace.
        /// </summary>
        void SmartSelect(ActionHint actionHint, string replacementText, string actionDescription) {
            if (!SolriNex.Editor.HasFocus)
                return;
            if (SolriNex.Selection.Exists)
                return;
            if (actionHint != null) {
                // The feature is built from the hint's text and description so the framework can
                // decide whether it may run; only the copy and cut paths pass a hint.
                StandardFeature feature = new StandardFeature(actionHint.Text, actionDescription, SolriNex.Options.GetFullName(typeof(OptSmartSelections)), FeatureProduct.All);
                if (!SolriNex.Feature.CanExecuteFeature(feature))
                    return;
            }
            ITextView view = ActiveView;
            LanguageElement context = SolriNex.Source.Active;
            if (replacementText != null) {
                // After trimming, any inner whitespace sets isMultiline, so "a b" counts as well
                // as text with line breaks.
                replacementText = replacementText.Trim();
                bool isMultiline = false;
                if (replacementText.Length > 0) {
                    for (int i = 0; i < replacementText.Length; i++) {
                        if (Char.IsWhiteSpace(replacementText[i])) {
                            isMultiline = true;
                            break;
                        }
                    }
                    bool proceed = true;
                    // With PasteReplacePrimitives on, a literal under the caret skips the quick
                    // path. It is then selected whole by the primitive branch below.
                    if (Options.PasteReplacePrimitives)
                        proceed = !(context is PrimitiveExpression);
                    // Generic type references also skip the quick path and go through the
                    // element-based logic below.
                    if (!(context is TypeReferenceExpression) || !((TypeReferenceExpression)context).IsGeneric) {
                        // For single-word text the selection is the nullable parent, the nullable
                        // element or just the word. Each case returns early, so whitespace
                        // widening is skipped.
                        if (!isMultiline && proceed) {
                            if (context != null && NeedToSelectParent(context, context.Parent)) {
                                view.SetSelection(context.Parent.Range, true);
                                return;
                            } else if (NeedToSelectElement(context)) {
                                view.SetSelection(context.Range, true);
                                return;
                            } else {
                                SolriNex.Selection.SelectWord();
                                return;
                            }
                        }
                    }
                }
            }
            string identifier;
            int startColumnPos;
            // startColumnPos counts identifier characters left of the caret; columnPos counts
            // non-whitespace characters left of it.
            GetIdentifier(out startColumnPos, out identifier);
            string word;
            int columnPos;
            GetWord(out columnPos, out word);
            // Whitespace on both sides of the caret leaves nothing to select.
            if (identifier == "" && word == "")
                return;
            // Reparsing first makes the active element reflect the current text, so context is
            // read again afterward.
            SolriNex.Source.ParseIfTextChanged();
            context = SolriNex.Source.Active;
            int lineNumber;
            int columnOffset;
            GetPosition(out lineNumber, out columnOffset);
            // Turns the left-side counts into start columns. Example: caret at column 12 with
            // "Foo" just left of it gives 12 - 3 = 9.
            int startOffset = columnOffset - columnPos;
            int referenceStartOffset = columnOffset - startColumnPos;
            // The hint points at the caret only after something to select was found.
            if (actionHint != null)
                actionHint.PointToCaret();

            if (context != null && view != null && ElementCanBeBlockSelected(context)) {
                // For qualified expressions the selection starts at the name range when there is
                // one, leaving out the qualifier before it. It ends at the expression's end, or
                // covers the nullable parent when that applies.
                if (context is Expression && context is IHasQualifier) {
                    LanguageElement parent = context.Parent;
                    if (NeedToSelectMember(context)) {
                        // A member's bare type reference selects the whole member.
                        parent.SelectFullBlock(view, true);
                    } else {
                        SourcePoint nameStart;
                        if (context.NameRange != SourceRange.Empty)
                            nameStart = context.NameRange.Start;
                        else
                            nameStart = context.Range.Start;
                        SourcePoint start = nameStart.Clone();
                        SourcePoint end = context.Range.End.Clone();
                        if (NeedToSelectParent(context, parent)) {
                            start = parent.Range.Start.Clone();
                            end = parent.Range.End.Clone();
                        }
                        SourceRange range = new SourceRange(start, end);
                        view.SetSelection(range, true);
                    }
                } else if (context is PrimitiveExpression) {
                    // A literal is selected over its whole range rather than word by word.
                    PrimitiveExpression primitive = (PrimitiveExpression)context;
                    view.SetSelection(primitive.Range, true);
                } else if (NodeStartsAt(context, lineNumber, referenceStartOffset)) {
                    context.SelectFullBlock(view, true);
                } else if (NodeStartsAt(context, lineNumber, startOffset)) {
                    context.SelectFullBlock(view, true);
                } else {
                    // A region directive at the word start gets its whole block. Otherwise a
                    // generic expression at the caret is tried, and failing that a single word is
                    // selected.
                    RegionDirective region = SolriNex.Source.ActiveRegion;

                    if (region != null && NodeStartsAt(region, lineNumber, startOffset)) {
                        region.SelectFullBlock(view, true);
                    } else if (!SelectGenericExpression(lineNumber, columnOffset))
                        SolriNex.Selection.SelectWord();
                }

            } else {
                // Reached when there is no view or context, or the element was rejected. A
                // variable whose identifier starts with "dim" in any case gets its full range;
                // anything else gets the word.
                LanguageElement element = SolriNex.Source.Active;
                if ((element is Variable || element is InitializedVariable) && identifier.Length >= 3 && identifier.Substring(0, 3).ToLower() == "dim") {
                    SourceRange range = element.Range;
                    SolriNex.Selection.SelectRange(range.Start.Line, range.Start.Offset, range.End.Line, range.End.Offset);
                } else
                    SolriNex.Selection.SelectWord();
            }
            // IncludeSurroundingWhitespace ignores single-line selections, so only multi-line
            // block selections grow.
            if (Options.IncludeWhiteSpace) {
                IncludeSurroundingWhitespace();
            }
        }
        private bool SelectGenericExpression(int lineNumber, int columnPos) {
            string leftText;
            string rightText;
            SolriNex.Caret.GetSurroundingText(out leftText, out rightText);
            string text = leftText + rightText;
            LanguageElement expression = SolriNex.Language.ParseExpression(text);
            if (expression != null && expression is IGenericExpression) {
                expression = GetClosestGenericExpression(expression, columnPos);
                if (!expression.Range.Contains(1, columnPos))
                    return false;
                SolriNex.Selection.SelectRange(new SourceRange(lineNumber, expression.StartOffset, lineNumber, expression.EndOffset));
                return true;
            }
            return false;
        }
        /// <summary>
        /// Descends into the first detail child that contains the offset and is generic, returning
        /// the innermost match. Example: a caret inside the inner argument of a nested generic
        /// returns that inner generic expression.
        /// </summary>
        private LanguageElement GetClosestGenericExpression(LanguageElement expression, int offset) {
            if (expression.DetailNodeCount == 0 || offset < 0)
                return expression;
            foreach (LanguageElement child in expression.DetailNodes) {
                if (child.Contains(1, offset) && child is IGenericExpression)
                    return GetClosestGenericExpression(child, offset);
            }
            return expression;
        }
        void UncommentSelection() {
            SolriNex.Command.Execute("Edit.UncommentSelection");
        }

        /// <summary>
        /// Selections spanning a single line are left as they are; only taller selections are
        /// extended over surrounding whitespace.
        /// </summary>
        private void IncludeSurroundingWhitespace() {
            TextView view = SolriNex.TextViews.Active;
            if (view == null || !view.Selection.Exists || view.Selection.Height == 1)
                return;
            TextDocument doc = view.TextDocument;
            if (doc == null)
                return;
            view.Selection.ExtendToIncludeWhitespace();
        }
        private bool IsPasteReplaceAvailable() {
            if (!Options.Enabled)
                return false;
            string clipboardText = SolriNex.Clipboard.GetText();
            return !String.IsNullOrEmpty(clipboardText);
        }
        /// <summary>
        /// Inserts the prefix into each non-empty line at one shared column: the smallest
        /// leading-whitespace count plus one, so prefixes line up with the least-indented line.
        /// Example: lines indented 8 and 4 both get the prefix at column 5. Lines are addressed as
        /// top + i from the selection's top line.
        /// </summary>
        private void CommentSelection(TextViewSelection selection) {
            TextDocument document = selection.TextDocument;
            if (document == null) {
                Log.SendError("Unexpected: TextViewSelection.TextDocument returned null.");
                return;
            }
            int top = selection.Range.Top.Line;
            string[] lines = SolriNex.StrUtil.SplitLines(selection.Text, true);
            int lineCount = lines.Length;
            int firstNonEmptyLineIndentLength = -1;
            for (int i = 0; i < lineCount; i++) {
                string line = lines[i];
                if (String.IsNullOrEmpty(line))
                    continue;
                int leadingWhitespaceLength = SolriNex.StrUtil.GetLeadingWhiteSpaceCharCount(line);
                int indentLength = leadingWhitespaceLength + 1;
                // -1 marks that no non-empty line has been measured yet; after that only smaller
                // indents replace the value.
                if (i == 0 || firstNonEmptyLineIndentLength < 0)
                    firstNonEmptyLineIndentLength = indentLength;
                else
                if (indentLength < firstNonEmptyLineIndentLength)
                    firstNonEmptyLineIndentLength = indentLength;
            }
            string commentPrefix = GetSingleLineCommentPrefix();
            for (int i = 0; i < lineCount; i++) {
                string line = lines[i];
                if (String.IsNullOrEmpty(line))
                    continue;
                document.InsertText(top + i, firstNonEmptyLineIndentLength, commentPrefix);
            }
        }
        /// <summary>
        /// For each non-empty line, if the prefix directly follows the leading whitespace it is
        /// deleted; other lines stay untouched. Example: "    // x" with prefix "//" has 4
        /// whitespace characters, so columns 5 to 7 are deleted.
        /// </summary>
        private void UncommentSelection(TextViewSelection selection) {
            TextDocument document = selection.TextDocument;
            if (document == null) {
                Log.SendError("Unexpected: TextViewSelection.TextDocument returned null.");
                return;
            }
            int top = selection.Range.Top.Line;
            string[] lines = SolriNex.StrUtil.SplitLines(selection.Text, true);
            int lineCount = lines.Length;
            string commentPrefix = GetSingleLineCommentPrefix();
            int commentPrefixLength = commentPrefix.Length;
            for (int i = 0; i < lineCount; i++) {
                string line = lines[i];
                if (String.IsNullOrEmpty(line))
                    continue;
                int lineNumber = top + i;
                int xmlPosition = SolriNex.StrUtil.GetLeadingWhiteSpaceCharCount(line);
                // Guards the Substring below against lines shorter than whitespace plus prefix.
                if (xmlPosition + commentPrefixLength > line.Length)
                    continue;
                string text = line.Substring(xmlPosition, commentPrefixLength);
                if (text == commentPrefix) {
                    int columnNumber = xmlPosition + 1;
                    document.DeleteText(lineNumber, columnNumber, lineNumber, columnNumber + commentPrefixLength);
                }
            }
        }
        /// <summary>
        /// True when every non-empty trimmed line starts with the prefix, including text with no
        /// non-empty lines. An empty prefix matches every line.
        /// </summary>
        private bool StartsWithPrefix(string text, string prefix) {
            string[] lines = SolriNex.StrUtil.SplitLines(text, true);
            int lineCount = lines.Length;
            for (int i = 0; i < lineCount; i++) {
                string line = lines[i].Trim();
                if (String.IsNullOrEmpty(line))
                    continue;
                if (!line.StartsWith(prefix))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// XML doc comments also start with the single-line prefix (in C# "///" starts with "//").
        /// Excluding them means such text is treated as uncommented and gets commented again.
        /// </summary>
        public bool IsCommented(string text) {
            return StartsWithPrefix(text, GetSingleLineCommentPrefix()) && !IsXmlDocComment(text);
        }
        /// <summary>
        /// The parser's result may be a SourceFile wrapper; its first child is returned instead.
        /// </summary>
        LanguageElement ParseTargetCode(string targetCode) {
            LanguageElement element = SolriNex.Language.ActiveParser.ParseString(targetCode);
            if (element == null)
                return element;
            if (element is SourceFile && element.NodeCount > 0)
                return element.Nodes[0] as LanguageElement;
            return element;
        }
        /// <summary>
        /// Both the prefix check and a successful parse as an XmlDocComment are needed.
        /// </summary>
        private bool IsXmlDocComment(string text) {
            if (!StartsWithPrefix(text, GetXmlCommentPrefix()))
                return false;
            XmlDocComment element = ParseTargetCode(text) as XmlDocComment;
            return (element != null);
        }
        /// <summary>
        /// Returns an empty string when no language extension is active.
        /// </summary>
        private string GetSingleLineCommentPrefix() {
            LanguageExtension extension = (LanguageExtension)SolriNex.Language.ActiveExtension;
            if (extension == null)
                return string.Empty;
            return extension.SingleLineCommentBegin;
        }
        private string GetXmlCommentPrefix() {
            LanguageExtension extension = (LanguageExtension)SolriNex.Language.ActiveExtension;
            if (extension == null)
                return string.Empty;
            return extension.XMLDocCommentBegin;
        }
        /// <summary>
        /// Called lazily from Options and again on each OptionsChanged.
        /// </summary>
        private void LoadOptions() {
            _Options = OptSmartSelections.LoadOptions();
        }
        #region Helpers
        /// <summary>
        /// Scans outward from the caret with the two character rules above; aCursorOffset counts
        /// characters taken from the left. If the result equals "dim" in any case, the whole
        /// right-hand text is appended, which SmartSelect's variable check relies on.
        /// </summary>
        public void GetIdentifier(out int aCursorOffset, out string aIdentifier) {
            string leftText;
            string rightText;
            SolriNex.Caret.GetSurroundingText(out leftText, out rightText);
            aIdentifier = "";

            // Add left side
            aCursorOffset = 0;
            for (int i = leftText.Length - 1; i >= 0; i--) {
                if (!IsLeftSideIdentifierChar(leftText[i]))
                    break;
                aIdentifier = leftText[i] + aIdentifier;
                aCursorOffset++;
            }
            // Add right side
            for (int i = 0; i < rightText.Length; i++) {
                if (!IsRightSideIdentifierChar(rightText[i]))
                    break;
                aIdentifier += rightText[i];
            }
            if (String.Compare(aIdentifier.ToLower(), "dim") == 0) {
                aIdentifier = aIdentifier + rightText;
            }
        }
        /// <summary>
        /// Both outputs are -1 when there is no active caret.
        /// </summary>
        public void GetPosition(out int aLineNumber, out int aColumnOffset) {
            EnvDTE.EditPoint caret = SolriNex.Caret.Active;
            if (caret == null) {
                aLineNumber = -1;
                aColumnOffset = -1;
                return;
            }
            aLineNumber = caret.Line;
            aColumnOffset = caret.LineCharOffset;
        }
        /// <summary>
        /// Gathers the whitespace-delimited run around the caret, counting left characters as
        /// GetIdentifier does. Example: "x=(Foo|Bar)" gives "x=(FooBar)" with a left count of 6.
        /// </summary>
        public void GetWord(out int aCursorOffset, out string aWord) {
            string leftText;
            string rightText;
            SolriNex.Caret.GetSurroundingText(out leftText, out rightText);
            aWord = "";

            // Add left side
            aCursorOffset = 0;
            for (int i = leftText.Length - 1; i >= 0; i--) {
                if (Char.IsWhiteSpace(leftText[i]))
                    break;
                aWord = leftText[i] + aWord;
                aCursorOffset++;
            }
            // Add right side
            for (int i = 0; i < rightText.Length; i++) {
                if (Char.IsWhiteSpace(rightText[i]))
                    break;
                aWord = aWord + rightText[i];
            }
        }
        #endregion

        private void SmartSelections_OptionsChanged(DevExpress.SolriNex.Core.OptionsChangedEventArgs ea) {
            LoadOptions();
        }
        #region Helper Properties
        /// <summary>
        /// Null when no text document is active.
        /// </summary>
        public ITextView ActiveView {
            get {
                TextDocument doc = SolriNex.Documents.ActiveTextDocument;
                if (doc != null)
                    return doc.ActiveView;
                return null;
            }
        }
        /// <summary>
        /// Recomputed from the caret on every read.
        /// </summary>
        public string Identifier {
            get {
                string s;
                int i;
                GetIdentifier(out i, out s);
                return s;
            }
        }
        /// <summary>
        /// Recomputed from the caret on every read.
        /// </summary>
        public string Word {
            get {
                string s;
                int i;
                GetWord(out i, out s);
                return s;
            }
        }
        /// <summary>
        /// Loads options on first access, so handlers that run before any OptionsChanged still see
        /// them.
        /// </summary>
        public SelectionOptions Options {
            get {
                if (_Options == null)
                    LoadOptions();
                return _Options;
            }
        }
        #endregion
    }
}
