/*
 * Underlines misspelled and repeated words in comments, string literals and XML doc comments of
 * the active editor document with squiggle text markers, and offers fixes from a code provider and
 * an editor context menu. Parsing, scrolling (through a debounce timer) and option changes call
 * CollectSpellCheckMarkers. It walks the supported elements, records each element's text and start
 * in shared fields, and runs a throwaway checker whose word events map string offsets back to
 * source ranges. Those ranges become markers cached per document. Menu actions find the marker
 * under the caret and Apply edits that range inside one undo step.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.Menus;
using DevExpress.SolriNex.TextMarkers;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.ZenmeRix.Controls.XtraSpellChecker;
using DevExpress.ZenmeRix.Controls.XtraSpellChecker.Parser;

namespace CR_SpellChecker {
    public class SpellCheckerPlugIn : StandardPlugIn {
        /// <summary>
        /// These labels double as menu item names, and Apply compares them by value, so changing
        /// one changes both the displayed text and the branch it selects.
        /// </summary>
        private const string STR_SpellCheckerName = "Spell Checker";
        private const string STR_RepeatedWord = "Repeated word";
        private const string STR_DeleteRepeatedWord = "Delete repeated word";
        private const string STR_More = "More...";
        private const string STR_AddToDictionary = "Add to dictionary";
        /// <summary>
        /// Caps how many suggestions FillContextMenuItems lists before offering the More item.
        /// </summary>
        private const int INT_MaxSuggestionsInContextMenu = 5;
        /// <summary>
        /// Start point and text of the element being checked; the checker event handlers read both
        /// to turn string offsets into editor ranges.
        /// </summary>
        private SourcePoint _CurrentPosition;
        private string _CurrentSource;
        /// <summary>
        /// Ranges of misspelled and repeated words for one element check, filled by the checker
        /// event handlers and cleared by CollectMarkersWithotWindow before and after each check.
        /// </summary>
        private SourceRangeCollection _MarkerCollection, _RepeatCollection;
        private SpellChecker _SpellChecker;
        /// <summary>
        /// Null until first read through Options or reloaded by UpdateWhenOptionsChanged.
        /// </summary>
        private SpellcheckerOptions _Options;
        private EditorContextMenuExtension _Menu;
        private IMenuButton _VisualizeButton;
        private IContainer components;
        /// <summary>
        /// Debounces scrolling: every scroll restarts it, and its tick rechecks the visible text
        /// once.
        /// </summary>
        private Timer tmrWaitTime;
        private CodeProvider cpSpellchecker;
        /// <summary>
        /// Markers per document; every access locks this dictionary. Documents with no findings
        /// have no entry.
        /// </summary>
        private Dictionary<TextDocument, List<ITextMarker>> _TextMarkers = new Dictionary<TextDocument, List<ITextMarker>>();
        public SpellCheckerPlugIn() {
            InitializeComponent();
        }
        protected override void Dispose(bool disposing) {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }
        private void InitializeComponent() {
            components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(SpellCheckerPlugIn));
            tmrWaitTime = new Timer(components);
            cpSpellchecker = new CodeProvider(components);
            ((ISupportInitialize)cpSpellchecker).BeginInit();
            ((ISupportInitialize)this).BeginInit();
            tmrWaitTime.Tick += tmrWaitTime_Tick;
            cpSpellchecker.ActionHintText = "";
            cpSpellchecker.AutoActivate = true;
            cpSpellchecker.AutoUndo = false;
            cpSpellchecker.Description = "";
            cpSpellchecker.Image = (Bitmap)resources.GetObject("cpSpellchecker.Image");
            cpSpellchecker.NeedsSelection = false;
            cpSpellchecker.ProviderName = STR_SpellCheckerName;
            cpSpellchecker.Register = true;
            cpSpellchecker.SupportsAsyncMode = false;
            cpSpellchecker.Apply += cpSpellchecker_Apply;
            cpSpellchecker.CheckAvailability += cpSpellchecker_CheckAvailability;
            OptionsChanged += SpellCheckerPlugIn_OptionsChanged;
            ((ISupportInitialize)cpSpellchecker).EndInit();
            ((ISupportInitialize)this).EndInit();
        }
        /// <summary>
        /// Hooks editor events, creates the range collections, starts the context menu and adds the
        /// toolbar toggle.
        /// </summary>
        public override void InitializePlugIn() {
            base.InitializePlugIn();
            SubscribeEvents();
            PrepareFields();
            StartSpellCheckerSubMenu();
            cpSpellchecker.DisplayName = STR_SpellCheckerName;
            CreateVisualizeButton();
        }
        /// <summary>
        /// Tears down in reverse: the menu first, then the editor event handlers.
        /// </summary>
        public override void FinalizePlugIn() {
            StopSpellCheckerSubMenu();
            UnsubscribeEvents();
            base.FinalizePlugIn();
        }
        /// <summary>
        /// The button starts pressed when checking is enabled. If no toolbar is available,
        /// _VisualizeButton stays null, and UpdateWhenOptionsChanged checks for that.
        /// </summary>
        private void CreateVisualizeButton() {
            if(SolriNex.Menus == null || SolriNex.Menus.VisualizeToolBar == null)
                return;
            _VisualizeButton = SolriNex.Menus.VisualizeToolBar.AddButton(VisualizeButtons.SpellChecker, Options.Enabled);
            if(_VisualizeButton == null)
                return;
            _VisualizeButton.Click += VisualizeButton_Click;
        }
        private void PrepareFields() {
            _MarkerCollection = new SourceRangeCollection();
            _RepeatCollection = new SourceRangeCollection();
            _CurrentPosition = new SourcePoint();
        }
        private void SubscribeEvents() {
            EventNexus.AfterParse += EventNexus_AfterParse;
            EventNexus.DocumentClosing += EventNexus_DocumentClosing;
            EventNexus.EditorScrolled += EventNexus_EditorScrolled;
        }
        private void UnsubscribeEvents() {
            EventNexus.EditorScrolled -= EventNexus_EditorScrolled;
            EventNexus.DocumentClosing -= EventNexus_DocumentClosing;
            EventNexus.AfterParse -= EventNexus_AfterParse;
        }
        private TextDocument GetActiveTextDocument() {
            if(SolriNex.Documents == null)
                return null;
            return SolriNex.Documents.ActiveTextDocument;
        }
        /// <summary>
        /// Reloads options from storage, drops every cached marker in all documents, reapplies
        /// settings to the shared checker and rechecks only the active document.
        /// </summary>
        private void UpdateWhenOptionsChanged(bool innerRequest) {
            _Options = LoadOptions();
            int count = _TextMarkers.Keys.Count;
            if (count > 0) {
                // Keys are copied to an array first because InvalidateTextMarkersCache removes
                // entries, which would break a live enumeration of the dictionary.
                TextDocument[] documents = new TextDocument[count];
                _TextMarkers.Keys.CopyTo(documents, 0);
                for (int i = count - 1; i >= 0; i--)
                    InvalidateTextMarkersCache(documents[i]);
            }
            // When the toolbar button triggered the call, innerRequest is true and the click
            // handler sets IsDown itself.
            if (!innerRequest && _VisualizeButton != null)
                _VisualizeButton.IsDown = _Options.Enabled;
            UpdateOptions();
            if (!Options.Enabled)
                return;
            TextDocument doc = GetActiveTextDocument();
            if (doc == null)
                return;
            CollectSpellCheckMarkers(doc);
        }
        /// <summary>
        /// Returns null rather than an empty list when the document has no cached markers.
        /// </summary>
        private List<ITextMarker> GetMarkers(TextDocument doc) {
            lock (_TextMarkers) {
                if(_TextMarkers.ContainsKey(doc))
                    return _TextMarkers[doc];
                return null;
            }
        }
        /// <summary>
        /// Markers already released are skipped so none is released twice.
        /// </summary>
        private void ReleaseTextMarkers(List<ITextMarker> markers) {
            if(markers == null)
                return;
            foreach (ITextMarker item in markers)
                if (!item.IsReleased)
                    item.Release();
        }
        private void CacheTextMarkers(TextDocument document, List<ITextMarker> markers) {
            lock (_TextMarkers) {
                _TextMarkers[document] = markers;
            }
        }
        /// <summary>
        /// Releases the editor markers, then forgets the list; does nothing for a null or uncached
        /// document.
        /// </summary>
        private void InvalidateTextMarkersCache(TextDocument document) {
            if (document == null)
                return;
            lock (_TextMarkers) {
                if(_TextMarkers.ContainsKey(document)) {
                    List<ITextMarker> markers = _TextMarkers[document];
                    ReleaseTextMarkers(markers);
                    markers.Clear();
                    _TextMarkers.Remove(document);
                }
            }
        }
        /// <summary>
        /// Only string literals yield text; other primitive kinds return empty, which
        /// CollectSpellCheckMarkers skips.
        /// </summary>
        private string GetSourceFromPrimitiveExpression(PrimitiveExpression element, TextDocument doc) {
            if (doc == null || element == null || element.PrimitiveType != PrimitiveType.String)
                return string.Empty;
            string text = doc.GetText(element.Range);
            // Verbatim literals keep their backslashes, since these are not escapes there.
            if (!element.IsVerbatimStringLiteral)
                text = ReplaceEscape(text);
            return text;
        }
        /// <summary>
        /// Replaces each backslash and the character after it with two spaces, so the text keeps
        /// its length and checker offsets still match source columns. For example, a\nb (four
        /// characters) becomes a, two spaces, b.
        /// </summary>
        private string ReplaceEscape(string text) {
            if (string.IsNullOrEmpty(text))
                return string.Empty;
            while (text.Contains(@"\")) {
                int index = text.IndexOf('\\');
                text = text.Remove(index, 2);
                text = text.Insert(index, "  ");
            }
            return text;
        }
        /// <summary>
        /// Besides returning the text, this stores the element's start and text in _CurrentPosition
        /// and _CurrentSource. The checker handlers depend on these, so it must run just before
        /// that element is checked.
        /// </summary>
        private string GetSourceString(LanguageElement element, TextDocument doc) {
            string result = string.Empty;
            if (doc == null)
                return result;
            if(element is IPrimitiveExpression)
                result = GetSourceFromPrimitiveExpression(element as PrimitiveExpression, doc);
            else
                result = doc.GetText(element.Range);
            _CurrentPosition = element.Range.Start;
            _CurrentSource = result;
            return result;
        }
        /// <summary>
        /// Builds a fresh checker with no dialog, copying dictionaries, ignore list, spelling
        /// options and culture from the shared dialog checker. Check runs synchronously and fires
        /// the handlers that fill the range collections; the handlers are detached afterwards.
        /// </summary>
        private void CheckWithotWindow(string str) {
            SpellCheckerBase checker = new SpellCheckerBase();
            checker.Dictionaries.AddRange(SpellCheckerWithWindow.Dictionaries);
            checker.IgnoreList.AddRange(SpellCheckerWithWindow.IgnoreList);
            checker.OptionsSpelling.Assign(SpellCheckerWithWindow.OptionsSpelling);
            checker.Culture = SpellCheckerWithWindow.Culture;
            checker.AfterCheckWord += CheckerWithotWindow_AfterCheckWord;
            checker.RepeatedWordFound += CheckerWithotWindow_RepeatedWordFound;
            checker.Check(str);
            checker.RepeatedWordFound -= CheckerWithotWindow_RepeatedWordFound;
            checker.AfterCheckWord -= CheckerWithotWindow_AfterCheckWord;
            checker = null;
        }
        /// <summary>
        /// Shows the spelling dialog for the text and returns the corrected result.
        /// </summary>
        private string CheckWithWindow(string text) {
            return SpellCheckerWithWindow.Check(text);
        }
        private bool IsVisibleElement(LanguageElement element, int topLine, int bottomLine) {
            SourcePoint start = element.Range.Start;
            if (start.Line < topLine)
                return false;
            SourcePoint end = element.Range.End;
            return (end.Line <= bottomLine);
        }
        /// <summary>
        /// Clears the shared collections, checks one element's text, then converts the collected
        /// ranges to squiggles. Only repeat markers get tooltip text, which GetMarkerRangeByPoint
        /// uses to tell the two kinds apart.
        /// </summary>
        private void CollectMarkersWithotWindow(TextDocument doc, List<ITextMarker> markers, string source, SourceRangeCollection markersRanges, SourceRangeCollection repeatRanges) {
            markersRanges.Clear();
            repeatRanges.Clear();
            CheckWithotWindow(source);
            foreach (SourceRange range in markersRanges)
                markers.Add(TextMarkerFactory.CreateTextMarker(TextMarkerType.Squiggle, doc, range));
            foreach (SourceRange range in repeatRanges) {
                ITextMarker marker = TextMarkerFactory.CreateTextMarker(TextMarkerType.Squiggle, doc, range);
                marker.TooltipText = STR_RepeatedWord;
                markers.Add(marker);
            }
            markersRanges.Clear();
            repeatRanges.Clear();
        }
        /// <summary>
        /// lock(this) serialises rechecks started by parsing, the timer, option changes and adding
        /// a word to the dictionary.
        /// </summary>
        private void CollectSpellCheckMarkers(TextDocument doc) {
            lock (this) {
                // Old markers are dropped first, so they disappear even if the method returns
                // early below.
                InvalidateTextMarkersCache(doc);
                if (doc == null || doc.FileNode == null)
                    return;
                List<ITextMarker> markers = new List<ITextMarker>();
                TextView view = doc.ActiveView;
                if(view == null)
                    view = doc.LastActiveView;
                if(view == null)
                    return;
                int topLine, bottomLine;
                view.GetTopAndBottomLines(out topLine, out bottomLine);
                // The element types come from the current options; see GetSupportTypes.
                ElementTypeFilter filter = new ElementTypeFilter(GetSupportTypes());
                ElementEnumerable docEnum = new ElementEnumerable(doc.FileNode, filter, true);
                foreach (LanguageElement element in docEnum) {
                    // In visible-only mode, off-screen elements stay unmarked until scrolling
                    // triggers the timer recheck.
                    if (Options.CheckOnlyVisibleText && !IsVisibleElement(element, topLine, bottomLine))
                        continue;
                    string source = GetSourceString(element, doc);
                    if (string.IsNullOrEmpty(source))
                        continue;
                    CollectMarkersWithotWindow(doc, markers, source, _MarkerCollection, _RepeatCollection);
                }
                // An error-free document gets no cache entry, so later lookups find null.
                if (markers.Count > 0)
                    CacheTextMarkers(doc, markers);
            }
        }
        /// <summary>
        /// Walks the element text up to the checker's offset. Each '\r' starts a new line with
        /// offset 0, and every other character adds one. For "ab\r\ncd" with the word at index 4,
        /// the '\r' moves to the next line, the '\n' makes the offset 1, and the result spans
        /// offsets 1 to 3. Each word stays on one line.
        /// </summary>
        private SourceRange GetWordRange(string source, int actualPosition, SourcePoint currentPosition, int wordLength) {
            int line = currentPosition.Line;
            int offset = currentPosition.Offset;
            for (int i = 0; i < actualPosition; i++) {
                if(source[i] == '\r') {
                    line++;
                    offset = 0;
                }else
                    offset++;
            }
            return new SourceRange(line, offset, line, offset + wordLength);
        }
        /// <summary>
        /// Returns the first cached marker containing the point, or an empty range when there is
        /// none. The out flag is true for repeat markers, because only those carry tooltip text.
        /// </summary>
        private SourceRange GetMarkerRangeByPoint(SourcePoint point, out bool isRepeatWord) {
            isRepeatWord = false;
            SourceRange result = new SourceRange();
            TextDocument doc = GetActiveTextDocument();
            if (doc == null)
                return result;
            List<ITextMarker> markers = GetMarkers(doc);
            if (markers == null)
                return result;
            foreach (ITextMarker marker in markers)
                if (marker.Range.Contains(point)) {
                    isRepeatWord = !string.IsNullOrEmpty(marker.TooltipText);
                    return marker.Range;
                }
            return result;
        }
        /// <summary>
        /// Matches against the types enabled in the current options, so disabled contexts get no
        /// menu.
        /// </summary>
        private bool IsSupportedType(LanguageElement element) {
            foreach (LanguageElementType item in GetSupportTypes())
                if (element.ElementType == item)
                    return true;
            return false;
        }
        /// <summary>
        /// Replaces the checker's dictionaries with those listed in the options and loads each one.
        /// Load failures are swallowed per dictionary, so one bad file does not stop the rest from
        /// loading.
        /// </summary>
        private void LoadDictionariesForChecker(SpellCheckerBase checker) {
            if(checker == null)
                return;
            checker.Dictionaries.Clear();
            checker.Dictionaries.AddRange(Options.Dictionaries.ToDictionaryCollection());
            foreach (SpellCheckerDictionaryBase item in checker.Dictionaries)
                try {
                    if(item is SpellCheckerOpenOfficeDictionary) {
                        SpellCheckerOpenOfficeDictionary dic = item as SpellCheckerOpenOfficeDictionary;
                        dic.Load();
                    } else
                        item.Load();
                }catch {}
        }
        private SpellcheckerOptions LoadOptions() {
            SpellcheckerOptions options = new SpellcheckerOptions();
            options.Load(OptSpellchecker.Storage);
            return options;
        }
        /// <summary>
        /// Maps the context flags to element types. For example, Comments plus Strings gives
        /// Comment and PrimitiveExpression.
        /// </summary>
        private LanguageElementType[] GetSupportTypes() {
            ArrayList types = new ArrayList();
            if ((Options.SpellcheckContext & SpellcheckContexts.Comments) != 0)
                types.Add(LanguageElementType.Comment);
            if ((Options.SpellcheckContext & SpellcheckContexts.Strings) != 0)
                types.Add(LanguageElementType.PrimitiveExpression);
            if ((Options.SpellcheckContext & SpellcheckContexts.XMLDocComments) != 0)
                types.Add(LanguageElementType.XmlDocComment);
            return types.ToArray(typeof(LanguageElementType)) as LanguageElementType[];
        }
        /// <summary>
        /// Dictionaries are loaded only while checking is enabled.
        /// </summary>
        private void UpdateOptions() {
            if(Options.Enabled)
                LoadDictionariesForChecker(SpellCheckerWithWindow);
            SpellCheckerWithWindow.OptionsSpelling.Assign(Options.SpellingOptions);
            SpellCheckerWithWindow.Culture = Options.Culture;
            // The timer is stopped at the end, with the new wait time set for the next scroll to
            // start it.
            tmrWaitTime.Enabled = true;
            tmrWaitTime.Stop();
            tmrWaitTime.Interval = Options.WaitTime;
        }
        /// <summary>
        /// Dispatches one menu choice against the marker range. More opens the dialog. Add to
        /// dictionary stores the word in the first custom dictionary and rechecks the document.
        /// Delete removes the repeated word. Any other name is used as the replacement text. An
        /// empty range, with no marker under the caret, does nothing.
        /// </summary>
        private void Apply(string suggestion, SourceRange range, TextDocument doc) {
            if (string.IsNullOrEmpty(suggestion) || range.IsEmpty || doc == null)
                return;
            string text = doc.GetText(range);
            if (string.IsNullOrEmpty(text))
                return;
            if(suggestion == STR_More) {
                string newText = CheckWithWindow(text);
                ChangeTextInRange(range, newText, doc);
                return;
            }
            if (suggestion == STR_AddToDictionary) {
                foreach (SpellCheckerDictionaryBase item in SpellCheckerWithWindow.Dictionaries)
                    if(item is SpellCheckerCustomDictionary) {
                        SpellCheckerCustomDictionary dic = item as SpellCheckerCustomDictionary;
                        dic.AddWord(text);
                        CollectSpellCheckMarkers(doc);
                        break;
                    }
            } else if (suggestion == STR_DeleteRepeatedWord)
                ChangeTextInRange(range, string.Empty, doc);
            else
                ChangeTextInRange(range, suggestion, doc);
        }
        /// <summary>
        /// Wraps the edit in one undo step named after the provider. The finally block closes the
        /// step even if SetText throws.
        /// </summary>
        private void ChangeTextInRange(SourceRange range, string result, TextDocument doc) {
            if (doc == null)
                return;
            SolriNex.UndoStack.BeginUpdate(STR_SpellCheckerName);
            try {
                doc.SetText(range, result);
            } finally {
                SolriNex.UndoStack.EndUpdate();
            }
        }
        private void StartSpellCheckerSubMenu() {
            if (_Menu == null)
                _Menu = new EditorContextMenuExtension(STR_SpellCheckerName);
            _Menu.GetEditorContextMenuItems += ehGetEditorContextMenuItems;
            _Menu.Start();
        }
        private void StopSpellCheckerSubMenu() {
            if (_Menu == null)
                return;
            _Menu.Dispose();
            _Menu = null;
        }
        /// <summary>
        /// Name and Tag both hold the label, and Apply later reads the Name.
        /// </summary>
        private EditorContextMenuItem GetContextMenuItem(string itemName, bool isBeginGroup) {
            EditorContextMenuItem item = new EditorContextMenuItem(itemName, itemName);
            item.Tag = itemName;
            item.BeginGroup = isBeginGroup;
            item.ItemClick += ehItemClick;
            return item;
        }
        /// <summary>
        /// Serves both the context menu and the code provider; whichever target is null is skipped.
        /// More appears when there are no suggestions or more than five. For example, 3 suggestions
        /// give three items; 7 give the first five plus More; 0 gives only More.
        /// </summary>
        private void FillContextMenuItems(SuggestionCollection suggestions, EditorContextMenuItemCollection context, CheckContentAvailabilityEventArgs provider) {
            if(suggestions == null)
                return;
            for (int i = 0; i < suggestions.Count && i < INT_MaxSuggestionsInContextMenu; i++) {
                string text = suggestions[i].Suggestion;
                if(context != null)
                    context.Add(GetContextMenuItem(text, false));
                if(provider != null)
                    provider.AddSubMenuItem(text);
            }
            if (suggestions.Count > 5 || suggestions.Count == 0) {
                if(context != null)
                    context.Add(GetContextMenuItem(STR_More, true));
                if(provider != null)
                    provider.AddSubMenuItem(STR_More);
            }
            if (IsCheckerContainsCustomDictionary) {
                if(context != null)
                    context.Add(GetContextMenuItem(STR_AddToDictionary, true));
                if(provider != null)
                    provider.AddSubMenuItem(STR_AddToDictionary);
            }
        }
        /// <summary>
        /// Loads options from storage on first use and reuses them until UpdateWhenOptionsChanged
        /// replaces them.
        /// </summary>
        private SpellcheckerOptions Options {
            get {
                if (_Options == null)
                    _Options = LoadOptions();
                return _Options;
            }
        }
        /// <summary>
        /// Looks at the dictionaries listed in the options, not at those loaded into the checker.
        /// </summary>
        private bool IsCheckerContainsCustomDictionary {
            get {
                if (Options.Dictionaries == null)
                    return false;
                foreach (SpellDictionary item in Options.Dictionaries)
                    if (item.Type == SpellDictionaryType.Custom)
                        return true;
                return false;
            }
        }
        /// <summary>
        /// Created on first use. The en-US culture set here is replaced by Options.Culture in
        /// UpdateOptions.
        /// </summary>
        private SpellChecker SpellCheckerWithWindow {
            get {
                if (_SpellChecker != null)
                    return _SpellChecker;
                _SpellChecker = new SpellChecker();
                _SpellChecker.Culture = new System.Globalization.CultureInfo("en-US");
                _SpellChecker.ParentContainer = null;
                _SpellChecker.SpellingFormType = SpellingFormType.Word;
                _SpellChecker.UseSharedDictionaries = false;
                _SpellChecker.AfterCheck += spellChecker_AfterCheck;
                // Marking the completion form as handled suppresses the message at the end of a
                // dialog check.
                _SpellChecker.CheckCompleteFormShowing += SpellChecker_CheckCompleteFormShowing;
                // _SpellChecker is already assigned, so UpdateOptions reading this property again
                // returns the instance instead of recursing.
                UpdateOptions();
                return _SpellChecker;
            }
        }
        /// <summary>
        /// Every parse of a document rechecks it in full while checking is enabled.
        /// </summary>
        private void EventNexus_AfterParse(AfterParseEventArgs ea) {
            TextDocument doc = ea.TextDocument;
            if (doc == null || !Options.Enabled)
                return;
            CollectSpellCheckMarkers(doc);
        }
        private void EventNexus_DocumentClosing(DocumentEventArgs ea) {
            TextDocument doc = ea.Document as TextDocument;
            if (doc == null || !Options.Enabled)
                return;
            InvalidateTextMarkersCache(doc);
        }
        /// <summary>
        /// Restarting the timer delays the recheck until scrolling has paused for the configured
        /// wait time.
        /// </summary>
        private void EventNexus_EditorScrolled(EditorScrolledEventArgs ea) {
            if (!Options.CheckOnlyVisibleText || !Options.Enabled)
                return;
            tmrWaitTime.Stop();
            tmrWaitTime.Start();
        }
        /// <summary>
        /// Words the checker leaves unchanged are skipped. A range already recorded as a repeat is
        /// not also marked as misspelled.
        /// </summary>
        private void CheckerWithotWindow_AfterCheckWord(object sender, AfterCheckWordEventArgs e) {
            if(e.OriginalWord == e.ChangedWord)
                return;
            int index = ((IntPosition)e.StartPosition).ActualIntPosition;
            SourceRange range = GetWordRange(_CurrentSource, index, _CurrentPosition, e.OriginalWord.Length);
            if (!_RepeatCollection.Contains(range))
                _MarkerCollection.Add(range);
        }
        /// <summary>
        /// A repeat replaces an earlier misspelling entry for the same range, so repeats win
        /// whichever event fires first.
        /// </summary>
        private void CheckerWithotWindow_RepeatedWordFound(object sender, RepeatedWordFoundEventArgs e) {
            int index = ((IntPosition)e.StartPosition).ActualIntPosition;                       
            SourceRange range = GetWordRange(_CurrentSource, index, _CurrentPosition, e.Word.Length);
            if (_MarkerCollection.Contains(range)) 
                _MarkerCollection.Remove(range);
            _RepeatCollection.Add(range);
        }
        private void SpellChecker_CheckCompleteFormShowing(object sender, FormShowingEventArgs e) {
            e.Handled = true;
        }
        /// <summary>
        /// Reacts only when this plug-in's options page is among those changed.
        /// </summary>
        private void SpellCheckerPlugIn_OptionsChanged(OptionsChangedEventArgs ea) {
            if (!ea.OptionsPages.Contains(typeof(OptSpellchecker)))
                return;
            UpdateWhenOptionsChanged(false);
        }
        /// <summary>
        /// One-shot: the timer is stopped first, so each scroll pause triggers a single recheck.
        /// </summary>
        private void tmrWaitTime_Tick(object sender, EventArgs e) {
            tmrWaitTime.Stop();
            if (!Options.Enabled || !Options.CheckOnlyVisibleText)
                return;
            TextDocument doc = GetActiveTextDocument();
            if (doc == null)
                return;
            CollectSpellCheckMarkers(doc);
        }
        /// <summary>
        /// Stays unavailable unless a marker lies under the caret. A repeat offers only deletion;
        /// otherwise the suggestions fill the provider's submenu.
        /// </summary>
        private void cpSpellchecker_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea) {
            ea.Available = false;
            LanguageElement element = ea.Element;
            if (element == null || !IsSupportedType(element))
                return;
            TextDocument doc = ea.TextDocument;
            if (doc == null)
                return;
            bool isRepeat = false;
            SourceRange range = GetMarkerRangeByPoint(ea.Caret, out isRepeat);
            if (range.IsEmpty)
                return;
            if (isRepeat)
                ea.AddSubMenuItem(STR_DeleteRepeatedWord);
            else
                FillContextMenuItems(SpellCheckerWithWindow.GetSuggestions(doc.GetText(range)), null, ea);
            ea.Available = true;
        }
        /// <summary>
        /// The range is found again from the caret, because the marker list may have changed since
        /// the menu was built.
        /// </summary>
        private void cpSpellchecker_Apply(object sender, ApplyContentEventArgs ea) {
            if (ea.SelectedSubMenuItem == null)
                return;
            bool isRepeat = false;
            SourceRange range = GetMarkerRangeByPoint(ea.Caret, out isRepeat);
            Apply(ea.SelectedSubMenuItem.Name, range, ea.TextDocument);
        }
        /// <summary>
        /// Uses the first view's caret to find the marker, while ehItemClick later uses the global
        /// caret.
        /// </summary>
        private void ehGetEditorContextMenuItems(object sender, GetEditorContextMenuItemsEventArgs ea) {
            LanguageElement element = SolriNex.Source.Active;
            if (element == null || !IsSupportedType(element))
                return;
            TextDocument doc = GetActiveTextDocument();
            if (doc == null || doc.FirstView == null)
                return;
            bool isRepeat = false;
            SourceRange range = GetMarkerRangeByPoint(doc.FirstView.Caret.SourcePoint, out isRepeat);
            if (range.IsEmpty)
                return;
            if (isRepeat)
                ea.Items.Add(GetContextMenuItem(STR_DeleteRepeatedWord, false));
            else
                FillContextMenuItems(SpellCheckerWithWindow.GetSuggestions(doc.GetText(range)), ea.Items, null);
        }
        private void ehItemClick(object sender, EditorContextMenuItemClickEventArgs ea) {
            bool isRepeat = false;
            SourceRange range = GetMarkerRangeByPoint(SolriNex.Caret.SourcePoint, out isRepeat);
            Apply(ea.Item.Name, range, GetActiveTextDocument());
        }
        /// <summary>
        /// After a dialog check, stores the spelling options and culture the user may have changed
        /// in the dialog.
        /// </summary>
        private void spellChecker_AfterCheck(object sender, EventArgs e) {
            Options.SpellingOptions.Assign(SpellCheckerWithWindow.OptionsSpelling);
            Options.Culture = SpellCheckerWithWindow.Culture;
            Options.Save(OptSpellchecker.Storage);
        }
        /// <summary>
        /// Saving before UpdateWhenOptionsChanged matters, because that call reloads options from
        /// storage; without the save the toggle would be lost.
        /// </summary>
        private void VisualizeButton_Click(object sender, MenuButtonClickEventArgs e) {
            Options.Enabled = !Options.Enabled;
            Options.Save(OptSpellchecker.Storage);
            UpdateWhenOptionsChanged(true);
            _VisualizeButton.IsDown = Options.Enabled;
        }
    }
}
