using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// An arrow in a text view that leaves Point (moved right by HorizontalOffset) to the right, turns
	/// back on itself and comes back left onto the next line, marking code that is split off onto the
	/// line below. Arrow90 shows and paints it; this class gives its shape.
	/// </summary>
	public class Arrow180 : Arrow90
	{
		protected override GraphicsPath GetPath()
		{
			Point start = TextView.GetPoint(Point);
			int height = TextView.LineHeight;
			float thickness = Math.Max(2, height / 5);
			float head = Math.Max(3, height / 3);
			float x = start.X + HorizontalOffset;
			float top = start.Y + height / 2f;
			float bottom = top + height;
			float middle = (top + bottom) / 2;
			float outer = height / 2f + thickness / 2;
			float inner = height / 2f - thickness / 2;
			float turn = x + height;
			GraphicsPath path = new GraphicsPath();
			path.AddLine(x + head, top - thickness / 2, turn, top - thickness / 2);
			path.AddArc(turn - outer, middle - outer, 2 * outer, 2 * outer, 270, 180);
			path.AddLine(turn, bottom + thickness / 2, x + head, bottom + thickness / 2);
			path.AddLine(x + head, bottom + head, x, bottom);
			path.AddLine(x, bottom, x + head, bottom - head);
			path.AddLine(x + head, bottom - thickness / 2, turn, bottom - thickness / 2);
			path.AddArc(turn - inner, middle - inner, 2 * inner, 2 * inner, 90, -180);
			path.AddLine(turn, top + thickness / 2, x + head, top + thickness / 2);
			path.CloseFigure();
			return path;
		}
	}
}
