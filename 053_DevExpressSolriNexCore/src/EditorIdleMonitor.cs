using System;
using System.Windows.Forms;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// Raises EditorIdle while an editor view is active and nothing happens in it: typing, a
	/// click, a text change or a moved caret starts the idle time again. The event comes on
	/// every tick of the timer with the time idle so far, so a listener can wait for its own
	/// threshold; each tick also lets the loader load a plug-in that waits for idle.
	/// DisableIdleTimer and ResumeIdleTimer nest.
	/// </summary>
	sealed class EditorIdleMonitor : Monitor
	{
		const int INT_TickInterval = 250;

		Timer _Timer;
		int _IdleSince;
		int _DisableCount;

		protected internal override void InitializeMonitor(InitializeCause cause)
		{
			_IdleSince = Environment.TickCount;
			_Timer = new Timer();
			_Timer.Interval = INT_TickInterval;
			_Timer.Tick += new EventHandler(ehTick);
			EventNexus.EditorCharacterTyped += new EditorCharacterTypedEventHandler(ehEditorCharacterTyped);
			EventNexus.EditorMouseDown += new EditorMouseEventHandler(ehEditorMouseDown);
			EventNexus.PostTextChanged += new TextChangedEventHandler(ehPostTextChanged);
			EventNexus.CaretMoved += new CaretMovedEventHandler(ehCaretMoved);
			_Timer.Start();
		}

		protected internal override void FinalizeMonitor(FinalizeCause cause)
		{
			EventNexus.EditorCharacterTyped -= new EditorCharacterTypedEventHandler(ehEditorCharacterTyped);
			EventNexus.EditorMouseDown -= new EditorMouseEventHandler(ehEditorMouseDown);
			EventNexus.PostTextChanged -= new TextChangedEventHandler(ehPostTextChanged);
			EventNexus.CaretMoved -= new CaretMovedEventHandler(ehCaretMoved);
			if (_Timer != null)
			{
				_Timer.Stop();
				_Timer.Dispose();
				_Timer = null;
			}
		}

		protected internal override string Name { get { return "EditorIdleMonitor"; } }

		void Restart()
		{
			_IdleSince = Environment.TickCount;
		}

		void ehEditorCharacterTyped(EditorCharacterTypedEventArgs ea)
		{
			Restart();
		}
		void ehEditorMouseDown(EditorMouseEventArgs ea)
		{
			Restart();
		}
		void ehPostTextChanged(TextChangedEventArgs ea)
		{
			Restart();
		}
		void ehCaretMoved(CaretMovedEventArgs ea)
		{
			Restart();
		}

		void ehTick(object sender, EventArgs e)
		{
			if (_DisableCount > 0 || SolriNex.TextViews.Active == null)
				return;
			EventNexus.OnEditorIdle(new EditorIdleEventArgs(unchecked(Environment.TickCount - _IdleSince)));
			if (SolriNex.LoaderEngine != null)
				SolriNex.LoaderEngine.TriggerIdle();
		}

		public void DisableIdleTimer()
		{
			_DisableCount++;
		}

		/// <summary>
		/// Undoes one DisableIdleTimer; the idle time counts from here.
		/// </summary>
		public void ResumeIdleTimer()
		{
			if (_DisableCount > 0)
				_DisableCount--;
			Restart();
		}
	}
}
