// IDE stand-in (stubs/Ide): the editor operations that edit points and the selection share (words, lines,
// indenting, case, white space, tabs), over a buffer.
namespace IdeStandIn {
	using System;
	using System.Globalization;
	using System.Text;
	using System.Text.RegularExpressions;
	using EnvDTE;

	static class Editing {
		public const int TabSize = 4;
		public const int IndentSize = 4;
		/// <summary>The editor's tab option: indents are written with tabs (keep tabs).</summary>
		public const bool InsertTabs = true;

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
				string indent = IndentText(buffer.DisplayColumnOf(textStart, TabSize) - 1, useTabs);
				if (buffer.GetText(start, textStart) != indent)
					buffer.Replace(start, textStart - start, indent);
			}
		}

		/// <summary>
		/// The smart format of the lines. In a brace language (C#, C++) each line that starts in code is indented
		/// by its block depth: a closing brace one level less, a case's statements and a statement embedded under
		/// an if, else (also after a closing brace) or loop one level more for each such head above it; a blank line
		/// is emptied; directives and lines inside comments and strings stay. Visual Basic is indented by its blocks
		/// (FormatBasicLines). In other languages the leading white space keeps its width. Indents are written as the
		/// tab option says.
		/// </summary>
		/// <summary>The markup editor's format of a line: within its tags the attributes stand one space apart (a run of
		/// white space becomes one space, a space parts a quoted value from the name after it).</summary>
		static string FormatTags(string line) {
			StringBuilder result = new StringBuilder();
			bool inTag = false;
			char quote = '\0';
			for (int i = 0; i < line.Length; i++) {
				char c = line[i], next = i + 1 < line.Length ? line[i + 1] : '\0';
				if (quote != '\0') {
					result.Append(c);
					if (c == quote) {
						quote = '\0';
						if (Char.IsLetter(next))
							result.Append(' ');
					}
					continue;
				}
				if (inTag && (c == ' ' || c == '\t')) {
					if (next != ' ' && next != '\t')
						result.Append(' ');
					continue;
				}
				if (c == '<' || c == '>')
					inTag = c == '<';
				else if (inTag && (c == '"' || c == '\''))
					quote = c;
				result.Append(c);
			}
			return result.ToString();
		}
		public static void FormatLines(TextBuffer buffer, int firstLine, int lastLine, string language) {
			int first = Math.Min(firstLine, lastLine), last = Math.Max(firstLine, lastLine);
			if (language == "Basic") {
				FormatBasicLines(buffer, first, last);
				return;
			}
			if (language != "CSharp" && language != "C/C++") {
				RetabLines(buffer, first, last, InsertTabs);
				if (language == "HTML" || language == "XML")
					for (int current = first; current <= last; current++) {
						string formatted = FormatTags(buffer.LineText(current));
						if (formatted != buffer.LineText(current))
							buffer.Replace(buffer.LineStart(current), buffer.LineLength(current), formatted);
					}
				return;
			}
			int[] depths = new int[last + 1];
			bool[] code = new bool[last + 1];
			string text = buffer.Text;
			int line = 0, depth = 0;
			char state = ' ';
			for (int i = 0; i <= text.Length && line <= last; i++) {
				for (; line <= last && buffer.LineStart(line) <= i; line++) {
					depths[line] = depth;
					code[line] = state == ' ';
				}
				char c = i < text.Length ? text[i] : '\n', next = i + 1 < text.Length ? text[i + 1] : '\0';
				if (state == ' ') {
					if (c == '/' && (next == '/' || next == '*'))
						state = next;
					else if (c == '@' && next == '"')
						state = '@';
					else if (c == '"' || c == '\'')
						state = c;
					else if (c == '{')
						depth++;
					else if (c == '}')
						depth = Math.Max(0, depth - 1);
					if (state == '/' || state == '*' || state == '@')
						i++;
				}
				else if (state == '*') {
					if (c == '*' && next == '/') {
						state = ' ';
						i++;
					}
				}
				else if (state == '@') {
					if (c == '"' && next == '"')
						i++;
					else if (c == '"')
						state = ' ';
				}
				else if (c == '\r' || c == '\n')
					state = ' ';
				else if (c == '\\' && state != '/')
					i++;
				else if (c == state && state != '/')
					state = ' ';
			}
			for (int current = first; current <= last; current++) {
				string trimmed = buffer.LineText(current).Trim();
				if (code[current] && trimmed.Length == 0 && buffer.LineLength(current) > 0)
					buffer.Replace(buffer.LineStart(current), buffer.LineLength(current), String.Empty);
				if (!code[current] || trimmed.Length == 0 || trimmed[0] == '#' && !Regex.IsMatch(trimmed, @"^#(end)?region\b"))
					continue;
				int level = depths[current];
				if (trimmed[0] == '}')
					level--;
				else if (!IsCaseLabel(trimmed)) {
					for (int previous = current - 1; trimmed[0] != '{'; previous--, level++) {
						while (previous >= 0 && (buffer.LineText(previous).Trim().Length == 0 || buffer.LineText(previous).Trim()[0] == '#'))
							previous--;
						string before = previous < 0 ? String.Empty : buffer.LineText(previous).Trim().TrimStart('}').TrimStart();
						if (!(before == "else" || before == "do" || before.EndsWith(")") && Regex.IsMatch(before, @"^(if|else\s+if|for|foreach|while|using|lock|fixed)\b")))
							break;
					}
					for (int back = current - 1; back >= 0 && depths[back] >= depths[current]; back--)
						if (depths[back] == depths[current] && IsCaseLabel(buffer.LineText(back).Trim())) {
							level++;
							break;
						}
				}
				int start = buffer.LineStart(current);
				int textStart = FirstTextOffset(buffer, current);
				string indent = IndentText(Math.Max(0, level) * IndentSize, InsertTabs);
				if (buffer.GetText(start, textStart) != indent)
					buffer.Replace(start, textStart - start, indent);
			}
		}
		/// <summary>
		/// Visual Basic's smart format: each statement is indented by the blocks it stands in (If/End If, With/End
		/// With, For/Next, Do/Loop, Sub/End Sub, Class/End Class, ...), the parts of a block (Else, ElseIf, Catch,
		/// Finally) at the level of its head, a Select's Case one level in and its statements one more; a line
		/// continued from the one before (" _") one level more than the statement's first, unless that line held
		/// attributes alone; a blank line is emptied, directives stay.
		/// </summary>
		static void FormatBasicLines(TextBuffer buffer, int first, int last) {
			const RegexOptions options = RegexOptions.IgnoreCase;
			const string modifiers = @"^(?:<[^>]*>\s*)*(?:(?:Public|Private|Protected|Friend|Shared|Static|Overrides|Overridable|NotOverridable|MustOverride|Overloads|Shadows|Partial|MustInherit|NotInheritable|ReadOnly|WriteOnly|Default|Widening|Narrowing|Custom)\s+)*";
			System.Collections.Generic.List<string> blocks = new System.Collections.Generic.List<string>();
			string statement = String.Empty;
			int statementLevel = 0;
			bool attributes = false;
			for (int line = 0; line <= last; line++) {
				string text = buffer.LineText(line);
				// The line's code: strings emptied, the comment dropped.
				StringBuilder code = new StringBuilder();
				bool inString = false;
				foreach (char c in text) {
					if (c == '"')
						inString = !inString;
					else if (!inString && (c == '\'' || c == '\u2018' || c == '\u2019'))
						break;
					if (!inString || c == '"')
						code.Append(c);
				}
				string trimmed = code.ToString().Trim();
				bool continuation = statement.Length > 0;
				int level = blocks.Count;
				if (continuation)
					level = statementLevel + (attributes ? 0 : 1);
				else if (trimmed.Length > 0 && trimmed[0] != '#') {
					string top = blocks.Count > 0 ? blocks[blocks.Count - 1] : String.Empty;
					Match end = Regex.Match(trimmed, @"^(?:End\s+(\w+)|(Next|Loop|Wend)\b)", options);
					if (end.Success && (end.Groups[2].Success || Regex.IsMatch(end.Groups[1].Value, @"^(If|With|Sub|Function|Property|Get|Set|Class|Module|Structure|Interface|Enum|Namespace|Select|Try|Using|SyncLock|While|Event|AddHandler|RemoveHandler|RaiseEvent|Operator)$", options))) {
						if (String.Equals(end.Groups[1].Value, "Select", StringComparison.OrdinalIgnoreCase) && top == "Case")
							blocks.RemoveAt(blocks.Count - 1);
						if (blocks.Count > 0)
							blocks.RemoveAt(blocks.Count - 1);
						level = blocks.Count;
					}
					else if (Regex.IsMatch(trimmed, @"^(Else|ElseIf|Catch|Finally)\b", options))
						level = Math.Max(0, blocks.Count - 1);
					else if (Regex.IsMatch(trimmed, @"^Case\b", options) && top == "Case") {
						blocks.RemoveAt(blocks.Count - 1);
						level = blocks.Count;
					}
				}
				if (line >= first) {
					if (text.Trim().Length == 0) {
						if (text.Length > 0)
							buffer.Replace(buffer.LineStart(line), text.Length, String.Empty);
					}
					else if (text.Trim()[0] != '#') {
						int start = buffer.LineStart(line);
						int textStart = FirstTextOffset(buffer, line);
						string indent = IndentText(level * IndentSize, InsertTabs);
						if (buffer.GetText(start, textStart) != indent)
							buffer.Replace(start, textStart - start, indent);
					}
				}
				if (trimmed.Length == 0 || trimmed[0] == '#')
					continue;
				if (!continuation) {
					statementLevel = level;
					attributes = trimmed.StartsWith("<");
				}
				if (trimmed.EndsWith(" _") || trimmed == "_") {
					statement += trimmed.Substring(0, trimmed.Length - 1) + " ";
					continue;
				}
				statement += trimmed;
				// The block the whole statement opens, if any.
				string head = Regex.Replace(statement, modifiers, String.Empty, options);
				string inside = blocks.Count > 0 ? blocks[blocks.Count - 1] : String.Empty;
				string opened = null;
				Match block = Regex.Match(head, @"^(Class|Module|Structure|Interface|Enum|Namespace|Sub|Function|Property|Operator|Event|Get|Set|AddHandler|RemoveHandler|RaiseEvent|With|For|While|Do|Try|Using|SyncLock|Select|Case)\b", options);
				string keyword = block.Success ? block.Groups[1].Value.ToLowerInvariant() : String.Empty;
				bool bodiless = inside == "Interface" || Regex.IsMatch(statement, @"\bMustOverride\b", options);
				if (keyword == "class" || keyword == "module" || keyword == "structure" || keyword == "interface" || keyword == "enum" || keyword == "namespace")
					opened = block.Groups[1].Value;
				else if ((keyword == "sub" || keyword == "function" || keyword == "property" || keyword == "operator") && !bodiless)
					opened = keyword;
				else if (keyword == "event" && Regex.IsMatch(statement, @"\bCustom\s+Event\b", options) && !bodiless)
					opened = "Event";
				else if ((keyword == "get" || keyword == "set") && inside == "property" || (keyword == "addhandler" || keyword == "removehandler" || keyword == "raiseevent") && inside == "Event")
					opened = keyword;
				else if (keyword == "with" || keyword == "for" || keyword == "while" || keyword == "do" || keyword == "try" || keyword == "using" || keyword == "synclock")
					opened = keyword;
				else if (keyword == "select")
					opened = "Select";
				else if (keyword == "case" && (inside == "Select"))
					opened = "Case";
				else if (Regex.IsMatch(head, @"^If\b.*\bThen$", options))
					opened = "if";
				if (opened != null)
					blocks.Add(opened);
				statement = String.Empty;
			}
		}
		static bool IsCaseLabel(string trimmed) {
			return (trimmed.StartsWith("case ") || trimmed.StartsWith("default")) && trimmed.EndsWith(":");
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
