/*
 * Provides a tooltip window that sizes itself to its Information text and paints it on the system
 * info background with a blended outline. The font comes from the hint settings at construction.
 * Setting Information measures the text and resizes the window, and OnPaint draws it at the left
 * and top margins.
 */
using System.Drawing;
using System.Windows.Forms;
using DevExpress.SolriNex.Core;

namespace DevExpress.SolriNex.Core
{
	public class FrmTooltipWindow : BillboardWindow
	{
		private string _Information;

		/// <summary>
		/// The width adds the left and right margins plus 4, and the height adds the top and bottom
		/// margins. Example: text 100x15 gives a 110x20 window.
		/// </summary>
		private int INT_TopMargin = 2;
		private int INT_BottomMargin = 3;
		private int INT_LeftMargin = 2;
		private int INT_RightMargin = 4;

		public FrmTooltipWindow()
		{
			this.Font = new Font(SolriNex.Hints.Settings.ToolTipFontName, (float)SolriNex.Hints.Settings.ToolTipFontSize, SolriNex.Hints.Settings.ToolTipFontStyle);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			Rectangle interiorRect = this.ClientRectangle;
			e.Graphics.FillRectangle(SystemBrushes.Info, interiorRect);
			// Shrunk by one pixel because DrawRectangle covers width+1 by height+1 pixels, which
			// keeps the right and bottom edges inside the client area.
			interiorRect.Width -= 1;
			interiorRect.Height -= 1;
			using (Pen penOutline = new Pen(SolriNex.Color.Blend(SystemColors.WindowFrame, SystemColors.Info)))
				e.Graphics.DrawRectangle(penOutline, interiorRect);
			e.Graphics.DrawString(_Information, this.Font, System.Drawing.SystemBrushes.WindowText, (float)INT_LeftMargin, (float)INT_TopMargin);
		}
		public string Information
		{
			get { return _Information; }
			set
			{
				// An unchanged value skips remeasuring; a null value leaves the size as it was.
				if (_Information == value) return;
				_Information = value;
				if (_Information != null)
				{
					// Reading Handle creates the window handle if it does not exist yet, so
					// measuring works before the tooltip is shown.
					using (Graphics gr = Graphics.FromHwnd(this.Handle))
					{
						SizeF size = SolriNex.Graphics.MeasureString(gr, _Information, this.Font);
						this.Size = new Size((int)size.Width + INT_LeftMargin + INT_RightMargin + 4, (int)size.Height + INT_TopMargin + INT_BottomMargin);
					}
				}
			}
		}
	}
}
