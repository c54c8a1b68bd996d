using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using DevExpress.SolriNex.Win32;

namespace DevExpress.SolriNex.PlugInCore
{
	/// <summary>
	/// An animation drawn over a frame of a window, such as a beacon around a place in the editor:
	/// Start runs it for Duration milliseconds, and on each step the window repaints the frame
	/// (RefreshTarget) and OnDrawCell draws the next picture on it, in coordinates relative to the
	/// frame, as PercentRemaining runs down from 1 to 0. The animation stops at the end, when Stop
	/// is called, or when OnDrawCell (or a DrawCell handler) asks for it.
	/// </summary>
	public class AnimationFrame : Component, ISupportInitialize
	{
		public delegate void AnimationFrameEventHandler(AnimationFrame animationFrame);

		const int INT_StepInterval = 30;

		private Timer _Timer;
		private HWND _Window;
		private Rectangle _TargetFrame;
		private int _Duration = 1000;
		private DateTime _StartTime;
		private double _PercentRemaining;
		private DrawCellEventArgs _DrawCellArgs = new DrawCellEventArgs();
		protected bool _Active;

		public event AnimationFrameEventHandler Stopping;
		public event EventHandler<DrawCellEventArgs> DrawCell;

		public AnimationFrame()
		{
			_Timer = new Timer();
			_Timer.Interval = INT_StepInterval;
			_Timer.Tick += new EventHandler(Timer_Tick);
		}

		public AnimationFrame(IContainer container) : this()
		{
			container.Add(this);
		}

		public void BeginInit()
		{
		}

		public void EndInit()
		{
		}

		public void Start(IntPtr window, Rectangle targetFrame)
		{
			Start((HWND)window, targetFrame);
		}

		/// <summary>
		/// Starts the animation over the frame, given in the client coordinates of the window.
		/// </summary>
		public virtual void Start(HWND window, Rectangle targetFrame)
		{
			if (_Active)
				Stop();
			_Window = window;
			_TargetFrame = targetFrame;
			_PercentRemaining = 1;
			_StartTime = DateTime.Now;
			_Active = true;
			OnStarting();
			_Timer.Start();
			Step();
		}

		public virtual void Stop()
		{
			if (!_Active)
				return;
			_Timer.Stop();
			_Active = false;
			OnStopping();
			RefreshTarget();
		}

		private void Timer_Tick(object sender, EventArgs e)
		{
			if (!_Active)
				return;
			double elapsed = (DateTime.Now - _StartTime).TotalMilliseconds;
			_PercentRemaining = _Duration <= 0 ? 0 : Math.Max(0, 1 - elapsed / _Duration);
			if (_PercentRemaining <= 0)
			{
				Stop();
				return;
			}
			Step();
		}

		private void Step()
		{
			RefreshTarget();
			bool goOn;
			using (Graphics graphics = CreateTargetGraphics())
			{
				if (graphics == null)
				{
					Stop();
					return;
				}
				graphics.TranslateTransform(_TargetFrame.X, _TargetFrame.Y);
				graphics.SetClip(new Rectangle(0, 0, _TargetFrame.Width, _TargetFrame.Height));
				goOn = OnDrawCell(graphics);
			}
			if (!goOn)
				Stop();
		}

		private Graphics CreateTargetGraphics()
		{
			if (_Window == HWND.Empty)
				return null;
			Control control = Control.FromHandle(_Window);
			if (control != null)
				return control.CreateGraphics();
			return Graphics.FromHwnd(_Window);
		}

		/// <summary>
		/// Has the window paint the frame again, so the last picture is gone.
		/// </summary>
		protected virtual void RefreshTarget()
		{
			if (_Window != HWND.Empty)
				NativeMethods.RedrawWindow(_Window, _TargetFrame, RedrawWindowFlags.Invalidate | RedrawWindowFlags.UpdateNow);
		}

		/// <summary>
		/// Draws the next picture; false stops the animation. The base asks the DrawCell handlers.
		/// </summary>
		protected virtual bool OnDrawCell(Graphics graphics)
		{
			EventHandler<DrawCellEventArgs> handler = DrawCell;
			if (handler == null)
				return true;
			_DrawCellArgs.SetValues(graphics);
			handler(this, _DrawCellArgs);
			return !_DrawCellArgs.StopAnimation;
		}

		/// <summary>
		/// Sets up what the pictures need, before the first one is drawn.
		/// </summary>
		protected virtual void OnStarting()
		{
		}

		protected virtual void OnStopping()
		{
			AnimationFrameEventHandler handler = Stopping;
			if (handler != null)
				handler(this);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				Stop();
				_Timer.Dispose();
			}
			base.Dispose(disposing);
		}

		[Browsable(false)]
		public bool IsActive
		{
			get { return _Active; }
		}

		/// <summary>
		/// How long the animation runs, in milliseconds.
		/// </summary>
		[DefaultValue(1000)]
		public int Duration
		{
			get { return _Duration; }
			set { _Duration = value; }
		}

		[Browsable(false)]
		public double PercentRemaining
		{
			get { return _PercentRemaining; }
		}

		[Browsable(false)]
		public Rectangle TargetFrame
		{
			get { return _TargetFrame; }
		}

		[Browsable(false)]
		public Point Center
		{
			get { return new Point(_TargetFrame.X + _TargetFrame.Width / 2, _TargetFrame.Y + _TargetFrame.Height / 2); }
		}
	}
}
