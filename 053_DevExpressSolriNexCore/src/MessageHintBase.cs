using System;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// Base of the hints, zoom windows and panels that plug-ins show over the editor: a hint window
	/// that shows its Text in its Font and ForeColor, that the mouse can drag along (unless
	/// IsDragableByMouse is off), that can close itself after a while, and that BestLayout sizes to
	/// its content.
	/// </summary>
	public class MessageHintBase : HintWindowBase
	{
		protected const int INT_TextMargin = 4;
		private bool _IsDragableByMouse = true;
		private bool _Dragging;
		private Point _DragStart;
		private Timer _CloseTimer;
		private string _Title = string.Empty;
		private string _UserGuidePage = string.Empty;

		public MessageHintBase() : base()
		{
		}

		/// <summary>
		/// The title a hint shows over its text (MessageHint shows it bold).
		/// </summary>
		public string Title
		{
			get { return _Title; }
			set
			{
				_Title = value != null ? value : string.Empty;
				Invalidate();
			}
		}

		/// <summary>
		/// The user guide page that tells more about the feature.
		/// </summary>
		public string UserGuidePage
		{
			get { return _UserGuidePage; }
			set { _UserGuidePage = value; }
		}

		/// <summary>
		/// Sizes the window to its text with a margin on each side; a hint without text keeps its
		/// size, as its content is its controls or what a subclass paints.
		/// </summary>
		public virtual void BestLayout()
		{
			if (string.IsNullOrEmpty(Text))
				return;
			using (Graphics g = CreateGraphics())
			{
				Size textSize = g.MeasureString(Text, Font).ToSize();
				ClientSize = new Size(textSize.Width + 2 * INT_TextMargin, textSize.Height + 2 * INT_TextMargin);
			}
		}

		/// <summary>
		/// The text goes under what the Paint handlers and the border draw.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			PaintText(e.Graphics);
			base.OnPaint(e);
		}

		protected virtual void PaintText(Graphics g)
		{
			DrawText(g, INT_TextMargin);
		}

		protected void DrawText(Graphics g, int y)
		{
			if (string.IsNullOrEmpty(Text))
				return;
			using (Brush brush = new SolidBrush(ForeColor))
				g.DrawString(Text, Font, brush, INT_TextMargin, y);
		}

		protected override void OnTextChanged(EventArgs e)
		{
			base.OnTextChanged(e);
			Invalidate();
		}

		/// <summary>
		/// Closes the hint after the given number of milliseconds, counted from this call.
		/// </summary>
		public void CloseByTimer(int milliseconds)
		{
			StopCloseTimer();
			if (milliseconds <= 0)
			{
				Close();
				return;
			}
			_CloseTimer = new Timer();
			_CloseTimer.Interval = milliseconds;
			_CloseTimer.Tick += new EventHandler(CloseTimer_Tick);
			_CloseTimer.Start();
		}

		private void CloseTimer_Tick(object sender, EventArgs e)
		{
			StopCloseTimer();
			if (!IsDisposed)
				Close();
		}

		private void StopCloseTimer()
		{
			if (_CloseTimer == null)
				return;
			_CloseTimer.Stop();
			_CloseTimer.Dispose();
			_CloseTimer = null;
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			if (_IsDragableByMouse && e.Button == MouseButtons.Left)
			{
				_Dragging = true;
				_DragStart = e.Location;
			}
			base.OnMouseDown(e);
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			if (_Dragging)
				Location = new Point(Left + e.X - _DragStart.X, Top + e.Y - _DragStart.Y);
			base.OnMouseMove(e);
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			_Dragging = false;
			base.OnMouseUp(e);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
				StopCloseTimer();
			base.Dispose(disposing);
		}

		public bool IsDragableByMouse
		{
			get { return _IsDragableByMouse; }
			set
			{
				_IsDragableByMouse = value;
				if (!value)
					_Dragging = false;
			}
		}
	}
}
