using EnvDTE;
using System;
using System.ComponentModel;
using DevExpress.SolriNex.StructuralParser;
using Microsoft.VisualStudio.TextManager.Interop;
namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// Represents the currently selected text within a Visual Studio document for use with .NET languages. 
	/// This class cannot be inherited.
	/// </summary>
	[System.Obsolete("Use TextView.Selection instead.")]
	[EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class TextSelection
	{
		/// <summary>
		/// Every public member reaches the EnvDTE selection through TextSelectionObject, so a null
		/// selection object fails with ObjectDisposedException instead of a NullReferenceException.
		/// </summary>
		private EnvDTE.TextSelection _TextSelectionObject;
		/// <summary>
		/// Looked up lazily on first use of the TextDocument property and cached for the lifetime
		/// of this wrapper.
		/// </summary>
		private TextDocument _TextDocument;

		/// <summary>
		/// TextSelection ctor that uses the active document
		/// </summary>
		public TextSelection() : this(SolriNex.Documents.Active) { }

		/// <summary>
		/// TextSelection ctor that takes a document instance
		/// </summary>
		public TextSelection(Document doc)
		{
            if (doc == null) throw new ArgumentNullException("doc");
			// The cast throws InvalidCastException if the document's selection is not an
			// EnvDTE.TextSelection, for example in a non-text document.
			_TextSelectionObject = (EnvDTE.TextSelection)doc.Selection;
		}

		/// <summary>
		/// TextSelection ctor that takes a text selection instance.
		/// </summary>
		public TextSelection(EnvDTE.TextSelection textSelection)
		{
			// A null selection is accepted here; the error only surfaces on the first member that
			// goes through TextSelectionObject.
			_TextSelectionObject = textSelection;
		}

		/// <summary>
		/// Treats a null selection object as disposed, so callers get one consistent exception
		/// type.
		/// </summary>
		private void ValidateTextSelectionObject()
		{
            if (_TextSelectionObject == null)
                throw new ObjectDisposedException("TextSelectionObject");
		}

		private EnvDTE.TextSelection TextSelectionObject
		{
			get
			{
				ValidateTextSelectionObject();
				return _TextSelectionObject;
			}
		}

		/// <summary>
		/// Pads the current selection to the column position of the current virtual space.
		/// </summary>
		public void PadToVirtualSpace()
		{
			// Virtual space is the area past the real end of a line. The virtual display column
			// exceeds the real one only when the caret sits in that area.
			VirtualPoint CurrentPos = ActivePoint;
			int VirtualCol = CurrentPos.VirtualDisplayColumn;
			int RealCol = CurrentPos.DisplayColumn;
			if (VirtualCol > RealCol)
			{
				// For example, a caret at virtual column 12 on a line whose text ends at display
				// column 8 inserts 4 spaces at the end of the line, so the real text reaches the
				// caret.
				string pad = new string(' ', VirtualCol - RealCol);
				// The padding is appended after the last real character, and the caret ends up
				// after it.
				EndOfLine();
				Insert(pad);
			}
		}

		/// <summary>
		/// Checks whether the cursor (active end of the selection) is within the virtual space.
		/// </summary>
		public bool InsideVirtualSpace()
		{
			VirtualPoint CurrentPos = ActivePoint;
			return CurrentPos.VirtualDisplayColumn > CurrentPos.DisplayColumn;
		}

		/// <summary>
		///  Expands either direction to full line selection (from first word and column 1 to last word and the end of the line).
		///  If there is empty line on the bottom of selection, selects it too.
		/// </summary>
		public void ExtendToWholeLines()
		{
			// Holds the offset of the active end when it is below the anchor, otherwise the
			// anchor's display column. In both cases a value of 1 means the lower end sits at the
			// start of its line.
			int column;
			int top = TopEditLine;
			int bottom = BottomEditLine;
			// An EditPoint copy is used so that probing the end of line does not move the
			// selection itself.
			EnvDTE.EditPoint eol = BottomPoint.CreateEditPoint();
			eol.EndOfLine();
			int bottomOffset = eol.LineCharOffset;
			bool lastPointGreater = IsActiveEndGreater;
			if (lastPointGreater)
				column = CurrentOffset;
			else
				column = AnchorColumn;
			// A multi-line selection whose lower end is at column 1 does not really include that
			// last line, so the bottom line is pulled up one. For example, lines 3 to 6 at column
			// 1 become lines 3 to 5, ending at the end of line 5.
			if ((column == 1) && (bottom > top))
			{
				eol.LineUp();
				eol.EndOfLine();
				bottom = eol.Line;
				bottomOffset = eol.LineCharOffset;
			}
			// The first move sets the anchor and the second extends, so the original direction of
			// the selection is kept.
			if (lastPointGreater)
			{
				MoveToLineAndOffset(top, 1);
				MoveToLineAndOffset(bottom, bottomOffset, true);
			}
			else
			{
				MoveToLineAndOffset(bottom, bottomOffset);
				MoveToLineAndOffset(top, 1, true);
			}
		}


		/// <summary>
		/// Determines whether all lines of the current selection begin with the specified prefix, optionally ignoring white space.
		/// </summary>
		public bool StartsWith(string prefix, bool ignoreWhiteSpace)
		{
			return StartsWith(prefix, ignoreWhiteSpace, false);
		}

		/// <summary>
		/// Determines whether all lines of the current selection begin with the specified prefix, optionally ignoring white space and empty lines.
		/// </summary>
		public bool StartsWith(string prefix, bool ignoreWhiteSpace, bool ignoreEmptyLines)
		{
			if(prefix == null)
				throw new ArgumentNullException("prefix");
			// Each read of the Lines property fetches and splits the text again, so it is read
			// once into a local.
			string[] Lines = this.Lines;
			int NonEmptyLines = 0;
			for (int Index = 0; Index < Lines.Length; Index++)
			{
				string Line = Lines[Index];
				if (ignoreWhiteSpace)
					Line = Line.Trim();
				// With ignoreWhiteSpace set, lines holding only blanks trim to empty and are
				// skipped as well.
				if (ignoreEmptyLines && (Line == null || Line.Length == 0))
					continue;
				if(!Line.StartsWith(prefix)) return false;
				NonEmptyLines++;
			}
			// An empty selection, or one made only of skipped empty lines, returns false rather
			// than trivially true.
			return NonEmptyLines > 0;
		}

		/// <summary>
		/// Determines whether all lines of the current selection begin with the specified prefix (no white space is ignored).
		/// </summary>
		public bool StartsWith(string prefix)
		{
			return StartsWith(prefix, false);
		}

		/// <summary>
		/// Adds a prefix at the beginning of each of the lines of the current selection.
		/// </summary>
		public void AddPrefix(string prefix, bool ignoreWhiteSpace)
		{
			if(prefix == null)
				throw new ArgumentNullException("prefix");
			// Lines[i] maps to document line TopEditLine + i. This holds because the text is split
			// starting at the top point.
			int Line = TopEditLine;
			string[] Lines = this.Lines;
			// Inserts go through an EditPoint, so the selection is not moved while lines are
			// edited.
			EnvDTE.EditPoint ep = this.TextDocument.CreateEditPoint();
			for (int i = 0; i < Lines.Length; i++)
			{
				if (!ignoreWhiteSpace)
					ep.MoveToLineAndOffset(Line + i, 1);
				else
				{
					// The prefix goes after the indentation. For example, with 4 leading spaces it
					// is inserted at offset 5.
					int LeadingWS = SolriNex.StrUtil.GetLeadingWhiteSpaceCharCount(Lines[i]);
					ep.MoveToLineAndOffset(Line + i, LeadingWS + 1);
				}
				ep.Insert(prefix);
			}
		}

		/// <summary>
		/// Adds a prefix at the beginning of each of the lines of the current selection.
		/// </summary>
		public void AddPrefix(string prefix)
		{
			AddPrefix(prefix, false);
		}

		/// <summary>
		/// Removes the prefix at the beginning of each of the lines of the current selection.
		/// </summary>
		public void RemovePrefix(string prefix, bool ignoreWhiteSpace)
		{
            if (prefix == null)
                throw new ArgumentNullException("prefix");
			// The loop deletes characters only within each line, so line numbering does not shift
			// while it runs.
			int Line = TopEditLine;
			string[] Lines = this.Lines;
			EnvDTE.EditPoint ep = this.TextDocument.CreateEditPoint();
			for (int i = 0; i < Lines.Length; i++)
			{
				string Text = Lines[i];
				if (!ignoreWhiteSpace)
					ep.MoveToLineAndOffset(Line + i, 1);
				else
				{
					string LeadingWS = SolriNex.StrUtil.GetLeadingWhiteSpace(Text);
					// The prefix is tested against the text after its indentation, which matches
					// the offset the edit point is moved to.
					Text = Text.Remove(0, LeadingWS.Length);
					ep.MoveToLineAndOffset(Line + i, LeadingWS.Length + 1);
				}
				// Lines that do not carry the prefix are left as they are, so mixed selections are
				// allowed.
				if (Text.StartsWith(prefix))
					ep.Delete(prefix.Length);
			}
		}

		/// <summary>
		/// Removes the prefix at the beginning of each of the lines of the current selection.
		/// </summary>
		public void RemovePrefix(string prefix)
		{
			RemovePrefix(prefix, false);
		}

		/// <summary>
		/// Formats the text in the selection.
		/// </summary>
		public void Format()
		{
			Format(false);
		}

		/// <summary>
		/// Formats the text in the selection.
		/// </summary>
		public void Format(bool keepSelection)
		{
			TextDocument.Format(Range, keepSelection);
		}


		/// <summary>
		/// Replaces the selected text and positions the cursor at the end of the new text.
		/// </summary>
		public void Replace(string text)
		{
			Replace(text, false);
		}

		/// <summary>
		/// Replaces the selected text and positions the cursor at the end of the new text.
		/// </summary>
		public void Replace(string text, bool keepSelection)
		{
			// With keepSelection the new text stays selected. Otherwise the caret goes to
			// whichever end it was on before: the start if the cursor was above the anchor, else
			// the end.
			vsInsertFlags Flags;
			if (keepSelection)
				Flags = vsInsertFlags.vsInsertFlagsContainNewText;
			// preserve cursor position
			else
				if (CursorIsBeforeAnchor)
					Flags = vsInsertFlags.vsInsertFlagsCollapseToStart;
				else
					Flags = vsInsertFlags.vsInsertFlagsCollapseToEnd;
			TextSelectionObject.Insert(text, (int)Flags);
		}


		/// <summary>
		/// Positions the cursor and selects multiple lines 
		/// </summary>
		public void Select(int startLine, int stopLine)
		{
			// Checked here because the code below uses the field directly, not the validating
			// property.
			ValidateTextSelectionObject();
			_TextSelectionObject.GotoLine(startLine, true);
			// GotoLine with true selects startLine, then the selection is extended down by the
			// difference in lines. If stopLine is before startLine, a negative count is passed
			// through to EnvDTE.
			_TextSelectionObject.LineDown(true, stopLine - startLine);
		}

		/// <summary>
		/// Selects the specified range.
		/// </summary>
		public void Select(SourceRange range)
		{
			Select(range.Start, range.End);
		}

		/// <summary>
		/// Positions the cursor and selects the specified text range
		/// </summary>
		public void Select(SourcePoint start, SourcePoint end)
		{
			Select(start.Line, start.Offset, end.Line, end.Offset);
		}

		/// <summary>
		/// Positions the cursor and selects the specified text range
		/// </summary>
		public void Select(EnvDTE.TextPoint anchorPoint, EnvDTE.TextPoint activePoint)
		{
			// The anchor is placed first without extending, so the active point then extends from
			// it.
			MoveToPoint(anchorPoint);
			MoveToPoint(activePoint, true);
		}

		/// <summary>
		/// Selects the specified text range
		/// </summary>
		public void Select(int startLine, int startOffset, int endLine, int endOffset)
		{
			MoveToLineAndOffset(startLine, startOffset);
			MoveToLineAndOffset(endLine, endOffset, true);
		}

		/// <summary>
		/// Selects the specified physical (display) text range
		/// </summary>
		public void SelectDisplayRange(int startLine, int startDisplayColumn, int endLine, int endDisplayColumn)
		{
			MoveToDisplayColumn(startLine, startDisplayColumn);
			MoveToDisplayColumn(endLine, endDisplayColumn, true);
		}

		/// <summary>
		/// Indicates if the origin of the selection (set with MoveTo) is before the selection end (after the place where the cursor is).
		/// </summary>
		public bool AnchorIsBeforeCursor
		{
			get
			{
				return TextSelectionObject.IsActiveEndGreater;
			}
		}
  
		/// <summary>
		/// Indicates if the origin of the selection (set with MoveTo) is after the selection end (after the place where the cursor is).
		/// </summary>
		public bool CursorIsBeforeAnchor
		{
			get
			{
				return !TextSelectionObject.IsActiveEndGreater;
			}
		}


		/// <summary>
		/// Readonly property which returns height of the selection (number of selected lines).
		/// </summary>
		public int Height
		{
			get
			{
				ValidateTextSelectionObject();
				// An empty selection reports 0 lines, even though the caret is on a line.
				if (_TextSelectionObject.IsEmpty)
					return 0;
				else
                    return _TextSelectionObject.BottomLine - _TextSelectionObject.TopLine + 1;
			}
		}


		/// <summary>
		/// Readonly property which gets all lines in the selection.
		/// </summary>
		public string[] Lines
		{
			get
			{
				// Reads the field directly, so a null selection gives a NullReferenceException
				// here rather than ObjectDisposedException.
				VirtualPoint start = _TextSelectionObject.TopPoint;
				VirtualPoint end = _TextSelectionObject.BottomPoint;
				// The text runs from the top point to the bottom point. The first line therefore
				// starts at the selection's column, not at column 1.
				return SolriNex.StrUtil.SplitLines(TextDocument.GetText(start.Line, start.LineCharOffset, end.Line, end.LineCharOffset));
			}
		}


		/// <summary>
		/// Readonly property which returns whole range of the selection (from the first character of the origin to the character where the end is).
		/// </summary>
		public SourceRange Range
		{
			get
			{
				ValidateTextSelectionObject();
				// The range runs from anchor to active point, so start can come after end when the
				// selection was made upward.
				EnvDTE.TextPoint start = _TextSelectionObject.AnchorPoint;
				EnvDTE.TextPoint end = _TextSelectionObject.ActivePoint;
				return new SourceRange(start.Line, start.LineCharOffset, end.Line, end.LineCharOffset);
			}
		}

		/// <summary>
		/// Readonly property which returns TextDocument instance of the document which the selection belongs to.
		/// </summary>
		public TextDocument TextDocument
		{
			get
			{
				if (_TextDocument == null)
					_TextDocument = SolriNex.Documents.FindTextDocument(TextSelectionObject.Parent);
				return _TextDocument;
			}
		}


		/// <summary>
		/// Readonly property which returns a VirtualPoint object that can expose the location of the active end of the selection.
		/// </summary>
		public VirtualPoint ActivePoint
		{
			get
			{
				return TextSelectionObject.ActivePoint;
			}
		}

		/// <summary>
		/// Readonly property which returns the display column of the origin point (the point where the caret is/was after last MoveTo call).
		/// </summary>
		public int AnchorColumn
		{
			get
			{
				return TextSelectionObject.AnchorColumn;
			}
		}

		/// <summary>
		/// Readonly property which returns the character offset of the origin of the selection within its line 
		/// (the first character in the line has the offset 1).
		/// </summary>
		public int AnchorOffset
		{
			get
			{
				return TextSelectionObject.AnchorPoint.LineCharOffset;
			}
		}

		/// <summary>
		/// Readonly property which returns a VirtualPoint object that can expose the location of the origin of the active selection.
		/// </summary>
		public VirtualPoint AnchorPoint
		{
			get
			{
				return TextSelectionObject.AnchorPoint;
			}
		}

		/// <summary>
		/// Readonly property which returns the bottom line of the selection (last line which is part of the selection).
		/// </summary>
		public int BottomLine
		{
			get
			{
				return TextSelectionObject.BottomLine;
			}
		}

        /// <summary>
        /// Readonly property which returns the bottom line of the selection (last line which is part of the selection).
        /// </summary>
        public int BottomEditLine
        {
            get
            {
                return TextSelectionObject.BottomPoint.Line;
            }
        }

		/// <summary>
		/// Readonly property which returns a VirtualPoint object that can expose the location of the bottom end of the active selection.
		/// </summary>
		public VirtualPoint BottomPoint
		{
			get
			{
				return TextSelectionObject.BottomPoint;
			}
		}

		/// <summary>
		/// Readonly property which returns the display column of the active end of the selection (where the cursor is).
		/// </summary>
		public int CurrentColumn
		{
			get
			{
				return TextSelectionObject.CurrentColumn;
			}
		}

		/// <summary>
		/// Readonly property which returns the caret position as a character offset within the cursor line 
		/// (the first character in the line has the offset 1).
		/// </summary>
		public int CurrentOffset
		{
			get
			{
				return TextSelectionObject.ActivePoint.LineCharOffset;
			}
		}

		/// <summary>
		/// Readonly property which returns the line where the active end of the selection is (where the cursor is).
		/// </summary>
		public int CurrentLine
		{
			get
			{
				return TextSelectionObject.CurrentLine;
			}
		}

		/// <summary>
		/// Readonly property which returns a value which indicates if the end of the selection is after the origin of the selection.
		/// </summary>
		public bool IsActiveEndGreater
		{
			get
			{
				return TextSelectionObject.IsActiveEndGreater;
			}
		}

		/// <summary>
		/// Readonly property which returns a value which indicates with the selection is empty (when the end of the selection is on the same place as the origin of the selection);
		/// </summary>
		public bool IsEmpty
		{
			get
			{
				return TextSelectionObject.IsEmpty;
			}
		}

		/// <summary>
		/// Read-write property which gets or sets the selection mode.
		/// </summary>
		public vsSelectionMode Mode
		{
			get
			{
				return TextSelectionObject.Mode;
			}
			set
			{
				TextSelectionObject.Mode = value;
			}
		}

		/// <summary>
		/// Read-write property which returns or sets the selected text.
		/// </summary>
		public string Text
		{
			get
			{
				return TextSelectionObject.Text;
			}
			set
			{
				TextSelectionObject.Text = value;
			}
		}


		/// <summary>
		/// Readonly property which returns the top line of the selection (first line which is part of the selection).
		/// </summary>
		public int TopEditLine
		{
			get
			{
				return TextSelectionObject.TopPoint.Line;
			}
		}

		/// <summary>
		/// Readonly property which returns the top line of the selection (first line which is part of the selection).
		/// </summary>
		public int TopLine
		{
			get
			{
				return TextSelectionObject.TopLine;
			}
		}

		/// <summary>
		/// Readonly property which returns a VirtualPoint object that can expose the location of the top end of the active selection.
		/// </summary>
		public VirtualPoint TopPoint
		{
			get
			{
				return TextSelectionObject.TopPoint;
			}
		}


		/// <summary>
		/// Deletes the specified number of characters backward (left), starting at the active point.
		/// </summary>
		public void Backspace(int Count)
		{
			TextSelectionObject.Backspace(Count);
		}

		/// <summary>
		/// Places the active point at the start of the selection (on the top line) and cancels the selection.
		/// </summary>
		public void Cancel()
		{
			TextSelectionObject.Cancel();
		}

		/// <summary>
		/// Changes the case of the selected text.
		/// </summary>
		public void ChangeCase(vsCaseOptions How)
		{
			TextSelectionObject.ChangeCase(How);
		}

		/// <summary>
		/// Moves the cursor (the active end of the selection) the specified number of characters 
		/// to the left, extending the selection if the <i>Extend</i> parameter is true.
		/// </summary>
		public void CharLeft(bool Extend, int Count)
		{
			TextSelectionObject.CharLeft(Extend, Count);
		}

		/// <summary>
		/// Moves the cursor (the active end of the selection) the specified number of characters 
		/// to the right, extending the selection if the <i>Extend</i> parameter is true.
		/// </summary>
		public void CharRight(bool Extend, int Count)
		{
			TextSelectionObject.CharRight(Extend, Count);
		}

		/// <summary>
		/// Clears the current bookmark.
		/// </summary>
		public void ClearBookmark()
		{
			TextSelectionObject.ClearBookmark();
		}

		/// <summary>
		/// Places the active point before or after the anchor (the point of origin of the selection)
		/// and cancels the selection (collapses the selection).
		/// </summary>
		public void Collapse()
		{
			TextSelectionObject.Collapse();
		}

		/// <summary>
		/// Copies the selected text to the to the Windows Clipboard.
		/// </summary>
		public void Copy()
		{
			TextSelectionObject.Copy();
		}

		/// <summary>
		/// Moves the selected text to the Windows Clipboard.
		/// </summary>
		public void Cut()
		{
			TextSelectionObject.Cut();
		}

		/// <summary>
		/// Deletes the number of characters specified in the Count argument.
		/// </summary>
		public void Delete(int Count)
		{
			TextSelectionObject.Delete(Count);
		}

		/// <summary>
		/// Moves the cursor left, deleting the number of characters specified in the Count argument.
		/// </summary>
		public void DeleteLeft(int Count)
		{
			TextSelectionObject.DeleteLeft(Count);
		}

		/// <summary>
		/// Deletes tabs, spaces, and other non-printable characters from the current cursor location or throughout the selected text.
		/// </summary>
		public void DeleteWhitespace(vsWhitespaceOptions Direction)
		{
			TextSelectionObject.DeleteWhitespace(Direction);
		}

		/// <summary>
		/// Insert the text specified in the Text argument at the current cursor location.
		/// </summary>
		public void DestructiveInsert(string Text)
		{
			TextSelectionObject.DestructiveInsert(Text);
		}

		/// <summary>
		/// Moves the cursor to the end of the document, extending the selection if the Extend argument is true.
		/// </summary>
		public void EndOfDocument(bool Extend)
		{
			TextSelectionObject.EndOfDocument(Extend);
		}

		/// <summary>
		/// Moves the cursor to the end of the current line, extending the selection if the Extend argument is true.
		/// </summary>
		public void EndOfLine(bool Extend)
		{
			TextSelectionObject.EndOfLine(Extend);
		}

		/// <summary>
		/// Finds the first instance of the given expression or pattern.
		/// </summary>
		public bool FindPattern(string Pattern, int Flags, ref TextRanges Tags)
		{
			return TextSelectionObject.FindPattern(Pattern, Flags, ref Tags);
		}

		/// <summary>
		/// Finds the first instance of the given text.
		/// </summary>
		public bool FindText(string Pattern, int Flags)
		{
			return TextSelectionObject.FindText(Pattern, Flags);
		}

		/// <summary>
		/// Moves to the specified line number, selecting that line if the Select parameter is true.
		/// </summary>
		public void GotoLine(int Line, bool Select)
		{
			TextSelectionObject.GotoLine(Line, Select);
		}

		/// <summary>
		/// Indents the specified number of lines using the indenting size defined on the Tabs dialog box.
		/// </summary>
		public void Indent(int Count)
		{
			TextSelectionObject.Indent(Count);
		}

		/// <summary>
		/// Inserts the input text at the current cursor location.
		/// </summary>
		public void Insert(string Text, int Flags)
		{
			TextSelectionObject.Insert(Text, Flags);
		}

		/// <summary>
		/// Inserts the contents of a file at the current cursor position.
		/// </summary>
		public void InsertFromFile(string File)
		{
			TextSelectionObject.InsertFromFile(File);
		}

		/// <summary>
		/// Moves the cursor down the number of lines specified in the Count argument,
		/// extending the selection if the Extend argument is true.
		/// </summary>
		public void LineDown(bool Extend, int Count)
		{
			TextSelectionObject.LineDown(Extend, Count);
		}

		/// <summary>
		/// Moves the cursor up the number of lines specified in the Count argument, extending the selection if the Extend argument is true.
		/// </summary>
		public void LineUp(bool Extend, int Count)
		{
			TextSelectionObject.LineUp(Extend, Count);
		}

		/// <summary>
		/// Moves the cursor to the specified line and column position, extending the selection if the Extend argument is true.
		/// </summary>
		public void MoveTo(int Line, int Column, bool Extend)
		{
			TextSelectionObject.MoveTo(Line, Column, Extend);
		}

		/// <summary>
		/// Moves the cursor to the specified character position from the beginning of the document, extending the selection if the Extend argument is true.
		/// </summary>
		public void MoveToAbsoluteOffset(int Offset, bool Extend)
		{
			TextSelectionObject.MoveToAbsoluteOffset(Offset, Extend);
		}

		/// <summary>
		/// Moves the cursor to the specified physical (display) line and column position, extending the selection if the Extend argument is true.
		/// </summary>
		public void MoveToDisplayColumn(int Line, int Column, bool Extend)
		{
			TextSelectionObject.MoveToDisplayColumn(Line, Column, Extend);
		}

		/// <summary>
		/// Moves the cursor to the specified line and offset, extending the selection if the Extend argument is true.
		/// </summary>
		public void MoveToLineAndOffset(int Line, int Offset, bool Extend)
		{
			TextSelectionObject.MoveToLineAndOffset(Line, Offset, Extend);
		}

		/// <summary>
		/// Moves the active end of the selection point to the position of the specified TextPoint object, extending the selection if the Extend argument is true.
		/// </summary>
		public void MoveToPoint(EnvDTE.TextPoint Point, bool Extend)
		{
			TextSelectionObject.MoveToPoint(Point, Extend);
		}

		/// <summary>
		/// Inserts the specified number of lines.
		/// </summary>
		public void NewLine(int Count)
		{
			TextSelectionObject.NewLine(Count);
		}

		/// <summary>
		/// Moves the cursor to the next bookmark.
		/// </summary>
		public bool NextBookmark()
		{
			return TextSelectionObject.NextBookmark();
		}

		/// <summary>
		/// Collapses all sibling code elements into a single line with brackets or braces on either side.
		/// </summary>
		public void OutlineSection()
		{
			TextSelectionObject.OutlineSection();
		}

		/// <summary>
		/// Adds characters to the end of each line in the selection up to and including the specified column.
		/// </summary>
		public void PadToColumn(int Column)
		{
			TextSelectionObject.PadToColumn(Column);
		}

		/// <summary>
		/// Moves the cursor down one page (identical to pressing the PAGE DOWN key in the editor), extending the selection if the Extend argument is true.
		/// </summary>
		public void PageDown(bool Extend, int Count)
		{
			TextSelectionObject.PageDown(Extend, Count);
		}

		/// <summary>
		/// Moves the cursor up one page (identical to pressing the PAGE UP key in the editor), extending the selection if the Extend argument is true.
		/// </summary>
		public void PageUp(bool Extend, int Count)
		{
			TextSelectionObject.PageUp(Extend, Count);
		}

		/// <summary>
		/// Pastes text from the Clipboard to the current cursor position.
		/// </summary>
		public void Paste()
		{
			TextSelectionObject.Paste();
		}

		/// <summary>
		/// Moves the cursor to the previous bookmark.
		/// </summary>
		public bool PreviousBookmark()
		{
			return TextSelectionObject.PreviousBookmark();
		}

		/// <summary>
		/// Replaces the first instance of the given expression or pattern with the specified replacement text.
		/// </summary>
		public bool ReplacePattern(string Pattern, string Replace, int Flags, ref TextRanges Tags)
		{
			return TextSelectionObject.ReplacePattern(Pattern, Replace, Flags, ref Tags);
		}

		/// <summary>
		/// Replaces the first instance of the given string with the specified replacement string.
		/// </summary>
		public bool ReplaceText(string Pattern, string Replace, int Flags)
		{
			return TextSelectionObject.ReplaceText(Pattern, Replace, Flags);
		}

		/// <summary>
		/// Selects the entire contents of the document.
		/// </summary>
		public void SelectAll()
		{
			TextSelectionObject.SelectAll();
		}

		/// <summary>
		/// Selects the entire current line of text.
		/// </summary>
		public void SelectLine()
		{
			TextSelectionObject.SelectLine();
		}

		/// <summary>
		/// Sets a bookmark at the current cursor position.
		/// </summary>
		public void SetBookmark()
		{
			TextSelectionObject.SetBookmark();
		}

		/// <summary>
		/// Formats all of the text according to the document's language-specific smart formatting settings.
		/// </summary>
		public void SmartFormat()
		{
			TextSelectionObject.SmartFormat();
		}

		/// <summary>
		/// Moves the cursor to the beginning of the document, extending the selection if the Extend argument is true.
		/// </summary>
		public void StartOfDocument(bool Extend)
		{
			TextSelectionObject.StartOfDocument(Extend);
		}

		/// <summary>
		/// Moves the cursor to the beginning of the line, 
		/// extending the selection if the Extend argument is true.
		/// </summary>
		public void StartOfLine(vsStartOfLineOptions Where, bool Extend)
		{
			TextSelectionObject.StartOfLine(Where, Extend);
		}
		
		/// <summary>
		/// Swaps active end of the selection and the point of origin (the place where MoveTo... methods place the cursor).
		/// </summary>
		public void SwapAnchor()
		{
			TextSelectionObject.SwapAnchor();
		}

		/// <summary>
		/// Replaces spaces in the text with tabs where possible.
		/// </summary>
		public void Tabify()
		{
			TextSelectionObject.Tabify();
		}

		/// <summary>
		/// Unindents the specified number of lines by one level of indentation.
		/// </summary>
		public void Unindent(int Count)
		{
			TextSelectionObject.Unindent(Count);
		}

		/// <summary>
		/// Replaces the tabs in the selected text or at the cursor position with spaces.
		/// </summary>
		public void Untabify()
		{
			TextSelectionObject.Untabify();
		}

		/// <summary>
		/// Moves the cursor one word to the left of the cursor position, extending the selection if the Extend argument is true.
		/// </summary>
		public void WordLeft(bool Extend, int Count)
		{
			TextSelectionObject.WordLeft(Extend, Count);
		}

		/// <summary>
		/// Moves the cursor one word to the right of the cursor position, extending the selection if the Extend argument is true.
		/// </summary>
		public void WordRight(bool Extend, int Count)
		{
			TextSelectionObject.WordRight(Extend, Count);
		}


		/// <summary>
		/// Deletes one character backward (left), starting at the active point.
		/// </summary>
		public void Backspace()
		{
			TextSelectionObject.Backspace(1);
		}

		/// <summary>
		/// Deletes one character.
		/// </summary>
		public void Delete()
		{
			TextSelectionObject.Delete(1);
		}

		/// <summary>
		/// Moves the cursor to the end of the current line.
		/// </summary>
		public void EndOfLine()
		{
			TextSelectionObject.EndOfLine(false);
		}

		/// <summary>
		/// Moves to the specified line number.
		/// </summary>
		public void GotoLine(int Line)
		{
			TextSelectionObject.GotoLine(Line, false);
		}

		/// <summary>
		/// Positions the cursor and selects the specified line,
		/// </summary>
		public void SelectLine(int Line)
		{
			TextSelectionObject.GotoLine(Line, true);
		}

		/// <summary>
		/// Indents one line one step of indentation using the specified indenting size defined on the Tabs dialog box.
		/// </summary>
		public void Indent()
		{
			TextSelectionObject.Indent(1);
		}

		/// <summary>
		/// Inserts the input text at the current selection.
		/// </summary>
		public void Insert(string Text)
		{
			// The flag value 1 is passed straight through to EnvDTE's Insert flags.
			TextSelectionObject.Insert(Text, 1);
		}
		/// <summary>
		/// Moves the cursor down one line, extending the selection if the Extend argument is true.
		/// </summary>
		public void LineDown(bool Extend)
		{
			TextSelectionObject.LineDown(Extend, 1);
		}

		/// <summary>
		/// Moves the cursor down the specified number of lines, loosing the selection, if any.
		/// </summary>
		public void LineDown(int Count)
		{
			TextSelectionObject.LineDown(false, Count);
		}

		/// <summary>
		/// Moves the cursor down one line, loosing the selection, if any.
		/// </summary>
		public void LineDown()
		{
			TextSelectionObject.LineDown(false, 1);
		}

		/// <summary>
		/// Moves the cursor up one line, extending the selection if the Extend argument is true.
		/// </summary>
		public void LineUp(bool Extend)
		{
			TextSelectionObject.LineUp(Extend, 1);
		}

		/// <summary>
		/// Moves the cursor up the specified number of lines, loosing the selection, if any.
		/// </summary>
		public void LineUp(int Count)
		{
			TextSelectionObject.LineUp(false, Count);
		}

		/// <summary>
		/// Moves the cursor up one line, loosing the selection, if any.
		/// </summary>
		public void LineUp()
		{
			TextSelectionObject.LineUp(false, 1);
		}

		/// <summary>
		/// Moves the cursor to the specified line and column position.
		/// </summary>
		public void MoveTo(int Line, int Column)
		{
			TextSelectionObject.MoveTo(Line, Column, false);
		}

		/// <summary>
		/// Moves the cursor to the specified character position from the beginning of the document.
		/// </summary>
		public void MoveToAbsoluteOffset(int Offset)
		{
			TextSelectionObject.MoveToAbsoluteOffset(Offset, false);
		}

		/// <summary>
		/// Moves the cursor to the specified physical (display) line and column position.
		/// </summary>
		public void MoveToDisplayColumn(int Line, int Column)
		{
			TextSelectionObject.MoveToDisplayColumn(Line, Column, false);
		}

		/// <summary>
		/// Moves the cursor to the specified line and offset.
		/// </summary>
		public void MoveToLineAndOffset(int Line, int Offset)
		{
			TextSelectionObject.MoveToLineAndOffset(Line, Offset, false);
		}

		/// <summary>
		/// Moves the active end of the selection point to the position of the specified TextPoint object.
		/// </summary>
		public void MoveToPoint(EnvDTE.TextPoint Point)
		{
			TextSelectionObject.MoveToPoint(Point, false);
		}

		/// <summary>
		/// Inserts one new line.
		/// </summary>
		public void NewLine()
		{
			TextSelectionObject.NewLine(1);
		}

		/// <summary>
		/// Moves the cursor down one page (identical to pressing the PAGE DOWN key in the editor), extending the selection if the Extend argument is true.
		/// </summary>
		public void PageDown(bool Extend)
		{
			TextSelectionObject.PageDown(Extend, 1);
		}

		/// <summary>
		/// Moves the cursor down one page (identical to pressing the PAGE DOWN key in the editor).
		/// </summary>
		public void PageDown()
		{
			TextSelectionObject.PageDown(false, 1);
		}

		/// <summary>
		/// Moves the cursor up one page (identical to pressing the PAGE UP key in the editor), extending the selection if the Extend argument is true.
		/// </summary>
		public void PageUp(bool Extend)
		{
			TextSelectionObject.PageUp(Extend, 1);
		}

		/// <summary>
		/// Moves the cursor up one page (identical to pressing the PAGE UP key in the editor).
		/// </summary>
		public void PageUp()
		{
			TextSelectionObject.PageUp(false, 1);
		}

		/// <summary>
		/// Moves the cursor to the beginning of the document.
		/// </summary>
		public void StartOfDocument()
		{
			TextSelectionObject.StartOfDocument(false);
		}

		/// <summary>
		/// Moves the cursor to the beginning of the line.
		/// </summary>
		public void StartOfLine(vsStartOfLineOptions Where)
		{
			TextSelectionObject.StartOfLine(Where, false);
		}

		/// <summary>
		/// Unindents one line one level of indentation using the indenting size defined on the Tabs dialog box.
		/// </summary>
		public void Unindent()
		{
			TextSelectionObject.Unindent(1);
		}

		/// <summary>
		/// Moves the cursor one word to the left of the cursor position, extending the selection if the Extend argument is true.
		/// </summary>
		public void WordLeft(bool Extend)
		{
			TextSelectionObject.WordLeft(Extend, 1);
		}

		/// <summary>
		/// Moves the cursor one word to the left of the cursor position, without extending the selection.
		/// </summary>
		public void WordLeft()
		{
			TextSelectionObject.WordLeft(false, 1);
		}

		/// <summary>
		/// Moves the cursor one word to the right of the cursor position, extending the selection if the Extend argument is true.
		/// </summary>
		public void WordRight(bool Extend)
		{
			TextSelectionObject.WordRight(Extend, 1);
		}

		/// <summary>
		/// Moves the cursor one word to the right of the cursor position, without extending the selection.
		/// </summary>
		public void WordRight()
		{
			TextSelectionObject.WordRight(false, 1);
		}


		#region Old get-method style

		/// <summary>
		/// Readonly method which returns height of the selection (number of selected lines).
		/// </summary>
		[System.Obsolete("Use TextSelection.Height")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public int GetHeight()
		{
			return Height;
		}

		/// <summary>
		/// Readonly method which gets all lines in the selection.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[System.Obsolete("Use TextSelection.Lines")]
		public string[] GetLines()
		{
			return Lines;
		}

		/// <summary>
		/// Readonly property which returns whole range of the selection (from the first character of the origin to the character where the end is).
		/// </summary>
		[System.Obsolete("Use TextSelection.Range")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public SourceRange GetRange()
		{
			return Range;
		}

		#endregion

		#region Old select-methods style

		/// <summary>
		/// Positions the cursor and selects multiple lines 
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[System.Obsolete("Use TextSelection.Select")]
		public void SelectLines(int startLine, int stopLine)
		{
			Select(startLine, stopLine);
		}

		/// <summary>
		/// Selects the specified range.
		/// </summary>
		[System.Obsolete("Use TextSelection.Select")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void SelectRange(SourceRange range)
		{
			Select(range);
		}

		/// <summary>
		/// Positions the cursor and selects the specified text range
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[System.Obsolete("Use TextSelection.Select")]
		public void SelectRange(SourcePoint start, SourcePoint end)
		{
			Select(start, end);
		}

		/// <summary>
		/// Positions the cursor and selects the specified text range
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[System.Obsolete("Use TextSelection.Select")]
		public void SelectRange(EnvDTE.TextPoint anchorPoint, EnvDTE.TextPoint activePoint)
		{
			Select(anchorPoint, activePoint);
		}

		/// <summary>
		/// Selects the specified text range
		/// </summary>
		[System.Obsolete("Use TextSelection.Select")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void SelectRange(int startLine, int startOffset, int endLine, int endOffset)
		{
			Select(startLine, startOffset, endLine, endOffset);
		}
		#endregion
	}
}
