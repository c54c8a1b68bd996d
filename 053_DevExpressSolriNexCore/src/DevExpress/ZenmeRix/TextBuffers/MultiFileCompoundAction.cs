/*
 * Runs a compound action through Visual Studio's linked undo transaction manager, so edits across
 * several files undo as one step. Open starts the linked undo and, if asked, adds a selection unit
 * for the active document; Close adds another selection unit before closing; Abort drops the
 * transaction. Each failing HRESULT is logged and reported as false, which keeps the base class's
 * open flag set. While Close runs, a static flag is raised that other code reads through
 * DocumentSavedByCompoundAction.
 */
using DevExpress.ZenmeRix.Diagnostics.TextBuffers;
using DevExpress.SolriNex.Core;
using DevExpress.ZenmeRix.Win32;
using DevExpress.ZenmeRix.Interop;

namespace DevExpress.ZenmeRix.TextBuffers
{
    internal class MultiFileCompoundAction : CompoundAction
    {
        /// <summary>
        /// Static, so shared by every instance; true only while Close runs, and reset in its
        /// finally block even if a call throws.
        /// </summary>
        private static bool _DocumentSavedByCompoundAction;

        public MultiFileCompoundAction(string description, bool saveSelection)
            : base(description, saveSelection)
        {
        }

        private void AddSaveSelectionUndoUnit()
        {
            // Uses whichever text document is active at call time, not one fixed at construction;
            // with no active document no unit is added.
            TextDocument textDocument = DevExpress.SolriNex.Core.SolriNex.Documents.ActiveTextDocument;
            if (textDocument != null)
                AddSaveSelectionUndoUnit(textDocument);
        }

        protected override bool Abort()
        {
            int result = VisualStudioServices.VsLinkedUndoTransactionManager.AbortLinkedUndo();
            if (HResult.Failed(result))
            {
                Log.SendErrorWithStackTrace("Bad HRESULT (0x{0:x8}) returned while calling IVsLinkedUndoTransactionManager.AbortLinkedUndo().", result);
                return false;
            }
            return true;
        }

        protected override bool Close(bool saveSelection)
        {
            // Raised before the selection unit is added and the transaction closed, so code
            // reacting to either step sees true.
            _DocumentSavedByCompoundAction = true;
            try {
                if (saveSelection)
                    AddSaveSelectionUndoUnit();
                int result = VisualStudioServices.VsLinkedUndoTransactionManager.CloseLinkedUndo();
                if (HResult.Failed(result)) {
                    Log.SendErrorWithStackTrace("Bad HRESULT (0x{0:x8}) returned while calling IVsLinkedUndoTransactionManager.CloseLinkedUndo().", result);
                    return false;
                }
                return true;
            } finally {
                _DocumentSavedByCompoundAction = false;
            }
        }

        protected override bool Open(string description, bool saveSelection)
        {
            int result = VisualStudioServices.VsLinkedUndoTransactionManager.OpenLinkedUndo(2, description);
            if (HResult.Failed(result)) {
                Log.SendErrorWithStackTrace("Bad HRESULT (0x{0:x8}) returned while calling IVsLinkedUndoTransactionManager.OpenLinkedUndo().", result);
                return false;
            }
            // Added after the linked undo opens so the unit lands inside the transaction; skipped
            // when opening failed.
            if (saveSelection)
                AddSaveSelectionUndoUnit();
            return true;
        }

        internal static bool DocumentSavedByCompoundAction
        {
            get { return _DocumentSavedByCompoundAction; }
        }
    }
}
