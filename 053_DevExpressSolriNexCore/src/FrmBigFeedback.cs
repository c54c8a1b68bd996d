/*
 * Shows a borderless, click-through, topmost window shaped like the form's text, drawn as a
 * rotated outline that is sized to fit the target window's client area and centred over it. Show
 * runs the steps in order: CalculateSize picks the font and form size, CalculateRegion turns the
 * text into the window region, and CalculateLocation places the form. The hide timer or the
 * VisualStudioDeactivated event then closes the form. The appearance values come from
 * SolriNex.Hints.Settings.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using DevExpress.SolriNex.Win32;

namespace DevExpress.SolriNex.Core
{
	public class  FrmBigFeedback : Form
	{
		#region Win32 Constants

		/// <summary>
		/// Answering WM_NCHITTEST with HTTRANSPARENT makes mouse input go to the window beneath
		/// this one.
		/// </summary>
		const int WM_NCHITTEST  = 0x0084;
		const int HTTRANSPARENT = (-1);

		#endregion 
		#region Private Declarations

		/// <summary>
		/// CalculateSize sets these, and CalculateRegion and CalculateLocation read them. They stay
		/// zero until a size has been calculated.
		/// </summary>
		int					_FormWidth;
		int					_FormHeight;
		int					_FontSize;
		GraphicsPath		_GraphicsPath;
		HWND				_TargetWindowHandle;

		private System.Windows.Forms.Timer _HideFeedbackTimer;

		#endregion

		#region Construction And Destruction

		public FrmBigFeedback()
		{
			InitializeComponent();
			BackColor = SolriNex.Hints.Settings.FeedbackFillColor;
			_HideFeedbackTimer = new System.Windows.Forms.Timer();
			_HideFeedbackTimer.Enabled = false;
			// The timer starts only in Show, so the form closes FeedbackDisplayTime milliseconds
			// after it appears.
			_HideFeedbackTimer.Interval = SolriNex.Hints.Settings.FeedbackDisplayTime;
			_HideFeedbackTimer.Tick += new EventHandler(HideFeedbackTimer_Tick);
			EventNexus.VisualStudioDeactivated += new DefaultHandler(EventNexus_VisualStudioDeactivated);
		}

		protected override void WndProc(ref Message m) 
		{
			// This is a trick to make this window pass-through
			if (m.Msg == WM_NCHITTEST)
			{
				m.Result = new IntPtr(HTTRANSPARENT);
				return;
			}
			base.WndProc (ref m);
		}

		protected override void Dispose(bool disposing)
		{
			// Unhooking the handler stops a closed form from staying referenced by the event.
			EventNexus.VisualStudioDeactivated -= new DefaultHandler(EventNexus_VisualStudioDeactivated);
			if (_GraphicsPath != null)
				_GraphicsPath.Dispose();
			base.Dispose (disposing);
		}
		#endregion

		#region Windows Forms Designer generated code

		private void InitializeComponent()
		{
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.Color.PaleGreen;
			this.ClientSize = new System.Drawing.Size(114, 119);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Name = "FrmBigFeedback";
			this.ShowInTaskbar = false;
			this.Paint += new System.Windows.Forms.PaintEventHandler(this.FrmBigFeedback_Paint);

		}
		#endregion

		private void CalculateSize()
		{
			CalculateSize(1.0f);
		}

		private void CalculateSize(double targetPercentage)
		{
			if (this.Text == "" || this.Text == null || _TargetWindowHandle == HWND.Empty)
				return;
			RECT targetRect = _TargetWindowHandle.ClientRect;
			int targetWidth = (int)Math.Round(targetRect.Width * targetPercentage);
			int targetHeight = (int)Math.Round(_TargetWindowHandle.ClientRect.Height * targetPercentage);
			// The target size is the client size times targetPercentage, capped by
			// FeedbackMaxWidth and FeedbackMaxHeight.
			if (targetWidth > SolriNex.Hints.Settings.FeedbackMaxWidth)
				targetWidth = SolriNex.Hints.Settings.FeedbackMaxWidth;
			if (targetHeight > SolriNex.Hints.Settings.FeedbackMaxHeight)
				targetHeight = SolriNex.Hints.Settings.FeedbackMaxHeight;

			using (GraphicsPath storagePath = new GraphicsPath())
			{
				Matrix rotationMatrix = new Matrix();
				rotationMatrix.Rotate((float)SolriNex.Hints.Settings.FeedbackRotationAngle);

				double initialFontSize = 100;
				int loopCount = 0;
				StringFormat storageFormat = new StringFormat();
				storageFormat.Alignment = StringAlignment.Center;
				storageFormat.LineAlignment = StringAlignment.Center;
				Rectangle layoutRectangle = new Rectangle(0, 0, 9999, 9999);
				// Each pass measures the rotated text path, and the smaller relative gap, for
				// width or for height, picks the next step. For example, a 400 target with a 200
				// path gives growth 1.0, so the size doubles, while a 420 path gives about -0.05.
				while (true)
				{
					loopCount += 1;
					storagePath.Reset();
					Font storageFont = new Font(SolriNex.Hints.Settings.FeedbackFontName, (float)(int)Math.Ceiling(initialFontSize), SolriNex.Hints.Settings.FeedbackFontStyle);
					storagePath.AddString(this.Text, storageFont.FontFamily, (int)SolriNex.Hints.Settings.FeedbackFontStyle, (float)initialFontSize, layoutRectangle, storageFormat);
					storagePath.Transform(rotationMatrix);
					SizeF pathSize = storagePath.GetBounds().Size;
					storageFont.Dispose();
					float widthDifference = (targetWidth - pathSize.Width) / pathSize.Width;
					float heightDifference = (targetHeight - pathSize.Height) / pathSize.Height;
					float requiredGrowth = 0;
					if (widthDifference < heightDifference)
						requiredGrowth = widthDifference;
					else
						requiredGrowth = heightDifference;
					// Text that is too large shrinks by 5% per pass. At the 100th pass the test
					// below ends the loop with the size reached.
					if (requiredGrowth < 0)
					{
						initialFontSize *= 0.95;
						if (loopCount < 100)
							continue;
					}
					// The loop stops once the text is within 5% of the target, and the form is
					// made 20% larger than the path to leave a margin.
					if (requiredGrowth < 0.05 || loopCount > 100)
					{
						_FormWidth = (int)Math.Ceiling(pathSize.Width * 1.2);
						_FormHeight = (int)Math.Ceiling(pathSize.Height * 1.2);
						_FontSize = (int)Math.Floor(initialFontSize);
						break;
					}
					if (requiredGrowth < 0.1)
						initialFontSize *= 1.1;
					else if (requiredGrowth < 0.5)
						initialFontSize *= 1.25;
					else if (requiredGrowth < 0.75)
						initialFontSize *= 1.50;
					else
						initialFontSize *= 2.0;
				}
			}
			this.Size = new Size(_FormWidth, _FormHeight);
		}

		private void RotatePathAroundCenter(GraphicsPath graphicsPath, float angle)
		{
			RectangleF bounds = graphicsPath.GetBounds();
			float centerX = (float)((bounds.Left + bounds.Right) / 2);
			float centerY = (float)((bounds.Top + bounds.Bottom) / 2);
			Matrix rotationMatrix = new Matrix();
			rotationMatrix.RotateAt(angle, new PointF(centerX, centerY));
			graphicsPath.Transform(rotationMatrix);
		}

		private void CalculateRegion()
		{
			// A new path is built on every call. The finally block still applies it as the region
			// when _FontSize is zero and nothing was added.
			_GraphicsPath = new GraphicsPath();
			try
			{
				if (_FontSize <= 0)
					return;
				Font font = new Font(SolriNex.Hints.Settings.FeedbackFontName, _FontSize, SolriNex.Hints.Settings.FeedbackFontStyle);
				StringFormat format = new StringFormat();
				format.Alignment = StringAlignment.Center;
				format.LineAlignment = StringAlignment.Center;
				// The text is centred in a form-sized rectangle and then rotated about its own
				// centre, so the outline stays centred in the form.
				_GraphicsPath.AddString(this.Text, font.FontFamily, (int)SolriNex.Hints.Settings.FeedbackFontStyle, _FontSize, new RectangleF(0, 0, _FormWidth, _FormHeight), format);
				RotatePathAroundCenter(_GraphicsPath, (float)SolriNex.Hints.Settings.FeedbackRotationAngle);
			}
			finally
			{
				this.Region = new Region(_GraphicsPath);
			}
		}

		public void CalculateLocation()
		{
			if (_TargetWindowHandle == HWND.Empty)
				return;
			RECT targetRect = _TargetWindowHandle.ClientRect;
			// Centres the form in client coordinates and then converts the point to screen
			// coordinates. For example, a 500x300 client at 0,0 with a 120x60 form gives the point
			// (190,120).
			int centerX = targetRect.Left + ((targetRect.Width / 2) - (_FormWidth / 2));
			int centerY = targetRect.Top + ((targetRect.Height / 2) - (_FormHeight / 2));
			Point location = new Point(centerX, centerY);
			location = NativeMethods.ClientToScreen(_TargetWindowHandle, location);
			this.Location = new Point(location.X, location.Y);
		}

		private void ShowWindow(IWin32Window window, Point position)
		{
			// HWND_TOPMOST together with SWP_NOACTIVATE puts the form above other windows without
			// taking focus.
			NativeMethods.SetWindowPos(window
								, Constants.HWND_TOPMOST
								, position.X
								, position.Y
								, 0
								, 0
								, WindowPosFlags.SWP_SHOWWINDOW // Display the window
								| WindowPosFlags.SWP_NOSIZE // Retain the current size (ignores the cx and cy parameters)
								| WindowPosFlags.SWP_NOACTIVATE // Do not activate the window
								);
		}

		public void Show()
		{
			CalculateSize();
			CalculateRegion();
			CalculateLocation();
			// FeedbackOpacity is read as a percentage, so a value of 80 becomes 0.8.
			Opacity = SolriNex.Hints.Settings.FeedbackOpacity / 100d;
			ShowWindow(this, this.Location);
			_HideFeedbackTimer.Enabled = true;
		}

		private void HideFeedbackTimer_Tick(object sender, EventArgs e)
		{
			this.Close();
		}

		private void FrmBigFeedback_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			Pen p = new Pen(SolriNex.Hints.Settings.FeedbackBorderColor, 3);
			e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
			// Traces the region's text outline with a 3-pixel pen.
			e.Graphics.DrawPath(p, _GraphicsPath);
			p.Dispose();
		}

		public HWND TargetWindowHandle
		{
			get { return _TargetWindowHandle; }
			set
			{
				if (_TargetWindowHandle == value)
					return;
				_TargetWindowHandle = value;
			}
		}

		private void EventNexus_VisualStudioDeactivated()
		{
			this.Close();
		}
	}
}
