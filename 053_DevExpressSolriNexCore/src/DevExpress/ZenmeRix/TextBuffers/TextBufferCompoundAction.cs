/*
 * Wraps one document's edits in the compound action of its last active view: Open starts it, then
 * Close commits it or Abort drops it, each logging and returning false when the host reports a
 * nonzero result. With saveSelection, a save-selection undo unit goes in right after opening and
 * right before closing, inside the compound step.
 */
using DevExpress.SolriNex.Core;
using Microsoft.VisualStudio.TextManager.Interop;
using DevExpress.ZenmeRix.Diagnostics.TextBuffers;

namespace DevExpress.ZenmeRix.TextBuffers
{
	/// <summary>
	/// Groups the edits of one document into one undo step through the compound action of a view
	/// of that document (IVsCompoundAction). Without a view, the edits stay separate steps.
	/// </summary>
	internal class TextBufferCompoundAction : CompoundAction
	{
		private TextDocument _Document;
		private IVsCompoundAction _Action;

		public TextBufferCompoundAction(TextDocument document, string description, bool saveSelection)
		{
			_Document = document;
			Initialize(description, saveSelection);
		}

		protected override bool Open(string description, bool saveSelection)
		{
			TextView view = _Document.LastActiveView;
			// No last active view, or one that isn't an IVsCompoundAction, leaves _Action null and
			// returns false; Close and Abort use _Action directly, so they depend on Open having
			// returned true.
			_Action = view == null ? null : view.VsTextView as IVsCompoundAction;
			if (_Action == null)
				return false;
			int hr = _Action.OpenCompoundAction(description);
			// Only 0 (S_OK) counts as success here.
			if (hr != 0)
			{
				Log.SendErrorWithStackTrace("Bad HRESULT (0x{0:x8}) returned while calling IVsCompoundAction.OpenCompoundAction().", hr);
				return false;
			}
			if (saveSelection)
				AddSaveSelectionUndoUnit(_Document);
			return true;
		}

		protected override bool Close(bool saveSelection)
		{
			if (saveSelection)
				AddSaveSelectionUndoUnit(_Document);
			int hr = _Action.CloseCompoundAction();
			if (hr != 0)
			{
				Log.SendErrorWithStackTrace("Bad HRESULT (0x{0:x8}) returned while calling IVsCompoundAction.CloseCompoundAction().", hr);
				return false;
			}
			return true;
		}

		protected override bool Abort()
		{
			int hr = _Action.AbortCompoundAction();
			if (hr != 0)
			{
				Log.SendErrorWithStackTrace("Bad HRESULT (0x{0:x8}) returned while calling IVsCompoundAction.AbortCompoundAction().", hr);
				return false;
			}
			return true;
		}
	}
}
