// IDE stand-in (stubs/Ide): the IDE's main window, a form that the host shows, active, from its start to its shutdown,
// as the IDE's is while the user works in it (the add-in takes the IDE for the active program while one of the
// process' forms is active). Where no window manager activates a form (X under Xvfb), the host gives the form X's
// input focus itself, as the user's click into it would.
namespace IdeStandIn {
	using System;
	using System.Runtime.InteropServices;
	using System.Windows.Forms;

	public class MainWindowForm : Form {
		[DllImport("libX11")]
		static extern IntPtr XOpenDisplay(IntPtr display);
		[DllImport("libX11")]
		static extern int XSetInputFocus(IntPtr display, IntPtr window, int revertTo, IntPtr time);
		[DllImport("libX11")]
		static extern int XCloseDisplay(IntPtr display);
		const int RevertToParent = 2;

		public MainWindowForm() {
			Text = "IDE stand-in";
			ShowInTaskbar = false;
		}

		/// <summary>Shows the window and makes it the active one.</summary>
		public void ShowActive() {
			Show();
			Activate();
			Application.DoEvents();
			for (int attempt = 0; attempt < 50 && ActiveForm != this && Environment.OSVersion.Platform == PlatformID.Unix; attempt++) {
				IntPtr display = XOpenDisplay(IntPtr.Zero);
				if (display == IntPtr.Zero)
					return;
				XSetInputFocus(display, Handle, RevertToParent, IntPtr.Zero);
				XCloseDisplay(display);
				Application.DoEvents();
			}
		}
	}
}
