using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.SolriNex.Core;

namespace DevExpress.SolriNex.PlugInCore
{
	/// <summary>
	/// The small window that stands in for a suspended text change: Resume brings the changes back
	/// where they were left, Cancel stops them.
	/// </summary>
	public class ResumeDialog : MessageHintBase
	{
		const string STR_Text = "The text changes are suspended.";
		Button _ResumeButton;
		Button _CancelButton;

		public event EventHandler Resumed;
		public event EventHandler Canceled;

		public ResumeDialog()
		{
			HasBorder = true;
			HasShadow = true;
			IsDragableByMouse = true;
			Text = STR_Text;
			_ResumeButton = CreateButton("Resume", new EventHandler(ResumeButton_Click));
			_CancelButton = CreateButton("Cancel", new EventHandler(CancelButton_Click));
			BestLayout();
		}

		Button CreateButton(string caption, EventHandler click)
		{
			Button result = new Button();
			result.Text = caption;
			result.AutoSize = true;
			result.Click += click;
			Controls.Add(result);
			return result;
		}

		/// <summary>
		/// The text above, the two buttons in a row below it.
		/// </summary>
		public override void BestLayout()
		{
			Size textSize;
			using (Graphics g = CreateGraphics())
				textSize = g.MeasureString(Text, Font).ToSize();
			int top = INT_TextMargin + textSize.Height + INT_TextMargin;
			_ResumeButton.Location = new Point(INT_TextMargin, top);
			_CancelButton.Location = new Point(_ResumeButton.Right + INT_TextMargin, top);
			int width = Math.Max(textSize.Width, _CancelButton.Right);
			ClientSize = new Size(width + 2 * INT_TextMargin, _CancelButton.Bottom + INT_TextMargin);
		}

		void ResumeButton_Click(object sender, EventArgs e)
		{
			if (Resumed != null)
				Resumed(this, EventArgs.Empty);
		}

		void CancelButton_Click(object sender, EventArgs e)
		{
			if (Canceled != null)
				Canceled(this, EventArgs.Empty);
			Close();
		}
	}
}
