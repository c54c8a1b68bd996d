using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Text;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.Text;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The core's service for string helpers (SolriNex.StrUtil): line terminators, lines and their
	/// white space, quotes, the tags that mark names, expressions, types and links in generated
	/// code, and positions in a text. Lines are counted from 1, as in SourcePoint.
	/// </summary>
	public sealed partial class StringServices : Service
	{
		const string STR_LinkTagStart = "\u00ABLink(";
		const string STR_LinkTagEnd = ")\u00BB";
		const string STR_NameTagStart = "\u2039";
		const string STR_NameTagEnd = "\u203A";
		const string STR_ExpressionTagStart = "\u2045";
		const string STR_ExpressionTagEnd = "\u2046";

		readonly SharedStringBuilderManager _StringBuilders = new SharedStringBuilderManager();

		internal StringServices() : base()
		{
		}

		protected internal override string Name
		{
			get { return "StrUtil"; }
		}

		public string CrLf
		{
			get { return "\r\n"; }
		}

		public bool IsNullOrEmpty(string value)
		{
			return StringUtils.IsNullOrEmpty(value);
		}

		/// <summary>
		/// A builder from the shared pool; disposing it gives it back.
		/// </summary>
		public SharedStringBuilder GetSharedStringBuilder()
		{
			return _StringBuilders.Request();
		}

		#region Line terminators
		static bool IsLineTerminatorChar(char ch)
		{
			return ch == '\r' || ch == '\n' || ch == '\u2028' || ch == '\u2029';
		}

		/// <summary>
		/// The length of the line terminator at index (2 for "\r\n"), 0 if none starts there.
		/// </summary>
		static int TerminatorLengthAt(string text, int index)
		{
			if (index >= text.Length || !IsLineTerminatorChar(text[index]))
				return 0;
			if (text[index] == '\r' && index + 1 < text.Length && text[index + 1] == '\n')
				return 2;
			return 1;
		}

		/// <summary>
		/// The line break the text uses: that of its first line; None for one line.
		/// </summary>
		public LineTerminator GuessLineTerminator(string text)
		{
			int index = text == null ? -1 : text.IndexOfAny(new char[] { '\r', '\n', '\u2028', '\u2029' });
			if (index < 0)
				return LineTerminator.None;
			switch (text[index])
			{
				case '\r':
					return index + 1 < text.Length && text[index + 1] == '\n' ? LineTerminator.MSDOS : LineTerminator.Mac;
				case '\n':
					return LineTerminator.Unix;
				case '\u2028':
					return LineTerminator.LineSeparator;
				default:
					return LineTerminator.ParagraphSeparator;
			}
		}
		public string GetLineTerminatorText(LineTerminator terminator)
		{
			switch (terminator)
			{
				case LineTerminator.MSDOS:
					return "\r\n";
				case LineTerminator.Mac:
					return "\r";
				case LineTerminator.Unix:
					return "\n";
				case LineTerminator.LineSeparator:
					return "\u2028";
				case LineTerminator.ParagraphSeparator:
					return "\u2029";
				default:
					return String.Empty;
			}
		}
		public bool EndsWithLineTerminator(string text)
		{
			return !IsNullOrEmpty(text) && IsLineTerminatorChar(text[text.Length - 1]);
		}

		public bool StartsWithLineTerminator(string text)
		{
			return !IsNullOrEmpty(text) && IsLineTerminatorChar(text[0]);
		}

		public string RemoveLastLineTerminator(string text)
		{
			if (!EndsWithLineTerminator(text))
				return text;
			int length = text.Length - 1;
			if (text[length] == '\n' && length > 0 && text[length - 1] == '\r')
				length--;
			return text.Substring(0, length);
		}

		/// <summary>
		/// The index of the last line terminator in the text (of its "\r" in "\r\n"), -1 if none.
		/// </summary>
		public int GetLastLineTerminatorIndex(string text)
		{
			if (IsNullOrEmpty(text))
				return -1;
			for (int i = text.Length - 1; i >= 0; i--)
				if (IsLineTerminatorChar(text[i]))
					return (text[i] == '\n' && i > 0 && text[i - 1] == '\r') ? i - 1 : i;
			return -1;
		}

		/// <summary>
		/// The line terminators of the text, each a TagText with its place and its characters.
		/// </summary>
		public ArrayList GetLineTerminators(string text)
		{
			ArrayList result = new ArrayList();
			if (IsNullOrEmpty(text))
				return result;
			int i = 0;
			while (i < text.Length)
			{
				int length = TerminatorLengthAt(text, i);
				if (length == 0)
				{
					i++;
					continue;
				}
				result.Add(new TagText(i, i + length, text.Substring(i, length)));
				i += length;
			}
			return result;
		}
		#endregion

		#region Lines
		/// <summary>
		/// The lines of the text without their terminators; an empty text has one empty line.
		/// </summary>
		public string[] SplitLines(string text)
		{
			List<string> lines = new List<string>();
			if (text == null)
				return lines.ToArray();
			int start = 0;
			int i = 0;
			while (i < text.Length)
			{
				int length = TerminatorLengthAt(text, i);
				if (length == 0)
				{
					i++;
					continue;
				}
				lines.Add(text.Substring(start, i - start));
				i += length;
				start = i;
			}
			lines.Add(text.Substring(start));
			return lines.ToArray();
		}

		/// <summary>
		/// The lines of the text; with skipLastEmptyLine, a text that ends in a line terminator
		/// does not give an empty line after it.
		/// </summary>
		public string[] SplitLines(string text, bool skipLastEmptyLine)
		{
			string[] lines = SplitLines(text);
			if (!skipLastEmptyLine || lines.Length < 2 || lines[lines.Length - 1].Length > 0)
				return lines;
			string[] result = new string[lines.Length - 1];
			Array.Copy(lines, result, result.Length);
			return result;
		}

		public StringCollection CollectionFromString(string text)
		{
			StringCollection result = new StringCollection();
			result.AddRange(SplitLines(text));
			return result;
		}

		public int CountLines(string text)
		{
			return SplitLines(text).Length;
		}

		public string JoinLines(IEnumerable lines)
		{
			return JoinLines(lines, false);
		}

		/// <summary>
		/// The lines joined by the terminator.
		/// </summary>
		public string JoinLines(IEnumerable lines, LineTerminator terminator)
		{
			string separator;
			switch (terminator)
			{
				case LineTerminator.None: separator = String.Empty; break;
				case LineTerminator.Mac: separator = "\r"; break;
				case LineTerminator.Unix: separator = "\n"; break;
				case LineTerminator.LineSeparator: separator = "\u2028"; break;
				case LineTerminator.ParagraphSeparator: separator = "\u2029"; break;
				default: separator = CrLf; break;
			}
			return JoinLines(lines).Replace(CrLf, separator);
		}

		/// <summary>
		/// The lines joined by "\r\n"; terminateLastLine ends the last one with it too.
		/// </summary>
		public string JoinLines(IEnumerable lines, bool terminateLastLine)
		{
			if (lines == null)
				return String.Empty;
			StringBuilder result = new StringBuilder();
			bool first = true;
			foreach (object line in lines)
			{
				if (!first)
					result.Append(CrLf);
				result.Append(line);
				first = false;
			}
			if (terminateLastLine && !first)
				result.Append(CrLf);
			return result.ToString();
		}

		/// <summary>
		/// The index in the text where the line starts, -1 past the last line.
		/// </summary>
		public int GetLineStartIndex(string text, int line)
		{
			if (text == null || line < 1)
				return -1;
			int index = 0;
			for (int current = 1; current < line; current++)
			{
				while (index < text.Length && TerminatorLengthAt(text, index) == 0)
					index++;
				if (index >= text.Length)
					return -1;
				index += TerminatorLengthAt(text, index);
			}
			return index;
		}

		/// <summary>
		/// The index in the text where the line's own characters end (its terminator, or the end).
		/// </summary>
		public int GetLineEndIndex(string text, int line)
		{
			int index = GetLineStartIndex(text, line);
			if (index < 0)
				return -1;
			while (index < text.Length && TerminatorLengthAt(text, index) == 0)
				index++;
			return index;
		}

		public string GetLineText(string text, int line)
		{
			int start = GetLineStartIndex(text, line);
			if (start < 0)
				return String.Empty;
			return text.Substring(start, GetLineEndIndex(text, line) - start);
		}

		public int GetLineLength(string text, int line)
		{
			return GetLineText(text, line).Length;
		}

		public string TrimLinesEnd(string text)
		{
			if (text == null)
				return null;
			string[] lines = SplitLines(text);
			for (int i = 0; i < lines.Length; i++)
				lines[i] = lines[i].TrimEnd(' ', '\t');
			return JoinLines(lines);
		}

		/// <summary>
		/// Whether text inserted at point needs a line break before it: the line holds other text
		/// before the point.
		/// </summary>
		public bool IsStartLineTerminatorNeeded(string text, SourcePoint point)
		{
			string line = GetLineText(text, point.Line);
			int offset = Math.Min(Math.Max(point.Offset - 1, 0), line.Length);
			return line.Substring(0, offset).Trim().Length > 0;
		}

		/// <summary>
		/// Whether text inserted at point needs a line break after it: the line holds other text
		/// after the point.
		/// </summary>
		public bool IsEndLineTerminatorNeeded(string text, SourcePoint point)
		{
			string line = GetLineText(text, point.Line);
			int offset = Math.Min(Math.Max(point.Offset - 1, 0), line.Length);
			return line.Substring(offset).Trim().Length > 0;
		}
		#endregion

		#region White space
		public int GetLeadingWhiteSpaceCharCount(string text)
		{
			if (text == null)
				return 0;
			return StringUtils.GetLeadingWhiteSpaceCharCount(text);
		}

		public string GetLeadingWhiteSpace(string text)
		{
			if (text == null)
				return String.Empty;
			int count = 0;
			while (count < text.Length && (text[count] == ' ' || text[count] == '\t'))
				count++;
			return text.Substring(0, count);
		}

		public string GetLeadingWhiteSpace(string text, int line)
		{
			return GetLeadingWhiteSpace(GetLineText(text, line));
		}

		public int GetClosingWhiteSpaceCharCount(string text)
		{
			if (text == null)
				return 0;
			int count = 0;
			while (count < text.Length && Char.IsWhiteSpace(text[text.Length - 1 - count]))
				count++;
			return count;
		}

		/// <summary>
		/// The column (from 1) where the character at offset (from 1) shows, tabs taken to the next
		/// multiple of tabSize.
		/// </summary>
		public int OffsetToTabColumn(string line, int tabSize, int offset)
		{
			int column = 1;
			for (int i = 0; i < offset - 1 && line != null && i < line.Length; i++)
				if (line[i] == '\t' && tabSize > 0)
					column += tabSize - (column - 1) % tabSize;
				else
					column++;
			return column;
		}

		/// <summary>
		/// The offset (from 1) of the character that shows at column (from 1).
		/// </summary>
		public int TabColumnToOffset(string line, int tabSize, int column)
		{
			int current = 1;
			int offset = 1;
			while (line != null && offset <= line.Length && current < column)
			{
				if (line[offset - 1] == '\t' && tabSize > 0)
					current += tabSize - (current - 1) % tabSize;
				else
					current++;
				offset++;
			}
			return offset + Math.Max(column - current, 0);
		}

		public string UntabifyLine(string line, int tabSize)
		{
			if (IsNullOrEmpty(line))
				return line;
			StringBuilder result = new StringBuilder();
			foreach (char ch in line)
				if (ch == '\t' && tabSize > 0)
					result.Append(' ', tabSize - result.Length % tabSize);
				else
					result.Append(ch);
			return result.ToString();
		}
		#endregion

		#region Characters, quotes and parts
		public char FirstChar(string text)
		{
			return IsNullOrEmpty(text) ? '\0' : text[0];
		}

		public char LastChar(string text)
		{
			return IsNullOrEmpty(text) ? '\0' : text[text.Length - 1];
		}

		public bool CharIn(char ch, string chars)
		{
			return chars != null && chars.IndexOf(ch) >= 0;
		}

		public bool CharIn(char ch, char[] chars)
		{
			return chars != null && Array.IndexOf(chars, ch) >= 0;
		}

		public bool CharIn(char ch, char first, char last)
		{
			return ch >= first && ch <= last;
		}

		public string LeftString(string text, int length)
		{
			if (text == null)
				return null;
			return text.Substring(0, Math.Max(0, Math.Min(length, text.Length)));
		}

		public string RightString(string text, int length)
		{
			if (text == null)
				return null;
			length = Math.Max(0, Math.Min(length, text.Length));
			return text.Substring(text.Length - length);
		}

		/// <summary>
		/// The text without the characters from start to end (both included).
		/// </summary>
		public string RemoveText(string text, int start, int end)
		{
			return text.Remove(start, end - start + 1);
		}

		public string PasteText(string text, int index, string newText)
		{
			return text.Insert(index, newText);
		}

		public string AddQuotes(string text)
		{
			return "\"" + text + "\"";
		}

		public string RemoveQuotes(string text)
		{
			if (text != null && text.Length >= 2 && text[0] == '"' && text[text.Length - 1] == '"')
				return text.Substring(1, text.Length - 2);
			return text;
		}

		public string ExtractStartingWord(string text)
		{
			return StringUtils.ExtractStartingWord(text);
		}

		public string[] DuplicateArray(string[] source)
		{
			if (source == null)
				return null;
			return (string[])source.Clone();
		}

		public string SeparateValues(IEnumerable values, string separator)
		{
			return SeparateValues(values, separator, false);
		}

		/// <summary>
		/// The values joined by the separator; addTrailingSeparator puts one after the last too.
		/// </summary>
		public string SeparateValues(IEnumerable values, string separator, bool addTrailingSeparator)
		{
			if (values == null)
				return String.Empty;
			StringBuilder result = new StringBuilder();
			foreach (object value in values)
			{
				if (result.Length > 0)
					result.Append(separator);
				result.Append(value);
			}
			if (addTrailingSeparator && result.Length > 0)
				result.Append(separator);
			return result.ToString();
		}

		/// <summary>
		/// Splits "Name(parameters)" into the name and what stands in the parentheses; a name with
		/// no parentheses has empty parameters.
		/// </summary>
		public string GetParameters(ref string name)
		{
			string parameters;
			SeparateParams(ref name, out parameters);
			return parameters;
		}

		public void SeparateParams(ref string name, out string parameters)
		{
			parameters = String.Empty;
			int open = name.IndexOf('(');
			if (open < 0)
				return;
			int close = name.LastIndexOf(')');
			if (close < open)
				close = name.Length;
			parameters = name.Substring(open + 1, close - open - 1);
			name = name.Substring(0, open);
		}

		/// <summary>
		/// Sets the text expansion variables (SolriNex.TextExpansions.Variables) that the comma
		/// separated "Name=Value" items name; an item without '=' sets its name to empty.
		/// </summary>
		public void SetVariables(string parameters)
		{
			foreach (string item in ParseCSV(parameters))
			{
				int equals = item.IndexOf('=');
				string name = (equals < 0 ? item : item.Substring(0, equals)).Trim();
				if (name.Length > 0)
					SolriNex.TextExpansions.Variables.Variables[name] = equals < 0 ? String.Empty : RemoveQuotes(item.Substring(equals + 1).Trim());
			}
		}

		/// <summary>
		/// Replaces each span from startTag to the next endTag, tags included, with what replace
		/// makes of the text between the tags; the replacements are not searched again.
		/// </summary>
		public string ReplaceInnerText(string text, string startTag, string endTag, ReplaceTextDelegate replace)
		{
			if (IsNullOrEmpty(text) || IsNullOrEmpty(startTag) || IsNullOrEmpty(endTag))
				return text;
			StringBuilder result = new StringBuilder();
			int index = 0;
			while (index < text.Length)
			{
				int start = text.IndexOf(startTag, index, StringComparison.Ordinal);
				int end = start < 0 ? -1 : text.IndexOf(endTag, start + startTag.Length, StringComparison.Ordinal);
				if (end < 0)
					break;
				result.Append(text, index, start - index);
				result.Append(replace(text.Substring(start + startTag.Length, end - start - startTag.Length)));
				index = end + endTag.Length;
			}
			result.Append(text, index, text.Length - index);
			return result.ToString();
		}

		public string[] ParseCSV(string text)
		{
			return ParseCSV(text, false);
		}

		/// <summary>
		/// The comma separated values of the text, trimmed; a comma inside quotes or parentheses
		/// does not separate. removeQuotes takes the quotes off a quoted value.
		/// </summary>
		public string[] ParseCSV(string text, bool removeQuotes)
		{
			List<string> values = new List<string>();
			if (IsNullOrEmpty(text))
				return values.ToArray();
			int depth = 0;
			bool inQuotes = false;
			int start = 0;
			for (int i = 0; i <= text.Length; i++)
			{
				if (i < text.Length)
				{
					char ch = text[i];
					if (ch == '"')
						inQuotes = !inQuotes;
					else if (!inQuotes && ch == '(')
						depth++;
					else if (!inQuotes && ch == ')' && depth > 0)
						depth--;
					if (ch != ',' || inQuotes || depth > 0)
						continue;
				}
				string value = text.Substring(start, i - start).Trim();
				values.Add(removeQuotes ? RemoveQuotes(value) : value);
				start = i + 1;
			}
			return values.ToArray();
		}

		/// <summary>
		/// Whether a position between leftText and rightText stands inside parentheses on its line.
		/// </summary>
		public bool InsideParens(string leftText, string rightText)
		{
			int depth = 0;
			for (int i = (leftText == null ? 0 : leftText.Length) - 1; i >= 0; i--)
				if (leftText[i] == ')')
					depth++;
				else if (leftText[i] == '(')
				{
					if (depth == 0)
						return rightText != null && rightText.IndexOf(')') >= 0;
					depth--;
				}
			return false;
		}

		public string TextToXML(string text)
		{
			if (text == null)
				return null;
			return text.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("\"", "&quot;");
		}
		#endregion

		#region Positions
		/// <summary>
		/// The index in the text of a point (line and offset from 1).
		/// </summary>
		public int ToIndex(string text, SourcePoint point)
		{
			int lineStart = GetLineStartIndex(text, point.Line);
			if (lineStart < 0)
				return -1;
			return lineStart + point.Offset - 1;
		}

		public SourcePoint ToSourcePoint(string text, int index)
		{
			int line = 1;
			int lineStart = 0;
			int i = 0;
			while (i < index && i < text.Length)
			{
				int length = TerminatorLengthAt(text, i);
				if (length == 0)
				{
					i++;
					continue;
				}
				i += length;
				line++;
				lineStart = i;
			}
			return new SourcePoint(line, index - lineStart + 1);
		}

		public SourceRange ToSourceRange(string text, int startIndex, int endIndex)
		{
			return new SourceRange(ToSourcePoint(text, startIndex), ToSourcePoint(text, endIndex));
		}

		public string GetText(string text, SourceRange range)
		{
			int start = ToIndex(text, range.Start);
			int end = ToIndex(text, range.End);
			if (start < 0 || end < start)
				return String.Empty;
			return text.Substring(start, Math.Min(end, text.Length) - start);
		}

		/// <summary>
		/// The range of the first occurrence of value in the text at or after start; empty if
		/// there is none.
		/// </summary>
		public SourceRange RangeOf(string text, int start, string value)
		{
			return RangeOf(text, ToSourcePoint(text, start), value);
		}
		public SourceRange RangeOf(string text, SourcePoint start, string value)
		{
			int from = Math.Max(ToIndex(text, start), 0);
			int index = text.IndexOf(value, Math.Min(from, text.Length), StringComparison.Ordinal);
			if (index < 0)
				return SourceRange.Empty;
			return ToSourceRange(text, index, index + value.Length);
		}
		#endregion

		#region Tags
		/// <summary>
		/// Takes every startTag ... endTag out of the text, keeping what stood between; each kept
		/// text is given with where it stands in the text once the tags are out.
		/// </summary>
		public TagText[] RemoveTextTags(ref string text, string startTag, string endTag)
		{
			List<TagText> tags = new List<TagText>();
			if (IsNullOrEmpty(text))
				return tags.ToArray();
			StringBuilder result = new StringBuilder();
			int index = 0;
			while (index < text.Length)
			{
				int start = text.IndexOf(startTag, index, StringComparison.Ordinal);
				int end = start < 0 ? -1 : text.IndexOf(endTag, start + startTag.Length, StringComparison.Ordinal);
				if (end < 0)
					break;
				result.Append(text, index, start - index);
				string inner = text.Substring(start + startTag.Length, end - start - startTag.Length);
				tags.Add(new TagText(result.Length, result.Length + inner.Length, inner));
				result.Append(inner);
				index = end + endTag.Length;
			}
			result.Append(text.Substring(Math.Min(index, text.Length)));
			text = result.ToString();
			return tags.ToArray();
		}

		/// <summary>
		/// Takes out the name tags that AddTagsToText put around names (see above).
		/// </summary>
		public TagText[] RemoveTextTags(ref string text)
		{
			return RemoveTextTags(ref text, STR_NameTagStart, STR_NameTagEnd);
		}

		ArrayList RemoveTags(ref string text, string startTag, string endTag)
		{
			return new ArrayList(RemoveTextTags(ref text, startTag, endTag));
		}

		public string AddTypeTagsToText(string text)
		{
			return StringUtils.AddTypeTagsToText(text);
		}

		public ArrayList RemoveTypeTags(ref string text)
		{
			return RemoveTags(ref text, StringUtils.STR_TypeTagStart, StringUtils.STR_TypeTagEnd);
		}

		public string AddNameTagsToText(string text)
		{
			return STR_NameTagStart + text + STR_NameTagEnd;
		}

		/// <summary>
		/// Marks a name that the caller finds again in generated code (as AddNameTagsToText).
		/// </summary>
		public string AddTagsToText(string text)
		{
			return AddNameTagsToText(text);
		}

		public ArrayList RemoveNameTags(ref string text)
		{
			return RemoveTags(ref text, STR_NameTagStart, STR_NameTagEnd);
		}

		public string AddExpressionTagsToText(string text)
		{
			return STR_ExpressionTagStart + text + STR_ExpressionTagEnd;
		}

		public ArrayList RemoveExpressionTags(ref string text)
		{
			return RemoveTags(ref text, STR_ExpressionTagStart, STR_ExpressionTagEnd);
		}

		public string AddLinkTagsToText(string text)
		{
			return STR_LinkTagStart + text + STR_LinkTagEnd;
		}

		public ArrayList RemoveLinkTags(ref string text)
		{
			return RemoveTags(ref text, STR_LinkTagStart, STR_LinkTagEnd);
		}

		/// <summary>
		/// Takes out every tag that marks generated code (links, names, expressions, types), so
		/// the text can be shown as it will stand.
		/// </summary>
		public void RemoveTagsForPreview(ref string text)
		{
			RemoveLinkTags(ref text);
			RemoveNameTags(ref text);
			RemoveExpressionTags(ref text);
			RemoveTypeTags(ref text);
		}
		#endregion
	}
}
