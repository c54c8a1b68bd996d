using System;
using System.ComponentModel;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// A text selector that runs through places in the editor (such as the text replacer): while it
	/// is the code editor's active selector, the selector actions move its focus and accept or
	/// cancel it; Suspend lets the user edit until the selector resumes. Subclasses do the work in
	/// the On... methods.
	/// </summary>
	public class SelectorBase : Component
	{
		private bool _IsActive;
		private bool _InSuspendState;

		/// <summary>
		/// Makes this the code editor's active selector.
		/// </summary>
		public void Activate()
		{
			if (_IsActive)
				return;
			SolriNex.CodeEditor.ActivateSelector(this);
			_IsActive = true;
			_InSuspendState = false;
		}

		public void Deactivate()
		{
			if (!_IsActive)
				return;
			_IsActive = false;
			_InSuspendState = false;
			SolriNex.CodeEditor.DeactivateSelector(this);
		}

		public void FocusNext()
		{
			if (_IsActive && !_InSuspendState)
				OnFocusNext();
		}

		public void FocusPrevious()
		{
			if (_IsActive && !_InSuspendState)
				OnFocusPrevious();
		}

		/// <summary>
		/// Accepts the focused place; the selector goes on while OnAccept returns true.
		/// </summary>
		public void Accept()
		{
			if (!_IsActive)
				return;
			_InSuspendState = false;
			if (!OnAccept())
				Deactivate();
		}

		public void AcceptAll()
		{
			if (!_IsActive)
				return;
			OnAcceptAll();
			Deactivate();
		}

		public void Cancel()
		{
			if (!_IsActive)
				return;
			OnCancel();
			Deactivate();
		}

		/// <summary>
		/// Suspends the selector, or resumes it when it is suspended.
		/// </summary>
		public void Suspend()
		{
			if (!_IsActive)
				return;
			_InSuspendState = !_InSuspendState;
			OnSuspendStateChanged();
		}

		protected virtual void OnFocusNext()
		{
		}

		protected virtual void OnFocusPrevious()
		{
		}

		protected virtual bool OnAccept()
		{
			return false;
		}

		protected virtual void OnAcceptAll()
		{
		}

		protected virtual void OnCancel()
		{
		}

		protected virtual void OnSuspendStateChanged()
		{
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
				Deactivate();
			base.Dispose(disposing);
		}

		[Browsable(false)]
		public bool IsActive
		{
			get { return _IsActive; }
		}

		[Browsable(false)]
		public bool InSuspendState
		{
			get { return _InSuspendState; }
		}
	}
}
