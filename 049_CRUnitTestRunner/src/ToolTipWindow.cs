/*
 * Shows a hint balloon holding a text label: a rounded box whose tail tip sits at the given screen
 * location, with the box above and to its right. The constructor measures the text, caps the label
 * width to the working area and parks the window off screen. The shape is built only on first
 * show, and the window unsubscribes and closes itself when the IDE is deactivated or the editor
 * scrolls.
 */
using DevExpress.SolriNex.Core;

using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;


namespace CR_UnitTestRunner
{
	public class ToolTipWindow : HintWindowBase
	{
		private const int INT_TextPadding = 10;

		private int _LineLength = 50;
		private int _LineBottom;
		private Point _Location;
		private Point _TargetPoint;

		DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl lText;

		private GraphicsPath _Path;

		public ToolTipWindow(string text, Point location)
		{
			InitializeComponent();

			Visible = false;
			using (Graphics g = CreateGraphics())
			{
				SizeF size = g.MeasureString(text, lText.Font);
				lText.Height = (int)size.Height;
			}
			lText.Text = text;
			Rectangle bounds = Screen.GetWorkingArea(location);
			// Width is limited to the distance from the location to the working area's right edge,
			// less 70 px; a height of 0 leaves the height unlimited.
			lText.MaximumSize = new Size(bounds.Location.X + bounds.Width - location.X - 70, 0);
			_Location = location;
			Left = -9999;
			Top = -9999;

			EventNexus.VisualStudioDeactivated += EventNexus_VisualStudioDeactivated;
			EventNexus.EditorScrolled += EventNexus_EditorScrolled;
		}

		private void InitializeComponent() {
			this.lText = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
			base.SuspendLayout();
			this.lText.AllowHtmlString = true;
			this.lText.Appearance.Font = new System.Drawing.Font("Times New Roman", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, (byte)204);
			this.lText.Appearance.Options.UseFont = true;
			this.lText.Location = new System.Drawing.Point(0, 0);
			this.lText.Margin = new System.Windows.Forms.Padding(0);
			this.lText.Name = "lText";
			this.lText.Size = new System.Drawing.Size(6, 15);
			this.lText.TabIndex = 0;
			this.lText.Text = "1";
			this.AutoValidate = System.Windows.Forms.AutoValidate.Disable;
			this.BackColor = System.Drawing.Color.FromArgb(255, 255, 239);
			base.ClientSize = new System.Drawing.Size(100, 51);
			base.Controls.Add(this.lText);
			base.DisplayTime = 0;
			base.FadeIn = true;
			base.FadeInTime = 100;
			this.Name = "ToolTipWindow";
			base.ResumeLayout(false);
			base.PerformLayout();
		}

		/// <summary>
		/// Example: a 200×20 label gives a 220×40 box and a tail area of 220/3.5 = 62, capped to
		/// 50, making a 270×40 window with its bottom-left corner at the location. If that crosses
		/// the top of the working area, the window moves down and the tip moves up by the same
		/// amount, keeping the tip on the location.
		/// </summary>
		private void InitWindow()
		{
			// A location of (0,0) counts as empty, so it skips layout and the window stays off
			// screen.
			if (_Location.IsEmpty)
			{
				return;
			}
			Size textSize = lText.Size;
			Size childWindowSize = new Size(textSize.Width + (INT_TextPadding * 2), lText.Size.Height + (INT_TextPadding * 2));
			_LineLength = (int)(childWindowSize.Width / 3.5);
			if (_LineLength > 50)
			{
				_LineLength = 50;
			}
			int width = childWindowSize.Width + _LineLength;
			int height = childWindowSize.Height + _LineBottom;
			lText.Visible = false;
			Left = _Location.X;
			Top = _Location.Y - height;
			this._TargetPoint = new Point(0, height);
			Rectangle bounds = Screen.GetWorkingArea(Location);
			if (Top < bounds.Top)
			{
				_TargetPoint.Y += Top - bounds.Top;
				Top = bounds.Top;
			}
			Region = GetRegion(width, height);
			Visible = true;
			lText.Visible = true;
		}

		/// <summary>
		/// Also resizes the window and places the label. The clockwise outline uses 12 px corner
		/// arcs, and the tail leaves the box's left side between one half and two thirds of its
		/// height. The path is kept so OnPaint can stroke it.
		/// </summary>
		private Region GetRegion(int width, int height)
		{
			Width = width;
			Height = height;
			lText.Left = _LineLength + INT_TextPadding;
			lText.Top = INT_TextPadding;
			int h = height - _LineBottom;
			int h1 = h / 2;
			int h2 = h / 6;
			int h3 = height - _LineBottom;

			Point targetPoint = _TargetPoint;

			Point lineStart = new Point(_LineLength, h1);
			Point lineLeftEnd = new Point(_LineLength, 12);
			Point lineTopStart = new Point(_LineLength + 6, 0);
			Point lineTopEnd = new Point(width - 12 + 1, 0);
			Point lineRightStart = new Point(width, 11);
			Point lineRightEnd = new Point(width, h3 - 12 + 1);
			Point lineBottomStart = new Point(width - 12 + 1, h3);
			Point lineBottomEnd = new Point(_LineLength + 12, h3);
			Point lineTargetStart = new Point(_LineLength, h3 - 12);
			Point lineTargetEnd = new Point(_LineLength, h1 + h2);

			System.Drawing.Drawing2D.GraphicsPath path = new System.Drawing.Drawing2D.GraphicsPath();
			path.AddLine(lineTopStart, lineTopEnd);
			path.AddArc(width - 12, 0, 12, 12, 270, 90);
			path.AddLine(lineRightStart, lineRightEnd);
			path.AddArc(width - 12, h3 - 12, 12, 12, 0, 90);
			path.AddLine(lineBottomStart, lineBottomEnd);
			path.AddArc(_LineLength, h3 - 12, 12, 12, 90, 90);
			path.AddLine(lineTargetStart, lineTargetEnd);
			path.AddLine(lineTargetEnd, targetPoint);
			path.AddLine(targetPoint, lineStart);
			path.AddLine(lineStart, lineLeftEnd);
			path.AddArc(_LineLength, 0, 12, 12, 180, 90);
			_Path = path;
			return new Region(path);
		}

		private void CloseWindow()
		{
			EventNexus.VisualStudioDeactivated -= EventNexus_VisualStudioDeactivated;
			EventNexus.EditorScrolled -= EventNexus_EditorScrolled;
			Close();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			if (_Path != null)
			{
				using (Pen pen = new Pen(Color.FromArgb(205, 177, 124)))
				{
					pen.Width = 2;
					e.Graphics.DrawPath(pen, _Path);
				}
			}
		}

		protected override CreateParams CreateParams
		{
			get
			{
				CreateParams cp = base.CreateParams;
				cp.ClassStyle |= 0x20000;
				return cp;
			}
		}

		protected override void OnShown(EventArgs e)
		{
			InitWindow();
			base.OnShown(e);
		}

		#region Event handling
		private void EventNexus_VisualStudioDeactivated()
		{
			CloseWindow();
		}

		private void EventNexus_EditorScrolled(EditorScrolledEventArgs ea)
		{
			CloseWindow();
		}

		#endregion
	}
}
