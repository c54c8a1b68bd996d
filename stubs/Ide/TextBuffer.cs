// IDE stand-in (stubs/Ide): the text of one open file, held in memory, with the positions that follow its edits.
namespace IdeStandIn {
	using System;
	using System.Collections.Generic;
	using System.Text;

	/// <summary>
	/// A tracked position in a buffer: an offset that moves with the edits made before it.
	/// </summary>
	public class TrackedPosition {
		internal int Offset;
		internal TrackedPosition(int offset) {
			Offset = offset;
		}
	}

	public delegate void BufferChangedHandler(TextBuffer buffer, int startLine, int startColumn, int oldEndLine, int oldEndColumn, int newEndLine, int newEndColumn);

	/// <summary>
	/// The text of a document: lines (0-based here), raw offsets, edits. Line breaks stay as the file has them.
	/// </summary>
	public partial class TextBuffer {
		string _Text;
		List<int> _LineStarts = new List<int>();
		List<WeakReference> _Positions = new List<WeakReference>();
		string _FilePath;

		public event BufferChangedHandler Changed;

		public TextBuffer(string filePath, string text) {
			_FilePath = filePath;
			SetText(text);
		}

		void SetText(string text) {
			_Text = text ?? String.Empty;
			_LineStarts.Clear();
			_LineStarts.Add(0);
			for (int i = 0; i < _Text.Length; i++) {
				char c = _Text[i];
				if (c == '\r' && i + 1 < _Text.Length && _Text[i + 1] == '\n')
					i++;
				if (c == '\r' || c == '\n')
					_LineStarts.Add(i + 1);
			}
		}

		public string FilePath { get { return _FilePath; } internal set { _FilePath = value; } }
		public string Text { get { return _Text; } }
		public int Length { get { return _Text.Length; } }
		public int LineCount { get { return _LineStarts.Count; } }
		public bool Dirty { get; set; }

		public int LineStart(int line) {
			return _LineStarts[ClampLine(line)];
		}
		/// <summary>The length of a line without its line break.</summary>
		public int LineLength(int line) {
			line = ClampLine(line);
			int start = _LineStarts[line];
			int end = line + 1 < _LineStarts.Count ? _LineStarts[line + 1] : _Text.Length;
			while (end > start && (_Text[end - 1] == '\n' || _Text[end - 1] == '\r'))
				end--;
			return end - start;
		}
		public int LineEnd(int line) {
			return LineStart(line) + LineLength(line);
		}
		public string LineText(int line) {
			return _Text.Substring(LineStart(line), LineLength(line));
		}
		int ClampLine(int line) {
			if (line < 0)
				return 0;
			if (line >= _LineStarts.Count)
				return _LineStarts.Count - 1;
			return line;
		}
		public int LineOf(int offset) {
			offset = ClampOffset(offset);
			int index = _LineStarts.BinarySearch(offset);
			if (index < 0)
				index = ~index - 1;
			return index;
		}
		public int ColumnOf(int offset) {
			offset = ClampOffset(offset);
			return offset - _LineStarts[LineOf(offset)];
		}
		/// <summary>The offset of a line and column (0-based); a column past the line's end stops at the end.</summary>
		public int OffsetOf(int line, int column) {
			line = ClampLine(line);
			return LineStart(line) + Math.Max(0, Math.Min(column, LineLength(line)));
		}
		public int ClampOffset(int offset) {
			return Math.Max(0, Math.Min(offset, _Text.Length));
		}
		public string GetText(int start, int end) {
			start = ClampOffset(start);
			end = ClampOffset(end);
			if (end < start) {
				int swap = start;
				start = end;
				end = swap;
			}
			return _Text.Substring(start, end - start);
		}

		/// <summary>Counting each line break as one character, as the automation model does (1-based).</summary>
		public int AbsoluteOffsetOf(int offset) {
			int line = LineOf(offset);
			int result = offset + 1;
			for (int i = 1; i <= line; i++)
				result -= (_LineStarts[i] - (LineEnd(i - 1))) - 1;
			return result;
		}
		public int OffsetOfAbsolute(int absoluteOffset) {
			int remaining = Math.Max(1, absoluteOffset) - 1;
			for (int line = 0; line < _LineStarts.Count; line++) {
				int length = LineLength(line);
				if (remaining <= length || line == _LineStarts.Count - 1)
					return OffsetOf(line, remaining);
				remaining -= length + 1;
			}
			return _Text.Length;
		}

		public TrackedPosition CreatePosition(int offset) {
			TrackedPosition position = new TrackedPosition(ClampOffset(offset));
			_Positions.Add(new WeakReference(position));
			return position;
		}

		/// <summary>
		/// Replaces length characters at start with text, a step on the buffer's undo stack. Positions inside the
		/// replaced span move to its start, positions after it move with the text.
		/// </summary>
		public void Replace(int start, int length, string text) {
			start = ClampOffset(start);
			length = Math.Max(0, Math.Min(length, _Text.Length - start));
			text = text ?? String.Empty;
			int startLine = LineOf(start), startColumn = ColumnOf(start);
			int oldEnd = start + length;
			int oldEndLine = LineOf(oldEnd), oldEndColumn = ColumnOf(oldEnd);
			_UndoManager.Add(new UndoManagerObject.TextEditUnit(this, start, _Text.Substring(start, length), text));
			SetText(_Text.Substring(0, start) + text + _Text.Substring(oldEnd));
			int delta = text.Length - length;
			for (int i = _Positions.Count - 1; i >= 0; i--) {
				TrackedPosition position = _Positions[i].Target as TrackedPosition;
				if (position == null) {
					_Positions.RemoveAt(i);
					continue;
				}
				if (position.Offset >= oldEnd && (length > 0 || position.Offset > start))
					position.Offset += delta;
				else if (position.Offset > start)
					position.Offset = start;
			}
			Dirty = true;
			int newEnd = start + text.Length;
			if (Changed != null)
				Changed(this, startLine, startColumn, oldEndLine, oldEndColumn, LineOf(newEnd), ColumnOf(newEnd));
		}
		public void Insert(int offset, string text) {
			Replace(offset, 0, text);
		}
		public void Delete(int start, int end) {
			start = ClampOffset(start);
			end = ClampOffset(end);
			if (end < start) {
				int swap = start;
				start = end;
				end = swap;
			}
			Replace(start, end - start, String.Empty);
		}

		List<TrackedPosition> _Bookmarks = new List<TrackedPosition>();
		public void SetBookmark(int line, bool set) {
			_Bookmarks.RemoveAll(delegate(TrackedPosition mark) { return LineOf(mark.Offset) == line; });
			if (set)
				_Bookmarks.Add(CreatePosition(LineStart(line)));
		}
		public void ClearBookmarks() {
			_Bookmarks.Clear();
		}
		/// <summary>The nearest bookmarked line after (direction 1) or before (-1) line, wrapping around; -1 if none.</summary>
		public int NextBookmark(int line, int direction) {
			int best = -1, wrap = -1;
			foreach (TrackedPosition mark in _Bookmarks) {
				int markLine = LineOf(mark.Offset);
				if ((markLine - line) * direction > 0 && (best < 0 || (markLine - best) * direction < 0))
					best = markLine;
				if (wrap < 0 || (markLine - wrap) * direction < 0)
					wrap = markLine;
			}
			return best >= 0 ? best : wrap;
		}

		/// <summary>The display column (1-based) of an offset, tabs expanded to the tab size.</summary>
		public int DisplayColumnOf(int offset, int tabSize) {
			int line = LineOf(offset);
			int column = 0;
			for (int i = LineStart(line); i < offset; i++)
				column = _Text[i] == '\t' ? (column / tabSize + 1) * tabSize : column + 1;
			return column + 1;
		}
		public int OffsetOfDisplayColumn(int line, int displayColumn, int tabSize) {
			int start = LineStart(line), end = LineEnd(line);
			int offset = start;
			while (offset < end && DisplayColumnOf(offset + 1, tabSize) <= displayColumn)
				offset++;
			return offset;
		}
	}
}
