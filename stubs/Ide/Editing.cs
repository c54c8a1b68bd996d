// IDE stand-in (stubs/Ide): the editor operations that edit points and the selection share (words, lines,
// indenting, case, white space, tabs), over a buffer.
namespace IdeStandIn {
	using System;
	using System.Globalization;
	using System.Text;
	using EnvDTE;

	static class Editing {
		public const int TabSize = 4;
		public const int IndentSize = 4;

		static int Kind(char c) {
			if (Char.IsLetterOrDigit(c) || c == '_')
				return 1;
			if (c == ' ' || c == '\t')
				return 0;
			if (c == '\r' || c == '\n')
				return 3;
			return 2;
		}

		/// <summary>The start of the next word: the rest of this word (or one symbol), then the blanks after it.</summary>
		public static int WordRight(TextBuffer buffer, int offset, int count) {
			string text = buffer.Text;
			for (int n = 0; n < count && offset < text.Length; n++) {
				int kind = Kind(text[offset]);
				if (kind == 3)
					offset = buffer.LineStart(buffer.LineOf(offset) + 1);
				else if (kind == 2)
					offset++;
				else
					while (offset < text.Length && Kind(text[offset]) == 1)
						offset++;
				while (offset < text.Length && Kind(text[offset]) == 0)
					offset++;
			}
			return offset;
		}
		public static int WordLeft(TextBuffer buffer, int offset, int count) {
			string text = buffer.Text;
			for (int n = 0; n < count && offset > 0; n++) {
				while (offset > 0 && Kind(text[offset - 1]) == 0)
					offset--;
				if (offset == 0)
					break;
				int kind = Kind(text[offset - 1]);
				if (kind == 3)
					offset = buffer.LineEnd(buffer.LineOf(offset) - 1);
				else if (kind == 2)
					offset--;
				else
					while (offset > 0 && Kind(text[offset - 1]) == 1)
						offset--;
			}
			return offset;
		}

		/// <summary>Moves lines up (negative) or down, keeping the display column.</summary>
		public static int MoveLines(TextBuffer buffer, int offset, int lines) {
			int column = buffer.DisplayColumnOf(offset, TabSize);
			int line = Math.Max(0, Math.Min(buffer.LineCount - 1, buffer.LineOf(offset) + lines));
			return buffer.OffsetOfDisplayColumn(line, column, TabSize);
		}

		public static int FirstTextOffset(TextBuffer buffer, int line) {
			int offset = buffer.LineStart(line), end = buffer.LineEnd(line);
			while (offset < end && Kind(buffer.Text[offset]) == 0)
				offset++;
			return offset;
		}

		static string IndentText(int columns, bool useTabs) {
			if (!useTabs)
				return new string(' ', columns);
			return new string('\t', columns / TabSize) + new string(' ', columns % TabSize);
		}

		/// <summary>Changes the leading white space of each line by levels indent levels (negative: unindent).</summary>
		public static void IndentLines(TextBuffer buffer, int firstLine, int lastLine, int levels) {
			for (int line = Math.Min(firstLine, lastLine); line <= Math.Max(firstLine, lastLine); line++) {
				int start = buffer.LineStart(line);
				int textStart = FirstTextOffset(buffer, line);
				if (levels > 0 && textStart == buffer.LineEnd(line))
					continue;
				int columns = buffer.DisplayColumnOf(textStart, TabSize) - 1;
				int newColumns = Math.Max(0, columns + levels * IndentSize);
				buffer.Replace(start, textStart - start, IndentText(newColumns, buffer.Text.IndexOf('\t', start, textStart - start) >= 0));
			}
		}

		/// <summary>Tabify (useTabs) or untabify the leading white space of the lines.</summary>
		public static void RetabLines(TextBuffer buffer, int firstLine, int lastLine, bool useTabs) {
			for (int line = Math.Min(firstLine, lastLine); line <= Math.Max(firstLine, lastLine); line++) {
				int start = buffer.LineStart(line);
				int textStart = FirstTextOffset(buffer, line);
				buffer.Replace(start, textStart - start, IndentText(buffer.DisplayColumnOf(textStart, TabSize) - 1, useTabs));
			}
		}

		public static void ChangeCase(TextBuffer buffer, int start, int end, vsCaseOptions how) {
			string text = buffer.GetText(start, end);
			string result;
			switch (how) {
				case vsCaseOptions.vsCaseOptionsLowercase:
					result = text.ToLower();
					break;
				case vsCaseOptions.vsCaseOptionsUppercase:
					result = text.ToUpper();
					break;
				default:
					result = CultureInfo.CurrentCulture.TextInfo.ToTitleCase(text.ToLower());
					break;
			}
			buffer.Replace(Math.Min(start, end), text.Length, result);
		}

		/// <summary>Deletes the blanks around offset on its line, or the empty lines around its line.</summary>
		public static void DeleteWhitespace(TextBuffer buffer, int offset, vsWhitespaceOptions direction) {
			if (direction == vsWhitespaceOptions.vsWhitespaceOptionsHorizontal) {
				int line = buffer.LineOf(offset);
				int start = offset, end = offset;
				while (start > buffer.LineStart(line) && Kind(buffer.Text[start - 1]) == 0)
					start--;
				while (end < buffer.LineEnd(line) && Kind(buffer.Text[end]) == 0)
					end++;
				buffer.Delete(start, end);
				return;
			}
			int first = buffer.LineOf(offset), last = first;
			while (first > 0 && buffer.LineText(first - 1).Trim().Length == 0)
				first--;
			while (last < buffer.LineCount - 1 && buffer.LineText(last + 1).Trim().Length == 0)
				last++;
			bool currentBlank = buffer.LineText(buffer.LineOf(offset)).Trim().Length == 0;
			int keepLine = buffer.LineOf(offset);
			// The blank lines go; the line of the point stays when it holds text.
			for (int line = last; line >= first; line--) {
				if (line == keepLine && !currentBlank)
					continue;
				if (line + 1 < buffer.LineCount)
					buffer.Delete(buffer.LineStart(line), buffer.LineStart(line + 1));
				else if (line > 0)
					buffer.Delete(buffer.LineEnd(line - 1), buffer.LineEnd(line));
			}
		}

		/// <summary>Inserts blanks at offset until it stands at the display column; returns the new offset.</summary>
		public static int PadToColumn(TextBuffer buffer, int offset, int column) {
			int current = buffer.DisplayColumnOf(offset, TabSize);
			if (current >= column)
				return offset;
			string pad = new string(' ', column - current);
			buffer.Insert(offset, pad);
			return offset + pad.Length;
		}

		/// <summary>The line break the buffer already uses (the first one), else the platform's.</summary>
		public static string LineBreak(TextBuffer buffer) {
			if (buffer.LineCount > 1) {
				int end = buffer.LineEnd(0);
				return buffer.Text.Substring(end, buffer.LineStart(1) - end);
			}
			return Environment.NewLine;
		}
	}
}
