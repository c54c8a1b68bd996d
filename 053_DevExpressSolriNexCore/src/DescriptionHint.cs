/*
 * Provides borderless hint windows that appear without taking activation and can fade in, stay for
 * a set time and fade out. Show sets the z-order and calls DoFadeIn, which raises opacity tick by
 * tick. At full opacity the display timer starts, and when it fires the window either starts the
 * fade-out timer or hides. Shadows come either from the window class or from separate shadow
 * windows kept in Shadows, which are refreshed on move, resize and show. DescriptionHint builds on
 * this to show wrapped text in a window sized to fit it.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Security.Permissions;
using System.Windows.Forms;
using DevExpress.SolriNex.Win32;
using DevExpress.ZenmeRix.Controls.Utils.Win;
namespace DevExpress.SolriNex.Core
{
	public class HintWindowBase : Form
	{									 
		#region controls
		private IContainer components;
		private System.Windows.Forms.Timer tmFadeIn;
		private System.Windows.Forms.Timer tmFadeOut;
		private System.Windows.Forms.Timer tmDisplayTime;
		#endregion
		#region private variables
		private ArrayList _Shadows;
		private bool _HasShadow, _FadeIn, _FadeOut, _HasBorder;
		private Color _BorderColor;
		/// <summary>
		/// _FadeInTime stays 0 until its property is set, and _OpacityStep starts at 1. Without a
		/// FadeInTime, the first fade-in tick therefore jumps straight to full opacity.
		/// </summary>
		private int _DisplayTime, _FadeInTime, _ShadowSize;		
		private double _OpacityStep = 1;
		private bool _IsTopmost;
		#endregion
		#region constructors
		public HintWindowBase(bool isTopmost) : base()
		{
			InitializeComponent();			
			_BorderColor = Color.Black;
			_DisplayTime = 4000;
			_IsTopmost = isTopmost;
			_ShadowSize = Shadow.DefaultShadowSize;
		}
		public HintWindowBase() : this(true)
		{
		}
		private void InitializeComponent() 
		{
			this.components = new System.ComponentModel.Container();
			this.tmFadeIn = new System.Windows.Forms.Timer(components);
			this.tmFadeOut = new System.Windows.Forms.Timer(components);
			this.tmDisplayTime = new System.Windows.Forms.Timer(components);
			this.tmFadeIn.Interval = 10;
			this.tmFadeIn.Tick += new EventHandler(this.tmFadeIn_Tick);
			this.tmFadeOut.Interval = 10;
			this.tmFadeOut.Tick += new System.EventHandler(this.tmFadeOut_Tick);
			this.tmDisplayTime.Interval = 3000;
			this.tmDisplayTime.Tick += new System.EventHandler(this.tmDisplayTime_Tick);
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.SystemColors.Info;
			this.ClientSize = new System.Drawing.Size(152, 120);
			this.ControlBox = false;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.KeyPreview = true;
			this.Name = "HintWindowBase";
			this.Opacity = 0;			 
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.Manual;
		}
		#endregion
		
		#region main windows
		/// <summary>
		/// Walks the top-level windows in z-order, starting from the window FindWindow returns and
		/// stopping at the IDE's main window. It counts the visible windows whose rectangle
		/// overlaps the hint, and any overlap makes the result true.
		/// </summary>
		protected bool IsHiddenByMainWindows()
		{						
			Rectangle hintBounds = new Rectangle(Location.X, Location.Y, Size.Width, Size.Height);
			IntPtr hwnd = (IntPtr)NativeMethods.FindWindow(null, null);
			int id = 0;
			while (hwnd != IntPtr.Zero && hwnd != SolriNex.IDE.Handle)
			{
				RECT r = NativeMethods.GetWindowRect(hwnd);
				Rectangle wr = new Rectangle(r.Left, r.Top, r.Width, r.Height);
				if (NativeMethods.IsWindowVisible(hwnd))
				{
					if (wr.Contains(hintBounds) || wr.IntersectsWith(hintBounds)) 
					{
						id++;
					}
				}
				hwnd = (IntPtr)NativeMethods.GetWindow(hwnd, WindowRelationship.GW_HWNDNEXT);
			}
			return id > 0;
		}
		#endregion

		#region Disposing
		protected override void Dispose( bool disposing ) 
		{
			if (disposing) 
			{				
				this.DestroyShadows();
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		#endregion
		#region activation
		protected override void WndProc(ref Message m)
		{
			int id = m.Msg;
			if (id == (int)WindowMessages.WM_MOUSEACTIVATE) 
			{
				// Answering mouse activation with MA_NOACTIVATE lets the hint be clicked without
				// becoming the active window.
				m.Result = (System.IntPtr)WindowActivationResult.MA_NOACTIVATE; 
				return;
			}
			base.WndProc(ref m);
		}
		#endregion
		
		#region Shadows
		protected override void OnPaint(PaintEventArgs e) 
		{
			base.OnPaint (e);
			if (this.HasBorder) 
			{
				using (Pen p = new Pen(this.BorderColor)) 
				{
					e.Graphics.DrawRectangle(p, 0, 0, Width - 1, Height - 1);
				}
			}
		}
		protected override void OnMove(EventArgs e) 
		{
			base.OnMove (e);
			this.UpdateShadows();
		}
		protected override void OnResize(EventArgs e) 
		{
			base.OnResize(e);
			this.UpdateShadows();
			Invalidate();
		}
		protected virtual void DestroyShadows() 
		{
			if (UseNativeShadows) return;
			Shadow.DestroyShadows(_Shadows);
		}
		protected virtual void UpdateShadows() 
		{
			if (this.DesignMode) return;
			if (UseNativeShadows) return;
			// A window that is not visible, or that sits at X = -10000, only hides its shadow
			// windows instead of rebuilding them around the client rectangle.
			bool isShown = this.Visible && this.Bounds.X != -10000;
			if (isShown) Shadow.CreateShadows(this.Shadows, _ShadowSize, this.HasShadow, this, this.ClientRectangle);
			else Shadow.HideShadows(Shadows);
		}
		#endregion
		#region CreateParams
		protected override CreateParams CreateParams 
		{
			get 
			{
				CreateParams r = base.CreateParams;
				r.ExStyle |= 128;
				// CS_DROPSHADOW is added only when a subclass turns UseNativeShadows on. Otherwise
				// the Shadow helper draws the shadows as separate windows.
				if (UseNativeShadows) 
				{
					r.ClassStyle |= Constants.CS_DROPSHADOW;
				}
				return r;				
			}
		}
		#endregion
		#region Topmost
		protected void DefineAsTopmostWindow()
		{
			NativeMethods.SetWindowPos(this.Handle, Constants.HWND_TOPMOST, 0, 0, 0, 0,  WindowPosFlags.SWP_NOACTIVATE | WindowPosFlags.SWP_SHOWWINDOW | WindowPosFlags.SWP_NOSIZE | WindowPosFlags.SWP_NOMOVE);
		}
		protected void DefineAsNormalWindos()
		{
			NativeMethods.SetWindowPos(this.Handle, Constants.HWND_TOP, 0, 0, 0, 0,  WindowPosFlags.SWP_NOACTIVATE | WindowPosFlags.SWP_SHOWWINDOW | WindowPosFlags.SWP_NOSIZE | WindowPosFlags.SWP_NOMOVE);
		}
		#endregion
		#region native shadows
		protected virtual bool UseNativeShadows { get { return false;} }		
		#endregion
		#region Show
		public virtual void Show()
		{
			if (this.Disposing || IsDisposed) return;
			if (IsCovered && IsTopmost) return;
			// Location and Size are captured before the z-order call and base.Show, then
			// reassigned afterwards. This keeps the position the caller set, for example through
			// ShowAt.
			Point p = this.Location;
			Size s = this.Size;
			if (IsTopmost)
				DefineAsTopmostWindow();
			else
				DefineAsNormalWindos();
			base.Show();
			this.Location = p;
			this.Size = s;
			// Shadows are built after the window is visible, because UpdateShadows only builds
			// them for a shown window. DoFadeIn then restarts the timers, and Refresh is skipped
			// if the window was disposed in the meantime.
			this.UpdateShadows();
			this.DoFadeIn();
			if (!this.Disposing && !this.IsDisposed)
				this.Refresh();
		}
		#endregion
		#region Hide
		public virtual void Hide()
		{			
			// With FadeOut on, Hide only starts the fade-out and returns. tmFadeOut_Tick hides the
			// window once opacity has dropped low enough.
			if (_FadeOut)
			{	
				this.DoFadeOut();
				return;
			}
			this.DestroyShadows();
			base.Hide();
		}
		#endregion
		#region Close
		public void Close()
		{
			this.DestroyShadows();
			base.Close();
		}
		#endregion
		#region ShowAt
		public void ShowAt(Point point)
		{
			if (this.IsDisposed || this.Disposing) 
				return;
			Location = point;
			Show();
		}
		#endregion
		#region Fading
		/// <summary>
		/// Turns FadeInTime into an opacity increment. For example, 50 ms over the 10 ms interval
		/// gives 5 steps and a step of 0.2. Fewer than one step is raised to one, giving a step of
		/// 1.
		/// </summary>
		private void UpdateOpacityStep()
		{
			int stepCount = _FadeInTime / tmFadeIn.Interval;
			if (stepCount < 1) stepCount = 1;
			_OpacityStep = 1 / (double)stepCount;
		}
		private void tmFadeIn_Tick(object sender, EventArgs e)
		{
			// The timer is disabled while opacity changes and re-enabled afterwards, which
			// restarts its interval. Opacity is capped at 1. At 1 the fade-in ends, and if
			// DisplayTime is positive the display countdown begins.
			if (Opacity < 1) 
			{
				tmFadeIn.Enabled = false;
				double newOpacity = Opacity + _OpacityStep;
				if (newOpacity > 1) newOpacity = 1;
				Opacity = newOpacity;
				tmFadeIn.Enabled = true;
			} 
			else 
			{
				tmFadeIn.Enabled = false;
				if (_DisplayTime > 0) 
				{
					tmDisplayTime.Interval = _DisplayTime;
					tmDisplayTime.Enabled = true;
				}
			}
		}
		private void tmDisplayTime_Tick(object sender, EventArgs e)
		{
			tmDisplayTime.Enabled = false;
			if (_FadeOut) 
			{
				tmFadeOut.Enabled = true;
			} 
			else 
			{
				Hide();
			}
		}
		private void tmFadeOut_Tick(object sender, EventArgs e)
		{
			// Each tick lowers opacity by 0.15, so from 1 it goes 0.85, 0.70, 0.55, 0.40, 0.25 and
			// 0.10. The next tick finds 0.10 at or below 0.15, so it stops the timer and hides. It
			// calls base.Hide, since Hide with FadeOut on would only restart this timer.
			if (Opacity > 0.15) 
			{
				tmFadeOut.Enabled = false;
				Opacity -= 0.15;
				tmFadeOut.Enabled = true;
			} 
			else 
			{
				tmFadeOut.Enabled = false;
				this.DestroyShadows();				
				base.Hide();
			}
		}
		/// <summary>
		/// Stops all three timers first, so a new Show cancels any pending countdown or fade-out.
		/// Without FadeIn, opacity jumps to 1 and the countdown starts at once. A DisplayTime of 0
		/// or less leaves the hint shown until it is hidden.
		/// </summary>
		protected void DoFadeIn()
		{
			tmFadeIn.Stop();
			tmDisplayTime.Stop();
			tmFadeOut.Stop();
			if (_FadeIn) 
			{
				tmFadeIn.Start();
				return;
			} 
			if (_DisplayTime > 0) 
			{
				tmDisplayTime.Interval = _DisplayTime;
				tmDisplayTime.Enabled = true;
			}						
			if (Opacity < 1) Opacity = 1;			
		}
		protected void DoFadeOut()
		{
			if (_FadeOut) tmFadeOut.Start();
		}
		#endregion
		#region properties
		[Category("Appearance"), Browsable(true)]
		public bool HasBorder 
		{
			get { return _HasBorder; }
			set 
			{ 
				if (_HasBorder == value) return;
				_HasBorder = value;
				Refresh();
			}
		}
		[Category("Appearance"), Browsable(true)]
		public Color BorderColor 
		{
			get { return _BorderColor; }
			set 
			{
				if (_BorderColor == value) return;
				_BorderColor = value;
				Refresh();
			}
		}
		[Category("Appearance"), Browsable(true)]
		public bool HasShadow 
		{
			get { return _HasShadow; }
			set 
			{ 
				if (_HasShadow == value) return;
				_HasShadow = value;
				this.UpdateShadows();
			}
		}
		[Category("Appearance"), Browsable(true)]
		public bool FadeIn
		{
			get { return _FadeIn; }
			set 
			{ 
				if (_FadeIn == value) return;
				_FadeIn = value;
			}
		}
		[Category("Appearance"), Browsable(true)]
		public bool FadeOut
		{
			get { return _FadeOut; }
			set 
			{ 
				if (_FadeOut == value) return;
				_FadeOut = value;
			}
		}
		[Category("Behavior"), Browsable(true), DefaultValue(4000)]
		public int DisplayTime
		{
			get { return _DisplayTime; }
			set 
			{ 
				if (_DisplayTime == value) return;
				_DisplayTime = value;
			}
		}
		[Category("Behavior"), Browsable(true), DefaultValue(50)]
		public int FadeInTime
		{
			get { return _FadeInTime; }
			set 
			{ 
				if (_FadeInTime == value) return;
				if (value < 10) value = 10;
				_FadeInTime = value;
				UpdateOpacityStep();
			}
		}
		public bool IsTopmost
		{
			get { return _IsTopmost; }
			set
			{
				if (_IsTopmost == value) return;
				_IsTopmost = value;
			}
		}
		/// <summary>
		/// True only for a hint that is not topmost and is overlapped by a visible window ahead of
		/// the IDE. A topmost hint is never reported as covered.
		/// </summary>
		public bool IsCovered
		{
			get
			{
				return (!IsTopmost) && IsHiddenByMainWindows();
			}
		}
		public int ShadowSize
		{
			get { return _ShadowSize; }
			set 
			{
				if (value < 1) value = 1;
				_ShadowSize = value; 
			}
		} 
		[Browsable(false)]
		protected ArrayList Shadows 
		{
			get 
			{
				// Created on first access. DestroyShadows, however, passes the raw field, which is
				// null if Shadows was never read.
				if (_Shadows == null) _Shadows = new ArrayList();
				return _Shadows;
			}
		}
		#endregion		
	}
	public class DescriptionHint : HintWindowBase
	{
		private string _Hint;
		private int _MaxWidth;
		private int _BorderValue;
		public DescriptionHint() : base()
		{
			InitializeComponent();
			_Hint = "";			
			_BorderValue = 4;
		}
		private void InitializeComponent() 
		{
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(280, 248);
			this.Name = "DescriptionHint";
			this.Paint += new        System.Windows.Forms.PaintEventHandler(this.DescriptionHint_Paint);
		}
		private void DescriptionHint_Paint(object sender, PaintEventArgs e)
		{
			CharacterRange[] r = new CharacterRange[1] {new CharacterRange(0, _Hint.Length)};
			StringFormat f = GetStringFormat();
			Color borderColor = Color.FromArgb(215, 214, 147);
			Pen borderPen = new Pen(borderColor);
			Brush textBrush = new SolidBrush(ForeColor);
			e.Graphics.DrawRectangle(borderPen, 0, 0, Size.Width - 1, Size.Height - 1);
			e.Graphics.DrawString(_Hint, Font, textBrush, new Rectangle(1, _BorderValue, Size.Width, Size.Height - 2 * _BorderValue), f);
		}
		/// <summary>
		/// An empty hint gives a 10 by 10 window. Otherwise the text is measured wrapped to
		/// MaxWidth, and twice _BorderValue is added to the height. For example, a text measured at
		/// 200 by 30 gives a 200 by 38 window.
		/// </summary>
		private void CalculateSize()
		{
			if (_Hint.Length == 0) 
			{
				Size = new Size(10 ,10 );
				return;
			}
			StringFormat f = GetStringFormat();
			Graphics g = CreateGraphics();
			SizeF textSize = g.MeasureString(_Hint, Font, _MaxWidth, f);
			Size = new Size((int)textSize.Width, (int)textSize.Height + 2 * _BorderValue);
		}
		/// <summary>
		/// Used for both painting and measuring, so the two lay the text out the same way. Trailing
		/// spaces count toward the width, and LineLimit keeps only whole lines.
		/// </summary>
		private StringFormat GetStringFormat()
		{
			CharacterRange[] r = new CharacterRange[1] {new CharacterRange(0, _Hint.Length)};
			StringFormat f = new StringFormat();
			f.Alignment = StringAlignment.Near;
			f.LineAlignment = StringAlignment.Near;
			f.FormatFlags = StringFormatFlags.MeasureTrailingSpaces | StringFormatFlags.LineLimit;
			f.SetMeasurableCharacterRanges(r);
			return f;
		}
		public string Hint
		{
			get { return _Hint; }
			set 
			{ 
				// The size is recalculated only when the text changes. Setting MaxWidth alone does
				// not resize the window until Hint is next set to a different value.
				if (_Hint == value) return;
				_Hint = value;
				CalculateSize();
			}
		}
		public int MaxWidth
		{
			set 
			{
				if (_MaxWidth == value) return;
				_MaxWidth = value;
			}
			get { return _MaxWidth; }
		}
	}
}
