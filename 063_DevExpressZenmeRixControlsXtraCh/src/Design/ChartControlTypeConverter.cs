/*
 * Removes RuntimeSeriesSelectionMode from a ChartControl's property descriptors while its
 * RuntimeSelection flag is off, so that setting is listed only when runtime selection is enabled.
 */
namespace DevExpress.ZenmeRix.Controls.XtraCharts.Design {
    using System;
    using System.ComponentModel;

    public class ChartControlTypeConverter : ChartTypeConverter {
        /// <summary>
        /// Returns true when the selection-mode property should be removed.
        /// </summary>
        static bool ShouldHideRuntimeSelectionMode(ChartControl chartControl) {
            return !chartControl.RuntimeSelection;
        }
        public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes) {
            PropertyDescriptorCollection propertyDescriptors = base.GetProperties(context, value, attributes);

            // A value that is not a ChartControl, including null, gets the base descriptors
            // unfiltered.
            ChartControl chartControl = value as ChartControl;
            if (chartControl == null)
                return propertyDescriptors;
            if (!ShouldHideRuntimeSelectionMode(chartControl))
                return propertyDescriptors;
            return FilterPropertiesUtils.FilterProperties(propertyDescriptors, new string[] { "RuntimeSeriesSelectionMode" });
        }
    }
}
