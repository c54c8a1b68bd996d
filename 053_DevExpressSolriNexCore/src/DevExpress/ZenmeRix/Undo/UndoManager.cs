/*
 * Defines the event data an undo manager passes when undo/redo actions are about to run, have run,
 * or were cancelled, plus a modal dialog that offers to save modified buffers. Each event-args
 * class takes its manager and payload in an internal constructor, rejects null, and exposes them
 * read-only; only the executing variant has a writable Cancel flag. SaveItemsDialog.SaveBuffers is
 * static: it filters the buffers, shows the dialog only when something qualifies, and force-saves
 * through the Visual Studio running document table if the user answers Yes.
 */
using System;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Interop.OLE.Helpers;
using DevExpress.ZenmeRix.Controls.Utils;
using DevExpress.ZenmeRix.Interop;
using DevExpress.ZenmeRix.TextBuffers;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;
using EnvDTE;
using Diag = DevExpress.SolriNex.Diagnostics;

namespace DevExpress.ZenmeRix.Undo
{
    using SolriNex = DevExpress.SolriNex.Core.SolriNex;
    using TextBuffer = DevExpress.SolriNex.Core.TextDocument;
    /// <summary>
    /// Carries the manager and the set of actions that did not run, so a handler can tell which
    /// steps were dropped.
    /// </summary>
    public class UndoRedoActionCancelledEventArgs : EventArgs
    {
        private IUndoManager m_UndoManager;
        private IUndoRedoAction[] m_Actions;

        /// <summary>
        /// Internal, so only code in this assembly can raise the event; a null manager or array
        /// throws ArgumentNullException, so both properties are never null.
        /// </summary>
        internal UndoRedoActionCancelledEventArgs(IUndoManager undoManager, IUndoRedoAction[] actions)
        {
            if (undoManager == null)
                throw new ArgumentNullException("undoManager");
            if (actions == null)
                throw new ArgumentNullException("actions");
            m_UndoManager = undoManager;
            m_Actions = actions;
        }

        public IUndoManager UndoManager
        {
            get { return m_UndoManager; }
        }

        public IUndoRedoAction[] Actions
        {
            get { return m_Actions; }
        }
    }

    /// <summary>
    /// Reports a finished undo or redo by its text description rather than by the actions
    /// themselves.
    /// </summary>
    public class UndoRedoActionExecutedEventArgs : EventArgs
    {
        private IUndoManager m_UndoManager;
        private string m_Description;

        /// <summary>
        /// Both arguments are required; an empty description is accepted, only null is rejected.
        /// </summary>
        internal UndoRedoActionExecutedEventArgs(IUndoManager undoManager, string description)
        {
            if (undoManager == null)
                throw new ArgumentNullException("undoManager");
            if (description == null)
                throw new ArgumentNullException("description");
            m_UndoManager = undoManager;
            m_Description = description;
        }

        public IUndoManager UndoManager
        {
            get { return m_UndoManager; }
        }

        public string Description
        {
            get { return m_Description; }
        }
    }

    /// <summary>
    /// Raised before actions run; the actions array is the same instance passed in, not a copy.
    /// </summary>
    public class UndoRedoActionExecutingEventArgs : EventArgs
    {
        private IUndoManager m_UndoManager;
        private IUndoRedoAction[] m_Actions;
        private bool m_Cancel;

        internal UndoRedoActionExecutingEventArgs(IUndoManager undoManager, IUndoRedoAction[] actions)
        {
            if (undoManager == null)
                throw new ArgumentNullException("undoManager");
            if (actions == null)
                throw new ArgumentNullException("actions");
            m_UndoManager = undoManager;
            m_Actions = actions;
        }

        public IUndoManager UndoManager
        {
            get { return m_UndoManager; }
        }

        public IUndoRedoAction[] Actions
        {
            get { return m_Actions; }
        }

        /// <summary>
        /// Starts false; a handler sets it to true to ask that the actions not run. What happens
        /// next is up to the code that raised the event.
        /// </summary>
        public bool Cancel
        {
            get { return m_Cancel; }
            set { m_Cancel = value; }
        }
    }

    /// <summary>
    /// Lists modified documents that no longer have an open window and asks whether to save them;
    /// Yes is the accept button and No the cancel button, so Enter means Yes and Escape means No.
    /// </summary>
    class SaveItemsDialog : System.Windows.Forms.Form
    {
        private System.Windows.Forms.ListBox lstFiles;
        private System.Windows.Forms.Label lblQuestion;
        private System.Windows.Forms.Button btnYes;
        private System.Windows.Forms.Button btnNo;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        public SaveItemsDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Disposes the designer component container only on an explicit Dispose, never from the
        /// finalizer path.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
                if (components != null)
                    components.Dispose();
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.lstFiles = new System.Windows.Forms.ListBox();
            this.lblQuestion = new System.Windows.Forms.Label();
            this.btnYes = new System.Windows.Forms.Button();
            this.btnNo = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lstFiles
            // 
            this.lstFiles.Anchor = (System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                | System.Windows.Forms.AnchorStyles.Left)
                | System.Windows.Forms.AnchorStyles.Right);
            this.lstFiles.Location = new System.Drawing.Point(16, 31);
            this.lstFiles.Name = "lstFiles";
            this.lstFiles.Size = new System.Drawing.Size(452, 238);
            this.lstFiles.TabIndex = 1;
            // 
            // lblQuestion
            // 
            this.lblQuestion.AutoSize = true;
            this.lblQuestion.Location = new System.Drawing.Point(14, 9);
            this.lblQuestion.Name = "lblQuestion";
            this.lblQuestion.Size = new System.Drawing.Size(191, 16);
            this.lblQuestion.TabIndex = 0;
            this.lblQuestion.Text = "&Save changes to the following items?";
            // 
            // btnYes
            // 
            this.btnYes.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
            this.btnYes.DialogResult = System.Windows.Forms.DialogResult.Yes;
            this.btnYes.Location = new System.Drawing.Point(313, 282);
            this.btnYes.Name = "btnYes";
            this.btnYes.TabIndex = 2;
            this.btnYes.Text = "&Yes";
            // 
            // btnNo
            // 
            this.btnNo.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
            this.btnNo.DialogResult = System.Windows.Forms.DialogResult.No;
            this.btnNo.Location = new System.Drawing.Point(392, 282);
            this.btnNo.Name = "btnNo";
            this.btnNo.TabIndex = 3;
            this.btnNo.Text = "&No";
            // 
            // SaveItemsDialog
            // 
            this.AcceptButton = this.btnYes;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this.btnNo;
            this.ClientSize = new System.Drawing.Size(484, 321);
            this.Controls.Add(this.btnNo);
            this.Controls.Add(this.btnYes);
            this.Controls.Add(this.lblQuestion);
            this.Controls.Add(this.lstFiles);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SaveItemsDialog";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "ZenmeRix Undo Management";
            this.ResumeLayout(false);
        }
        #endregion

        /// <summary>
        /// A null array is a no-op. Only buffers with zero windows that are still modified are
        /// offered, since an open buffer can still be saved by the user from its editor.
        /// </summary>
        public static void SaveBuffers(TextBuffer[] buffers)
        {
            if (buffers == null)
                return;
            System.Collections.ArrayList list = new System.Collections.ArrayList(buffers.Length);
            foreach (TextBuffer buffer in buffers)
            {
                // For example, of three buffers with (windows, modified) of (1, true), (0, false)
                // and (0, true), only the third is listed.
                if (buffer.WindowCount == 0 && buffer.IsModified)
                    list.Add(buffer);
            }
            TextBuffer[] moribundBuffers = (TextBuffer[])list.ToArray(typeof(TextBuffer));
            // No dialog appears when nothing qualifies.
            if (moribundBuffers.Length == 0)
                return;

            using(SaveItemsDialog dlgSaveItems = new SaveItemsDialog())
            {
                // Shows only the file name, not the full path, so two buffers with the same name
                // in different folders look alike in the list.
                foreach (TextBuffer buffer in moribundBuffers)
                    dlgSaveItems.lstFiles.Items.Add(System.IO.Path.GetFileName(buffer.FullName));
                // The IDE window is the owner, so the dialog stays modal over it and is centred on
                // it.
                if (dlgSaveItems.ShowDialog(SolriNex.IDE) == System.Windows.Forms.DialogResult.Yes)
                {
                    // Each buffer is saved separately by its document cookie with the force-save
                    // option; the hierarchy argument is null, so the cookie alone picks the
                    // document.
                    foreach (TextBuffer buffer in moribundBuffers)
                        VisualStudioServices.VsRunningDocumentTable.SaveDocuments((uint)__VSRDTSAVEOPTIONS.RDTSAVEOPT_ForceSave, null, uint.MaxValue, (uint)buffer.DocCookie);
                }
            }
        }
    }
}
