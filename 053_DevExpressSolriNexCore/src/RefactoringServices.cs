using System;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The core's service for the refactorings (SolriNex.Refactoring).
	/// </summary>
	public sealed class RefactoringServices : Service
	{
		private PickerBase _ActivePicker;

		internal RefactoringServices() : base()
		{
		}

		/// <summary>
		/// A picker that starts becomes the active one, and stops being it when it stops.
		/// </summary>
		internal void SetActivePicker(PickerBase picker)
		{
			if (picker != null || _ActivePicker == null || !_ActivePicker.IsActive)
				_ActivePicker = picker;
		}

		/// <summary>
		/// The picker that the refactoring target actions move, accept and cancel.
		/// </summary>
		public PickerBase ActivePicker
		{
			get { return _ActivePicker; }
		}

		public bool PickerIsActive
		{
			get { return _ActivePicker != null && _ActivePicker.IsActive; }
		}

		protected internal override string Name
		{
			get { return "Refactoring"; }
		}
	}
}
