// IDE stand-in (stubs/Ide): the automation model's text points and edit points over an in-memory buffer.
// Lines and offsets are 1-based; a line break counts as one character, as in the IDE. Throws NotSupportedException
// only in the members that no caller of this tree calls (the code element at a point: the stand-in has no code model).
namespace IdeStandIn {
	using System;
	using System.IO;
	using System.Windows.Forms;
	using EnvDTE;

	public class EditPointObject : EditPoint, VirtualPoint {
		TextDocumentObject _Parent;
		TrackedPosition _Position;

		public EditPointObject(TextDocumentObject parent, int offset) {
			_Parent = parent;
			_Position = parent.Buffer.CreatePosition(offset);
		}

		internal TextBuffer Buffer { get { return _Parent.Buffer; } }
		internal int Offset { get { return Buffer.ClampOffset(_Position.Offset); } set { _Position.Offset = Buffer.ClampOffset(value); } }

		internal static int OffsetOf(TextPoint point) {
			return ((EditPointObject)point).Offset;
		}

		/// <summary>The other end of a span: a point, or a count of characters from here.</summary>
		int OtherEnd(object pointOrCount) {
			TextPoint point = pointOrCount as TextPoint;
			if (point != null)
				return OffsetOf(point);
			return Buffer.OffsetOfAbsolute(AbsoluteCharOffset + Convert.ToInt32(pointOrCount));
		}

		public bool EqualTo(TextPoint Point) { return Offset == OffsetOf(Point); }
		public bool LessThan(TextPoint Point) { return Offset < OffsetOf(Point); }
		public bool GreaterThan(TextPoint Point) { return Offset > OffsetOf(Point); }
		/// <summary>
		/// How and PointOrCount are ignored in this stub, which only scrolls the view to the
		/// point's line and always returns true. The IDE instead places the text as How asks and
		/// reports whether it could be shown.
		/// </summary>
		public bool TryToShow(vsPaneShowHow How = vsPaneShowHow.vsPaneShowCentered, object PointOrCount = null) {
			TextViewObject view = _Parent.DocumentObject.View;
			view.ScrollTo(Buffer.LineOf(Offset));
			return true;
		}
		public EditPoint CreateEditPoint() { return new EditPointObject(_Parent, Offset); }

		public void CharLeft(int Count = 1) { Offset = Buffer.OffsetOfAbsolute(AbsoluteCharOffset - Count); }
		public void CharRight(int Count = 1) { Offset = Buffer.OffsetOfAbsolute(AbsoluteCharOffset + Count); }
		public void EndOfLine() { Offset = Buffer.LineEnd(Buffer.LineOf(Offset)); }
		public void StartOfLine() { Offset = Buffer.LineStart(Buffer.LineOf(Offset)); }
		public void EndOfDocument() { Offset = Buffer.Length; }
		public void StartOfDocument() { Offset = 0; }
		public void WordLeft(int Count = 1) { Offset = Editing.WordLeft(Buffer, Offset, Count); }
		public void WordRight(int Count = 1) { Offset = Editing.WordRight(Buffer, Offset, Count); }
		public void LineUp(int Count = 1) { Offset = Editing.MoveLines(Buffer, Offset, -Count); }
		public void LineDown(int Count = 1) { Offset = Editing.MoveLines(Buffer, Offset, Count); }
		public void MoveToPoint(TextPoint Point) { Offset = OffsetOf(Point); }
		public void MoveToLineAndOffset(int Line, int Offset) {
			if (Line < 1 || Line > Buffer.LineCount || Offset < 1 || Offset > Buffer.LineLength(Line - 1) + 1)
				throw new ArgumentException("The line or offset is outside the document.");
			this.Offset = Buffer.OffsetOf(Line - 1, Offset - 1);
		}
		public void MoveToAbsoluteOffset(int Offset) { this.Offset = Buffer.OffsetOfAbsolute(Offset); }

		public void SetBookmark() { Buffer.SetBookmark(Buffer.LineOf(Offset), true); }
		public void ClearBookmark() { Buffer.SetBookmark(Buffer.LineOf(Offset), false); }
		public bool NextBookmark() { return MoveToBookmark(1); }
		public bool PreviousBookmark() { return MoveToBookmark(-1); }
		bool MoveToBookmark(int direction) {
			int line = Buffer.NextBookmark(Buffer.LineOf(Offset), direction);
			if (line < 0)
				return false;
			Offset = Buffer.LineStart(line);
			return true;
		}
		public void PadToColumn(int Column) { Offset = Editing.PadToColumn(Buffer, Offset, Column); }

		/// <summary>Inserts at the point, which then stands after the new text.</summary>
		public void Insert(string Text) {
			int start = Offset;
			Buffer.Insert(start, Text);
			Offset = start + (Text ?? String.Empty).Length;
		}
		public void InsertFromFile(string File) { Insert(System.IO.File.ReadAllText(File)); }
		public string GetText(object PointOrCount) { return Buffer.GetText(Offset, OtherEnd(PointOrCount)); }
		public string GetLines(int Start, int ExclusiveEnd) {
			return Buffer.GetText(Buffer.LineStart(Start - 1), ExclusiveEnd - 1 >= Buffer.LineCount ? Buffer.Length : Buffer.LineStart(ExclusiveEnd - 1));
		}
		public void Copy(object PointOrCount, bool Append = false) {
			string text = GetText(PointOrCount);
			Clipboard.SetText(Append && Clipboard.ContainsText() ? Clipboard.GetText() + text : text);
		}
		public void Cut(object PointOrCount, bool Append = false) {
			Copy(PointOrCount, Append);
			Delete(PointOrCount);
		}
		public void Delete(object PointOrCount) { Buffer.Delete(Offset, OtherEnd(PointOrCount)); }
		public void Paste() {
			if (Clipboard.ContainsText())
				Insert(Clipboard.GetText());
		}
		/// <summary>
		/// The span is ignored in this stub: the answer is the whole document's ReadOnly flag. The
		/// IDE instead tells whether any text in the given span is read-only.
		/// </summary>
		public bool ReadOnly(object PointOrCount) { return _Parent.DocumentObject.ReadOnly; }
		/// <summary>
		/// Tags is never filled in this stub, unlike the IDE, which returns the tagged
		/// subexpressions of a regular-expression match in it. EndPoint is moved to the end of the
		/// match only when the caller passes one in.
		/// </summary>
		public bool FindPattern(string Pattern, int vsFindOptionsValue, ref EditPoint EndPoint, ref TextRanges Tags) {
			System.Text.RegularExpressions.Match match = TextSearch.Find(Buffer, Pattern, vsFindOptionsValue, Offset);
			if (match == null)
				return false;
			Offset = match.Index;
			if (EndPoint != null)
				((EditPointObject)EndPoint).Offset = match.Index + match.Length;
			return true;
		}
		public bool ReplacePattern(TextPoint Point, string Pattern, string Replace, int vsFindOptionsValue, ref TextRanges Tags) {
			return TextSearch.ReplaceAll(Buffer, Pattern, Replace, vsFindOptionsValue, Math.Min(Offset, OffsetOf(Point)), Math.Max(Offset, OffsetOf(Point)));
		}
		public void Indent(TextPoint Point = null, int Count = 1) {
			Editing.IndentLines(Buffer, Buffer.LineOf(Offset), Point == null ? Buffer.LineOf(Offset) : Buffer.LineOf(OffsetOf(Point)), Count);
		}
		public void Unindent(TextPoint Point = null, int Count = 1) {
			Editing.IndentLines(Buffer, Buffer.LineOf(Offset), Point == null ? Buffer.LineOf(Offset) : Buffer.LineOf(OffsetOf(Point)), -Count);
		}
		/// <summary>
		/// The stand-in's plain editor has no language service: formatting indents the lines (Editing.FormatLines),
		/// their text stays.
		/// </summary>
		public void SmartFormat(TextPoint Point) { Editing.FormatLines(Buffer, Buffer.LineOf(Offset), Buffer.LineOf(OffsetOf(Point)), _Parent.Language); }
		/// <summary>The stand-in shows no outlining, so there is nothing to collapse.</summary>
		public void OutlineSection(object PointOrCount) { }
		/// <summary>
		/// Flags is ignored in this stub, unlike the IDE, where vsEPReplaceTextOptions flags such
		/// as keeping markers or auto-formatting change how the new text goes in.
		/// </summary>
		public void ReplaceText(object PointOrCount, string Text, int Flags) {
			int end = OtherEnd(PointOrCount);
			int start = Math.Min(Offset, end);
			Buffer.Replace(start, Math.Abs(end - Offset), Text);
		}
		public void ChangeCase(object PointOrCount, vsCaseOptions How) { Editing.ChangeCase(Buffer, Offset, OtherEnd(PointOrCount), How); }
		public void DeleteWhitespace(vsWhitespaceOptions Direction = vsWhitespaceOptions.vsWhitespaceOptionsHorizontal) { Editing.DeleteWhitespace(Buffer, Offset, Direction); }

		public DTE DTE { get { return _Parent.DTE; } }
		public TextDocument Parent { get { return _Parent; } }
		public int Line { get { return Buffer.LineOf(Offset) + 1; } }
		public int LineCharOffset { get { return Buffer.ColumnOf(Offset) + 1; } }
		public int AbsoluteCharOffset { get { return Buffer.AbsoluteOffsetOf(Offset); } }
		public int DisplayColumn { get { return Buffer.DisplayColumnOf(Offset, Editing.TabSize); } }
		public bool AtEndOfDocument { get { return Offset == Buffer.Length; } }
		public bool AtStartOfDocument { get { return Offset == 0; } }
		public bool AtEndOfLine { get { return Offset == Buffer.LineEnd(Buffer.LineOf(Offset)); } }
		public bool AtStartOfLine { get { return Offset == Buffer.LineStart(Buffer.LineOf(Offset)); } }
		public int LineLength { get { return Buffer.LineLength(Buffer.LineOf(Offset)); } }
		public CodeElement get_CodeElement(vsCMElement Scope) { throw new NotSupportedException(); }
		public int VirtualCharOffset { get { return LineCharOffset; } }
		public int VirtualDisplayColumn { get { return DisplayColumn; } }
	}
}
