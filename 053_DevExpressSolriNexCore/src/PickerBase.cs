using System;
using System.ComponentModel;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// A keyboard picker in a text view, such as the target picker of a refactoring: while it runs
	/// it is the refactoring service's active picker, so the refactoring target actions move it
	/// (vertically, horizontally, by focus and check, as the subclass supports) and accept or
	/// cancel it, and it paints on the editor's foreground. A picker that is not modal stops when
	/// another view is activated; a modal one waits, its hints hidden, until its view comes back.
	/// </summary>
	public class PickerBase : Component, ISupportInitialize
	{
		private TextView _ActiveView;
		private bool _IsActive;
		private bool _IsModalMode;
		private bool _HintingShown;

		public event EventHandler Accepted;
		public event EventHandler Cancelled;

		void ISupportInitialize.BeginInit()
		{
		}

		void ISupportInitialize.EndInit()
		{
			OnInit();
		}

		/// <summary>
		/// Sets the picker up once its designer has set its properties.
		/// </summary>
		protected virtual void OnInit()
		{
		}

		public virtual void Start(TextView view)
		{
			InternalStart(view);
		}

		protected void InternalStart(TextView view)
		{
			if (view == null)
				throw new ArgumentNullException("view");
			if (_IsActive)
				Stop();
			SetActiveView(view);
			_IsActive = true;
			SolriNex.Refactoring.SetActivePicker(this);
			EventNexus.EditorPaintForeground += new EditorPaintEventHandler(EventNexus_EditorPaintForeground);
			EventNexus.TextViewActivated += new TextViewHandler(EventNexus_TextViewActivated);
			_HintingShown = IsVisible;
		}

		public void Stop()
		{
			if (_IsActive)
				OnStop();
		}

		/// <summary>
		/// Stops the picker: subclasses clean up and call the base last.
		/// </summary>
		protected virtual void OnStop()
		{
			Deactivate();
		}

		protected void Deactivate()
		{
			if (!_IsActive)
				return;
			_IsActive = false;
			EventNexus.EditorPaintForeground -= new EditorPaintEventHandler(EventNexus_EditorPaintForeground);
			EventNexus.TextViewActivated -= new TextViewHandler(EventNexus_TextViewActivated);
			SolriNex.Refactoring.SetActivePicker(null);
			_HintingShown = false;
		}

		protected void SetActiveView(TextView view)
		{
			_ActiveView = view;
		}

		/// <summary>
		/// A subclass shows its hints when it starts and hides them when it stops; in between they
		/// follow the picker's view in and out of sight.
		/// </summary>
		void UpdateHinting()
		{
			bool show = IsVisible;
			if (show == _HintingShown)
				return;
			_HintingShown = show;
			if (show)
				ShowHinting();
			else
				HideHinting();
		}

		void EventNexus_TextViewActivated(TextViewEventArgs ea)
		{
			if (!_IsActive)
				return;
			if (!_IsModalMode && ea.TextView != _ActiveView)
			{
				Cancel();
				return;
			}
			UpdateHinting();
		}

		void EventNexus_EditorPaintForeground(EditorPaintEventArgs ea)
		{
			if (IsVisible)
				OnPaint(ea);
		}

		protected virtual void OnPaint(EditorPaintEventArgs ea)
		{
		}

		protected virtual void ShowHinting()
		{
		}

		protected virtual void HideHinting()
		{
		}

		/// <summary>
		/// Paints the picker again; the base repaints the whole view.
		/// </summary>
		public virtual void Refresh()
		{
			if (_ActiveView != null)
				_ActiveView.Invalidate();
		}

		public void Accept()
		{
			if (!_IsActive)
				return;
			OnAccept();
			EventHandler handler = Accepted;
			if (handler != null)
				handler(this, EventArgs.Empty);
		}

		public void AcceptAll()
		{
			Accept();
		}

		public void Cancel()
		{
			if (!_IsActive)
				return;
			OnCancel();
			EventHandler handler = Cancelled;
			if (handler != null)
				handler(this, EventArgs.Empty);
		}

		protected virtual void OnAccept()
		{
		}

		protected virtual void OnCancel()
		{
		}

		#region Moves
		bool CanMoveVertically
		{
			get { return _IsActive && SupportsVerticalMoves; }
		}

		public void MoveUp()
		{
			MoveUp(1);
		}

		public void MoveUp(int steps)
		{
			if (CanMoveVertically)
				OnMoveUp(steps);
		}

		public void MoveDown()
		{
			MoveDown(1);
		}

		public void MoveDown(int steps)
		{
			if (CanMoveVertically)
				OnMoveDown(steps);
		}

		public void MovePageUp()
		{
			if (CanMoveVertically)
				OnMovePageUp();
		}

		public void MovePageDown()
		{
			if (CanMoveVertically)
				OnMovePageDown();
		}

		public void MoveHome()
		{
			if (CanMoveVertically)
				OnMoveHome();
		}

		public void MoveEnd()
		{
			if (CanMoveVertically)
				OnMoveEnd();
		}

		public void MoveLeft()
		{
			if (_IsActive && SupportsHorizontalMoves)
				OnMoveLeft(1);
		}

		public void MoveRight()
		{
			if (_IsActive && SupportsHorizontalMoves)
				OnMoveRight(1);
		}

		public void Check()
		{
			if (_IsActive && SupportsChecks)
				OnCheck();
		}

		public void FocusNext()
		{
			if (_IsActive && SupportsFocusing)
				OnFocusNext(1);
		}

		public void FocusPrevious()
		{
			if (_IsActive && SupportsFocusing)
				OnFocusPrevious(1);
		}

		protected virtual void OnMoveUp(int steps)
		{
		}

		protected virtual void OnMoveDown(int steps)
		{
		}

		protected virtual void OnMovePageUp()
		{
		}

		protected virtual void OnMovePageDown()
		{
		}

		protected virtual void OnMoveHome()
		{
		}

		protected virtual void OnMoveEnd()
		{
		}

		protected virtual void OnMoveLeft(int steps)
		{
		}

		protected virtual void OnMoveRight(int steps)
		{
		}

		protected virtual void OnCheck()
		{
		}

		protected virtual void OnFocusNext(int steps)
		{
		}

		protected virtual void OnFocusPrevious(int steps)
		{
		}

		protected virtual bool SupportsVerticalMoves
		{
			get { return false; }
		}

		protected virtual bool SupportsHorizontalMoves
		{
			get { return false; }
		}

		protected virtual bool SupportsChecks
		{
			get { return false; }
		}

		protected virtual bool SupportsFocusing
		{
			get { return false; }
		}
		#endregion

		/// <summary>
		/// Releases what OnInit set up.
		/// </summary>
		protected virtual void OnDispose()
		{
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				Stop();
				OnDispose();
			}
			base.Dispose(disposing);
		}

		[Browsable(false)]
		public TextView ActiveView
		{
			get { return _ActiveView; }
		}

		[Browsable(false)]
		public TextDocument ActiveDocument
		{
			get { return _ActiveView != null ? _ActiveView.TextDocument : null; }
		}

		[Browsable(false)]
		public bool IsActive
		{
			get { return _IsActive; }
		}

		/// <summary>
		/// True while the picker runs in the active view.
		/// </summary>
		[Browsable(false)]
		public bool IsVisible
		{
			get { return _IsActive && _ActiveView != null && SolriNex.TextViews.Active == _ActiveView; }
		}

		[DefaultValue(false)]
		public bool IsModalMode
		{
			get { return _IsModalMode; }
			set { _IsModalMode = value; }
		}
	}
}
