using System;
using System.Runtime.InteropServices;
using DevExpress.SolriNex.Win32;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The core's monitor of the host's main window.
	/// </summary>
	sealed class IDEMonitor : Monitor
	{
		const string STR_MenuWindowClass = "#32768";
		const int GUI_SYSTEMMENUMODE = 0x8;

		[StructLayout(LayoutKind.Sequential)]
		struct GUITHREADINFO
		{
			public int cbSize;
			public int flags;
			public IntPtr hwndActive, hwndFocus, hwndCapture, hwndMenuOwner, hwndMoveSize, hwndCaret;
			public int left, top, right, bottom;
		}

		[DllImport("user32.dll")]
		static extern bool GetGUIThreadInfo(uint idThread, ref GUITHREADINFO info);

		/// <summary>
		/// True while the system menu of a window of this thread is open; false where there are
		/// no native windows.
		/// </summary>
		public bool IsSysMenuActive
		{
			get
			{
				try
				{
					GUITHREADINFO info = new GUITHREADINFO();
					info.cbSize = Marshal.SizeOf(typeof(GUITHREADINFO));
					return GetGUIThreadInfo(0, ref info) && (info.flags & GUI_SYSTEMMENUMODE) != 0;
				}
				catch (TypeLoadException)
				{
					return false;
				}
			}
		}

		protected internal override string Name { get { return "IDEMonitor"; } }

		/// <summary>
		/// True while a popup menu window is shown (the system's menu window class); false where
		/// there are no native windows (no user32, or one without the call: Mono's Windows Forms).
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
				catch (TypeLoadException)
				{
					return false;
				}
			}
		}
	}
}
