// Stand-in for the control suite's appearance objects (DevExpress.ZenmeRix.Controls.Utils): the colours, font and
// text layout that a control or a painted cell uses, with the "Use..." flags that say which of them are set.
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.ZenmeRix.Controls.Utils.Drawing;

namespace DevExpress.ZenmeRix.Controls.Utils {
	public enum HorzAlignment { Default, Near, Center, Far }
	public enum VertAlignment { Default, Top, Center, Bottom }
	public enum WordWrap { Default, NoWrap, Wrap }
	public enum Trimming { Default, None, Character, Word, EllipsisCharacter, EllipsisWord, EllipsisPath }
	public enum DefaultBoolean { True, False, Default }
	public enum FormatType { None, Numeric, DateTime, Custom }

	/// <summary>
	/// How a value is shown as text: a format string for numbers or dates, or none.
	/// </summary>
	public class FormatInfo {
		FormatType formatType;
		string formatString = string.Empty;
		public FormatType FormatType { get { return formatType; } set { formatType = value; } }
		public string FormatString { get { return formatString; } set { formatString = value ?? string.Empty; } }
		public virtual string GetDisplayText(object value) {
			if(value == null) return string.Empty;
			if(formatType == FormatType.None || formatString.Length == 0) return value.ToString();
			IFormattable formattable = value as IFormattable;
			if(formattable == null) return value.ToString();
			return formatString.IndexOf('{') >= 0 ? string.Format(formatString, value) : formattable.ToString(formatString, null);
		}
	}

	public class AppearanceOptions {
		public bool UseFont { get; set; }
		public bool UseForeColor { get; set; }
		public bool UseBackColor { get; set; }
		public bool UseBorderColor { get; set; }
		public bool UseTextOptions { get; set; }
		public bool UseImage { get; set; }
		public void Assign(AppearanceOptions options) {
			UseFont = options.UseFont; UseForeColor = options.UseForeColor; UseBackColor = options.UseBackColor;
			UseBorderColor = options.UseBorderColor; UseTextOptions = options.UseTextOptions; UseImage = options.UseImage;
		}
	}

	public class TextOptions {
		public HorzAlignment HAlignment { get; set; }
		public VertAlignment VAlignment { get; set; }
		public WordWrap WordWrap { get; set; }
		public Trimming Trimming { get; set; }
		public void Assign(TextOptions options) {
			HAlignment = options.HAlignment; VAlignment = options.VAlignment; WordWrap = options.WordWrap; Trimming = options.Trimming;
		}
		public StringFormat GetStringFormat() {
			StringFormat format = new StringFormat();
			format.Alignment = HAlignment == HorzAlignment.Center ? StringAlignment.Center : HAlignment == HorzAlignment.Far ? StringAlignment.Far : StringAlignment.Near;
			format.LineAlignment = VAlignment == VertAlignment.Top ? StringAlignment.Near : VAlignment == VertAlignment.Bottom ? StringAlignment.Far : StringAlignment.Center;
			if(WordWrap != WordWrap.Wrap) format.FormatFlags |= StringFormatFlags.NoWrap;
			switch(Trimming) {
				case Trimming.None: format.Trimming = StringTrimming.None; break;
				case Trimming.Character: format.Trimming = StringTrimming.Character; break;
				case Trimming.Word: format.Trimming = StringTrimming.Word; break;
				case Trimming.EllipsisWord: format.Trimming = StringTrimming.EllipsisWord; break;
				case Trimming.EllipsisPath: format.Trimming = StringTrimming.EllipsisPath; break;
				default: format.Trimming = StringTrimming.EllipsisCharacter; break;
			}
			return format;
		}
	}

	/// <summary>
	/// Colours, font, image and text layout of one painted element. A value not marked as used falls back to
	/// the parent appearance, then to the system defaults.
	/// </summary>
	public class AppearanceObject : IDisposable {
		readonly AppearanceObject parent;
		readonly string name;
		readonly AppearanceOptions options = new AppearanceOptions();
		readonly TextOptions textOptions = new TextOptions();
		Font font;
		Color foreColor = Color.Empty, backColor = Color.Empty, borderColor = Color.Empty;
		Image image;
		ImageList imageList;
		int imageIndex = -1;
		ContentAlignment imageAlign = ContentAlignment.MiddleLeft;
		public event EventHandler Changed;

		public AppearanceObject() : this(null, string.Empty) { }
		public AppearanceObject(string name) : this(null, name) { }
		public AppearanceObject(AppearanceObject parent) : this(parent, string.Empty) { }
		public AppearanceObject(AppearanceObject parent, string name) {
			this.parent = parent;
			this.name = name ?? string.Empty;
		}
		public string Name { get { return name; } }
		public AppearanceOptions Options { get { return options; } }
		public TextOptions TextOptions { get { return textOptions; } }
		public Font Font { get { return font ?? GetFont(); } set { font = value; options.UseFont = value != null; OnChanged(); } }
		public Color ForeColor { get { return foreColor; } set { foreColor = value; options.UseForeColor = !value.IsEmpty; OnChanged(); } }
		public Color BackColor { get { return backColor; } set { backColor = value; options.UseBackColor = !value.IsEmpty; OnChanged(); } }
		public Color BorderColor { get { return borderColor; } set { borderColor = value; options.UseBorderColor = !value.IsEmpty; OnChanged(); } }
		public Image Image { get { return image; } set { image = value; options.UseImage = value != null; OnChanged(); } }
		public ImageList ImageList { get { return imageList; } set { imageList = value; OnChanged(); } }
		public int ImageIndex { get { return imageIndex; } set { imageIndex = value; OnChanged(); } }
		public ContentAlignment ImageAlign { get { return imageAlign; } set { imageAlign = value; OnChanged(); } }

		protected virtual void OnChanged() {
			if(Changed != null) Changed(this, EventArgs.Empty);
		}
		public virtual void Assign(AppearanceObject source) {
			if(source == null) return;
			font = source.font; foreColor = source.foreColor; backColor = source.backColor;
			borderColor = source.borderColor; image = source.image; imageList = source.imageList; imageIndex = source.imageIndex;
			imageAlign = source.imageAlign;
			options.Assign(source.options);
			textOptions.Assign(source.textOptions);
			OnChanged();
		}
		public virtual Font GetFont() {
			if(options.UseFont && font != null) return font;
			return parent != null ? parent.GetFont() : Control.DefaultFont;
		}
		public virtual Color GetForeColor() {
			if(options.UseForeColor && !foreColor.IsEmpty) return foreColor;
			return parent != null ? parent.GetForeColor() : SystemColors.WindowText;
		}
		public virtual Color GetBackColor() {
			if(options.UseBackColor && !backColor.IsEmpty) return backColor;
			return parent != null ? parent.GetBackColor() : SystemColors.Window;
		}
		public virtual Color GetBorderColor() {
			if(options.UseBorderColor && !borderColor.IsEmpty) return borderColor;
			return parent != null ? parent.GetBorderColor() : SystemColors.ControlDark;
		}
		public virtual Image GetImage() {
			if(image != null) return image;
			if(imageList != null && imageIndex >= 0 && imageIndex < imageList.Images.Count) return imageList.Images[imageIndex];
			return null;
		}
		public virtual StringFormat GetStringFormat() {
			if(options.UseTextOptions || parent == null) return textOptions.GetStringFormat();
			return parent.GetStringFormat();
		}
		public Brush GetForeBrush(GraphicsCache cache) { return cache.GetSolidBrush(GetForeColor()); }
		public Brush GetBackBrush(GraphicsCache cache) { return cache.GetSolidBrush(GetBackColor()); }
		public Pen GetBorderPen(GraphicsCache cache) { return cache.GetPen(GetBorderColor()); }
		public void FillRectangle(GraphicsCache cache, Rectangle bounds) {
			cache.Graphics.FillRectangle(GetBackBrush(cache), bounds);
		}
		public void DrawString(GraphicsCache cache, string text, Rectangle bounds) {
			using(StringFormat format = GetStringFormat())
				cache.Graphics.DrawString(text, GetFont(), GetForeBrush(cache), bounds, format);
		}
		public void Dispose() { }
		public override string ToString() { return name; }
	}
}
