/*
 * Adapts a Yylex scanner to the ILexer interface by forwarding each member to the wrapped
 * instance, which holds all scanning state. Advance, Token, Value, CharValue, the position
 * properties and Comment pass straight through, and Reset hands a new reader with a starting line
 * and column to the scanner. The four comment-position properties never consult the scanner and
 * return -1.
 */
using System.IO;
using DevExpress.SolriNex.StructuralParser;

namespace RalsaBex.VB71
{
    #region Yylex
    internal partial class Yylex
    {
        private delegate int AcceptMethod();
    }
    #endregion

    #region VB71Lexer
    internal class VB71Lexer : ILexer
    {
        private Yylex _Lex;

        /// <summary>
        /// The scanner is stored without a null check, so a null argument only fails when a member
        /// is first called.
        /// </summary>
        public VB71Lexer(Yylex lex)
        {
            _Lex = lex;
        }

        #region ILexer Members
        public bool Advance()
        {
            return _Lex.advance();
        }

        public int Token()
        {
            return _Lex.token();
        }

        public string Value()
        {
            return _Lex.value();
        }

        public char CharValue()
        {
            return _Lex.charvalue();
        }

        public void Reset(TextReader reader, int line, int col)
        {
            _Lex.Reset(reader, line, col);
        }

        public int Start
        {
            get { return _Lex.Start; }
        }

        public int End
        {
            get { return _Lex.End; }
        }

        public int Line
        {
            get { return _Lex.Line; }
        }

        public int Col
        {
            get { return _Lex.Col; }
        }

        public int EndLine
        {
            get { return _Lex.EndLine; }
        }

        public int EndCol
        {
            get { return _Lex.EndCol; }
        }

        public string Comment
        {
            get { return _Lex.Comment; }
        }

        /// <summary>
        /// Always -1 whatever Comment holds, so callers get no location for comment text.
        /// </summary>
        public int CommentLine
        {
            get { return -1; }
        }

        public int CommentCol
        {
            get { return -1; }
        }

        public int CommentStart
        {
            get { return -1; }
        }

        public int CommentEnd
        {
            get { return -1; }
        }
        #endregion

    }
    #endregion
}
