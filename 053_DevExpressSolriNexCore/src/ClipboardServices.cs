using System;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The core's service for the clipboard (SolriNex.Clipboard).
	/// </summary>
	public sealed class ClipboardServices : Service
	{
		internal ClipboardServices() : base()
		{
		}

		protected internal override string Name
		{
			get { return "Clipboard"; }
		}

		/// <summary>
		/// Whether the clipboard holds text to paste.
		/// </summary>
		public bool HasText
		{
			get { return System.Windows.Forms.Clipboard.ContainsText(); }
		}
	}
}
