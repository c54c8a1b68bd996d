using System;
using System.Collections.Generic;
using DevExpress.SolriNex.Win32;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The core's monitor of the windows the host creates: its completion lists and its tips, found
	/// by their window classes among the top-level windows.
	/// </summary>
	sealed class HookMonitor : Monitor
	{
		const string STR_CompletorPaneClass = "VsCompletorPane";
		const string STR_TipWindowClass = "VsTipWindow";

		protected internal override string Name { get { return "HookMonitor"; } }

		/// <summary>
		/// The visible top-level windows of the class, in z-order; none where there are no native
		/// windows.
		/// </summary>
		static IntPtr[] GetVisibleWindows(string className)
		{
			List<IntPtr> result = new List<IntPtr>();
			try
			{
				HWND window = NativeMethods.GetWindow(NativeMethods.GetDesktopWindow(), WindowRelationship.Child);
				while (window != HWND.Empty)
				{
					if (NativeMethods.GetClassName(window) == className && NativeMethods.IsWindowVisible(window))
						result.Add(window);
					window = NativeMethods.GetWindow(window, WindowRelationship.Next);
				}
			}
			catch (TypeLoadException)
			{
			}
			return result.ToArray();
		}

		public IntPtr[] GetVisibleCompletorPanes()
		{
			return GetVisibleWindows(STR_CompletorPaneClass);
		}

		public IntPtr[] GetVisibleTipWindows()
		{
			return GetVisibleWindows(STR_TipWindowClass);
		}
	}
}
