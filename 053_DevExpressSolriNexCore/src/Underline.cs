using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// A band under the code of a range in a text view (or along the bottom of any rectangle), its
	/// ends sloping in, filled with FillColor and, unless OutlineColor is empty, outlined. Painters
	/// that draw another shape override GetPoints.
	/// </summary>
	public class Underline : IDisposable
	{
		TextView _TextView;
		Color _FillColor = Color.Red;
		Color _OutlineColor = Color.Empty;
		SourceRange _Range = SourceRange.Empty;
		float _Width;
		float _Thickness;

		static float GetThickness(int height)
		{
			return Math.Max(2, height / 4);
		}

		/// <summary>
		/// The outline of the band whose top left corner is startPt, as wide and thick as the
		/// rectangle being painted.
		/// </summary>
		protected virtual PointF[] GetPoints(PointF startPt)
		{
			return new PointF[] {
				startPt, new PointF(startPt.X + _Width, startPt.Y),
				new PointF(startPt.X + _Width - _Thickness, startPt.Y + _Thickness), new PointF(startPt.X + _Thickness, startPt.Y + _Thickness)
			};
		}

		/// <summary>
		/// Paints the band along the bottom of rect, as thick as text of the height needs.
		/// </summary>
		public void Paint(Graphics graphics, Rectangle rect, int height, Color color)
		{
			if (graphics == null || rect.Width <= 0)
				return;
			_Width = rect.Width;
			_Thickness = GetThickness(height);
			PointF[] points = GetPoints(new PointF(rect.Left, rect.Bottom - _Thickness));
			SmoothingMode smoothing = graphics.SmoothingMode;
			graphics.SmoothingMode = SmoothingMode.AntiAlias;
			using (Brush brush = new SolidBrush(color))
				graphics.FillPolygon(brush, points);
			if (!_OutlineColor.IsEmpty)
				using (Pen pen = new Pen(_OutlineColor))
					graphics.DrawPolygon(pen, points);
			graphics.SmoothingMode = smoothing;
		}

		Rectangle TextBounds
		{
			get
			{
				Rectangle rect = _TextView.GetRectangleFromRange(_Range);
				rect.Height += 2;
				return rect;
			}
		}

		/// <summary>
		/// Paints the band under the range in the text view.
		/// </summary>
		public void Paint(Graphics graphics)
		{
			if (_TextView == null || _Range.IsEmpty)
				return;
			Paint(graphics, TextBounds, _TextView.LineHeight, _FillColor);
		}

		/// <summary>
		/// Where the band under the range lies in the text view; empty without a view or a range.
		/// </summary>
		public Rectangle Bounds
		{
			get
			{
				if (_TextView == null || _Range.IsEmpty)
					return Rectangle.Empty;
				Rectangle rect = TextBounds;
				int thickness = (int)Math.Ceiling(GetThickness(_TextView.LineHeight));
				return new Rectangle(rect.Left, rect.Bottom - thickness, rect.Width, thickness + 1);
			}
		}

		public void Dispose()
		{
			_TextView = null;
		}

		public TextView TextView
		{
			get { return _TextView; }
			set { _TextView = value; }
		}
		public Color FillColor
		{
			get { return _FillColor; }
			set { _FillColor = value; }
		}
		public Color OutlineColor
		{
			get { return _OutlineColor; }
			set { _OutlineColor = value; }
		}
		public SourceRange Range
		{
			get { return _Range; }
			set { _Range = value; }
		}
	}
}
