// Stand-in for the control suite's plain controls (DevExpress.ZenmeRix.Controls.XtraEditors): label, button, panel,
// group box and list boxes, on the Windows Forms controls of the same kind, with the suite's appearance settings.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.ZenmeRix.Controls.LookAndFeel;
using DevExpress.ZenmeRix.Controls.Utils;
using DevExpress.ZenmeRix.Controls.XtraEditors.Controls;

namespace DevExpress.ZenmeRix.Controls.XtraEditors {
	public enum LabelAutoSizeMode { Default, None, Horizontal, Vertical }
	public enum LineLocation { Default, Top, Bottom, Left, Right, Center }
	public enum ImageAlignToText { None, LeftTop, LeftCenter, LeftBottom, RightTop, RightCenter, RightBottom, TopLeft, TopCenter, TopRight, BottomLeft, BottomCenter, BottomRight }
	public enum ImageLocation { Default, TopCenter, TopLeft, TopRight, MiddleCenter, MiddleLeft, MiddleRight, BottomCenter, BottomLeft, BottomRight }

	/// <summary>
	/// A label painted with its appearance: text, an image beside it, and a line under or beside it.
	/// </summary>
	public class LabelControl : BaseControl {
		readonly AppearanceObject appearance = new AppearanceObject();
		LabelAutoSizeMode autoSizeMode = LabelAutoSizeMode.Default;
		BorderStyles borderStyle = BorderStyles.Default;
		public LabelControl() {
			SetStyle(ControlStyles.SupportsTransparentBackColor, true);
			SetStyle(ControlStyles.Selectable, false);
			TabStop = false;
			appearance.Changed += delegate { AdjustSize(); Invalidate(); };
		}
		public AppearanceObject Appearance { get { return appearance; } }
		/// <summary>
		/// AllowHtmlString is only stored here: OnPaint draws Text with DrawString, so any tags
		/// show as plain characters, whereas the suite's label renders its formatting tags when
		/// this is true.
		/// </summary>
		public bool AllowHtmlString { get; set; }
		public bool LineVisible { get; set; }
		public LineLocation LineLocation { get; set; }
		/// <summary>
		/// ImageAlignToText is stored but never read: OnPaint always puts the image left of the
		/// text, centred vertically and 3 pixels from it. The suite's label places the image where
		/// this property says.
		/// </summary>
		public ImageAlignToText ImageAlignToText { get; set; }
		public BorderStyles BorderStyle { get { return borderStyle; } set { borderStyle = value; Invalidate(); } }
		public LabelAutoSizeMode AutoSizeMode { get { return autoSizeMode; } set { autoSizeMode = value; AdjustSize(); } }
		public override bool AutoSize { get { return base.AutoSize; } set { base.AutoSize = value; AdjustSize(); } }
		Font TextFont { get { return appearance.Options.UseFont ? appearance.GetFont() : Font; } }
		Image TextImage { get { return appearance.GetImage(); } }
		public override Size GetPreferredSize(Size proposedSize) {
			Size size = TextRenderer.MeasureText(Text, TextFont, new Size(autoSizeMode == LabelAutoSizeMode.Vertical ? Width : int.MaxValue, int.MaxValue),
				autoSizeMode == LabelAutoSizeMode.Vertical ? TextFormatFlags.WordBreak : TextFormatFlags.SingleLine);
			Image image = TextImage;
			if(image != null) size = new Size(size.Width + image.Width + 3, Math.Max(size.Height, image.Height));
			return size + Padding.Size;
		}
		void AdjustSize() {
			if(autoSizeMode == LabelAutoSizeMode.None || !AutoSize && autoSizeMode == LabelAutoSizeMode.Default) return;
			Size size = GetPreferredSize(Size.Empty);
			if(autoSizeMode == LabelAutoSizeMode.Vertical) Height = size.Height;
			else Size = size;
		}
		protected override void OnTextChanged(EventArgs e) { base.OnTextChanged(e); AdjustSize(); Invalidate(); }
		protected override void OnFontChanged(EventArgs e) { base.OnFontChanged(e); AdjustSize(); }
		protected override void OnPaint(PaintEventArgs e) {
			base.OnPaint(e);
			if(appearance.Options.UseBackColor) using(Brush back = new SolidBrush(appearance.BackColor)) e.Graphics.FillRectangle(back, ClientRectangle);
			Rectangle bounds = new Rectangle(Padding.Left, Padding.Top, ClientSize.Width - Padding.Horizontal, ClientSize.Height - Padding.Vertical);
			Image image = TextImage;
			if(image != null) {
				e.Graphics.DrawImage(image, bounds.Left, bounds.Top + (bounds.Height - image.Height) / 2, image.Width, image.Height);
				bounds = Rectangle.FromLTRB(bounds.Left + image.Width + 3, bounds.Top, bounds.Right, bounds.Bottom);
			}
			Color color = !Enabled ? SystemColors.GrayText : appearance.Options.UseForeColor ? appearance.ForeColor : ForeColor;
			using(StringFormat format = appearance.TextOptions.GetStringFormat())
			using(Brush brush = new SolidBrush(color))
				e.Graphics.DrawString(Text, TextFont, brush, bounds, format);
			if(LineVisible) {
				int y = LineLocation == LineLocation.Top ? 0 : LineLocation == LineLocation.Center ? Height / 2 : Height - 1;
				e.Graphics.DrawLine(SystemPens.ControlDark, 0, y, Width, y);
			}
			if(borderStyle != BorderStyles.Default && borderStyle != BorderStyles.NoBorder)
				ControlPaint.DrawBorder(e.Graphics, ClientRectangle, SystemColors.ControlDark, ButtonBorderStyle.Solid);
		}
	}

	public class SimpleButton : Button, IToolTipControlClient {
		readonly AppearanceObject appearance = new AppearanceObject();
		/// <summary>
		/// The look-and-feel object is only created and handed out; nothing applies it, so the
		/// button keeps the plain Windows Forms look where the suite's button paints with the
		/// chosen skin. The same holds for PanelControl.
		/// </summary>
		readonly UserLookAndFeel lookAndFeel = UserLookAndFeel.CreateForControl();
		BorderStyles buttonStyle = BorderStyles.Default;
		ToolTipController toolTipController;
		public SimpleButton() {
			appearance.Changed += delegate { ApplyAppearance(); };
			ToolTipController.DefaultController.AddClientControl(this);
		}
		public AppearanceObject Appearance { get { return appearance; } }
		public UserLookAndFeel LookAndFeel { get { return lookAndFeel; } }
		public string ToolTip { get; set; }
		string IToolTipControlClient.ToolTipText { get { return ToolTip; } }
		public ToolTipController ToolTipController {
			get { return toolTipController; }
			set {
				(toolTipController ?? ToolTipController.DefaultController).RemoveClientControl(this);
				toolTipController = value;
				(toolTipController ?? ToolTipController.DefaultController).AddClientControl(this);
			}
		}
		public BorderStyles ButtonStyle {
			get { return buttonStyle; }
			set {
				buttonStyle = value;
				FlatStyle = value == BorderStyles.UltraFlat || value == BorderStyles.Flat || value == BorderStyles.HotFlat || value == BorderStyles.NoBorder ? FlatStyle.Flat : FlatStyle.Standard;
				if(value == BorderStyles.NoBorder) FlatAppearance.BorderSize = 0;
			}
		}
		/// <summary>
		/// Reading this back gives only MiddleCenter or MiddleLeft. Setting TopRight, for example,
		/// makes ImageAlign TopRight, yet the getter then returns MiddleLeft. The suite's button
		/// returns the location that was set.
		/// </summary>
		public ImageLocation ImageLocation {
			get { return ImageAlign == ContentAlignment.MiddleCenter ? ImageLocation.MiddleCenter : ImageLocation.MiddleLeft; }
			set { ImageAlign = ToContentAlignment(value); }
		}
		public HorzAlignment ImageAlignment {
			get { return ImageAlign == ContentAlignment.MiddleCenter ? HorzAlignment.Center : ImageAlign == ContentAlignment.MiddleRight ? HorzAlignment.Far : HorzAlignment.Near; }
			set { ImageAlign = value == HorzAlignment.Center ? ContentAlignment.MiddleCenter : value == HorzAlignment.Far ? ContentAlignment.MiddleRight : ContentAlignment.MiddleLeft; }
		}
		static ContentAlignment ToContentAlignment(ImageLocation location) {
			switch(location) {
				case ImageLocation.TopLeft: return ContentAlignment.TopLeft;
				case ImageLocation.TopCenter: return ContentAlignment.TopCenter;
				case ImageLocation.TopRight: return ContentAlignment.TopRight;
				case ImageLocation.MiddleCenter: return ContentAlignment.MiddleCenter;
				case ImageLocation.MiddleRight: return ContentAlignment.MiddleRight;
				case ImageLocation.BottomLeft: return ContentAlignment.BottomLeft;
				case ImageLocation.BottomCenter: return ContentAlignment.BottomCenter;
				case ImageLocation.BottomRight: return ContentAlignment.BottomRight;
				default: return ContentAlignment.MiddleLeft;
			}
		}
		void ApplyAppearance() {
			if(appearance.Options.UseBackColor) BackColor = appearance.BackColor;
			if(appearance.Options.UseForeColor) ForeColor = appearance.ForeColor;
			if(appearance.Options.UseFont) Font = appearance.GetFont();
		}
	}

	public class PanelControl : Panel, ISupportInitialize {
		readonly AppearanceObject appearance = new AppearanceObject();
		readonly UserLookAndFeel lookAndFeel = UserLookAndFeel.CreateForControl();
		BorderStyles borderStyle = BorderStyles.Default;
		public PanelControl() {
			SetStyle(ControlStyles.ResizeRedraw, true);
			appearance.Changed += delegate { if(appearance.Options.UseBackColor) BackColor = appearance.BackColor; Invalidate(); };
		}
		public AppearanceObject Appearance { get { return appearance; } }
		public UserLookAndFeel LookAndFeel { get { return lookAndFeel; } }
		public new BorderStyles BorderStyle { get { return borderStyle; } set { borderStyle = value; Invalidate(); } }
		public void BeginInit() { SuspendLayout(); }
		public void EndInit() { ResumeLayout(); }
		protected override void OnPaint(PaintEventArgs e) {
			base.OnPaint(e);
			if(borderStyle != BorderStyles.NoBorder)
				ControlPaint.DrawBorder(e.Graphics, ClientRectangle, SystemColors.ControlDark, ButtonBorderStyle.Solid);
		}
	}

	/// <summary>
	/// A panel with its Text as a caption bar; the controls sit below the caption.
	/// </summary>
	public class GroupControl : PanelControl {
		const int CaptionHeight = 20;
		public GroupControl() { Padding = new Padding(2, CaptionHeight + 2, 2, 2); }
		protected override void OnTextChanged(EventArgs e) { base.OnTextChanged(e); Invalidate(); }
		protected override void OnPaint(PaintEventArgs e) {
			base.OnPaint(e);
			Rectangle caption = new Rectangle(1, 1, Width - 2, CaptionHeight);
			e.Graphics.FillRectangle(SystemBrushes.ControlLight, caption);
			TextRenderer.DrawText(e.Graphics, Text, Font, Rectangle.Inflate(caption, -4, 0), Enabled ? ForeColor : SystemColors.GrayText,
				TextFormatFlags.VerticalCenter | TextFormatFlags.Left | TextFormatFlags.EndEllipsis);
		}
	}

	public class ListBoxDrawItemEventArgs : EventArgs {
		public ListBoxDrawItemEventArgs(Graphics graphics, AppearanceObject appearance, Rectangle bounds, object item, int index, DrawItemState state) {
			Graphics = graphics; Appearance = appearance; Bounds = bounds; Item = item; Index = index; State = state;
		}
		public Graphics Graphics { get; private set; }
		public AppearanceObject Appearance { get; private set; }
		public Rectangle Bounds { get; private set; }
		public object Item { get; private set; }
		public int Index { get; private set; }
		public DrawItemState State { get; private set; }
		public bool Handled { get; set; }
	}
	public delegate void ListBoxDrawItemEventHandler(object sender, ListBoxDrawItemEventArgs e);

	/// <summary>
	/// A list box whose items a DrawItem handler may paint; items it leaves are painted with the appearance.
	/// </summary>
	public class ListBoxControl : ListBox, ISupportInitialize {
		readonly AppearanceObject appearance = new AppearanceObject();
		ListBoxDrawItemEventHandler drawItem;
		BorderStyles borderStyle = BorderStyles.Default;
		public ListBoxControl() {
			DrawMode = DrawMode.OwnerDrawFixed;
			IntegralHeight = false;
			appearance.Changed += delegate { Invalidate(); };
		}
		public AppearanceObject Appearance { get { return appearance; } }
		public new BorderStyles BorderStyle {
			get { return borderStyle; }
			set { borderStyle = value; base.BorderStyle = value == BorderStyles.NoBorder ? System.Windows.Forms.BorderStyle.None : System.Windows.Forms.BorderStyle.FixedSingle; }
		}
		protected override ObjectCollection CreateItemCollection() { return new ListBoxItemCollection(this); }
		public new ListBoxItemCollection Items { get { return (ListBoxItemCollection)base.Items; } }
		public void BeginInit() { SuspendLayout(); }
		public void EndInit() { ResumeLayout(); }
		public int ItemCount { get { return Items.Count; } }
		/// <summary>
		/// An index past the items selects none, as the callers set a stored index on a list that may be empty.
		/// </summary>
		public new int SelectedIndex {
			get { return base.SelectedIndex; }
			set { base.SelectedIndex = value < Items.Count ? value : -1; }
		}
		/// <summary>
		/// The selected item itself, or its ValueMember when the list is bound to data.
		/// </summary>
		public new object SelectedValue {
			get { return DataSource == null ? SelectedItem : base.SelectedValue; }
			set { if(DataSource == null) SelectedItem = value; else base.SelectedValue = value; }
		}
		/// <summary>
		/// A MeasureItem handler gives each item its own height.
		/// </summary>
		public new event MeasureItemEventHandler MeasureItem {
			add { DrawMode = DrawMode.OwnerDrawVariable; base.MeasureItem += value; }
			remove { base.MeasureItem -= value; }
		}
		public new event ListBoxDrawItemEventHandler DrawItem { add { drawItem += value; } remove { drawItem -= value; } }
		/// <summary>
		/// Scrolls the list so that the item shows.
		/// </summary>
		public void MakeItemVisible(int index) {
			if(index < 0 || index >= Items.Count) return;
			int visible = Math.Max(1, ClientSize.Height / Math.Max(1, ItemHeight));
			if(index < TopIndex) TopIndex = index;
			else if(index >= TopIndex + visible) TopIndex = index - visible + 1;
		}
		protected override void OnDrawItem(DrawItemEventArgs e) {
			if(e.Index < 0 || e.Index >= Items.Count) return;
			AppearanceObject itemAppearance = new AppearanceObject(appearance);
			bool selected = (e.State & DrawItemState.Selected) != 0;
			itemAppearance.ForeColor = selected ? SystemColors.HighlightText : appearance.Options.UseForeColor ? appearance.ForeColor : ForeColor;
			itemAppearance.BackColor = selected ? SystemColors.Highlight : appearance.Options.UseBackColor ? appearance.BackColor : BackColor;
			itemAppearance.Font = appearance.Options.UseFont ? appearance.GetFont() : Font;
			ListBoxDrawItemEventArgs args = new ListBoxDrawItemEventArgs(e.Graphics, itemAppearance, e.Bounds, Items[e.Index], e.Index, e.State);
			if(drawItem != null) drawItem(this, args);
			if(args.Handled) return;
			using(Brush back = new SolidBrush(itemAppearance.BackColor)) e.Graphics.FillRectangle(back, e.Bounds);
			using(StringFormat format = appearance.TextOptions.GetStringFormat())
			using(Brush fore = new SolidBrush(itemAppearance.ForeColor))
				e.Graphics.DrawString(GetItemText(Items[e.Index]), itemAppearance.Font, fore, e.Bounds, format);
			if((e.State & DrawItemState.Focus) != 0) e.DrawFocusRectangle();
		}
	}

	/// <summary>
	/// This stub has only the Windows Forms CheckedListBox members. It has none of the suite's
	/// settings, such as Appearance.
	/// </summary>
	public class CheckedListBoxControl : CheckedListBox {
	}
}
