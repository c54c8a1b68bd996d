using System;
using System.Runtime.InteropServices;
using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The caret of a text view (TextView.Caret). Line and Offset count from 1; an offset past the
	/// end of the line is in virtual space. ViewColumn is the display column, tabs expanded.
	/// Moving a character left or right crosses line breaks.
	/// </summary>
	public class TextViewCaret : DisposableObject
	{
		private TextView _TextView;

		public TextViewCaret(TextView textView)
		{
			if (textView == null)
				throw new ArgumentNullException("textView");
			_TextView = textView;
		}

		protected override void Dispose(bool disposing)
		{
			_TextView = null;
		}

		private TextDocument Document
		{
			get { return _TextView.TextDocument; }
		}
		private string LineText
		{
			get { return Document.GetLine(Line); }
		}
		/// <summary>
		/// The offset of the caret within its line's text (0 to the line's length).
		/// </summary>
		private int Index
		{
			get { return Math.Min(Offset - 1, LineText.Length); }
		}
		/// <summary>
		/// The point count characters to the right of point (to the left when count is
		/// negative), a line break counting as one.
		/// </summary>
		private SourcePoint Step(SourcePoint point, int count)
		{
			TextDocument document = Document;
			int line = point.Line;
			int offset = Math.Min(point.Offset, document.GetLineLength(line) + 1);
			for (; count > 0; count--)
				if (offset <= document.GetLineLength(line))
					offset++;
				else if (line < document.LineCount)
				{
					line++;
					offset = 1;
				}
			for (; count < 0; count++)
				if (offset > 1)
					offset--;
				else if (line > 1)
				{
					line--;
					offset = document.GetLineLength(line) + 1;
				}
			return new SourcePoint(line, offset);
		}

		#region Position
		public void Get(out int line, out int offset)
		{
			Marshal.ThrowExceptionForHR(_TextView.VsTextView.GetCaretPos(out line, out offset));
			line++;
			offset++;
		}
		public SourcePoint SourcePoint
		{
			get
			{
				int line;
				int offset;
				Get(out line, out offset);
				return new SourcePoint(line, offset);
			}
		}
		public int Line
		{
			get { return SourcePoint.Line; }
		}
		public int Offset
		{
			get { return SourcePoint.Offset; }
		}
		/// <summary>
		/// The character column of the caret, tabs counting as one; see ViewColumn.
		/// </summary>
		public int Column
		{
			get { return Offset; }
		}
		public int ViewColumn
		{
			get
			{
				SourcePoint point = SourcePoint;
				return Document.OffsetToTabColumn(point.Line, point.Offset);
			}
		}
		/// <summary>
		/// The character position of the caret in the buffer.
		/// </summary>
		public int Position
		{
			get { return Document.GetPosition(SourcePoint); }
		}
		public bool InsideVirtualSpace
		{
			get { return Offset > LineText.Length + 1; }
		}
		public bool OnEmptyLine
		{
			get { return LineText.Trim().Length == 0; }
		}
		public TextDocument TextDocument
		{
			get { return Document; }
		}
		#endregion

		#region Text around the caret
		public string LeftText
		{
			get { return LineText.Substring(0, Index); }
		}
		public string RightText
		{
			get { return LineText.Substring(Index); }
		}
		/// <summary>
		/// The character before the caret on its line; '\0' at the start of the line.
		/// </summary>
		public char LeftChar
		{
			get
			{
				int index = Index;
				return index > 0 ? LineText[index - 1] : '\0';
			}
		}
		/// <summary>
		/// The character after the caret on its line; '\0' at the end of the line.
		/// </summary>
		public char RightChar
		{
			get
			{
				string text = LineText;
				int index = Index;
				return index < text.Length ? text[index] : '\0';
			}
		}
		public void GetSurroundingChars(out char leftChar, out char rightChar)
		{
			leftChar = LeftChar;
			rightChar = RightChar;
		}
		public void GetSurroundingText(out string leftText, out string rightText)
		{
			Document.GetSurroundingText(SourcePoint, out leftText, out rightText);
		}
		/// <summary>
		/// The text before startPoint on its line and the text after endPoint on its line.
		/// </summary>
		public void GetSurroundingText(SourcePoint startPoint, SourcePoint endPoint, out string leftText, out string rightText)
		{
			string ignored;
			Document.GetSurroundingText(startPoint, out leftText, out ignored);
			Document.GetSurroundingText(endPoint, out ignored, out rightText);
		}
		#endregion

		#region Moving
		/// <summary>
		/// The core sees the move at once (SolriNex.Caret.SourcePoint follows it), as after a view change.
		/// </summary>
		public void MoveTo(int line, int offset)
		{
			Marshal.ThrowExceptionForHR(_TextView.VsTextView.SetCaretPos(line - 1, offset - 1));
			SolriNex.NavigationMonitor.CheckNavigation();
		}
		public void MoveTo(SourcePoint point)
		{
			MoveTo(point.Line, point.Offset);
		}
		/// <summary>
		/// With extend set, the selection runs from where it was anchored to point.
		/// </summary>
		public void MoveTo(SourcePoint point, bool extend)
		{
			if (!extend)
			{
				MoveTo(point);
				return;
			}
			int anchorLine, anchorOffset, activeLine, activeOffset;
			_TextView.Selection.Get(out anchorLine, out anchorOffset, out activeLine, out activeOffset);
			_TextView.Selection.Set(new SourcePoint(anchorLine, anchorOffset), point);
		}
		public void MoveTo(int line, int offset, bool extend)
		{
			MoveTo(new SourcePoint(line, offset), extend);
		}
		public void MoveTo(TextPoint point, bool extend)
		{
			MoveTo(new SourcePoint(point.Line, point.Offset), extend);
		}
		/// <summary>
		/// Moves to a character position of the buffer (see Position).
		/// </summary>
		public void MoveTo(int position)
		{
			MoveTo(Document.GetPoint(position));
		}
		public void MoveTo(int position, bool extend)
		{
			MoveTo(Document.GetPoint(position), extend);
		}
		/// <summary>
		/// Moves to a text point of the host's automation model.
		/// </summary>
		public void MoveTo(EnvDTE.TextPoint point, bool extend)
		{
			MoveTo(new SourcePoint(point.Line, point.LineCharOffset), extend);
		}
		public void MoveLeft(int count)
		{
			MoveTo(Step(SourcePoint, -count));
		}
		public void MoveRight(int count)
		{
			MoveTo(Step(SourcePoint, count));
		}
		public void MoveToStartOfLine()
		{
			MoveTo(Line, 1);
		}
		public void MoveToEndOfLine()
		{
			int line = Line;
			MoveTo(line, Document.GetLineLength(line) + 1);
		}
		public void MoveOutOfVirtualSpace()
		{
			if (InsideVirtualSpace)
				MoveToEndOfLine();
		}
		public void MakeVisible()
		{
			_TextView.MakeVisible(SourcePoint);
		}
		/// <summary>
		/// Selects the identifier the caret stands in or at.
		/// </summary>
		public void SelectCurrentWord()
		{
			string text = LineText;
			int start = Index;
			int end = start;
			while (start > 0 && IsWordChar(text[start - 1]))
				start--;
			while (end < text.Length && IsWordChar(text[end]))
				end++;
			int line = Line;
			_TextView.Selection.Set(new SourcePoint(line, start + 1), new SourcePoint(line, end + 1));
		}
		private static bool IsWordChar(char c)
		{
			return Char.IsLetterOrDigit(c) || c == '_';
		}
		#endregion

		#region Editing
		/// <summary>
		/// Inserts text at the caret; with moveCaret set the caret goes behind it.
		/// </summary>
		public void Insert(string text, bool moveCaret)
		{
			MoveOutOfVirtualSpace();
			SourceRange inserted = Document.InsertText(SourcePoint, text);
			MoveTo(moveCaret ? inserted.End : inserted.Start);
		}
		public void Insert(string text)
		{
			Insert(text, true);
		}
		public void Insert(char ch, bool moveCaret)
		{
			Insert(ch.ToString(), moveCaret);
		}
		public void Insert(char ch)
		{
			Insert(ch, true);
		}
		public void DeleteLeft(int count)
		{
			SourcePoint point = SourcePoint;
			Document.DeleteText(Step(point, -count), point);
		}
		public void DeleteRight(int count)
		{
			SourcePoint point = SourcePoint;
			Document.DeleteText(point, Step(point, count));
		}
		/// <summary>
		/// Deletes the white space right before the caret on its line; returns how many characters
		/// went.
		/// </summary>
		public int DeleteLeftWhiteSpace()
		{
			string left = LeftText;
			int count = left.Length - left.TrimEnd().Length;
			if (count > 0)
				DeleteLeft(count);
			return count;
		}
		/// <summary>
		/// Deletes the white space right after the caret on its line; returns how many characters
		/// went.
		/// </summary>
		public int DeleteRightWhiteSpace()
		{
			string right = RightText;
			int count = right.Length - right.TrimStart().Length;
			if (count > 0)
				DeleteRight(count);
			return count;
		}
		#endregion
	}
}
