using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.SolriNex.UserControls
{
	/// <summary>
	/// A double-buffered panel on an options page that a Paint handler draws a preview in; a one
	/// pixel border of BorderColor is drawn over what the handler painted.
	/// </summary>
	public class PreviewPanel : Panel
	{
		Color _BorderColor = SystemColors.ControlDark;

		public PreviewPanel()
		{
			SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			using (Pen pen = new Pen(_BorderColor))
				e.Graphics.DrawRectangle(pen, 0, 0, Width - 1, Height - 1);
		}

		public Color BorderColor
		{
			get { return _BorderColor; }
			set
			{
				_BorderColor = value;
				Invalidate();
			}
		}
	}
}
