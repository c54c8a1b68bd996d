/*
 * Wraps an undo transaction whose opening, closing and aborting are left to subclasses. A
 * constructor calls Initialize, which runs the abstract Open and stores its success in m_IsOpen.
 * The explicit ICompoundAction Close and Abort forward to the subclass only while that flag is
 * set, and clear it when the subclass reports success, so a second Close or Abort, or Dispose
 * after either, does nothing. Dispose goes through Close, so a using block ends the transaction by
 * closing it, not by aborting it.
 */
using System;
using Microsoft.VisualStudio.OLE.Interop;
using DevExpress.SolriNex.Interop.OLE.Helpers;
using DevExpress.SolriNex.Core;
using DevExpress.ZenmeRix.Diagnostics.TextBuffers;
using DevExpress.ZenmeRix.Win32;

namespace DevExpress.ZenmeRix.TextBuffers
{
    internal abstract class CompoundAction : ICompoundAction, IDisposable
    {
        /// <summary>
        /// True only after Open returned true and until a Close or Abort succeeds.
        /// </summary>
        private bool m_IsOpen;
        private bool m_SaveSelection;

        /// <summary>
        /// Leaves the action closed; a subclass using this constructor must call Initialize itself.
        /// </summary>
        protected CompoundAction()
        {
        }

        public CompoundAction(string description)
            : this(description, false)
        {
        }

        public CompoundAction(string description, bool saveSelection)
        {
            Initialize(description, saveSelection);
        }

        protected void Initialize(string description, bool saveSelection)
        {
            if (description == null) description = string.Empty;
            m_SaveSelection = saveSelection;
            // Called from the base constructor, so a subclass's Open runs before that subclass's
            // own constructor body.
            m_IsOpen = this.Open(description, saveSelection);
        }

        protected void AddSaveSelectionUndoUnit(TextDocument textDocument)
        {
            if (textDocument == null)
                return;
            IOleUndoManager undoManager = textDocument.UndoManager;
            if (undoManager == null)
                return;
            SaveSelectionUndoUnit unit = new SaveSelectionUndoUnit(textDocument);
            AddUnit(undoManager, unit);
        }

        private void AddUnit(IOleUndoManager undoManager, IUndoUnit unit)
        {
            if (undoManager == null || unit == null)
                return;
            // A unit whose UnitObject is not an IOleUndoUnit is dropped without notice.
            IOleUndoUnit oleUndoUnit = unit.UnitObject as IOleUndoUnit;
            if (oleUndoUnit != null)
                undoManager.Add(oleUndoUnit);
        }

        protected abstract bool Abort();

        protected abstract bool Close(bool saveSelection);

        protected abstract bool Open(string description, bool saveSelection);

        #region ICompoundAction Members

        void ICompoundAction.Abort()
        {
            if (!m_IsOpen) return;
            // If Abort fails the flag stays set, so a later Close or Abort tries again.
            m_IsOpen = !Abort();
        }

        void ICompoundAction.Close()
        {
            if (!m_IsOpen) return;
            m_IsOpen = !Close(m_SaveSelection);
        }

        #endregion

        #region IDisposable Members

        void IDisposable.Dispose()
        {
            ((ICompoundAction)this).Close();
        }

        #endregion
    }
}
