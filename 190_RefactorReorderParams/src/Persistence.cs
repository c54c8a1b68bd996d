/*
 * Captures editor state before an edit and puts it back afterwards. It handles the caret position
 * and top visible line (together via SaveScreenState and RestoreScreenState), an undo-stack marker
 * that GoToUndoPos rolls back to, and the word-wrap setting. Each Save stores into an instance
 * field that the matching Restore reads, so a Save must run before its Restore on the same
 * instance. The caret and top-line restores are one-shot: they clear their field afterwards even
 * if the editor call throws. The static pair suppresses and restores Visual Basic pretty listing
 * only when the active language is Basic.
 */
namespace Refactor_ReorderParams
{
    using System;
    using DevExpress.SolriNex.Core;
    using DevExpress.SolriNex.Diagnostics.General;
    using DevExpress.SolriNex.StructuralParser;

    // Keeping different states
    public class Persistence
  {
    // Fields
    private SourcePoint _SaveCaretPos;
    private int _SaveTopLine;
    private int _SaveUndoPos;
    private bool _SavedWordWrapping;

    // Methods
    public Persistence()
    {
      // -1 makes RestoreTopLine a no-op until SaveTopLine has run, because it only acts on values
      // above zero.
      this._SaveTopLine = -1;
    }

    public void SaveCaretPos()
    {
      this._SaveCaretPos = SolriNex.Caret.SourcePoint;
    }

    public void SaveTopLine()
    {
      this._SaveTopLine = SolriNex.TextViews.Active.TopLine;
    }

    public void SaveScreenState()
    {
      this.SaveCaretPos();
      this.SaveTopLine();
    }

    public void RestoreCaretPos()
    {
      // Restores only when a position was saved; the finally block empties the field even if the
      // move throws, so a second restore does nothing.
      if (this._SaveCaretPos != SourcePoint.Empty)
      {
        try
        {
          SolriNex.Caret.MoveTo(this._SaveCaretPos);
        }
        finally
        {
          this._SaveCaretPos = SourcePoint.Empty;
        }
      }  
    }

    public void RestoreTopLine()
    {
      // Only positive line numbers are restored; afterwards the field is set to 0, so repeated
      // calls without a new save do nothing.
      if (this._SaveTopLine > 0)
      {
        try
        {
          SolriNex.TextViews.Active.SetTopLine(this._SaveTopLine);
        }
        finally
        {
          this._SaveTopLine = 0;
        }
      }
    }

    public void RestoreScreenState()
    {
      this.RestoreTopLine();
      this.RestoreCaretPos();
    }

    public void SaveUndoPos()
    {
      // Keeps the marker id returned by the undo stack so that the parameterless GoToUndoPos can
      // roll back to it.
      this.SaveUndoPos(out this._SaveUndoPos, "Param Reorder");
    }

    public void SaveUndoPos(out int undoPos, string markerText)
    {
      undoPos = SolriNex.UndoStack.InsertMarker(markerText);
    }

    public void GoToUndoPos()
    {
      this.GoToUndoPos(this._SaveUndoPos);
    }

    public void GoToUndoPos(int saveUndoPos)
    {
      // Without a valid undo manager there is nothing to roll back, so the call returns silently.
      if (SolriNex.UndoStack.IsValidUndoManager == false)
      {
        return;
      }

      try
      {
        SolriNex.UndoStack.RollbackToMarker(saveUndoPos);
      }
      catch (Exception exception)
      {
        // Rollback failures are logged and not rethrown, so the caller carries on after a failed
        // rollback.
        Log.SendException("Reorder Parameters: cannot rollback to marked undo position", exception);
      }
    }

    public void SaveWordWrapping()
    {
      this._SavedWordWrapping = SolriNex.VSSettings.TextEditor.ActiveLanguage.WordWrap;
    }

    public void RestoreWordWrapping()
    {
      // Runs the command only when the current setting differs from the saved one, because
      // Edit.ToggleWordWrap flips the value rather than setting it.
      if (SolriNex.VSSettings.TextEditor.ActiveLanguage.WordWrap != this._SavedWordWrapping)
      {
        SolriNex.Command.Execute("Edit.ToggleWordWrap");
      }
    }

    public static void ForbidReformatting()
    {
      if (SolriNex.Language.Active == "Basic")
      {
        SolriNex.VSSettings.SuppressVBPrettyListing();
      }
    }

    public static void RestoreReformatting()
    {
      if(SolriNex.Language.Active == "Basic")
      {
        SolriNex.VSSettings.RestoreVBPrettyListing();
      }
    }
  }
}
