using System;
using System.Runtime.InteropServices;

namespace DevExpress.SolriNex.StructuralParser
{
    [Serializable()]
    [StructLayout(LayoutKind.Explicit, Size = 5)]
    internal struct LiteShortTextRange
    {
        #region struct members

        [FieldOffset(0)]
        private short _Line;
        [FieldOffset(2)]
        private short _StartOffset;
        [FieldOffset(4)]
        private byte _Length;

        #endregion

        #region LiteShortTextRange(LiteShortTextRange range)
        /// <summary>
        /// Field-by-field copy used only by Clone.
        /// </summary>
        private LiteShortTextRange(LiteShortTextRange range)
        {
            _Line = range._Line;
            _StartOffset = range._StartOffset;
            _Length = range._Length;
        }
        #endregion

        #region LiteShortTextRange(TextRange range)
        public LiteShortTextRange(TextRange range)
            : this(range.Start.Line, range.Start.Offset, range.End.Line, range.End.Offset)
        {
        }
        #endregion

        #region LiteShortTextRange(int startLine, int startOffset, int endLine, int endOffset)
        public LiteShortTextRange(int startLine, int startOffset, int endLine, int endOffset)
        {
            _Line = (short)startLine;
            _StartOffset = (short)startOffset;
            // The length is stored in a byte, so only spans of 0 to 255 come back unchanged. The
            // endLine argument is not used.
            _Length = (byte)(endOffset - startOffset);
        }
        #endregion

        #region Clone()
        public LiteShortTextRange Clone()
        {
            // Returns a new struct with the same three fields.
            return new LiteShortTextRange(this);
        }
        #endregion

        #region Properties

        #region IsEmpty
        public bool IsEmpty
        {
            get
            {
                // Matches the fields set by Empty. A real range on line -1 at offset -1 with
                // length 0 would also count as empty.
                return _Line == -1 && _StartOffset == -1 && _Length == 0;
            }
        }
        #endregion

        #region Empty
        /// <summary>
        /// Passing -1 for every argument gives line -1, start -1 and length (-1) - (-1) = 0, which
        /// is what IsEmpty tests for.
        /// </summary>
        public static readonly LiteShortTextRange Empty = new LiteShortTextRange(-1, -1, -1, -1);
        #endregion

        #region Range
        public TextRange Range
        {
            get
            {
                // Both ends use the same line. The end offset is the start plus the stored length,
                // widened to int.
                return new TextRange((int)_Line, (int)_StartOffset, (int)_Line, _StartOffset + _Length);
            }
        }
        #endregion
        
        #endregion
    }
}
