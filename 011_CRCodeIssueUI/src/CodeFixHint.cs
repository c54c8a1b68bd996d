using System;
using System.Text;
using System.Windows.Forms;
using DevExpress.SolriNex.Core;

namespace CR_CodeIssueUI
{
	/// <summary>
	/// The hint shown over an issue: the kind and message of each issue at that place, one a line.
	/// CodeFixHintManager places and hides it; NavigateDirection tells that it is being moved from
	/// issue to issue, while the editor scrolls under it.
	/// </summary>
	public class CodeFixHint : MessageHintBase
	{
		private readonly CodeIssue[] _Issues;
		private NavigateDirection _NavigateDirection = NavigateDirection.None;

		public CodeFixHint(CodeIssue[] issues)
		{
			_Issues = issues == null ? new CodeIssue[0] : issues;
			StringBuilder text = new StringBuilder();
			foreach (CodeIssue issue in _Issues)
			{
				if (text.Length > 0)
					text.AppendLine();
				text.AppendFormat("{0}: {1}", issue.Type, issue.Message);
			}
			Text = text.ToString();
			BestLayout();
		}

		/// <summary>
		/// Hides the hint unless the mouse is over it.
		/// </summary>
		public void HideIfMouseNotInArea()
		{
			if (!Visible || Bounds.Contains(Cursor.Position))
				return;
			Hide();
		}

		public CodeIssue[] Issues
		{
			get { return _Issues; }
		}
		public NavigateDirection NavigateDirection
		{
			get { return _NavigateDirection; }
			set { _NavigateDirection = value; }
		}
	}
}
