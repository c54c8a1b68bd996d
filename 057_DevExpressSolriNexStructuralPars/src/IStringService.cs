/*
 * Declares text helpers over strings: line splitting and counting, line-terminator lookups, and
 * conversion between character indexes, SourcePoint and SourceRange. Since .NET strings are
 * immutable, the editing methods return a new string. RemoveTextTags instead takes its value by
 * ref and returns the removed tags as TagText.
 */
using DevExpress.SolriNex.Text;

namespace DevExpress.SolriNex.StructuralParser
{
	public interface IStringService
	{
		bool IsNullOrEmpty(string value);
		string[] SplitLines(string text);
		bool EndsWithLineTerminator(string s);
		int GetLastLineTerminatorIndex(string s);
		TagText GetLastLineTerminator(string s);
		int GetLineLength(string text, int line);
		int CountLines(string text);
		string[] SplitLines(string text, bool removeLastIfEmpty);
		void SplitCodeLine(string textLine, int offset, out string leftText, out string rightText);
		string GetText(string text, SourceRange r);
		string[] FillArray(string text, int length);
		string SetText(string fileText, SourceRange[] ranges, string text);
		/// <summary>
		/// This SetText overload also hands back, through newRanges, the SourceRange array after
		/// the edit.
		/// </summary>
		string SetText(string fileText, SourceRange[] ranges, string text, out SourceRange[] newRanges);
		string RemoveText(string text, SourcePoint statPoint, SourcePoint endPoint);
		string PasteText(string text, int line, int offset, string value);
		string PasteText(string text, SourcePoint pastePoint, string value);
		SourceRange ToSourceRange(string text, int startIndex, int endIndex);
		SourcePoint ToSourcePoint(string text, int index);
		int ToIndex(string text, SourcePoint point);
		TagText[] RemoveTextTags(ref string value, string startTag, string endTag);
		int GetClosingWhiteSpaceCharCount(string text);
		string RemoveLastLineTerminator(string s);
	}
}
