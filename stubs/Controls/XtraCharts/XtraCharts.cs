// Stand-in for the parts of the control suite's charts that the chart fragment (part 063) builds on: the chart
// control's run-time selection switch, and the type converter that lists a chart's properties.
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace DevExpress.ZenmeRix.Controls.XtraCharts {
	[TypeConverter("DevExpress.ZenmeRix.Controls.XtraCharts.Design.ChartControlTypeConverter, DevExpress.ZenmeRix.Controls.XtraCharts")]
	public class ChartControl : Control {
		/// <summary>
		/// Whether the user may select series and points at run time.
		/// </summary>
		public bool RuntimeSelection { get; set; }
	}
}

namespace DevExpress.ZenmeRix.Controls.XtraCharts.Design {
	/// <summary>
	/// Lists a chart element's properties for a property grid.
	/// </summary>
	public class ChartTypeConverter : TypeConverter {
		public override bool GetPropertiesSupported(ITypeDescriptorContext context) { return true; }
		public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes) {
			return TypeDescriptor.GetProperties(value, attributes, true);
		}
	}

	public static class FilterPropertiesUtils {
		/// <summary>
		/// The properties without those of the given names.
		/// </summary>
		public static PropertyDescriptorCollection FilterProperties(PropertyDescriptorCollection properties, string[] names) {
			PropertyDescriptorCollection result = new PropertyDescriptorCollection(null);
			foreach(PropertyDescriptor property in properties)
				if(Array.IndexOf(names, property.Name) < 0) result.Add(property);
			return result;
		}
	}
}
