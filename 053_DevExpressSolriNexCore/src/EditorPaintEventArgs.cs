using System;
using System.Drawing;
using System.Windows.Forms;

using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// How DrawConnection joins two points: a straight line, or down (or up) from the start, across,
	/// and on to the end.
	/// </summary>
	public enum ConnectionStyle
	{
		Straight,
		VerticalHorizontalVertical
	}

	/// <summary>
	/// Raised while a view paints: the range being painted, the view's Graphics, and helpers that
	/// draw at source positions in the editor's font and colors.
	/// </summary>
	public class EditorPaintEventArgs : BaseEditorPaintEventArgs
	{
		private SourceRange _PaintRange;

		public EditorPaintEventArgs(TextView textView, SourceRange paintRange)
			: base(textView)
		{
			_PaintRange = paintRange;
		}

		/// <summary>
		/// Paints text over the editor at a line and column, in the editor's font, on the editor's
		/// background.
		/// </summary>
		public void OverlayText(string text, int line, int column, Color foreColor)
		{
			OverlayText(text, line, column, foreColor, BackgroundColor);
		}

		public void OverlayText(string text, int line, int column, Color foreColor, Color backColor)
		{
			if (string.IsNullOrEmpty(text))
				return;
			Point point;
			if (!GetPoint(line, column, out point))
				return;
			Size size = new Size(text.Length * SpaceWidth, LineHeight);
			using (Brush background = new SolidBrush(backColor))
				Graphics.FillRectangle(background, new Rectangle(point, size));
			using (Brush foreground = new SolidBrush(foreColor))
				Graphics.DrawString(text, Font, foreground, point.X - 2, point.Y);
		}

		/// <summary>
		/// Underlines length characters from a line and column, at the bottom of the line.
		/// </summary>
		public void DrawLine(int line, int column, int length, Color color)
		{
			Point start;
			if (length <= 0 || !GetPoint(line, column, out start))
				return;
			start.Offset(0, LineHeight - 1);
			using (Pen pen = new Pen(color))
				Graphics.DrawLine(pen, start.X, start.Y, start.X + length * SpaceWidth, start.Y);
		}

		/// <summary>
		/// Joins two source points, each at its line's middle. VerticalHorizontalVertical runs from
		/// below the start down to the end's line and across to it; a straight line that would be
		/// diagonal is bent the same way unless allowDiagonal is set. linePositionOffset moves the
		/// line sideways in pixels.
		/// </summary>
		public void DrawConnection(Pen pen, SourcePoint start, SourcePoint end, ConnectionStyle style, bool allowDiagonal, int linePositionOffset)
		{
			if (!RangeIsVisible(Math.Min(start.Line, end.Line), Math.Max(start.Line, end.Line)))
				return;
			Point startPoint = GetPoint(start);
			Point endPoint = GetPoint(end);
			startPoint.Offset(linePositionOffset, LineHeight);
			endPoint.Offset(linePositionOffset, (int)LineMetrics.Half);
			if (startPoint.Y >= endPoint.Y)
				return;
			if (startPoint.X == endPoint.X || (style == ConnectionStyle.Straight && allowDiagonal))
			{
				Graphics.DrawLine(pen, startPoint, endPoint);
				return;
			}
			Point corner = new Point(startPoint.X, endPoint.Y);
			Graphics.DrawLine(pen, startPoint, corner);
			Graphics.DrawLine(pen, corner, endPoint);
		}

		/// <summary>
		/// Whether none of the range's lines is among those being painted.
		/// </summary>
		public bool IsClipped(SourceRange range)
		{
			return !_PaintRange.IsEmpty && (range.End.Line < _PaintRange.Start.Line || range.Start.Line > _PaintRange.End.Line);
		}
		public SourceRange PaintRange
		{
			get { return _PaintRange; }
		}
		public Graphics Graphics
		{
			get { return TextView.Graphics; }
		}
		public Font Font
		{
			get { return SolriNex.VSSettings.Font; }
		}
		public Color BackgroundColor
		{
			get { return SolriNex.VSSettings.BackgroundColor; }
		}
		public Brush BackgroundBrush
		{
			get { return new SolidBrush(BackgroundColor); }
		}
		public Color SelectedTextBackgroundColor
		{
			get { return SolriNex.VSSettings.SelectedTextBackgroundColor; }
		}
		public Color SelectedTextForegroundColor
		{
			get { return SolriNex.VSSettings.SelectedTextForegroundColor; }
		}
		public Brush SelectedTextBackgroundBrush
		{
			get { return new SolidBrush(SelectedTextBackgroundColor); }
		}
	}

	/// <summary>
	/// Raised for mouse actions in a view; a handler sets Cancel to keep the editor from acting on
	/// it. One instance is kept for each kind of event and refilled by SetValues.
	/// </summary>
	public class EditorMouseEventArgs : EditorEventArgs
	{
		private MouseButtons _Button;
		private int _Clicks;
		private int _Delta;
		private int _X;
		private int _Y;
		private bool _Cancel;

		public EditorMouseEventArgs()
		{
		}

		protected internal void SetValues(TextView view, MouseButtons button, int clicks, int delta, int x, int y)
		{
			SetValues(view);
			_Button = button;
			_Clicks = clicks;
			_Delta = delta;
			_X = x;
			_Y = y;
			_Cancel = false;
		}

		protected internal override void ClearValues()
		{
			base.ClearValues();
			_Button = MouseButtons.None;
			_Clicks = 0;
			_Delta = 0;
			_X = 0;
			_Y = 0;
			_Cancel = false;
		}

		public MouseButtons Button
		{
			get { return _Button; }
		}
		public int Clicks
		{
			get { return _Clicks; }
		}
		public int Delta
		{
			get { return _Delta; }
		}
		public int X
		{
			get { return _X; }
		}
		public int Y
		{
			get { return _Y; }
		}
		public Point Location
		{
			get { return new Point(_X, _Y); }
		}
		public bool Cancel
		{
			get { return _Cancel; }
			set { _Cancel = value; }
		}
	}
}
