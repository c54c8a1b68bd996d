// Stand-in for the control suite's choice editors (DevExpress.ZenmeRix.Controls.XtraEditors): a check box (a radio
// button when its style says so, one of a group with the same RadioGroupIndex), a radio group and a track bar.
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.ZenmeRix.Controls.XtraEditors.Controls;
using DevExpress.ZenmeRix.Controls.XtraEditors.Repository;

namespace DevExpress.ZenmeRix.Controls.XtraEditors {
	/// <summary>
	/// Keeps its state in EditValue as a bool, a CheckState or null, and null means indeterminate
	/// only when AllowGrayed is set. Checking an editor with a RadioGroupIndex of zero or more
	/// unchecks the checked editors of the same parent that share that index. RadioGroup builds one
	/// RadioButton per item whenever its properties change, and it works out SelectedIndex from
	/// EditValue. TrackBarControl clamps EditValue into its TrackBar's range and writes the bar's
	/// moves back into EditValue.
	/// </summary>
	public class CheckEdit : BaseEdit {
		const int GlyphSize = 13;
		public event EventHandler CheckedChanged;
		public event EventHandler CheckStateChanged;

		public CheckEdit() {
			base.EditValue = false;
			Size = new Size(75, 19);
		}
		protected override RepositoryItem CreateRepositoryItem() { return new RepositoryItemCheckEdit(); }
		public new RepositoryItemCheckEdit Properties { get { return (RepositoryItemCheckEdit)PropertiesCore; } }
		public override string Text { get { return Properties.Caption; } set { Properties.Caption = value; } }
		bool IsRadio { get { return Properties.CheckStyle != CheckStyles.Standard; } }

		/// <summary>
		/// The state the value stands for: true or false, a CheckState, or null (grayed when allowed).
		/// </summary>
		public CheckState CheckState {
			get {
				object value = EditValue;
				if(value is CheckState) return (CheckState)value;
				if(value is bool) return (bool)value ? CheckState.Checked : CheckState.Unchecked;
				return Properties.AllowGrayed ? CheckState.Indeterminate : CheckState.Unchecked;
			}
			set {
				if(value == CheckState.Indeterminate && !Properties.AllowGrayed) value = CheckState.Unchecked;
				EditValue = value == CheckState.Indeterminate ? (object)null : value == CheckState.Checked;
			}
		}
		public bool Checked { get { return CheckState == CheckState.Checked; } set { CheckState = value ? CheckState.Checked : CheckState.Unchecked; } }

		protected override void OnEditValueChanged() {
			if(Checked) UncheckGroup();
			base.OnEditValueChanged();
			Properties.RaiseCheckedChanged(this);
			if(CheckedChanged != null) CheckedChanged(this, EventArgs.Empty);
			if(CheckStateChanged != null) CheckStateChanged(this, EventArgs.Empty);
			Invalidate();
		}
		/// <summary>
		/// A checked radio editor unchecks the others of its parent that share its RadioGroupIndex.
		/// </summary>
		void UncheckGroup() {
			int group = Properties.RadioGroupIndex;
			if(group < 0 || Parent == null) return;
			foreach(Control control in Parent.Controls) {
				CheckEdit other = control as CheckEdit;
				if(other != null && other != this && other.Properties.RadioGroupIndex == group && other.Checked) other.Checked = false;
			}
		}
		/// <summary>
		/// A click toggles the check box; a radio editor of a group only gets checked.
		/// </summary>
		public void Toggle() {
			if(Properties.ReadOnly) return;
			OnModified();
			if(Properties.RadioGroupIndex >= 0) { Checked = true; return; }
			switch(CheckState) {
				case CheckState.Unchecked: Checked = true; break;
				case CheckState.Checked: CheckState = Properties.AllowGrayed ? CheckState.Indeterminate : CheckState.Unchecked; break;
				default: Checked = false; break;
			}
		}
		protected override void OnClick(EventArgs e) {
			Focus();
			Toggle();
			base.OnClick(e);
		}
		protected override void OnKeyDown(KeyEventArgs e) {
			base.OnKeyDown(e);
			if(!e.Handled && e.KeyCode == Keys.Space) { Toggle(); e.Handled = true; }
		}
		protected override void OnGotFocus(EventArgs e) { base.OnGotFocus(e); Invalidate(); }
		protected override void OnLostFocus(EventArgs e) { base.OnLostFocus(e); Invalidate(); }
		protected override void OnPaint(PaintEventArgs e) {
			base.OnPaint(e);
			Rectangle glyph = new Rectangle(1, (Height - GlyphSize) / 2, GlyphSize, GlyphSize);
			ButtonState state = Enabled ? ButtonState.Normal : ButtonState.Inactive;
			if(IsRadio) {
				ControlPaint.DrawRadioButton(e.Graphics, glyph, state | (Checked ? ButtonState.Checked : 0));
			}
			else {
				if(CheckState != CheckState.Unchecked) state |= ButtonState.Checked;
				if(CheckState == CheckState.Indeterminate) ControlPaint.DrawMixedCheckBox(e.Graphics, glyph, state);
				else ControlPaint.DrawCheckBox(e.Graphics, glyph, state);
			}
			Rectangle text = Rectangle.FromLTRB(glyph.Right + 4, 0, Width, Height);
			TextFormatFlags flags = TextFormatFlags.VerticalCenter | TextFormatFlags.Left | TextFormatFlags.EndEllipsis;
			if(Properties.Appearance.TextOptions.WordWrap == Utils.WordWrap.Wrap) flags |= TextFormatFlags.WordBreak;
			TextRenderer.DrawText(e.Graphics, Properties.Caption, Properties.Appearance.GetFont(), text, Enabled ? Properties.Appearance.GetForeColor() : SystemColors.GrayText, flags);
			if(Focused && ShowFocusCues) ControlPaint.DrawFocusRectangle(e.Graphics, Rectangle.Inflate(text, 0, -1));
		}
	}

	/// <summary>
	/// A set of radio buttons, one for each of Properties.Items; the value is the chosen item's Value.
	/// </summary>
	public class RadioGroup : BaseEdit {
		int selectedIndex = -1;
		public event EventHandler SelectedIndexChanged;
		public RadioGroup() { Size = new Size(100, 96); }
		protected override RepositoryItem CreateRepositoryItem() { return new RepositoryItemRadioGroup(); }
		public new RepositoryItemRadioGroup Properties { get { return (RepositoryItemRadioGroup)PropertiesCore; } }
		public int SelectedIndex {
			get { return selectedIndex; }
			set { EditValue = value >= 0 && value < Properties.Items.Count ? Properties.Items[value].Value : null; }
		}
		protected override void OnPropertiesChanged() {
			base.OnPropertiesChanged();
			Controls.Clear();
			for(int i = 0; i < Properties.Items.Count; i++) {
				RadioGroupItem item = Properties.Items[i];
				RadioButton button = new RadioButton();
				button.Text = item.Description;
				button.Tag = item;
				button.Enabled = item.Enabled && !Properties.ReadOnly;
				button.AutoCheck = false;
				button.Click += delegate { OnModified(); EditValue = item.Value; };
				Controls.Add(button);
			}
			LayoutButtons();
			UpdateSelection();
		}
		protected override void OnResize(EventArgs e) { base.OnResize(e); LayoutButtons(); }
		void LayoutButtons() {
			if(Controls.Count == 0) return;
			int height = Math.Max(1, (ClientSize.Height - 4) / Controls.Count);
			for(int i = 0; i < Controls.Count; i++) Controls[i].SetBounds(4, 2 + i * height, Math.Max(1, ClientSize.Width - 8), height);
		}
		protected override void OnEditValueChanged() {
			base.OnEditValueChanged();
			UpdateSelection();
		}
		void UpdateSelection() {
			int index = Properties.Items.GetItemIndexByValue(EditValue);
			for(int i = 0; i < Controls.Count; i++) ((RadioButton)Controls[i]).Checked = i == index;
			if(index == selectedIndex) return;
			selectedIndex = index;
			Properties.RaiseSelectedIndexChanged(this);
			if(SelectedIndexChanged != null) SelectedIndexChanged(this, EventArgs.Empty);
		}
	}

	public class TrackBarControl : BaseEdit {
		readonly TrackBar trackBar = new TrackBar();
		public event EventHandler ValueChanged;
		public TrackBarControl() {
			trackBar.Dock = DockStyle.Fill;
			trackBar.ValueChanged += delegate { OnModified(); EditValue = trackBar.Value; };
			Controls.Add(trackBar);
			base.EditValue = 0;
			Size = new Size(104, 45);
		}
		protected override RepositoryItem CreateRepositoryItem() { return new RepositoryItemTrackBar(); }
		public new RepositoryItemTrackBar Properties { get { return (RepositoryItemTrackBar)PropertiesCore; } }
		public int Value { get { return EditValue == null ? 0 : Convert.ToInt32(EditValue); } set { EditValue = value; } }
		protected override void OnPropertiesChanged() {
			base.OnPropertiesChanged();
			RepositoryItemTrackBar item = Properties;
			trackBar.Minimum = item.Minimum;
			trackBar.Maximum = Math.Max(item.Minimum, item.Maximum);
			trackBar.TickFrequency = item.TickFrequency;
			trackBar.SmallChange = item.SmallChange;
			trackBar.LargeChange = item.LargeChange;
			trackBar.Enabled = !item.ReadOnly;
			trackBar.TabStop = item.AllowFocused;
		}
		protected override void OnEditValueChanged() {
			int value = Math.Max(trackBar.Minimum, Math.Min(trackBar.Maximum, Value));
			if(trackBar.Value != value) trackBar.Value = value;
			base.OnEditValueChanged();
			if(ValueChanged != null) ValueChanged(this, EventArgs.Empty);
		}
	}
}
