using DevExpress.SolriNex.Interop.OLE.Helpers;
using DevExpress.SolriNex.StructuralParser;

namespace ElmeLix
{
    /// <summary>
    /// Undoing it puts the link back on the range it had; its redo puts it back on the range it
    /// had before the undo.
    /// </summary>
    class RangeRestoreUndoUnit : UndoUnit
    {
        LinkedIdentifier _Link;
        SourceRange _Range;
        SourceRange _Replaced;

        public RangeRestoreUndoUnit(LinkedIdentifier link, SourceRange range)
        {
            _Link = link;
            _Range = range;
        }

        protected override void Execute()
        {
            _Replaced = _Link.Range;
            _Link.Range = _Range;
        }

        protected override UndoUnit ReverseUnit()
        {
            return new RangeRestoreUndoUnit(_Link, _Replaced);
        }

        protected override string Description
        {
            get { return "Restore linked identifier range"; }
        }
    }
}
