/*
 * Saves and restores the editor's caret position, top visible line and an undo-stack marker around
 * a reorder, using the host's static services. Each save overwrites one field. Each caret or
 * top-line restore clears its field even when the restore call throws, so repeating a restore
 * without a new save does nothing.
 */
namespace Refactor_ReorderAttributes
{
    #region Using Directives

    using System;

    using DevExpress.SolriNex.Core;
    using DevExpress.SolriNex.Diagnostics.General;
    using DevExpress.SolriNex.StructuralParser;

    #endregion Using Directives

    public class Persistence
    {
        private SourcePoint _SaveCaretPos;
        private int _SaveTopLine;
        private int _SaveUndoPos;

        public Persistence()
        {
            // -1 marks that no top line has been saved, since RestoreTopLine acts only on values
            // above 0.
            _SaveTopLine = -1;
        }

        public void SaveCaretPos()
        {
            _SaveCaretPos = SolriNex.Caret.SourcePoint;
        }

        public void SaveTopLine()
        {
            _SaveTopLine = SolriNex.TextViews.Active.TopLine;
        }

        public void SaveScreenState()
        {
            SaveCaretPos();
            SaveTopLine();
        }

        public void RestoreCaretPos()
        {
            // SourcePoint.Empty means there is nothing to restore. The finally block clears the
            // saved point even when the move throws.
            if (_SaveCaretPos != SourcePoint.Empty)
            {
                try
                {
                    SolriNex.Caret.MoveTo(_SaveCaretPos);
                }
                finally
                {
                    _SaveCaretPos = SourcePoint.Empty;
                }
            }
        }

        public void RestoreTopLine()
        {
            // The finally block clears the saved line even when SetTopLine throws, and the
            // exception still propagates to the caller.
            if (_SaveTopLine > 0)
            {
                try
                {
                    SolriNex.TextViews.Active.SetTopLine(_SaveTopLine);
                }
                finally
                {
                    _SaveTopLine = 0;
                }
            }
        }

        public void RestoreScreenState()
        {
            RestoreTopLine();
            RestoreCaretPos();
        }

        public void SaveUndoPos()
        {
            // The marker text labels the undo entry, and the returned position is kept for the
            // parameterless GoToUndoPos.
            SaveUndoPos(out _SaveUndoPos, "Attributes Reorder");
        }

        public void SaveUndoPos(out int undoPos, string markerText)
        {
            undoPos = SolriNex.UndoStack.InsertMarker(markerText);
        }

        public void GoToUndoPos()
        {
            GoToUndoPos(_SaveUndoPos);
        }

        /// <summary>
        /// Undoes back to the given marker. It does nothing without a valid undo manager, and a
        /// failing rollback is logged rather than thrown.
        /// </summary>
        public void GoToUndoPos(int saveUndoPos)
        {
            if (!SolriNex.UndoStack.IsValidUndoManager)
                return;

            try
            {
                SolriNex.UndoStack.RollbackToMarker(saveUndoPos);
            }
            catch (Exception ex)
            {
                Log.SendException("Reorder Attributes: cannot rollback to marked undo position", ex);
            }
        }
    }
}
