/*
 * Adds a refactoring that deletes unused namespace references and then re-sorts the rest, a
 * code-issue check that flags redundant references, and a refactoring that sorts references
 * alphabetically or by length. Availability checks compute the unused reference ranges once, sort
 * them and cache them in _UnusedReferences. Apply deletes the cached ranges, and the preview
 * paints strike-throughs over them. Editor events clear that cache: document activation and
 * deactivation, reparse of the active document, and changes to this plug-in's options page.
 * _CanStartRefactoring is set once the solution is parsed and cleared after it closes; until then
 * the optimize refactoring stays hidden and the cache is not reset.
 */
#region Using Directives

using System;
using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.Refactor.Core;
using DevExpress.SolriNex.UserControls;
using DevExpress.Refactor.Core.UI;
using System.Drawing;
using System.Drawing.Drawing2D;

#endregion

namespace Refactor_OptimizeUsings
{
    public partial class OptimizeReferencesPlugIn : StandardPlugIn
	{
        /// <summary>
        /// Line count at which IsLargeFile returns true, so a document with 5000 or more lines
        /// counts as large.
        /// </summary>
        private const int INT_LargeFileLineCount = 5000;
        /// <summary>
        /// Fallbacks used by the handlers below when _Options is null.
        /// </summary>
        private const bool BOOL_SortSystemReferences = true;
        private const bool BOOL_StoreSystemReference = true;
        /// <summary>
        /// Submenu captions for the sort refactoring; rpSortReferences_Apply matches the selected
        /// item's name against STR_ByLength.
        /// </summary>
        private const string STR_ByLength = "By Length";
        private const string STR_Alphabetically = "Alphabetically";
        private const string STR_System = "System";
        #region Fields

        /// <summary>
        /// Active document, set only for the duration of rpOptimizeUsings_Apply and cleared in its
        /// finally block.
        /// </summary>
        private TextDocument _TextDocument;
        /// <summary>
        /// When true, the next HasUnusedNamespaceReferences call recomputes _UnusedReferences
        /// instead of reusing the cached ranges.
        /// </summary>
        private bool _NeedRefreshAvailability = true;
        /// <summary>
        /// Logical ranges of unused references in the current file, sorted by position; deleted on
        /// apply and struck through in the preview.
        /// </summary>
        private SourceRangeCollection _UnusedReferences = new SourceRangeCollection();
        /// <summary>
        /// Span from the first to the last namespace reference, invalidated when the preview is
        /// shown and again when it is hidden.
        /// </summary>
        private SourceRange _PreviewRange;
        private bool _PreviewIsActive;
        private bool _CanStartRefactoring;
        /// <summary>
        /// Options read from storage, reloaded when this plug-in's options page changes.
        /// </summary>
        private OptimizeReferencesOptions _Options;

        #endregion

        public OptimizeReferencesPlugIn()
        {
            // InitializeComponent must run first because it creates rpOptimizeUsings, which
            // LoadUserInterfaceText writes to.
            InitializeComponent();
            LoadUserInterfaceText();

            _Options = LoadOptions();
            // Refactoring is enabled only after this event fires; see EventNexus_SolutionParsed.
            EventNexus.SolutionParsed += EventNexus_SolutionParsed;
        }

        #region Life Cycle
        public override void InitializePlugIn()
        {
            base.InitializePlugIn();
        }
        public override void FinalizePlugIn()
        {
            base.FinalizePlugIn();
        }
        #endregion

        public void LoadUserInterfaceText()
        {
            rpOptimizeUsings.Description = OptimizeReferences.Description;
            rpOptimizeUsings.DisplayName = OptimizeReferences.Name;
            rpOptimizeUsings.ActionHintText = OptimizeReferences.ActionHintText;
            rpOptimizeUsings.CodeIssueMessage = "Redundant namespace reference";
        }

        private OptimizeReferencesOptions LoadOptions()
        {
            // Starts from the default settings so any value missing from storage keeps its
            // default, then overwrites them from storage, which the using block disposes
            // afterward.
            OptimizeReferencesOptions result = OptimizeReferencesOptions.Default;
            using (DecoupledStorage storage = OptOptimizeReferences.Storage)
            {
                result.Load(storage);
            }

            return result;
        }

        #region Utilities
        private void InitializeVariables()
        {
            _TextDocument = SolriNex.Documents.ActiveTextDocument;
        }
        private void ClearVariables()
        {
            _TextDocument = null;
        }
        private bool VariablesAreValid()
        {
            return _TextDocument != null;
        }
        /// <summary>
        /// Returns the element itself when it is a namespace reference; otherwise asks GetParent
        /// for an enclosing NamespaceReference, so a caret on a name inside a using directive still
        /// resolves. Returns null when there is none.
        /// </summary>
        private NamespaceReference GetActiveNamespaceReference(LanguageElement active)
        {
            if (active == null)
                return null;

            if (active is NamespaceReference)
                return (NamespaceReference)active;

            return active.GetParent(LanguageElementType.NamespaceReference) as NamespaceReference;
        }
        /// <summary>
        /// Turns the references into their logical source ranges, skipping any that do not convert
        /// to a language element or that have an empty range. Returns null for null or empty input,
        /// but a non-empty input can still yield an empty collection.
        /// </summary>
        private SourceRangeCollection GetRangesToReplace(IElementCollection references)
        {
            if (references == null || references.Count == 0)
                return null;

            SourceRangeCollection ranges = new SourceRangeCollection((TextDocument)null);
            int len = references.Count;

            for (int i = 0; i < len; i++)
            {
                LanguageElement le = references[i].ToLanguageElement();
                if (le == null)
                    continue;

                SourceRange range = le.Range.LogicalRange;
                if (!range.IsEmpty)
                {
                    ranges.Add(range);
                }
            }

            return ranges;
        }
        private void DoNotConsiderSystem(LanguageElementCollection references)
        {
            int len = references.Count;
            for (int i = 0; i < len; i++)
            {
                if (references[i].Name == STR_System)
                {
                    references.RemoveAt(i);
                    return;
                }
            }
        }
        /// <summary>
        /// Rebuilds the cache at most once per invalidation: the flag is cleared before the search,
        /// so a file with no unused references leaves the cache empty and later calls return false
        /// without searching again.
        /// </summary>
        private bool HasUnusedNamespaceReferences(SourceFile file)
        {
            if (file == null)
                return false;

            if (_NeedRefreshAvailability)
            {
                _NeedRefreshAvailability = false;
                _UnusedReferences.Clear();

                IElementCollection references = NamespaceReferencesHelper.GetUnusedReferences(file, _Options.StoreSystemReference);
                if (references == null || references.Count == 0)
                    return false;

                SourceRangeCollection ranges = GetRangesToReplace(references);
                if (ranges != null)
                {
                    // Sorting by position lets ReplaceTextFromRanges delete from the end backward.
                    ranges.Sort();
                    _UnusedReferences = ranges;
                }
            }

            return _UnusedReferences != null && _UnusedReferences.Count > 0;
        }
        private bool IsLargeFile(IDocument document)
        {
            if (document == null)
                return false;

            return document.LineCount >= INT_LargeFileLineCount;
        }
        /// <summary>
        /// Shows the refactoring only when there is an active element, no selection, InSingleFile
        /// is false, the caret is on or inside a namespace reference, and the file has unused
        /// references. This call also fills the cache that ApplyRefactoring later deletes from.
        /// </summary>
        private RefactoringAvailability GetAvailability(CheckAvailabilityEventArgs args)
        {
            RefactoringAvailability result = RefactoringAvailability.Hide;
            LanguageElement active = args.Element;
            if (active == null || args.InSingleFile || args.SelectionExists)
            {
                return result;
            }

            NamespaceReference namespaceReference = GetActiveNamespaceReference(active);
            if (namespaceReference == null)
            {
                return result;
            }

            if (HasUnusedNamespaceReferences(active.FileNode))
            {
                return RefactoringAvailability.Available;
            }

            return RefactoringAvailability.Hide;
        }
        /// <summary>
        /// The start line is read before the deletion so the same line can be checked afterward. If
        /// only whitespace remains, for example when a whole "using X;" directive was removed, the
        /// line itself is deleted too.
        /// </summary>
        private void ReplaceTextFromRange(SourceRange range)
        {
            if (range.IsEmpty)
                return;

            int line = range.Start.Line;
            _TextDocument.DeleteText(range);

            string text = _TextDocument.GetLine(line);
            text = text.Trim();
            if (text == string.Empty)
            {
                _TextDocument.DeleteLine(line);
            }
        }
        /// <summary>
        /// Deleting from the last range to the first keeps the positions of earlier ranges valid,
        /// because each deletion only shifts text that comes after it.
        /// </summary>
        private void ReplaceTextFromRanges(SourceRangeCollection ranges)
        {
            if (ranges == null || ranges.Count == 0)
                return;

            int len = ranges.Count;
            for (int i = len - 1; i >= 0; i--)
            {
                ReplaceTextFromRange(ranges[i]);
            }
        }
        /// <summary>
        /// Depends on _UnusedReferences having been filled by an earlier availability check. It
        /// reloads the options from storage rather than using _Options, then sorts the remaining
        /// references.
        /// </summary>
        private void ApplyRefactoring()
        {
            OptimizeReferencesOptions options = LoadOptions();
            ReplaceTextFromRanges(_UnusedReferences);
            SortReferencesHelper.SortReferences(_TextDocument, options.SortMode, options.SortSystemReferences);            
        }
        #endregion
        #region Preview Utilities
        /// <summary>
        /// Covers everything from the start of the first namespace reference to the end of the last
        /// one, so one invalidation repaints the whole block. It is empty when there is no active
        /// file or no references.
        /// </summary>
        private SourceRange GetTotalRangeToPreview()
        {
            SourceFile file = SolriNex.Source.ActiveSourceFile;
            if (file == null)
                return SourceRange.Empty;

            LanguageElementCollection references = NamespaceReferencesHelper.GetNamespaceReferencesFromFile(file, true);
            if (references == null || references.Count == 0)
            {
                return SourceRange.Empty;
            }

            LanguageElement start = references[0];
            LanguageElement end = references[references.Count - 1];
            SourceRange totalRange = new SourceRange(start.Range.Start, end.Range.End);

            return totalRange.LogicalRange;
        }
        private void PaintRange(TextView view, SourceRange range)
        {
            if (view == null || range.IsEmpty)
                return;

            // The smoothing mode belongs to the shared editor Graphics, so it is restored in the
            // finally block even if painting throws.
            SmoothingMode currentSmoothingMode = view.Graphics.SmoothingMode;
            view.Graphics.SmoothingMode = SmoothingMode.AntiAlias;

            try
            {
                using (StrikeThrough strikeThrough = new StrikeThrough())
                {
                    strikeThrough.TextView = view;
                    strikeThrough.Range = range;
                    strikeThrough.Paint(view.Graphics);
                }
            }
            finally
            {
                view.Graphics.SmoothingMode = currentSmoothingMode;
            }
        }
        private void PaintPreview(TextView view)
        {
            if (_UnusedReferences == null || _UnusedReferences.Count == 0)
                return;

            int len = _UnusedReferences.Count;
            for (int i = 0; i < len; i++)
            {
                PaintRange(view, _UnusedReferences[i]);
            }
        }
        #endregion

        #region Handles Events
        private void rpOptimizeUsings_LanguageSupported(LanguageSupportedEventArgs ea)
        {
            // Handled is true only for these three language IDs; any other language leaves it
            // false.
            ea.Handled = ea.LanguageID == "CSharp" || ea.LanguageID == "C/C++" || ea.LanguageID == "Basic";
        }

        private void rpOptimizeUsings_CheckAvailability(object sender, CheckAvailabilityEventArgs ea)
        {
            // Hidden by default, so nothing is offered before the solution has been parsed.
            ea.Availability = RefactoringAvailability.Hide;
            if (_CanStartRefactoring)
            {
                ea.Availability = GetAvailability(ea);
            }
        }

        private void rpOptimizeUsings_Apply(object sender, ApplyRefactoringEventArgs ea)
        {
            // Captures the active document for ApplyRefactoring and clears it afterward, even on
            // exceptions, so no document reference outlives the call.
            InitializeVariables();
            try
            {
                if (VariablesAreValid())
                {
                    ApplyRefactoring();
                }
            }
            finally
            {
                ClearVariables();
            }
        }
        private void EventNexus_SolutionParsed(object sender, EventArgs e)
        {
            _CanStartRefactoring = true;
        }

        private void OptimizeReferencesPlugIn_AfterClosingSolution()
        {
            _CanStartRefactoring = false;
        }

        /// <summary>
        /// Switching documents makes the cached ranges stale, so they are dropped and recomputed on
        /// the next availability check.
        /// </summary>
        private void OptimizeReferencesPlugIn_TextDocumentActivated(TextDocumentEventArgs ea)
        {
            if (!_CanStartRefactoring)
                return;

            _NeedRefreshAvailability = true;
            if (_UnusedReferences != null)
                _UnusedReferences.Clear();
        }

        private void OptimizeReferencesPlugIn_TextDocumentDeactivated(TextDocumentEventArgs ea)
        {
            if (!_CanStartRefactoring)
                return;

            _NeedRefreshAvailability = true;
            if (_UnusedReferences != null)
                _UnusedReferences.Clear();
        }

        private void OptimizeReferencesPlugIn_AfterParse(AfterParseEventArgs ea)
        {
            if (!_CanStartRefactoring)
                return;

            TextDocument activeDocument = SolriNex.Documents.ActiveTextDocument;
            // Only a reparse of the document currently being edited invalidates the cache; parses
            // of other documents are ignored.
            if (activeDocument == null || ea.TextDocument != activeDocument)
                return;

            _NeedRefreshAvailability = true;
            if (_UnusedReferences != null)
                _UnusedReferences.Clear();
        }
        /// <summary>
        /// Marks the preview active and invalidates the reference block so the editor repaints it,
        /// which runs EditorPaintForeground. With no references, the preview stays inactive.
        /// </summary>
        private void rpOptimizeUsings_PreparePreview(object sender, PrepareRefactoringPreviewEventArgs ea)
        {
            _PreviewRange = GetTotalRangeToPreview();
            if (_PreviewRange.IsEmpty)
                return;

            _PreviewIsActive = true;
            ea.TextView.Invalidate(_PreviewRange);
        }

        /// <summary>
        /// Invalidating the same range again repaints it without the strike-throughs.
        /// </summary>
        private void rpOptimizeUsings_HidePreview(object sender, HideRefactoringPreviewEventArgs ea)
        {
            _PreviewIsActive = false;

            if (!_PreviewRange.IsEmpty)
            {
                ea.TextView.Invalidate(_PreviewRange);
            }
        }
        private void OptimizeReferencesPlugIn_EditorPaintForeground(EditorPaintEventArgs ea)
        {
            if (_PreviewIsActive)
            {
                PaintPreview(ea.TextView);
            }
        }
        private void OptimizeReferencesPlugIn_OptionsChanged(OptionsChangedEventArgs ea)
        {
            // Ignores changes to other options pages. After this page changes, the reloaded
            // settings, such as whether the System reference is kept, make the cached ranges
            // stale.
            if (!ea.OptionsPages.Contains(OptOptimizeReferences.FullPath))
                return;

            _Options = LoadOptions();
            _NeedRefreshAvailability = true;
            if (_UnusedReferences != null)
                _UnusedReferences.Clear();
        }

        private void cipRedundantNamespaceReferences_CheckCodeIssues(object sender, CheckCodeIssuesEventArgs ea)
        {
            // Creates a new searcher for each check, with the current keep-System setting.
            bool storeSystemReference = _Options != null ? _Options.StoreSystemReference : BOOL_StoreSystemReference;
            RedundantNamespaceReferenceSearcher rnrSearcher = new RedundantNamespaceReferenceSearcher();
            rnrSearcher.StoreSystemReference = storeSystemReference;
            rnrSearcher.CheckCodeIssues(ea);
        }

        /// <summary>
        /// Offers a submenu item for each sort mode that CanSortReferences accepts for this file's
        /// references. The refactoring is available when at least one mode applies, and nothing is
        /// offered when the caret is not in a namespace reference.
        /// </summary>
        private void rpSortReferences_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea)
        {
            NamespaceReference namespaceRef = GetActiveNamespaceReference(ea.Element);
            if (namespaceRef == null)
                return;

            LanguageElementCollection references = NamespaceReferencesHelper.GetNamespaceReferencesFromFile(namespaceRef.FileNode, false);
            if (references == null)
                return;

            bool sortSystemReferences = _Options != null ? _Options.SortSystemReferences : BOOL_SortSystemReferences;
            bool alphabetically, length;
            alphabetically = alphabetically = SortReferencesHelper.CanSortReferences(references, NamespaceReferencesSortMode.ByAlphabet,
                sortSystemReferences, false);
            if (alphabetically)
            {
                ea.AddSubMenuItem(STR_Alphabetically);
            }

            length = SortReferencesHelper.CanSortReferences(references, NamespaceReferencesSortMode.ByLength, sortSystemReferences, false);
            if (length)
            {
                ea.AddSubMenuItem(STR_ByLength);
            }

            // Equivalent to alphabetically || length.
            ea.Available = alphabetically ? alphabetically : length;
        }

        private void rpSortReferences_Apply(object sender, ApplyContentEventArgs ea)
        {
            // Sorts alphabetically unless the selected submenu item is "By Length", including when
            // no item was selected.
            NamespaceReferencesSortMode mode = NamespaceReferencesSortMode.ByAlphabet;

            SubMenuItem menuItem = ea.SelectedSubMenuItem;
            if (menuItem != null && menuItem.Name == STR_ByLength)
            {
                mode = NamespaceReferencesSortMode.ByLength;
            }

            bool sortSystemReferences = _Options != null ? _Options.SortSystemReferences : BOOL_SortSystemReferences;
            SortReferencesHelper.SortReferences(ea.TextDocument, mode, sortSystemReferences);
        }
        #endregion
    }
}
