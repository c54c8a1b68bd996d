/*
 * Undoes the creation of a linked identifier and chains its own reverse. The public constructor
 * makes a unit whose Execute saves the link's data and disposes the link. ReverseUnit then gives a
 * unit holding that data, whose Execute rebuilds the link through LidFactory and whose own reverse
 * removes the new link again.
 */
using DevExpress.SolriNex.Interop.OLE.Helpers;

namespace ElmeLix
{
    /// <summary>
    /// Undoing it removes the link that was made; its redo makes the link again from its data.
    /// </summary>
    class LidCreateUndoUnit : UndoUnit
    {
        LinkedIdentifier _Link;
        LidData _Data;
        bool _Removes;

        public LidCreateUndoUnit(LinkedIdentifier link)
        {
            _Link = link;
            _Removes = true;
        }

        LidCreateUndoUnit(LidData data)
        {
            _Data = data;
        }

        protected override void Execute()
        {
            if (_Removes)
            {
                // The data is taken before Dispose, because it is what the redo rebuilds from.
                _Data = _Link.GetData();
                _Link.Dispose();
            }
            else
                _Link = LidFactory.New(_Data);
        }

        protected override UndoUnit ReverseUnit()
        {
            return _Removes ? new LidCreateUndoUnit(_Data) : new LidCreateUndoUnit(_Link);
        }

        protected override string Description
        {
            get { return "Create linked identifier"; }
        }
    }
}
