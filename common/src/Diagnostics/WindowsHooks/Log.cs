using System;
using System.Drawing;
using DevExpress.SolriNex.Diagnostics;

namespace DevExpress.SolriNex.Diagnostics.WindowsHooks {
	/// <summary>
	/// The "WindowsHooks" log channel (the windows the add-in subclasses): each member passes its
	/// arguments on to one LogObject.
	/// </summary>
	public sealed class Log {
		static LogObject g_LogObject = new LogObject("WindowsHooks", Color.FromArgb(200, 220, 255));

		private Log() {
		}
		public static void SendWarning(string message) { g_LogObject.SendWarning(message); }
	}
}
