/*
 * Finds a string.Format call around a string literal in the active document and lists the format
 * items in that literal. GetParentStringFormatMethodCall accepts a literal only when it is the
 * first argument of a call whose sole child is a reference named format and qualified by string,
 * and then returns a clone of that call. GetStringFormatArgument reads the literal's source text
 * and strips any @ prefix and the quotes. GetAllStringFormatArguments scans that text for brace
 * items, and FormatItem compares their spans for equality and overlap.
 */
using System;
using System.Collections;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.Core;
using System.Globalization;
namespace Refactor_Strings {
    /// <summary>
    /// Start is the position of '{', End is one past the matching '}', and Index holds the leading
    /// digits after '{'.
    /// </summary>
    public struct FormatItem {
        private int _Start;
        private int _End;
        private int _Index;

        public FormatItem(int start, int end, int index) {
            _Start = start;
            _End = end;
            _Index = index;
        }

        /// <summary>
        /// Returns false for an item with zero Start and End, true for an equal span, and otherwise
        /// true when either endpoint lies strictly inside this span; for this span 2..7, item 5..9
        /// gives true and item 7..9 gives false.
        /// </summary>
        public bool Contains(FormatItem item) {
            if (item.Start == 0 && item.End == 0)
                return false;

            if (Equals(item))
                return true;

            // Only the item's endpoints are tested, so an item such as 0..10 that fully encloses
            // 2..7 returns false.
            if (item.Start > _Start && item.Start < _End || item.End > _Start && item.End < _End)
                return true;

            return false;
        }
        /// <summary>
        /// Same as Contains but with inclusive bounds and no zero-span check, so for this span 2..7
        /// an item 7..9 returns true because 7 &lt;= 7.
        /// </summary>
        public bool Include(FormatItem item) {
            if (Equals(item))
                return true;

            if (item.Start >= _Start && item.Start <= _End || item.End >= _Start && item.End <= _End)
                return true;

            return false;
        }
        /// <summary>
        /// Index is ignored, so items with the same span but different numbers compare equal.
        /// </summary>
        public bool Equals(FormatItem item) {
            if (item.Start == _Start && item.End == _End)
                return true;

            return false;
        }

        public static FormatItem Empty {
            get { return new FormatItem(0, 0, 0); }
        }
        public int Start {
            get { return _Start; }
        }
        public int End {
            get { return _End; }
        }
        public int Index {
            get { return _Index; }
        }
    }

    public sealed class FormatItemUtils {
        private FormatItemUtils() {
        }
        #region Helpers
        /// <summary>
        /// Stops at the first non-digit, so "12,5}" yields "12" and "x}" yields an empty string.
        /// </summary>
        private static string GetFirstDigitsString(string intString) {
            string retVal = String.Empty;
            if (SolriNex.StrUtil.IsNullOrEmpty(intString))
                return retVal;

            foreach (char ch in intString) {
                if (!char.IsDigit(ch))
                    break;
                retVal += ch;
            }
            return retVal;
        }
        /// <summary>
        /// Returns null unless the element has exactly one child node and that node is a
        /// MethodReferenceExpression.
        /// </summary>
        private static MethodReferenceExpression GetMethodReferenceExpression(LanguageElement parent) {
            if (parent == null)
                return null;

            if (parent.NodeCount == 1)
                return parent.Nodes[0] as MethodReferenceExpression;

            return null;
        }
        #endregion
        #region Clone / Convert Code
        public static LanguageElement CloneMethodCall(LanguageElement parent) {
            if (parent == null)
                return null;

            if (parent is MethodCall)
                return (MethodCall)parent.Clone();

            if (parent is MethodCallExpression)
                return (MethodCallExpression)parent.Clone();

            return null;
        }

        public static Expression ConvertToStringExpression(string text) {
            return ConvertToStringExpression(text, false);
        }

        public static Expression ConvertToStringExpression(string text, bool isVerbatim) {
            return ConvertToStringExpression(text, isVerbatim, false);
        }

        /// <summary>
        /// With isSelected the quoted text sits between the caret and block-anchor text commands of
        /// the resulting snippet.
        /// </summary>
        public static Expression ConvertToStringExpression(string text, bool isVerbatim, bool isSelected) {
            string snippetString = (isVerbatim) ? "@" : "";

            snippetString += SolriNex.StrUtil.AddQuotes(text);

            if (isSelected)
                snippetString = DevExpress.ZenmeRix.Constants.TextCommands.Caret + snippetString + DevExpress.ZenmeRix.Constants.TextCommands.BlockAnchor;

            return new SnippetExpression(snippetString);
        }
        #endregion

        public static ArrayList GetAllStringFormatArguments(string formatArgument) {
            ArrayList retVal = new ArrayList();
            if (SolriNex.StrUtil.IsNullOrEmpty(formatArgument))
                return retVal;

            int count = formatArgument.Length;
            char openBrace = '{';
            char closeBrace = '}';
            for (int index = 0; index < count; index++) {
                char ch = formatArgument[index];
                char prevCh = (index > 0) ? formatArgument[index - 1] : '\0';
                char nextCh = (index + 1 < count) ? formatArgument[index + 1] : '\0';
                // Skips "{{" escapes by checking both neighbours, and skips a '{' in the last
                // position.
                if (ch == openBrace && nextCh != openBrace && prevCh != openBrace && (index + 1) < count) {
                    int start = index;
                    // Advances to the next '}'; if none exists, index reaches count and the outer
                    // loop ends without adding an item.
                    while (index < count && formatArgument[index] != closeBrace)
                        index++;

                    if (index < count && formatArgument[index] == closeBrace) {
                        // For "a{0}b{12:N}" this yields (1, 4, 0) and then (5, 11, 12); the
                        // substring includes the '}', which the digit parse ignores.
                        FormatItem item = new FormatItem(start, (index + 1), ParseStringForInterger(formatArgument.Substring(start + 1, (index - start))));
                        retVal.Add(item);
                    }
                }
            }
            return retVal;
        }

        public static LanguageElement GetParentStringFormatMethodCall(PrimitiveExpression active) {
            if (active == null)
                return null;

            LanguageElement parent = active.Parent;
            if (IsStringFormatMethodCall(parent)) {
                LanguageElement argument = GetStringFormatArgumentElement(parent);
                // Requires range equality, so the literal must be exactly the call's first
                // argument and not some other literal inside the call.
                if (argument != null && argument.Range == active.Range)
                    return CloneMethodCall(parent);
            }
            return null;
        }

        public static string GetStringFormatArgument(LanguageElement parentMethodCall, out bool isVerbatim) {
            // Assigned first so every return path leaves the out parameter set.
            isVerbatim = false;
            if (parentMethodCall == null)
                return String.Empty;

            PrimitiveExpression argument = GetStringFormatArgumentElement(parentMethodCall);
            if (argument != null) {
                TextDocument document = SolriNex.Documents.ActiveTextDocument;
                if (document != null) {
                    // Reads the literal as written in the source, so the @ prefix and escape
                    // sequences are still present in the text.
                    string text = document.GetText(argument.Range);
                    isVerbatim = IsVerbatimString(argument);
                    if (isVerbatim)
                        text = text.Substring(1);
                    return SolriNex.StrUtil.RemoveQuotes(text);
                }
            }
            return String.Empty;
        }

        public static PrimitiveExpression GetStringFormatArgumentElement(LanguageElement parentMethodCall) {
            if (parentMethodCall == null)
                return null;

            // The element's FirstDetail counts as the format argument only when it is a string
            // literal.
            PrimitiveExpression expression = parentMethodCall.FirstDetail as PrimitiveExpression;
            if (expression == null || expression.PrimitiveType != PrimitiveType.String)
                return null;

            return expression;
        }

        public static bool IsStringFormatMethodCall(LanguageElement element) {
            if (element == null)
                return false;

            MethodReferenceExpression mre = GetMethodReferenceExpression(element);
            if (mre == null)
                return false;

            // Names are lowercased, so String.Format and string.format both match, while an
            // unqualified Format(...) does not.
            if (mre.Name != null && mre.Name.ToLower() == "format" && mre.Qualifier != null && mre.Qualifier.Name != null && mre.Qualifier.Name.ToLower() == "string")
                return true;

            return false;
        }

        public static bool IsValidExpressionType(PrimitiveExpression active) {
            if (active == null)
                return false;

            if (active.PrimitiveType == PrimitiveType.String)
                return true;

            return false;
        }

        public static bool IsVerbatimString(string str) {
            if (str == null)
                return false;

            // Needs more than one character, so a lone "@" is not treated as verbatim.
            return (str.Length > 1 && str[0] == '@');
        }

        public static bool IsVerbatimString(PrimitiveExpression exp) {
            if (exp == null)
                return false;

            // Verbatim form shows only in the source text, so the text under the expression's
            // range is read from the active document.
            string text = SolriNex.Documents.ActiveTextDocument.GetText(exp.Range);
            return IsVerbatimString(text);
        }

        public static int ParseStringForInterger(string intString) {
            return ParseStringForInterger(intString, 0);
        }

        public static int ParseStringForInterger(string intString, int defaultValue) {
            int retVal = defaultValue;
            try {
                // An empty digit string, as from "{x}", makes Int32.Parse throw, so the catch
                // returns defaultValue; an overflowing value such as 99999999999 is also caught
                // and returns defaultValue.
                string number = GetFirstDigitsString(intString);
                retVal = Int32.Parse(number, NumberStyles.Any);
            } catch {
                retVal = defaultValue;
            }
            return retVal;
        }
    }
}
