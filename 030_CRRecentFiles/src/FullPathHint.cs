/*
 * A hint window that shows one line of text in a label, sizes itself around that label and draws a
 * thin frame around its edge. The constructor and the Hint setter both resize the window, and the
 * paint handler draws the frame at the current size.
 */
using System.Drawing;
using System.Windows.Forms;

namespace CR_RecentFiles
{
	/// <summary>
	/// Hint window that displays a file's full path.
	/// </summary>
	public class FullPathHint : DevExpress.SolriNex.Core.HintWindowBase
	{
		private System.Windows.Forms.Label lblHint;
		public FullPathHint() : this(string.Empty){}
		public FullPathHint(string hint)
		{
			InitializeComponent();
			lblHint.Text = hint;
			// The label sits at (2,1), so adding 4 and 2 leaves a margin of 2 pixels on each side
			// and 1 pixel above and below, e.g. a 36x16 label gives a 40x18 window.
			Size = new Size(lblHint.Size.Width + 4, lblHint.Size.Height + 2);
		}

		#region Component Designer generated code
		private void InitializeComponent()
		{
			lblHint = new System.Windows.Forms.Label();
			SuspendLayout();
			// 
			// lblHint
			// 
			lblHint.AutoSize = true;
			lblHint.Location = new System.Drawing.Point(2, 1);
			lblHint.Name = "lblHint";
			lblHint.Size = new System.Drawing.Size(36, 16);
			lblHint.TabIndex = 0;
			lblHint.Text = "lblHint";
			lblHint.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// FullPathHint
			//       
			AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			ClientSize = new System.Drawing.Size(208, 248);
			Controls.Add(lblHint);
			Name = "FullPathHint";
			Paint += new System.Windows.Forms.PaintEventHandler(FullPathHint_Paint);
			ResumeLayout(false);
		}
		#endregion

		private void FullPathHint_Paint(object sender, PaintEventArgs e)
		{
			using(Pen p = new Pen(Color.FromArgb(215, 214, 147)))
			{
                // The width and height are reduced by one because DrawRectangle includes its end
                // pixel, so a 40x18 window gets a frame whose last edge is at 39,17.
                e.Graphics.DrawRectangle(p, 0, 0, Size.Width - 1, Size.Height - 1);
			}
		}

		public string Hint
		{
			get{return lblHint.Text;}
			set
			{
				// A null value is treated as empty, and unchanged text returns early without
				// resizing.
				if(value == null)
					value = string.Empty;
				if(lblHint.Text == value)
					return;

				lblHint.Text = value;
				Size = new Size(lblHint.Size.Width + 4, lblHint.Size.Height + 2); 
			}
		}
	}
}
