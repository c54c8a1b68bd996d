/*
 * Implements cell-to-cell navigation for HTML and ASP.NET tables and lists in the active editor,
 * and closes the shared cell tooltip. GetActiveCell finds the cell at the caret. ActivateNextCell
 * picks the sibling cell in the requested direction, climbing to the next row, section or list
 * item when the row runs out and wrapping around at the ends. ActivateCell then moves the caret or
 * selection into that cell and always finishes by calling ShowCellLocation. The static
 * _FrmCellTooltip field is shared by every call, and CellToolTipIsUp guards access to it.
 */
using System;
using DevExpress.SolriNex.Core;

using DevExpress.SolriNex.StructuralParser;
using HtmlElement = DevExpress.SolriNex.StructuralParser.HtmlElement;
using System.Windows.Forms;

using DevExpress.SolriNex.Win32;
using DevExpress.SolriNex.PlugInCore;

namespace CR_TableSizeUI {
    public partial class CellNavigation {
        /// <summary>
        /// Single tooltip form shared by all static members; it may be null, which is why
        /// CellToolTipIsUp checks it before use.
        /// </summary>
        static FrmCellTooltip _FrmCellTooltip;

        public static void CloseCellToolTip() {
            if (CellToolTipIsUp)
                _FrmCellTooltip.NeedToHide();
        }

        /// <summary>
        /// Treats table cells and list items (option, li, asp:ListItem) alike, so one navigation
        /// routine serves both tables and lists; a null element is never a cell.
        /// </summary>
        public static bool IsCell(LanguageElement thisCell) {
            if (thisCell == null)
                return false;
            string name = thisCell.Name;
            return name == "asp:TableCell" || name == "asp:ListItem" ||
                name == "td" || name == "option" || name == "li";
        }
        private static bool IsTableRow(LanguageElement thisRow) {
            return thisRow.Name == "asp:TableRow" || thisRow.Name == "tr";
        }
        private static bool IsTableSection(LanguageElement section) {
            return (section != null && (section.Name == "thead" || section.Name == "tbody" || section.Name == "tfoot"));
        }
        private static bool IsTable(LanguageElement element) {
            return (element.Name == "asp:Table" || element.Name == "table");
        }
        private static bool IsList(LanguageElement element) {
            string name = element.Name;
            return (name != null && (name == "asp:BulletedList" || name == "asp:DropDownList"
                || name == "asp:RadioButtonList" || name == "asp:CheckBoxList" || name == "asp:ListBox" ||
                name == "ul" || name == "select"));
        }
        private static HtmlElement GetNextSiblingCell(HtmlElement cell) {
            return cell.NextSibling as HtmlElement;
        }
        /// <summary>
        /// Returns the next row, and when the row is last in its thead, tbody or tfoot, continues
        /// with the first child of the following section; returns null when neither exists.
        /// </summary>
        private static HtmlElement GetNextSiblingRow(HtmlElement thisRow) {
            HtmlElement cell = GetNextSiblingCell(thisRow);
            if (cell == null) {
                // pop out to the table section
                LanguageElement parent = thisRow.Parent;
                if (IsTableSection(parent)) { // section
                    LanguageElement nextSection = parent.NextSibling;
                    if (nextSection != null)
                        cell = nextSection.FirstChild as HtmlElement;
                }
            }
            return cell;
        }
        enum Direction { Next, Previous }
        /// <summary>
        /// A cell whose parent is a list (ul, select, asp list controls) is navigated as a single
        /// column of items; every other parent, or no parent, gives the two-dimensional table
        /// style.
        /// </summary>
        private static NavigationStyle GetNavigationStyle(HtmlElement tableCell) {
            LanguageElement parent = tableCell.Parent;
            NavigationStyle navStyle = NavigationStyle.TwoDimensional;
            if (parent == null)
                return navStyle;
            else {
                if (IsList(parent))
                    navStyle = NavigationStyle.OneDimensional;
                else
                    navStyle = NavigationStyle.TwoDimensional;
            }
            return navStyle;
        }
        /// <summary>
        /// Places the caret or selection inside the cell, choosing by its content, and runs
        /// ShowCellLocation in the finally block so it follows every exit, including the early
        /// returns.
        /// </summary>
        private static void ActivateCell(HtmlElement tableCell) {
            TextView activeView = SolriNex.TextViews.Active;
            if (activeView == null)
                return;
            try {
                // An empty inner range covers two cases: an empty paired tag such as <td></td>,
                // where the caret goes between the tags, and a self-closing element, where its
                // Text attribute value is selected (or the caret placed in an empty value) or,
                // with no such attribute, the caret goes after the element.
                if (tableCell.InnerRange.IsPoint) {
                    if (tableCell.HasCloseTag)
                        activeView.Caret.MoveTo(tableCell.InnerRange.Start);
                    else {
                        HtmlAttribute attrible = tableCell.Attributes["Text"];
                        if (attrible != null) {
                            if (attrible.ValueRange.IsPoint)
                                activeView.Caret.MoveTo(attrible.ValueRange.Start);
                            else
                                activeView.Selection.Set(attrible.ValueRange);
                        } else
                            activeView.Caret.MoveTo(tableCell.Range.End);
                    }
                } else {
                    var textDoc = activeView.TextDocument;
                    if (textDoc == null)
                        return;
                    string innerText = textDoc.GetText(tableCell.InnerRange);
                    // A cell holding only whitespace over more than two lines gets the caret on
                    // the line after its start, indented one tab width past the tag's start
                    // offset, instead of a selection of blank text.
                    if (innerText == null || innerText.Trim() == string.Empty) {
                        if (tableCell.InnerRange.LineCount > 2) {
                            activeView.Caret.MoveTo(tableCell.InnerRange.Start.Line+1, tableCell.Range.Start.Offset+ activeView.TabSize);
                            return;
                        }
                    }
                    activeView.Selection.Set(tableCell.InnerRange);
                }
            } finally {
                ShowCellLocation(tableCell);
            }
        }
        /// <summary>
        /// Wrapping example for Next from the last td of the last row in a tbody: no sibling cell,
        /// no sibling row, so the next section (or the first section, when none follows) supplies
        /// its first row, GetCycleThroughSibling moves to the first row among that row's siblings,
        /// and the first cell of that row is activated.
        /// </summary>
        private static void ActivateNextCell(Direction direction) {
            HtmlElement activeCell = GetActiveCell();
		    if (activeCell == null)
			    return;

            HtmlElement siblingCell = GetSibling(activeCell, direction);
            if (siblingCell == null) { // Sibling Cell wasn't found
                HtmlElement parent = activeCell.Parent as HtmlElement;
                if (parent == null)
                    return;
                // Inside a list, running off the end jumps to the first child (Next) or last child
                // (Previous) of the list, giving wrap-around.
                if (IsList(parent)) {
                    siblingCell = GetNextChild(parent, direction);
                } else {
                    HtmlElement siblingRow = GetSibling(parent, direction);
                    if (siblingRow == null) {
                        HtmlElement tableSection = null;
                        LanguageElement grandParent = parent.Parent;
                        HtmlElement nextSection = null;
                        // Outside a section, parent is still the current row here, so
                        // GetCycleThroughSibling below wraps to the first or last row of the table
                        // itself.
                        if (grandParent != null && IsTableSection(grandParent)) {
                            tableSection = grandParent as HtmlElement;
                            nextSection = GetSibling(tableSection, direction);
                            if (nextSection == null)
                                nextSection = GetCycleThroughSibling(tableSection, direction);
                        }
                        if (nextSection != null)
                            parent = GetNextChild(nextSection, direction);
                        if (parent == null)
                            return;
                        siblingRow = GetCycleThroughSibling(parent, direction);
                        if (siblingRow == null)
                            return;
                    }
                    siblingCell = GetNextChild(siblingRow, direction);
                }
                if (siblingCell == null)
                    return;
            }
            // A cell is only activated when its element name matches the starting cell's, so
            // navigation never moves between elements with different names, such as a td and a th.
            if (activeCell.Name == siblingCell.Name)
                ActivateCell(siblingCell);
        }
        /// <summary>
        /// Returns the first sibling for Next and the last for Previous; used to wrap around when
        /// the end of a sequence is reached.
        /// </summary>
        private static HtmlElement GetCycleThroughSibling(HtmlElement element, Direction direction) {
            if (direction == Direction.Next)
                return element.FirstSibling as HtmlElement;
            else
                return element.LastSibling as HtmlElement;
        }
        private static HtmlElement GetNextChild(HtmlElement element, Direction direction) {
            if (direction == Direction.Next)
                return element.FirstChild as HtmlElement;
            else
                return element.LastChild as HtmlElement;
        }
        private static HtmlElement GetSibling(HtmlElement element, Direction direction) {
            if (direction == Direction.Next)
                return element.NextCodeSibling as HtmlElement;
            else
                return element.PreviousCodeSibling as HtmlElement;
        }
        /// <summary>
        /// The caret may be on the cell itself or on an element directly inside it, so the parent
        /// is checked too; deeper nesting returns null.
        /// </summary>
        internal static HtmlElement GetActiveCell() {
            LanguageElement activeElement = SolriNex.Source.Active;
            if (activeElement == null)
                return null;
            LanguageElement parent = activeElement.Parent;
            HtmlElement cell = null;
            if (IsCell(activeElement))
                cell = activeElement as HtmlElement;
            else if (parent != null && IsCell(parent))
                cell = parent as HtmlElement;
            return cell;
        }
        public static void MoveToNextCell() {
            ActivateNextCell(Direction.Next);
        }
        public static void MoveToPreviousCell() {
            ActivateNextCell(Direction.Previous);
        }
        /// <summary>
        /// True only when the form exists and reports itself shown.
        /// </summary>
        public static bool CellToolTipIsUp {
            get { return _FrmCellTooltip != null && _FrmCellTooltip.IsUp; }
        }
    }

}
