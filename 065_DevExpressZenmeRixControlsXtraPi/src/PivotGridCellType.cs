/*
 * Enumeration distinguishing ordinary pivot cells from total, grand-total and custom-total cells.
 */
namespace DevExpress.ZenmeRix.Controls.XtraPivotGrid {
    public enum PivotGridCellType { Cell, Total, GrandTotal, CustomTotal }
}
