using System;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// Raised to collect the shortcuts the shortcuts hint shows; handlers add rows to
	/// AvailableShortcuts or put another collection in its place.
	/// </summary>
	public class GetAvailableShortcutsEventArgs : EventArgs
	{
		private ShortcutsHintRows _AvailableShortcuts;

		public GetAvailableShortcutsEventArgs(ShortcutsHintRows availableShortcuts)
		{
			_AvailableShortcuts = availableShortcuts;
		}

		public ShortcutsHintRows AvailableShortcuts
		{
			get { return _AvailableShortcuts; }
			set { _AvailableShortcuts = value; }
		}
	}
}
