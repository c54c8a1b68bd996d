using System;
using System.Drawing;
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.SolriNex.Core
{
	public sealed partial class GraphicServices
	{
		/// <summary>
		/// The range's rectangle in the view, as wide as its longest line reaches.
		/// </summary>
		public Rectangle GetRectangleFromMaxRange(TextView view, SourceRange range)
		{
			if (view == null || range.IsEmpty)
				return Rectangle.Empty;
			Rectangle result = view.GetRectangleFromRange(range);
			result.Width = Math.Max(0, view.GetPointAtEndOfLongestLine(range).X - result.X);
			return result;
		}

		/// <summary>
		/// What the view shows of the range: the picture of its rectangle.
		/// </summary>
		public Bitmap MakeBitmapFromRange(TextView view, SourceRange range)
		{
			return view.GetImage(view.GetRectangleFromRange(range));
		}
	}
}
