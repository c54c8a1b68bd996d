// Stand-in for the control suite's repository items (DevExpress.ZenmeRix.Controls.XtraEditors.Repository): the
// settings of an editor (its "Properties"), kept apart from the editor so that a grid cell or a bar item can
// create an editor from them. An editor repaints and re-applies them whenever they change.
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.ZenmeRix.Controls.Utils;
using DevExpress.ZenmeRix.Controls.XtraEditors.Controls;
using DevExpress.ZenmeRix.Controls.XtraEditors.Registrator;

namespace DevExpress.ZenmeRix.Controls.XtraEditors.Repository {
	public class RepositoryItem : Component, ISupportInitialize, ICloneable {
		readonly AppearanceObject appearance = new AppearanceObject();
		BorderStyles borderStyle = BorderStyles.Default;
		bool readOnly, autoHeight = true, allowFocused = true;
		ContextMenu contextMenu;
		string nullText = string.Empty;
		int lockCount;
		bool changedWhileLocked;
		public event EventHandler PropertiesChanged;

		public RepositoryItem() { appearance.Changed += delegate { OnPropertiesChanged(); }; }
		public virtual string EditorTypeName { get { return "BaseEdit"; } }
		public AppearanceObject Appearance { get { return appearance; } }
		public BorderStyles BorderStyle { get { return borderStyle; } set { borderStyle = value; OnPropertiesChanged(); } }
		public bool ReadOnly { get { return readOnly; } set { readOnly = value; OnPropertiesChanged(); } }
		public bool AutoHeight { get { return autoHeight; } set { autoHeight = value; OnPropertiesChanged(); } }
		public bool AllowFocused { get { return allowFocused; } set { allowFocused = value; OnPropertiesChanged(); } }
		public ContextMenu ContextMenu { get { return contextMenu; } set { contextMenu = value; OnPropertiesChanged(); } }
		public string Name { get { return Site != null ? Site.Name : name; } set { name = value; } }
		string name;
		/// <summary>
		/// The text shown for an empty value.
		/// </summary>
		public string NullText { get { return nullText; } set { nullText = value ?? string.Empty; OnPropertiesChanged(); } }
		public bool IsLoading { get { return lockCount > 0; } }

		public virtual void BeginInit() { BeginUpdate(); }
		public virtual void EndInit() { EndUpdate(); }
		public void BeginUpdate() { lockCount++; }
		public void EndUpdate() {
			if(--lockCount == 0 && changedWhileLocked) {
				changedWhileLocked = false;
				OnPropertiesChanged();
			}
		}
		/// <summary>
		/// Ends an update without telling the editors of the changes made in it.
		/// </summary>
		public void CancelUpdate() {
			if(--lockCount == 0) changedWhileLocked = false;
		}
		protected virtual void OnPropertiesChanged() {
			if(lockCount > 0) {
				changedWhileLocked = true;
				return;
			}
			if(PropertiesChanged != null) PropertiesChanged(this, EventArgs.Empty);
		}
		public virtual void Assign(RepositoryItem item) {
			BeginUpdate();
			try {
				appearance.Assign(item.appearance);
				borderStyle = item.borderStyle; readOnly = item.readOnly; autoHeight = item.autoHeight;
				allowFocused = item.allowFocused; contextMenu = item.contextMenu; nullText = item.nullText;
			} finally { EndUpdate(); }
		}
		public virtual object Clone() {
			RepositoryItem item = (RepositoryItem)Activator.CreateInstance(GetType());
			item.Assign(this);
			return item;
		}
		/// <summary>
		/// A new editor of the kind registered under EditorTypeName, set up with these settings.
		/// </summary>
		public virtual BaseEdit CreateEditor() {
			EditorClassInfo info = EditorRegistrationInfo.Default.Editors[EditorTypeName];
			BaseEdit edit = (BaseEdit)Activator.CreateInstance(info.EditorType);
			edit.SetProperties(this);
			return edit;
		}
		/// <summary>
		/// The text a value shows in a cell painted with these settings.
		/// </summary>
		public virtual string GetDisplayText(object value) { return value == null || value is DBNull ? nullText : value.ToString(); }
	}

	public class RepositoryItemTextEdit : RepositoryItem {
		readonly MaskProperties mask = new MaskProperties();
		readonly FormatInfo displayFormat = new FormatInfo(), editFormat = new FormatInfo();
		int maxLength;
		public override string EditorTypeName { get { return "TextEdit"; } }
		public MaskProperties Mask { get { return mask; } }
		public FormatInfo DisplayFormat { get { return displayFormat; } }
		public FormatInfo EditFormat { get { return editFormat; } }
		public int MaxLength { get { return maxLength; } set { maxLength = value; OnPropertiesChanged(); } }
		public override string GetDisplayText(object value) {
			if(value == null || value is DBNull) return NullText;
			return displayFormat.GetDisplayText(value);
		}
		public override void Assign(RepositoryItem item) {
			base.Assign(item);
			RepositoryItemTextEdit source = item as RepositoryItemTextEdit;
			if(source == null) return;
			mask.EditMask = source.mask.EditMask;
			displayFormat.FormatType = source.displayFormat.FormatType; displayFormat.FormatString = source.displayFormat.FormatString;
			editFormat.FormatType = source.editFormat.FormatType; editFormat.FormatString = source.editFormat.FormatString;
			maxLength = source.maxLength;
		}
	}

	public class RepositoryItemMemoEdit : RepositoryItemTextEdit {
		bool wordWrap = true;
		ScrollBars scrollBars = ScrollBars.Vertical;
		public override string EditorTypeName { get { return "MemoEdit"; } }
		public bool WordWrap { get { return wordWrap; } set { wordWrap = value; OnPropertiesChanged(); } }
		public ScrollBars ScrollBars { get { return scrollBars; } set { scrollBars = value; OnPropertiesChanged(); } }
		public override void Assign(RepositoryItem item) {
			base.Assign(item);
			RepositoryItemMemoEdit source = item as RepositoryItemMemoEdit;
			if(source != null) { wordWrap = source.wordWrap; scrollBars = source.scrollBars; }
		}
	}

	public class RepositoryItemButtonEdit : RepositoryItemTextEdit {
		readonly EditorButtonCollection buttons = new EditorButtonCollection();
		TextEditStyles textEditStyle = TextEditStyles.Standard;
		bool hasDefaultButtons;
		public RepositoryItemButtonEdit() {
			AddDefaultButtons();
			hasDefaultButtons = buttons.Count > 0;
			buttons.Changed += delegate { hasDefaultButtons = false; OnPropertiesChanged(); };
		}
		protected virtual void AddDefaultButtons() { Buttons.Add(new EditorButton()); }
		/// <summary>
		/// A designer lists every button of the editor between BeginInit and EndInit, so the default ones go.
		/// </summary>
		public override void BeginInit() {
			base.BeginInit();
			if(hasDefaultButtons) buttons.Clear();
		}
		public override string EditorTypeName { get { return "ButtonEdit"; } }
		public EditorButtonCollection Buttons { get { return buttons; } }
		public TextEditStyles TextEditStyle { get { return textEditStyle; } set { textEditStyle = value; OnPropertiesChanged(); } }
		public override void Assign(RepositoryItem item) {
			base.Assign(item);
			RepositoryItemButtonEdit source = item as RepositoryItemButtonEdit;
			if(source == null) return;
			buttons.Assign(source.buttons);
			textEditStyle = source.textEditStyle;
		}
	}

	public class RepositoryItemPopupBase : RepositoryItemButtonEdit {
		bool popupSizeable = true, showPopupCloseButton = true, closeOnOuterMouseClick = true;
		Point popupOffset;
		/// <summary>
		/// How far the drop-down is moved from its place below the editor.
		/// </summary>
		public Point PopupOffset { get { return popupOffset; } set { popupOffset = value; OnPropertiesChanged(); } }
		protected override void AddDefaultButtons() { Buttons.Add(new EditorButton(ButtonPredefines.Combo)); }
		public override string EditorTypeName { get { return "PopupBaseEdit"; } }
		public bool PopupSizeable { get { return popupSizeable; } set { popupSizeable = value; OnPropertiesChanged(); } }
		public bool ShowPopupCloseButton { get { return showPopupCloseButton; } set { showPopupCloseButton = value; OnPropertiesChanged(); } }
		public bool CloseOnOuterMouseClick { get { return closeOnOuterMouseClick; } set { closeOnOuterMouseClick = value; OnPropertiesChanged(); } }
		public override void Assign(RepositoryItem item) {
			base.Assign(item);
			RepositoryItemPopupBase source = item as RepositoryItemPopupBase;
			if(source == null) return;
			popupSizeable = source.popupSizeable; showPopupCloseButton = source.showPopupCloseButton; closeOnOuterMouseClick = source.closeOnOuterMouseClick;
		}
	}

	public class RepositoryItemComboBox : RepositoryItemPopupBase {
		readonly ComboBoxItemCollection items = new ComboBoxItemCollection();
		int dropDownRows = 7;
		DefaultBoolean allowNullInput = DefaultBoolean.Default;
		public event EventHandler SelectedIndexChanged;
		public RepositoryItemComboBox() { items.Changed += delegate { OnPropertiesChanged(); }; }
		/// <summary>
		/// Whether Ctrl+Delete empties the value.
		/// </summary>
		public DefaultBoolean AllowNullInput { get { return allowNullInput; } set { allowNullInput = value; OnPropertiesChanged(); } }
		protected internal void RaiseSelectedIndexChanged(object sender) { if(SelectedIndexChanged != null) SelectedIndexChanged(sender, EventArgs.Empty); }
		public override string EditorTypeName { get { return "ComboBoxEdit"; } }
		public ComboBoxItemCollection Items { get { return items; } }
		public int DropDownRows { get { return dropDownRows; } set { dropDownRows = value; OnPropertiesChanged(); } }
		public override void Assign(RepositoryItem item) {
			base.Assign(item);
			RepositoryItemComboBox source = item as RepositoryItemComboBox;
			if(source == null) return;
			items.Clear();
			foreach(object entry in source.items) items.Add(entry);
			dropDownRows = source.dropDownRows;
		}
	}

	public class RepositoryItemImageComboBox : RepositoryItemComboBox {
		/// <summary>
		/// This stub adds nothing to the plain combo box settings: there is no image list and there
		/// are no value-and-description items, both of which the suite's image combo box has.
		/// </summary>
		public override string EditorTypeName { get { return "ImageComboBoxEdit"; } }
	}

	public class RepositoryItemPopupContainerEdit : RepositoryItemPopupBase {
		PopupContainerControl popupControl;
		public override string EditorTypeName { get { return "PopupContainerEdit"; } }
		public PopupContainerControl PopupControl { get { return popupControl; } set { popupControl = value; OnPropertiesChanged(); } }
		public override void Assign(RepositoryItem item) {
			base.Assign(item);
			RepositoryItemPopupContainerEdit source = item as RepositoryItemPopupContainerEdit;
			if(source != null) popupControl = source.popupControl;
		}
	}

	public class RepositoryItemDateEdit : RepositoryItemPopupBase {
		public override string EditorTypeName { get { return "DateEdit"; } }
		public override string GetDisplayText(object value) {
			if(value is DateTime && DisplayFormat.FormatType == FormatType.None) return ((DateTime)value).ToShortDateString();
			return base.GetDisplayText(value);
		}
	}

	public class RepositoryItemColorEdit : RepositoryItemPopupBase {
		public override string EditorTypeName { get { return "ColorEdit"; } }
		public override string GetDisplayText(object value) {
			if(value is Color) return ColorTranslator.ToHtml((Color)value);
			return base.GetDisplayText(value);
		}
	}

	public class RepositoryItemSpinEdit : RepositoryItemButtonEdit {
		decimal minValue, maxValue, increment = 1m;
		bool isFloatValue = true;
		public override string EditorTypeName { get { return "SpinEdit"; } }
		public decimal MinValue { get { return minValue; } set { minValue = value; OnPropertiesChanged(); } }
		public decimal MaxValue { get { return maxValue; } set { maxValue = value; OnPropertiesChanged(); } }
		public decimal Increment { get { return increment; } set { increment = value; OnPropertiesChanged(); } }
		public bool IsFloatValue { get { return isFloatValue; } set { isFloatValue = value; OnPropertiesChanged(); } }
		/// <summary>
		/// The value kept within MinValue and MaxValue (no limits while both are zero) and whole unless IsFloatValue.
		/// </summary>
		public decimal CheckValue(decimal value) {
			if(!isFloatValue) value = decimal.Round(value);
			if(minValue != 0m || maxValue != 0m) value = Math.Max(minValue, Math.Min(maxValue, value));
			return value;
		}
		public override void Assign(RepositoryItem item) {
			base.Assign(item);
			RepositoryItemSpinEdit source = item as RepositoryItemSpinEdit;
			if(source == null) return;
			minValue = source.minValue; maxValue = source.maxValue; increment = source.increment; isFloatValue = source.isFloatValue;
		}
	}

	public class RepositoryItemCheckEdit : RepositoryItem {
		string caption = string.Empty;
		CheckStyles checkStyle = CheckStyles.Standard;
		int radioGroupIndex = -1;
		bool allowGrayed;
		public event EventHandler CheckedChanged;
		public override string EditorTypeName { get { return "CheckEdit"; } }
		public string Caption { get { return caption; } set { caption = value ?? string.Empty; OnPropertiesChanged(); } }
		public CheckStyles CheckStyle { get { return checkStyle; } set { checkStyle = value; OnPropertiesChanged(); } }
		/// <summary>
		/// Check editors of one parent with the same index of zero or more act as radio buttons.
		/// </summary>
		public int RadioGroupIndex { get { return radioGroupIndex; } set { radioGroupIndex = value; OnPropertiesChanged(); } }
		public bool AllowGrayed { get { return allowGrayed; } set { allowGrayed = value; OnPropertiesChanged(); } }
		protected internal void RaiseCheckedChanged(object sender) { if(CheckedChanged != null) CheckedChanged(sender, EventArgs.Empty); }
		public override void Assign(RepositoryItem item) {
			base.Assign(item);
			RepositoryItemCheckEdit source = item as RepositoryItemCheckEdit;
			if(source == null) return;
			caption = source.caption; checkStyle = source.checkStyle; radioGroupIndex = source.radioGroupIndex; allowGrayed = source.allowGrayed;
		}
	}

	public class RepositoryItemRadioGroup : RepositoryItem {
		readonly RadioGroupItemCollection items = new RadioGroupItemCollection();
		public event EventHandler SelectedIndexChanged;
		public RepositoryItemRadioGroup() { items.Changed += delegate { OnPropertiesChanged(); }; }
		public override string EditorTypeName { get { return "RadioGroup"; } }
		public RadioGroupItemCollection Items { get { return items; } }
		protected internal void RaiseSelectedIndexChanged(object sender) { if(SelectedIndexChanged != null) SelectedIndexChanged(sender, EventArgs.Empty); }
	}

	/// <summary>
	/// Assign is not overridden here, so Clone and Assign carry only the base settings and leave
	/// Minimum, Maximum and the step sizes at their defaults (0, 10, 1, 1, 5). The suite's track
	/// bar settings copy them.
	/// </summary>
	public class RepositoryItemTrackBar : RepositoryItem {
		int minimum, maximum = 10, tickFrequency = 1, smallChange = 1, largeChange = 5;
		public override string EditorTypeName { get { return "TrackBarControl"; } }
		public int Minimum { get { return minimum; } set { minimum = value; OnPropertiesChanged(); } }
		public int Maximum { get { return maximum; } set { maximum = value; OnPropertiesChanged(); } }
		public int TickFrequency { get { return tickFrequency; } set { tickFrequency = value; OnPropertiesChanged(); } }
		public int SmallChange { get { return smallChange; } set { smallChange = value; OnPropertiesChanged(); } }
		public int LargeChange { get { return largeChange; } set { largeChange = value; OnPropertiesChanged(); } }
	}

	public class RepositoryItemCollection : CollectionBase {
		public RepositoryItem this[int index] { get { return (RepositoryItem)List[index]; } }
		public int Add(RepositoryItem item) { return List.Add(item); }
		public void AddRange(RepositoryItem[] items) { foreach(RepositoryItem item in items) Add(item); }
	}

	/// <summary>
	/// Only the mask string is kept. There is no mask type or option to say how EditMask is read,
	/// which the suite's mask settings also hold.
	/// </summary>
	public class MaskProperties {
		public string EditMask { get; set; }
	}
}
