using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// A window that slides into its place out of one of the place's edges, and out again when it
	/// hides: it moves step by step from its start, one height away, and only the part of it that
	/// is already in its place shows. Its shape is made of horizontal bands, stacked from the edge
	/// it comes out of: GetSlideUpRectangles gives them from the top down (for a window coming up
	/// out of the bottom edge), GetSlideDownRectangles from the bottom up; a band's X and Width
	/// place it, its Height is its share of the window's height.
	/// </summary>
	public class SlideWindow : Form
	{
		const int INT_StepInterval = 15;

		private Timer _Timer;
		private Point _SlideStart;
		private Point _SlideEnd;
		private Rectangle _Place;
		private int _Step;
		private int _StepCount;
		private bool _SlideDown;
		private bool _Hiding;

		public SlideWindow()
		{
			FormBorderStyle = FormBorderStyle.None;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.Manual;
			TopMost = true;
			SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint, true);
			_Timer = new Timer();
			_Timer.Interval = INT_StepInterval;
			_Timer.Tick += new EventHandler(Timer_Tick);
		}

		protected override bool ShowWithoutActivation
		{
			get { return true; }
		}

		/// <summary>
		/// Measures the content and takes the size that GetSize gives; to be called before the
		/// places of a slide are worked out.
		/// </summary>
		protected void PrepareShow()
		{
			OnBeforeShow();
			Size = GetSize();
		}

		/// <summary>
		/// Shows the window sliding from start into its place at end.
		/// </summary>
		protected void SlideIn(Point start, Point end)
		{
			_Hiding = false;
			_Place = new Rectangle(end, Size);
			StartSlide(start, end);
			if (!Visible)
				Show();
		}

		/// <summary>
		/// Slides the window out of its place towards end, then closes it.
		/// </summary>
		protected void SlideOut(Point end)
		{
			_Hiding = true;
			_Place = Bounds;
			StartSlide(Location, end);
		}

		private void StartSlide(Point start, Point end)
		{
			_Timer.Stop();
			_SlideStart = start;
			_SlideEnd = end;
			_SlideDown = end.Y > start.Y;
			_Step = 0;
			_StepCount = SlideStepCount;
			if (_StepCount <= 0)
			{
				_Step = _StepCount = 1;
				FinishStep();
				return;
			}
			MoveTo(start);
			_Timer.Start();
		}

		private void Timer_Tick(object sender, EventArgs e)
		{
			_Step++;
			FinishStep();
		}

		private void FinishStep()
		{
			double done = (double)_Step / _StepCount;
			MoveTo(new Point(_SlideStart.X + (int)Math.Round((_SlideEnd.X - _SlideStart.X) * done), _SlideStart.Y + (int)Math.Round((_SlideEnd.Y - _SlideStart.Y) * done)));
			OnSlideStep(_Hiding ? SlideType.Disappear : (_SlideDown ? SlideType.SlideDown : SlideType.SlideUp));
			if (_Step < _StepCount)
				return;
			_Timer.Stop();
			if (_Hiding)
				Close();
		}

		private void MoveTo(Point location)
		{
			Location = location;
			Rectangle visible = Rectangle.Intersect(new Rectangle(location, Size), _Place);
			visible.Offset(-location.X, -location.Y);
			Region shape = GetShape();
			shape.Intersect(visible);
			Region = shape;
		}

		private Region GetShape()
		{
			Region shape = new Region(Rectangle.Empty);
			bool fromBottom = _SlideDown != _Hiding;
			if (fromBottom)
			{
				int y = Height;
				foreach (Rectangle band in GetSlideDownRectangles())
				{
					y -= band.Height;
					shape.Union(new Rectangle(band.X, y, band.Width, band.Height));
				}
			}
			else
			{
				int y = 0;
				foreach (Rectangle band in GetSlideUpRectangles())
				{
					shape.Union(new Rectangle(band.X, y, band.Width, band.Height));
					y += band.Height;
				}
			}
			return shape;
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			DrawContent(e.Graphics);
		}

		protected virtual void OnBeforeShow()
		{
		}

		protected virtual Size GetSize()
		{
			return Size;
		}

		protected virtual void DrawContent(Graphics gr)
		{
		}

		protected virtual IEnumerable<Rectangle> GetSlideDownRectangles()
		{
			yield return new Rectangle(0, 0, Width, Height);
		}

		protected virtual IEnumerable<Rectangle> GetSlideUpRectangles()
		{
			yield return new Rectangle(0, 0, Width, Height);
		}

		/// <summary>
		/// Called after each step of a slide, when the window has moved.
		/// </summary>
		protected virtual void OnSlideStep(SlideType slideType)
		{
		}

		/// <summary>
		/// How many steps a slide takes; 0 puts the window in its place at once.
		/// </summary>
		protected virtual int SlideStepCount
		{
			get { return 8; }
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
				_Timer.Dispose();
			base.Dispose(disposing);
		}
	}
}
