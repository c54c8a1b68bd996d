/*
 * Enumeration identifying whether a chart descriptor comes from a column field, a row field or a
 * cell value.
 */
namespace DevExpress.ZenmeRix.Controls.XtraPivotGrid {
    using DevExpress.ZenmeRix.Controls.Data;
    using DevExpress.ZenmeRix.Controls.XtraPivotGrid.Data;
    using DevExpress.ZenmeRix.Controls.Data.Filtering;
    using DevExpress.ZenmeRix.Controls.Utils;

    public enum PivotChartDescriptorType {
        ColumnField,
        RowField,
        CellValue
    }
}
