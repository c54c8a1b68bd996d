using System;
using DevExpress.SolriNex.Win32;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The core's monitor of the host's main window.
	/// </summary>
	sealed class IDEMonitor : Monitor
	{
		const string STR_MenuWindowClass = "#32768";

		protected internal override string Name { get { return "IDEMonitor"; } }

		/// <summary>
		/// True while a popup menu window is shown (the system's menu window class); false where
		/// there are no native windows.
		/// </summary>
		public bool IsMenuActive
		{
			get
			{
				try
				{
					HWND menu = NativeMethods.FindWindow(STR_MenuWindowClass, null);
					return menu != HWND.Empty && NativeMethods.IsWindowVisible(menu);
				}
				catch (DllNotFoundException)
				{
					return false;
				}
			}
		}
	}
}
