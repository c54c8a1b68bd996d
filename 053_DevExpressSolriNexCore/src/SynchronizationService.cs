using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The core's service for work that must run on the thread of the host's user interface
	/// (SolriNex.Synchronization): the core starts on that thread, where this service keeps a
	/// window of its own; work from another thread is handed to that window and waited for.
	/// </summary>
	public sealed class SynchronizationService : Service, ISynchronizeInvoke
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

		#region ISynchronizeInvoke
		/// <summary>
		/// True on another thread than the user interface's, once the service is initialized.
		/// </summary>
		public bool InvokeRequired
		{
			get { return _Control != null && _Control.InvokeRequired; }
		}

		public IAsyncResult BeginInvoke(Delegate method, object[] args)
		{
			return _Control.BeginInvoke(method, args);
		}

		public object EndInvoke(IAsyncResult result)
		{
			return _Control.EndInvoke(result);
		}

		public object Invoke(Delegate method, object[] args)
		{
			if (InvokeRequired)
				return _Control.Invoke(method, args);
			return method.DynamicInvoke(args);
		}
		#endregion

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
