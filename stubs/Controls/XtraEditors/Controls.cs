// Stand-in for the control suite's editor parts (DevExpress.ZenmeRix.Controls.XtraEditors.Controls): the enums of
// the editors' settings, the buttons of a button editor, the items of list and radio editors, and the event args.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace DevExpress.ZenmeRix.Controls.XtraEditors.Controls {
	public enum BorderStyles { Default, NoBorder, Simple, Flat, HotFlat, UltraFlat, Style3D, Office2003 }
	public enum TextEditStyles { Standard, DisableTextEditor, HideTextEditor }
	public enum ButtonPredefines { Ellipsis, Glyph, Down, Up, Left, Right, Close, OK, Plus, Minus, Redo, Undo, Combo, SpinUp, SpinDown, SpinLeft, SpinRight, Delete }
	/// <summary>
	/// The look of a check editor's glyph: Standard is a check box, every other style a radio circle.
	/// </summary>
	public enum CheckStyles {
		Standard = 0, Radio = 1, Radio98 = 2, UserDefined = 4, Style1 = 8, Style2 = 16, Style3 = 32, Style4 = 64, Style5 = 128,
		Select1 = 256, Select2 = 512, Select3 = 1024, R1 = 2048, Bs3State = 4096, Circular = 8192, UseInactiveModeState = 16384
	}
	public enum PopupCloseMode { Normal, Cancel, Immediate, CloseUpKey, ButtonClick }

	/// <summary>
	/// One button of a button editor, drawn at its right edge.
	/// </summary>
	public class EditorButton {
		ButtonPredefines kind = ButtonPredefines.Ellipsis;
		string caption = string.Empty;
		bool visible = true, enabled = true;
		public EditorButton() { }
		public EditorButton(ButtonPredefines kind) { this.kind = kind; }
		public EditorButton(ButtonPredefines kind, string caption) : this(kind) { Caption = caption; }
		public ButtonPredefines Kind { get { return kind; } set { kind = value; OnChanged(); } }
		public string Caption { get { return caption; } set { caption = value ?? string.Empty; OnChanged(); } }
		public bool Visible { get { return visible; } set { visible = value; OnChanged(); } }
		public bool Enabled { get { return enabled; } set { enabled = value; OnChanged(); } }
		public object Tag { get; set; }
		internal EditorButtonCollection Collection { get; set; }
		void OnChanged() { if(Collection != null) Collection.RaiseChanged(); }
		/// <summary>
		/// The text the button shows: its caption, or the sign of its kind.
		/// </summary>
		public string DisplayText {
			get {
				if(caption.Length > 0) return caption;
				switch(kind) {
					case ButtonPredefines.Combo: case ButtonPredefines.Down: case ButtonPredefines.SpinDown: return "\u25BE";
					case ButtonPredefines.Up: case ButtonPredefines.SpinUp: return "\u25B4";
					case ButtonPredefines.Left: case ButtonPredefines.SpinLeft: return "<";
					case ButtonPredefines.Right: case ButtonPredefines.SpinRight: return ">";
					case ButtonPredefines.Plus: return "+";
					case ButtonPredefines.Minus: return "-";
					case ButtonPredefines.Close: case ButtonPredefines.Delete: return "x";
					case ButtonPredefines.OK: return "OK";
					default: return "...";
				}
			}
		}
	}

	public class EditorButtonCollection : CollectionBase {
		public event EventHandler Changed;
		public EditorButton this[int index] { get { return (EditorButton)List[index]; } }
		public int Add(EditorButton button) { return List.Add(button); }
		public void AddRange(EditorButton[] buttons) { foreach(EditorButton button in buttons) Add(button); }
		public int IndexOf(EditorButton button) { return List.IndexOf(button); }
		public void Assign(EditorButtonCollection source) {
			Clear();
			foreach(EditorButton button in source) {
				EditorButton copy = new EditorButton(button.Kind, button.Caption);
				copy.Visible = button.Visible; copy.Enabled = button.Enabled; copy.Tag = button.Tag;
				Add(copy);
			}
		}
		protected override void OnInsertComplete(int index, object value) { ((EditorButton)value).Collection = this; RaiseChanged(); }
		protected override void OnRemoveComplete(int index, object value) { ((EditorButton)value).Collection = null; RaiseChanged(); }
		protected override void OnClearComplete() { RaiseChanged(); }
		internal void RaiseChanged() { if(Changed != null) Changed(this, EventArgs.Empty); }
	}

	/// <summary>
	/// The items of a list editor (a combo box's drop-down).
	/// </summary>
	public class ComboBoxItemCollection : CollectionBase {
		int updateCount;
		public event EventHandler Changed;
		public object this[int index] { get { return List[index]; } set { List[index] = value; } }
		public int Add(object item) { return List.Add(item); }
		public void AddRange(object[] items) {
			BeginUpdate();
			try { foreach(object item in items) Add(item); } finally { EndUpdate(); }
		}
		public void Insert(int index, object item) { List.Insert(index, item); }
		public void Remove(object item) { List.Remove(item); }
		public bool Contains(object item) { return List.Contains(item); }
		public int IndexOf(object item) { return List.IndexOf(item); }
		public void BeginUpdate() { updateCount++; }
		public void EndUpdate() { if(--updateCount == 0) RaiseChanged(); }
		protected override void OnInsertComplete(int index, object value) { RaiseChanged(); }
		protected override void OnRemoveComplete(int index, object value) { RaiseChanged(); }
		protected override void OnSetComplete(int index, object oldValue, object newValue) { RaiseChanged(); }
		protected override void OnClearComplete() { RaiseChanged(); }
		void RaiseChanged() { if(updateCount == 0 && Changed != null) Changed(this, EventArgs.Empty); }
	}

	public class RadioGroupItem {
		public RadioGroupItem() { }
		public RadioGroupItem(object value, string description) { Value = value; Description = description; }
		public object Value { get; set; }
		public string Description { get; set; }
		public bool Enabled { get; set; } = true;
		public override string ToString() { return Description; }
	}
	public class RadioGroupItemCollection : CollectionBase {
		public event EventHandler Changed;
		public RadioGroupItem this[int index] { get { return (RadioGroupItem)List[index]; } }
		public int Add(RadioGroupItem item) { return List.Add(item); }
		public void AddRange(RadioGroupItem[] items) { foreach(RadioGroupItem item in items) Add(item); }
		public int GetItemIndexByValue(object value) {
			for(int i = 0; i < Count; i++) if(Equals(this[i].Value, value)) return i;
			return -1;
		}
		protected override void OnInsertComplete(int index, object value) { RaiseChanged(); }
		protected override void OnRemoveComplete(int index, object value) { RaiseChanged(); }
		protected override void OnClearComplete() { RaiseChanged(); }
		void RaiseChanged() { if(Changed != null) Changed(this, EventArgs.Empty); }
	}

	public class ButtonPressedEventArgs : EventArgs {
		readonly EditorButton button;
		public ButtonPressedEventArgs(EditorButton button) { this.button = button; }
		public EditorButton Button { get { return button; } }
	}
	public delegate void ButtonPressedEventHandler(object sender, ButtonPressedEventArgs e);

	/// <summary>
	/// A value on its way between the editor's text and its EditValue; a handler that sets Handled supplies it.
	/// </summary>
	public class ConvertEditValueEventArgs : EventArgs {
		public ConvertEditValueEventArgs(object value) { Value = value; }
		public object Value { get; set; }
		public bool Handled { get; set; }
	}
	public delegate void ConvertEditValueEventHandler(object sender, ConvertEditValueEventArgs e);

	public class ClosedEventArgs : EventArgs {
		readonly PopupCloseMode closeMode;
		public ClosedEventArgs(PopupCloseMode closeMode) { this.closeMode = closeMode; }
		public PopupCloseMode CloseMode { get { return closeMode; } }
	}
	public delegate void ClosedEventHandler(object sender, ClosedEventArgs e);

}
