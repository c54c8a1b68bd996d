/*
 * Keeps a source range as two edit points in a text buffer. When Range is read, the SourceRange is
 * rebuilt from the points' current positions, and the cached value is reused while no coordinate
 * has changed.
 */
using DevExpress.ZenmeRix.TextBuffers;
using DevExpress.SolriNex.StructuralParser;

namespace Refactor_DecomposeParameters
{
    public class FormatRange
    {
        ITextEditPoint _Start;
        ITextEditPoint _End;
        SourceRange _Range;

        public FormatRange(ITextBuffer buffer, SourceRange range)
        {
            // The passed range itself is not stored, only its edit points. Starting from Empty
            // makes the first Range read rebuild from those points unless they happen to match
            // Empty's coordinates.
            _Range = SourceRange.Empty;

            _Start = buffer.NewEditPoint(range.Start.Line, range.Start.Offset);
            _End = buffer.NewEditPoint(range.End.Line, range.End.Offset);
        }

        void ValidateRange()
        {
            // Any one differing coordinate among the start line, start offset, end line or end
            // offset causes a rebuild.
            bool change = _Range.Start.Line != _Start.Line ||
                          _Range.Start.Offset != _Start.Offset ||
                          _Range.End.Line != _End.Line ||
                          _Range.End.Offset != _End.Offset;

            if (change)
                _Range = new SourceRange(_Start.SourcePoint, _End.SourcePoint);
        }

        public SourceRange Range
        {
            get
            {
                ValidateRange();
                return _Range;
            }
        }
    }
}
