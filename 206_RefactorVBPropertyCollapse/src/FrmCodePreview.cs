using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;

namespace Refactor_VBPropertyCollapse
{
	/// <summary>
	/// The hint that shows the code of a folded pair, under its tile, in the editor's font and colours. It shows
	/// without taking the focus from the editor.
	/// </summary>
	public class FrmCodePreview : Form
	{
		public FrmCodePreview()
		{
			FormBorderStyle = FormBorderStyle.FixedSingle;
			ControlBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.Manual;
			TopMost = true;
		}
		protected override bool ShowWithoutActivation { get { return true; } }

		/// <summary>Shows the text of the range, from the line under its first line.</summary>
		public void ShowCodeHint(TextView textView, SourceRange range)
		{
			System.Windows.Forms.Label code = new System.Windows.Forms.Label();
			code.Text = textView.TextDocument.GetText(range);
			code.Font = SolriNex.VSSettings.Font;
			code.ForeColor = SolriNex.VSSettings.PlainText.ForegroundColor;
			code.BackColor = SolriNex.VSSettings.BackgroundColor;
			code.UseMnemonic = false;
			code.AutoSize = true;
			Controls.Add(code);
			ClientSize = code.PreferredSize;
			Point topLeft = textView.GetPoint(range.Start.Line, 1);
			Location = textView.ToScreenPoint(new Point(topLeft.X, topLeft.Y + textView.LineHeight));
			Show();
		}
	}
}
