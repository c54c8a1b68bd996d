/*
 * Fills a tooltip form with the text ranges of the cells around a given cell and shows it one line
 * below that cell. The form is kept in _FrmCellTooltip, created on first use and reused, and
 * cleared before each fill. With the one-dimensional style, every cell among the parent's children
 * becomes a row of its own. Otherwise rows are walked from the start of the table, each cell is
 * added with its column span, and the row and column of the given cell are marked active.
 * GetColumnSpan reads a cell's span and gives 1 when there is no usable value.
 */
using System;
using System.Drawing;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;
using HtmlElement = DevExpress.SolriNex.StructuralParser.HtmlElement;

namespace CR_TableSizeUI {
    public partial class CellNavigation {
        /// <summary>
        /// Shows the popup grid of the cell's table (its rows, through every section) or list (an
        /// item a row) below the cell, with the cell active.
        /// </summary>
        private static void ShowCellLocation(HtmlElement tableCell) {
            TextView activeView = SolriNex.TextViews.Active;
            HtmlElement parent = tableCell.Parent as HtmlElement;
            // With no active view or no HTML parent, nothing is shown and the tooltip keeps its
            // previous content.
            if (activeView == null || parent == null)
                return;
            // Created once and reused; clearing its rows first keeps earlier tables from piling
            // up.
            if (_FrmCellTooltip == null)
                _FrmCellTooltip = new FrmCellTooltip();
            _FrmCellTooltip.ClearAllRows();
            if (GetNavigationStyle(tableCell) == NavigationStyle.OneDimensional) {
                // Counts only cells, so the active item index matches the rows that were added
                // even when non-cell children lie between them.
                int item = 0;
                for (LanguageElement element = parent.FirstChild; element != null; element = element.NextSibling) {
                    if (!IsCell(element))
                        continue;
                    _FrmCellTooltip.AddRow();
                    _FrmCellTooltip.AddCell(((HtmlElement)element).InnerRange);
                    if (element == tableCell)
                        _FrmCellTooltip.ActiveItem = item;
                    item++;
                }
            } else {
                // The row's parent is normally the table or a section of it. For a section, the
                // walk moves to the table's first child, so rows start from the beginning of the
                // table rather than of the current section.
                LanguageElement container = parent.Parent;
                if (IsTableSection(container) && container.Parent != null)
                    container = container.Parent.FirstChild;
                int rowIndex = 0;
                // A null container makes the loop run zero times, and an empty grid is shown.
                for (HtmlElement row = container == null ? null : container.FirstChild as HtmlElement; row != null; row = GetNextSiblingRow(row)) {
                    if (!IsTableRow(row))
                        continue;
                    _FrmCellTooltip.AddRow();
                    // Counts cells, not spanned columns: in a row with a cell spanning 2 and then
                    // a plain cell, the second cell is column 1, and its span travels separately
                    // to AddCell.
                    int column = 0;
                    for (LanguageElement element = row.FirstChild; element != null; element = element.NextSibling) {
                        if (!IsCell(element))
                            continue;
                        _FrmCellTooltip.AddCell(((HtmlElement)element).InnerRange, GetColumnSpan((HtmlElement)element));
                        if (element == tableCell) {
                            _FrmCellTooltip.ActiveColumn = column;
                            _FrmCellTooltip.ActiveRow = rowIndex;
                        }
                        column++;
                    }
                    rowIndex++;
                }
            }
            // The screen point of the cell's start, moved down by one line height so the tooltip
            // sits under the line and does not cover the cell.
            Point location = activeView.GetScreenPoint(tableCell.Range.Start);
            _FrmCellTooltip.Location = new Point(location.X, location.Y + activeView.LineHeight);
            _FrmCellTooltip.ShowHint();
        }
        /// <summary>
        /// The columns a cell spans: its colspan (ColumnSpan for a server control), else 1.
        /// </summary>
        private static int GetColumnSpan(HtmlElement cell) {
            // "3" gives 3; a missing attribute, a non-number such as "abc", or a value below 1
            // such as "0" or "-1" gives 1. The colspan attribute is checked before ColumnSpan.
            HtmlAttribute span = cell.Attributes["colspan"];
            if (span == null)
                span = cell.Attributes["ColumnSpan"];
            int result;
            if (span == null || !Int32.TryParse(span.Value, out result) || result < 1)
                return 1;
            return result;
        }
    }
}
