using System;
using System.Collections.Generic;
using Microsoft.VisualStudio.OLE.Interop;
using DevExpress.SolriNex.Interop.OLE.Helpers;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The host's undo stack as the core sees it (SolriNex.UndoStack): whether an undo or a redo is
	/// running now (the undo monitor sets it around the host's Edit.Undo and Edit.Redo commands),
	/// units added to the active document's undo manager, parent units that gather the changes made
	/// while they are open into one step, and markers to roll the stack back to.
	/// </summary>
	public sealed class UndoServices : Service
	{
		/// <summary>
		/// A step that changes nothing, left on the stack so that it can be undone back to.
		/// </summary>
		sealed class MarkerUndoUnit : UndoUnit
		{
			readonly string _Description;

			public MarkerUndoUnit(string description)
			{
				_Description = description;
			}

			protected override void Execute()
			{
			}

			protected override UndoUnit ReverseUnit()
			{
				return new MarkerUndoUnit(_Description);
			}

			protected override string Description
			{
				get { return _Description; }
			}
		}

		bool _IsUndoing;
		bool _IsRedoing;
		readonly Dictionary<ParentUndoUnit, IOleUndoManager> _OpenUnits = new Dictionary<ParentUndoUnit, IOleUndoManager>();
		readonly Stack<ParentUndoUnit> _Updates = new Stack<ParentUndoUnit>();
		readonly List<KeyValuePair<IOleUndoManager, MarkerUndoUnit>> _Markers = new List<KeyValuePair<IOleUndoManager, MarkerUndoUnit>>();

		internal UndoServices() : base()
		{
		}

		protected internal override string Name
		{
			get { return "UndoStack"; }
		}

		internal void SetUndoing(bool value)
		{
			_IsUndoing = value;
		}
		internal void SetRedoing(bool value)
		{
			_IsRedoing = value;
		}

		public bool IsUndoing
		{
			get { return _IsUndoing; }
		}
		public bool IsRedoing
		{
			get { return _IsRedoing; }
		}

		static IOleUndoManager GetUndoManager(TextDocument document)
		{
			return document == null ? null : document.UndoManager;
		}

		static IOleUndoManager ActiveUndoManager
		{
			get { return GetUndoManager(SolriNex.Documents.ActiveTextDocument); }
		}

		/// <summary>
		/// Whether the active document has an undo manager to work with.
		/// </summary>
		public bool IsValidUndoManager
		{
			get { return ActiveUndoManager != null; }
		}

		public void Add(IUndoUnit unit)
		{
			Add(SolriNex.Documents.ActiveTextDocument, unit);
		}

		/// <summary>
		/// Puts the unit on the document's undo stack (inside the parent unit open there, if any).
		/// </summary>
		public void Add(TextDocument document, IUndoUnit unit)
		{
			IOleUndoManager manager = GetUndoManager(document);
			IOleUndoUnit oleUnit = unit == null ? null : unit.UnitObject as IOleUndoUnit;
			if (manager != null && oleUnit != null)
				manager.Add(oleUnit);
		}

		public ParentUndoUnit OpenParentUnit(string description)
		{
			return OpenParentUnit(description, false);
		}

		/// <summary>
		/// Opens a parent unit on the active document's undo manager; the changes made until it is
		/// closed undo as one step. saveSelection has the step bring back the selection as it is
		/// now. Null when the document has no undo manager.
		/// </summary>
		public ParentUndoUnit OpenParentUnit(string description, bool saveSelection)
		{
			TextDocument document = SolriNex.Documents.ActiveTextDocument;
			IOleUndoManager manager = GetUndoManager(document);
			if (manager == null)
				return null;
			ParentUndoUnit unit = new ParentUndoUnit(description);
			manager.Open(unit);
			_OpenUnits[unit] = manager;
			if (saveSelection)
				Add(document, new SaveSelectionUndoUnit(document));
			return unit;
		}

		/// <summary>
		/// Opens a parent unit made by the caller (one that also keeps what it is for) on the active
		/// document's undo manager.
		/// </summary>
		public void OpenParentUnit(IParentUndoUnit unit)
		{
			ParentUndoUnit parent = unit as ParentUndoUnit;
			IOleUndoManager manager = GetUndoManager(SolriNex.Documents.ActiveTextDocument);
			if (parent == null || manager == null)
				return;
			manager.Open(parent);
			_OpenUnits[parent] = manager;
		}

		public void CommitParentUnit(ParentUndoUnit unit)
		{
			CloseParentUnit(unit, true, false);
		}

		public void CommitParentUnit(IParentUndoUnit unit)
		{
			CommitParentUnit(unit as ParentUndoUnit);
		}

		public void CommitParentUnit(ParentUndoUnit unit, bool saveSelection)
		{
			CloseParentUnit(unit, true, saveSelection);
		}

		/// <summary>
		/// Closes a parent unit that OpenParentUnit opened: commit keeps it on the undo stack as
		/// one step, else it is dropped; saveSelection has the redo of the step bring back the
		/// selection as it is now.
		/// </summary>
		public void CloseParentUnit(ParentUndoUnit unit, bool commit, bool saveSelection)
		{
			IOleUndoManager manager;
			if (unit == null || !_OpenUnits.TryGetValue(unit, out manager))
				return;
			_OpenUnits.Remove(unit);
			if (saveSelection && commit)
			{
				TextDocument document = SolriNex.Documents.ActiveTextDocument;
				if (GetUndoManager(document) == manager)
					Add(document, new SaveSelectionUndoUnit(document));
			}
			manager.Close(unit, commit ? 1 : 0);
		}

		/// <summary>
		/// Gathers the changes made until the matching EndUpdate into one step; updates nest.
		/// </summary>
		public void BeginUpdate(string description)
		{
			_Updates.Push(OpenParentUnit(description));
		}

		public void EndUpdate()
		{
			if (_Updates.Count > 0)
				CommitParentUnit(_Updates.Pop());
		}

		/// <summary>
		/// Puts a marker on the active document's undo stack and gives its number, for
		/// RollbackToMarker; -1 when the document has no undo manager.
		/// </summary>
		public int InsertMarker(string description)
		{
			IOleUndoManager manager = ActiveUndoManager;
			if (manager == null)
				return -1;
			MarkerUndoUnit marker = new MarkerUndoUnit(description);
			manager.Add(marker);
			_Markers.Add(new KeyValuePair<IOleUndoManager, MarkerUndoUnit>(manager, marker));
			return _Markers.Count - 1;
		}

		/// <summary>
		/// Undoes every step made since the marker was put on the stack.
		/// </summary>
		public void RollbackToMarker(int marker)
		{
			if (marker < 0 || marker >= _Markers.Count)
				return;
			KeyValuePair<IOleUndoManager, MarkerUndoUnit> entry = _Markers[marker];
			entry.Key.UndoTo(entry.Value);
		}
	}
}
