/*
 * Enumerations that classify pivot grid hit-test results, header hit targets, scrolling modes and
 * context-menu kinds.
 */
namespace DevExpress.ZenmeRix.Controls.XtraPivotGrid {
    using DevExpress.ZenmeRix.Controls.Data;

    public enum PivotGridHitTest {
        None, HeadersArea, Cell, Value
    }
    public enum PivotGridHeaderHitTest {None, Filter }

    public enum PivotGridScrolling { CellsArea, Control }

    public enum PivotGridMenuType { Header, HeaderArea, FieldValue, HeaderSummaries };
}
