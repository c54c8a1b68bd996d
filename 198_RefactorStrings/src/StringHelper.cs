/*
 * Static helpers that inspect the source text of a string literal, quotes included, to tell
 * whether an index would cut through a format item, an escape sequence or a doubled quote. They
 * also apply a marked-up insertion to a document. InsertText splits its input at the
 * TextCommands.Caret and TextCommands.BlockAnchor markers, inserts the pieces without the markers,
 * and selects the span between the places where the markers were.
 */
namespace Refactor_Strings {
	using System;

	using DevExpress.SolriNex.Core;
	using DevExpress.SolriNex.PlugInCore;
	using DevExpress.SolriNex.StructuralParser;
	using DevExpress.ZenmeRix;
	using TextCommands = DevExpress.ZenmeRix.Constants.TextCommands;

	#region StringHelper class
	class StringHelper {
		private const char CHAR_StartEscapeSequence = '\\';
		private const char CHAR_StartFormatItem = '{';
		private const char CHAR_EndFormatItem = '}';
		private static int GetUnicodeNumberLength(string stringValue, int positionSlash) {
			int result = 0;
			for(int position = positionSlash + 1; position < positionSlash + 6; position++) {
				if(IsUnicodeNumber(stringValue[position]))
					result++;
				else
					return result;
			}
			return result;
		}
		public static bool IsVerbatimString(string strExpression) {
			return strExpression[0] == '@';
		}
		/// <summary>
		/// The set is the hex digits in both cases plus lowercase x and u.
		/// </summary>
		public static bool IsUnicodeNumber(char symbol) {
			char[] startSymbols = new char[] { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'a', 'A', 'b', 'B', 'c', 'C', 'd', 'D', 'e', 'E', 'f', 'F', 'x', 'u' };
			foreach(char validSymbol in startSymbols)
				if(validSymbol == symbol)
					return true;
			return false;
		}
		/// <summary>
		/// Remembers the index of the most recent '{'. At each '}', it reports a split when the
		/// index is after that brace and no later than the '}'. For the text "a{0}" the braces are
		/// at 2 and 4, so indexes 3 and 4 are rejected while 2 and 5 are allowed. A '}' with no
		/// open '{' only clears the state.
		/// </summary>
		public static bool IsSplitFormatItem(string stringValue, int position) {
			bool hasStartFormat = false;
			int positionStart = 0;
			int positionEnd = 0;
			foreach(char symbol in stringValue) {
				if(symbol == CHAR_StartFormatItem) {
					positionStart = positionEnd;
					hasStartFormat = true;
				}
				if(symbol == CHAR_EndFormatItem) {
					if(hasStartFormat && position > positionStart && position <= positionEnd)
						return true;
					hasStartFormat = false;
				}
				positionEnd++;
			}
			return false;
		}
		/// <summary>
		/// True when the index falls between two adjacent quote characters. Indexes at either end
		/// of the text return false.
		/// </summary>
		public static bool IsSplitDoubleQuotes(string stringValue, int position) {
			int positionFirst = position - 1;
			if(positionFirst < 0 || position >= stringValue.Length)
				return false;
			return stringValue[positionFirst] == '"' && stringValue[position] == '"';
		}
		/// <summary>
		/// At each backslash, measures the escape as one character or as the IsUnicodeNumber run.
		/// It then rejects any index from just after the backslash through the escape's last
		/// character. The loop skips past the escape, so the second backslash of an escaped
		/// backslash does not start a new sequence. For "a\nb" the backslash is at 2, and only
		/// index 3 is rejected.
		/// </summary>
		public static bool IsSplitEscapeSequence(string stringValue, int position) {
			int positionSymbolDumb = 0;
			int lengthDumb = 0;
			for(int index = 0; index < stringValue.Length; index++) {
				char symbol = stringValue[index];
				if(symbol == CHAR_StartEscapeSequence) {
					positionSymbolDumb = index + 1;
					lengthDumb = IsUnicodeNumber(stringValue[positionSymbolDumb]) ? GetUnicodeNumberLength(stringValue, index) : 1;
					if(position > index && position <= index + lengthDumb)
						return true;
					index += lengthDumb;
				}
			}
			return false;
		}
		/// <summary>
		/// With no caret marker, the whole text becomes secondString. With only a caret marker, the
		/// text is cut there. With both markers, the earlier one ends the first piece and the later
		/// one begins the last, in either order, and the text between them becomes selectString.
		/// </summary>
		static void SplitStringWithSelection(string text, out string firstString, out string selectString, out string secondString) {
			firstString = selectString = secondString = string.Empty;
			string caretStr = TextCommands.Caret;
			string selectStr = TextCommands.BlockAnchor;
			int caretPosition = text.IndexOf(caretStr);
			int selectPosition = text.IndexOf(selectStr);
			if(caretPosition < 0) {
				secondString = text;
				return;
			}
			if(selectPosition < 0) {
				firstString = text.Substring(0, caretPosition);
				secondString = text.Substring(caretPosition + caretStr.Length);
				return;
			}
			int firstPosition = Math.Min(selectPosition, caretPosition);
			int secondPosition = Math.Max(selectPosition, caretPosition);
			int firstPositionLength = caretPosition < selectPosition ? caretStr.Length : selectStr.Length;
			int secondPositionLength = caretPosition > selectPosition ? caretStr.Length : selectStr.Length;
			firstString = text.Substring(0, firstPosition);
			selectString = text.Substring(firstPosition + firstPositionLength, secondPosition - firstPositionLength - firstPosition);
			secondString = text.Substring(secondPosition + secondPositionLength);
		}
		/// <summary>
		/// The three pieces are inserted one after another, each at the end of the previous one.
		/// The selection then runs from the end of the first piece to the start of the last. With
		/// no middle piece this is an empty range, which leaves the caret where the marker was.
		/// </summary>
		public static void InsertText(string insertionString, TextDocument document, SourcePoint insertionPoint) {
			string firstString, selectedString, secondString;
			SplitStringWithSelection(insertionString, out firstString, out selectedString, out secondString);
			SourceRange rngFirstInsert = document.InsertText(insertionPoint, firstString);
			SourceRange rngSelectInsert = document.InsertText(rngFirstInsert.End, selectedString);
			SourceRange rngSecondInsert = document.InsertText(rngSelectInsert.End, secondString);
			SolriNex.Selection.SelectRange(rngFirstInsert.End, rngSecondInsert.Start);
		}
	}
	#endregion
}
