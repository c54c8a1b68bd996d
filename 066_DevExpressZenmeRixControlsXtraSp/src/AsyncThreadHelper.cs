/*
 * Runs spell checking on a single low-priority background thread. ThreadHelperBase owns the thread
 * and two events: DoWork sets the auto-reset start event to wake the loop for one run, and Dispose
 * sets the manual-reset exit event to end it. After each run, the callback is invoked on the
 * worker thread. AsyncChecker creates its AsyncSearchStrategy on the worker thread and copies the
 * manager's Ignore All and Change All lists before each check. It collects each reported error
 * into ErrorList and the word cache while holding ErrorList.SyncRoot, so readers on other threads
 * should take that lock too.
 */
using System;
using System.Threading;
using System.Collections;
using DevExpress.ZenmeRix.Controls.XtraSpellChecker;
using DevExpress.ZenmeRix.Controls.XtraSpellChecker.Rules;

namespace DevExpress.ZenmeRix.Controls.XtraSpellChecker.Native
{
	public abstract class ThreadHelperBase : IDisposable
	{
		AutoResetEvent startEvent;
		ManualResetEvent exitEvent;
		Thread workingThread;
		GetThreadResultCallBack callBack;
		bool isWorking;
		public ThreadHelperBase(GetThreadResultCallBack callBack, bool startImmediately)
		{
			this.callBack = callBack;
			this.startEvent = new AutoResetEvent(false);
			this.exitEvent = new ManualResetEvent(false);
			this.workingThread = new Thread(new ThreadStart(DoBackgroundWork));
			this.workingThread.Priority = ThreadPriority.Lowest;
			this.workingThread.IsBackground = true;
			if (startImmediately)
				workingThread.Start();
		}
		protected Thread WorkingThread { get { return workingThread; } }
		protected virtual bool ExitCondition()
		{
			WaitHandle[] waitHandles = new WaitHandle[] { startEvent, exitEvent };
			// WaitAny returns 1 when the exit event fired. If the start event won instead, the
			// exit event is polled again, so a Dispose that raced with a start request still ends
			// the loop.
			return WaitHandle.WaitAny(waitHandles) == 1 || exitEvent.WaitOne(0, true);
		}
		public virtual void DoWork()
		{
			if (isDisposing)
				return;
			// A thread that has stopped or been aborted cannot be started again, so it is joined
			// and replaced by a fresh thread with the same priority and background settings.
			if ((WorkingThread.ThreadState & (ThreadState.AbortRequested | ThreadState.Aborted | ThreadState.Stopped)) != 0)
			{
				WorkingThread.Join();
				this.isWorking = false;
				this.workingThread = new Thread(new ThreadStart(DoBackgroundWork));
				this.workingThread.Priority = ThreadPriority.Lowest;
				this.workingThread.IsBackground = true;
			}
			if (!WorkingThread.IsAlive)
				WorkingThread.Start();
			// Because startEvent resets itself, several calls made while a run is in progress
			// collapse into a single pending run.
			startEvent.Set();
		}
		public virtual bool IsWorking { get { return isWorking; } }
		public virtual void TerminateWork()
		{
			if (IsWorking)
				workingThread.Abort();
		}
		bool isDisposing;
		protected virtual object DoInternalBackgroundWork()
		{
			if (this.isDisposing) return null;
			this.isWorking = true;
			object result = DoBackgroundWorkCore();
			// OnCallBack clears isWorking before invoking the callback, so a handler already sees
			// the checker as idle.
			OnCallBack();
			return result;
		}
		public ManualResetEvent ExitEvent { get { return exitEvent; } }

		protected internal virtual void OnCallBack()
		{
			this.isWorking = false;
			RaiseOnCallBack();
		}
		protected internal virtual void RaiseOnCallBack()
		{
			if (isDisposing)
				return;
			if (callBack != null)
				callBack(this, null);
		}
		protected abstract object DoBackgroundWorkCore();
		protected virtual void DoBackgroundWork()
		{
			if (this.isDisposing) return;
			while (true)
			{
				try
				{
					if (ExitCondition())
						break;
					DoInternalBackgroundWork();
				}
				catch
				{
				}

			}
		}
		public void Dispose()
		{
			if (isDisposing) return;
			isDisposing = true;
			// Setting exitEvent before Join lets the worker loop leave its wait. Join is skipped
			// for a thread that was never started, because joining an unstarted thread throws.
			exitEvent.Set();
			if (workingThread.ThreadState != ThreadState.Unstarted)
				workingThread.Join();
			startEvent.Close();
			exitEvent.Close();
		}
	}
	public class AsyncChecker : ThreadHelperBase
	{
		SpellChecker spellChecker;
		AsyncSearchStrategy searchStrategy;
		CheckAsYouTypeManager manager;
		ArrayList errorList = new ArrayList();
		ErrorByWordCache errorByWordCache = new ErrorByWordCache();
		string text = string.Empty;
		public AsyncChecker(GetThreadResultCallBack callBack, SpellChecker spellChecker, CheckAsYouTypeManager manager)
			: base(callBack, false)
		{
			this.spellChecker = spellChecker;
			this.manager = manager;
		}
		public new void Dispose()
		{
			base.Dispose();
			DisposeSearchStrategy();
			spellChecker = null;
			manager = null;
		}
		protected virtual void DisposeSearchStrategy()
		{
			if (searchStrategy != null)
			{
				this.SearchStrategy.ActiveErrorChanged -= new ActiveErrorChangedEventHandler(OnActiveErrorChanged);
				SearchStrategy.Dispose();
				searchStrategy = null;
			}
		}
		protected virtual AsyncSearchStrategy SearchStrategy { get { return searchStrategy; } }
		protected virtual CheckAsYouTypeManager Manager { get { return manager; } }
		public ArrayList ErrorList { get { return this.errorList; } }
		public override void DoWork()
		{
			base.DoWork();
		}
		protected virtual AsyncSearchStrategy CreateSearchStrategy()
		{
			return new AsyncSearchStrategy(spellChecker, null);
		}
		protected override void DoBackgroundWork()
		{
			// This runs on the worker thread: the strategy is built and subscribed before the wait
			// loop begins.
			this.searchStrategy = CreateSearchStrategy();
			SearchStrategy.ActiveErrorChanged += new ActiveErrorChangedEventHandler(OnActiveErrorChanged);
			ClearErrorList();
			base.DoBackgroundWork();
		}
		protected virtual string ExtractText()
		{
			return string.Empty;
		}
		public string Text
		{
			get { return text; }
			set { text = value; }
		}
		protected virtual void ClearErrorList()
		{
			lock (ErrorList.SyncRoot)
				ErrorList.Clear();
		}
		protected virtual ErrorByWordCache ErrorByWordCache { get { return errorByWordCache; } }
		protected void OnActiveErrorChanged(object sender, ActiveErrorChangedEventArgs e)
		{
			lock (ErrorList.SyncRoot)
			{
				// Only NotInDictionaryWordError entries go into the word cache that GetErrorByWord
				// reads; every error goes into ErrorList.
				if (e.Error is NotInDictionaryWordError)
					ErrorByWordCache.Add(e.Error);
				ErrorList.Add(e.Error);
			}
		}
		protected override object DoBackgroundWorkCore()
		{
			searchStrategy.Text = Text;
			ClearErrorList();
			lock (this)
			{
				// Under lock(this), the Ignore All words are appended. Each Change All pair is
				// removed and then re-added, so a key already present ends up with the manager's
				// current replacement.
				searchStrategy.IgnoreList.AddRange(Manager.IgnoreAllList);
				System.Collections.IEnumerator enumerator = Manager.ChangeAllList.GetEnumerator();
				enumerator.Reset();
				while (enumerator.MoveNext())
				{
					System.Collections.Generic.KeyValuePair<string, string> kvp = (System.Collections.Generic.KeyValuePair<string, string>)enumerator.Current;
					searchStrategy.ChangeAllList.Remove(kvp.Key);
					searchStrategy.ChangeAllList.Add(kvp.Key, kvp.Value);
				}
			}
			searchStrategy.Check();
			return null;
		}
		public SpellCheckErrorBase GetErrorByWord(string word)
		{
			return ErrorByWordCache[word];
		}
	}
}
