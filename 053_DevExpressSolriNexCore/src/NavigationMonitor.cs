/*
 * Turns editor activity into caret-moved and selection-changed notifications. InitializeMonitor
 * subscribes only to ZenmeRixLoaded; that handler removes itself and hooks the command, typing,
 * mouse, idle, text-change, expansion, undo, redo and document-closing events. Each handler calls
 * CheckNavigation with a reason. CheckNavigation compares the active view's caret and selection
 * with the stored ones and fires events through reused argument objects. Disable and Enable nest a
 * counter that suppresses checks, and FinalizeMonitor unhooks the handlers and clears the state.
 */
using System;
using EnvDTE;
using DevExpress.SolriNex.Diagnostics.Events;
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.SolriNex.Core
{
	sealed class NavigationMonitor : Monitor
	{
		/// <summary>
		/// The last caret position reported, which is null until the first check and again after
		/// its document closes.
		/// </summary>
		CaretPosition _CurrentPos;
		string[] _Commands;
		SourceRange _Selection;
		/// <summary>
		/// One args object per event kind is reused for every notification: it is filled,
		/// dispatched, then cleared, so handlers should not keep it after the call returns.
		/// </summary>
		CaretMovedEventArgs _CaretMovedArgs;
		SelectionChangedEventArgs _SelectionChangedArgs;

		protected internal override void InitializeMonitor(InitializeCause cause)
		{
			_CurrentPos = null;
			_CaretMovedArgs = new CaretMovedEventArgs();
			_SelectionChangedArgs = new SelectionChangedEventArgs();
			// ehCommandExecuted finds names here with Array.BinarySearch, so entries must stay
			// sorted in default string order, or a misplaced entry may never be found.
			_Commands = new string[] {  "Edit.CharLeft", "Edit.CharLeftExtend", "Edit.CharLeftExtendColumn", "Edit.CharRight", "Edit.CharRightExtend",
										"Edit.CharRightExtendColumn", "Edit.DocumentEnd", "Edit.DocumentEndExtend", "Edit.DocumentStart", "Edit.DocumentStartExtend",
										"Edit.Find", "Edit.FindNext", "Edit.LineDown", "Edit.LineDownExtend", "Edit.LineDownExtendColumn", "Edit.LineEnd",
										"Edit.LineEndExtend", "Edit.LineEndExtendColumn", "Edit.LineStart", "Edit.LineStartExtend", "Edit.LineStartExtendColumn",
										"Edit.LineUp", "Edit.LineUpExtend", "Edit.LineUpExtendColumn", "Edit.PageDown", "Edit.PageDownExtend", "Edit.PageUp",
										"Edit.PageUpExtend", "Edit.ViewBottom", "Edit.ViewBottomExtend", "Edit.ViewTop", "Edit.ViewTopExtend", "Edit.WordNext",
										"Edit.WordNextExtend", "Edit.WordNextExtendColumn", "Edit.WordPrevious", "Edit.WordPreviousExtend", "Edit.WordPreviousExtendColumn" };
			// Editor events are only hooked once the core has loaded. See ehZenmeRixLoaded.
			EventNexus.ZenmeRixLoaded += new ZenmeRixLoadedEventHandler(ehZenmeRixLoaded);
			Log.SendMsg("Navigation monitor initialized.");
		}

		protected internal override void FinalizeMonitor(FinalizeCause cause)
		{
			// Unhooks the handlers added in ehZenmeRixLoaded and drops the cached state.
			EventNexus.CommandExecuted -= new CommandExecutedEventHandler(ehCommandExecuted);
			EventNexus.DocumentClosing -= new DocumentEventHandler(ehDocumentClosing);
			EventNexus.EditorCharacterTyped -= new EditorCharacterTypedEventHandler(ehEditorCharacterTyped);
			EventNexus.EditorMouseUp -= new EditorMouseEventHandler(ehEditorMouseUp);
			EventNexus.EditorIdle -= new EditorIdleEventHandler(ehEditorIdle);
			EventNexus.PostTextChanged -= new TextChangedEventHandler(ehPostTextChanged);
			EventNexus.TextExpansionsFinished -= new DefaultHandler(ehTextExpansionsFinished);
			EventNexus.RedoExecuted -= new RedoExecutedEventHandler(ehRedoExecuted);
			EventNexus.UndoExecuted -= new UndoExecutedEventHandler(ehUndoExecuted);
			_CaretMovedArgs = null;
			_SelectionChangedArgs = null;
			_Commands = null;
			_CurrentPos = null;
			Log.SendMsg("Navigation monitor finalized.");
		}

		protected internal override string Name { get { return "NavigationMonitor"; } }

		void ehCommandExecuted(CommandExecutedEventArgs ea)
		{
			string CommandName = ea.CommandName;
			if (CommandName == string.Empty)
				return;

			// A negative result means the command is not a navigation command.
			if (Array.BinarySearch(_Commands, CommandName) < 0)
				return;

			CheckNavigation(CaretMovedReason.KeyboardNavigation);
		}

		void ehTextExpansionsFinished()
		{
			CheckNavigation(CaretMovedReason.TextChange);
		}

		void ehZenmeRixLoaded(ZenmeRixLoadedEventArgs ea)
		{
			// The handler removes itself first, so the editor events are hooked once even if the
			// load event is raised again.
			EventNexus.ZenmeRixLoaded -= new ZenmeRixLoadedEventHandler(ehZenmeRixLoaded);
			EventNexus.CommandExecuted += new CommandExecutedEventHandler(ehCommandExecuted);
			EventNexus.DocumentClosing += new DocumentEventHandler(ehDocumentClosing);
			EventNexus.EditorCharacterTyped += new EditorCharacterTypedEventHandler(ehEditorCharacterTyped);
			EventNexus.EditorMouseUp += new EditorMouseEventHandler(ehEditorMouseUp);
			EventNexus.EditorIdle += new EditorIdleEventHandler(ehEditorIdle);
			EventNexus.PostTextChanged += new TextChangedEventHandler(ehPostTextChanged);
			EventNexus.TextExpansionsFinished += new DefaultHandler(ehTextExpansionsFinished);
			EventNexus.RedoExecuted += new RedoExecutedEventHandler(ehRedoExecuted);
			EventNexus.UndoExecuted += new UndoExecutedEventHandler(ehUndoExecuted);
		}

		void ehDocumentClosing(DocumentEventArgs e)
		{
			if (_CurrentPos != null && _CurrentPos.TextView != null)
			{
				// Dropping the stored position when its document closes or its view is gone keeps
				// no reference to the dead view, and the next check reports a null old position.
				if (_CurrentPos.TextDocument == e.Document || _CurrentPos.TextView.IsDisposed)
					_CurrentPos = null;
			}
		}

		void ehEditorCharacterTyped(EditorCharacterTypedEventArgs ea)
		{
			CheckNavigation(CaretMovedReason.TextChange);
		}

		void ehEditorIdle(EditorIdleEventArgs ea)
		{
			CheckNavigation(CaretMovedReason.Unknown);
		}

		void ehEditorMouseUp(EditorMouseEventArgs ea)
		{
			CheckNavigation(CaretMovedReason.MouseClick);
		}

		void ehPostTextChanged(TextChangedEventArgs ea)
		{
			// Expansion, undo and redo each end with their own event that runs a check, so text
			// changes made during them are not reported one by one.
			if (SolriNex.TextExpansions.IsExpanding || SolriNex.UndoStack.IsUndoing || SolriNex.UndoStack.IsRedoing)
				return;

			// An empty deletion range means text was only inserted.
			CheckNavigation(ea.Deletion.IsEmpty ? CaretMovedReason.TextChange : CaretMovedReason.DeleteText);
		}

		void ehRedoExecuted(RedoExecutedEventArgs e)
		{
			CheckNavigation(CaretMovedReason.TextChange);
		}

		void ehUndoExecuted(UndoExecutedEventArgs e)
		{
			CheckNavigation(CaretMovedReason.TextChange);
		}

		/// <summary>
		/// Nesting depth of Disable calls; checks are suppressed while it is above zero.
		/// </summary>
		int m_DisableCount;

		void CheckNavigation(CaretMovedReason reason)
		{
			if (m_DisableCount > 0)
				return;

			TextView view = SolriNex.TextViews.Active;
			if (view == null)
				return;
			// Nothing is checked while the view reports a change in progress.
			if (view.ViewChangeOpen)
				return;
			CaretPosition NewPos = CaretPosition.GetCurrentPosition(view);
			if (NewPos == null)
				return;

			// The previous position is replaced before it is sent, so a check from a handler that
			// edits the text reports only moves made after this one. The first event after a reset
			// carries a null old position.
			if (_CurrentPos != NewPos)
			{
				CaretPosition oldPos = _CurrentPos;
				_CurrentPos = NewPos;
				FireCaretMovedEvent(oldPos, NewPos, reason);
			}
			SourceRange NewSelection = NewPos.TextView.Selection.LogicalRange;
			// The cast to SelectionChangedReason keeps the numeric value of the caret reason.
			// Unlike the caret branch, the stored selection is updated only after the event is
			// sent.
			if (_Selection != NewSelection)
			{
				FireSelectionChangedEvent(NewPos.TextView, _Selection, NewSelection, NewPos.TextView.Selection.AnchorIsAtStart, (SelectionChangedReason)reason);
				_Selection = NewSelection;
			}
		}

		void FireCaretMovedEvent(CaretPosition oldPos, CaretPosition newPos, CaretMovedReason reason)
		{
			_CaretMovedArgs.SetValues(oldPos, newPos, reason);
			EventNexus.OnCaretMoved(_CaretMovedArgs);
			_CaretMovedArgs.ClearValues();
		}

		void FireSelectionChangedEvent(TextView view, SourceRange oldSelection, SourceRange newSelection,
									   bool anchorIsAtStart, SelectionChangedReason reason)
		{
			_SelectionChangedArgs.SetValues(view, oldSelection, newSelection, anchorIsAtStart, reason);
			EventNexus.OnSelectionChanged(_SelectionChangedArgs);
			_SelectionChangedArgs.ClearValues();
		}

		public void Enable()
		{
			if (m_DisableCount == 0)
			{
				Log.SendWarningWithStackTrace("Unbalanced calls to NavigationMonitor.Disable()/Enable().");
				return;
			}
			// Only the call that brings the count back to zero runs a check, reporting in one
			// event any move made while disabled. Example: Disable, Disable, Enable leaves 1 and
			// checks nothing; the next Enable reaches 0 and checks.
			m_DisableCount--;
			if (m_DisableCount == 0)
				CheckNavigation(CaretMovedReason.Unknown);
		}

		public void Disable()
		{
			m_DisableCount++;
		}

		/// <summary>
		/// Lets outside code force a check; the reason sent is Unknown, and the Disable count still
		/// applies.
		/// </summary>
		public void CheckNavigation()
		{
			CheckNavigation(CaretMovedReason.Unknown);
		}
	}
}
