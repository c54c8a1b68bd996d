using System;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// Raised when the clipboard's contents change: Details tells what was put there, how and from
	/// where.
	/// </summary>
	public class ClipboardChangedEventArgs : EventArgs
	{
		private ClipboardEntry _Details;

		public ClipboardChangedEventArgs(ClipboardEntry details)
		{
			_Details = details;
		}

		public ClipboardEntry Details
		{
			get { return _Details; }
		}
	}
}
