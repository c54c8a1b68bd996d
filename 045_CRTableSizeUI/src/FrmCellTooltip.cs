/*
 * Draws a borderless tooltip map of a table or list and lets the user click a cell to jump to its
 * source range. The caller clears the grid with ClearAllRows, calls AddRow before each row's
 * AddCell calls, sets ActiveColumn and ActiveRow (or ActiveItem), then calls ShowHint. ShowHint
 * measures the window, restarts the close timer, subscribes to editor events and shows the form
 * without activating it. Paint lays out each Cell's rectangle once and caches it, and the mouse
 * handlers hit-test against those rectangles. Any caret move, scroll, document switch or close,
 * IDE deactivation, or timer tick hides the form through NeedToHide, which also unsubscribes the
 * editor events.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Win32;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.PlugInCore;
namespace CR_TableSizeUI {

    /// <summary>
    /// Couples a source range with its on-screen rectangle; the rectangle stays Rectangle.Empty
    /// until the first paint lays it out, and empty rectangles are ignored by hit-testing.
    /// </summary>
    public class Cell {
        SourceRange _Range;
        Rectangle _Rectangle;
        int _ColumnSpan;
        public Cell(SourceRange range)
            : this(range, 1) { }
        public Cell(SourceRange range, int columnSpan) {
            _Range = range;
            _Rectangle = Rectangle.Empty;
            _ColumnSpan = columnSpan;
        }
        public SourceRange Range {
            get { return _Range; }
            set { _Range = value; }
        }
        public Rectangle Rectangle {
            get { return _Rectangle; }
            set { _Rectangle = value; }
        }
        public int ColumnSpan {
            get { return _ColumnSpan; }
            set { _ColumnSpan = value; }
        }
    }
    public partial class FrmCellTooltip : Form {
        const int INT_CellHeight = 12;
        const int INT_TableCellWidth = 12;
        const int INT_ListCellWidth = 36;
        const int INT_CellLeftMargin = 8;
        const int INT_CellTopMargin = 8;
        const int INT_CellRightMargin = 8;
        const int INT_CellBottomMargin = 8;
        const int INT_CellBorder = 2;
        const int INT_TitleTopMargin = 3;
        const int INT_TitleLeftMargin = 3;
        const int INT_TitleRightMargin = 5;
        const int INT_TitleIndexMargin = 2; // vertical gap between the bottom of the title and the top of the indices.
        const int INT_IndexCellMargin = 2; // vertical gap between the index and the top of the first cell.
        const int INT_IndexSeparator = 6; // gap between CurrentColumn and Row key
        /// <summary>
        /// Set as a side effect of the ActiveColumn, ActiveRow and ActiveItem setters, so the last
        /// of those assigned decides between table and list layout.
        /// </summary>
        NavigationStyle _NavigationStyle;
        Rectangle _ActiveRect;

        Color CLR_Border = Color.FromArgb(163, 185, 227);
        Color CLR_TitleText = Color.FromArgb(94, 133, 206);
        Color CLR_LowEmphasisText = Color.FromArgb(94, 133, 206);
        Color CLR_HighEmphasisText = Color.FromArgb(11, 51, 129);
        Color CLR_CellBorder = Color.FromArgb(122, 156, 222);

        /// <summary>
        /// One list per row in source order; _CurrentRow is the last one added and receives AddCell
        /// calls.
        /// </summary>
        List<List<Cell>> _Rows = new List<List<Cell>>();
        List<Cell> _CurrentRow;
        int _NumRows;
        /// <summary>
        /// Widest row seen so far, counted in spanned columns; it is only updated when a row is
        /// closed, by AddRow or ShowHint.
        /// </summary>
        int _MaxCells;
        int _CellsInThisRow;
        int _ActiveColumn;
        int _ActiveRow;
        int _ActiveItem;
        bool _IsUp;

        /// <summary>
        /// Adds the span, not 1, to the row total, so a cell spanning 3 columns widens the tooltip
        /// like 3 cells. AddRow must come first, because _CurrentRow is null after construction or
        /// ClearAllRows.
        /// </summary>
        internal void AddCell(SourceRange range, int columnSpan) {
            Cell cell = new Cell(range, columnSpan);
            _CellsInThisRow += columnSpan;
            _CurrentRow.Add(cell);
        }
        internal void AddCell(SourceRange range) {
            int columnSpan = 1;
            AddCell(range, columnSpan);
        }
        /// <summary>
        /// Closes the previous row by folding its count into _MaxCells before starting a new one.
        /// Example: rows of 2, 3 and 1 cells raise _MaxCells to 2 at the second AddRow and to 3 at
        /// the third; the final row of 1 is folded in by ShowHint and leaves it at 3.
        /// </summary>
        internal void AddRow() {
            CalculateMaxCellsInRow();
            _CellsInThisRow = 0;
            _CurrentRow = new List<Cell>();
            _Rows.Add(_CurrentRow);
            _NumRows++;
        }
        internal void ClearAllRows() {
            _Rows.Clear();
            _CellsInThisRow = 0;
            _NumRows = 0;
            _MaxCells = 0;
            _CurrentRow = null;
        }
        public FrmCellTooltip() {
            // With user painting and double buffering, and OnPaintBackground left empty, the Paint
            // handler alone draws the whole client area, as DrawBorder fills it first.
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
            InitializeComponent();
        }

        protected override CreateParams CreateParams {
            get {
                CreateParams ret = base.CreateParams;
                ret.ClassStyle |= 0x00020000;  // CS_DROPSHADOW
                return ret;
            }
        }

        protected override void OnPaintBackground(PaintEventArgs e) { }

        /// <summary>
        /// Order matters: the last row is folded into _MaxCells before SetSize measures, and events
        /// are unhooked before being hooked so a repeated ShowHint does not subscribe each handler
        /// twice.
        /// </summary>
        public void ShowHint() {
            _ActiveRect = Rectangle.Empty;
            CalculateMaxCellsInRow();
            ResetTimer();
            SetSize();
            UnhookEvents();
            HookEvents();
            if (!this.Visible)
                NativeMethods.ShowWindow(Handle, 4);
            // Repositions and resizes the window with SWP_NOACTIVATE, so the editor keeps keyboard
            // focus while the tooltip is shown.
            NativeMethods.SetWindowPos((DevExpress.SolriNex.Win32.HWND)this.Handle, (DevExpress.SolriNex.Win32.HWND)(IntPtr)(-1), this.Left, this.Top, this.Width, this.Height, DevExpress.SolriNex.Win32.WindowPosFlags.SWP_NOACTIVATE);
            _IsUp = true;
        }
        private void CalculateMaxCellsInRow() {
            if (_CellsInThisRow > _MaxCells) _MaxCells = _CellsInThisRow;
        }
        /// <summary>
        /// Returns the first cell whose cached rectangle contains the point, or null; before the
        /// first paint every rectangle is empty, so nothing can be hit.
        /// </summary>
        private Cell GetCellAtPoint(Point point) {
            foreach (List<Cell> row in _Rows) {
                foreach (Cell cell in row) {
                    if (cell.Rectangle != Rectangle.Empty) {
                        if (cell.Rectangle.Contains(point))
                            return cell;
                    }
                }
            }
            return null;
        }
        private void HookEvents() {
            EventNexus.CaretMoved += new CaretMovedEventHandler(EventNexus_CaretMoved);
            EventNexus.EditorScrolled += new EditorScrolledEventHandler(EventNexus_EditorScrolled);
            EventNexus.DocumentActivated += new DocumentEventHandler(EventNexus_DocumentActivated);
            EventNexus.DocumentClosing += new DocumentEventHandler(EventNexus_DocumentClosing);
            EventNexus.VisualStudioDeactivated += new DefaultHandler(EventNexus_VisualStudioDeactivated);
        }
        public void NeedToHide() {
            _IsUp = false;
            UnhookEvents();
            this.Visible = false;
        }
        /// <summary>
        /// Switching the timer off and on restarts the countdown from zero (10000 ms as set up in
        /// InitializeComponent).
        /// </summary>
        private void ResetTimer() {
            tmrClose.Enabled = false;
            tmrClose.Enabled = true;
        }
        /// <summary>
        /// Table cells are 12 pixels wide and list items 36, as list items are drawn as one column
        /// of wider bars.
        /// </summary>
        private int GetCellWidth() {
            int cellWidth;
            if (NavigationStyle == NavigationStyle.TwoDimensional)
                cellWidth = INT_TableCellWidth;
            else
                cellWidth = INT_ListCellWidth;
            return cellWidth;
        }
        /// <summary>
        /// Sizes the window to the widest of the cell grid, the index labels and the bold title,
        /// with the index labels measured at their largest values (_MaxCells columns, _NumRows
        /// rows). Example for a table with 3 columns and 3 rows: cellsWidth = 3 * (12 + 2) + 8 + 8
        /// - 2 = 56, and cellsHeight = 3 * (12 + 2) = 42, from which one trailing border of 2 is
        /// subtracted in the height sum.
        /// </summary>
        private void SetSize() {
            SizeF titleSize;
            using (Font boldFont = new Font(Font, FontStyle.Bold))
                titleSize = TextDrawHelper.GetTextBox(Text, Handle, boldFont);
            int cellWidth = GetCellWidth();

            SizeF activeColSize;
            SizeF activeRowSize;
            if (NavigationStyle == NavigationStyle.TwoDimensional) {
                activeColSize = TextDrawHelper.GetTextBox(String.Format("Column: {0}", _MaxCells), Handle, Font);
                activeRowSize = TextDrawHelper.GetTextBox(String.Format("Row: {0}", _NumRows), Handle, Font);
            } else {
                activeColSize = TextDrawHelper.GetTextBox(String.Format("Item: {0}", _NumRows), Handle, Font);
                activeRowSize = SizeF.Empty;
            }

            int cellsWidth = (_MaxCells * (cellWidth + INT_CellBorder)) + INT_CellLeftMargin + INT_CellRightMargin - INT_CellBorder;

            int statusLabelsWidth = (int)Math.Ceiling(activeColSize.Width + INT_IndexSeparator + activeRowSize.Width) + INT_TitleLeftMargin + INT_TitleRightMargin;
            int titleWidth = (int)Math.Ceiling(titleSize.Width) + INT_TitleLeftMargin + INT_TitleRightMargin;

            // The overall width is the maximum of:
            // * the cell width (the widest are laid out horizontally)
            // * the width of the indices label plus margins
            // * the width of the title label plus margins
            int width = Math.Max(cellsWidth, Math.Max(statusLabelsWidth, titleWidth));

            int cellsHeight = _NumRows * (INT_CellHeight + INT_CellBorder);
            int statusLabelHeight = (int)Math.Ceiling(Math.Max(activeColSize.Height, activeRowSize.Height));
            int titleHeight = (int)Math.Ceiling(titleSize.Height);
            int height =
                INT_TitleTopMargin + titleHeight + INT_TitleIndexMargin +
                INT_IndexCellMargin + statusLabelHeight +
                cellsHeight - INT_CellBorder +
                INT_CellBottomMargin;

            Width = width;
            Height = height;

        }
        private void UnhookEvents() {
            EventNexus.CaretMoved -= new CaretMovedEventHandler(EventNexus_CaretMoved);
            EventNexus.EditorScrolled -= new EditorScrolledEventHandler(EventNexus_EditorScrolled);
            EventNexus.DocumentActivated -= new DocumentEventHandler(EventNexus_DocumentActivated);
            EventNexus.DocumentClosing -= new DocumentEventHandler(EventNexus_DocumentClosing);
            EventNexus.VisualStudioDeactivated -= new DefaultHandler(EventNexus_VisualStudioDeactivated);
        }
        /// <summary>
        /// Setting the column or row switches the tooltip to the two-dimensional style; setting
        /// ActiveItem switches it to the list style.
        /// </summary>
        public int ActiveColumn {
            get { return _ActiveColumn; }
            set {
                _ActiveColumn = value;
                _NavigationStyle = NavigationStyle.TwoDimensional;
            }
        }
        public int ActiveItem {
            get { return _ActiveItem; }
            set {
                _ActiveItem = value;
                _NavigationStyle = NavigationStyle.OneDimensional;
            }
        }
        public int ActiveRow {
            get { return _ActiveRow; }
            set {
                _ActiveRow = value;
                _NavigationStyle = NavigationStyle.TwoDimensional;
            }
        }

        /// <summary>
        /// Each editor event handler below hides the tooltip, so any caret move, scroll, document
        /// switch or close, or loss of IDE focus dismisses it.
        /// </summary>
        private void EventNexus_VisualStudioDeactivated() {
            NeedToHide();
        }

        private void EventNexus_DocumentClosing(DocumentEventArgs ea) {
            NeedToHide();
        }

        private void EventNexus_DocumentActivated(DocumentEventArgs ea) {
            NeedToHide();
        }


        private void EventNexus_CaretMoved(CaretMovedEventArgs ea) {
            NeedToHide();
        }

        private void EventNexus_EditorScrolled(EditorScrolledEventArgs ea) {
            NeedToHide();
        }
        /// <summary>
        /// The outline rectangle is one pixel smaller than the client area because DrawRectangle
        /// covers Width + 1 by Height + 1 pixels, so the right and bottom edges would otherwise
        /// fall outside the window. The fill comes between the two outline draws, and the second
        /// draw puts the border back on top of it.
        /// </summary>
        private void DrawBorder(Graphics graphics) {
            Rectangle rect = this.ClientRectangle;
            Rectangle rectU = rect;
            rectU.Width -= 1;
            rectU.Height -= 1;
            graphics.DrawRectangle(new Pen(CLR_Border), rectU);
            graphics.FillRectangle(SystemBrushes.Info, rect);
            graphics.DrawRectangle(new Pen(CLR_Border), rectU);
        }
        private void DrawTitle(Graphics graphics) {
            using (SolidBrush brushTitle = new SolidBrush(CLR_TitleText)) {
                using (Font boldFont = new Font(this.Font, FontStyle.Bold)) {
                    graphics.DrawString(this.Text, boldFont, brushTitle, INT_TitleLeftMargin, INT_TitleTopMargin);
                }
            }
        }

        /// <summary>
        /// Draws the heading and index, such as "Column: 2 Row: 0", each number pulled 2 pixels
        /// toward its heading, and returns the label height so Paint can place the grid below it.
        /// In list style the second heading is empty and only "Item: n" appears.
        /// </summary>
        private int DrawLabels(Graphics graphics, int statusLabelTop) {
            string statusHeading;
            string statusText;
            string statusHeading2;
            if (_NavigationStyle == NavigationStyle.OneDimensional) {
                statusHeading = "Item: ";
                statusHeading2 = "";
                statusText = ActiveItem.ToString();
            } else {
                statusHeading = "Column: ";
                statusHeading2 = "Row: ";
                statusText = ActiveColumn.ToString();
            }
            SizeF activeColSize = TextDrawHelper.GetTextBox(statusHeading, Handle,  Font);
            SizeF activeNumSize = TextDrawHelper.GetTextBox(statusText, Handle,  Font);
            // Active Column heading
            float activeColHeight = activeColSize.Height;
            float activeRowHeight = 0;
            using (SolidBrush brushNormal = new SolidBrush(CLR_LowEmphasisText)) {
                using (SolidBrush brushBright = new SolidBrush(CLR_HighEmphasisText)) {
                    int iWidth = INT_TitleLeftMargin;
                    graphics.DrawString(statusHeading, Font, brushNormal, iWidth, statusLabelTop);
                    iWidth += (int)Math.Ceiling(activeColSize.Width) - 2;
                    graphics.DrawString(statusText, Font, brushBright, iWidth, statusLabelTop);
                    iWidth += (int)Math.Ceiling(activeNumSize.Width) + INT_IndexSeparator;
                    graphics.DrawString(statusHeading2, Font, brushNormal, iWidth, statusLabelTop);
                    if (_NavigationStyle == NavigationStyle.TwoDimensional) {
                        SizeF activeRowSize = TextDrawHelper.GetTextBox(statusHeading2, Handle, Font);
                        iWidth += (int)Math.Ceiling(activeRowSize.Width) - 2;
                        string statusText2 = ActiveRow.ToString();
                        graphics.DrawString(statusText2, Font, brushBright, iWidth, statusLabelTop);
                        activeRowHeight = activeRowSize.Height;
                    }
                }
            }
            int indicesHeight = (int)Math.Ceiling(Math.Max(activeColHeight, activeRowHeight));
            return indicesHeight;
        }

        /// <summary>
        /// Paint proceeds top to bottom: border and title, index labels, one grid row per _Rows
        /// entry, then the hover highlight last so it overlays the cell under the mouse.
        /// </summary>
        private void FrmCellTooltip_Paint(object sender, PaintEventArgs e) {
            DrawBorder(e.Graphics);
            DrawTitle(e.Graphics);

            SizeF titleSize = TextDrawHelper.GetTextBox(Text, Handle,  Font);
            int titleHeight = (int)Math.Ceiling(titleSize.Height);
            int statusLabelTop = INT_TitleTopMargin + titleHeight + INT_TitleIndexMargin;
            int indicesHeight = DrawLabels(e.Graphics, statusLabelTop);

            // Now Draw Table
            int cellTop = statusLabelTop + indicesHeight + INT_IndexCellMargin;

            int cellWidth = GetCellWidth();

            using (Pen penBrush = new Pen(CLR_CellBorder)) {
                for (int iRowIndex = 0; iRowIndex < _Rows.Count; iRowIndex++) {
                    int cellLeft = INT_CellLeftMargin;
                    List<Cell> row = _Rows[iRowIndex];
                    for (int iCellIndex = 0; iCellIndex < row.Count; iCellIndex++) {
                        int cellSize;
                        Rectangle inflatedRect;
                        // A rectangle is computed only while still empty, then cached for
                        // hit-testing. Example: a span of 2 with width 12 gives (12 + 2) * 2 - 2 =
                        // 26 pixels, exactly covering two cells and the border between them.
                        if (row[iCellIndex].Rectangle == Rectangle.Empty) {
                            cellSize = (cellWidth + INT_CellBorder) * row[iCellIndex].ColumnSpan - INT_CellBorder;
                            inflatedRect = new Rectangle(cellLeft, cellTop, cellSize, INT_CellHeight);
                            row[iCellIndex].Rectangle = inflatedRect;
                        } else {
                            inflatedRect = row[iCellIndex].Rectangle;
                            cellSize = inflatedRect.Width;
                        }
                        e.Graphics.FillRectangle(Brushes.White, inflatedRect);
                        bool bIsActiveCell;
                        // In list style each row is one item, so the row index is compared with
                        // ActiveItem; in table style iCellIndex counts cells within the row, not
                        // spanned columns.
                        if (_NavigationStyle == NavigationStyle.OneDimensional)
                            bIsActiveCell = iRowIndex == ActiveItem;
                        else
                            bIsActiveCell = iCellIndex == ActiveColumn && iRowIndex == ActiveRow;
                        if (bIsActiveCell) {
                            e.Graphics.DrawRectangle(Pens.Red, inflatedRect);
                            // The active cell gets a red outline plus a dark red outline one pixel
                            // further out.
                            inflatedRect.Inflate(1, 1);
                            e.Graphics.DrawRectangle(Pens.DarkRed, inflatedRect);
                        } else
                            e.Graphics.DrawRectangle(penBrush, inflatedRect);

                        cellLeft += cellSize + INT_CellBorder;
                    }
                    cellTop += INT_CellHeight + INT_CellBorder;
                }
            }

            // The hovered cell set by MouseMove is drawn one pixel larger with a light fill and
            // blue border.
            if (_ActiveRect != Rectangle.Empty) {
                Rectangle activeRect = _ActiveRect;
                activeRect.Inflate(1, 1);
                using (Brush fillBrush = new SolidBrush(Color.FromArgb(226, 234, 248)))
                    e.Graphics.FillRectangle(fillBrush, activeRect);
                using (Pen penBorder = new Pen(Color.FromArgb(11, 95, 255)))
                    e.Graphics.DrawRectangle(penBorder, activeRect);
            }

        }

        private void tmrClose_Tick(object sender, EventArgs e) {
            tmrClose.Enabled = false;
            NeedToHide();
        }

        /// <summary>
        /// Invalidates only when the hovered cell changes, so moving within one cell does not
        /// repaint.
        /// </summary>
        private void FrmCellTooltip_MouseMove(object sender, MouseEventArgs e) {
            Cell cell = GetCellAtPoint(new Point(e.X, e.Y));
            if (cell != null) {
                Cursor = Cursors.Hand;
                if (_ActiveRect != cell.Rectangle) {
                    _ActiveRect = cell.Rectangle;
                    Invalidate();
                }
            } else {
                Cursor = Cursors.Default;
                if (_ActiveRect != Rectangle.Empty) {
                    _ActiveRect = Rectangle.Empty;
                    Invalidate();
                }
            }

        }

        /// <summary>
        /// Moves to the clicked cell's range with the same rules as cell activation: caret for an
        /// empty range, caret on the next line indented one tab for blank content over more than
        /// two lines, otherwise a selection. The finally block hides the tooltip on every path
        /// after a cell was hit.
        /// </summary>
        private void FrmCellTooltip_MouseDown(object sender, MouseEventArgs e) {
            Cell cell = GetCellAtPoint(new Point(e.X, e.Y));
            if (cell == null)
                return;
            TextView activeView = SolriNex.TextViews.Active;
            if (activeView == null)
                return;
            try {
                if (cell.Range.IsPoint)
                    activeView.Caret.MoveTo(cell.Range.Start);
                else {
					var textDoc = activeView.TextDocument;
					if (textDoc == null)
						return;
                    string innerText = textDoc.GetText(cell.Range);
                    if (innerText == null || innerText.Trim() == string.Empty) {
                        if (cell.Range.LineCount > 2) {
                            activeView.Caret.MoveTo(cell.Range.Start.Line+1, cell.Range.End.Offset+activeView.TabSize);
                            return;
                        }
                    }
                    activeView.Selection.Set(cell.Range);
                }
            } finally {
                NeedToHide();
            }
        }

        /// <summary>
        /// Leaving the form restarts the close countdown, while entering stops it, so the tooltip
        /// stays up while the mouse is over it.
        /// </summary>
        private void FrmCellTooltip_MouseLeave(object sender, EventArgs e) {
            tmrClose.Enabled = true;
        }

        private void FrmCellTooltip_MouseEnter(object sender, EventArgs e) {
            tmrClose.Enabled = false;
        }
        public NavigationStyle NavigationStyle {
            get { return _NavigationStyle; }
            set { _NavigationStyle = value; }
        }

        public bool IsUp
        {
            get { return _IsUp; }
        }
    }

}
