/*
 * Adapts one code issue and its text view to the hint interface, passing showing and hiding on to
 * CodeFixHintManager.
 */
using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;

namespace CR_CodeIssueUI{
	public class ViewIssueHint: ICodeIssueHint {
		private CodeIssue _ActiveIssue;
		private TextView _TextView;

		/// <summary>
		/// Both fields stay null unless the view is non-null and the issue is a CodeIssue.
		/// </summary>
		public ViewIssueHint(TextView textView, BaseCodeIssue issue) {
			CodeIssue codeIssue = issue as CodeIssue;
			if ((textView == null) || (codeIssue == null)) {
				return;
			}

			_TextView = textView;
			_ActiveIssue = codeIssue;
		}
		public void Close() {
			_ActiveIssue = null;
			CodeFixHintManager.HideHint();
		}
		/// <summary>
		/// Uses the view stored at construction, not the argument.
		/// </summary>
		public void ShowHint(TextView view) {
			CodeFixHintManager.ShowCodeFixHintViewBar(_ActiveIssue, _TextView);
		}
	}
}
