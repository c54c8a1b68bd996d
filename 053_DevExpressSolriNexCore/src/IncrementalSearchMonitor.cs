using System;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The core's monitor of the editor's incremental search: active from the command that starts
	/// it (forward or back) until the next command, which ends it.
	/// </summary>
	sealed class IncrementalSearchMonitor : Monitor
	{
		bool _Active;

		protected internal override string Name { get { return "IncrementalSearchMonitor"; } }

		protected internal override void InitializeMonitor(InitializeCause cause)
		{
			EventNexus.CommandExecuted += new CommandExecutedEventHandler(ehCommandExecuted);
		}

		protected internal override void FinalizeMonitor(FinalizeCause cause)
		{
			EventNexus.CommandExecuted -= new CommandExecutedEventHandler(ehCommandExecuted);
			_Active = false;
		}

		void ehCommandExecuted(CommandExecutedEventArgs ea)
		{
			string name = ea.CommandName;
			_Active = name == "Edit.IncrementalSearch" || name == "Edit.ReverseIncrementalSearch";
		}

		internal bool Active
		{
			get { return _Active; }
		}
	}
}
