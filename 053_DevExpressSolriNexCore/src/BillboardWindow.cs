using System.Windows.Forms;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// A borderless window that stays on top and shows without taking the focus from the editor,
	/// such as a tooltip; subclasses paint its content.
	/// </summary>
	public class BillboardWindow : Form
	{
		public BillboardWindow()
		{
			FormBorderStyle = FormBorderStyle.None;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.Manual;
			TopMost = true;
			SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint, true);
		}

		protected override bool ShowWithoutActivation
		{
			get { return true; }
		}
	}
}
