using System;
using System.Drawing;

namespace CR_RightMarginLine
{
	/// <summary>
	/// Draws the right margin line as its settings say: a pen of their width, dash style, and colour
	/// at their opacity.
	/// </summary>
	public class MarginLinePainter : IDisposable
	{
		readonly Pen _Pen;

		public MarginLinePainter(MarginLineSettings settings)
		{
			_Pen = new Pen(Color.FromArgb(settings.Opacity, settings.LineColor), settings.LineWidth);
			_Pen.DashStyle = settings.DashStyle;
		}

		public void Paint(Graphics graphics, Point start, Point end)
		{
			graphics.DrawLine(_Pen, start, end);
		}

		public void Dispose()
		{
			_Pen.Dispose();
		}
	}
}
