/*
 * Captures the editor state a painting handler needs as a snapshot taken when SetValues runs:
 * document, file node, active flag, window width, space width, line-height fractions, caret line,
 * the top and bottom visible lines and the selection. Other properties read the TextView live on
 * each access, so they can differ from the snapshot if the view changes during painting.
 * Visibility helpers combine the snapshotted top and bottom lines with the view's collapsed-region
 * queries, and the GetPoint overloads map source positions to screen points through the view.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.Core;

namespace DevExpress.SolriNex.Core
{
    public class BaseEditorPaintEventArgs : EditorEventArgs
    {
        /// <summary>
        /// Fractions of a line height, computed once as floats. For a height of 16: Half 8, Quarter
        /// 4, ThreeQuarters 12, Third about 5.33 and TwoThirds about 10.67.
        /// </summary>
        public struct LineHeightMetrics
        {
            public readonly float Half;
            public readonly float Quarter;
            public readonly float ThreeQuarters;
            public readonly float Third;
            public readonly float TwoThirds;

            /// <summary>
            /// The default struct value, with every fraction 0; it is in place before SetValues
            /// runs and after ClearValues.
            /// </summary>
            public static readonly LineHeightMetrics Empty = new LineHeightMetrics();
            public LineHeightMetrics(int lineHeight)
            {
                Half = lineHeight / 2f;
                Quarter = lineHeight / 4f;
                // Dividing by a float literal first keeps the fraction: 15 / 4f * 3 gives 11.25,
                // while integer division would give 9.
                ThreeQuarters = lineHeight / 4f * 3;
                Third = lineHeight / 3f;
                TwoThirds = lineHeight / 3f * 2;
            }
        }

        #region Fields 
        private TextDocument _TextDocument;
        private int _BottomLine;
        private int _DisplayWidth;
        private LanguageElement _FileNode;
        private LineHeightMetrics _LineMetrics = LineHeightMetrics.Empty;
        private int _SpaceWidth;
        private bool _TextViewIsActive;
        private int _TopLine;

        /// <summary>
        /// The selection fields are written only when a selection exists, so read them only while
        /// SelectionExists is true.
        /// </summary>
        private int _CaretLine;
        private SourceRange _SelectionRange;
        private bool _SelectionExists;
        private int _SelectionStartLine;
        private int _SelectionStartViewColumn;
        private int _SelectionEndLine;
        private int _SelectionEndViewColumn;
        #endregion

        /// <summary>
        /// Blank instance with no view: snapshot fields hold defaults, and members that read
        /// TextView live need SetValues with a view first.
        /// </summary>
        public BaseEditorPaintEventArgs()
        {
            ClearValues();
        }

        /// <summary>
        /// The implicit base constructor runs the ClearValues override first, and SetValues then
        /// fills the snapshot.
        /// </summary>
        public BaseEditorPaintEventArgs(TextView textView)
        {
            SetValues(textView);
        }

        protected internal override void ClearValues()
        {
            base.ClearValues();

            _TextDocument = null;
            _BottomLine = 0;
            _DisplayWidth = 0;
            _FileNode = null;
            _LineMetrics = LineHeightMetrics.Empty;
            _SpaceWidth = 0;
            _TextViewIsActive = false;
            _TopLine = 0;
        }

        /// <summary>
        /// base.SetValues must run first because every later line reads the TextView property it
        /// assigns.
        /// </summary>
        protected internal override void SetValues(TextView view)
        {
            base.SetValues(view);
            _TextDocument = TextView.TextDocument;
            _FileNode = TextView.FileNode;
            // Active means reference equality with the view reported as active at snapshot time.
            _TextViewIsActive = TextView == SolriNex.TextViews.Active;
            _DisplayWidth = DevExpress.SolriNex.Win32.NativeMethods.GetWindowRect(TextView).Width;
            _SpaceWidth = TextView.SpaceWidth;
            _LineMetrics = new LineHeightMetrics(TextView.LineHeight);
            _CaretLine = TextView.Caret.Line;
            // Fills TopLine and BottomLine, the bounds that every visibility check tests against.
            TextView.GetTopAndBottomLines(out _TopLine, out _BottomLine);
            _SelectionExists = TextView.Selection.Exists;
            if (_SelectionExists)
            {
                _SelectionRange = TextView.Selection.Range;
                _SelectionStartLine = TextView.Selection.StartLine;
                _SelectionStartViewColumn = TextView.Selection.StartViewColumn;
                _SelectionEndLine = TextView.Selection.EndLine;
                _SelectionEndViewColumn = TextView.Selection.EndViewColumn;
            }
        }
        /// <summary>
        /// A null element gives false. Outside C++ this is plain RangeIsVisible on the element's
        /// range. For C++, the private overload also counts an element whose Expanded flag is set
        /// as visible when its start line is in view, even inside a collapsed region.
        /// </summary>
        public bool ElementIsVisible(LanguageElement element)
        {
            if (element == null)
                return false;
            if (!SolriNex.Language.IsCPlusPlus)
                return RangeIsVisible(element.Range);

            LanguageElement currentElement = element;
            return ElementIsVisible(currentElement, element.Range.Start.Line, element.Range.End.Line);
        }

        /// <summary>
        /// Runs the same tests as RangeIsVisible, except that the start-line check goes through the
        /// element-aware overload.
        /// </summary>
        private bool ElementIsVisible(LanguageElement element, int startLine, int endLine)
        {
            if (endLine < TopLine || startLine > BottomLine)
                return false;
            return StartLineIsVisible(startLine, element) || LineIsVisible(endLine) || ViewIsSurroundedBy(startLine, endLine);
        }

        private bool StartLineIsVisible(int startLine, LanguageElement element)
        {
            if (!LineInView(startLine))
                return false;
            if (element.Expanded)
                return true;
            if (LineInCollapsedRegion(startLine) && !LineIsStartOfRegion(startLine))
                return false;
            return true;
        }

        public System.Drawing.Point GetPoint(int line, int virtualOffset)
        {
            return TextView.GetPoint(line, virtualOffset);
        }

        public bool GetPoint(int line, int virtualOffset, out System.Drawing.Point point)
        {
            return TextView.GetPoint(line, virtualOffset, out point);
        }
        /// <summary>
        /// Maps the element's start line and start offset, not its whole range.
        /// </summary>
        public System.Drawing.Point GetPoint(LanguageElement element)
        {
            return TextView.GetPoint(element.StartLine, element.StartOffset);
        }

        public bool GetPoint(LanguageElement element, out System.Drawing.Point point)
        {
            return TextView.GetPoint(element.StartLine, element.StartOffset, out point);
        }

        public System.Drawing.Point GetPoint(SourcePoint sourcePoint)
        {
            return TextView.GetPoint(sourcePoint);
        }

        public bool GetPoint(SourcePoint sourcePoint, out System.Drawing.Point point)
        {
            return TextView.GetPoint(sourcePoint, out point);
        }
        protected int SelectionStartLine { get { return _SelectionStartLine; } }
        protected int SelectionStartViewColumn { get { return _SelectionStartViewColumn; } }
        protected int SelectionEndLine { get { return _SelectionEndLine; } }
        protected int SelectionEndViewColumn { get { return _SelectionEndViewColumn; } }

        public bool InSelection(int line, int column)
        {
            if (!_SelectionExists)
                return false;
            if (_SelectionRange.Contains(line, column))
            {
                if (line < _SelectionRange.Bottom.Line)
                    return true;
                if (column < _SelectionRange.Bottom.Offset)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Inclusive on both ends against the snapshotted bounds.
        /// </summary>
        public bool LineInView(int line) { return TopLine <= line && line <= BottomLine; }
        public bool LineInCollapsedRegion(int line)
        {
            return TextView.Lines.InCollapsedRegion(line);
        }
        public bool LineIsEndOfRegion(int line)
        {
            return TextView.Lines.EndsRegion(line);
        }
        public bool LineIsStartOfRegion(int line)
        {
            return TextView.Lines.StartsRegion(line);
        }
        public bool LineIsVisible(int line)
        {
            return TextView.Lines.IsVisible(line);
        }

        /// <summary>
        /// First rejects ranges lying wholly above TopLine or below BottomLine. It then accepts the
        /// range if the start line is in view and not hidden inside a collapsed region (a region's
        /// own first line still counts), if the view reports the end line visible, or if the range
        /// spans the whole view. Example: with TopLine 10 and BottomLine 40, a range from 5 to 50
        /// passes the last test even when neither end is on screen.
        /// </summary>
        public bool RangeIsVisible(int startLine, int endLine)
        {
            if (endLine < TopLine || startLine > BottomLine)
                return false;
            return StartLineIsVisible(startLine) || LineIsVisible(endLine) || ViewIsSurroundedBy(startLine, endLine);
        }
        public bool RangeIsVisible(SourceRange range)
        {
            return RangeIsVisible(range.Start.Line, range.End.Line);
        }

        /// <summary>
        /// Reads the live selection, not the snapshot, and is true when the selection starts or
        /// ends on the given line.
        /// </summary>
        public bool SelectionEndsOnLine(int line)
        {
            return TextView.Selection.Exists && (TextView.Selection.StartLine == line || TextView.Selection.EndLine == line);
        }

        public bool StartLineIsVisible(int startLine)
        {
            if (!LineInView(startLine))
                return false;
            if (LineInCollapsedRegion(startLine) && !LineIsStartOfRegion(startLine))
                return false;
            return true;
        }

        /// <summary>
        /// True when the range runs from at or above TopLine to at or below BottomLine.
        /// </summary>
        public bool ViewIsSurroundedBy(int startLine, int endLine)
        {
            return startLine <= TopLine && endLine >= BottomLine;
        }

        /// <summary>
        /// Properties backed by fields return the SetValues snapshot; the rest query TextView on
        /// each read and reflect its current state.
        /// </summary>
        public int BottomLine { get { return _BottomLine; } }
        public int CaretViewColumn { get { return TextView.Caret.ViewColumn; } }
        public int CaretOffset { get { return TextView.Caret.Offset; } }
        public int CaretLine { get { return _CaretLine; } }
        public int DisplayBottomLine { get { return TextView.DisplayBottomLine; } }
        public int DisplayLeftColumn { get { return TextView.DisplayLeftColumn; } }
        public int DisplayTopLine { get { return TextView.DisplayTopLine; } }
        public int DisplayWidth { get { return _DisplayWidth; } }
        public LanguageElement FileNode { get { return _FileNode; } }
        public int LineCount { get { return TextView.Lines.Count; } }
        public int LineHeight { get { return TextView.LineHeight; } }
        public LineHeightMetrics LineMetrics { get { return _LineMetrics; } }
        public int SelectionAnchorOffset { get { return TextView.Selection.AnchorOffset; } }
        public int SelectionAnchorViewColumn { get { return TextView.Selection.AnchorViewColumn; } }
        public int SelectionAnchorLine { get { return TextView.Selection.AnchorLine; } }
        public bool SelectionExists { get { return _SelectionExists; } }
        public int SpaceWidth { get { return _SpaceWidth; } }
        public TextDocument TextDocument { get { return _TextDocument; } }
        public bool TextViewIsActive { get { return _TextViewIsActive; } }
        public int TopLine { get { return _TopLine; } }
        public int VisibleColumnCount { get { return TextView.VisibleColumnCount; } }
        public int VisibleLineCount { get { return TextView.VisibleLineCount; } }

        /// <summary>
        /// Obsolete aliases that forward to the current property names.
        /// </summary>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        [System.Obsolete("Use CaretViewColumn")]
        public int CaretColumn { get { return CaretViewColumn; } }
        [System.Obsolete("Use CaretLine.")]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public int CaretLineNumber { get { return CaretLine; } }
        [System.Obsolete("Use CaretLine.")]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public int CursorLineNumber { get { return CaretLine; } }
        [System.Obsolete("Use CaretOffset.")]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public int CursorOffset { get { return CaretOffset; } }
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        [System.Obsolete("Use LineMetrics.")]
        public LineHeightMetrics LineHeights { get { return LineMetrics; } }
        [System.Obsolete("Use SelectionAnchorViewColumn")]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public int SelectionAnchorColumn { get { return SelectionAnchorViewColumn; } }
    }
}
