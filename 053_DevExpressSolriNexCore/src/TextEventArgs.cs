using System;
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// A change of a document's text: the range that was deleted and the range the inserted text
	/// now takes (an empty range for the part a change does not have).
	/// </summary>
	public class TextChangedEventArgs : EventArgs
	{
		private TextDocument _TextDocument;
		private TextChangeType _ChangeType;
		private SourceRange _Deletion;
		private SourceRange _Insertion;

		public TextChangedEventArgs(TextDocument textDocument, SourceRange deletion, SourceRange insertion)
		{
			_TextDocument = textDocument;
			_Deletion = deletion;
			_Insertion = insertion;
			bool deleted = !deletion.IsEmpty && !deletion.IsPoint;
			bool inserted = !insertion.IsEmpty && !insertion.IsPoint;
			if (deleted && inserted)
				_ChangeType = TextChangeType.Replacement;
			else if (deleted)
				_ChangeType = TextChangeType.Deletion;
			else if (inserted)
				_ChangeType = TextChangeType.Insertion;
			else
				_ChangeType = TextChangeType.None;
		}

		public TextDocument TextDocument
		{
			get { return _TextDocument; }
		}
		public TextChangeType ChangeType
		{
			get { return _ChangeType; }
		}
		public SourceRange Deletion
		{
			get { return _Deletion; }
		}
		public SourceRange Insertion
		{
			get { return _Insertion; }
		}
	}

	/// <summary>
	/// The host commits the changes typed into a range of a document (on a new line, a save, a
	/// lost focus ...).
	/// </summary>
	public class TextChangeCommitEventArgs : EventArgs
	{
		private TextCommitFlags _Flags;
		private SourceRange _Range;

		public TextChangeCommitEventArgs(TextCommitFlags flags, SourceRange range)
		{
			_Flags = flags;
			_Range = range;
		}

		public TextCommitFlags Flags
		{
			get { return _Flags; }
		}
		public SourceRange Range
		{
			get { return _Range; }
		}
	}

	public class TextDocumentEventArgs : EventArgs
	{
		private TextDocument _TextDocument;

		public TextDocumentEventArgs(TextDocument textDocument)
		{
			_TextDocument = textDocument;
		}

		public TextDocument TextDocument
		{
			get { return _TextDocument; }
		}
	}

	public class TextViewEventArgs : EventArgs
	{
		private TextView _TextView;

		public TextViewEventArgs(TextView textView)
		{
			_TextView = textView;
		}

		public TextView TextView
		{
			get { return _TextView; }
		}
	}

	public class TextFieldEventArgs : EventArgs
	{
		private TextField _TextField;

		public TextFieldEventArgs(TextField textField)
		{
			_TextField = textField;
		}

		public TextField TextField
		{
			get { return _TextField; }
		}
	}

	/// <summary>
	/// The selection of a view changed from OldSelection to NewSelection. One object is filled for
	/// each change (SetValues) and emptied after it (ClearValues).
	/// </summary>
	public class SelectionChangedEventArgs : EventArgs
	{
		private TextView _TextView;
		private SourceRange _OldSelection;
		private SourceRange _NewSelection;
		private bool _AnchorIsAtStart;
		private SelectionChangedReason _Reason;

		public void SetValues(TextView textView, SourceRange oldSelection, SourceRange newSelection, bool anchorIsAtStart, SelectionChangedReason reason)
		{
			_TextView = textView;
			_OldSelection = oldSelection;
			_NewSelection = newSelection;
			_AnchorIsAtStart = anchorIsAtStart;
			_Reason = reason;
		}
		public void ClearValues()
		{
			SetValues(null, SourceRange.Empty, SourceRange.Empty, false, SelectionChangedReason.Unknown);
		}

		public TextView TextView
		{
			get { return _TextView; }
		}
		public SourceRange OldSelection
		{
			get { return _OldSelection; }
		}
		public SourceRange NewSelection
		{
			get { return _NewSelection; }
		}
		public bool AnchorIsAtStart
		{
			get { return _AnchorIsAtStart; }
		}
		public SelectionChangedReason Reason
		{
			get { return _Reason; }
		}
	}
}
