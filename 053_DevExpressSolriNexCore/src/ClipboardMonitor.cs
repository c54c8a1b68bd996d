using System;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The core's monitor of the clipboard: while monitoring is enabled, watches the host's
	/// Edit.Copy and Edit.Cut commands, takes the selection before one runs and puts it in the
	/// clipboard ring after it (SolriNex.Clipboard.LastEntry).
	/// </summary>
	sealed class ClipboardMonitor : Monitor
	{
		const string STR_Copy = "Edit.Copy";
		const string STR_Cut = "Edit.Cut";
		ClipboardEntry _Pending;

		protected internal override string Name { get { return "ClipboardMonitor"; } }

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

		void ehCommandExecuting(CommandExecutingEventArgs ea)
		{
			_Pending = null;
			if (!SolriNex.Clipboard.MonitoringEnabled)
				return;
			if (ea.CommandName == STR_Copy)
				_Pending = SolriNex.Clipboard.NewEntry(ClipboardOperation.Copy);
			else if (ea.CommandName == STR_Cut)
				_Pending = SolriNex.Clipboard.NewEntry(ClipboardOperation.Cut);
		}

		void ehCommandExecuted(CommandExecutedEventArgs ea)
		{
			if (_Pending == null || (ea.CommandName != STR_Copy && ea.CommandName != STR_Cut))
				return;
			ClipboardEntry entry = _Pending;
			_Pending = null;
			SolriNex.Clipboard.Add(entry);
		}
	}
}
