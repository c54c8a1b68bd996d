// IDE stand-in (stubs/Ide): a buffer's undo manager (IOleUndoManager): the units added to it, undone from the latest
// down to a given one, the buffer's text edits as units of their own and the view's compound actions as parent units.
// The reverse units that an undo adds are not kept: throws NotSupportedException in redo, which no caller of this
// tree calls.
namespace IdeStandIn {
	using System;
	using System.Collections.Generic;
	using Microsoft.VisualStudio.OLE.Interop;

	public class UndoManagerObject : IOleUndoManager {
		readonly List<IOleUndoUnit> _Undoable = new List<IOleUndoUnit>();
		bool _Enabled = true;
		IOleParentUndoUnit _OpenParent;
		bool _Undoing;

		/// <summary>A unit added while a parent unit is open goes into that parent; one added by an undo is dropped.</summary>
		public void Add(IOleUndoUnit pUU) {
			if (!_Enabled || pUU == null)
				return;
			if (_OpenParent != null)
				_OpenParent.Add(pUU);
			else if (!_Undoing)
				_Undoable.Add(pUU);
		}
		/// <summary>Undoes a unit, outside the parent unit open now.</summary>
		internal void Undo(IOleUndoUnit unit) {
			IOleParentUndoUnit openParent = _OpenParent;
			_OpenParent = null;
			_Undoing = true;
			try {
				unit.Do(this);
			}
			finally {
				_Undoing = false;
				_OpenParent = openParent;
			}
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
				Undo(unit);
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

		/// <summary>An edit of the buffer's text: undone, the inserted text gives way to the removed one.</summary>
		internal class TextEditUnit : IOleUndoUnit {
			readonly TextBuffer _Buffer;
			readonly int _Start;
			readonly string _Removed, _Inserted;
			public TextEditUnit(TextBuffer buffer, int start, string removed, string inserted) {
				_Buffer = buffer;
				_Start = start;
				_Removed = removed;
				_Inserted = inserted;
			}
			public void Do(IOleUndoManager pUndoManager) { _Buffer.Replace(_Start, _Inserted.Length, _Removed); }
			public void GetDescription(out string pBstr) { pBstr = "Edit"; }
			public void GetUnitType(out Guid pClsid, out int plID) { pClsid = typeof(TextEditUnit).GUID; plID = 0; }
			public void OnNextAdd() { }
		}

		/// <summary>A compound action: the units added while it is open (a parent opened inside it takes them until it
		/// closes), undone as one, the latest first.</summary>
		internal class CompoundUnit : IOleParentUndoUnit {
			readonly string _Description;
			readonly List<IOleUndoUnit> _Units = new List<IOleUndoUnit>();
			IOleParentUndoUnit _OpenUnit;
			public CompoundUnit(string description) { _Description = description; }
			public void Do(IOleUndoManager pUndoManager) {
				for (int i = _Units.Count - 1; i >= 0; i--)
					_Units[i].Do(pUndoManager);
			}
			public void GetDescription(out string pBstr) { pBstr = _Description; }
			public void GetUnitType(out Guid pClsid, out int plID) { pClsid = typeof(CompoundUnit).GUID; plID = 0; }
			public void OnNextAdd() { }
			public void Open(IOleParentUndoUnit pPUU) {
				if (_OpenUnit != null)
					_OpenUnit.Open(pPUU);
				else
					_OpenUnit = pPUU;
			}
			public int Close(IOleParentUndoUnit pPUU, int fCommit) {
				if (_OpenUnit == null)
					return HResult.S_FALSE;
				int result = _OpenUnit.Close(pPUU, fCommit);
				if (result != HResult.S_FALSE)
					return result;
				if (_OpenUnit != pPUU)
					return HResult.E_INVALIDARG;
				_OpenUnit = null;
				if (fCommit != 0)
					_Units.Add(pPUU);
				return HResult.S_OK;
			}
			public void Add(IOleUndoUnit pUU) {
				if (_OpenUnit != null)
					_OpenUnit.Add(pUU);
				else
					_Units.Add(pUU);
			}
			public int FindUnit(IOleUndoUnit pUU) {
				foreach (IOleUndoUnit unit in _Units) {
					IOleParentUndoUnit parent = unit as IOleParentUndoUnit;
					if (unit == pUU || (parent != null && parent.FindUnit(pUU) == HResult.S_OK))
						return HResult.S_OK;
				}
				return HResult.S_FALSE;
			}
			public void GetParentState(out uint pdwState) { pdwState = 0; }
		}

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
