using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio.OLE.Interop;

namespace DevExpress.ZenmeRix.Undo
{
	/// <summary>
	/// One step on an undo stack.
	/// </summary>
	public interface IUndoRedoAction
	{
		/// <summary>
		/// The unit the step undoes: one of the project's undo units when it put it there.
		/// </summary>
		IOleUndoUnit UndoUnit { get; }
	}

	public interface IUndoManager
	{
		/// <summary>
		/// The steps that can be undone, the latest first.
		/// </summary>
		IUndoRedoAction[] GetUndoActions();
		/// <summary>
		/// Undoes the steps from the latest down to action, action included.
		/// </summary>
		void Undo(IUndoRedoAction action);
	}

	public interface ITextBufferUndoManager : IUndoManager
	{
	}

	/// <summary>
	/// The undo stack of a text buffer, over the host's undo manager of that buffer.
	/// </summary>
	internal class TextBufferUndoManager : ITextBufferUndoManager
	{
		private IOleUndoManager _Manager;

		private class UndoRedoAction : IUndoRedoAction
		{
			private IOleUndoUnit _Unit;
			public UndoRedoAction(IOleUndoUnit unit)
			{
				_Unit = unit;
			}
			public IOleUndoUnit UndoUnit
			{
				get { return _Unit; }
			}
		}

		public TextBufferUndoManager(IOleUndoManager manager)
		{
			if (manager == null)
				throw new ArgumentNullException("manager");
			_Manager = manager;
		}

		public IUndoRedoAction[] GetUndoActions()
		{
			List<IUndoRedoAction> actions = new List<IUndoRedoAction>();
			IEnumOleUndoUnits units;
			_Manager.EnumUndoable(out units);
			if (units == null)
				return actions.ToArray();
			IOleUndoUnit[] unit = new IOleUndoUnit[1];
			uint fetched;
			while (units.Next(1, unit, out fetched) == 0 && fetched == 1)
				actions.Add(new UndoRedoAction(unit[0]));
			return actions.ToArray();
		}
		public void Undo(IUndoRedoAction action)
		{
			_Manager.UndoTo(action == null ? null : action.UndoUnit);
		}
	}
}
