using System;
using System.Collections.Generic;
using Microsoft.VisualStudio.OLE.Interop;

namespace DevExpress.SolriNex.Interop.OLE.Helpers
{
  /// <summary>
  /// A step made of the steps added to it while it is open, as the host's undo manager keeps it:
  /// a parent opened inside it takes the steps until it closes (kept when committed, dropped when
  /// not). Undoing it undoes its steps newest first, inside one reverse parent on the manager.
  /// </summary>
  public class ParentUndoUnit : IParentUndoUnit, IOleParentUndoUnit
  {
    const int S_OK = 0;
    const int S_FALSE = 1;
    const int E_INVALIDARG = unchecked((int)0x80070057);

    readonly string _Description;
    readonly List<IOleUndoUnit> _Units = new List<IOleUndoUnit>();
    IOleParentUndoUnit _OpenUnit;

    public ParentUndoUnit(string description)
    {
      _Description = description;
    }

    public object UnitObject { get { return this; } }

    public void Do(IOleUndoManager pUndoManager)
    {
      ParentUndoUnit reverse = new ParentUndoUnit(_Description);
      pUndoManager.Open(reverse);
      try
      {
        for (int i = _Units.Count - 1; i >= 0; i--)
          _Units[i].Do(pUndoManager);
      }
      finally
      {
        pUndoManager.Close(reverse, 1);
      }
    }

    public void GetDescription(out string pBstr)
    {
      pBstr = _Description;
    }

    public void GetUnitType(out Guid pClsid, out int plID)
    {
      pClsid = GetType().GUID;
      plID = 0;
    }

    public void OnNextAdd()
    {
    }

    public void Open(IOleParentUndoUnit pPUU)
    {
      if (_OpenUnit != null)
        _OpenUnit.Open(pPUU);
      else
        _OpenUnit = pPUU;
    }

    /// <summary>
    /// S_FALSE when no parent is open inside this one; E_INVALIDARG when the innermost open parent
    /// is not pPUU.
    /// </summary>
    public int Close(IOleParentUndoUnit pPUU, int fCommit)
    {
      if (_OpenUnit == null)
        return S_FALSE;
      int result = _OpenUnit.Close(pPUU, fCommit);
      if (result != S_FALSE)
        return result;
      if (_OpenUnit != pPUU)
        return E_INVALIDARG;
      _OpenUnit = null;
      if (fCommit != 0)
        _Units.Add(pPUU);
      return S_OK;
    }

    public void Add(IOleUndoUnit pUU)
    {
      if (_OpenUnit != null)
        _OpenUnit.Add(pUU);
      else
        _Units.Add(pUU);
    }

    public int FindUnit(IOleUndoUnit pUU)
    {
      foreach (IOleUndoUnit unit in _Units)
      {
        if (unit == pUU)
          return S_OK;
        IOleParentUndoUnit parent = unit as IOleParentUndoUnit;
        if (parent != null && parent.FindUnit(pUU) == S_OK)
          return S_OK;
      }
      return S_FALSE;
    }

    public void GetParentState(out uint pdwState)
    {
      pdwState = 0;
    }
  }
}
