using System;
using DevExpress.SolriNex.Win32;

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
		/// The handle of the host's main window.
		/// </summary>
		public IntPtr Handle
		{
			get { return SolriNex.ApplicationObject.MainWindow.HWnd; }
		}

		/// <summary>
		/// True while the host is the foreground application: the foreground window is its main
		/// window or one of this process' forms.
		/// </summary>
		public bool IsActive
		{
			get
			{
				if (System.Windows.Forms.Form.ActiveForm != null)
					return true;
				try
				{
					HWND foreground = NativeMethods.GetForegroundWindow();
					return foreground == (HWND)Handle || foreground.ParentHandle == (HWND)Handle;
				}
				catch (TypeLoadException)
				{
					return false;
				}
			}
		}

		/// <summary>
		/// True while one of the host's menus is open.
		/// </summary>
		public bool IsMenuActive
		{
			get { return SolriNex.IDEMonitor.IsMenuActive; }
		}

		public bool IsSysMenuActive
		{
			get { return SolriNex.IDEMonitor.IsSysMenuActive; }
		}

		public IDEMode Mode
		{
			get { return SolriNex.ApplicationObject.Mode == EnvDTE.vsIDEMode.vsIDEModeDebug ? IDEMode.Debug : IDEMode.Design; }
		}
	}
}
