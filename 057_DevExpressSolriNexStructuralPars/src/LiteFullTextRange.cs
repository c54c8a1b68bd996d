/*
 * A 12-byte value form of a TextRange. The explicit layout places the start line at offset 0, the
 * end line at 4, and the two offsets as shorts at 8 and 10. A TextRange is narrowed into these
 * fields on construction and widened back to ints by Range. Only offsets that fit in a short, up
 * to 32767, come back unchanged.
 */
using System;
using System.Runtime.InteropServices;

namespace DevExpress.SolriNex.StructuralParser
{
    [Serializable()]
    [StructLayout(LayoutKind.Explicit, Size = 12)]
    internal struct LiteFullTextRange
    {
        #region struct members
        [FieldOffset(0)]
        private int _StartLine;
        [FieldOffset(4)]
        private int _EndLine;
        [FieldOffset(8)]
        private short _StartOffset;
        [FieldOffset(10)]
        private short _EndOffset;
        #endregion

        #region LiteFullTextRange(LiteFullTextRange range)
        /// <summary>
        /// Field-by-field copy used only by Clone.
        /// </summary>
        private LiteFullTextRange(LiteFullTextRange range)
        {
            _StartLine = range._StartLine;
            _EndLine = range._EndLine;
            _StartOffset = range._StartOffset;
            _EndOffset = range._EndOffset;
        }
        #endregion

        #region LiteFullTextRange(TextRange range)
        public LiteFullTextRange(TextRange range)
        {
            _StartLine = range.Start.Line;
            _EndLine = range.End.Line;
            _StartOffset = (short)range.Start.Offset;
            // The offsets are cast to short, so a value outside the short range does not keep its
            // value. For example, an unchecked 40000 becomes -25536.
            _EndOffset = (short)range.End.Offset;
        }
        #endregion

        #region Clone()
        public LiteFullTextRange Clone()
        {
            // Returns a new struct with the same four fields.
            return new LiteFullTextRange(this);
        }
        #endregion

        #region Range
        public TextRange Range
        {
            get
            {
                // Builds a new TextRange on every read, with lines and offsets widened back to
                // int.
                return new TextRange((int)_StartLine, (int)_StartOffset, (int)_EndLine, (int)_EndOffset);
            }
        }
        #endregion
    }
}
