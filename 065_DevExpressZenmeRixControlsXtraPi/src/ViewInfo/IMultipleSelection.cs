/*
 * Contract that exposes the selected cells read-only and sets a new selection from an array of
 * points.
 */
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.ZenmeRix.Controls.XtraPivotGrid.ViewInfo {
    public interface IMultipleSelection {
        ReadOnlyCells SelectedCells { get; }
        void SetSelection(Point[] points);
    }
}
