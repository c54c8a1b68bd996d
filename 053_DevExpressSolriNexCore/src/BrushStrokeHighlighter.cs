using System.Drawing;
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// Highlights the code of a range in a text view as with a marker's stroke: a translucent
	/// band of FillColor behind each of its lines.
	/// </summary>
	public class BrushStrokeHighlighter : RangeHighlighter
	{
		public BrushStrokeHighlighter()
		{
			_FillColor = Color.Yellow;
		}

		public override void Paint(Graphics graphics)
		{
			if (_TextView == null || graphics == null || _Range.IsEmpty)
				return;
			Rectangle bounds = _TextView.GetRectangleFromRange(_Range);
			int height = _TextView.LineHeight;
			using (Brush brush = new SolidBrush(Color.FromArgb(96, _FillColor)))
				for (int y = bounds.Top; y < bounds.Bottom; y += height)
					graphics.FillRectangle(brush, bounds.Left, y + 1, bounds.Width, height - 2);
		}

		/// <summary>
		/// Highlights range in view with brush, whatever this highlighter's own view, range and colour.
		/// </summary>
		public void Paint(Graphics graphics, TextView view, SourceRange range, Brush brush)
		{
			if (view == null || graphics == null || brush == null || range.IsEmpty)
				return;
			Rectangle bounds = view.GetRectangleFromRange(range);
			int height = view.LineHeight;
			for (int y = bounds.Top; y < bounds.Bottom; y += height)
				graphics.FillRectangle(brush, bounds.Left, y + 1, bounds.Width, height - 2);
		}
	}
}
