/*
 * Shrinks an editor selection so it starts at its first non-whitespace character and ends after
 * its last one. The start and end methods read the selected text from the active document, count
 * whole blank lines and leading or trailing whitespace with the trimming helpers, and map those
 * counts back to document positions. TrimSelectionRange combines both and falls back to the
 * untrimmed logical range when the selection is blank or a point comes back empty.
 */
namespace Refactor_Extractions {
	using System;
	
	using DevExpress.SolriNex.Core;
	using DevExpress.SolriNex.StructuralParser;
	
	public sealed class SelectionUtils {
		SelectionUtils(){ }
		/// <summary>
		/// Walks lines from the top; each whitespace-only line before the last adds one to
		/// lineOffset, and the first line with text sets columnsOffset to its indentation. Two
		/// blank lines and then a line indented by three spaces give lineOffset 2 and columnsOffset
		/// 3.
		/// </summary>
		public static void GetTextStartTrimming(string text, out int lineOffset, out int columnsOffset) {
			lineOffset			= 0;
			columnsOffset		= SolriNex.StrUtil.GetLeadingWhiteSpaceCharCount(text);
			int lineCount		= SolriNex.StrUtil.CountLines(text);
			for(int i = 1; i <= lineCount; i++) {
				string lineText		= SolriNex.StrUtil.GetLineText(text, i);
				columnsOffset		= SolriNex.StrUtil.GetLeadingWhiteSpaceCharCount(lineText);
				if(columnsOffset != lineText.Length) {
					break;
				}
				if(i < lineCount) {
					lineOffset++;
				}
			}
		}
		/// <summary>
		/// Mirrors the start case, walking up from the last line and counting trailing whitespace
		/// on the first line with text.
		/// </summary>
		public static void GetTextEndTrimming(string text, out int lineOffset, out int columnsOffset) {
			lineOffset					= 0;
			columnsOffset				= SolriNex.StrUtil.GetClosingWhiteSpaceCharCount(text);
			int lineCount				= SolriNex.StrUtil.CountLines(text);
			for(int i = lineCount; i >= 1; i--) {
				string lineText			= SolriNex.StrUtil.GetLineText(text, i);
				columnsOffset			= SolriNex.StrUtil.GetClosingWhiteSpaceCharCount(lineText);
				if(columnsOffset != lineText.Length) {
					break;
				}
				if(i > 0) {
					lineOffset++;
				}
			}
		}
		public static SourcePoint GetTrimSelectionStart(TextViewSelection selection) {
			if(selection == null || selection.LogicalRange == SourceRange.Empty)
				return SourcePoint.Empty;
			SourceRange range	= selection.LogicalRange;
			TextDocument document	= SolriNex.Documents.ActiveTextDocument;
			string selectionText	= document.GetText(range);
			int lineOffset, columnOffset;
			GetTextStartTrimming(selectionText, out lineOffset, out columnOffset);
			// With no blank lines skipped, the start stays on its line, shifted right; otherwise
			// it moves down to the first line with text, at column 1 plus its indentation.
			if(lineOffset == 0) {
				return new SourcePoint(range.Start.Line, range.Start.Offset + columnOffset);
			}else {
				return new SourcePoint(range.Start.Line + lineOffset, 1 + columnOffset);
			}
		}
		public static SourcePoint GetTrimSelectionEnd(TextViewSelection selection) {
			if(selection == null || selection.LogicalRange == SourceRange.Empty)
				return SourcePoint.Empty;
			SourceRange range	= selection.LogicalRange;
			TextDocument document	= SolriNex.Documents.ActiveTextDocument;
			string selectionText	= document.GetText(range);
			int lineOffset, columnOffset;
			GetTextEndTrimming(selectionText, out lineOffset, out columnOffset);
			// After skipping blank lines, the end is placed one past the line's last
			// non-whitespace character: its full length plus one minus the trailing whitespace.
			if(lineOffset == 0) {
				return new SourcePoint(range.End.Line, range.End.Offset - columnOffset);
			}else {
				int line = range.End.Line - lineOffset;
				return new SourcePoint(line, 1 + document.GetLineLength(line) - columnOffset);
			}
		}
		public static bool HasText(TextViewSelection selection) {
			if(selection == null || !selection.Exists)
				return false;
			return selection.Text.Trim().Length > 0;
		}
		/// <summary>
		/// HasText is checked first so the trimming helpers always find a line with text; a blank
		/// selection returns its full logical range.
		/// </summary>
		public static SourceRange TrimSelectionRange(TextViewSelection selection) {
			if(selection == null) return SourceRange.Empty;
			if(!HasText(selection)) 
				return selection.Range.LogicalRange;
			SourcePoint start	= GetTrimSelectionStart(selection);
			SourcePoint end		= GetTrimSelectionEnd(selection);
			if(start.IsEmpty || end.IsEmpty)
				return selection.Range.LogicalRange;
			return new SourceRange(start, end);
		}
	}
}
