using System;
using System.Drawing;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The target picker's marker: an arrow left of the target column, pointing at a line drawn
	/// under the text where the code will go. ArrowFillOpacity is in percent, LineOpacity an alpha.
	/// </summary>
	public class InsertionPoint
	{
		Color _LineColor = Color.Red;
		Color _ArrowLineColor = Color.Red;
		Color _ArrowFillColor = Color.Red;
		int _ArrowFillOpacity = 50;
		int _LineOpacity = 255;
		Rectangle _Bounds;

		/// <summary>
		/// The marker's rectangle in the view: the arrow, a line high and as wide, left of the
		/// column, then length columns.
		/// </summary>
		public Rectangle CalculateBounds(TextView view, int line, int offset, int length)
		{
			Point start = view.GetPoint(line, offset);
			int height = view.LineHeight;
			int arrowWidth = height / 2 + 1;
			return new Rectangle(start.X - arrowWidth, start.Y, arrowWidth + length * view.SpaceWidth + 1, height + 1);
		}

		public void Paint(EditorPaintEventArgs ea, int line, int offset, int length)
		{
			if (!ea.LineInView(line))
				return;
			_Bounds = CalculateBounds(ea.TextView, line, offset, length);
			Paint(ea.Graphics, _Bounds);
		}

		public void Paint(Graphics g, Rectangle rectangle)
		{
			if (rectangle.Width <= 0 || rectangle.Height <= 0)
				return;
			int arrowWidth = Math.Min(rectangle.Height / 2 + 1, rectangle.Width);
			int middle = rectangle.Top + rectangle.Height / 2;
			Point[] arrow = new Point[] {
				new Point(rectangle.Left, rectangle.Top),
				new Point(rectangle.Left + arrowWidth, middle),
				new Point(rectangle.Left, rectangle.Bottom - 1)
			};
			int alpha = Math.Max(0, Math.Min(255, _ArrowFillOpacity * 255 / 100));
			using (Brush fill = new SolidBrush(Color.FromArgb(alpha, _ArrowFillColor)))
				g.FillPolygon(fill, arrow);
			using (Pen arrowPen = new Pen(_ArrowLineColor))
				g.DrawPolygon(arrowPen, arrow);
			using (Pen linePen = new Pen(Color.FromArgb(Math.Max(0, Math.Min(255, _LineOpacity)), _LineColor)))
				g.DrawLine(linePen, rectangle.Left + arrowWidth, middle, rectangle.Right - 1, middle);
		}

		/// <summary>
		/// Where the marker was last painted in its view.
		/// </summary>
		public Rectangle Bounds
		{
			get { return _Bounds; }
		}
		public Color LineColor
		{
			get { return _LineColor; }
			set { _LineColor = value; }
		}
		public Color ArrowLineColor
		{
			get { return _ArrowLineColor; }
			set { _ArrowLineColor = value; }
		}
		public Color ArrowFillColor
		{
			get { return _ArrowFillColor; }
			set { _ArrowFillColor = value; }
		}
		public int ArrowFillOpacity
		{
			get { return _ArrowFillOpacity; }
			set { _ArrowFillOpacity = value; }
		}
		/// <summary>
		/// The alpha (0 to 255) of the line under the text.
		/// </summary>
		public int LineOpacity
		{
			get { return _LineOpacity; }
			set { _LineOpacity = value; }
		}
	}
}
