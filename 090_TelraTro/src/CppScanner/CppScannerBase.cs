/*
 * Adds C++-specific behaviour to a generated scanner. It turns comments into Comment objects,
 * reads a whole preprocessor directive line as one token, and edits the linked list of already
 * scanned tokens. Two cursors into that list are used throughout: tokens, the scan position, and
 * pt, the peek position. Most list edits walk forward from tokens to find a predecessor, so their
 * targets must lie after it. Character-level methods work on the inherited ch, pos, line,
 * lineStart and the tval/tlen buffer, and CppToken adds macro bookkeeping to each token.
 */
using System;
using System.Collections;
using DevExpress.SolriNex.StructuralParser;
using TelraTro.NewPreprocessor;

namespace TelraTro.CppScanner
{
    public abstract class CppScannerBase : GeneratedScannerBase
    {
        private const char CHR_CR = '\r';
        private const char CHR_BS = '\\';
        public bool IsPreprocessorDeclaration = false;
        protected CommentCollection _Comments;
        /// <summary>
        /// Cleared by GetPpToken once a directive token has been produced.
        /// </summary>
        protected bool _ShouldReturnPpToken = false;
        /// <summary>
        /// While true, comments met in a directive line read by GetPpToken are also recorded as
        /// Comment nodes.
        /// </summary>
        private bool _InIncludeDirective = false;

        protected bool _ShouldSkipCommentAdding = false;
        /// <summary>
        /// Read by AddCommentNode: when set, a single-line doc comment may be merged into the
        /// previous one instead of being added.
        /// </summary>
        protected bool _PreviousTokenWasComment = false;
        /// <summary>
        /// Toggled on each double quote in GetPpToken, so a backslash inside a string literal is
        /// not taken as a line continuation.
        /// </summary>
        protected bool InString = false;

        protected NewCppPreprocessor _OwnerPreprocessor;

        public CppScannerBase()
        {
            _Comments = new CommentCollection();
        }

        /// <summary>
        /// Every token leaving the queue is flagged TokenWasCheckedForMacro; entries must be
        /// CppToken instances for the cast to succeed.
        /// </summary>
        private Token ExtractTokenFromQueue(Queue tokensQueue)
        {
            if (tokensQueue == null || tokensQueue.Count == 0)
                return null;
            else
            {
                Token t = tokensQueue.Dequeue() as Token;
                ((CppToken)t).TokenWasCheckedForMacro = true;
                return t;
            }
        }

        public bool IsNextParenOpen()
        {
            // MoveToPrevToken sets pt to the token before the one just returned by Peek.
            Token nextToken = Peek();
            if (nextToken == null) return false;
            MoveToPrevToken();
            return nextToken.Type == ParenOpenData;
        }

        /// <summary>
        /// Splices the queued tokens in at insertAfterToken and points the ref at the first of
        /// them; the predecessor is found by walking from tokens. For a target other than tokens,
        /// the target is replaced: A-&gt;B-&gt;C with target B and queue [X, Y] becomes
        /// A-&gt;X-&gt;Y-&gt;C, and the ref is X. When the target is tokens itself, it stays and
        /// the new tokens follow it.
        /// </summary>
        private void InsertTokensTo(Queue tokensQueue, ref Token insertAfterToken)
        {
            if (tokensQueue == null || insertAfterToken == null || tokensQueue.Count == 0)
                return;
            Token previousToken = tokens;
            if (insertAfterToken != tokens)
            {
                while (previousToken.Next != insertAfterToken)
                    previousToken = previousToken.Next;
            }
            Token nextToken = insertAfterToken.Next;
            previousToken.Next = ExtractTokenFromQueue(tokensQueue);
            previousToken = previousToken.Next;
            insertAfterToken = previousToken;
            // The count is taken once because each dequeue shrinks the queue.
            int queueCount = tokensQueue.Count;
            for (int i = 0; i < queueCount; i++)
            {
                previousToken.Next = ExtractTokenFromQueue(tokensQueue);
                previousToken = previousToken.Next;
            }
            previousToken.Next = nextToken;
        }

        private int SkipComments(bool addChar, int startPos)
        {
            int numOfSkippedChars = 0;
            string commentName = null;
            // GetCommentType has already consumed the opener, so the skip routines start on the
            // comment's body.
            CommentType ctype = GetCommentType(addChar, out numOfSkippedChars);
            if (ctype == CommentType.SingleLine)
                commentName = SkipSingleLineComment(addChar);
            if (ctype == CommentType.MultiLine)
                commentName = SkipMultiLineComment(addChar);
            if (addChar && this.InIncludeDirective)
                AddCommentNodeForInclude(commentName, ctype, startPos);
            return numOfSkippedChars;
        }

        private int SkipComments()
        {
            return SkipComments(false, pos);
        }

        private void MoveToNextChar(bool addChar)
        {
            if (addChar)
                AddCh();
            else
                NextCh();
        }

        private string SkipSingleLineComment(bool addChar)
        {
            string name = "//";
            // Stops before the line break or end of input without consuming it, so the caller
            // still sees the end of the line.
            while (ch != '\n' && ch != EofChar && ch != CHR_CR)
            {
                name += ch;
                MoveToNextChar(addChar);
            }
            return name;
        }

        private string SkipMultiLineComment(bool addChar)
        {
            string formattedComment = "/*";
            while (!IsMultiLineCommentEnd(addChar) && ch != EofChar)
            {
                formattedComment += ch;
                MoveToNextChar(addChar);
            }
            return formattedComment + "*/";
        }

        private void AddCommentNodeForInclude(string name, CommentType cType, int startPos)
        {
            if (string.IsNullOrEmpty(name) || cType == CommentType.None)
                return;
            DevExpress.SolriNex.StructuralParser.CommentType type = DevExpress.SolriNex.StructuralParser.CommentType.SingleLine;
            if (cType == CommentType.MultiLine)
                type = DevExpress.SolriNex.StructuralParser.CommentType.MultilLine;
            Comment comment = new Comment();
            comment.SetCommentType(type);
            // The name includes the two-character delimiter, so the text starts at offset 2.
            comment.SetTextStartOffset(2);
            int length = name.Length;
            comment.StartPos = startPos;
            comment.EndPos = startPos + length;
            // The range assumes the comment lies on the current line: the column is startPos
            // relative to lineStart plus one, and the end adds the length of the collected text.
            int start = startPos - this.lineStart + 1;
            comment.SetRange(new SourceRange(
                this.line,
                start,
                this.line,
                start + length));
            comment.Name = GlobalStringStorage.Intern(name);

            _Comments.Add(comment);
        }

        private bool IsMultiLineCommentEnd(bool addChar)
        {
            while (ch == '*')
            {
                MoveToNextChar(addChar);
                if (ch == '/')
                {
                    MoveToNextChar(addChar);
                    return true;
                }
            }
            return false;
        }

        private CommentType GetCommentType(bool addChar, out int skippedChars)
        {
            skippedChars = 0;
            if (ch != '/')
                return CommentType.None;
            MoveToNextChar(addChar);
            skippedChars++;
            if (ch == '/')
            {
                MoveToNextChar(addChar);
                skippedChars++;
                return CommentType.SingleLine;
            }
            else if (ch == '*')
            {
                MoveToNextChar(addChar);
                skippedChars++;
                return CommentType.MultiLine;
            }
            else
                return CommentType.None;
        }

        /// <summary>
        /// Skips the line break after a backslash, together with the blanks around it; '\r' is
        /// tested before '\n', so "\r\n" is consumed whole.
        /// </summary>
        private void SkipEol()
        {
            while (ch == ' ' || ch == '\t')
                NextCh();
            if (ch == CHR_CR)
                NextCh();
            if (ch == '\n')
                NextCh();
            while (ch == ' ' || ch == '\t')
                NextCh();
        }

        private void IfIsQuoteToAssignInString(char ch)
        {
            if (ch == '"')
                InString = !InString;
        }

        private bool IsSingleLineXmlComment(Comment comment)
        {
            return (comment is XmlDocComment && comment.CommentType == DevExpress.SolriNex.StructuralParser.CommentType.SingleLine);
        }

        #region GeneratedScannerBase
        protected override Token CreateToken()
        {
            return new CppToken();
        }

        protected void AddCommentNode(Token lCommentToken)
        {
            Comment comment;
            // Tokens of type CommentData are single-line; any other comment token is treated as
            // multi-line.
            DevExpress.SolriNex.StructuralParser.CommentType type = lCommentToken.Type == CommentData ? DevExpress.SolriNex.StructuralParser.CommentType.SingleLine : DevExpress.SolriNex.StructuralParser.CommentType.MultilLine;
            string commentString = lCommentToken.Value;

            int textStartOffset = 2;
            if ((type == DevExpress.SolriNex.StructuralParser.CommentType.SingleLine && commentString.Length > 2 && commentString[2] == '/') ||
                (type == DevExpress.SolriNex.StructuralParser.CommentType.MultilLine && commentString.Length > 2 && commentString[2] == '*'))
            {
                comment = new XmlDocComment();
                textStartOffset = 3;
            }
            else
                comment = new Comment();
            comment.SetCommentType(type);
            comment.SetTextStartOffset(textStartOffset);


            if (!(comment is XmlDocComment))
            {
                if (commentString.Length > textStartOffset)
                    commentString = commentString.Substring(textStartOffset);
                else
                    commentString = "";
            }

            if (_PreviousTokenWasComment && IsSingleLineXmlComment(comment))
            {
                XmlDocComment prevComment = Comments[Comments.Count - 1] as XmlDocComment;
                if (prevComment != null && IsSingleLineXmlComment(prevComment))
                {
                    prevComment._Name += "\r\n";

                    int numOfTabs = 0;
                    numOfTabs = lCommentToken.Range.Start.Offset - 1;
                    int numOfEol = 0;
                    numOfEol = lCommentToken.Range.Start.Line - prevComment.Range.End.Line - 1;
                    string eols = new string('\n', numOfEol);
                    string tabs = new string('\t', numOfTabs);
                    prevComment._Name += eols;
                    prevComment._Name += tabs;

                    prevComment._Name += commentString;
                    prevComment.SetRange(GetRange(prevComment, lCommentToken));
                    return;
                }
            }
            if (type == DevExpress.SolriNex.StructuralParser.CommentType.MultilLine && !(comment is XmlDocComment))
            {
                int commentStringLength = commentString.LastIndexOf("*/");
                if (commentStringLength >= 0)
                    commentString = commentString.Substring(0, commentStringLength);
            }
            if (type == DevExpress.SolriNex.StructuralParser.CommentType.MultilLine && comment is XmlDocComment)
            {
                int commentStringLength = commentString.LastIndexOf("**/");
                if (commentStringLength >= 0)
                    commentString = commentString.Substring(0, commentStringLength);
            }
            comment.SetRange(lCommentToken.Range);
            comment.StartPos = lCommentToken.StartPosition;
            comment.EndPos = lCommentToken.EndPosition;
            comment._Name = GlobalStringStorage.Intern(commentString);
            Comments.Add(comment);
        }

        /// <summary>
        /// Reads the rest of the line from ch into one PreprocessorData token. A backslash outside
        /// a string is dropped together with the line break and the blanks around it, so continued
        /// lines are joined. Comments are appended to the value through SkipComments with addChar
        /// set. The line break that ends the directive is not consumed.
        /// </summary>
        protected Token GetPpToken()
        {
            Token ppToken = new CppToken();
            ppToken.StartPosition = pos;
            ppToken.Column = this.pos - this.lineStart + 1;
            ppToken.Line = this.line;
            this.tlen = 0;
            int lines = 0;
            int columns = 0;
            while (ch != '\n' && ch != CHR_CR && ch != EofChar)
            {
                IfIsQuoteToAssignInString(ch);
                columns++;
                // process escaped end of lines: "\<EOL>"
                if (ch == CHR_BS && !InString)
                {
                    this.NextCh();
                    this.SkipEol();
                    lines++;
                    columns++;
                }
                this.AddCh();
                columns += SkipComments(true, ppToken.StartPosition + columns);
            }

            // EndLine counts one line per backslash handled.
            ppToken.EndLine = ppToken.Line + lines;
            ppToken.EndColumn = ppToken.Column + columns;
            ppToken.Value = GlobalStringStorage.Intern(new string(this.tval, 0, this.tlen));
            ppToken.Type = PreprocessorData;
            this._ShouldReturnPpToken = false;
            InString = false;
            return ppToken;
        }

        /// <summary>
        /// Builds a directive token from tokens already in the list, starting at pt. Values are
        /// concatenated up to and including the next end-of-line token, and tokens and pt advance
        /// together past each one. The loop reads pt.Next but advances from tokens, so pt and
        /// tokens are expected to be the same token on entry.
        /// </summary>
        protected Token ReadPpTokenFromPeekList()
        {
            Token ppToken = new CppToken();
            ppToken.StartPosition = pt.StartPosition;
            ppToken.Column = pt.Column;
            ppToken.Line = pt.Line;
            ppToken.Type = PreprocessorData;
            ppToken.Value = pt.Value;
            // A directive that is only an end-of-line token is returned alone; the cursors advance
            // only if a further token exists.
            if (pt.Type == EolData)
            {
                ppToken.EndPosition = pt.EndPosition;
                ppToken.EndColumn = pt.EndColumn;
                ppToken.EndLine = pt.EndLine;
                if (tokens.Next != null)
                    pt = tokens = tokens.Next;
                return ppToken;
            }

            while (pt != null && pt.Next != null)
            {
                ppToken.Value += pt.Next.Value;
                ppToken.EndPosition = pt.Next.EndPosition;
                ppToken.EndColumn = pt.Next.EndColumn;
                ppToken.EndLine = pt.Next.EndLine;
                if (pt.Next.Type == EolData)
                {
                    pt = tokens = tokens.Next;
                    return ppToken;
                }
                else
                    pt = tokens = tokens.Next;
            }
            // No end-of-line token was found in the list, so one more token is scanned and
            // appended.
            Token lastToken = NextToken();
            if (lastToken != null)
            {
                ppToken.EndPosition = lastToken.EndPosition;
                ppToken.EndColumn = lastToken.EndColumn;
                ppToken.EndLine = lastToken.EndLine;
                ppToken.Value += lastToken.Value;
            }

            return ppToken;
        }

        /// <summary>
        /// Returns the first inserted token, which becomes the new peek position; an empty queue
        /// leaves pt as it was and returns it.
        /// </summary>
        public Token InsertTokensToPeekPosition(Queue tokensQueue)
        {
            if (tokensQueue == null || pt == null)
                return null;
            InsertTokensTo(tokensQueue, ref pt);
            return pt;
        }

        public Token InsertTokensToScanPosition(Queue tokensQueue)
        {
            if (tokensQueue == null || tokens == null)
                return null;
            InsertTokensTo(tokensQueue, ref tokens);
            return tokens;
        }

        public Token GetPeekToken()
        {
            return pt;
        }

        public char GetCurrentChar()
        {
            return ch;
        }

        /// <summary>
        /// Unlinks the tokens from startToken up to, but not including, endToken:
        /// A-&gt;B-&gt;C-&gt;D with (B, D) becomes A-&gt;D. startToken must come after tokens,
        /// since its predecessor is found by walking from there.
        /// </summary>
        public void RemoveTokens(Token startToken, Token endToken)
        {
            if (startToken == null || endToken == null || startToken == endToken)
                return;
            Token prevToken = tokens;
            while (prevToken.Next != startToken)
                prevToken = prevToken.Next;
            Token removeTokensStartToken = prevToken;
            while (prevToken != endToken)
                prevToken = prevToken.Next;
            removeTokensStartToken.Next = prevToken;
        }

        /// <summary>
        /// Expects the opening brace already consumed, hence the count starts at 1. Nested braces
        /// are copied, and the matching '}' ends the loop and is left as ch: "mov a { b } }"
        /// returns "mov a { b } ".
        /// </summary>
        public string GetAssemblerCodeString()
        {
            string codeString = string.Empty;
            int bracesCount = 1;
            while (bracesCount > 0 && ch != EofChar)
            {
                if (ch == '}')
                    bracesCount--;
                if (ch == '{')
                    bracesCount++;
                if (bracesCount > 0)
                {
                    codeString += ch;
                    this.NextCh();
                }
            }
            return codeString;
        }


        /// <summary>
        /// Copies the rest of the line without carriage returns; the '\n' is left unconsumed.
        /// </summary>
        public string GetSingleLineAssemblerCodeString()
        {
            string codeString = string.Empty;
            while (ch != '\n' && ch != EofChar)
            {
                if (ch != '\n' && ch != CHR_CR)
                    codeString += ch;
                this.NextCh();
            }
            return codeString;
        }


        /// <summary>
        /// Reads raw text up to, but not including, ')' or a line break. It returns that text as a
        /// StringData token whose end is the current position.
        /// </summary>
        public Token GetUUID()
        {
            Token uuid = new CppToken();
            uuid.StartPosition = pos;
            uuid.Column = this.pos - this.lineStart + 1;
            uuid.Line = this.line;
            this.tlen = 0;
            while (ch != '\n' && ch != EofChar && ch != ')')
            {
                this.AddCh();
            }
            uuid.Value = new string(this.tval, 0, this.tlen);
            uuid.Type = StringData;

            uuid.EndPosition = pos;
            uuid.EndColumn = this.pos - this.lineStart + 1;
            uuid.EndLine = this.line;
            return uuid;
        }

        /// <summary>
        /// Unlinks the current peek token and moves pt back to its predecessor: with A-&gt;B-&gt;C
        /// and pt at B, the list becomes A-&gt;C and pt is A.
        /// </summary>
        public void RemoveLastPeekToken()
        {
            Token nextToken = pt.Next;
            MoveToPrevToken();
            pt.Next = nextToken;
        }

        public void MoveToPrevToken()
        {
            MoveToToken(pt);
        }

        /// <summary>
        /// Walks from the scan position to the token whose Next is targetToken, so the target must
        /// appear after tokens.
        /// </summary>
        public void MoveToToken(Token targetToken)
        {
            pt = tokens;
            while (pt.Next != targetToken)
                pt = pt.Next;
        }


        /// <summary>
        /// Advances ch to the next '#' or end of input, consuming comments without storing their
        /// text. Reports whether any character was passed over.
        /// </summary>
        public bool SkipNonPreprocessorSymbols()
        {
            bool skipped = false;
            while (ch != '#' && ch != EofChar)
            {
                skipped = true;
                SkipComments();
                NextCh();
            }
            return skipped;
        }

        public void SetPeekToken(Token token)
        {
            pt = token;
        }

        public void SetScanToken(Token token)
        {
            tokens = token;
        }

        #endregion

        public CommentCollection Comments { get { return _Comments; } }

        public bool ShouldReturnPpToken
        {
            get { return _ShouldReturnPpToken; }
            set { _ShouldReturnPpToken = value; }
        }
        public bool InIncludeDirective
        {
            get { return _InIncludeDirective; }
            set { _InIncludeDirective = value; }
        }

        public bool ShouldSkipCommentAdding
        {
            get { return _ShouldSkipCommentAdding; }
            set { _ShouldSkipCommentAdding = value; }
        }
    }

    /// <summary>
    /// Token type created by this scanner, carrying a macro-checked flag, a call number, a macro
    /// name and a Stack in MacroDepth.
    /// </summary>
    public class CppToken : Token
    {
        private bool _TokenWasCheckedForMacro = false;
        private uint _MacroCallNumber = 0;
        private string _MacroName = null;
        private Stack _MacroDepth = null;

        public CppToken() { }

        public CppToken(int kind)
            : base(0, 0, 0, 0, 0, 0, kind, string.Empty)
        { }

        public override Token Clone(ElementCloneOptions options)
        {
            CppToken cloned = new CppToken();
            cloned.CloneDataFrom(this, options);
            return cloned;
        }

        /// <summary>
        /// Copies only the checked flag and the MacroDepth reference, so the clone shares the same
        /// Stack instance. MacroCallNumber and MacroName keep their defaults of 0 and null, and
        /// source must be a CppToken.
        /// </summary>
        protected override void CloneDataFrom(Token source, ElementCloneOptions options)
        {
            if (source == null) return;
            base.CloneDataFrom(source, options);
            _TokenWasCheckedForMacro = ((CppToken)source)._TokenWasCheckedForMacro;
            _MacroDepth = ((CppToken)source)._MacroDepth;
        }

        public bool TokenWasCheckedForMacro
        {
            get { return _TokenWasCheckedForMacro; }
            set { _TokenWasCheckedForMacro = value; }
        }

        public uint MacroCallNumber
        {
            get { return _MacroCallNumber; }
            set { _MacroCallNumber = value; }
        }

        public string MacroName
        {
            get { return _MacroName; }
            set { _MacroName = value; }
        }

        public Stack MacroDepth
        {
            get { return _MacroDepth; }
            set { _MacroDepth = value; }
        }
    }
}
