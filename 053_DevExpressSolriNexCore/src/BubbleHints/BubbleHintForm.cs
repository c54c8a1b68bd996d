/*
 * Shows a borderless, top-most hint bubble that does not take focus, with the tip of its tail on a
 * screen point. The constructor lays the bubble out and clips the window to its outline. Show
 * registers the form with BubbleHintManager and starts one timer, which first raises opacity, then
 * waits the hint's visible time, then calls HideHint; HideHint turns the same timer into a
 * fade-out that ends in Close. OnClosed unregisters the form.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace DevExpress.SolriNex.Core.BubbleHints
{
	/// <summary>
	/// A rounded bubble with the hint's caption over its text, whose tail points at a point of the
	/// screen. It fades in, stays for the hint's visible time and fades out, in the manager's look.
	/// </summary>
	public class BubbleHintForm : Form
	{
		const int INT_Margin = 6;
		const int INT_TailHeight = 12;
		const int INT_Radius = 8;
		/// <summary>
		/// With a 40 ms tick and a 0.2 step, a fade from 0 to full opacity takes five ticks, about
		/// 200 ms.
		/// </summary>
		const int INT_FadeInterval = 40;
		const double DBL_FadeStep = 0.2;

		private BubbleHintInfo _Info;
		private Timer _Timer = new Timer();
		/// <summary>
		/// Set by HideHint; from then on every tick lowers opacity instead of raising it.
		/// </summary>
		private bool _Closing;
		private Rectangle _CaptionBounds;
		private Rectangle _TextBounds;

		public BubbleHintForm(BubbleHintInfo info, Point screenPos)
		{
			_Info = info;
			FormBorderStyle = FormBorderStyle.None;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.Manual;
			TopMost = true;
			BackColor = BubbleHintManager.BackColor;
			SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint, true);
			LayoutHint(screenPos);
			_Timer.Tick += new EventHandler(Timer_Tick);
		}

		/// <summary>
		/// Sizes the bubble to the caption and the text wrapped at the manager's width, and puts its
		/// tail, at the upper left, on the point.
		/// </summary>
		private void LayoutHint(Point screenPos)
		{
			using (Graphics g = CreateGraphics())
			{
				int maxWidth = BubbleHintManager.MaxWidth - 2 * INT_Margin;
				// An empty caption takes no height, so the text starts right below the tail and
				// margin.
				Size captionSize = _Info.Caption.Length == 0 ? Size.Empty : g.MeasureString(_Info.Caption, BubbleHintManager.CaptionFont, maxWidth).ToSize();
				Size textSize = g.MeasureString(_Info.Text, BubbleHintManager.TextFont, maxWidth).ToSize();
				int top = INT_TailHeight + INT_Margin;
				_CaptionBounds = new Rectangle(INT_Margin, top, captionSize.Width + 1, captionSize.Height);
				_TextBounds = new Rectangle(INT_Margin, _CaptionBounds.Bottom, textSize.Width + 1, textSize.Height);
				// Example: a caption of 100x15 and a text of 150x40 give top 18, caption bottom 33
				// and text bottom 73, for a client size of 163 by 79.
				ClientSize = new Size(Math.Max(captionSize.Width, textSize.Width) + 2 * INT_Margin + 1, _TextBounds.Bottom + INT_Margin);
			}
			// The tail tip is at client x 14 (margin plus radius) and y 0, and the borderless
			// client area starts at the form's corner, so this puts the tip on the point.
			Location = new Point(screenPos.X - INT_Margin - INT_Radius, screenPos.Y);
			using (GraphicsPath path = GetOutline())
				Region = new Region(path);
		}

		private GraphicsPath GetOutline()
		{
			int width = ClientSize.Width - 1;
			int height = ClientSize.Height - 1;
			int tailX = INT_Margin + INT_Radius;
			GraphicsPath path = new GraphicsPath();
			// Edge from the tip down to the right. The arcs then run clockwise from the top right,
			// and CloseFigure draws the tail's left edge from the end of the top-left arc back to
			// the tip.
			path.AddLine(tailX, 0, tailX + INT_TailHeight, INT_TailHeight);
			path.AddArc(width - 2 * INT_Radius, INT_TailHeight, 2 * INT_Radius, 2 * INT_Radius, 270, 90);
			path.AddArc(width - 2 * INT_Radius, height - 2 * INT_Radius, 2 * INT_Radius, 2 * INT_Radius, 0, 90);
			path.AddArc(0, height - 2 * INT_Radius, 2 * INT_Radius, 2 * INT_Radius, 90, 90);
			path.AddArc(0, INT_TailHeight, 2 * INT_Radius, 2 * INT_Radius, 180, 90);
			path.CloseFigure();
			return path;
		}

		protected override bool ShowWithoutActivation
		{
			get { return true; }
		}

		public new void Show()
		{
			BubbleHintManager.AddForm(this);
			// The manager's opacity is a percentage, so 80 becomes 0.8.
			Opacity = BubbleHintManager.FadeIn ? 0 : BubbleHintManager.Opacity / 100.0;
			base.Show();
			_Timer.Interval = BubbleHintManager.FadeIn ? INT_FadeInterval : _Info.GetVisibleTime();
			_Timer.Start();
		}

		/// <summary>
		/// Fades the bubble out (or closes it at once without fading).
		/// </summary>
		public void HideHint()
		{
			_Closing = true;
			// A form that is not visible, or a setting without fade-out, closes at once.
			if (!BubbleHintManager.FadeOut || !Visible)
			{
				Close();
				return;
			}
			_Timer.Interval = INT_FadeInterval;
			_Timer.Start();
		}

		private void Timer_Tick(object sender, EventArgs e)
		{
			double opacity = BubbleHintManager.Opacity / 100.0;
			if (_Closing)
			{
				// Starting from 0.8, this gives about 0.6, 0.4 and 0.2, then Close.
				if (Opacity > DBL_FadeStep)
					Opacity -= DBL_FadeStep;
				else
					Close();
				return;
			}
			if (Opacity < opacity)
			{
				Opacity = Math.Min(opacity, Opacity + DBL_FadeStep);
				// Once the target is reached, the next tick comes after the visible time and lands
				// in HideHint below.
				if (Opacity >= opacity)
					_Timer.Interval = _Info.GetVisibleTime();
				return;
			}
			HideHint();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
			using (GraphicsPath path = GetOutline())
			using (Pen border = new Pen(BubbleHintManager.BorderColor))
				e.Graphics.DrawPath(border, path);
			using (Brush caption = new SolidBrush(BubbleHintManager.CaptionColor))
				e.Graphics.DrawString(_Info.Caption, BubbleHintManager.CaptionFont, caption, _CaptionBounds);
			using (Brush text = new SolidBrush(BubbleHintManager.TextColor))
				e.Graphics.DrawString(_Info.Text, BubbleHintManager.TextFont, text, _TextBounds);
		}

		protected override void OnClosed(EventArgs e)
		{
			_Timer.Stop();
			BubbleHintManager.RemoveForm(this);
			base.OnClosed(e);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
				_Timer.Dispose();
			base.Dispose(disposing);
		}
	}
}
