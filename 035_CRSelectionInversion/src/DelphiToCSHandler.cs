/*
 * Rewrites the editor's current selection from Delphi-style source into C#-style text.
 * HandleDelphiToCS reads and tokenizes the selected lines, deletes them, and passes the tokens to
 * ProcessDelphiBlock. ProcessDelphiStatement walks the tokens, picking a translation from each
 * statement's first keyword, and writes the result straight into the shared selection with Insert.
 * A begin block recurses into ProcessDelphiBlock on its inner tokens, and parameter lists go
 * through ProcessParamList. The edit runs inside an editor undo context, and any exception is
 * logged rather than rethrown.
 */
using System;
using EnvDTE;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Diagnostics.General;

namespace CR_SelectionInversion
{
    public class DelphiToCSHandler
    {
        /// <summary>
        /// Output target that every Insert writes to. It is set only in HandleDelphiToCS, so the
        /// processing methods must be reached through that method or they would dereference null.
        /// </summary>
        private DevExpress.SolriNex.Core.TextSelection lTextSelection;
        public DelphiToCSHandler()
        {
            this.lTextSelection = null;
        }

        /// <summary>
        /// Returns the smallest value that is not -1, or -1 if every value is -1 or none are given.
        /// For example, MinX(7, -1, 3) gives 7, then skips -1, then takes 3 because 3 &lt; 7. The
        /// result == -1 test lets a later valid value replace a leading -1.
        /// </summary>
        private int MinX(params int[] p)
        {
            Log.IncreaseLevel("PlugIn.MinX");
            int result = -1;

            for (int i = 0; i < p.Length; i++)
            {
                Log.SendMsg("result={0}, p[i]={1}", result, p[i]);
                if ((result == -1) || ((result > -1) && (p[i] > -1) && (p[i] < result)))
                {
                    Log.SendMsg("Setting result");
                    result = p[i];
                }
            }

            Log.DecreaseLevel();
            return result;
        }

        /// <summary>
        /// Maps Delphi type names to C# ones, ignoring case. Any other name is returned unchanged,
        /// with its original casing, so user-defined types pass through as they are.
        /// </summary>
        private string ConvertType(string iType)
        {
            switch (iType.ToLower())
            {
                case "boolean":
                    return "bool";

                case "integer":
                    return "int";

                case "single":
                    return "float";

                case "string":
                    return "String";

                case "char":
                    return "char";
            }
            return iType;
        }

        /// <summary>
        /// iStartAt must index the opening paren. Groups separated by ";" are handled one at a
        /// time, and each group's type is the token just before the group's end. For "( a , b :
        /// integer )", the group spans indexes 1 to 6, and the type at index 5 becomes "int". The
        /// tokens are turned into "int a , int b". The method returns the index just past the
        /// closing paren.
        /// </summary>
        private int ProcessParamList(TokenHelper iTokens, TokenHelper iPhrase, int iStartAt)
        {
            Log.IncreaseLevel("PlugIn.ProcessParamList");

            int lEnd = iTokens.MatchingParenIndex(iStartAt);
            Log.SendMsg("next paren at {0}/{1}", lEnd, iTokens.Count);

            int lIdx = iStartAt + 1;
            int lNext = iTokens.IndexOf(";", lIdx);
            // The last group has no ";" inside the parens, so the closing paren ends it. Without
            // the lEnd bound, a ";" after the list would be taken as the group's end.
            if ((lNext == -1) || (lNext > lEnd))
                lNext = lEnd;

            while (lIdx < lEnd)
            {

                string lParType = ConvertType(iTokens[lNext - 1]);
                string iParamType = iTokens[lIdx].ToLower();
                bool isRef = false;
                bool isOut = false;
                // A leading var or const becomes ref, and out stays out. The modifier token is
                // skipped and repeated before every name in the group.
                if ((iParamType == "var") || (iParamType=="const"))
                {
                    isRef = true;
                    lIdx++;
                }
                if (iParamType == "out")
                {
                    isOut = true;
                    lIdx++;
                }

                // More than three tokens before the group's end means several comma-separated
                // names. The loop steps two tokens, over a name and its comma, and stops before
                // the ":" and type.
                if ((lNext - lIdx) > 3)
                {
                    do
                    {
                        if (isRef) iPhrase.Add("ref", 1);
                        if (isOut) iPhrase.Add("out", 1);
                        iPhrase.Add(lParType, 1);
                        iPhrase.Add(iTokens[lIdx]);
                        iPhrase.Add(",", 1);
                        lIdx += 2;
                    } while (lIdx < (lNext - 2));
                }
                else
                {
                    if (isRef) iPhrase.Add("ref", 1);
                    if (isOut) iPhrase.Add("out", 1);
                    iPhrase.Add(lParType, 1);
                    iPhrase.Add(iTokens[lIdx]);
                    iPhrase.Add(",", 1);
                }
                lIdx = lNext + 1;
                lNext = iTokens.IndexOf(";", lIdx);
                if ((lNext == -1) || (lNext > lEnd))
                    lNext = lEnd;

            }
            // Each parameter leaves a trailing comma, so the last one is removed. With an empty
            // "()" the last phrase token is "(" and nothing is removed.
            if (iPhrase[iPhrase.Count - 1] == ",")
            {
                iPhrase.RemoveAt(iPhrase.Count - 1);
            }
            Log.DecreaseLevel();
            return lEnd + 1;
        }

        /// <summary>
        /// Translates statements from iStartAt until the token list is exhausted, not just one
        /// statement, and returns an index at or past Count.
        /// </summary>
        private int ProcessDelphiStatement(TokenHelper iTokens, int iStartAt)
        {
            Log.IncreaseLevel("PlugIn.ProcessDelphiStatement");
            Log.SendInt("iTokens.count (incoming)", iTokens.Count);
            int lIdx = iStartAt;

            TokenHelper lPhrase = new TokenHelper();
            while (lIdx < iTokens.Count)
            {
                int lEnd;

                Log.SendMsg("First token {0}", iTokens[lIdx]);

                lPhrase.Clear();
                switch (iTokens[lIdx].ToLower())
                {
                    case "function":
                        lIdx++;
                        lPhrase.Add("public", 1);
                        lPhrase.Add(iTokens[lIdx]);
                        lPhrase.Add("(");
                        lIdx++;
                        if (iTokens[lIdx] == "(")
                        {
                            lIdx = ProcessParamList(iTokens, lPhrase, lIdx);
                        }
                        lPhrase.Add(")");
                        // After the parameter list, lIdx is expected at a separator with the
                        // return type at lIdx+1. The converted type is inserted after "public",
                        // and the +3 skips the separator, the type and one more token.
                        lPhrase.Insert(1, ConvertType(iTokens[lIdx + 1]), 1);
                        lIdx = lIdx + 3;
                        lTextSelection.Insert(lPhrase.BuildLine());
                        lTextSelection.Insert("\r\n");
                        break;

                    case "procedure":
                        lIdx++;
                        lPhrase.Add("public", 1);
                        lPhrase.Add("void", 1);
                        lPhrase.Add(iTokens[lIdx]);
                        lPhrase.Add("(");
                        lIdx++;
                        if (iTokens[lIdx] == "(")
                        {
                            lIdx = ProcessParamList(iTokens, lPhrase, lIdx);
                        }
                        lPhrase.Add(")");
                        // Skips the single token that follows the procedure header.
                        lIdx++;
                        lTextSelection.Insert(lPhrase.BuildLine());
                        lTextSelection.Insert("\r\n");
                        break;

                    case "begin":
                        // The tokens between begin and its matching end are translated recursively
                        // inside braces. A ";" straight after end is consumed so it is not emitted
                        // as its own statement.
                        lEnd = iTokens.MatchingCloseIndex(lIdx, "begin", "end");
                        lTextSelection.Insert("\r\n{\r\n");
                        ProcessDelphiBlock(iTokens.SubList(lIdx + 1, lEnd - 1));
                        lTextSelection.Insert("\r\n}\r\n");
                        lIdx = lEnd + 1;
                        if ((lIdx < iTokens.Count) && (iTokens[lIdx] == ";"))
                            lIdx++;
                        break;

                    case "if":
                        // Only the condition is emitted. The controlled statement is left for the
                        // next loop pass, so it follows "if (...) " directly. With no then, the
                        // line is treated as an ordinary statement.
                        lEnd = iTokens.IndexOf("then", lIdx);
                        if (lEnd == -1)
                            goto default;
                        lTextSelection.Insert("if (");
                        lTextSelection.Insert(iTokens.BuildSubString(lIdx + 1, lEnd - 1));
                        lTextSelection.Insert(") ");
                        lIdx = lEnd + 1;
                        break;

                    case "else":
                        lTextSelection.Insert("else\r\n");
                        lIdx++;
                        break;

                    case "while":
                        lEnd = iTokens.IndexOf("do", lIdx);
                        if (lEnd == -1)
                            goto default;
                        lTextSelection.Insert("while (");
                        lTextSelection.Insert(iTokens.BuildSubString(lIdx + 1, lEnd - 1));
                        lTextSelection.Insert(")");
                        lIdx = lEnd + 1;
                        break;

                    case "for":
                        lEnd = iTokens.IndexOf("do", lIdx);
                        if (lEnd == -1)
                            goto default;
                        lTextSelection.Insert("for (");
                        lTextSelection.Insert(iTokens.BuildSubString(lIdx + 1, lEnd - 1));
                        lTextSelection.Insert(")");
                        lIdx = lEnd + 1;
                        break;

                    case "inc":
                        lEnd = iTokens.MatchingParenIndex(lIdx + 1);
                        // Inc(x) spans "inc ( x ) ;", so the paren closes three tokens on and five
                        // tokens are consumed. Inc(x, n) puts n at lIdx+4 and advances six tokens,
                        // to the token after the closing paren. dec below mirrors this with -- and
                        // -=.
                        if (lEnd == (lIdx + 3))
                        {
                            lTextSelection.Insert(iTokens[lIdx + 2] + "++;\r\n");
                            lIdx = lIdx + 5;
                        }
                        else
                        {
                            lTextSelection.Insert(iTokens[lIdx + 2] + " += " + iTokens[lIdx + 4] + ";\r\n");
                            lIdx = lIdx + 6;
                        }
                        break;

                    case "dec":
                        lEnd = iTokens.MatchingParenIndex(lIdx + 1);
                        if (lEnd == (lIdx + 3))
                        {
                            lTextSelection.Insert(iTokens[lIdx + 2] + "--;\r\n");
                            lIdx = lIdx + 5;
                        }
                        else
                        {
                            lTextSelection.Insert(iTokens[lIdx + 2] + " -= " + iTokens[lIdx + 4] + ";\r\n");
                            lIdx = lIdx + 6;
                        }
                        break;

                    default:
                        // A comment token is copied on its own so that the statement search below
                        // does not merge it with code.
                        if (iTokens[lIdx].Length >= 2)
                            if ((iTokens[lIdx].Substring(0, 2) == "//") || (iTokens[lIdx].Substring(0, 2) == "/*"))
                            {
                                lTextSelection.Insert(iTokens.BuildSubString(lIdx, lIdx));
                                lIdx++;
                                break;
                            }

                        Log.SendMsg("Dump current statment");
                        // A plain statement ends at the nearest ";", "end" or "else". If none
                        // exists, it runs to the last token.
                        lEnd = MinX(iTokens.IndexOf(";", lIdx), iTokens.IndexOf("end", lIdx), iTokens.IndexOf("else", lIdx));
                        if (lEnd == -1)
                        {
                            lEnd = iTokens.Count - 1;
                        }
                        Log.SendMsg("lEnd={0}", lEnd);
                        bool lAddSemi = false;
                        // When the stop is end or else, that keyword is left out and a ";" is
                        // added. For "a := b else" the search stops at index 3, tokens 0 to 2 are
                        // emitted with ";", and the next pass handles else.
                        if ((lEnd > lIdx) && ((iTokens[lEnd] == "end") || (iTokens[lEnd] == "else")))
                        {
                            lEnd--;
                            lAddSemi = true;
                        }
                        lTextSelection.Insert(iTokens.BuildSubString(lIdx, lEnd));
                        if (lAddSemi)
                            lTextSelection.Insert(";\r\n");
                        lIdx = lEnd + 1;
                        break;
                }
            }
            Log.DecreaseLevel();
            return lIdx;
        }

        /// <summary>
        /// ProcessDelphiStatement already consumes the whole list, so this loop normally makes a
        /// single call.
        /// </summary>
        private void ProcessDelphiBlock(TokenHelper iTokens)
        {
            Log.IncreaseLevel("PlugIn.ProcessDelphiBlock");
            int lIdx = 0;
            while (lIdx < iTokens.Count)
            {
                lIdx = ProcessDelphiStatement(iTokens, lIdx);
            }
            Log.DecreaseLevel();

        }

        public void HandleDelphiToCS()
        {
            try
            {
                this.lTextSelection = SolriNex.Selection.Active;
                // Does nothing when there is no active selection or it is empty.
                if ((this.lTextSelection == null) || this.lTextSelection.IsEmpty) return;
					
                bool isOpen = false;
                // A new undo context is opened only when none is open, and isOpen records this so
                // the finally block closes only a context this method opened.
                if (!((_DTE)SolriNex.ApplicationObject).UndoContext.IsOpen)
                {
                    ((_DTE)SolriNex.ApplicationObject).UndoContext.Open("Selection converted Delphi->C#",true);
                    isOpen = true;
                }
                try
                {
                    // The selection is widened to whole lines before its text is read, so partial
                    // lines are converted whole.
                    this.lTextSelection.ExtendToWholeLines();
                    this.lTextSelection.TopPoint.CreateEditPoint();
                    string lOPascal = this.lTextSelection.Text;
                    TokenHelper lOTokens = new TokenHelper();
                    lOTokens.TokenizeDelphiText(lOPascal);
                    Log.SendInt("token count",lOTokens.Count); 

                    lOTokens.ConvertTokensToCS();
                    // The original text is deleted before conversion so that each Insert fills the
                    // place of the removed selection.
                    this.lTextSelection.Delete();

                    this.ProcessDelphiBlock(lOTokens);
                }
                finally
                {
                    if (isOpen) ((_DTE)SolriNex.ApplicationObject).UndoContext.Close();
                }
            }
            catch (Exception e)
            {
                // Errors are logged and swallowed, so a failed conversion may leave the selection
                // partly rewritten, with the edit still grouped in the undo context.
                Log.SendException(e);
            }
        }
    }
}
