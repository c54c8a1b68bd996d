using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.Interop.VSIP.Helpers;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.ZenmeRix.Interop;
using DevExpress.ZenmeRix.TextBuffers;
using DevExpress.ZenmeRix.Undo;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.TextManager.Interop;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// An open document that holds text: the host's text buffer (IVsTextLines) read and edited
	/// in lines and offsets that count from 1, with the views that show it, the parsed file node,
	/// the edit points and text fields placed in it. Every change of the buffer, made here or
	/// anywhere else, moves the points bound to the document, marks the file node as out of date
	/// (the next read of FileNode parses the text again) and is raised as EventNexus.TextChanged.
	/// </summary>
	public class TextDocument : Document, ITextBuffer, IDocument
	{
		private const string STR_TextDocument = "TextDocument";
		private TextLinesEventSink _LinesEvents;
		private SourceModelCache _SourceModelCache = new SourceModelCache();
		private DocumentParseState _ParseState = DocumentParseState.NotParsed;
		private object _ParseLock = new object();
		private List<EditPoint> _EditPoints = new List<EditPoint>();
		private bool _CanRestoreEditPoints = true;
		private TextFields _TextFields = new TextFields();
		private TextField _LastActiveField;
		private TextFieldTarget _TextFieldTarget;
		private TextFieldTarget _FinalTextFieldTarget;
		private bool _ClearFieldsOnExpanding = true;
		private Hashtable _InsertionPoints = new Hashtable();
		private Hashtable _FormattedInsertionPoints = new Hashtable();
		private ArrayList _QueuedEdits = new ArrayList();
		private TextView _LastActiveView;
		private bool _ViewsLocked;
		private DocumentHistorySlice _History = new DocumentHistorySlice();
		private bool _HistoryBound;
		private bool _ChangedOutsideHistory;
		private bool _HoldingFileNode;
		private ParserBase _Parser;

		/// <summary>
		/// An insertion (Range is a point) or a deletion kept until ApplyQueuedEdits.
		/// </summary>
		private class QueuedEdit
		{
			public SourceRange Range;
			public string Text;
			public QueuedEdit(SourceRange range, string text)
			{
				Range = range;
				Text = text;
			}
		}

		internal TextDocument(EnvDTE.Document doc)
			: base(doc)
		{
			IVsTextLines lines = VsTextLines;
			if (lines != null && TextLinesEventSink.SupportsEventSink(lines))
			{
				_LinesEvents = new TextLinesEventSink(lines);
				_LinesEvents.ChangeLineText += new ChangeTextLineEventHandler(ehChangeLineText);
				_LinesEvents.Advise();
			}
		}

		protected override void Dispose(bool aDisposing)
		{
			if (aDisposing)
			{
				if (Disposing != null)
					Disposing(new TextBufferDisposingEventArgs(this));
				if (_LinesEvents != null)
				{
					_LinesEvents.Dispose();
					_LinesEvents = null;
				}
				foreach (EditPoint point in _EditPoints.ToArray())
					point.Dispose();
				ClearInsertionPoints();
				_TextFields.Clear();
				_SourceModelCache.FileNode = null;
				_ParseState = DocumentParseState.Disposed;
			}
			base.Dispose(aDisposing);
		}

		#region Buffer
		private IVsTextLines Lines
		{
			get
			{
				IVsTextLines lines = VsTextLines;
				if (lines == null)
					throw new ObjectDisposedException(FullName, "The document holds no text buffer.");
				return lines;
			}
		}
		/// <summary>
		/// Each change of the buffer moves the points bound to this document and marks its text as
		/// changed since the last parse.
		/// </summary>
		private void ehChangeLineText(TextLineChange change, int last)
		{
			SourceRange oldRange = new SourceRange(change.iStartLine + 1, change.iStartIndex + 1, change.iOldEndLine + 1, change.iOldEndIndex + 1);
			TextChanged(oldRange, new SourcePoint(change.iNewEndLine + 1, change.iNewEndIndex + 1));
		}
		private void TextChanged(SourceRange oldRange, SourcePoint newEnd)
		{
			SourcePoint.MoveBoundPoints(this, oldRange, newEnd);
			_SourceModelCache.TextChanged = true;
			if (_ParseState != DocumentParseState.NotParsed)
				_ParseState = DocumentParseState.Stale;
			SourceRange deletion = oldRange.IsPoint ? SourceRange.Empty : oldRange;
			SourceRange insertion = newEnd == oldRange.Start ? SourceRange.Empty : new SourceRange(oldRange.Start, newEnd);
			bool engineParses = EngineParses;
			if (engineParses && _SourceModelCache.FileNode is SourceFile)
				RecordChange(deletion, insertion);
			else
				_ChangedOutsideHistory = true;
			bool holding = _HoldingFileNode;
			_HoldingFileNode = engineParses;
			try
			{
				EventNexus.OnTextChanged(new TextChangedEventArgs(this, deletion, insertion));
			}
			finally
			{
				_HoldingFileNode = holding;
			}
		}
		/// <summary>
		/// True while the incremental parser engine parses the documents in place of the core.
		/// </summary>
		private static bool EngineParses
		{
			get { return SolriNex.Interfaces != null && SolriNex.Interfaces.IncrementalParserEngine != null && SolriNex.Source != null && SolriNex.Source.ParsingSuspended; }
		}
		/// <summary>
		/// Keeps the file node over the text as it changes: bound to the history at the first
		/// change after its parse, its ranges follow the changes recorded since.
		/// </summary>
		private void RecordChange(SourceRange deletion, SourceRange insertion)
		{
			SourceFile file = (SourceFile)_SourceModelCache.FileNode;
			if (!_HistoryBound)
			{
				file.SetHistory(History, true);
				file.SetHistoryForRegions(History);
				_HistoryBound = true;
			}
			if (!deletion.IsEmpty)
				History.Delete(deletion);
			if (!insertion.IsEmpty)
				History.Insert(insertion);
		}
		/// <summary>
		/// The range of the text to its last character, as the code model counts a document: the
		/// file node of a parse ends one past it.
		/// </summary>
		SourceRange IDocument.Range
		{
			get
			{
				SourceRange range = Range;
				return new SourceRange(range.Start, new SourcePoint(range.End.Line, range.End.Offset - 1));
			}
		}
		/// <summary>
		/// The version of the text that the changes made now go to.
		/// </summary>
		public DocumentHistorySlice History
		{
			get
			{
				_History = _History.Latest;
				return _History;
			}
		}
		/// <summary>
		/// Replaces the text between two points (given either way round) and returns the range of
		/// the new text.
		/// </summary>
		private SourceRange Replace(SourcePoint start, SourcePoint end, string text)
		{
			if (text == null)
				text = string.Empty;
			SourceRange range = new SourceRange(start, end);
			SourcePoint top = range.Top;
			SourcePoint bottom = range.Bottom;
			TextSpan[] changed = new TextSpan[1];
			IntPtr buffer = Marshal.StringToCoTaskMemUni(text);
			try
			{
				int hr = Lines.ReplaceLines(top.Line - 1, top.Offset - 1, bottom.Line - 1, bottom.Offset - 1, buffer, text.Length, changed);
				Marshal.ThrowExceptionForHR(hr);
			}
			finally
			{
				Marshal.FreeCoTaskMem(buffer);
			}
			SourcePoint newEnd = new SourcePoint(changed[0].iEndLine + 1, changed[0].iEndIndex + 1);
			if (_LinesEvents == null || !_LinesEvents.IsAdvised)
				TextChanged(new SourceRange(top, bottom), newEnd);
			return new SourceRange(top, newEnd);
		}
		/// <summary>
		/// The host's text buffer that holds the document's text.
		/// </summary>
		public IVsTextLines VsTextLines
		{
			get { return DocData as IVsTextLines; }
		}
		internal IVsTextBuffer VsTextBuffer
		{
			get { return DocData as IVsTextBuffer; }
		}
		internal bool HasBuffer
		{
			get { return VsTextLines != null; }
		}
		public EnvDTE.TextDocument TextDocumentObject
		{
			get { return DocumentObject.Object(STR_TextDocument) as EnvDTE.TextDocument; }
		}
		/// <summary>
		/// The character position of a point in the buffer, counting from 0.
		/// </summary>
		internal int GetPosition(SourcePoint point)
		{
			int position;
			Marshal.ThrowExceptionForHR(Lines.GetPositionOfLineIndex(point.Line - 1, point.Offset - 1, out position));
			return position;
		}
		internal SourcePoint GetPoint(int position)
		{
			int line;
			int column;
			Marshal.ThrowExceptionForHR(Lines.GetLineIndexOfPosition(position, out line, out column));
			return new SourcePoint(line + 1, column + 1);
		}
		/// <summary>
		/// The number of characters other than white space before point.
		/// </summary>
		internal int CountNonWhiteSpace(SourcePoint point)
		{
			string text = GetText(new SourceRange(new SourcePoint(1, 1), point));
			int count = 0;
			foreach (char c in text)
				if (!Char.IsWhiteSpace(c))
					count++;
			return count;
		}
		/// <summary>
		/// The point that has count characters other than white space before it, and stands on the
		/// next such character (or at the end of the text).
		/// </summary>
		internal bool FindNonWhiteSpace(int count, out SourcePoint point)
		{
			point = SourcePoint.Empty;
			string text = Text;
			int index = 0;
			for (; index < text.Length; index++)
				if (!Char.IsWhiteSpace(text[index]))
				{
					if (count == 0)
						break;
					count--;
				}
			if (count > 0)
				return false;
			point = GetPoint(index);
			return true;
		}
		#endregion

		#region Text
		public string GetText(int startLine, int startOffset, int endLine, int endOffset)
		{
			return GetText(new SourceRange(startLine, startOffset, endLine, endOffset));
		}
		public string GetText(SourcePoint start, SourcePoint end)
		{
			return GetText(new SourceRange(start, end));
		}
		public string GetText(SourceRange range)
		{
			SourcePoint top = range.Top;
			SourcePoint bottom = range.Bottom;
			string text;
			Marshal.ThrowExceptionForHR(Lines.GetLineText(top.Line - 1, top.Offset - 1, bottom.Line - 1, bottom.Offset - 1, out text));
			return text;
		}
		/// <summary>
		/// The text of a line without its line break.
		/// </summary>
		public string GetText(int line)
		{
			return GetLine(line);
		}
		public string GetLine(int line)
		{
			return GetText(line, 1, line, GetLineLength(line) + 1);
		}
		public string[] GetLines(int startLine, int count)
		{
			string[] lines = new string[count];
			for (int i = 0; i < count; i++)
				lines[i] = GetLine(startLine + i);
			return lines;
		}
		public int GetLineLength(int line)
		{
			int length;
			Marshal.ThrowExceptionForHR(Lines.GetLengthOfLine(line - 1, out length));
			return length;
		}
		public int LengthOfLine(int line)
		{
			return GetLineLength(line);
		}
		public SourceRange GetLineRange(int line)
		{
			return new SourceRange(line, 1, line, GetLineLength(line) + 1);
		}
		/// <summary>
		/// The offset just after the last character of the line that is not white space; 1 for a
		/// blank line.
		/// </summary>
		public int GetLastCharacterOffset(int line)
		{
			return GetLine(line).TrimEnd().Length + 1;
		}
		/// <summary>
		/// The text on the line of point before it and after it.
		/// </summary>
		public void GetSurroundingText(SourcePoint point, out string leftText, out string rightText)
		{
			string line = GetLine(point.Line);
			int index = Math.Max(0, Math.Min(point.Offset - 1, line.Length));
			leftText = line.Substring(0, index);
			rightText = line.Substring(index);
		}
		public void GetSurroundingText(int line, int offset, out string leftText, out string rightText)
		{
			GetSurroundingText(new SourcePoint(line, offset), out leftText, out rightText);
		}
		/// <summary>
		/// With start on a blank line, the first of the blank lines that run up to it; at the end of
		/// a line (after a block's opening brace), the start of the next line; otherwise start.
		/// </summary>
		public SourcePoint GetStartEmptyLinePoint(SourcePoint start)
		{
			int line = start.Line;
			string text = GetLine(line);
			if (text.Trim().Length != 0)
			{
				if (start.Offset > 1 && text.Substring(Math.Min(text.Length, start.Offset - 1)).Trim().Length == 0)
					return new SourcePoint(line + 1, 1);
				return start;
			}
			while (line > 1 && GetLine(line - 1).Trim().Length == 0)
				line--;
			return new SourcePoint(line, 1);
		}
		/// <summary>
		/// The length of range in the buffer; position is where it starts, counting from 1.
		/// </summary>
		public int GetStreamCoordinates(SourceRange range, out int position)
		{
			int start = GetPosition(range.Top);
			position = start + 1;
			return GetPosition(range.Bottom) - start;
		}
		public int OffsetToTabColumn(int line, int offset)
		{
			return OffsetToTabColumn(GetLine(line), offset);
		}
		/// <summary>
		/// The display column (from 1) of the character at offset, tabs expanded to TabSize.
		/// </summary>
		public int OffsetToTabColumn(string lineText, int offset)
		{
			int tabSize = Math.Max(1, TabSize);
			int column = 0;
			for (int i = 0; i < offset - 1; i++)
			{
				if (i < lineText.Length && lineText[i] == '\t')
					column = (column / tabSize + 1) * tabSize;
				else
					column++;
			}
			return column + 1;
		}
		public int TabColumnToOffset(int line, int column)
		{
			return TabColumnToOffset(GetLine(line), column);
		}
		/// <summary>
		/// The offset of the character that the display column (from 1) falls on; past the end of
		/// the line, one offset a column.
		/// </summary>
		public int TabColumnToOffset(string lineText, int column)
		{
			int offset = 1;
			while (OffsetToTabColumn(lineText, offset + 1) <= column)
				offset++;
			return offset;
		}

		public SourceRange SetText(SourceRange range, string text)
		{
			return Replace(range.Start, range.End, text);
		}
		public SourceRange SetText(SourcePoint start, SourcePoint end, string text)
		{
			return Replace(start, end, text);
		}
		public SourceRange SetText(int startLine, int startOffset, int endLine, int endOffset, string text)
		{
			return Replace(new SourcePoint(startLine, startOffset), new SourcePoint(endLine, endOffset), text);
		}
		/// <summary>
		/// Replaces the whole text.
		/// </summary>
		public SourceRange SetText(string text)
		{
			return SetText(Range, text);
		}
		public SourceRange InsertText(SourcePoint point, string text)
		{
			return Replace(point, point, text);
		}
		public SourceRange InsertText(int line, int offset, string text)
		{
			return InsertText(new SourcePoint(line, offset), text);
		}
		public void DeleteText(SourceRange range)
		{
			Replace(range.Start, range.End, string.Empty);
		}
		public void DeleteText(SourcePoint start, SourcePoint end)
		{
			Replace(start, end, string.Empty);
		}
		public void DeleteText(int startLine, int startOffset, int endLine, int endOffset)
		{
			DeleteText(new SourceRange(startLine, startOffset, endLine, endOffset));
		}
		/// <summary>
		/// Deletes the line with its line break (the last line: with the line break before it; the only line: its text).
		/// </summary>
		public void DeleteLine(int line)
		{
			if (line < LineCount)
				DeleteText(new SourceRange(line, 1, line + 1, 1));
			else if (line > 1)
				DeleteText(new SourceRange(GetLineRange(line - 1).End, GetLineRange(line).End));
			else
				DeleteText(GetLineRange(line));
		}
		/// <summary>
		/// Replaces the tabs in range by the spaces that fill the same columns.
		/// </summary>
		public void Untabify(SourceRange range)
		{
			SourcePoint top = range.Top;
			SourcePoint bottom = range.Bottom;
			for (int line = bottom.Line; line >= top.Line; line--)
			{
				string text = GetLine(line);
				int first = line == top.Line ? top.Offset : 1;
				int last = line == bottom.Line ? Math.Min(bottom.Offset - 1, text.Length) : text.Length;
				for (int offset = last; offset >= first; offset--)
					if (text[offset - 1] == '\t')
					{
						int width = OffsetToTabColumn(text, offset + 1) - OffsetToTabColumn(text, offset);
						SetText(new SourceRange(line, offset, line, offset + 1), new string(' ', width));
					}
			}
		}

		/// <summary>
		/// Expands text (with its text commands) at point; the empty point stands for the caret.
		/// </summary>
		public SourceRange ExpandText(SourcePoint point, string text)
		{
			return SolriNex.TextExpansions.Insert(this, point, text, false, false);
		}
		public void QueueInsert(SourcePoint point, string text)
		{
			_QueuedEdits.Add(new QueuedEdit(new SourceRange(point), text));
		}
		public void QueueDelete(SourceRange range)
		{
			_QueuedEdits.Add(new QueuedEdit(range.LogicalRange, string.Empty));
		}
		/// <summary>
		/// Applies the queued insertions and deletions as one undo step, the latest place first so
		/// that each edit leaves the places of those still to come as they were queued.
		/// </summary>
		public void ApplyQueuedEdits(string description)
		{
			QueuedEdit[] edits = (QueuedEdit[])_QueuedEdits.ToArray(typeof(QueuedEdit));
			_QueuedEdits.Clear();
			if (edits.Length == 0)
				return;
			// At one place the deletion is applied before the insertion, which would lose its text otherwise.
			Array.Sort(edits, delegate(QueuedEdit x, QueuedEdit y)
			{
				if (x.Range.Start != y.Range.Start)
					return x.Range.Start < y.Range.Start ? -1 : 1;
				return (x.Text.Length == 0 ? 1 : 0) - (y.Text.Length == 0 ? 1 : 0);
			});
			ICompoundAction action = NewCompoundAction(description);
			try
			{
				for (int i = edits.Length - 1; i >= 0; i--)
					SetText(edits[i].Range, edits[i].Text);
			}
			finally
			{
				action.Close();
			}
		}

		public int LineCount
		{
			get
			{
				int count;
				Marshal.ThrowExceptionForHR(Lines.GetLineCount(out count));
				return count;
			}
		}
		public int Size
		{
			get
			{
				int size;
				Marshal.ThrowExceptionForHR(Lines.GetSize(out size));
				return size;
			}
		}
		/// <summary>
		/// The range of the whole text.
		/// </summary>
		public SourceRange Range
		{
			get
			{
				int line;
				int index;
				Marshal.ThrowExceptionForHR(Lines.GetLastLineIndex(out line, out index));
				return new SourceRange(1, 1, line + 1, index + 1);
			}
		}
		public string Text
		{
			get { return GetText(Range); }
		}
		public bool HasChangesInMemory()
		{
			return !Saved;
		}
		/// <summary>
		/// The parser of the document's language, as its language extension hands it out; null
		/// when the language has none.
		/// </summary>
		public ParserBase Parser
		{
			get
			{
				if (_Parser != null)
					return _Parser;
				ParserBase parser = null;
				LanguageExtensionBase extension = LanguageExtension;
				if (extension != null)
					extension.OnGetParser(ref parser);
				_Parser = parser;
				return parser;
			}
		}
		public ProjectElement GetProjectElement()
		{
			return ProjectElement;
		}
		/// <summary>
		/// The files of the project items nested under the document's item, such as its designer
		/// file.
		/// </summary>
		public string[] GetChildFilePaths()
		{
			List<string> result = new List<string>();
			EnvDTE.ProjectItem item = ProjectItem;
			EnvDTE.ProjectItems children = item == null ? null : item.ProjectItems;
			if (children != null)
				foreach (EnvDTE.ProjectItem child in children)
					if (child.FileCount > 0)
						result.Add(child.get_FileNames(1));
			return result.ToArray();
		}
		#endregion

		#region Formatting
		/// <summary>
		/// Has the host format the text of range within the document (its smart format) and returns the range that the
		/// formatted text takes.
		/// </summary>
		public SourceRange Format(SourceRange range, bool keepSelection, bool parse)
		{
			if (range.IsEmpty)
				return SourceRange.Empty;
			EnvDTE.TextDocument document = TextDocumentObject;
			if (document == null)
				return SourceRange.Empty;
			TextView view = ActiveView;
			ISavedSelection selection = keepSelection && view != null ? view.Selection.Save() : null;
			SourceRange result = new SourceRange(ClampToDocument(range.LogicalRange.Start), ClampToDocument(range.LogicalRange.End));
			result.BindToCode(this);
			SolriNex.Documents.BeginFormat();
			try
			{
				EnvDTE.EditPoint start = document.CreateEditPoint(null);
				start.MoveToLineAndOffset(result.Start.Line, result.Start.Offset);
				EnvDTE.EditPoint end = document.CreateEditPoint(null);
				end.MoveToLineAndOffset(result.End.Line, result.End.Offset);
				start.SmartFormat(end);
			}
			finally
			{
				SolriNex.Documents.EndFormat();
				if (selection != null)
				{
					selection.Restore();
					selection.Dispose();
				}
				result.RemoveBinding();
			}
			if (parse)
				ParseIfTextChanged();
			return result;
		}
		/// <summary>
		/// The point on the document: past the last line, the document's end; past a line's end, the line's end.
		/// </summary>
		SourcePoint ClampToDocument(SourcePoint point)
		{
			if (point.Line > LineCount)
				return Range.End;
			int line = Math.Max(1, point.Line);
			return new SourcePoint(line, Math.Max(1, Math.Min(point.Offset, GetLineLength(line) + 1)));
		}
		public SourceRange Format(SourceRange range, bool keepSelection)
		{
			return Format(range, keepSelection, false);
		}
		public SourceRange Format(SourceRange range)
		{
			return Format(range, false, false);
		}
		public void Format(SourceRange range, bool keepSelection, out SourceRange newRange)
		{
			newRange = Format(range, keepSelection, false);
		}
		/// <summary>
		/// Formats the whole text.
		/// </summary>
		public SourceRange Format()
		{
			return Format(Range);
		}
		/// <summary>
		/// Formats the selection of the active view; the empty range when there is none.
		/// </summary>
		public SourceRange FormatSelection()
		{
			TextView view = ActiveView;
			if (view == null || !view.Selection.Exists)
				return SourceRange.Empty;
			return Format(view.Selection.LogicalRange, true);
		}
		public void FormatLine(int line, bool keepSelection)
		{
			Format(GetLineRange(line), keepSelection);
		}
		public void FormatLine(int line)
		{
			FormatLine(line, false);
		}
		FormatResult ITextBuffer.Format(SourceRange range)
		{
			return Format(range).IsEmpty ? FormatResult.NotFormatted : FormatResult.Formatted;
		}
		#endregion

		#region Embedding
		private TextViewSelection ActiveSelection
		{
			get
			{
				TextView view = ActiveView;
				if (view == null)
					throw new InvalidOperationException("The document " + FullName + " has no active view.");
				return view.Selection;
			}
		}
		/// <summary>
		/// Puts left before and right after the selection, as one undo step, and selects the
		/// result.
		/// </summary>
		public void EmbedLineFragmentSelection(string left, string right, string description, bool format)
		{
			TextViewSelection selection = ActiveSelection;
			SourceRange range = selection.LogicalRange;
			ICompoundAction action = NewCompoundAction(description, true);
			try
			{
				SourcePoint end = InsertText(range.End, right).End;
				end.BindToCode(this);
				SourceRange embedded = new SourceRange(InsertText(range.Start, left).Start, end);
				end.RemoveBinding();
				if (format)
					embedded = Format(embedded);
				selection.Set(embedded);
			}
			finally
			{
				action.Close();
			}
		}
		/// <summary>
		/// Replaces the text of a range as one undo step, named by description, and returns the
		/// range of the new text.
		/// </summary>
		public SourceRange Replace(SourceRange range, string text, string description)
		{
			ICompoundAction action = NewCompoundAction(description);
			try
			{
				return SetText(range, text);
			}
			finally
			{
				action.Close();
			}
		}
		/// <summary>
		/// Replaces the selection with text, as one undo step, and puts the caret behind it.
		/// </summary>
		public void EmbedLineFragmentSelection(string text, string description, bool format)
		{
			TextViewSelection selection = ActiveSelection;
			ICompoundAction action = NewCompoundAction(description, true);
			try
			{
				SourceRange embedded = SetText(selection.LogicalRange, text);
				if (format)
					embedded = Format(embedded);
				selection.Set(embedded.End, embedded.End);
			}
			finally
			{
				action.Close();
			}
		}
		/// <summary>
		/// Puts the top lines above and the bottom lines below the lines of the selection, at the
		/// indent of its first line (the selected lines indented one step more when indent is
		/// set), as one undo step; then places the selection and the caret as asked.
		/// </summary>
		public void EmbedWholeLineSelection(string[] top, string[] bottom, string description, bool format, bool indent, PostEmbeddingCaretPosition caretPosition, PostEmbeddingSelectionAdjustment selectionAdjustment)
		{
			TextView view = ActiveView;
			TextViewSelection selection = ActiveSelection;
			SourceRange selected = selection.LogicalRange;
			int firstLine = selected.Start.Line;
			int lastLine = selected.End.Offset == 1 && selected.End.Line > firstLine ? selected.End.Line - 1 : selected.End.Line;
			string firstText = GetLine(firstLine);
			string lineIndent = firstText.Substring(0, firstText.Length - firstText.TrimStart().Length);
			ICompoundAction action = NewCompoundAction(description, true);
			try
			{
				if (indent)
					for (int line = firstLine; line <= lastLine; line++)
						if (GetLine(line).Trim().Length != 0)
							InsertText(new SourcePoint(line, 1), new string(' ', IndentSize));
				SourceRange bottomRange = InsertText(new SourcePoint(lastLine, GetLineLength(lastLine) + 1), "\r\n" + JoinLines(bottom, lineIndent));
				bottomRange.BindToCode(this);
				SourceRange topRange = InsertText(new SourcePoint(firstLine, 1), JoinLines(top, lineIndent) + "\r\n");
				SourceRange embedded = new SourceRange(topRange.Start, bottomRange.End);
				bottomRange.RemoveBinding();
				if (format)
					embedded = Format(embedded);
				int innerLast = embedded.End.Line - bottom.Length;
				SourceRange inner = new SourceRange(new SourcePoint(embedded.Start.Line + top.Length, 1), new SourcePoint(innerLast, GetLineLength(innerLast) + 1));
				if (selectionAdjustment == PostEmbeddingSelectionAdjustment.Extend)
					selection.Set(embedded);
				else if (selectionAdjustment == PostEmbeddingSelectionAdjustment.Leave)
					selection.Set(inner);
				else
					selection.Clear();
				if (caretPosition == PostEmbeddingCaretPosition.Start)
					view.Caret.MoveTo(embedded.Start);
				else if (caretPosition == PostEmbeddingCaretPosition.End)
					view.Caret.MoveTo(embedded.End);
			}
			finally
			{
				action.Close();
			}
		}
		private static string JoinLines(string[] lines, string indent)
		{
			StringBuilder text = new StringBuilder();
			for (int i = 0; i < lines.Length; i++)
			{
				if (i > 0)
					text.Append("\r\n");
				text.Append(indent).Append(lines[i]);
			}
			return text.ToString();
		}
		/// <summary>
		/// Applies an embedding to the selection: its top and bottom lines around the selected
		/// lines, or its left and right text around the selected text (an embedding that has both
		/// takes the lines for a selection of more than one line).
		/// </summary>
		public void EmbedSelection(Embedding embedding)
		{
			if (embedding == null)
				throw new ArgumentNullException("embedding");
			bool format = embedding.FormatStyle != FormatStyle.None;
			bool multiLine = ActiveSelection.StartLine != ActiveSelection.EndLine;
			if (embedding.HasTopBottomOrStartEndSupport && (!embedding.HasLeftRightSupport || multiLine))
				EmbedWholeLineSelection(embedding.Top, embedding.Bottom, embedding.Caption, format, embedding.IndentSelection, embedding.CaretPosition, embedding.AdjustSelection);
			else
				EmbedLineFragmentSelection(embedding.Left, embedding.Right, embedding.Caption, format);
		}
		#endregion

		#region Views
		/// <summary>
		/// The views that show this document.
		/// </summary>
		public TextView[] GetTextViews(bool throwOnError)
		{
			IVsTextLines lines = VsTextLines;
			if (lines == null)
			{
				if (throwOnError)
					throw new ObjectDisposedException(FullName, "The document holds no text buffer.");
				return new TextView[0];
			}
			return SolriNex.TextViews.GetTextViewsForBuffer(lines);
		}
		public TextView[] GetTextViews()
		{
			return GetTextViews(false);
		}
		internal override void Activated()
		{
			TextView view = SolriNex.TextViews.Active;
			if (view != null && view.Buffer == VsTextLines)
				_LastActiveView = view;
		}
		/// <summary>
		/// The active view when it shows this document; otherwise null.
		/// </summary>
		public TextView ActiveView
		{
			get
			{
				TextView view = SolriNex.TextViews.Active;
				if (view == null || view.Buffer != VsTextLines)
					return null;
				_LastActiveView = view;
				return view;
			}
		}
		/// <summary>
		/// The view of this document that was active last; the first view before any was active.
		/// </summary>
		public TextView LastActiveView
		{
			get
			{
				TextView active = ActiveView;
				if (active != null)
					return active;
				if (_LastActiveView != null && !_LastActiveView.IsDisposed && Array.IndexOf(GetTextViews(), _LastActiveView) >= 0)
					return _LastActiveView;
				return FirstView;
			}
		}
		/// <summary>
		/// The other view of a split window: the view of this document that is not the last
		/// active one; null when there is one view only.
		/// </summary>
		public TextView InactiveView
		{
			get
			{
				TextView active = LastActiveView;
				foreach (TextView view in GetTextViews())
					if (view != active)
						return view;
				return null;
			}
		}
		public TextView FirstView
		{
			get
			{
				TextView[] views = GetTextViews();
				return views.Length == 0 ? null : views[0];
			}
		}
		public new TextSelection Selection
		{
			get { return new TextSelection(this); }
		}
		/// <summary>
		/// Selects range in the last active view.
		/// </summary>
		public void SelectText(SourceRange range)
		{
			TextView view = LastActiveView;
			if (view != null)
				view.Selection.Set(range);
		}
		public void SelectText(SourcePoint start, SourcePoint end)
		{
			SelectText(new SourceRange(start, end));
		}
		/// <summary>
		/// Repaints a width-by-height box around the line and column in each view of the document.
		/// </summary>
		public void InvalidateViews(int line, int column, int width, int height)
		{
			foreach (TextView view in GetTextViews())
				view.Invalidate(line, column, width, height);
		}
		public void RefreshViews()
		{
			foreach (TextView view in GetTextViews())
				view.Invalidate();
		}
		/// <summary>
		/// Locks the painting of the views while the text changes; unlocking repaints them.
		/// </summary>
		public void LockViews(bool lockViews)
		{
			if (lockViews == _ViewsLocked)
				return;
			_ViewsLocked = lockViews;
			foreach (TextView view in GetTextViews())
				if (lockViews)
					view.LockPainter();
				else
					view.UnlockPainter();
		}
		/// <summary>
		/// Has handler paint on each view, over the text the view shows.
		/// </summary>
		public void PaintOnViews(EditorPaintEventHandler handler)
		{
			if (handler == null)
				return;
			foreach (TextView view in GetTextViews())
				handler(new EditorPaintEventArgs(view, view.GetRangeFromRectangle(view.Bounds)));
		}
		public bool IsXamlDocument
		{
			get { return String.Compare(System.IO.Path.GetExtension(FullName), ".xaml", true) == 0; }
		}
		#endregion

		#region Parsing
		public SourceModelCache SourceModelCache
		{
			get { return _SourceModelCache; }
		}
		public DocumentParseState ParseState
		{
			get { return _ParseState; }
			set { _ParseState = value; }
		}
		/// <summary>
		/// Parses the text again with the language of this document; the file node is replaced
		/// only once the new one is complete, and never while an analysis reads the old one.
		/// </summary>
		public void FullParse()
		{
			lock (_ParseLock)
			{
				_History = new DocumentHistorySlice();
				_HistoryBound = false;
				_ChangedOutsideHistory = false;
				_SourceModelCache.TextChanged = false;
				LanguageElement fileNode = SolriNex.Source.AttachToProject(this, SolriNex.Language.Parse(this));
				_SourceModelCache.FileNode = fileNode;
				_ParseState = fileNode == null ? DocumentParseState.NotParsed : DocumentParseState.Parsed;
			}
		}
		/// <summary>
		/// Parses when the text changed since the last parse.
		/// </summary>
		public void ParseIfTextChanged()
		{
			if (!_SourceModelCache.TextChanged && _ParseState != DocumentParseState.OutOfSyncDueToUncommittedTextChanges)
				return;
			if (EngineParses && !_ChangedOutsideHistory && _SourceModelCache.FileNode is SourceFile)
			{
				// The engine reads the file node as it stands while it parses, and so do the
				// listeners to a change.
				if (_HoldingFileNode)
					return;
				_HoldingFileNode = true;
				try
				{
					SolriNex.Interfaces.IncrementalParserEngine.ParseDocument(this);
				}
				finally
				{
					_HoldingFileNode = false;
				}
				if (!_SourceModelCache.TextChanged && _ParseState != DocumentParseState.OutOfSyncDueToUncommittedTextChanges)
					return;
			}
			FullParse();
		}
		/// <summary>
		/// Parses the text of the context's parse range (all of it without one) into the
		/// context's element.
		/// </summary>
		public LanguageElement Parse(ParserContext context)
		{
			ParserBase parser = Parser;
			if (parser == null || context == null)
				return null;
			SourceRange range = context.ParseRange.IsEmpty ? Range : context.ParseRange;
			using (ISourceReader reader = new SourceStringReader(GetText(range), range.Start.Line, range.Start.Offset))
			{
				context.SourceReader = reader;
				return parser.Parse(context, reader);
			}
		}
		public void OnBeforeParse(SourceRange parseRange, LanguageElement parent, LanguageElement nodeBefore, LanguageElement nodeAfter, LanguageElementCollection invalidatedNodes)
		{
			EventNexus.OnBeforeParse(new BeforeParseEventArgs(FullName, this, parseRange, parent, nodeBefore, nodeAfter, invalidatedNodes));
		}
		public void OnAfterParse(SourceRange parseRange, LanguageElement parent, LanguageElement nodeBefore, LanguageElement nodeAfter, LanguageElementCollection invalidatedNodes, LanguageElement parseResult)
		{
			EventNexus.OnAfterParse(new AfterParseEventArgs(FullName, this, parseRange, parent, nodeBefore, nodeAfter, invalidatedNodes, parseResult));
		}
		/// <summary>
		/// Parses when there is no file node yet or the text changed since.
		/// </summary>
		public void ParseIfNeeded()
		{
			if (_SourceModelCache.FileNode == null)
				FullParse();
			else
				ParseIfTextChanged();
		}
		/// <summary>
		/// The parsed file node, brought up to date with the text first.
		/// </summary>
		public SourceFile FileNode
		{
			get
			{
				ParseIfNeeded();
				return _SourceModelCache.FileNode as SourceFile;
			}
		}
		/// <summary>
		/// The file node as the last parse left it.
		/// </summary>
		public LanguageElement FileNodeWithoutParse
		{
			get { return _SourceModelCache.FileNode; }
		}
		public LanguageElement GetNodeAt(SourcePoint point)
		{
			LanguageElement fileNode = FileNode;
			if (fileNode == null)
				return null;
			return fileNode.GetNodeAt(point);
		}
		public ISourceReader GetSourceReader()
		{
			return new SourceStringReader(Text);
		}
		/// <summary>
		/// Holds parsing off (FullParse waits) until EndAnalysis, so an analysis reads one file
		/// node throughout.
		/// </summary>
		public void BeginAnalysis()
		{
			System.Threading.Monitor.Enter(_ParseLock);
		}
		public void EndAnalysis()
		{
			System.Threading.Monitor.Exit(_ParseLock);
		}
		/// <summary>
		/// The namespace references of the file node, by name; null when the document holds no
		/// source file.
		/// </summary>
		public SortedList NamespaceReferences
		{
			get
			{
				SourceFile file = FileNode;
				return file == null ? null : file.UsingList;
			}
		}
		public SortedList IncludeDirectives
		{
			get
			{
				SourceFile file = FileNode;
				return file == null ? null : file.IncludeDirectiveList;
			}
		}
		#endregion

		#region Edit points
		internal void AddEditPoint(EditPoint point)
		{
			_EditPoints.Add(point);
		}
		internal void RemoveEditPoint(EditPoint point)
		{
			_EditPoints.Remove(point);
		}
		internal EditPoint[] GetAllEditPoints()
		{
			return _EditPoints.ToArray();
		}
		/// <summary>
		/// The points whose recent position lies on line.
		/// </summary>
		internal EditPoint[] GetRecentEditPoints(int line)
		{
			return _EditPoints.FindAll(delegate(EditPoint point) { return point.RecentLine == line; }).ToArray();
		}
		internal EditPoint[] GetRecentEditPoints(SourceRange range)
		{
			return _EditPoints.FindAll(delegate(EditPoint point) { return range.Contains(point.RecentLine, point.RecentOffset); }).ToArray();
		}
		internal EditPoint[] GetCurrentEditPoints(SourceRange range)
		{
			return _EditPoints.FindAll(delegate(EditPoint point) { return range.Contains(point.Line, point.Offset); }).ToArray();
		}
		internal EditPoint[] GetCurrentEditPoints(SourcePoint at)
		{
			return _EditPoints.FindAll(delegate(EditPoint point) { return point.Line == at.Line && point.Offset == at.Offset; }).ToArray();
		}
		/// <summary>
		/// Whether points kept with UseStoring are stored and restored around a replacement.
		/// </summary>
		internal bool CanRestoreEditPoints
		{
			get { return _CanRestoreEditPoints; }
			set { _CanRestoreEditPoints = value; }
		}
		/// <summary>
		/// The host's automation edit point at point.
		/// </summary>
		public EnvDTE.EditPoint CreateEditPoint(SourcePoint point)
		{
			EnvDTE.EditPoint editPoint = TextDocumentObject.CreateEditPoint(null);
			editPoint.MoveToLineAndOffset(point.Line, point.Offset);
			return editPoint;
		}
		/// <summary>
		/// The host's automation edit point at the start of the text.
		/// </summary>
		public EnvDTE.EditPoint CreateEditPoint()
		{
			return TextDocumentObject.CreateEditPoint(null);
		}
		/// <summary>
		/// An edit point at line and offset; an offset past the end of the line is brought back
		/// to it, and virtualSpaces tells by how many columns.
		/// </summary>
		public EditPoint CreateEditPoint(int line, int offset, string name, out int virtualSpaces)
		{
			int length = GetLineLength(line);
			virtualSpaces = Math.Max(0, offset - length - 1);
			return SolriNex.EditPoints.New(this, line, offset - virtualSpaces, name);
		}
		ITextEditPoint ITextBuffer.NewEditPoint(int line, int offset)
		{
			return SolriNex.EditPoints.New(this, line, offset);
		}
		/// <summary>
		/// Keeps point under name, moving with the edits, until GotoInsertionPoint or
		/// ClearInsertionPoints.
		/// </summary>
		public void StoreInsertionPoint(string name, SourcePoint point, InsertionPointOptions options)
		{
			RemoveInsertionPoint(name);
			EditPoint editPoint = SolriNex.EditPoints.New(this, point, (options & InsertionPointOptions.Pushable) != 0, name);
			editPoint.IsAnchorable = (options & InsertionPointOptions.Anchorable) != 0;
			_InsertionPoints[name] = editPoint;
			if ((options & InsertionPointOptions.Format) != 0)
				_FormattedInsertionPoints[name] = editPoint;
		}
		public void StoreInsertionPoint(string name, SourcePoint point)
		{
			StoreInsertionPoint(name, point, (InsertionPointOptions)0);
		}
		/// <summary>
		/// The insertion point kept under name; null when none is.
		/// </summary>
		public EditPoint GetInsertionPoint(string name)
		{
			return _InsertionPoints[name] as EditPoint;
		}
		/// <summary>
		/// Moves the caret of the last active view to the insertion point kept under name; with
		/// remove set, the point is let go.
		/// </summary>
		public void GotoInsertionPoint(string name, bool remove)
		{
			EditPoint point = _InsertionPoints[name] as EditPoint;
			if (point == null)
				return;
			TextView view = LastActiveView;
			if (view != null)
				view.Caret.MoveTo(point.ToSourcePoint());
			if (_FormattedInsertionPoints[name] == point)
				Format(new SourceRange(point.Line, 1, point.Line, GetLineLength(point.Line) + 1));
			if (remove)
				RemoveInsertionPoint(name);
		}
		private void RemoveInsertionPoint(string name)
		{
			EditPoint point = _InsertionPoints[name] as EditPoint;
			if (point == null)
				return;
			_InsertionPoints.Remove(name);
			_FormattedInsertionPoints.Remove(name);
			point.Dispose();
		}
		public void ClearInsertionPoints()
		{
			foreach (EditPoint point in _InsertionPoints.Values)
				point.Dispose();
			_InsertionPoints.Clear();
			_FormattedInsertionPoints.Clear();
		}
		#endregion

		#region Text fields
		public TextFields TextFields
		{
			get { return _TextFields; }
		}
		public int TextFieldCount
		{
			get { return _TextFields.Count; }
		}
		public TextField LastActiveField
		{
			get { return _LastActiveField; }
			set { _LastActiveField = value; }
		}
		public bool FieldIsActive
		{
			get { return _LastActiveField != null; }
		}
		public TextFieldTarget TextFieldTarget
		{
			get { return _TextFieldTarget; }
			set { _TextFieldTarget = value; }
		}
		public TextFieldTarget FinalTextFieldTarget
		{
			get { return _FinalTextFieldTarget; }
			set { _FinalTextFieldTarget = value; }
		}
		/// <summary>
		/// Whether expanding a template drops the fields already in the document.
		/// </summary>
		public bool ClearFieldsOnExpanding
		{
			get { return _ClearFieldsOnExpanding; }
			set { _ClearFieldsOnExpanding = value; }
		}
		#endregion

		#region Undo
		public ICompoundAction NewCompoundAction(string description)
		{
			return NewCompoundAction(description, false);
		}
		/// <summary>
		/// Groups the edits made until the action is closed into one undo step of this document.
		/// </summary>
		public ICompoundAction NewCompoundAction(string description, bool saveSelection)
		{
			return new TextBufferCompoundAction(this, description, saveSelection);
		}
		/// <summary>
		/// The host's undo manager of the buffer.
		/// </summary>
		public IOleUndoManager UndoManager
		{
			get
			{
				IOleUndoManager manager;
				int hr = Lines.GetUndoManager(out manager);
				return hr == 0 ? manager : null;
			}
		}
		ITextBufferUndoManager ITextBuffer.UndoManager
		{
			get
			{
				IOleUndoManager manager = UndoManager;
				return manager == null ? null : new TextBufferUndoManager(manager);
			}
		}
		#endregion

		#region ITextBuffer
		public event TextBufferDisposingEventHandler Disposing;

		ITextBufferLock ITextBuffer.AddLock()
		{
			return new TextBufferLock(this);
		}
		IDocumentInfo ITextBuffer.GetDocumentInfo()
		{
			return new TextBufferDocumentInfo(DocCookie);
		}
		/// <summary>
		/// Keeps the buffer locked (IVsTextBuffer.LockBuffer) until released.
		/// </summary>
		private class TextBufferLock : ITextBufferLock
		{
			private TextDocument _Document;
			public TextBufferLock(TextDocument document)
			{
				_Document = document;
				Marshal.ThrowExceptionForHR(document.Lines.LockBuffer());
			}
			public void Release()
			{
				if (_Document == null)
					return;
				_Document.Lines.UnlockBuffer();
				_Document = null;
			}
			public ITextBuffer TextBuffer
			{
				get { return _Document; }
			}
		}
		private class TextBufferDocumentInfo : IDocumentInfo
		{
			private int _DocCookie;
			private int _ReadLocks;
			private int _EditLocks;
			public TextBufferDocumentInfo(int docCookie)
			{
				uint flags;
				uint readLocks;
				uint editLocks;
				string document;
				Microsoft.VisualStudio.Shell.Interop.IVsHierarchy hierarchy;
				uint item;
				IntPtr docData;
				_DocCookie = docCookie;
				int hr = VisualStudioServices.VsRunningDocumentTable.GetDocumentInfo((uint)docCookie, out flags, out readLocks, out editLocks, out document, out hierarchy, out item, out docData);
				Marshal.ThrowExceptionForHR(hr);
				if (docData != IntPtr.Zero)
					Marshal.Release(docData);
				_ReadLocks = (int)readLocks;
				_EditLocks = (int)editLocks;
			}
			public int DocCookie { get { return _DocCookie; } }
			public int ReadLocks { get { return _ReadLocks; } }
			public int EditLocks { get { return _EditLocks; } }
		}
		/// <summary>
		/// The place of this buffer in SolriNex.TextBuffers.
		/// </summary>
		public int Index
		{
			get { return ((TextBufferService)SolriNex.TextBuffers).IndexOf(this); }
		}
		public bool HasLanguageService
		{
			get { return LanguageServiceId != Guid.Empty; }
		}
		public Guid LanguageServiceId
		{
			get
			{
				Guid id;
				return Lines.GetLanguageServiceID(out id) == 0 ? id : Guid.Empty;
			}
		}
		/// <summary>
		/// True while the buffer is locked against changes by another party.
		/// </summary>
		public bool IsChanging
		{
			get { return _ViewsLocked; }
		}
		public bool IsModified
		{
			get { return !Saved; }
		}
		public bool IsReadOnly
		{
			get
			{
				uint flags;
				Marshal.ThrowExceptionForHR(Lines.GetStateFlags(out flags));
				return (flags & (uint)BUFFERSTATEFLAGS.BSF_USER_READONLY) != 0 || (flags & (uint)BUFFERSTATEFLAGS.BSF_FILESYS_READONLY) != 0;
			}
		}
		/// <summary>
		/// Edits of this buffer are refused while the debugger runs unless it allows them (edit
		/// and continue).
		/// </summary>
		public bool AllowEditsWhileDebugging
		{
			get { return !IsReadOnly; }
		}
		public int WindowCount
		{
			get { return GetTextViews().Length; }
		}
		#endregion
	}
}
