// Stand-in for the control suite's text editors (DevExpress.ZenmeRix.Controls.XtraEditors): a text box whose text is
// the editor's value, with buttons at its right edge, a drop-down, a spin of numbers, dates and colours.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using DevExpress.ZenmeRix.Controls.XtraEditors.Controls;
using DevExpress.ZenmeRix.Controls.XtraEditors.Repository;

namespace DevExpress.ZenmeRix.Controls.XtraEditors {
	/// <summary>
	/// Imitates the editors with standard Windows Forms controls: each editor wraps one docked
	/// TextBox, and a flag keeps value-to-text updates from being parsed back into the value.
	/// Button editors add a right-docked panel of plain Buttons, and drop-down editors put their
	/// content in a ToolStripDropDown that opens below the editor.
	/// </summary>
	public class TextEdit : BaseEdit {
		readonly TextBox textBox = new TextBox();
		bool updatingText;

		public TextEdit() {
			textBox.Dock = DockStyle.Fill;
			textBox.TextChanged += OnInnerTextChanged;
			textBox.KeyDown += delegate(object sender, KeyEventArgs e) { OnKeyDown(e); };
			textBox.KeyUp += delegate(object sender, KeyEventArgs e) { OnKeyUp(e); };
			textBox.KeyPress += delegate(object sender, KeyPressEventArgs e) { OnKeyPress(e); };
			textBox.MouseDown += delegate(object sender, MouseEventArgs e) { OnMouseDown(e); };
			textBox.MouseUp += delegate(object sender, MouseEventArgs e) { OnMouseUp(e); };
			textBox.DoubleClick += delegate(object sender, EventArgs e) { OnDoubleClick(e); };
			Controls.Add(textBox);
			Size = new Size(100, 20);
		}
		protected override RepositoryItem CreateRepositoryItem() { return new RepositoryItemTextEdit(); }
		public new RepositoryItemTextEdit Properties { get { return (RepositoryItemTextEdit)PropertiesCore; } }
		protected TextBox MaskBox { get { return textBox; } }

		protected override void OnPropertiesChanged() {
			base.OnPropertiesChanged();
			RepositoryItemTextEdit item = Properties;
			textBox.ReadOnly = item.ReadOnly;
			textBox.MaxLength = item.MaxLength > 0 ? item.MaxLength : 32767;
			textBox.BorderStyle = item.BorderStyle == BorderStyles.NoBorder ? BorderStyle.None : item.BorderStyle == BorderStyles.Style3D ? BorderStyle.Fixed3D : BorderStyle.FixedSingle;
			textBox.Font = Font;
			textBox.ForeColor = ForeColor;
			if(item.Appearance.Options.UseBackColor) textBox.BackColor = item.Appearance.BackColor;
			if(item.ContextMenu != null) textBox.ContextMenu = item.ContextMenu;
			if(!textBox.Focused) UpdateText();
		}
		protected override void OnFontChanged(EventArgs e) { base.OnFontChanged(e); textBox.Font = Font; }
		protected override void OnForeColorChanged(EventArgs e) { base.OnForeColorChanged(e); textBox.ForeColor = ForeColor; }
		protected override void OnGotFocus(EventArgs e) { base.OnGotFocus(e); textBox.Focus(); }

		/// <summary>
		/// Shows the value as text; the text box then holds what the user edits.
		/// </summary>
		protected virtual void UpdateText() {
			updatingText = true;
			try { textBox.Text = FormatValue(EditValue); } finally { updatingText = false; }
		}
		void OnInnerTextChanged(object sender, EventArgs e) {
			if(!updatingText) {
				OnModified();
				SetEditValue(ParseText(textBox.Text));
			}
			OnTextChanged(EventArgs.Empty);
		}
		protected override void OnEditValueChanged() {
			if(!updatingText) UpdateText();
			base.OnEditValueChanged();
		}
		/// <summary>
		/// The text shown leaves the focused box alone and shows the display format otherwise.
		/// </summary>
		protected override void OnLostFocus(EventArgs e) {
			base.OnLostFocus(e);
			if(!ContainsFocus) UpdateText();
		}

		public override string Text { get { return textBox.Text; } set { textBox.Text = value; } }
		public string SelectedText { get { return textBox.SelectedText; } set { textBox.SelectedText = value; } }
		public int SelectionStart { get { return textBox.SelectionStart; } set { textBox.SelectionStart = value; } }
		public int SelectionLength { get { return textBox.SelectionLength; } set { textBox.SelectionLength = value; } }
		public bool CanUndo { get { return textBox.CanUndo; } }
		public void SelectAll() { textBox.SelectAll(); }
		public void Select(int start, int length) { textBox.Select(start, length); }
		public void Cut() { textBox.Cut(); }
		public void Copy() { textBox.Copy(); }
		public void Paste() { textBox.Paste(); }
		public void Undo() { textBox.Undo(); }
		public void DeselectAll() { textBox.DeselectAll(); }
		public void ScrollToCaret() { textBox.ScrollToCaret(); }
	}

	public class MemoEdit : TextEdit {
		public MemoEdit() {
			MaskBox.Multiline = true;
			MaskBox.AcceptsReturn = true;
			Size = new Size(100, 96);
		}
		protected override RepositoryItem CreateRepositoryItem() { return new RepositoryItemMemoEdit(); }
		public new RepositoryItemMemoEdit Properties { get { return (RepositoryItemMemoEdit)PropertiesCore; } }
		protected override void OnPropertiesChanged() {
			base.OnPropertiesChanged();
			MaskBox.WordWrap = Properties.WordWrap;
			MaskBox.ScrollBars = Properties.ScrollBars;
		}
		public string[] Lines { get { return MaskBox.Lines; } set { MaskBox.Lines = value; } }
	}

	/// <summary>
	/// A text editor with buttons at its right edge that raise ButtonPressed and ButtonClick.
	/// </summary>
	public class ButtonEdit : TextEdit {
		readonly Panel buttonPanel = new Panel();
		public event ButtonPressedEventHandler ButtonPressed;
		public event ButtonPressedEventHandler ButtonClick;

		public ButtonEdit() {
			buttonPanel.Dock = DockStyle.Right;
			buttonPanel.Width = 0;
			Controls.Add(buttonPanel);
			CreateButtons();
		}
		protected override RepositoryItem CreateRepositoryItem() { return new RepositoryItemButtonEdit(); }
		public new RepositoryItemButtonEdit Properties { get { return (RepositoryItemButtonEdit)PropertiesCore; } }
		protected override void OnPropertiesChanged() {
			base.OnPropertiesChanged();
			MaskBox.ReadOnly = Properties.ReadOnly || Properties.TextEditStyle != TextEditStyles.Standard;
			MaskBox.Visible = Properties.TextEditStyle != TextEditStyles.HideTextEditor;
			CreateButtons();
		}
		void CreateButtons() {
			if(buttonPanel == null) return;
			buttonPanel.Controls.Clear();
			int width = 0;
			foreach(EditorButton editorButton in Properties.Buttons) {
				if(!editorButton.Visible) continue;
				Control button = CreateButtonControl(editorButton);
				button.Enabled = editorButton.Enabled;
				button.Dock = DockStyle.Left;
				buttonPanel.Controls.Add(button);
				button.BringToFront();
				width += button.Width;
			}
			buttonPanel.Width = width;
		}
		protected virtual Control CreateButtonControl(EditorButton editorButton) {
			Button button = new Button();
			button.Text = editorButton.DisplayText;
			button.TabStop = false;
			button.Width = 18;
			button.MouseDown += delegate(object sender, MouseEventArgs e) { if(e.Button == MouseButtons.Left) OnButtonPressed(editorButton); };
			button.Click += delegate { OnButtonClick(editorButton); };
			return button;
		}
		protected virtual void OnButtonPressed(EditorButton button) {
			if(ButtonPressed != null) ButtonPressed(this, new ButtonPressedEventArgs(button));
		}
		protected virtual void OnButtonClick(EditorButton button) {
			if(ButtonClick != null) ButtonClick(this, new ButtonPressedEventArgs(button));
		}
		/// <summary>
		/// Presses the first button, as Ctrl+Enter does.
		/// </summary>
		public void PerformClick(EditorButton button) {
			OnButtonPressed(button);
			OnButtonClick(button);
		}
	}

	/// <summary>
	/// A button editor whose button opens a drop-down window below it.
	/// </summary>
	public class PopupBaseEdit : ButtonEdit {
		ToolStripDropDown dropDown;
		PopupCloseMode closeMode;
		public event CancelEventHandler QueryPopUp;
		public event EventHandler Popup;
		public event ClosedEventHandler Closed;

		protected override RepositoryItem CreateRepositoryItem() { return new RepositoryItemPopupBase(); }
		public new RepositoryItemPopupBase Properties { get { return (RepositoryItemPopupBase)PropertiesCore; } }
		public bool IsPopupOpen { get { return dropDown != null && dropDown.Visible; } }
		protected override void OnButtonClick(EditorButton button) {
			base.OnButtonClick(button);
			if(IsPopupOpen) ClosePopup(PopupCloseMode.ButtonClick);
			else ShowPopup();
		}
		protected override void OnKeyDown(KeyEventArgs e) {
			base.OnKeyDown(e);
			if(e.Handled) return;
			if(e.KeyCode == Keys.Down && e.Alt || e.KeyCode == Keys.F4) {
				ShowPopup();
				e.Handled = true;
			}
			else if(e.KeyCode == Keys.Escape && IsPopupOpen) {
				ClosePopup(PopupCloseMode.Cancel);
				e.Handled = true;
			}
		}
		/// <summary>
		/// The bounds of the editor in a grid cell, when it is drawn there rather than shown; empty otherwise.
		/// </summary>
		public Rectangle AltBounds { get; set; }
		/// <summary>
		/// Where on the screen the drop-down of that size opens: below the editor, moved by Properties.PopupOffset.
		/// </summary>
		protected virtual Rectangle CalcPopupFormBounds(Size size) {
			Point location = PointToScreen(new Point(Properties.PopupOffset.X, (AltBounds.IsEmpty ? Height : AltBounds.Height) + Properties.PopupOffset.Y));
			return new Rectangle(location, size);
		}
		/// <summary>
		/// The control shown in the drop-down; null shows none.
		/// </summary>
		protected virtual Control CreatePopupControl() { return null; }
		public virtual void ShowPopup() {
			if(IsPopupOpen || !Enabled) return;
			CancelEventArgs query = new CancelEventArgs();
			if(QueryPopUp != null) QueryPopUp(this, query);
			if(query.Cancel) return;
			Control content = CreatePopupControl();
			if(content == null) return;
			closeMode = PopupCloseMode.Normal;
			dropDown = new ToolStripDropDown();
			dropDown.AutoClose = Properties.CloseOnOuterMouseClick;
			ToolStripControlHost host = new ToolStripControlHost(content);
			host.Margin = Padding.Empty;
			host.AutoSize = false;
			host.Size = new Size(Math.Max(Width, content.Width), content.Height);
			dropDown.Items.Add(host);
			dropDown.Closed += OnDropDownClosed;
			dropDown.Show(CalcPopupFormBounds(host.Size).Location);
			if(Popup != null) Popup(this, EventArgs.Empty);
		}
		public void ClosePopup() { ClosePopup(PopupCloseMode.Normal); }
		protected void ClosePopup(PopupCloseMode mode) {
			if(!IsPopupOpen) return;
			closeMode = mode;
			dropDown.Close();
		}
		void OnDropDownClosed(object sender, ToolStripDropDownClosedEventArgs e) {
			ToolStripDropDown closed = (ToolStripDropDown)sender;
			closed.Closed -= OnDropDownClosed;
			if(closed == dropDown) dropDown = null;
			foreach(ToolStripItem item in closed.Items) {
				ToolStripControlHost host = item as ToolStripControlHost;
				if(host != null) OnPopupClosing(host.Control, closeMode);
			}
			closed.Items.Clear();
			if(Closed != null) Closed(this, new ClosedEventArgs(closeMode));
		}
		/// <summary>
		/// Takes the value chosen in the drop-down, unless the drop-down was cancelled.
		/// </summary>
		protected virtual void OnPopupClosing(Control content, PopupCloseMode mode) { }
		protected override void Dispose(bool disposing) {
			if(disposing && dropDown != null) dropDown.Dispose();
			base.Dispose(disposing);
		}
	}

	/// <summary>
	/// A drop-down list of Properties.Items; the chosen item is the value.
	/// </summary>
	public class ComboBoxEdit : PopupBaseEdit {
		int selectedIndex = -1;
		public event EventHandler SelectedIndexChanged;
		public event EventHandler SelectedValueChanged;
		/// <summary>
		/// Paints the items of the drop-down list; items a handler leaves are painted as text.
		/// </summary>
		public event ListBoxDrawItemEventHandler DrawItem;
		protected override RepositoryItem CreateRepositoryItem() { return new RepositoryItemComboBox(); }
		public new RepositoryItemComboBox Properties { get { return (RepositoryItemComboBox)PropertiesCore; } }
		/// <summary>
		/// An index past the items selects none, as the callers set the first of a list that may be empty.
		/// </summary>
		public int SelectedIndex {
			get { return selectedIndex; }
			set { EditValue = value < 0 || value >= Properties.Items.Count ? null : Properties.Items[value]; }
		}
		public object SelectedItem { get { return selectedIndex < 0 ? null : Properties.Items[selectedIndex]; } set { EditValue = value; } }
		protected override void OnEditValueChanged() {
			base.OnEditValueChanged();
			UpdateSelectedIndex(true);
		}
		// A change of the items moves the index of the value; only a new value is a new selection.
		protected override void OnPropertiesChanged() {
			base.OnPropertiesChanged();
			UpdateSelectedIndex(false);
		}
		void UpdateSelectedIndex(bool raise) {
			int index = Properties.Items.IndexOf(EditValue);
			if(index < 0 && EditValue != null)
				for(int i = 0; i < Properties.Items.Count; i++)
					if(Equals(Convert.ToString(Properties.Items[i]), Convert.ToString(EditValue))) { index = i; break; }
			if(index == selectedIndex) return;
			selectedIndex = index;
			if(!raise) return;
			Properties.RaiseSelectedIndexChanged(this);
			if(SelectedIndexChanged != null) SelectedIndexChanged(this, EventArgs.Empty);
			if(SelectedValueChanged != null) SelectedValueChanged(this, EventArgs.Empty);
		}
		protected override Control CreatePopupControl() {
			ListBoxControl list = new ListBoxControl();
			if(DrawItem != null) list.DrawItem += delegate(object sender, ListBoxDrawItemEventArgs e) { DrawItem(this, e); };
			foreach(object item in Properties.Items) list.Items.Add(item);
			list.Height = Math.Max(1, Math.Min(Properties.Items.Count, Properties.DropDownRows)) * list.ItemHeight + 4;
			list.Width = Width;
			list.SelectedIndex = selectedIndex;
			list.Click += delegate { ClosePopup(); };
			list.KeyDown += delegate(object sender, KeyEventArgs e) { if(e.KeyCode == Keys.Enter) ClosePopup(); };
			return list;
		}
		protected override void OnPopupClosing(Control content, PopupCloseMode mode) {
			ListBox list = (ListBox)content;
			if(mode != PopupCloseMode.Cancel && list.SelectedIndex >= 0) SelectedIndex = list.SelectedIndex;
		}
		protected override void OnKeyDown(KeyEventArgs e) {
			base.OnKeyDown(e);
			if(!e.Handled && e.KeyCode == Keys.Delete && e.Control && Properties.AllowNullInput != Utils.DefaultBoolean.False && !Properties.ReadOnly) {
				EditValue = null;
				e.Handled = true;
			}
			if(e.Handled || IsPopupOpen || Properties.Items.Count == 0 || e.Alt) return;
			if(e.KeyCode == Keys.Down) { SelectedIndex = Math.Min(selectedIndex + 1, Properties.Items.Count - 1); e.Handled = true; }
			else if(e.KeyCode == Keys.Up) { SelectedIndex = Math.Max(selectedIndex - 1, 0); e.Handled = true; }
		}
	}

	public class ImageComboBoxEdit : ComboBoxEdit {
		protected override RepositoryItem CreateRepositoryItem() { return new RepositoryItemImageComboBox(); }
		public new RepositoryItemImageComboBox Properties { get { return (RepositoryItemImageComboBox)PropertiesCore; } }
	}

	/// <summary>
	/// A panel that a popup container editor shows as its drop-down.
	/// </summary>
	public class PopupContainerControl : Panel, ISupportInitialize {
		readonly Utils.AppearanceObject appearance = new Utils.AppearanceObject();
		public PopupContainerControl() {
			Visible = false;
			BorderStyle = BorderStyle.FixedSingle;
			appearance.Changed += delegate { if(appearance.Options.UseBackColor) BackColor = appearance.BackColor; };
		}
		public Utils.AppearanceObject Appearance { get { return appearance; } }
		public PopupContainerEdit OwnerEdit { get; internal set; }
		public void BeginInit() { SuspendLayout(); }
		public void EndInit() { ResumeLayout(); }
	}

	public class PopupContainerEdit : PopupBaseEdit {
		protected override RepositoryItem CreateRepositoryItem() { return new RepositoryItemPopupContainerEdit(); }
		public new RepositoryItemPopupContainerEdit Properties { get { return (RepositoryItemPopupContainerEdit)PropertiesCore; } }
		protected override Control CreatePopupControl() {
			PopupContainerControl control = Properties.PopupControl;
			if(control == null) return null;
			control.OwnerEdit = this;
			control.Visible = true;
			return control;
		}
		protected override void OnPopupClosing(Control content, PopupCloseMode mode) {
			PopupContainerControl control = (PopupContainerControl)content;
			control.OwnerEdit = null;
			control.Visible = false;
		}
	}

	public class DateEdit : PopupBaseEdit {
		protected override RepositoryItem CreateRepositoryItem() { return new RepositoryItemDateEdit(); }
		public new RepositoryItemDateEdit Properties { get { return (RepositoryItemDateEdit)PropertiesCore; } }
		public DateTime DateTime {
			get { return EditValue is DateTime ? (DateTime)EditValue : DateTime.MinValue; }
			set { EditValue = value; }
		}
		protected override object ParseText(string text) {
			DateTime date;
			if(DateTime.TryParse(text, out date)) return date;
			return base.ParseText(text);
		}
		protected override Control CreatePopupControl() {
			MonthCalendar calendar = new MonthCalendar();
			calendar.MaxSelectionCount = 1;
			if(EditValue is DateTime) calendar.SetDate(DateTime);
			calendar.DateSelected += delegate { ClosePopup(); };
			return calendar;
		}
		protected override void OnPopupClosing(Control content, PopupCloseMode mode) {
			if(mode != PopupCloseMode.Cancel) DateTime = ((MonthCalendar)content).SelectionStart.Date;
		}
	}

	/// <summary>
	/// A colour editor; its button opens the colour dialog.
	/// </summary>
	public class ColorEdit : PopupBaseEdit {
		protected override RepositoryItem CreateRepositoryItem() { return new RepositoryItemColorEdit(); }
		public new RepositoryItemColorEdit Properties { get { return (RepositoryItemColorEdit)PropertiesCore; } }
		public Color Color {
			get { return EditValue is Color ? (Color)EditValue : Color.Empty; }
			set { EditValue = value; }
		}
		protected override object ParseText(string text) {
			try { return ColorTranslator.FromHtml(text); } catch(Exception) { return base.ParseText(text); }
		}
		public override void ShowPopup() {
			using(ColorDialog dialog = new ColorDialog()) {
				dialog.Color = Color;
				if(dialog.ShowDialog(FindForm()) == DialogResult.OK) Color = dialog.Color;
			}
		}
	}

	/// <summary>
	/// A number editor with up and down buttons that step the value by Properties.Increment.
	/// </summary>
	public class SpinEdit : ButtonEdit {
		public event EventHandler ValueChanged;
		public SpinEdit() { base.EditValue = 0m; }
		protected override RepositoryItem CreateRepositoryItem() { return new RepositoryItemSpinEdit(); }
		public new RepositoryItemSpinEdit Properties { get { return (RepositoryItemSpinEdit)PropertiesCore; } }
		public decimal Value {
			get { return EditValue == null || EditValue is DBNull ? 0m : Convert.ToDecimal(EditValue, CultureInfo.CurrentCulture); }
			set { EditValue = value; }
		}
		public override object EditValue {
			get { return base.EditValue; }
			set {
				if(value != null && !(value is DBNull)) value = Properties.CheckValue(Convert.ToDecimal(value, CultureInfo.CurrentCulture));
				base.EditValue = value;
			}
		}
		/// <summary>
		/// The spin button: an up half that adds Properties.Increment to the value and a down half that takes it off.
		/// </summary>
		protected override Control CreateButtonControl(EditorButton editorButton) {
			Panel spin = new Panel();
			spin.Width = 18;
			Button up = new Button(), down = new Button();
			up.Text = "\u25B4"; down.Text = "\u25BE";
			up.TabStop = down.TabStop = false;
			up.Dock = DockStyle.Top; down.Dock = DockStyle.Fill;
			spin.Resize += delegate { up.Height = spin.Height / 2; };
			up.Click += delegate { if(!Properties.ReadOnly) Value += Properties.Increment; OnButtonClick(editorButton); };
			down.Click += delegate { if(!Properties.ReadOnly) Value -= Properties.Increment; OnButtonClick(editorButton); };
			spin.Controls.Add(down);
			spin.Controls.Add(up);
			return spin;
		}
		protected override void OnPropertiesChanged() {
			base.OnPropertiesChanged();
			if(!IsValueChanging && EditValue is decimal && Properties.CheckValue(Value) != Value) Value = Properties.CheckValue(Value);
		}
		protected override object ParseText(string text) {
			decimal value;
			if(decimal.TryParse(text, NumberStyles.Number | NumberStyles.AllowCurrencySymbol, CultureInfo.CurrentCulture, out value)) return Properties.CheckValue(value);
			return EditValue;
		}
		protected override string FormatValue(object value) {
			if(value == null || value is DBNull) return string.Empty;
			string mask = Properties.Mask.EditMask;
			if(!string.IsNullOrEmpty(mask) && value is IFormattable && !Focused) {
				try { return ((IFormattable)value).ToString(mask, CultureInfo.CurrentCulture); } catch(FormatException) { }
			}
			return base.FormatValue(value);
		}
		protected override void OnEditValueChanged() {
			base.OnEditValueChanged();
			if(ValueChanged != null) ValueChanged(this, EventArgs.Empty);
		}
		protected override void OnKeyDown(KeyEventArgs e) {
			base.OnKeyDown(e);
			if(e.Handled || Properties.ReadOnly) return;
			if(e.KeyCode == Keys.Up) { Value += Properties.Increment; e.Handled = true; }
			else if(e.KeyCode == Keys.Down) { Value -= Properties.Increment; e.Handled = true; }
		}
		protected override void OnMouseWheel(MouseEventArgs e) {
			base.OnMouseWheel(e);
			if(!Properties.ReadOnly && e.Delta != 0) Value += e.Delta > 0 ? Properties.Increment : -Properties.Increment;
		}
	}
}
