/*
 * Reads the chosen metric's value for a language element, and fills a context menu with one item
 * per metric provider whose goal is too high or too low.
 */
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;
using System.Windows.Forms;

namespace CR_ShowMetrics
{
    public class Metric
    {
        public static int GetValue(LanguageElement element, SourceRange range)
        {
            return SolriNex.Source.GetCodeMetricValue(Settings.MetricToShow, element);
        }

        public static void AddMetrics(ContextMenu menu)
        {
            var metrics = SolriNex.Source.GetAllCodeMetricProviders();

            foreach (ICodeMetricProvider metric in metrics)
            {
                // Providers with any other goal get no menu item.
                if (metric.MetricGoal == MetricGoal.TooHigh ||
                    metric.MetricGoal == MetricGoal.TooLow)
                {
                    menu.MenuItems.Add(new MetricMenuItem(metric));
                }
            }
        }
    }
}
