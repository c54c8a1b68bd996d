using DevExpress.SolriNex.Core;
using System;

namespace TelraTro {
    public class CaretLocationHelper {
        public static CaretLocation GetCaretLocation(string leftText, string rightText) {
            CaretLocation retVal = CaretLocation.Text;
            // Trimming lets an indented '#' count as the first character. It also means a line of
            // only whitespace returns Text.
            string trimmedLeftText = leftText.Trim();
            // The '-' placeholder can never match '/', '*' or '@', so the look-back checks are
            // false for the first characters.
            char current = '-';
            char prev = '-';
            char prevPrev = '-';
            bool verbatim = false;
            bool escape = false;
            bool inString = false;
            bool inChar = false;
            bool inComment = false;
            
            if (trimmedLeftText.Length == 0)
                return retVal;

            if (trimmedLeftText[0] == '#')
                return CaretLocation.PreProcessor;

            for (int i = 0; i < trimmedLeftText.Length; i++) {
                current = trimmedLeftText[i];

                if (inComment) {
                    if (prev == '*' && current == '/') {
                        inComment = false;
                        retVal = CaretLocation.Text;
                    }
                }
                else {
                    // The escaped character is skipped, and continue also skips the history shift
                    // at the loop end, so prev stays the backslash.
                    if (escape) {
                        escape = false;
                        continue;
                    }

                    if (inString) {
                        // In a verbatim string a backslash does not escape, so @"c:\" closes at
                        // its final quote.
                        if (current == '"') {
                            inString = false;
                            retVal = CaretLocation.Text;
                        }
                        else if (current == '\\' && !verbatim)
                            escape = true;
                    }

                    else if (inChar) {
                        if (current == '\'') {
                            inChar = false;
                            retVal = CaretLocation.Text;
                        }
                        else if (current == '\\')
                            escape = true;
                    }

                    else {
                        // A second '/' marks a line comment and a third makes it a triple-slash
                        // comment, which ends the scan. For "x ///" the second slash gives
                        // SingleLineComment and the third gives TripleSemicolonComment.
                        if (current == '/') {
                            if (prev == '/') {
                                retVal = CaretLocation.SingleLineComment;
                                if (prevPrev == '/') {
                                    retVal = CaretLocation.TripleSemicolonComment;
                                    break;
                                }
                            }
                        }
                        else {
                            // After "//" the first non-slash character stops the scan, because the
                            // rest of the line is comment text. For "// a" the scan stops at the
                            // space.
                            if (retVal == CaretLocation.SingleLineComment)
                                break;

                            switch (current) {
                                case '"':
                                    inString = true;
                                    // The string is verbatim only when '@' sits right before the
                                    // opening quote.
                                    verbatim = prev == '@';
                                    retVal = CaretLocation.StringBegin;
                                    break;
                                case '\'':
                                    inChar = true;
                                    retVal = CaretLocation.CharStringBegin;
                                    break;
                                case '*':
                                    if (prev == '/') {
                                        retVal = CaretLocation.MultilineComment;
                                        current = '-'; // Prevent A/*/ from processing as comment
                                        inComment = true;
                                    }
                                    break;
                            }
                        }
                    }
                }
                
                prevPrev = prev;
                prev = current;
            }
            // An unclosed construct decides the result, so "s = \"ab" gives StringBegin and "c =
            // 'x" gives CharStringBegin.
            return retVal;
        }
    }
}
