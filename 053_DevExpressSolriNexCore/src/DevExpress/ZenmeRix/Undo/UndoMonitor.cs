using System;
using DevExpress.SolriNex.Core;
using DevExpress.ZenmeRix.TextBuffers;

namespace DevExpress.ZenmeRix.Undo
{
	using SolriNex = DevExpress.SolriNex.Core.SolriNex;
	/// <summary>
	/// Watches the host's Edit.Undo and Edit.Redo commands: raises UndoExecuting (or
	/// RedoExecuting) before one runs, where a handler may cancel it, and UndoActionExecuting for the
	/// step an undo takes off the active buffer's stack, which a handler may cancel too; marks the undo stack as
	/// undoing (or redoing) while it runs, and raises UndoExecuted (or RedoExecuted) after it.
	/// </summary>
	sealed class UndoMonitor : Monitor
	{
		const string STR_Undo = "Edit.Undo";
		const string STR_Redo = "Edit.Redo";

		protected internal override void InitializeMonitor(InitializeCause cause)
		{
			EventNexus.CommandExecuting += new CommandExecutingEventHandler(ehCommandExecuting);
			EventNexus.CommandExecuted += new CommandExecutedEventHandler(ehCommandExecuted);
		}

		protected internal override void FinalizeMonitor(FinalizeCause cause)
		{
			EventNexus.CommandExecuting -= new CommandExecutingEventHandler(ehCommandExecuting);
			EventNexus.CommandExecuted -= new CommandExecutedEventHandler(ehCommandExecuted);
		}

		protected internal override string Name { get { return "UndoMonitor"; } }

		void ehCommandExecuting(CommandExecutingEventArgs ea)
		{
			string commandName = ea.CommandName;
			if (commandName == STR_Undo)
			{
				UndoExecutingEventArgs args = new UndoExecutingEventArgs();
				EventNexus.OnUndoExecuting(args);
				if (args.Cancel || UndoActionCancelled())
					ea.CancelDefault = true;
				else
					SolriNex.UndoStack.SetUndoing(true);
			}
			else if (commandName == STR_Redo)
			{
				RedoExecutingEventArgs args = new RedoExecutingEventArgs();
				EventNexus.OnRedoExecuting(args);
				if (args.Cancel)
					ea.CancelDefault = true;
				else
					SolriNex.UndoStack.SetRedoing(true);
			}
		}

		/// <summary>
		/// Raises UndoActionExecuting for the latest step of the active buffer's undo stack, the one
		/// the host's undo takes; whether a handler cancelled it.
		/// </summary>
		static bool UndoActionCancelled()
		{
			ITextBuffer buffer = SolriNex.TextBuffers.Active;
			ITextBufferUndoManager undoManager = buffer == null ? null : buffer.UndoManager;
			if (undoManager == null)
				return false;
			IUndoRedoAction[] actions = undoManager.GetUndoActions();
			if (actions.Length == 0)
				return false;
			UndoRedoActionExecutingEventArgs args = new UndoRedoActionExecutingEventArgs(undoManager, new IUndoRedoAction[] { actions[0] });
			EventNexus.OnUndoActionExecuting(args);
			return args.Cancel;
		}

		void ehCommandExecuted(CommandExecutedEventArgs ea)
		{
			string commandName = ea.CommandName;
			if (commandName == STR_Undo && SolriNex.UndoStack.IsUndoing)
			{
				SolriNex.UndoStack.SetUndoing(false);
				EventNexus.OnUndoExecuted(new UndoExecutedEventArgs());
			}
			else if (commandName == STR_Redo && SolriNex.UndoStack.IsRedoing)
			{
				SolriNex.UndoStack.SetRedoing(false);
				EventNexus.OnRedoExecuted(new RedoExecutedEventArgs());
			}
		}
	}
}
