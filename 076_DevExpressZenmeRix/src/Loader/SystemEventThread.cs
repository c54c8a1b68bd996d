/*
 * Watches a named system-wide event on a background thread and raises Event each time the event is
 * signaled. Start creates the thread, which opens the named event, or creates it as manual-reset,
 * and then waits on it in slices of TimeOutInterval milliseconds. PulseEvent signals the same
 * named event, so any code that uses this name can wake the watchers. Handlers run through
 * SynchronizingObject's BeginInvoke when it needs invoking, and otherwise on the watcher thread.
 * Stop clears EnableRaisingEvents, aborts the thread and closes the handle.
 */
#region Using directives

using System;
using System.ComponentModel;
using System.Threading;
using DevExpress.SolriNex.Win32;

#endregion

namespace DevExpress.ZenmeRix.Loader {
	internal class SystemEventThread {
		private string _SystemEventName;
		private EventWaitHandle _Event;
		private Thread _Thread;
		private ISynchronizeInvoke _SynchronizingObject;
		/// <summary>
		/// Wait slice in milliseconds, 100 unless the second constructor gives another value.
		/// </summary>
		private uint _TimeOutInterval;
		private bool _EnableRaisingEvents = true;
		public bool EnableRaisingEvents {
			get { return _EnableRaisingEvents; }
			set { _EnableRaisingEvents = value; }
		}
		public SystemEventThread(string sysEventName) {
			if(string.IsNullOrEmpty(sysEventName)) {
				throw new InvalidOperationException("System event name is not specified.");
			}
			_SystemEventName = sysEventName;
			_TimeOutInterval = 100;
		}
		public SystemEventThread(string sysEventName, uint timeOutInterval) : this(sysEventName) {
			_TimeOutInterval = timeOutInterval;
		}
		public string SystemEventName {
			get { return _SystemEventName; }
		}
		public uint TimeOutInterval {
			get { return _TimeOutInterval; }
		}
		public ISynchronizeInvoke SynchronizingObject {
			get { return _SynchronizingObject; }
			set { _SynchronizingObject = value; }
		}
		private event EventHandler _EventHanler;
		public event EventHandler Event {
			add { _EventHanler += value; }
			remove { _EventHanler -= value; }
		}
		/// <summary>
		/// Loops until the thread is aborted. If GetSysEvent returns null, the loop never runs and
		/// the thread ends at once without raising anything.
		/// </summary>
		private void MainThreadMetod() {
			_Event = GetSysEvent();
			while(_Event != null) {
				// 0 means the wait ended because the event was signaled; a timeout simply starts
				// the next wait.
				if(NativeMethods.WaitForSingleObject(_Event.SafeWaitHandle, _TimeOutInterval) == 0) {
					if(_EnableRaisingEvents) {
						HandledEvent();
					}
				}
			}
		}
		/// <summary>
		/// BeginInvoke does not wait for the handler, so the watcher thread goes back to waiting at
		/// once.
		/// </summary>
		private void HandledEvent() {
			if(_EventHanler == null) {
				return;
			}
			if(SynchronizingObject != null && SynchronizingObject.InvokeRequired) {
				SynchronizingObject.BeginInvoke(_EventHanler, new object[] { this, EventArgs.Empty });
			} else
				_EventHanler(this, EventArgs.Empty);
		}
		/// <summary>
		/// Opens the named event if it exists, or else creates it as manual-reset and unsignaled;
		/// any other failure gives null.
		/// </summary>
		public EventWaitHandle GetSysEvent() {
			EventWaitHandle result = null;
			try {
				try {
					result = EventWaitHandle.OpenExisting(_SystemEventName);
				} catch(WaitHandleCannotBeOpenedException) {
					result = new EventWaitHandle(false, EventResetMode.ManualReset, _SystemEventName);
				}
				return result;
			} catch {
				return null;
			}
		}
		public void Start() {
			_Thread = new Thread(new ThreadStart(MainThreadMetod));
			_Thread.Start();
		}
		public void Stop() {
			_EnableRaisingEvents = false;
			_Thread.Abort();
			if(_Event != null) {
				_Event.Close();
			}
			_Thread = null;
			_Event = null;
		}
		/// <summary>
		/// PulseEvent on a manual-reset event wakes the threads waiting at that moment and resets
		/// it, so a watcher that is between waits misses the pulse.
		/// </summary>
		public void PulseEvent() {
			EventWaitHandle evt = GetSysEvent();
			if(evt == null) {
				return;
			}
			NativeMethods.PulseEvent(evt.SafeWaitHandle);
			evt.Close();
		}
	}
}
