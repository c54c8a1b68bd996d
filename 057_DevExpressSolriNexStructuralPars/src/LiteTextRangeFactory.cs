/*
 * A static-only factory for compact text ranges. Its constructor is private, so it cannot be
 * instantiated.
 */
namespace DevExpress.SolriNex.StructuralParser
{
    internal class LiteTextRangeFactory
    {
        #region LiteTextRangeFactory()
        private LiteTextRangeFactory()
        {
        }
        #endregion

        #region Methods

        #region IsShortTextRange(TextRange range)
        private static bool IsShortTextRange(TextRange range)
        {
            // True for ranges that fit LiteShortTextRange exactly: the start and end are on one
            // line and the span is at most 255.
            return
                range.Start.Line == range.End.Line &&
                range.End.Offset - range.Start.Offset <= byte.MaxValue;
        }
        #endregion
        #region Create(TextRange range)
        public static LiteShortTextRange Create(TextRange range)
        {
            // Wraps every range in a LiteShortTextRange, whatever the lines or length of the
            // range.
            return new LiteShortTextRange(range);
        }
        #endregion
        
        #endregion
    }
}
