using System;
using System.Collections.Generic;
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The code issues of one file once its check ends: the issues it had before and the ones
	/// found now; WasAborted when the check was cut short.
	/// </summary>
	public class CodeIssuesCheckedEventArgs : EventArgs
	{
		readonly ChangeDescriptorItem _ChangeItem;
		readonly IEnumerable<CodeIssue> _OldCodeIssues;
		readonly IEnumerable<CodeIssue> _NewCodeIssues;
		readonly bool _WasAborted;

		public CodeIssuesCheckedEventArgs(ChangeDescriptorItem changeItem, IEnumerable<CodeIssue> oldCodeIssues, IEnumerable<CodeIssue> newCodeIssues, bool wasAborted)
		{
			_ChangeItem = changeItem;
			_OldCodeIssues = oldCodeIssues;
			_NewCodeIssues = newCodeIssues;
			_WasAborted = wasAborted;
		}

		public ChangeDescriptorItem ChangeItem
		{
			get { return _ChangeItem; }
		}
		public SourceFile FileNode
		{
			get { return _ChangeItem == null ? null : _ChangeItem.FileNode; }
		}
		public IEnumerable<CodeIssue> OldCodeIssues
		{
			get { return _OldCodeIssues; }
		}
		public IEnumerable<CodeIssue> NewCodeIssues
		{
			get { return _NewCodeIssues; }
		}
		public bool WasAborted
		{
			get { return _WasAborted; }
		}
	}
}
