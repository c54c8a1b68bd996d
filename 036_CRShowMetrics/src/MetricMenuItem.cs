/*
 * A menu item tied to one metric provider by name: choosing it stores that name as the metric to
 * show.
 */
using DevExpress.SolriNex.Core;
using System;
using System.Windows.Forms;

namespace CR_ShowMetrics
{
    public class MetricMenuItem : MenuItem
    {
        private readonly string _MetricProviderName;

        public MetricMenuItem(ICodeMetricProvider metric)
            : base(metric.DisplayName, MetricSelected)
        {
            _MetricProviderName = metric.Name;
            // Checked is set only here, so it matches the stored setting as of when the menu is
            // built.
            Checked = Settings.MetricToShow == _MetricProviderName;
        }

        static void MetricSelected(object sender, EventArgs ea)
        {
            if (!(sender is MetricMenuItem))
                return;

            MetricMenuItem menuItem = (MetricMenuItem)sender;
            Settings.MetricToShow = menuItem.MetricProviderName;
        }

        public string MetricProviderName
        {
            get { return _MetricProviderName; }
        }
    }
}
