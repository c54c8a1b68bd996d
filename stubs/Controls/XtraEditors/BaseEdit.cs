// Stand-in for the control suite's editors (DevExpress.ZenmeRix.Controls.XtraEditors): Windows Forms controls that
// hold an EditValue and raise EditValueChanged when it changes, with their settings in Properties.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.ZenmeRix.Controls.LookAndFeel;
using DevExpress.ZenmeRix.Controls.Utils;
using DevExpress.ZenmeRix.Controls.XtraEditors.Controls;
using DevExpress.ZenmeRix.Controls.XtraEditors.Repository;

namespace DevExpress.ZenmeRix.Controls.XtraEditors {
	/// <summary>
	/// A control of the suite: a look and feel, and a tip shown through a tool tip controller.
	/// </summary>
	public class BaseControl : Control, IToolTipControlClient {
		readonly UserLookAndFeel lookAndFeel = UserLookAndFeel.CreateForControl();
		ToolTipController toolTipController;
		string toolTip = string.Empty;
		public BaseControl() {
			// The suite's controls take a transparent background, as the designers give some of them.
			SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor, true);
			lookAndFeel.StyleChanged += delegate { Invalidate(); };
			ToolTipController.DefaultController.AddClientControl(this);
		}
		public UserLookAndFeel LookAndFeel { get { return lookAndFeel; } }
		public string ToolTip { get { return toolTip; } set { toolTip = value ?? string.Empty; } }
		string IToolTipControlClient.ToolTipText { get { return toolTip; } }
		public ToolTipController ToolTipController {
			get { return toolTipController; }
			set {
				(toolTipController ?? ToolTipController.DefaultController).RemoveClientControl(this);
				toolTipController = value;
				(toolTipController ?? ToolTipController.DefaultController).AddClientControl(this);
			}
		}
	}

	/// <summary>
	/// An editor: a value, the settings it is shown and edited with, and the events of its changes.
	/// </summary>
	public class BaseEdit : BaseControl {
		RepositoryItem properties;
		object editValue;
		int valueLock;
		public event EventHandler EditValueChanged;
		public event ConvertEditValueEventHandler ParseEditValue;
		public event ConvertEditValueEventHandler FormatEditValue;
		public event EventHandler Modified;

		public BaseEdit() {
			SetProperties(CreateRepositoryItem());
			TabStop = true;
		}
		protected virtual RepositoryItem CreateRepositoryItem() { return new RepositoryItem(); }
		protected internal RepositoryItem PropertiesCore { get { return properties; } }
		public RepositoryItem Properties { get { return properties; } }
		public virtual string EditorTypeName { get { return properties.EditorTypeName; } }
		/// <summary>
		/// Takes the settings over from an item, as a grid does for the editor of a cell.
		/// </summary>
		protected internal virtual void SetProperties(RepositoryItem item) {
			if(properties != null) {
				if(properties.GetType() == item.GetType() && properties != item) {
					properties.Assign(item);
					return;
				}
				properties.PropertiesChanged -= OnPropertiesChanged;
			}
			properties = item;
			properties.PropertiesChanged += OnPropertiesChanged;
			OnPropertiesChanged(properties, EventArgs.Empty);
		}
		void OnPropertiesChanged(object sender, EventArgs e) { OnPropertiesChanged(); }
		protected virtual void OnPropertiesChanged() {
			if(properties.Appearance.Options.UseFont) Font = properties.Appearance.GetFont();
			if(properties.Appearance.Options.UseForeColor) ForeColor = properties.Appearance.ForeColor;
			if(properties.Appearance.Options.UseBackColor) BackColor = properties.Appearance.BackColor;
			if(properties.ContextMenu != null) ContextMenu = properties.ContextMenu;
			Invalidate();
		}
		public bool IsEditorActive { get { return ContainsFocus; } }
		public bool EditorContainsFocus { get { return ContainsFocus; } }
		public bool IsModified { get; set; }

		public virtual object EditValue {
			get { return editValue; }
			set { SetEditValue(value); }
		}
		/// <summary>
		/// Stores a new value and tells the listeners, unless it equals the old one.
		/// </summary>
		protected void SetEditValue(object value) {
			if(Equals(editValue, value)) return;
			editValue = value;
			valueLock++;
			try { OnEditValueChanged(); } finally { valueLock--; }
		}
		protected bool IsValueChanging { get { return valueLock > 0; } }
		protected virtual void OnEditValueChanged() {
			if(EditValueChanged != null) EditValueChanged(this, EventArgs.Empty);
		}
		/// <summary>
		/// The value that typed text stands for: a ParseEditValue handler may supply it.
		/// </summary>
		protected virtual object ParseText(string text) {
			if(ParseEditValue != null) {
				ConvertEditValueEventArgs e = new ConvertEditValueEventArgs(text);
				ParseEditValue(this, e);
				if(e.Handled) return e.Value;
			}
			return text;
		}
		/// <summary>
		/// The text a value is shown with: a FormatEditValue handler may supply it.
		/// </summary>
		protected virtual string FormatValue(object value) {
			if(FormatEditValue != null) {
				ConvertEditValueEventArgs e = new ConvertEditValueEventArgs(value);
				FormatEditValue(this, e);
				if(e.Handled) return e.Value == null ? string.Empty : e.Value.ToString();
			}
			return properties.GetDisplayText(value);
		}
		protected virtual void OnModified() {
			IsModified = true;
			if(Modified != null) Modified(this, EventArgs.Empty);
		}
		protected override void OnEnabledChanged(EventArgs e) {
			base.OnEnabledChanged(e);
			Invalidate();
		}
	}
}
