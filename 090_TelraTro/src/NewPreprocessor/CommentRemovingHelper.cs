using System;

namespace TelraTro.NewPreprocessor {
    public class CommentRemovingHelper {
        private const string SingleLineCommentStart = "//";
        private const string MultiLineCommentStart = "/*";
        private const string MultiLineCommentEnd = "*/";

        //--------------------------------------------------------------------------
        public static string RemoveCommentsFromMacro(string macroDefinition) {
            if (macroDefinition == null)
                return String.Empty;

            string definition = macroDefinition;
            int index = 0;
            while (HasComments(definition) && index < 1000) {
                if (HasMultiLineComment(definition)) {
                    definition = RemoveMultiLineComment(definition);
                } else if (HasSingleLineComment(definition)) {
                    definition = RemoveSingleLineComment(definition);
                }
            }
            return definition;
        }

        //--------------------------------------------------------------------------
        private static bool HasComments(string definition) {
            return HasSingleLineComment(definition) || HasMultiLineComment(definition);
        }

        //--------------------------------------------------------------------------
        private static bool HasSingleLineComment(string definition) {
            int singlecommentindex = definition.IndexOf(SingleLineCommentStart);
            if (singlecommentindex == -1) {
                return false;
            }
            return true;
        }

        //--------------------------------------------------------------------------
        private static bool HasMultiLineComment(string definition) {
            // The two markers are searched independently, so both only need to appear somewhere,
            // in any order.
            int multistart = definition.IndexOf(MultiLineCommentStart);
            int multiend = definition.IndexOf(MultiLineCommentEnd);

            if (multistart == -1 || multiend == -1) {
                return false;
            }
            return true;
        }

        //--------------------------------------------------------------------------
        private static string RemoveSingleLineComment(string definition) {
            int index = definition.IndexOf(SingleLineCommentStart);
            string determine = definition;
            if (index != -1)
                determine = determine.Substring(0, index);
            return determine.Trim();
        }

        //--------------------------------------------------------------------------
        private static string RemoveMultiLineComment(string definition) {
            int multistart = definition.IndexOf(MultiLineCommentStart);
            int multiend = definition.IndexOf(MultiLineCommentEnd);
            string determine = definition;
            if (multistart != -1)
                determine = determine.Remove(multistart, (multiend - multistart + 2));
            return determine.Trim();
        }
    }
}
