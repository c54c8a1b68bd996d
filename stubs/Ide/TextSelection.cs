// IDE stand-in (stubs/Ide): the automation model's selection in a text window, over the view's anchor and caret.
// Lines and offsets are 1-based, as in the IDE. Throws NotSupportedException only in TextPane and TextRanges, which
// no caller of this tree reads.
namespace IdeStandIn {
	using System;
	using System.IO;
	using System.Text.RegularExpressions;
	using System.Windows.Forms;
	using EnvDTE;

	public class TextSelectionObject : TextSelection {
		TextDocumentObject _Parent;
		TextViewObject _View;
		vsSelectionMode _Mode = vsSelectionMode.vsSelectionModeStream;

		public TextSelectionObject(TextDocumentObject parent, TextViewObject view) {
			_Parent = parent;
			_View = view;
		}

		TextBuffer Buffer { get { return _View.Buffer; } }
		int Anchor { get { return _View.AnchorOffset; } }
		int Active { get { return _View.ActiveOffset; } }
		int Start { get { return Math.Min(Anchor, Active); } }
		int End { get { return Math.Max(Anchor, Active); } }
		int StartLine { get { return Buffer.LineOf(Start); } }
		int EndLine { get { return Buffer.LineOf(End); } }

		/// <summary>Moves the caret; without extend the anchor follows it.</summary>
		void MoveActive(int offset, bool extend) {
			_View.Select(extend ? Anchor : offset, offset);
		}
		int ByChars(int count) {
			return Buffer.OffsetOfAbsolute(Buffer.AbsoluteOffsetOf(Active) + count);
		}
		/// <summary>Replaces the selection with text and selects what the flags ask for (vsInsertFlags).</summary>
		void ReplaceSelection(string text, int flags) {
			int start = Start;
			Buffer.Replace(start, End - start, text);
			int end = start + text.Length;
			if ((flags & (int)vsInsertFlags.vsInsertFlagsContainNewText) != 0)
				_View.Select(start, end);
			else if ((flags & (int)vsInsertFlags.vsInsertFlagsCollapseToStart) != 0 || (flags & (int)vsInsertFlags.vsInsertFlagsInsertAtStart) != 0)
				_View.Select(start, start);
			else
				_View.Select(end, end);
		}

		public void ChangeCase(vsCaseOptions How) {
			int anchor = Anchor, active = Active;
			Editing.ChangeCase(Buffer, Start, End, How);
			_View.Select(anchor, active);
		}
		public void CharLeft(bool Extend = false, int Count = 1) { MoveActive(ByChars(-Count), Extend); }
		public void CharRight(bool Extend = false, int Count = 1) { MoveActive(ByChars(Count), Extend); }
		public void ClearBookmark() { Buffer.SetBookmark(Buffer.LineOf(Active), false); }
		public void Collapse() { _View.Select(Active, Active); }
		/// <summary>The stand-in shows no outlining, so there is nothing to collapse.</summary>
		public void OutlineSection() { }
		public void Copy() {
			if (!IsEmpty)
				Clipboard.SetText(Text);
		}
		public void Cut() {
			Copy();
			ReplaceSelection(String.Empty, 0);
		}
		public void Paste() {
			if (Clipboard.ContainsText())
				ReplaceSelection(Clipboard.GetText(), 0);
		}
		public void Delete(int Count = 1) {
			if (!IsEmpty) {
				ReplaceSelection(String.Empty, 0);
				Count--;
			}
			if (Count > 0)
				Buffer.Delete(Active, ByChars(Count));
		}
		public void DeleteLeft(int Count = 1) {
			if (!IsEmpty) {
				ReplaceSelection(String.Empty, 0);
				Count--;
			}
			if (Count > 0)
				Buffer.Delete(ByChars(-Count), Active);
		}
		public void DeleteWhitespace(vsWhitespaceOptions Direction = vsWhitespaceOptions.vsWhitespaceOptionsHorizontal) { Editing.DeleteWhitespace(Buffer, Active, Direction); }
		public void EndOfLine(bool Extend = false) { MoveActive(Buffer.LineEnd(Buffer.LineOf(Active)), Extend); }
		public void StartOfLine(vsStartOfLineOptions Where = vsStartOfLineOptions.vsStartOfLineOptionsFirstColumn, bool Extend = false) {
			int line = Buffer.LineOf(Active);
			MoveActive(Where == vsStartOfLineOptions.vsStartOfLineOptionsFirstText ? Editing.FirstTextOffset(Buffer, line) : Buffer.LineStart(line), Extend);
		}
		public void EndOfDocument(bool Extend = false) { MoveActive(Buffer.Length, Extend); }
		public void StartOfDocument(bool Extend = false) { MoveActive(0, Extend); }
		/// <summary>
		/// Tags is left as the caller passed it, unlike the IDE, which fills it with the ranges of
		/// the pattern's tagged subexpressions; otherwise the call does exactly what FindText does.
		/// </summary>
		public bool FindPattern(string Pattern, int vsFindOptionsValue, ref TextRanges Tags) { return FindText(Pattern, vsFindOptionsValue); }
		/// <summary>
		/// Tags is never filled here, as in FindPattern, unlike the IDE; the call replaces the
		/// matches through the whole document just as ReplaceText does.
		/// </summary>
		public bool ReplacePattern(string Pattern, string Replace, int vsFindOptionsValue, ref TextRanges Tags) { return ReplaceText(Pattern, Replace, vsFindOptionsValue); }
		/// <summary>Selects the next match after the selection (or the one before it, backwards).</summary>
		public bool FindText(string Pattern, int vsFindOptionsValue = 0) {
			bool backwards = (vsFindOptionsValue & (int)vsFindOptions.vsFindOptionsBackwards) != 0;
			Match match = TextSearch.Find(Buffer, Pattern, vsFindOptionsValue, backwards ? Start : End);
			if (match == null)
				return false;
			_View.Select(match.Index, match.Index + match.Length);
			return true;
		}
		/// <summary>Replaces the matches in the whole document.</summary>
		public bool ReplaceText(string Pattern, string Replace, int vsFindOptionsValue = 0) {
			return TextSearch.ReplaceAll(Buffer, Pattern, Replace, vsFindOptionsValue, 0, Buffer.Length);
		}
		public void GotoLine(int Line, bool Select = false) {
			int line = Math.Max(0, Math.Min(Line - 1, Buffer.LineCount - 1));
			int start = Buffer.LineStart(line);
			if (Select)
				_View.Select(start, line + 1 < Buffer.LineCount ? Buffer.LineStart(line + 1) : Buffer.Length);
			else
				_View.Select(start, start);
		}
		public void Indent(int Count = 1) { Editing.IndentLines(Buffer, StartLine, EndLine, Count); }
		public void Unindent(int Count = 1) { Editing.IndentLines(Buffer, StartLine, EndLine, -Count); }
		public void Insert(string Text, int vsInsertFlagsCollapseToEndValue = 1) {
			int flags = vsInsertFlagsCollapseToEndValue;
			Text = Text ?? String.Empty;
			if ((flags & (int)vsInsertFlags.vsInsertFlagsInsertAtEnd) != 0 || (flags & (int)vsInsertFlags.vsInsertFlagsInsertAtStart) != 0) {
				int start = Start, end = End;
				bool atEnd = (flags & (int)vsInsertFlags.vsInsertFlagsInsertAtEnd) != 0;
				Buffer.Insert(atEnd ? end : start, Text);
				if ((flags & (int)vsInsertFlags.vsInsertFlagsContainNewText) != 0)
					_View.Select(start, end + Text.Length);
				else if (atEnd)
					_View.Select(end + Text.Length, end + Text.Length);
				else
					_View.Select(start, start);
				return;
			}
			ReplaceSelection(Text, flags);
		}
		public void InsertFromFile(string File) { ReplaceSelection(System.IO.File.ReadAllText(File), 0); }
		public void LineDown(bool Extend = false, int Count = 1) { MoveActive(Editing.MoveLines(Buffer, Active, Count), Extend); }
		public void LineUp(bool Extend = false, int Count = 1) { MoveActive(Editing.MoveLines(Buffer, Active, -Count), Extend); }
		public void MoveToPoint(TextPoint Point, bool Extend = false) { MoveActive(EditPointObject.OffsetOf(Point), Extend); }
		public void MoveToLineAndOffset(int Line, int Offset, bool Extend = false) { MoveActive(Buffer.OffsetOf(Line - 1, Offset - 1), Extend); }
		public void MoveToAbsoluteOffset(int Offset, bool Extend = false) { MoveActive(Buffer.OffsetOfAbsolute(Offset), Extend); }
		/// <summary>Inserts line breaks; each new line takes the indenting of the line it splits (block indenting).</summary>
		public void NewLine(int Count = 1) {
			int line = Buffer.LineOf(Start);
			string indent = Buffer.GetText(Buffer.LineStart(line), Math.Min(Editing.FirstTextOffset(Buffer, line), Start));
			string text = String.Empty;
			for (int i = 0; i < Count; i++)
				text += Editing.LineBreak(Buffer) + indent;
			ReplaceSelection(text, 0);
		}
		public void SetBookmark() { Buffer.SetBookmark(Buffer.LineOf(Active), true); }
		public bool NextBookmark() { return GoToBookmark(1); }
		public bool PreviousBookmark() { return GoToBookmark(-1); }
		bool GoToBookmark(int direction) {
			int line = Buffer.NextBookmark(Buffer.LineOf(Active), direction);
			if (line < 0)
				return false;
			_View.Select(Buffer.LineStart(line), Buffer.LineStart(line));
			return true;
		}
		public void PadToColumn(int Column) {
			int offset = Editing.PadToColumn(Buffer, Active, Column);
			_View.Select(offset, offset);
		}
		/// <summary>As EditPoint.SmartFormat, over the selected lines.</summary>
		public void SmartFormat() { Editing.FormatLines(Buffer, StartLine, EndLine, _Parent.Language); }
		public void SelectAll() { _View.Select(0, Buffer.Length); }
		public void SelectLine() { GotoLine(Buffer.LineOf(Active) + 1, true); }
		public void SwapAnchor() { _View.Select(Active, Anchor); }
		public void Tabify() { Editing.RetabLines(Buffer, StartLine, EndLine, true); }
		public void Untabify() { Editing.RetabLines(Buffer, StartLine, EndLine, false); }
		public void WordLeft(bool Extend = false, int Count = 1) { MoveActive(Editing.WordLeft(Buffer, Active, Count), Extend); }
		public void WordRight(bool Extend = false, int Count = 1) { MoveActive(Editing.WordRight(Buffer, Active, Count), Extend); }
		public void Backspace(int Count = 1) { DeleteLeft(Count); }
		public void Cancel() { Collapse(); }
		/// <summary>Types over the characters after the caret (overtype), up to the end of the line.</summary>
		public void DestructiveInsert(string Text) {
			int start = Start;
			int over = Math.Min(Text.Length, Buffer.LineEnd(Buffer.LineOf(start)) - start);
			Buffer.Replace(start, Math.Max(End - start, over), Text);
			_View.Select(start + Text.Length, start + Text.Length);
		}
		public void MoveTo(int Line, int Column, bool Extend = false) { MoveToDisplayColumn(Line, Column, Extend); }
		public void MoveToDisplayColumn(int Line, int Column, bool Extend = false) {
			MoveActive(Buffer.OffsetOfDisplayColumn(Math.Max(0, Line - 1), Column, Editing.TabSize), Extend);
		}
		public void PageUp(bool Extend = false, int Count = 1) { LineUp(Extend, Count * TextViewObject.VisibleLines); }
		public void PageDown(bool Extend = false, int Count = 1) { LineDown(Extend, Count * TextViewObject.VisibleLines); }

		public DTE DTE { get { return _Parent.DTE; } }
		public TextDocument Parent { get { return _Parent; } }
		public VirtualPoint AnchorPoint { get { return new EditPointObject(_Parent, Anchor); } }
		public VirtualPoint ActivePoint { get { return new EditPointObject(_Parent, Active); } }
		public int AnchorColumn { get { return Buffer.DisplayColumnOf(Anchor, Editing.TabSize); } }
		public int BottomLine { get { return EndLine + 1; } }
		public VirtualPoint BottomPoint { get { return new EditPointObject(_Parent, End); } }
		public int CurrentColumn { get { return Buffer.DisplayColumnOf(Active, Editing.TabSize); } }
		public int CurrentLine { get { return Buffer.LineOf(Active) + 1; } }
		public bool IsEmpty { get { return Anchor == Active; } }
		public bool IsActiveEndGreater { get { return Active > Anchor; } }
		public string Text {
			get { return Buffer.GetText(Start, End); }
			set { ReplaceSelection(value ?? String.Empty, (int)vsInsertFlags.vsInsertFlagsContainNewText); }
		}
		public int TopLine { get { return StartLine + 1; } }
		public VirtualPoint TopPoint { get { return new EditPointObject(_Parent, Start); } }
		public TextPane TextPane { get { throw new NotSupportedException(); } }
		public vsSelectionMode Mode { get { return _Mode; } set { _Mode = value; } }
		public TextRanges TextRanges { get { throw new NotSupportedException(); } }
	}
}
