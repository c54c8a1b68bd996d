// Stand-in for the parts of the control suite's vertical (property) grid that its fragment (part 068) builds on:
// the rows of a grid and their settings, and the editing of a property's value in a row: an edit provider makes
// the row's editor from its settings, converts the value both ways and opens the property's own UI type editor.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using DevExpress.ZenmeRix.Controls.XtraEditors.Controls;
using DevExpress.ZenmeRix.Controls.XtraEditors.Repository;
using DevExpress.ZenmeRix.Controls.XtraVerticalGrid.Rows;

// The grid fragment's row operations count a row's visits in its parentCount.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("DevExpress.ZenmeRix.Controls.XtraVerticalGrid")]

namespace DevExpress.ZenmeRix.Controls.XtraVerticalGrid.Rows {
	public enum XtraRowType : byte { Editor, Category, MultiEditor }

	public class RowProperties {
		public string FieldName { get; set; } = string.Empty;
		public string Caption { get; set; } = string.Empty;
		public RepositoryItem RowEdit { get; set; }
	}

	public class BaseRows : List<BaseRow> {
	}
	/// <summary>
	/// Child rows that are made when their parent is first expanded.
	/// </summary>
	public class PGridVirtualRows : BaseRows {
		public bool IsLoaded { get; set; }
	}

	/// <summary>
	/// A row of a vertical grid: its name, its settings and its child rows.
	/// </summary>
	public class BaseRow : Component {
		internal int parentCount;
		string name = string.Empty;
		readonly RowProperties properties;
		public event EventHandler Changed;
		public BaseRow() : this(new BaseRows()) { }
		protected BaseRow(BaseRows childRows) { ChildRows = childRows; properties = CreateProperties(); }
		protected virtual RowProperties CreateProperties() { return new RowProperties(); }
		public string Name { get { return name; } set { name = value ?? string.Empty; } }
		public RowProperties Properties { get { return properties; } }
		public BaseRows ChildRows { get; private set; }
		public virtual byte XtraRowTypeID { get { return (byte)XtraRowType.Editor; } }
		public void FireChanged() { if(Changed != null) Changed(this, EventArgs.Empty); }
	}

	public class CategoryRowProperties : RowProperties { }
	public class CategoryRow : BaseRow {
		protected override RowProperties CreateProperties() { return new CategoryRowProperties(); }
		public new CategoryRowProperties Properties { get { return (CategoryRowProperties)base.Properties; } }
		public override byte XtraRowTypeID { get { return (byte)XtraRowType.Category; } }
	}

	/// <summary>
	/// A row with several editors side by side, one set of settings each.
	/// </summary>
	public class MultiEditorRow : BaseRow {
		public List<RowProperties> PropertiesCollection { get; } = new List<RowProperties>();
		public override byte XtraRowTypeID { get { return (byte)XtraRowType.MultiEditor; } }
	}

	/// <summary>
	/// Work done on every row a grid's iterator visits.
	/// </summary>
	public abstract class RowOperation {
		public abstract void Execute(BaseRow row);
		public virtual bool NeedsVisitChildren(BaseRow row) { return row.ChildRows.Count > 0; }
		/// <summary>
		/// Whether the iterator visits the rows of collapsed parents too.
		/// </summary>
		public virtual bool NeedsFullIteration { get { return true; } }
		/// <summary>
		/// Visits the rows and their children, depth first.
		/// </summary>
		public void DoOperation(IEnumerable<BaseRow> rows) {
			foreach(BaseRow row in new List<BaseRow>(rows)) {
				Execute(row);
				if(NeedsVisitChildren(row)) DoOperation(row.ChildRows);
			}
		}
	}
}

namespace DevExpress.ZenmeRix.Controls.XtraVerticalGrid.Data {
	/// <summary>
	/// Asks a property's type converter what the grid may do with typed text.
	/// </summary>
	public static class PropertyHelper {
		static TypeConverter Converter(ITypeDescriptorContext context) { return context == null || context.PropertyDescriptor == null ? null : context.PropertyDescriptor.Converter; }
		public static bool AllowTextEdit(ITypeDescriptorContext context) {
			TypeConverter converter = Converter(context);
			return converter != null && converter.CanConvertFrom(context, typeof(string)) && !context.PropertyDescriptor.IsReadOnly;
		}
		public static bool CanConvertFrom(ITypeDescriptorContext context, Type type) {
			TypeConverter converter = Converter(context);
			return converter != null && (type == context.PropertyDescriptor.PropertyType || converter.CanConvertFrom(context, type));
		}
		public static object ConvertFrom(ITypeDescriptorContext context, object value) {
			if(value != null && value.GetType() == context.PropertyDescriptor.PropertyType) return value;
			return Converter(context).ConvertFrom(context, null, value);
		}
	}

	/// <summary>
	/// The property a grid row edits: the object, the property and the editor open on it.
	/// </summary>
	public class PGridEditorContainerHelper {
		public PGridEditorContainerHelper(PropertyEditing owner) { Owner = owner; }
		public PropertyEditing Owner { get; private set; }
		public BaseEdit ActiveEditor { get; internal set; }
	}

	/// <summary>
	/// The editing of one property of an object: the context its converter and UI type editor get, and the
	/// opening of that UI type editor from the row's editor button.
	/// </summary>
	public class PropertyEditing : ITypeDescriptorContext, IWindowsFormsEditorService {
		readonly object instance;
		readonly PropertyDescriptor property;
		ToolStripDropDown dropDown;
		public PropertyEditing(object instance, PropertyDescriptor property) { this.instance = instance; this.property = property; }
		public object Instance { get { return instance; } }
		public PropertyDescriptor PropertyDescriptor { get { return property; } }
		public IContainer Container { get { return null; } }
		public bool OnComponentChanging() { return !property.IsReadOnly; }
		public void OnComponentChanged() { }
		public object GetService(Type serviceType) { return serviceType == typeof(IWindowsFormsEditorService) ? this : null; }
		/// <summary>
		/// Opens the property's UI type editor on the value of the editor whose button was pressed.
		/// </summary>
		public void ProcessUIEditing(object sender, ButtonPressedEventArgs e) {
			BaseEdit edit = sender as BaseEdit;
			UITypeEditor editor = property.GetEditor(typeof(UITypeEditor)) as UITypeEditor;
			if(edit == null || editor == null || editor.GetEditStyle(this) == UITypeEditorEditStyle.None) return;
			edit.EditValue = editor.EditValue(this, this, edit.EditValue);
		}
		public void DropDownControl(Control control) {
			dropDown = new ToolStripDropDown();
			ToolStripControlHost host = new ToolStripControlHost(control);
			host.AutoSize = false;
			host.Size = control.Size;
			dropDown.Items.Add(host);
			dropDown.Show(Cursor.Position);
			while(dropDown.Visible) Application.DoEvents();
			dropDown = null;
		}
		public void CloseDropDown() { if(dropDown != null) dropDown.Close(); }
		public DialogResult ShowDialog(Form dialog) { return dialog.ShowDialog(); }
	}

	/// <summary>
	/// Makes a row's editor from its settings, shows the property's value in it and reads the new value back.
	/// </summary>
	public abstract class EditProviderBase {
		ITypeDescriptorContext context;
		protected ITypeDescriptorContext Context { get { return context; } }
		protected bool ReadOnly { get { return context == null || context.PropertyDescriptor == null || context.PropertyDescriptor.IsReadOnly; } }
		protected abstract RepositoryItem Item { get; }
		protected virtual bool CanInputText { get { return !ReadOnly; } }
		/// <summary>
		/// Whether each change in the editor goes to the property at once rather than when the editor closes.
		/// </summary>
		public virtual bool PostChangedValue { get { return false; } }
		protected virtual void InitializeEdit() { }
		public virtual void RestoreTextEditStyle() { }
		protected virtual void SubscribeOthersEvents(PGridEditorContainerHelper containerHelper, RowProperties properties) { }
		protected virtual void UnsubscribeOtherEvents(PGridEditorContainerHelper containerHelper) { }
		/// <summary>
		/// The property's value from the editor's.
		/// </summary>
		public virtual object ConvertFromValue(object value) { return value; }
		/// <summary>
		/// The editor's value from the property's.
		/// </summary>
		public virtual object ConvertToValue(object value) { return value; }
		/// <summary>
		/// Opens an editor for the row on the property's current value.
		/// </summary>
		public BaseEdit ActivateEditor(PGridEditorContainerHelper containerHelper, RowProperties properties) {
			context = containerHelper.Owner;
			InitializeEdit();
			BaseEdit edit = Item.CreateEditor();
			edit.Properties.ReadOnly |= !CanInputText && !(edit is ButtonEdit);
			edit.EditValue = ConvertToValue(context.PropertyDescriptor.GetValue(context.Instance));
			containerHelper.ActiveEditor = edit;
			SubscribeOthersEvents(containerHelper, properties);
			return edit;
		}
		/// <summary>
		/// Closes the editor and stores its value in the property.
		/// </summary>
		public void DeactivateEditor(PGridEditorContainerHelper containerHelper) {
			BaseEdit edit = containerHelper.ActiveEditor;
			UnsubscribeOtherEvents(containerHelper);
			RestoreTextEditStyle();
			containerHelper.ActiveEditor = null;
			if(!ReadOnly) context.PropertyDescriptor.SetValue(context.Instance, ConvertFromValue(edit.EditValue));
			edit.Dispose();
		}
	}
}

namespace DevExpress.ZenmeRix.Controls.XtraVerticalGrid.Editors {
	/// <summary>
	/// The popup container editor a property grid row opens; it is registered under its own editor name.
	/// </summary>
	public class PGPopupContainerEdit : PopupContainerEdit {
		public override string EditorTypeName { get { return "PGPopupContainerEdit"; } }
	}
}
