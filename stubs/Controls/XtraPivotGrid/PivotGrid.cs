// Stand-in for the parts of the control suite's pivot grid that its fragment (part 065) builds on: fields and their
// display text, the pivot data with its fields, the event data of the pivot grid's events, and the view infos,
// printing bricks and layout events its interfaces pass around.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.ZenmeRix.Controls.Utils;
using DevExpress.ZenmeRix.Controls.XtraPivotGrid.Data;
using DevExpress.ZenmeRix.Controls.XtraPivotGrid.ViewInfo;

namespace DevExpress.ZenmeRix.Controls.XtraPivotGrid.Data {
	/// <summary>
	/// A field of pivot data: the data field it shows, its area and how its values read as text.
	/// </summary>
	public class PivotGridFieldBase {
		readonly FormatInfo valueFormat = new FormatInfo();
		public string Name { get; set; } = string.Empty;
		public string FieldName { get; set; } = string.Empty;
		public string UnboundFieldName { get; set; } = string.Empty;
		public string Caption { get; set; } = string.Empty;
		public PivotArea Area { get; set; }
		public PivotGroupInterval GroupInterval { get; set; }
		/// <summary>
		/// The width of the ranges a Numeric group interval puts values into.
		/// </summary>
		public int GroupIntervalNumericRange { get; set; } = 10;
		public FormatInfo ValueFormat { get { return valueFormat; } }
		/// <summary>
		/// A value as the field shows it; with a Numeric group interval a value is a range number, shown as its range.
		/// </summary>
		public virtual string GetDisplayText(object value) {
			if(value == null) return string.Empty;
			if(GroupInterval == PivotGroupInterval.Numeric) {
				long start = Convert.ToInt64(value) * GroupIntervalNumericRange;
				return start + " - " + (start + GroupIntervalNumericRange - 1);
			}
			return valueFormat.GetDisplayText(value);
		}
		public override string ToString() { return Caption.Length > 0 ? Caption : FieldName.Length > 0 ? FieldName : Name; }
	}

	public class PivotGridFieldCollectionBase : List<PivotGridFieldBase> {
		public PivotGridFieldBase GetFieldByName(string name) { return Find(field => field.Name == name); }
	}

	public class PivotGridData {
		readonly PivotGridFieldCollectionBase fields = new PivotGridFieldCollectionBase();
		public PivotGridFieldCollectionBase Fields { get { return fields; } }
		public PivotGridFieldBase GetFieldByFieldNameOrUnboundFieldName(string name) {
			return fields.Find(field => field.FieldName == name) ?? fields.Find(field => field.UnboundFieldName == name);
		}
	}

	public class PivotGridViewInfoData : PivotGridData { }
}

namespace DevExpress.ZenmeRix.Controls.Data.PivotGrid {
	/// <summary>
	/// The values a custom summary of a cell is computed from, and its result.
	/// </summary>
	public class PivotCustomSummaryInfo {
		public PivotCustomSummaryInfo(IList<object> values) { Values = values; }
		public IList<object> Values { get; private set; }
		public object CustomValue { get; set; }
	}
}

namespace DevExpress.ZenmeRix.Controls.XtraPivotGrid {
	public enum PivotArea { RowArea, ColumnArea, FilterArea, DataArea }
	public enum PivotSortOrder { Ascending, Descending }
	public enum PivotGroupInterval { Default, Date, DateDay, DateMonth, DateYear, Numeric, Alphabetical, Custom }

	/// <summary>
	/// Marks the pivot grid's resources for the resource finder.
	/// </summary>
	public class ResFinder { }

	public class PivotGridField : PivotGridFieldBase { }

	public class PivotFieldEventArgs : EventArgs {
		public PivotFieldEventArgs(PivotGridField field) { Field = field; }
		public PivotGridField Field { get; private set; }
	}
	public class PivotAreaChangingEventArgs : PivotFieldEventArgs {
		public PivotAreaChangingEventArgs(PivotGridField field, PivotArea newArea, int newAreaIndex) : base(field) { NewArea = newArea; NewAreaIndex = newAreaIndex; Allow = true; }
		public PivotArea NewArea { get; private set; }
		public int NewAreaIndex { get; private set; }
		public bool Allow { get; set; }
	}
	public class PivotFieldValueEventArgs : PivotFieldEventArgs {
		public PivotFieldValueEventArgs(PivotGridField field, object value) : base(field) { Value = value; }
		public object Value { get; private set; }
	}
	public class PivotFieldValueCancelEventArgs : PivotFieldValueEventArgs {
		public PivotFieldValueCancelEventArgs(PivotGridField field, object value) : base(field, value) { }
		public bool Cancel { get; set; }
	}
	public class PivotFieldDisplayTextEventArgs : PivotFieldValueEventArgs {
		public PivotFieldDisplayTextEventArgs(PivotGridField field, object value, string displayText) : base(field, value) { DisplayText = displayText; }
		public string DisplayText { get; set; }
	}
	public class PivotFieldImageIndexEventArgs : PivotFieldValueEventArgs {
		public PivotFieldImageIndexEventArgs(PivotGridField field, object value) : base(field, value) { ImageIndex = -1; }
		public int ImageIndex { get; set; }
	}
	public class PivotCustomGroupIntervalEventArgs : PivotFieldValueEventArgs {
		public PivotCustomGroupIntervalEventArgs(PivotGridField field, object value) : base(field, value) { GroupValue = value; }
		public object GroupValue { get; set; }
	}
	public class PivotGridCustomFieldSortEventArgs : PivotFieldEventArgs {
		public PivotGridCustomFieldSortEventArgs(PivotGridField field, object value1, object value2, PivotSortOrder sortOrder) : base(field) { Value1 = value1; Value2 = value2; SortOrder = sortOrder; }
		public object Value1 { get; private set; }
		public object Value2 { get; private set; }
		public PivotSortOrder SortOrder { get; private set; }
		public int Result { get; set; }
		public bool Handled { get; set; }
	}
	public class PivotGridCustomSummaryEventArgs : PivotFieldEventArgs {
		public PivotGridCustomSummaryEventArgs(PivotGridField field, Controls.Data.PivotGrid.PivotCustomSummaryInfo summaryInfo) : base(field) { SummaryInfo = summaryInfo; }
		public Controls.Data.PivotGrid.PivotCustomSummaryInfo SummaryInfo { get; private set; }
	}
	public class CustomFieldDataEventArgs : PivotFieldEventArgs {
		public CustomFieldDataEventArgs(PivotGridField field, int listSourceRowIndex) : base(field) { ListSourceRowIndex = listSourceRowIndex; }
		public int ListSourceRowIndex { get; private set; }
		public object Value { get; set; }
	}
	public class PivotCellEventArgs : EventArgs {
		public PivotCellEventArgs(PivotCellViewInfo cell) { Cell = cell; }
		public PivotCellViewInfo Cell { get; private set; }
		public object Value { get { return Cell.Value; } }
	}
	public class PivotCellDisplayTextEventArgs : PivotCellEventArgs {
		public PivotCellDisplayTextEventArgs(PivotCellViewInfo cell, string displayText) : base(cell) { DisplayText = displayText; }
		public string DisplayText { get; set; }
	}
	public class CustomEditValueEventArgs : PivotCellEventArgs {
		public CustomEditValueEventArgs(PivotCellViewInfo cell, object value) : base(cell) { EditValue = value; }
		public object EditValue { get; set; }
	}
	public class EditValueChangedEventArgs : PivotCellEventArgs {
		public EditValueChangedEventArgs(PivotCellViewInfo cell, object editValue) : base(cell) { EditValue = editValue; }
		public object EditValue { get; private set; }
	}
	public class PivotCustomDrawEventArgs : EventArgs {
		public PivotCustomDrawEventArgs(ViewInfoPaintArgs paintArgs, Rectangle bounds, AppearanceObject appearance) { PaintArgs = paintArgs; Bounds = bounds; Appearance = appearance; }
		public ViewInfoPaintArgs PaintArgs { get; private set; }
		public Graphics Graphics { get { return PaintArgs.Graphics; } }
		public Rectangle Bounds { get; private set; }
		public AppearanceObject Appearance { get; private set; }
		public bool Handled { get; set; }
	}
	public class PivotCustomDrawCellEventArgs : PivotCustomDrawEventArgs {
		public PivotCustomDrawCellEventArgs(ViewInfoPaintArgs paintArgs, AppearanceObject appearance, PivotCellViewInfo cell) : base(paintArgs, cell.Bounds, appearance) { Cell = cell; }
		public PivotCellViewInfo Cell { get; private set; }
	}
	public class PivotCustomDrawFieldHeaderEventArgs : PivotCustomDrawEventArgs {
		public PivotCustomDrawFieldHeaderEventArgs(ViewInfoPaintArgs paintArgs, AppearanceObject appearance, PivotHeaderViewInfoBase header) : base(paintArgs, header.Bounds, appearance) { Header = header; }
		public PivotHeaderViewInfoBase Header { get; private set; }
		public PivotGridField Field { get { return Header.Field; } }
	}
	public class PivotCustomDrawFieldValueEventArgs : PivotCustomDrawEventArgs {
		public PivotCustomDrawFieldValueEventArgs(ViewInfoPaintArgs paintArgs, AppearanceObject appearance, PivotFieldsAreaCellViewInfo fieldValue) : base(paintArgs, fieldValue.Bounds, appearance) { FieldValue = fieldValue; }
		public PivotFieldsAreaCellViewInfo FieldValue { get; private set; }
	}
	public class PivotCustomDrawHeaderAreaEventArgs : PivotCustomDrawEventArgs {
		public PivotCustomDrawHeaderAreaEventArgs(ViewInfoPaintArgs paintArgs, Rectangle bounds, AppearanceObject appearance, PivotHeadersViewInfoBase headers) : base(paintArgs, bounds, appearance) { Headers = headers; }
		public PivotHeadersViewInfoBase Headers { get; private set; }
	}
	public class PivotCustomAppearanceEventArgs : PivotCellEventArgs {
		public PivotCustomAppearanceEventArgs(PivotCellViewInfo cell, AppearanceObject appearance) : base(cell) { Appearance = appearance; }
		public AppearanceObject Appearance { get; set; }
	}
	public class PivotGridMenuEventArgs : EventArgs {
		public PivotGridMenuEventArgs(ContextMenuStrip menu, PivotGridField field, Point point) { Menu = menu; Field = field; Point = point; Allow = true; }
		public ContextMenuStrip Menu { get; private set; }
		public PivotGridField Field { get; private set; }
		public Point Point { get; private set; }
		public bool Allow { get; set; }
	}
	public class PivotGridMenuItemClickEventArgs : EventArgs {
		public PivotGridMenuItemClickEventArgs(ToolStripItem item, PivotGridField field) { Item = item; Field = field; }
		public ToolStripItem Item { get; private set; }
		public PivotGridField Field { get; private set; }
		public bool Handled { get; set; }
	}
	public class CustomizationFormShowingEventArgs : CancelEventArgs {
		public CustomizationFormShowingEventArgs(Form customizationForm, Control parentControl) { CustomizationForm = customizationForm; ParentControl = parentControl; }
		public Form CustomizationForm { get; private set; }
		public Control ParentControl { get; set; }
	}
}

namespace DevExpress.ZenmeRix.Controls.XtraPivotGrid.ViewInfo {
	public class ViewInfoPaintArgs {
		public ViewInfoPaintArgs(Graphics graphics) { Graphics = graphics; }
		public Graphics Graphics { get; private set; }
	}
	/// <summary>
	/// A data cell: where it lies and its value.
	/// </summary>
	public class PivotCellViewInfo {
		public PivotCellViewInfo(Rectangle bounds, object value) { Bounds = bounds; Value = value; }
		public Rectangle Bounds { get; private set; }
		public object Value { get; private set; }
	}
	public class PivotFieldsAreaCellViewInfoBase {
		public PivotFieldsAreaCellViewInfoBase(PivotGridField field, object value, Rectangle bounds) { Field = field; Value = value; Bounds = bounds; }
		public PivotGridField Field { get; private set; }
		public object Value { get; private set; }
		public Rectangle Bounds { get; private set; }
		public bool Expanded { get; set; }
	}
	public class PivotFieldsAreaCellViewInfo : PivotFieldsAreaCellViewInfoBase {
		public PivotFieldsAreaCellViewInfo(PivotGridField field, object value, Rectangle bounds) : base(field, value, bounds) { }
	}
	public class PivotHeaderViewInfoBase {
		public PivotHeaderViewInfoBase(PivotGridField field, Rectangle bounds) { Field = field; Bounds = bounds; }
		public PivotGridField Field { get; private set; }
		public Rectangle Bounds { get; private set; }
	}
	public class PivotHeadersViewInfoBase : List<PivotHeaderViewInfoBase> {
		public PivotHeadersViewInfoBase(PivotArea area) { Area = area; }
		public PivotArea Area { get; private set; }
	}
	/// <summary>
	/// The selected cells, by their column and row.
	/// </summary>
	public class ReadOnlyCells : System.Collections.ObjectModel.ReadOnlyCollection<Point> {
		public ReadOnlyCells(IList<Point> cells) : base(cells) { }
	}
	/// <summary>
	/// The prefilter panel of a pivot grid: repainting it repaints its part of the control.
	/// </summary>
	public class PivotPrefilterPanelViewInfoBase {
		readonly Control owner;
		public PivotPrefilterPanelViewInfoBase(Control owner, Rectangle bounds) { this.owner = owner; Bounds = bounds; }
		public Rectangle Bounds { get; private set; }
		public void Invalidate() { owner.Invalidate(Bounds); }
	}
}

namespace DevExpress.ZenmeRix.Controls.XtraPrinting {
	/// <summary>
	/// A printed element.
	/// </summary>
	public interface IVisualBrick {
	}
	public class ExportAppearanceObject : AppearanceObject { }
}

namespace DevExpress.ZenmeRix.Controls.Utils {
	public class LayoutAllowEventArgs : EventArgs {
		public LayoutAllowEventArgs(string previousVersion) { PreviousVersion = previousVersion; Allow = true; }
		public string PreviousVersion { get; private set; }
		public bool Allow { get; set; }
	}
	public class LayoutUpgadeEventArgs : EventArgs {
		public LayoutUpgadeEventArgs(string previousVersion) { PreviousVersion = previousVersion; }
		public string PreviousVersion { get; private set; }
	}
}

namespace DevExpress.ZenmeRix.Controls.Utils.Design {
	/// <summary>
	/// Names the resources (of the assembly holding the finder type) that an enum's display names come from.
	/// </summary>
	[AttributeUsage(AttributeTargets.Enum | AttributeTargets.Class)]
	public class ResourceFinderAttribute : Attribute {
		public ResourceFinderAttribute(Type resourceFinder, string resourceName) { ResourceFinder = resourceFinder; ResourceName = resourceName; }
		public Type ResourceFinder { get; private set; }
		public string ResourceName { get; private set; }
	}

	/// <summary>
	/// Shows an enum's values by the display names in its resources, where they have one.
	/// </summary>
	public class EnumTypeConverter : EnumConverter {
		readonly System.Resources.ResourceManager resources;
		public EnumTypeConverter(Type type) : base(type) {
			ResourceFinderAttribute finder = (ResourceFinderAttribute)Attribute.GetCustomAttribute(type, typeof(ResourceFinderAttribute));
			if(finder != null) {
				string name = finder.ResourceFinder.Namespace + "." + finder.ResourceName;
				if(Array.IndexOf(finder.ResourceFinder.Assembly.GetManifestResourceNames(), name + ".resources") >= 0)
					resources = new System.Resources.ResourceManager(name, finder.ResourceFinder.Assembly);
			}
		}
		public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType) {
			if(destinationType == typeof(string) && value != null && resources != null) {
				string text = resources.GetString(EnumType.Name + "." + value, culture);
				if(text != null) return text;
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}
	}
}
