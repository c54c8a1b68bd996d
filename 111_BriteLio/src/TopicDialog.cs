/*
 * A base form for small modal dialogs with one or more labelled text boxes. The constructor places
 * OK and Cancel on a fixed-size form. Each AddField call adds a label and a text box as the next
 * row, grows the form and moves both buttons below that row. ShowModal then reports whether the
 * dialog was closed with OK.
 */
using System.Drawing;
using System.Windows.Forms;

namespace BriteLio
{
	/// <summary>
	/// The user guide's small dialogs in their plainest form: a labelled text box a value, OK and
	/// Cancel.
	/// </summary>
	public class TopicDialog : Form
	{
		int _Rows;
		Button _OK;
		Button _Cancel;

		protected TopicDialog(string caption)
		{
			Text = caption;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterParent;
			MinimizeBox = false;
			MaximizeBox = false;
			ShowInTaskbar = false;
			_OK = new Button();
			_OK.Text = "OK";
			_OK.DialogResult = DialogResult.OK;
			_Cancel = new Button();
			_Cancel.Text = "Cancel";
			_Cancel.DialogResult = DialogResult.Cancel;
			Controls.Add(_OK);
			Controls.Add(_Cancel);
			AcceptButton = _OK;
			CancelButton = _Cancel;
			ClientSize = new Size(360, 44);
			_OK.Location = new Point(192, 12);
			_Cancel.Location = new Point(276, 12);
		}

		protected TextBox AddField(string label, string value)
		{
			// Rows are 28 pixels apart, starting at 12. The second field sits at 40, so its label
			// is at 43, the buttons move to 80 and the client height becomes 112.
			int top = 12 + _Rows * 28;
			_Rows++;
			Label caption = new Label();
			caption.Text = label;
			caption.AutoSize = true;
			caption.Location = new Point(12, top + 3);
			TextBox box = new TextBox();
			box.Text = value;
			box.Location = new Point(100, top);
			box.Width = 248;
			Controls.Add(caption);
			Controls.Add(box);
			ClientSize = new Size(360, top + 72);
			_OK.Top = top + 40;
			_Cancel.Top = top + 40;
			return box;
		}

		protected bool ShowModal()
		{
			return ShowDialog() == DialogResult.OK;
		}
	}
}
