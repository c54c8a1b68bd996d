using System;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The core's service for the host's main window (SolriNex.IDE).
	/// </summary>
	public sealed class IDEServices : Service, System.Windows.Forms.IWin32Window
	{
		internal IDEServices() : base()
		{
		}

		protected internal override string Name
		{
			get { return "IDE"; }
		}

		/// <summary>
		/// The host's main window, the owner of the dialogs the core shows.
		/// </summary>
		public IntPtr Handle
		{
			get { return SolriNex.ApplicationObject.MainWindow.HWnd; }
		}
	}
}
