/*
 * Scans one Visual Basic statement's token queue in a single pass and sets flags and positions
 * that describe what kind of statement it looks like. All fields are reset first, so results
 * reflect only the current queue. A declaration keyword that directly follows a dot is treated as
 * a member name and clears its flag. Counters for parentheses, curly braces and square brackets
 * decide whether an equals sign, comma, New or curly brace is at top level. LeftSideTokenCount
 * counts the meaningful tokens before the first top-level comma or equals.
 */
using DevExpress.SolriNex.StructuralParser;

namespace RalsaBex
{
    public class VBTokenQueueAnalyzer : TokenQueueAnalyzer
    {
        /// <summary>
        /// Becomes true when a TypeKeyword token appears inside parentheses. From then on, Class
        /// and Struct tokens anywhere later in the queue no longer set HasClass or HasStruct.
        /// </summary>
        bool _InGenericModifier;

        /// <summary>
        /// These flags are added on top of the base analyzer's flags and are reset on every
        /// analysis.
        /// </summary>
        public bool HasBracketOpen;
        public bool HasModule;
        public bool HasUnparentedNew;
        public bool HasProperty;
        public bool HasSub;
        public bool HasFunction;

        public VBTokenQueueAnalyzer() : base() { }

        protected override void AnalyzeQueue(TokenQueueBase queue)
        {
            HasDelegate = false;
            HasOperatorKeyword = false;
            HasEvent = false;
            HasClass = false;
            HasModule = false;
            HasConst = false;
            HasInterface = false;
            HasBracketOpen = false;
            HasStruct = false;
            HasEnum = false;
            _InGenericModifier = false;
            EqualsPos = -1;
            ParenPos = -1;
            LeftSideTokenCount = 0;
            HasUnparentedCurlyBraceOpen = false;
            HasUnparentedEquals = false;
            HasUnparentedComma = false;
            LastTokenIsColon = false;
            HasUnparentedNew = false;
            HasProperty = false;
            HasSub = false;
            HasFunction = false;
            HasOperatorKeyword = false;
            HasGet = false;
            HasSet = false;

            // lastWasDot always describes the previous token. It is updated only after the switch,
            // so each check in the loop sees the token before the current one.
            bool lastWasDot = false;
            int parenTokenCount = 0;
            int curlyTokenCount = 0;
            int bracketTokenCount = 0;
            // True from a LineContinuation token until the next LineTerminator. Tokens in that
            // span, including the continuation itself, are not counted in LeftSideTokenCount. The
            // terminator clears the flag before the count check, so it can be counted.
            bool inLineTerminationComment = false;
            int tokenPos = 0;

            foreach (Token token in queue)
            {
                //remove comments from line termination
                if (token.Type == Tokens.LineContinuation && !inLineTerminationComment)
                    inLineTerminationComment = true;
                if (token.Type == Tokens.LineTerminator)
                {
                    if (inLineTerminationComment)
                        inLineTerminationComment = false;
                }

                // Counting stops for good once a top-level comma or equals has been seen.
                // Punctuation, visibility keywords, Shared and any token after a dot are skipped.
                // Example: "Public x As System.Int32 = 5" counts x, As and System to give 3, and 5
                // is not counted.
                if (!lastWasDot && !HasUnparentedComma && !HasUnparentedEquals && !inLineTerminationComment &&
                    token.Type != Tokens.Semicolon &&
                    token.Type != Tokens.BracketClose &&
                    token.Type != Tokens.BracketOpen &&
                    token.Type != Tokens.Comma &&
                    token.Type != Tokens.Dot &&
                    token.Type != Tokens.Equals &&
                    token.Type != Tokens.Private &&
                    token.Type != Tokens.Protected &&
                    token.Type != Tokens.Public &&
                    token.Type != Tokens.Friend &&
                    token.Type != Tokens.Shared)
                {
                    LeftSideTokenCount++;
                }

                switch (token.Type)
                {
                    case Tokens.Sub:
                        // An explicit false means a later "x.Sub" clears a Sub seen earlier in the
                        // statement. The same applies to the other keyword flags below.
                        HasSub = lastWasDot ? false : true;
                        break;
                    case Tokens.Function:
                        HasFunction = lastWasDot ? false : true;
                        break;
                    case Tokens.Property:
                        HasProperty = lastWasDot ? false : true;
                        break;
                    case Tokens.Set:
                        HasSet = lastWasDot ? false : true;
                        break;
                    case Tokens.Delegate:
                        HasDelegate = lastWasDot ? false : true;
                        break;
                    case Tokens.Event:
                        HasEvent = lastWasDot ? false : true;
                        break;
                    case Tokens.BracketOpen:
                        HasBracketOpen = true;
                        bracketTokenCount++; break;
                    case Tokens.BracketClose:
                        // The bracket counter cannot go below zero. A stray ")" or "}" can drive
                        // the paren or curly counter negative, and the later "== 0" checks then
                        // fail for the rest of the queue.
                        if (bracketTokenCount > 0) bracketTokenCount--; break;
                    case Tokens.Struct:
                        if (!_InGenericModifier)
                            HasStruct = parenTokenCount == 0 && !lastWasDot;
                        break;
                    case Tokens.Module:
                        HasModule = lastWasDot ? false : true;
                        break;
                    case Tokens.Class:
                        if (!_InGenericModifier)
                            HasClass = lastWasDot ? false : true;
                        break;
                    case Tokens.Enum:
                        HasEnum = lastWasDot ? false : true;
                        break;
                    case Tokens.Const:
                        HasConst = lastWasDot ? false : true;
                        break;
                    case Tokens.Operator:
                        HasOperatorKeyword = lastWasDot ? false : true;
                        break;
                    case Tokens.Interface:
                        HasInterface = lastWasDot ? false : true;
                        break;
                    case Tokens.Equals:
                        // EqualsPos is the zero-based index of the first equals at any nesting
                        // depth. HasUnparentedEquals requires top level and no earlier top-level
                        // comma. For example, "Dim a, b = 1" leaves it false.
                        if (EqualsPos == -1)
                        {
                            EqualsPos = tokenPos;
                        }
                        if (parenTokenCount == 0 && !HasUnparentedComma)
                        {
                            HasUnparentedEquals = true;
                        }
                        break;
                    case Tokens.ParenOpen:
                        // ParenPos is the zero-based index of the first opening parenthesis.
                        if (ParenPos == -1)
                        {
                            ParenPos = tokenPos;
                        }
                        parenTokenCount++; break;
                    case Tokens.ParenClose:
                        parenTokenCount--; break;
                    case Tokens.CurlyBraceClose:
                        curlyTokenCount--; break;
                    case Tokens.CurlyBraceOpen:
                        if (parenTokenCount == 0)
                        {
                            HasUnparentedCurlyBraceOpen = true;
                        }
                        curlyTokenCount++; break;
                    case Tokens.New:
                        // Only a top-level New that comes before any top-level comma is
                        // considered, and a New after a dot clears the flag.
                        if (parenTokenCount == 0 && !HasUnparentedComma)
                        {
                            HasUnparentedNew = lastWasDot ? false : true;
                        }
                        break;
                    case Tokens.Comma:
                        // A comma counts as top level only when it is outside parentheses, curly
                        // braces and square brackets alike.
                        if (
                            parenTokenCount == 0 &&
                            curlyTokenCount == 0 &&
                            bracketTokenCount == 0
                            )
                        {
                            HasUnparentedComma = true;
                        }
                        break;
                    case Tokens.Get:
                        HasGet = lastWasDot ? false : true;
                        break;
                    case Tokens.TypeKeyword:
                        if (parenTokenCount > 0)
                            _InGenericModifier = true;
                        break;
                }

                // Overwritten on every token, so after the loop it describes only the last token
                // in the queue.
                LastTokenIsColon = token.Type == Tokens.Colon;
               
                lastWasDot = token.Type == Tokens.Dot;
                tokenPos++;

            }
        }
    }
}
