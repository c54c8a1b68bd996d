/*
 * Draws one legend row: a label with a colored underline, an arrow from the label to the end of
 * the name column, and a count in a second column. A row counts as shown only while its Count is
 * positive; with a zero count it measures as empty and Render draws nothing. Column widths can be
 * set from outside before Layout; otherwise Layout fills them from the row's own measurements.
 */
namespace Refactor_Extractions {
	using System;
	using System.Drawing;
	
	using DevExpress.SolriNex.Core;
	
	public class ExtractMethodHintRow : HintObject {
		/// <summary>
		/// Fixed arrow area used only when measuring; the drawn arrow instead spans whatever width
		/// the name column leaves after the label.
		/// </summary>
		const int INT_DefaultArrowWidth	= 80;
		const int INT_DefaultArrowHeight	= 20;
		const int INT_ArrowOpacity		= 50;
		const int INT_MaxUnderlineMargin	= 2;
		string _Name;
		bool _Enabled;
		Font _Font;
		int _FontSize;
		Color _ArrowColor;
		Color _UnderlineColor;
		int _Count;
		RangeArrow _Arrow;
		Underline _Underline;
		int _NameWidth;
		int _CountWidth;
		int _RowMargin;
		/// <summary>
		/// The default row has an empty name and a zero count, so it stays hidden until Count is
		/// set.
		/// </summary>
		public ExtractMethodHintRow() : this(string.Empty, Color.Black, 0, true){ }
		public ExtractMethodHintRow(string name, Color color, int count, bool enabled) {
			_Name				= name;
			_ArrowColor			= color;
			_Count				= count;
			_Enabled			= enabled;
			_NameWidth			= 0;
			_CountWidth			= 0;
			_RowMargin			= 4;
			_FontSize			= 9;
			_Font				= new Font("Tahoma", _FontSize);
			_Arrow				= new RangeArrow();
			_Underline			= new Underline();
		}
		#region Size Calculation
		Size GetNameSize(Graphics g) {
			return g.MeasureString(_Name, _Font).ToSize();
		}
		/// <summary>
		/// Width is the label plus the arrow area plus a margin on each side, so a 60-pixel label
		/// gives 60 + 80 + 8 = 148; height is the taller of the label and the 20-pixel arrow.
		/// </summary>
		public Size GetDefaultNameColSize(Graphics g) {
			if(!Enabled)
				return Size.Empty;
			Size nameSize = GetNameSize(g);
			Size arrowSize = new SizeF(INT_DefaultArrowWidth, INT_DefaultArrowHeight).ToSize();
			return new Size(nameSize.Width + arrowSize.Width + 2 * _RowMargin, Math.Max(nameSize.Height, arrowSize.Height));
		}
		public Size GetDefaultCountColSize(Graphics g) {
			if(!Enabled)
				return Size.Empty;
			Size stringSize = g.MeasureString(_Count.ToString(), _Font).ToSize();
			stringSize.Width += _RowMargin;
			return stringSize;
		}
		#endregion
		#region HintRow Overrides
		/// <summary>
		/// A width already set above zero, as the legend sets it, is kept; only zero or negative
		/// widths fall back to the measured ones.
		/// </summary>
		public override void Layout(Graphics g) {
			Size nameColSize	= GetDefaultNameColSize(g);
			Size countColSize	= GetDefaultCountColSize(g);
			if(_NameWidth <= 0)
				_NameWidth	= nameColSize.Width;
			if(_CountWidth <= 0)
				_CountWidth	= countColSize.Width;
			Width	= _NameWidth + _CountWidth;
			Height	= Math.Max(nameColSize.Height, countColSize.Height);
		}
		/// <summary>
		/// The arrow starts just right of the label and ends at a text-high square flush with the
		/// name column's right edge, so a wider shared column gives a longer arrow. The underline
		/// is two pixels taller than the text and drawn with the shared underline alpha over the
		/// row's underline color.
		/// </summary>
		public override void Render(Graphics g) {
			if(_Count <= 0)
				return;
			Size nameSize		= GetNameSize(g);
			Size countColSize	= GetDefaultCountColSize(g);
			using(Brush b = new SolidBrush(Color.Black)) {
				Point namePoint	= new Point(Location.X + _RowMargin, Location.Y);
				g.DrawString(_Name, _Font, b, namePoint);
				Color underlineColor = Color.FromArgb(ExtractMethodPreviewColor.UnderlineOpacity, _UnderlineColor);
				Size underlineSize = new Size(nameSize.Width, nameSize.Height + 2);
				_Underline.Paint(g, new Rectangle(namePoint, underlineSize), underlineSize.Height, underlineColor);
				_Arrow.Color	= _ArrowColor;
				_Arrow.StartRect = new Rectangle(Location.X + nameSize.Width + 2 * _RowMargin, Location.Y, nameSize.Height, nameSize.Height);
				_Arrow.EndRect = new Rectangle(Location.X + NameWidth - nameSize.Height, Location.Y, nameSize.Height, nameSize.Height);
				_Arrow.PaintShadow(g);
				_Arrow.Paint(g);
				g.DrawString(Count.ToString(), _Font, b, Width - countColSize.Width, Location.Y);
			}
		}
		#endregion
		#region Properties
		public string Name {
			set {
				_Name = value;
			}
			get {
				return _Name;
			}
		}
		public Color ArrowColor {
			get {
				return _ArrowColor;
			}
			set {
				_ArrowColor = value;
			}
		}
		public Color UnderlineColor {
			get {
				return _UnderlineColor;
			}
			set {
				if(_UnderlineColor == value)
					return;
				_UnderlineColor = value;
			}
		}
		public int Count {
			set {
				_Count = value;
			}
			get {
				return _Count;
			}
		}
		/// <summary>
		/// Derived from Count alone, so setting Count to 0 hides the row from measuring and from
		/// the legend's layout.
		/// </summary>
		public bool Enabled {
			get {
				return Count > 0;
			}
		}
		public int NameWidth {
			get {
				return _NameWidth;
			}
			set {
				if(_NameWidth == value)
					return;
				_NameWidth = value;
			}
		}
		public int CountWidth {
			get {
				return _CountWidth;
			}
			set {
				if(_CountWidth == value)
					return;
				_CountWidth = value;
			}
		}
		public int RowMargin{
			get {
				return _RowMargin;
			}
			set {
				if(_RowMargin == value)
					return;
				_RowMargin = value;
			}
		}
		public Font Font {
			set {
				if(_Font == value)
					return;
				_Font = value;
			}
			get {
				return _Font;
			}
		}
		public int FontSize {
			set {
				if(_FontSize == value)
					return;
				_FontSize = value;
			}
			get {
				return _FontSize;
			}
		}
		#endregion
	}
}
