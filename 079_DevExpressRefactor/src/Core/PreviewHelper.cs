/*
 * Shows a preview of pending file changes in the active editor view. For each visible change it
 * strikes through the affected range, marks its top with an insert symbol, and opens a code
 * preview window holding the new text. PreparePreview keeps only the changes in the active
 * document that have a visible end. It stores their ranges, the union range to repaint and the
 * cleaned replacement texts in fields, then invalidates that area and opens the windows. Paint
 * draws the marks on the given view while the preview is active. HidePreview closes the windows
 * and repaints the area, so it ends what PreparePreview began.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Collections.Specialized;
using System.Drawing.Drawing2D;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Core.Replacement;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.UserControls;

namespace DevExpress.Refactor.Core {
    using SolriNex = DevExpress.SolriNex.Core.SolriNex;
    public class PreviewHelper {
        /// <summary>
        /// Wrapper text stripped from each change before it is shown, so the preview holds only the
        /// inner code.
        /// </summary>
        const string STR_MultiLinkPrefix = "«MultiLink(";
        const string STR_MultiLinkSyfix = ")»";

        TextView _ActiveView;
        /// <summary>
        /// Set only when PreparePreview found an active view and visible changes; Paint and
        /// HidePreview do nothing while it is false.
        /// </summary>
        bool _PreviewIsActive;
        /// <summary>
        /// Union of all visible change ranges; it is invalidated when the preview is shown and
        /// again when it is hidden.
        /// </summary>
        SourceRange _InvalidateRange;
        /// <summary>
        /// Parallel to _NewExpansions: the range and the text at the same index belong to the same
        /// change.
        /// </summary>
        SourceRangeCollection _PreviewRanges;
        StringCollection _NewExpansions;
        /// <summary>
        /// Created in the constructor. HideCodePreviewWindows empties it rather than replacing it,
        /// so a later PreparePreview reuses the same list.
        /// </summary>
        ArrayList _CodePreviewWindows;

        public PreviewHelper() {
            _CodePreviewWindows = new ArrayList();
        }
        void ClearFields() {
            _PreviewRanges = null;
            _NewExpansions = null;
            _InvalidateRange = SourceRange.Empty;
            _CodePreviewWindows = null;
        }
        /// <summary>
        /// A change counts only when its path equals the document's full name and the line of its
        /// start or its end is visible. A change that spans the whole view with both ends
        /// off-screen is left out.
        /// </summary>
        bool ChangeIsVisible(TextView view, FileChange change) {
            if (view == null || change == null)
                return false;
            TextDocument document = view.TextDocument;
            if (document == null || document.FullName != change.Path)
                return false;
            SourceRange range = change.Range;
            return view.LineOffsetIsVisible(range.Start) || view.LineOffsetIsVisible(range.End);
        }
        FileChangeCollection GetVisibleChanges(FileChangeCollection changes) {            
            if (changes == null)
                return null;
            // Every change is tested against the active view, so changes to other files never
            // reach the preview.
            TextView textView = SolriNex.Documents.ActiveTextView;
            TextDocument document = SolriNex.Documents.ActiveTextDocument;
            string fileName = document != null ? document.FullName : null;
            FileChangeCollection result = new FileChangeCollection();
            for (int i = 0; i < changes.Count; i++) {
                if (ChangeIsVisible(textView, changes[i]))
                    result.Add(changes[i]);
            }
            return result;
        }
        SourceRangeCollection GetPreviewRanges(FileChangeCollection changes, out SourceRange previewRange, out StringCollection newExpansions) {
            previewRange = SourceRange.Empty;
            newExpansions = null;
            FileChangeCollection visibleChanges = GetVisibleChanges(changes);
            if (visibleChanges == null || visibleChanges.Count == 0)
                return null;
            newExpansions = new StringCollection();
            SourceRangeCollection ranges = new SourceRangeCollection((TextDocument)null);
            for (int i = 0; i < visibleChanges.Count; i++) {
                FileChange change = visibleChanges[i];
                // The invalidate range grows to cover every visible change, so one repaint covers
                // them all.
                previewRange = SourceRange.Union(previewRange, change.Range);
                ranges.Add(change.Range);
                string s = change.Text;
                s = s.Replace(STR_MultiLinkPrefix, String.Empty);
                s = s.Replace(STR_MultiLinkSyfix, String.Empty);
                // Example: "«MultiLink(x)», " loses both markers and becomes "x, ", and trimming
                // spaces, commas and line breaks at both ends leaves "x".
                s = s.TrimStart(' ', ',', '\r', '\n');
                s = s.TrimEnd(' ', ',', '\r', '\n');
                newExpansions.Add(s);
            }
            return ranges;
        }
        void CreateCodePreviewWindow(TextView view, SourcePoint target, string code) {
            // An empty anchor or empty text creates no window, so the list may hold fewer windows
            // than there are ranges.
            if (target.IsEmpty || SolriNex.StrUtil.IsNullOrEmpty(code))
                return;
            CodePreviewWindow previewWindow = new CodePreviewWindow(view, target);
            previewWindow.AddHighlightedCode(code);
            _CodePreviewWindows.Add(previewWindow);
        }
        void ShowCodePreviewWindows() {
            if (_CodePreviewWindows == null || _CodePreviewWindows.Count == 0)
                return;
            int count = _CodePreviewWindows.Count;
            for (int i = 0; i < count; i++) {
                CodePreviewWindow previewWindow = _CodePreviewWindows[i] as CodePreviewWindow;
                if (previewWindow != null)
                    previewWindow.ShowPreview();
            }
        }
        void HideCodePreviewWindows() {
            if (_CodePreviewWindows == null || _CodePreviewWindows.Count == 0)
                return;
            int count = _CodePreviewWindows.Count;
            for (int i = 0; i < count; i++) {
                CodePreviewWindow previewWindow = _CodePreviewWindows[i] as CodePreviewWindow;
                if (previewWindow != null)
                    previewWindow.HidePreview();
            }
            // Cleared after hiding, so windows from an earlier preview are not shown again next
            // time.
            _CodePreviewWindows.Clear();
        }
        void CreateCodePreviewWindows(TextView view, SourceRangeCollection ranges, StringCollection expansions) {
            if (ranges == null || ranges.Count == 0 || expansions == null || expansions.Count == 0)
                return;
            // Pairs each range with its text by index and stops at the shorter collection.
            int count = Math.Min(ranges.Count, expansions.Count);
            for (int i = 0; i < count; i++) {
                CreateCodePreviewWindow(view, ranges[i].LogicalRange.Start, expansions[i]);
            }
            ShowCodePreviewWindows();
        }
        void PaintRange(TextView view, SourceRange range) {
            if (view == null || range.IsEmpty)
                return;
            // The smoothing mode is saved here and restored in finally, so the view's graphics
            // stay as they were even if drawing throws.
            SmoothingMode modeSave = view.Graphics.SmoothingMode;
            view.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
            try {
                // The strike-through covers the replaced range, and the insert symbol marks its
                // top point; each painter is disposed right after use.
                using (StrikeThrough strikeThrough = new StrikeThrough()) {
                    strikeThrough.TextView = view;
                    strikeThrough.Range = range;
                    strikeThrough.FillColor = RefactorColors.StrikeThrough;
                    strikeThrough.Paint(view.Graphics);
                }
                using (InsertSymbol insertSymbol = new InsertSymbol()) {
                    insertSymbol.TextView = view;
                    insertSymbol.FillColor = RefactorColors.InsertSymbol;
                    insertSymbol.Point = range.Top;
                    insertSymbol.Paint(view.Graphics);
                }
            }
            finally {
                view.Graphics.SmoothingMode = modeSave;
            }
        }
        void PaintPreview(TextView view, SourceRangeCollection ranges) {
            if (view == null || ranges == null || ranges.Count == 0)
                return;
            for (int i = 0; i < ranges.Count; i++) {
                PaintRange(view, ranges[i]);
            }
        }
        /// <summary>
        /// Must run before Paint has anything to draw. If no view or no visible change is found, it
        /// returns before setting the active flag.
        /// </summary>
        public void PreparePreview(FileChangeCollection changes) {
            _ActiveView = SolriNex.Documents.ActiveTextView;
            _PreviewRanges = GetPreviewRanges(changes, out _InvalidateRange, out _NewExpansions);
            if (_ActiveView == null || _InvalidateRange.IsEmpty || _PreviewRanges == null)
                return;
            _PreviewIsActive = true;
            Rectangle rect = _ActiveView.GetRectangleFromRange(_InvalidateRange);
            // Grows the area by 4 pixels on each side, so marks drawn slightly beyond the text
            // bounds are repainted too.
            rect.Inflate(4, 4);
            _ActiveView.Invalidate(rect);
            // The windows open after the invalidation and are anchored at the start of each
            // change's logical range.
            CreateCodePreviewWindows(_ActiveView, _PreviewRanges, _NewExpansions);
        }
        public void HidePreview() {
            if (!_PreviewIsActive)
                return;
            // Cleared first, so a second call does nothing and Paint stops drawing.
            _PreviewIsActive = false;
            HideCodePreviewWindows();
            if (_ActiveView != null && !_InvalidateRange.IsEmpty) {
                Rectangle rect = _ActiveView.GetRectangleFromRange(_InvalidateRange);
                // Repaints the same area, grown by 3 pixels a side, so the strike-through marks
                // are erased.
                rect.Inflate(3, 3);
                _ActiveView.Invalidate(rect);
            }
        }
        /// <summary>
        /// Draws on the view passed in, not on the stored active view, using the ranges from the
        /// last PreparePreview.
        /// </summary>
        public void Paint(TextView view) {
            if (!_PreviewIsActive)
                return;
            PaintPreview(view, _PreviewRanges);
        }
    }
}
