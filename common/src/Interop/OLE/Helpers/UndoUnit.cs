using System;
using Microsoft.VisualStudio.OLE.Interop;

namespace DevExpress.SolriNex.Interop.OLE.Helpers
{
  /// <summary>
  /// A step on the host's undo stack, as the core hands it to the host's undo manager.
  /// </summary>
  public interface IUndoUnit
  {
    /// <summary>
    /// The object the host's undo manager takes (an IOleUndoUnit).
    /// </summary>
    object UnitObject { get; }
  }

  /// <summary>
  /// A step that holds others, opened on the host's undo manager so that the steps added while it
  /// is open undo as one.
  /// </summary>
  public interface IParentUndoUnit : IUndoUnit
  {
  }

  /// <summary>
  /// A step of the undo or redo stack of a buffer's undo manager.
  /// </summary>
  public interface IUndoRedoAction
  {
    IOleUndoUnit UndoUnit { get; }
  }

  /// <summary>
  /// A buffer's undo manager: the steps that can be undone, newest first, and undoing back to one.
  /// </summary>
  public interface IUndoManager
  {
    IUndoRedoAction[] GetUndoActions();
    void Undo(IUndoRedoAction action);
  }

  public enum UndoState
  {
    None,
    Undoing,
    Redoing
  }

  /// <summary>
  /// A single undo step. When the host undoes it, Execute reverts the change and the unit that
  /// ReverseUnit returns (none when it returns null) goes on the host's redo stack, and back.
  /// </summary>
  public abstract class UndoUnit : IUndoUnit, IOleUndoUnit
  {
    protected abstract void Execute();
    protected abstract UndoUnit ReverseUnit();
    protected abstract string Description { get; }

    public object UnitObject { get { return this; } }

    void IOleUndoUnit.Do(IOleUndoManager pUndoManager)
    {
      Execute();
      UndoUnit reverse = ReverseUnit();
      if (reverse != null && pUndoManager != null)
        pUndoManager.Add(reverse);
    }

    void IOleUndoUnit.GetDescription(out string pBstr)
    {
      pBstr = Description;
    }

    void IOleUndoUnit.GetUnitType(out Guid pClsid, out int plID)
    {
      pClsid = GetType().GUID;
      plID = 0;
    }

    void IOleUndoUnit.OnNextAdd()
    {
    }
  }
}
