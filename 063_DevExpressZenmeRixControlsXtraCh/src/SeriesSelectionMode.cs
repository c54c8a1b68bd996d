/*
 * Enumerates the two series selection modes: Series and Point.
 */
namespace DevExpress.ZenmeRix.Controls.XtraCharts {
    public enum SeriesSelectionMode {
        Series,
        Point
    }
}
