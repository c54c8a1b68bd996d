using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// A curved arrow from one rectangle to another: from the code of StartRange to the code of
	/// EndRange in a text view, or between StartRect and EndRect where no view or range gives them.
	/// It leaves the start sideways when both stand on one line, else from its bottom (or top)
	/// edge, and points at the end. Highlighted, it is drawn thicker and lighter and Paint frames
	/// both ends; its shadow lies below it.
	/// </summary>
	public class RangeArrow
	{
		const int ShadowOffset = 2;
		static readonly Color ShadowColor = Color.FromArgb(64, Color.Black);

		TextView _TextView;
		Color _Color = Color.Blue;
		SourceRange _StartRange = SourceRange.Empty;
		SourceRange _EndRange = SourceRange.Empty;
		Rectangle _StartRect = Rectangle.Empty;
		Rectangle _EndRect = Rectangle.Empty;
		bool _Highlight;

		Rectangle GetRect(SourceRange range, Rectangle rect)
		{
			if (_TextView == null || range.IsEmpty)
				return rect;
			return _TextView.GetRectangleFromRange(range);
		}

		float PenWidth
		{
			get
			{
				float width = Math.Max(2, Math.Min(StartRect.Height, EndRect.Height) / 6f);
				return _Highlight ? width + 1 : width;
			}
		}

		/// <summary>
		/// The arrow's curve; null while either end has no rectangle.
		/// </summary>
		GraphicsPath GetPath()
		{
			Rectangle start = StartRect;
			Rectangle end = EndRect;
			if (start.IsEmpty || end.IsEmpty)
				return null;
			PointF from, to, fromControl, toControl;
			if (start.Bottom > end.Top && end.Bottom > start.Top)
			{
				bool right = end.Left >= start.Right;
				float y = start.Top + start.Height / 2f;
				from = new PointF(right ? start.Right : start.Left, y);
				to = new PointF(right ? end.Left : end.Right, end.Top + end.Height / 2f);
				float bow = Math.Max(start.Height, end.Height) / 2f;
				fromControl = new PointF(from.X + (to.X - from.X) / 3, y - bow);
				toControl = new PointF(to.X - (to.X - from.X) / 3, to.Y - bow);
			}
			else
			{
				bool down = end.Top >= start.Bottom;
				from = new PointF(start.Left + Math.Min(start.Width, start.Height) / 2f, down ? start.Bottom : start.Top);
				to = new PointF(end.Left + Math.Min(end.Width, end.Height) / 2f, down ? end.Top : end.Bottom);
				float bow = Math.Max(start.Height, Math.Abs(to.Y - from.Y) / 4);
				fromControl = new PointF(Math.Min(from.X, to.X) - bow, from.Y + (to.Y - from.Y) / 3);
				toControl = new PointF(Math.Min(from.X, to.X) - bow, to.Y - (to.Y - from.Y) / 3);
			}
			GraphicsPath path = new GraphicsPath();
			path.AddBezier(from, fromControl, toControl, to);
			return path;
		}

		void PaintPath(Graphics graphics, Color color, int offset)
		{
			if (graphics == null)
				return;
			using (GraphicsPath path = GetPath())
			{
				if (path == null)
					return;
				if (offset != 0)
					using (Matrix matrix = new Matrix())
					{
						matrix.Translate(offset, offset);
						path.Transform(matrix);
					}
				SmoothingMode smoothing = graphics.SmoothingMode;
				graphics.SmoothingMode = SmoothingMode.AntiAlias;
				using (Pen pen = new Pen(color, PenWidth))
				{
					pen.CustomEndCap = new AdjustableArrowCap(3, 3);
					graphics.DrawPath(pen, path);
				}
				graphics.SmoothingMode = smoothing;
			}
		}

		/// <summary>
		/// The arrow without its shadow.
		/// </summary>
		public void PaintMainOnly(Graphics graphics)
		{
			PaintPath(graphics, _Highlight ? System.Windows.Forms.ControlPaint.Light(_Color) : _Color, 0);
		}
		/// <summary>
		/// The arrow; highlighted, with a frame around the code at either end.
		/// </summary>
		public void Paint(Graphics graphics)
		{
			PaintMainOnly(graphics);
			if (!_Highlight || graphics == null || StartRect.IsEmpty || EndRect.IsEmpty)
				return;
			using (Pen pen = new Pen(_Color))
			{
				graphics.DrawRectangle(pen, StartRect);
				graphics.DrawRectangle(pen, EndRect);
			}
		}
		public void PaintShadow(Graphics graphics)
		{
			PaintPath(graphics, ShadowColor, ShadowOffset);
		}

		/// <summary>
		/// Whether the point lies on the arrow (the width of its line and head).
		/// </summary>
		public bool Contains(Point point)
		{
			using (GraphicsPath path = GetPath())
			{
				if (path == null)
					return false;
				using (Pen pen = new Pen(Color.Black, PenWidth * 3))
					return path.IsOutlineVisible(point, pen);
			}
		}

		/// <summary>
		/// Where the arrow and its shadow are painted; empty while either end has no rectangle.
		/// </summary>
		public Rectangle Bounds
		{
			get
			{
				using (GraphicsPath path = GetPath())
				{
					if (path == null)
						return Rectangle.Empty;
					Rectangle bounds = Rectangle.Ceiling(path.GetBounds());
					int margin = (int)Math.Ceiling(PenWidth * 3) + ShadowOffset;
					bounds.Inflate(margin, margin);
					return bounds;
				}
			}
		}
		/// <summary>
		/// The area a preview repaints for the arrow: the arrow and both ends.
		/// </summary>
		public Rectangle PreviewRect
		{
			get
			{
				Rectangle bounds = Bounds;
				if (bounds.IsEmpty)
					return bounds;
				return Rectangle.Union(bounds, Rectangle.Union(StartRect, EndRect));
			}
		}

		public TextView TextView
		{
			get { return _TextView; }
			set { _TextView = value; }
		}
		public Color Color
		{
			get { return _Color; }
			set { _Color = value; }
		}
		public bool Highlight
		{
			get { return _Highlight; }
			set { _Highlight = value; }
		}
		public SourceRange StartRange
		{
			get { return _StartRange; }
			set { _StartRange = value; }
		}
		public SourceRange EndRange
		{
			get { return _EndRange; }
			set { _EndRange = value; }
		}
		public Rectangle StartRect
		{
			get { return GetRect(_StartRange, _StartRect); }
			set { _StartRect = value; }
		}
		public Rectangle EndRect
		{
			get { return GetRect(_EndRange, _EndRect); }
			set { _EndRect = value; }
		}
	}
}
