/*
 * An undo unit that records a document's selection and scroll position and can put them back. The
 * constructor captures anchor and active line/column plus the top visible line from the document's
 * active view; Execute restores them to whatever view is active then. The document is held through
 * a WeakReference, so the unit never keeps a closed document alive.
 */
using System;
using DevExpress.SolriNex.Interop.OLE.Helpers;

namespace DevExpress.SolriNex.Core
{
    internal class SaveSelectionUndoUnit : UndoUnit
    {
        /// <summary>
        /// True only when both a document and an active view existed at capture time; otherwise all
        /// positions stay zero and Execute does nothing.
        /// </summary>
        private bool _Valid;
        private WeakReference _TextDocument;
        private int _AnchorLine;
        private int _AnchorColumn;
        private int _ActiveLine;
        private int _ActiveColumn;
        private int _TopLine;

        public SaveSelectionUndoUnit(TextDocument document)
        {
            _Valid = false;
            _TextDocument = null;
            _AnchorLine = 0;
            _AnchorColumn = 0;
            _ActiveLine = 0;
            _ActiveColumn = 0;
            _TopLine = 0;
            if (document == null)
                return;
            _TextDocument = new WeakReference(document);
            TextView view = document.ActiveView;
            if (view == null)
                return;
            view.Selection.Get(out _AnchorLine, out _AnchorColumn, out _ActiveLine, out _ActiveColumn);
            _TopLine = view.TopLine;
            _Valid = true;
        }

        private TextDocument GetTextDocument()
        {
            // Returns null if no document was given or it has since been collected; the Target
            // check also covers collection happening right after the IsAlive test.
            if (_TextDocument == null || !_TextDocument.IsAlive || _TextDocument.Target == null)
                return null;
            return (TextDocument)_TextDocument.Target;
        }

        protected override void Execute()
        {
            if (!_Valid)
                return;
            TextDocument document = GetTextDocument();
            if (document == null)
                return;
            TextView view = document.ActiveView;
            if (view == null)
                return;
            // Selection is set before scrolling, so the saved top line, not the caret, decides the
            // final scroll position.
            view.Selection.Set(_AnchorLine, _AnchorColumn, _ActiveLine, _ActiveColumn);
            view.SetTopLine(_TopLine);
        }

        /// <summary>
        /// Builds the opposite unit by capturing the current state of the same document; if it was
        /// collected, the new unit is created invalid.
        /// </summary>
        protected override UndoUnit ReverseUnit()
        {
            return new SaveSelectionUndoUnit(GetTextDocument());
        }

        protected override string Description
        {
            get
            {
                return string.Format("Selection saved (Anchor = {0}:{1}; Active = {2}:{3})", _AnchorLine, _AnchorColumn, _ActiveLine, _ActiveColumn);
            }
        }
    }
}
