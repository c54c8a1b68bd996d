using System;
using System.Windows.Forms;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The core's service for work that must run on the thread of the host's user interface
	/// (SolriNex.Synchronization): the core starts on that thread, where this service keeps a
	/// window of its own; work from another thread is handed to that window and waited for.
	/// </summary>
	public sealed class SynchronizationService : Service
	{
		Control _Control;

		internal SynchronizationService() : base()
		{
		}

		protected internal override string Name
		{
			get { return "Synchronization"; }
		}

		protected internal override void InitializeService(InitializeCause cause)
		{
			_Control = new Control();
			_Control.CreateControl();
		}

		protected internal override void FinalizeService(FinalizeCause cause)
		{
			if (_Control != null)
				_Control.Dispose();
			_Control = null;
		}

		/// <summary>
		/// Runs the work on the user interface's thread and returns once it is done.
		/// </summary>
		public void Invoke(SynchronizedInvoker invoker)
		{
			if (_Control != null && _Control.InvokeRequired)
				_Control.Invoke(invoker);
			else
				invoker();
		}
	}
}
