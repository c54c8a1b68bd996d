using System;
using System.ComponentModel;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Core.Replacement;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.Refactor.Core
{
	/// <summary>
	/// Steps a refactoring through the places it changes, one at a time, on the text change selector
	/// (TextChangeSelectorUI): the plug-in answers each move with the range and the text to show
	/// next, and hears when the user commits one place, commits all, cancels or stops.
	/// </summary>
	public class InteractiveTextChange : Component, ISupportInitialize
	{
		readonly TextChangeSelectorUI _UI = new TextChangeSelectorUI();
		TextView _View;
		int _Number;
		int _Count;
		bool _IsActive;
		bool _InSuspendState;
		bool _IsModalMode;
		bool _MoveCaret;

		public InteractiveTextChange()
		{
			_UI.Accepted += delegate { Move(Commited, 1, true); };
			_UI.FocusedNext += delegate { Move(ShowNextCall, 1, false); };
			_UI.FocusedPrevious += delegate { Move(ShowPreviousCall, -1, false); };
			_UI.AcceptedAll += delegate { Finish(AllCommited); };
			_UI.Cancelled += delegate { Finish(Canceled); };
			_UI.Stopped += delegate { Finish(Stopped); };
			_UI.Suspended += delegate { _InSuspendState = true; };
			_UI.Resumed += delegate { _InSuspendState = false; };
		}
		public InteractiveTextChange(IContainer container)
			: this()
		{
			container.Add(this);
		}
		void ISupportInitialize.BeginInit()
		{
		}
		void ISupportInitialize.EndInit()
		{
		}

		public event TextChangeSelectorMovedEventHandler ShowNextCall;
		public event TextChangeSelectorMovedEventHandler ShowPreviousCall;
		public event TextChangeSelectorMovedEventHandler Commited;
		public event EventHandler AllCommited;
		public event EventHandler Canceled;
		public event EventHandler Stopped;

		/// <summary>
		/// Shows the selector on the first of count places: the range and the text it gets.
		/// </summary>
		public void Start(TextView view, int count, SourceRange range, string newText)
		{
			if (view == null)
				return;
			_View = view;
			_Count = count;
			_Number = 1;
			if (!_IsActive)
				EventNexus.EditorPaintForeground += EventNexus_EditorPaintForeground;
			_IsActive = true;
			Show(range, newText, false);
		}
		/// <summary>
		/// Takes the selector away (the refactoring ends it; no event is raised).
		/// </summary>
		public void Stop()
		{
			if (!_IsActive)
				return;
			_IsActive = false;
			EventNexus.EditorPaintForeground -= EventNexus_EditorPaintForeground;
			_UI.HideUI();
		}

		void Show(SourceRange range, string newText, bool textWasChanged)
		{
			if (_MoveCaret)
				DevExpress.SolriNex.Core.SolriNex.Caret.MoveTo(range.Start);
			_UI.UpdateUI(_View, _Number, _Count, range, newText, textWasChanged);
		}
		/// <summary>
		/// Asks the plug-in where the selector goes after a move; a handler that ends the
		/// refactoring leaves it stopped.
		/// </summary>
		void Move(TextChangeSelectorMovedEventHandler handler, int step, bool textWasChanged)
		{
			if (!_IsActive)
				return;
			TextChangeArgs args = new TextChangeArgs(_View.TextDocument, _UI.Range, _UI.NewText);
			if (handler != null)
				handler(this, args);
			if (!_IsActive || args.Range.IsEmpty)
				return;
			_Number = Math.Max(1, Math.Min(_Count, _Number + step));
			Show(args.Range, args.NewText, textWasChanged);
		}
		void Finish(EventHandler handler)
		{
			Stop();
			if (handler != null)
				handler(this, EventArgs.Empty);
		}
		void EventNexus_EditorPaintForeground(EditorPaintEventArgs ea)
		{
			_UI.DrawUI(ea);
		}

		[Browsable(false)]
		public bool IsActive
		{
			get { return _IsActive; }
		}
		public bool InSuspendState
		{
			get { return _InSuspendState; }
			set { _InSuspendState = value; }
		}
		/// <summary>
		/// Whether the refactoring waits on the selector while it is shown.
		/// </summary>
		public bool IsModalMode
		{
			get { return _IsModalMode; }
			set { _IsModalMode = value; }
		}
		/// <summary>
		/// Whether the caret goes to each place the selector shows.
		/// </summary>
		public bool MoveCaret
		{
			get { return _MoveCaret; }
			set { _MoveCaret = value; }
		}
		public bool ShowHint
		{
			get { return _UI.ShowHint; }
			set { _UI.ShowHint = value; }
		}
		public string Title
		{
			get { return _UI.Title; }
			set { _UI.Title = value; }
		}
	}
}
