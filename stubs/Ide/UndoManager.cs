// IDE stand-in (stubs/Ide): a buffer's undo manager (IOleUndoManager): the units added to it, undone from the latest
// down to a given one. Throws NotSupportedException only in the members that no caller of this tree calls (parent
// units, redo).
namespace IdeStandIn {
	using System;
	using System.Collections.Generic;
	using Microsoft.VisualStudio.OLE.Interop;

	public class UndoManagerObject : IOleUndoManager {
		readonly List<IOleUndoUnit> _Undoable = new List<IOleUndoUnit>();
		bool _Enabled = true;
		IOleParentUndoUnit _OpenParent;

		/// <summary>A unit added while a parent unit is open goes into that parent.</summary>
		public void Add(IOleUndoUnit pUU) {
			if (!_Enabled || pUU == null)
				return;
			if (_OpenParent != null)
				_OpenParent.Add(pUU);
			else
				_Undoable.Add(pUU);
		}
		/// <summary>The units that can be undone, the latest first.</summary>
		public void EnumUndoable(out IEnumOleUndoUnits ppEnum) {
			List<IOleUndoUnit> units = new List<IOleUndoUnit>(_Undoable);
			units.Reverse();
			ppEnum = new UnitEnumerator(units);
		}
		/// <summary>Undoes the units from the latest down to pUU (the latest alone when pUU is null).</summary>
		public void UndoTo(IOleUndoUnit pUU) {
			int last = pUU == null ? _Undoable.Count - 1 : _Undoable.IndexOf(pUU);
			if (last < 0)
				return;
			for (int i = _Undoable.Count - 1; i >= last; i--) {
				IOleUndoUnit unit = _Undoable[i];
				_Undoable.RemoveAt(i);
				unit.Do(null);
			}
		}
		public void DiscardFrom(IOleUndoUnit pUU) {
			int first = pUU == null ? 0 : _Undoable.IndexOf(pUU);
			if (first >= 0)
				_Undoable.RemoveRange(first, _Undoable.Count - first);
		}
		public void GetLastUndoDescription(out string pBstr) {
			pBstr = null;
			if (_Undoable.Count > 0)
				_Undoable[_Undoable.Count - 1].GetDescription(out pBstr);
		}
		public void Enable(int fEnable) { _Enabled = fEnable != 0; }
		public int GetOpenParentState(out uint pdwState) { pdwState = 0; return _OpenParent != null ? HResult.S_OK : HResult.S_FALSE; }
		/// <summary>Opens a parent unit, inside the one open already if there is one.</summary>
		public void Open(IOleParentUndoUnit pPUU) {
			if (_OpenParent != null)
				_OpenParent.Open(pPUU);
			else
				_OpenParent = pPUU;
		}
		/// <summary>Closes the open parent unit (or one open inside it); committed, it becomes one step of the stack.</summary>
		public int Close(IOleParentUndoUnit pPUU, int fCommit) {
			if (_OpenParent == null)
				return HResult.S_FALSE;
			if (_OpenParent != pPUU)
				return _OpenParent.Close(pPUU, fCommit);
			_OpenParent = null;
			if (fCommit != 0)
				Add(pPUU);
			return HResult.S_OK;
		}
		public void EnumRedoable(out IEnumOleUndoUnits ppEnum) { throw new NotSupportedException(); }
		public void GetLastRedoDescription(out string pBstr) { throw new NotSupportedException(); }
		public void RedoTo(IOleUndoUnit pUU) { throw new NotSupportedException(); }

		class UnitEnumerator : IEnumOleUndoUnits {
			readonly List<IOleUndoUnit> _Units;
			int _Next;
			public UnitEnumerator(List<IOleUndoUnit> units) { _Units = units; }
			public int Next(uint cElt, IOleUndoUnit[] rgElt, out uint pcEltFetched) {
				pcEltFetched = 0;
				while (pcEltFetched < cElt && _Next < _Units.Count)
					rgElt[pcEltFetched++] = _Units[_Next++];
				return pcEltFetched == cElt ? HResult.S_OK : HResult.S_FALSE;
			}
			public int Skip(uint cElt) { _Next += (int)cElt; return _Next <= _Units.Count ? HResult.S_OK : HResult.S_FALSE; }
			public int Reset() { _Next = 0; return HResult.S_OK; }
			public void Clone(out IEnumOleUndoUnits ppEnum) { ppEnum = new UnitEnumerator(_Units); }
		}
	}
}
