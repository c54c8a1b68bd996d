using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;

using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Win32;

namespace DevExpress.SolriNex.PlugInCore
{
	/// <summary>
	/// An arrow that flies from one point of a window to another at PixelsPerSecond, filled and
	/// outlined with the given colors and opacities (0 to 255). With StopAnimationOnOutOfBounds the
	/// flight ends once the arrow leaves the window.
	/// </summary>
	public class AnimatedArrow : AnimationFrame
	{
		const int INT_Length = 24;
		const int INT_Width = 12;

		Color _FillColor = Color.Blue;
		Color _BorderColor = Color.Navy;
		int _FillOpacity = 70;
		int _BorderOpacity = 128;
		double _PixelsPerSecond = 200;
		bool _StopAnimationOnOutOfBounds = true;
		PointF _Start;
		PointF _Stop;

		public AnimatedArrow()
		{
		}

		public AnimatedArrow(IContainer container)
			: base(container)
		{
		}

		/// <summary>
		/// Flies the arrow from the source position to the target position of the text view.
		/// </summary>
		public void Start(TextView textView, int sourceLine, int sourceOffset, int targetLine, int targetOffset)
		{
			if (textView == null)
				return;
			Start((HWND)textView.Handle, (PointF)textView.GetPoint(sourceLine, sourceOffset), (PointF)textView.GetPoint(targetLine, targetOffset), textView.Bounds);
		}

		/// <summary>
		/// Flies the arrow from start to stop, client coordinates of the window.
		/// </summary>
		public void Start(HWND window, PointF start, PointF stop)
		{
			Start(window, start, stop, Rectangle.Empty);
		}

		void Start(HWND window, PointF start, PointF stop, Rectangle bounds)
		{
			Rectangle frame = Rectangle.Round(RectangleF.FromLTRB(Math.Min(start.X, stop.X), Math.Min(start.Y, stop.Y), Math.Max(start.X, stop.X), Math.Max(start.Y, stop.Y)));
			frame.Inflate(INT_Length, INT_Length);
			if (!bounds.IsEmpty)
				frame.Intersect(bounds);
			_Start = new PointF(start.X - frame.X, start.Y - frame.Y);
			_Stop = new PointF(stop.X - frame.X, stop.Y - frame.Y);
			double distance = Math.Sqrt(Math.Pow(stop.X - start.X, 2) + Math.Pow(stop.Y - start.Y, 2));
			Duration = _PixelsPerSecond <= 0 ? 0 : (int)(distance * 1000 / _PixelsPerSecond);
			Start(window, frame);
		}

		/// <summary>
		/// Draws the arrow where the flight has got to, pointing to the stop.
		/// </summary>
		protected override bool OnDrawCell(Graphics graphics)
		{
			double done = 1 - PercentRemaining;
			PointF tip = new PointF((float)(_Start.X + (_Stop.X - _Start.X) * done), (float)(_Start.Y + (_Stop.Y - _Start.Y) * done));
			if (_StopAnimationOnOutOfBounds && !new RectangleF(0, 0, TargetFrame.Width, TargetFrame.Height).Contains(tip))
				return false;
			double angle = Math.Atan2(_Stop.Y - _Start.Y, _Stop.X - _Start.X);
			PointF[] arrow = new PointF[] {
				tip,
				Turn(tip, angle, -INT_Length, INT_Width / 2),
				Turn(tip, angle, -INT_Length, -INT_Width / 2)
			};
			graphics.SmoothingMode = SmoothingMode.AntiAlias;
			using (Brush fill = new SolidBrush(Color.FromArgb(_FillOpacity, _FillColor)))
				graphics.FillPolygon(fill, arrow);
			using (Pen border = new Pen(Color.FromArgb(_BorderOpacity, _BorderColor)))
				graphics.DrawPolygon(border, arrow);
			return base.OnDrawCell(graphics);
		}

		static PointF Turn(PointF origin, double angle, float along, float across)
		{
			return new PointF((float)(origin.X + along * Math.Cos(angle) - across * Math.Sin(angle)), (float)(origin.Y + along * Math.Sin(angle) + across * Math.Cos(angle)));
		}

		public Color FillColor
		{
			get { return _FillColor; }
			set { _FillColor = value; }
		}

		public Color BorderColor
		{
			get { return _BorderColor; }
			set { _BorderColor = value; }
		}

		public int FillOpacity
		{
			get { return _FillOpacity; }
			set { _FillOpacity = value; }
		}

		public int BorderOpacity
		{
			get { return _BorderOpacity; }
			set { _BorderOpacity = value; }
		}

		public double PixelsPerSecond
		{
			get { return _PixelsPerSecond; }
			set { _PixelsPerSecond = value; }
		}

		public bool StopAnimationOnOutOfBounds
		{
			get { return _StopAnimationOnOutOfBounds; }
			set { _StopAnimationOnOutOfBounds = value; }
		}
	}
}
